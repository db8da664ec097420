namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// The picture held in the WM/Picture attribute of a Windows Media file.
    /// </summary>
    public class WM_PICTURE
    {
        public string MIMEType;
        public WM_PICTURE_TYPE pictureType;
        public string description;
        public uint dataLen;
        public byte[] data;
    }
}
