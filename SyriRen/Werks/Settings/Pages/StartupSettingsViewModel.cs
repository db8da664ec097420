/*
 * Edits the startup mode (normal, fullscreen or hidden) and StartAtLogin, read and written
 * directly on G.MainForm. LoadFromModel loads nothing; the values are read in
 * LoadFromModelCompleted and written back together in SaveToModel.
 */
using System;
using SyriRen.Werks;
using SyriRen.Werks.Settings.ViewModels;

namespace SyriRen.Werks.Settings.Pages
{
    internal class StartupSettingsViewModel : SettingsViewModel
    {
        #region Fields

        private StartupOption m_startupOption;
        private bool m_autoStart;

        #endregion Fields

        protected override object LoadFromModel()
        {
            return null;
        }

        protected override void LoadFromModelCompleted(object operationState)
        {
            // Fullscreen is checked first, so if both flags are set the page loads as Fullscreen.
            if (G.MainForm.StartUpFullscreen == true)
            {
                this.StartupOption = StartupOption.Fullscreen;
            }
            else if (G.MainForm.StartUpHidden == true)
            {
                this.StartupOption = StartupOption.Hidden;
            }
            else
            {
                this.StartupOption = StartupOption.Normal;
            }

            this.AutoStart = G.MainForm.StartAtLogin;

            base.LoadFromModelCompleted(operationState);
        }

        protected override void SaveToModel()
        {
            // Invoke runs the writes synchronously on the thread that owns G.MainForm. Both flags
            // are always written, so Normal clears both and at most one ends up set.
            G.MainForm.Invoke(new Action(() =>
                {
                    G.MainForm.StartUpFullscreen = this.StartupOption == StartupOption.Fullscreen;
                    G.MainForm.StartUpHidden = this.StartupOption == StartupOption.Hidden;
                    G.MainForm.StartAtLogin = this.AutoStart;
                }));
        }

        #region Properties

        public StartupOption StartupOption
        {
            get { return m_startupOption; }
            set
            {
                if (m_startupOption != value)
                {
                    m_startupOption = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("StartupOption");
                }
            }
        }

        public bool AutoStart
        {
            get { return m_autoStart; }
            set
            {
                if (m_autoStart != value)
                {
                    m_autoStart = value;
                    IsDirty = true;
                    RaisePropertyChangedEvent("AutoStart");
                }
            }
        }

        #endregion
    }
}
