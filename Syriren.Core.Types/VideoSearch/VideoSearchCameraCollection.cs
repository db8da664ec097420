/*
 * Camera list whose AddNew overloads create, append and return a camera from an address or its
 * text.
 */
using System.Collections.Generic;

namespace Syriren.Core.Types.VideoSearch
{
    public class VideoSearchCameraCollection : List<VideoSearchCamera>
    {
        public VideoSearchCamera AddNew(MacAddress mac)
        {
            VideoSearchCamera camera = new VideoSearchCamera(mac);
            Add(camera);
            return camera;
        }

        /// <exception cref="System.FormatException">mac is not a MAC address.</exception>
        public VideoSearchCamera AddNew(string mac)
        {
            // Parsing runs before Add, so bad text throws and leaves the list unchanged.
            return AddNew(new MacAddress(mac));
        }
    }
}
