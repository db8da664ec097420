/*
 * A packed rectangle of four 32-bit integers in X, Y, Width, Height order for native calls, with
 * conversions to and from System.Drawing.Rectangle. Both conversions copy the four values
 * unchanged, so a zero or negative size passes through without checks.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MeldeToRectangle
    {
        public Int32 X;
        public Int32 Y;
        public Int32 Width;
        public Int32 Height;

        public MeldeToRectangle(Int32 x, Int32 y, Int32 width, Int32 height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle ToRectangle()
        {
            return (new Rectangle(X, Y, Width, Height));
        }

        public static MeldeToRectangle FromRectangle(Rectangle rectangle)
        {
            return (new MeldeToRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height));
        }
    }
}
