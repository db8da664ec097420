namespace SyriRen.WindowsMedia.Common
{
    /// <summary>
    /// One header attribute of a Windows Media file, as read or written by WMFSDKMetadataEditor.
    /// </summary>
    public class WMFSDKAttribute
    {
        public ushort streamNumber;
        public string attributeName;
        public WMT_ATTR_DATATYPE attributeType;
        public ushort languageIndex;
        public byte[] attributeValue;
        public ushort attributeIndex;

        public WMFSDKAttribute(ushort streamNumber, string attributeName, WMT_ATTR_DATATYPE attributeType, ushort languageIndex, byte[] attributeValue, ushort attributeIndex)
        {
            this.streamNumber = streamNumber;
            this.attributeName = attributeName;
            this.attributeType = attributeType;
            this.languageIndex = languageIndex;
            this.attributeValue = attributeValue;
            this.attributeIndex = attributeIndex;
        }
    }
}
