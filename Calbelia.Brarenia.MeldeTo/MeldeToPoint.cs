/*
 * A packed pair of 32-bit coordinates laid out field by field for native code.
 */
using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MeldeToPoint
    {
        public Int32 X;
        public Int32 Y;
    }
}
