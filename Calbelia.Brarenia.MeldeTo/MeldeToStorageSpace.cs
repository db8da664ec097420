using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// UsedBytes counts protected and unprotected recordings; ProtectedBytes is the protected part.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MeldeToStorageSpace
    {
        public Int64 UsedBytes;
        public Int64 ProtectedBytes;
    }
}
