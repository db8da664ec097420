using System.Runtime.InteropServices;

namespace SyriRen.Werks
{
    /// <summary>
    /// One motion detection zone as the camera holds it. The id and the inclusive corners come
    /// first, because only those five shorts are sent to the camera.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MDRect
    {
        public short s16RectId;
        public short s16X1;
        public short s16Y1;
        public short s16X2;
        public short s16Y2;
        public byte bHasMotion;
        public byte bIsSelected;
    }
}
