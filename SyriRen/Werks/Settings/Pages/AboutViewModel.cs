/*
 * Backs a settings page that shows the product name and a three-part version string, and opens
 * either the home page or a localized licenses document. It reads no model state, so LoadFromModel
 * hands back null.
 */
namespace SyriRen.Werks.Settings.Pages
{
    using SyriRen.Werks.Properties;
    using SyriRen.Werks.Utilities;

    using System;
    using System.Diagnostics;
    using System.Globalization;
    using SyriRen.Logging;
    using SyriRen.Werks.Settings.ViewModels;

    internal class AboutViewModel : SettingsViewModel
    {
        protected override object LoadFromModel()
        {
            return null;
        }

        protected override void SaveToModel()
        {
            throw new NotImplementedException();
        }

        public string Product { get { return Resources.ApplicationName; } }

        public string Version { get { var ver = G.GetWerksVersion(); return string.Format(CultureInfo.CurrentCulture, "{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build); } }

        public void LinkToCompanyWebSite()
        {
            UrlManager.LaunchUrlInWebBrowser(UrlManager.UrlName.HomePage);
        }

        public void LinkToAttributions()
        {
            string file = SyriRenCultureManager.FindLocalizedFileFullPath("Calbelia Alert Third Party Licenses.pdf");
            var process = new Process();
            // Shell execution with the open verb lets the file open in whatever application the
            // system associates with its type.
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.Verb = "open";
            process.StartInfo.FileName = file;
            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                // If no handler can open the file, the error is logged and Explorer is started
                // with the file selected, so the user can still reach it.
                G.WerksEventLog.Write(LogLevel.Error, "Couldn't link to licenses file. " + ex);

                process = Process.Start("explorer.exe", "/select," + file);
            }
            process.TryDispose();
        }
    }
}
