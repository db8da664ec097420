/*
 * Holds the two secured flags and keys that the account settings model reads from the security
 * service and copies into its properties; defaults are unsecured with null keys.
 */
namespace SyriRen.Werks.Settings.Pages
{
    internal class SecureLocalNetworkInfo
    {
        public SecureLocalNetworkInfo()
        {
            this.IsLocalHomePlugNetworkSecured = false;
            this.SecurityKeyHomePlug = null;

            this.IsLocalCameraNetworkSecured = false;
            this.SecurityKeyCamera = null;
        }

        public bool IsLocalHomePlugNetworkSecured { get; set; }
        public string SecurityKeyHomePlug { get; set; }

        public bool IsLocalCameraNetworkSecured { get; set; }
        public string SecurityKeyCamera { get; set; }
    }
}
