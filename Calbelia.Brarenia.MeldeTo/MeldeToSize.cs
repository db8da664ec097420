/*
 * A packed 32-bit width and height for native calls; ToSize and FromSize copy both values to and
 * from System.Drawing.Size without checks.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MeldeToSize
    {
        public Int32 Width;
        public Int32 Height;

        public MeldeToSize(Int32 width, Int32 height)
        {
            Width = width;
            Height = height;
        }

        public Size ToSize()
        {
            return (new Size(Width, Height));
        }

        public static MeldeToSize FromSize(Size size)
        {
            return (new MeldeToSize(size.Width, size.Height));
        }
    }
}
