/*
 * Settings page for one camera's motion detection: choosing between the full sensor and user-drawn
 * zones, editing those zones, and setting sensitivity. Reading ViewModel for the first time
 * creates the view model and binds the controls to it, and most state then flows through those
 * bindings. The clear buttons and the Delete, Backspace and Escape keys act directly on the zone
 * editor or on the view model's zone list. Dispose disposes the components container before
 * clearing data bindings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    public partial class MotionSettings : SettingsPage
    {
        #region Data Members

        /// <summary>
        /// Stays 0 when the parameterless constructor is used.
        /// </summary>
        private int m_cameraNumber;
        private MotionSettingsViewModel m_viewModel;

        #endregion

        #region Constructor

        public MotionSettings()
        {
            InitializeComponent();
        }

        public MotionSettings( int cameraNumber ) : this()
        {
            m_cameraNumber = cameraNumber;
        }

        #endregion

        #region Properties

        public override ISettingsViewModel ViewModel
        {
            get
            {
                if( m_viewModel == null )
                {
                    // Uses the editor's current size, so InitializeComponent must have run before
                    // the first read.
                    m_viewModel = new MotionSettingsViewModel( m_cameraNumber, motionZoneEditor.Size );
                    // Registering the view model with components means Dispose disposes it along
                    // with the container.
                    TrackForDispose( ref components, m_viewModel );
                    BindToViewModel();
                }

                return m_viewModel;
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// Called only once, from the ViewModel getter, right after the view model is created.
        /// </summary>
        private void BindToViewModel()
        {
            // Add tooltip replacement strings for always and never record
            if( m_viewModel.Supports0AsNeverRecord )
            {
                // With this entry, the slider's tooltip shows the "never record" text instead of
                // "0" when the value is 0.
                sensitivityFld.ToolTipReplacementValues.Add( "0", Resources.Settings_MotionSettings_NeverRecord );
            }

            if( m_viewModel.Supports100AsAlwaysRecord )
            {
                sensitivityFld.ToolTipReplacementValues.Add( "100", Resources.Settings_MotionSettings_AlwaysRecord );
            }

            ControlHelpers.CreateBinding( this, "Enabled", m_viewModel, "IsLoaded" );

            // The radio group binds these Tag values to ZoneOption.
            fullImageFld.Tag = ZoneOption.FullSensor;
            userZonesFld.Tag = ZoneOption.UserDefined;
            ControlHelpers.CreateBinding( zoneOptionGrp, "Value", m_viewModel, "ZoneOption", DataSourceUpdateMode.OnPropertyChanged );

            ControlHelpers.CreateBinding( motionZoneEditor, "BackgroundImage", m_viewModel, "ViewportStill" );
            ControlHelpers.CreateBinding( motionZoneEditor, "Enabled", m_viewModel, "HasUserZones" );
            ControlHelpers.CreateBinding( motionZoneEditor, "HasFullImage", m_viewModel, "HasFullImage" );
            ControlHelpers.CreateBinding( motionZoneEditor, "Ptz", m_viewModel, "Ptz" );
            ControlHelpers.CreateBinding( motionZoneEditor, "MaximumZones", m_viewModel, "MotionZoneMaxCount" );
            // Assigned directly rather than through a binding.
            motionZoneEditor.MotionZones = m_viewModel.MotionZones;

            ControlHelpers.CreateBinding( fieldOfViewWarningLbl, "Visible", m_viewModel, "FieldOfViewWarning" );
            ControlHelpers.CreateBinding( clearSelectedBtn, "Enabled", m_viewModel, "CanClearZones" );
            ControlHelpers.CreateBinding( clearAllBtn, "Enabled", m_viewModel, "CanClearZones" );
            ControlHelpers.CreateBinding( sensitivityFld, "Value", m_viewModel, "Sensitivity", DataSourceUpdateMode.OnPropertyChanged );
        }

        private void clearSelectedBtn_Click( object sender, EventArgs e )
        {
            motionZoneEditor.DeleteSelectedZone();
        }

        private void clearAllBtn_Click( object sender, EventArgs e )
        {
            // Clears the view model's list rather than calling the editor.
            m_viewModel.MotionZones.Clear();
        }

        public override bool HandleCmdKey( ref Message msg, Keys keyData )
        {
            if( ( keyData == Keys.Delete ) || ( keyData == Keys.Back ) )
            {
                // Returns true even when no zone is selected, so these keys are always consumed.
                motionZoneEditor.DeleteSelectedZone();
                return true;
            }
            else if( ( keyData == Keys.Escape ) && ( motionZoneEditor.IsDrawingZone ) )
            {
                motionZoneEditor.CancelDrawingZone();
                return true;
            }

            // Returning false lets other handlers process the key, including Escape when no zone
            // is being drawn.
            return false;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            if( disposing )
            {
                // Clearing the bindings stops the controls from referring to the view model after
                // disposal.
                ControlHelpers.ClearDataBindings( this );
            }

            base.Dispose( disposing );
        }

        #endregion
    }
}
