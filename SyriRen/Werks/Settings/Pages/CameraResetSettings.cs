/*
 * Settings page that lists cameras and lets the user reboot or reset each one after a Yes/No
 * confirmation. The first read of ViewModel creates the view model and binds to it. Binding makes
 * the page's Enabled state follow the view model's IsLoaded and feeds its Cameras to the repeater.
 * As the repeater adds each CameraResetItemTemplate, the page subscribes to that item's reboot and
 * reset events. Those handlers confirm with the user and then call the view model with the item's
 * CameraActionInfo.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Settings.ViewModels;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Permits rebooting or resetting cameras remotely over the local network
    /// </summary>
    public partial class CameraResetSettings : SettingsPage
    {
        /// <summary>
        /// Stays null until ViewModel is first read; the click handlers dereference it, and items
        /// only appear after BindToViewModel assigns the data source.
        /// </summary>
        private CameraResetSettingsViewModel m_viewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        public CameraResetSettings()
        {
            InitializeComponent();
        }

        #region ISettingsPage Members

        /// <summary>
        /// The settings view model
        /// </summary>
        public override ISettingsViewModel ViewModel
        {
            get
            {
                // Lazy creation means the binding runs once; later reads return the same instance.
                if (m_viewModel == null)
                {
                    m_viewModel = new CameraResetSettingsViewModel(this);
                    TrackForDispose(ref components, m_viewModel);
                    BindToViewModel();
                }
                return m_viewModel;
            }
        }
        #endregion

        #region Data Binding

        /// <summary>
        /// Create bindings between the controls on the page 
        /// and the appropriate properties on the view model
        /// </summary>
        private void BindToViewModel()
        {
            // wire-up databindings
            ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
            CameraList.ItemsFactory = new ItemViewFactory<CameraResetItemTemplate>();
            CameraList.DataSource = m_viewModel.Cameras;
        }
        #endregion


        /// <summary>
        /// Runs for each template the repeater adds, so every camera row gets its own pair of
        /// subscriptions.
        /// </summary>
        private void CameraList_ItemAdded(object sender, RepeaterItemAddedEventArgs e)
        {
            var template = (CameraResetItemTemplate)e.Template;

            template.RebootClicked += Item_RebootClicked;
            template.ResetClicked += Item_ResetClicked;
        }

        private void Item_RebootClicked(object sender, EventArgs e)
        {
            var item = (CameraResetItemTemplate)sender;
            // The item's Model is the camera entry bound from the view model's Cameras, cast back
            // to CameraActionInfo.
            var cameraInfo = (CameraActionInfo)item.Model;
            var message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Settings_CameraReset_RebootCameraConfirm, cameraInfo.Name);
            var result = ShowMessageBox(message,
                Properties.Resources.Settings_CameraReset_RebootConfirmTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1);

            // Only a Yes answer acts; No or closing the box leaves the camera untouched.
            if (result == DialogResult.Yes)
            {
                m_viewModel.RebootCamera(cameraInfo);
            }
        }

        private void Item_ResetClicked(object sender, EventArgs e)
        {
            var item = (CameraResetItemTemplate)sender;
            var cameraInfo = (CameraActionInfo)item.Model;
            // The confirmation wording depends on whether the local camera network is secured;
            // both messages receive the camera name as their single argument.
            var message = string.Format(CultureInfo.CurrentCulture,
                m_viewModel.IsLocalCameraNetworkSecured ? Properties.Resources.Settings_CameraReset_ResetCameraConfirm_NonDefaultSecurityKeyDisabledByCommander : Properties.Resources.Settings_CameraReset_ResetCameraConfirm_DefaultSecurityKey,
                cameraInfo.Name);
            DialogResult result = ShowMessageBox(
                message,
                Properties.Resources.Settings_CameraReset_ResetConfirmTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1);

            if (result == DialogResult.Yes)
            {
                m_viewModel.ResetCamera(cameraInfo);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // Runs only when disposing, after the container components are disposed, to unhook
                // the repeater event and clear the page's data bindings.
                CameraList.ItemAdded -= CameraList_ItemAdded;
                ControlHelpers.ClearDataBindings(this);
            }

            base.Dispose(disposing);
        }
    }
}
