/*
 * Runs the login and logout flows around a modal login dialog and records whether a login is still
 * needed, persisting that flag in saved state. A shared counter, m_inProgress, lets only one flow
 * run at a time. It is 0 when idle and is raised by a flow; a logout keeps it at 1 so the ReLogin
 * it queues on the UI thread can take it to 2. While a flow runs, the tray menu's session items
 * are disabled.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Site;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.RemoteViewing
{
    public sealed class LoginManager : ILoginManager, IPersistentStateController
    {
        public const string Property_IsLoginRequired = "IsLoginRequired";

        private readonly RemoteViewingManager m_onlineManager;
        private readonly IMainForm m_mainForm;

        private bool m_isLoginRequired;
        private int m_inProgress;

        public LoginManager(RemoteViewingManager onlineManager, IMainForm mainForm)
        {
            m_onlineManager = onlineManager;
            m_mainForm = mainForm;
        }

        public bool IsLoginRequired
        {
            // Reads false until the first-run wizard is complete, whatever the stored flag says.
            get { return m_isLoginRequired && G.MainForm.bFirstRunWizardComplete; }

            private set
            {
                if (m_isLoginRequired != value)
                {
                    m_isLoginRequired = value;
                    EventHandler<PropertyValueChangedEventArgs<bool>> handler = this.LoginRequiredChanged;
                    if (handler != null)
                    {
                        // Raised asynchronously and only on a real change, so the old value is
                        // always the opposite of the new one. The event reports the raw flag, not
                        // the wizard-gated getter.
                        EventHelper.FireEventAsync(handler, this, new PropertyValueChangedEventArgs<bool>(Property_IsLoginRequired, !value, value), G.WerksEventLog);
                    }
                }
            }
        }

        public event EventHandler<PropertyValueChangedEventArgs<bool>> LoginRequiredChanged;

        public bool LoginInProgress
        {
            // The counter is never -1, so this compare-exchange never writes and serves as an
            // atomic read.
            get { return (Interlocked.CompareExchange(ref m_inProgress, 0, -1) > 0); }
        }

        private readonly CSystemTray.MenuItemId[] trayItems = new CSystemTray.MenuItemId[]
        {
            CSystemTray.MenuItemId.ShowCommander,
            CSystemTray.MenuItemId.HideCommander,
            CSystemTray.MenuItemId.DisableAllDesktopAlerts,
            CSystemTray.MenuItemId.MuteAllDesktopAlerts,
            CSystemTray.MenuItemId.ChangeSite,
            CSystemTray.MenuItemId.Logout
        };

        public bool TryLogin()
        {
            return InternalTryLogin(0);
        }

        public bool TryLogout(bool prompt)
        {
            if (Interlocked.CompareExchange(ref m_inProgress, 1, 0) > 0)
            {
                return false;
            }

            G.SystemTray.SetEnabled(false, trayItems);

            bool logout = true;

            if (prompt)
            {
                DialogResult result = MessageBox.Show(
                    m_mainForm.FormInstance,
                    m_onlineManager.NoOnlineAccountMode ? Resources.Logout_ConfirmationMessage_NoOnlineAccountMode : Resources.Logout_ConfirmationMessage,
                    Resources.ApplicationName,
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1);
                // Short-circuits: a Cancel skips CanExit, and a refusal from CanExit skips
                // UserRequestedLogout.
                logout = (result == DialogResult.OK) && G.Settings.CanExit() && m_mainForm.UserRequestedLogout();
            }

            if (!logout)
            {
                G.SystemTray.SetEnabled(true, trayItems);
                IsLoginRequired = false;
                // A declined logout releases the counter here; a confirmed one leaves it at 1 for
                // ReLogin.
                Interlocked.Exchange(ref m_inProgress, 0);
                return false;
            }
            else
            {
                IsLoginRequired = !m_onlineManager.NoOnlineAccountMode; // will not require login if local-only mode enabled

                // Change online manager to local-only mode
                m_onlineManager.UserName = null;
                m_onlineManager.Password = null;
                m_onlineManager.StopOnlineConnection();

                // Queued rather than called, so TryLogout returns true before the login dialog
                // appears.
                m_mainForm.BeginInvoke(new Action(ReLogin), null);
                return true;
            }
        }

        private bool InternalTryLogin(int comparand)
        {
            // Claims the counter by moving it from comparand to comparand + 1. TryLogin expects 0,
            // and ReLogin expects the 1 left by TryLogout. Any other value means another flow owns
            // the counter, and no dialog is shown.
            if (Interlocked.CompareExchange(ref m_inProgress, comparand + 1, comparand) != (comparand))
            {
                return false;
            }

            G.SystemTray.SetEnabled(false, trayItems);

            bool createNewAccount = false;
            DialogResult result = DialogResult.None;
            using (var dlg = new LoginDialog(LoginDialog.ViewMode.Login, null))
            {
                result = dlg.ShowDialog(this.m_mainForm.FormInstance);
                createNewAccount = dlg.CreateNewAccountRequested;

            }
            if (result == DialogResult.Retry)
            {
                // A Retry with a create-account request opens the wizard, whose result replaces
                // the dialog's; a plain Retry counts as a failed login.
                if (createNewAccount)
                {
                    result = WizardForm.ShowModalCreateAccountWizard(m_mainForm, true);
                }
            }

            bool bLoginOk = (result == DialogResult.OK);
            IsLoginRequired = !bLoginOk && !m_onlineManager.NoOnlineAccountMode; // will not require login if local-only mode enabled
            m_mainForm.SaveState();

            if (bLoginOk && (createNewAccount == false))
            {
                // Only for an existing account that logged in, and only once the background site
                // check has completed. Invoke waits for the site dialog to close.
                if (G.BkgdErrorChecker.Test_ChooseSite.bTestCompleted)
                {
                    m_mainForm.Invoke(new Action(ChooseActiveSite_ShowDialog), null);
                }
            }

            // Uses the raw field, so the wizard state does not affect the tray items. In
            // local-only mode the flag stays false, so the method reports success even when the
            // dialog was cancelled.
            G.SystemTray.SetEnabled(!m_isLoginRequired, trayItems);
            Interlocked.Decrement(ref m_inProgress);

            return !m_isLoginRequired;
        }

        private void ReLogin()
        {
            if (InternalTryLogin(1))
            {
                m_mainForm.UserRequestedShow();

                Interlocked.Decrement(ref m_inProgress);
            }
            else
            {
                // Ends the application when the login after a logout fails or cannot claim the
                // counter.
                m_mainForm.ShutDown(true);
            }
        }

        private void ChooseActiveSite_ShowDialog()
        {
            bool closeOption_Required, closeOption_Accept, ret;
            do
            {
                closeOption_Required = true;
                closeOption_Accept = true;
                // Shows the dialog again each time ShowModal returns false.
                ret = ChooseSiteDialog.ShowModal(closeOption_Required, closeOption_Accept);
            } while (false == ret);
        }

        public void SaveState(StreamWriter sw)
        {
            sw.WriteLine(CPers.FormatPersistenceRecord(PersObj.MainForm, Property_IsLoginRequired, m_isLoginRequired));
        }

        public void RestoreState(StreamReader sr)
        {
            // Files whose version does not compare above 3.4.1 have no such record, so the flag
            // keeps its current value. An unparsable fourth field counts as false. The field is
            // set directly, so no LoginRequiredChanged is raised.
            if (CPers.CompareFileVersionToVersion(3, 4, 1) > 0)
            {
                string s1, s2, s3, s4;
                CPers.GetParamsFromNextLine(sr, out s1, out s2, out s3, out s4);
                if (!bool.TryParse(s4, out m_isLoginRequired))
                {
                    m_isLoginRequired = false;
                }
            }
        }
    }
}
