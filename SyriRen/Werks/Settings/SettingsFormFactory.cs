/*
 * Builds the settings form, owned by the main form.
 */
namespace SyriRen.Werks.Settings
{
    public class SettingsFormFactory : ISettingsViewFactory
    {
        #region ISettingsViewFactory Members
        public ISettingsView CreateView()
        {            
            SettingsForm f = new SettingsForm(G.MainForm);
            // Reading Handle forces window handle creation before returning.
            System.IntPtr dummy = f.Handle;

            return f;
        }
        #endregion
    }
}
