/*
 * Declares an empty struct with sequential layout and one-byte packing.
 */
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MeldeToVersion
    {
    }
}
