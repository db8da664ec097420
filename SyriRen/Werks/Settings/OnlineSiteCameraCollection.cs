using System.ComponentModel;

namespace SyriRen.Werks.Settings
{
    /// <summary>
    /// A binding list of <see cref="OnlineSiteCamera"/> objects.
    /// </summary>
    public class OnlineSiteCameraCollection : BindingList<OnlineSiteCamera>
    {
        /// <summary>
        /// Returns the index in this collection that holds
        /// the specified <paramref name="macAddress"/>.
        /// </summary>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        public int IndexOf(string macAddress)
        {
            // Scans Items directly, so no list-changed events are raised; null entries are skipped
            // rather than matched.
            for (int i = 0; i < Items.Count; i++)
            {
                var cam = Items[i];
 
                // Uses ordinal, case-sensitive string equality, so MAC addresses differing only in
                // case or separators will not match.
                if ((cam != null) && (cam.MacAddress == macAddress))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the camera object with the specified <paramref name="macAddress"/>.
        /// </summary>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        public OnlineSiteCamera FindCameraByMac(string macAddress)
        {
            // A missing address yields null rather than an exception, so callers must check the
            // result.
            var index = IndexOf(macAddress);
            if (index < 0)
            {
                return null;
            }

            return this.Items[index];
        }
    }
}
