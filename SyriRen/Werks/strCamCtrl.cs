using System;
using System.Runtime.InteropServices;

namespace SyriRen.Werks
{
    /// <summary>
    /// The camera control block exchanged with the camera over UPnP as bin-hex text; the fields
    /// are laid out as the camera sends them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class strCamCtrl
    {
        public byte u8Version;
        public UInt16 u16ProductID;
        public UInt16 u16FirmwareRevMajor;
        public UInt16 u16FirmwareRevMinor;
        public UInt16 u16ImageResH;
        public UInt16 u16ImageResV;
        public UInt16 u16SensorSizeH;
        public UInt16 u16SensorSizeV;
        public UInt16 u16FrameRateX10;
        public UInt16 u16BitRate;
        public UInt16 u16Brightness;
        public UInt16 u16Contrast;
        public UInt16 u16MotDetThresh;
        public byte bAutoBrightness;
        public byte bEnableMotionLED;
        public byte bImageFlip;
        public byte bImageMirror;
        public byte bMotDetEnabled;
        public byte u8DayNightMode;

        public strCamCtrl Clone()
        {
            return (strCamCtrl)MemberwiseClone();
        }
    }
}
