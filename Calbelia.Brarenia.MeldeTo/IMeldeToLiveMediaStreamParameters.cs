/*
 * Groups a stream identifier with the media formats that stream carries and the single delivery
 * method used to send it, all read through COM.
 */
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    [ComVisible(false)]
    [ComImport, Guid("FD0DE3E4-B1CE-4079-BD46-CAAC869A3513"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToLiveMediaStreamParameters
    {
        string StreamId { get; }
        IMeldeToInterfaceList_IMeldeToMediaFormat MediaFormats { get; }
        IMeldeToMediaDeliveryMethod MediaDeliveryMethod { get; }
    }
}
