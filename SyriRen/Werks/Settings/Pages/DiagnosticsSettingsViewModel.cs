namespace SyriRen.Werks.Settings.Pages
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using ICSharpCode.SharpZipLib.Zip;

    using SyriRen.Logging;
    using SyriRen.Werks.Utilities;
    using SyriRen.Werks.Settings.ViewModels;

    /// <summary>
    /// View model for the diagnostics page settings.
    /// </summary>
    class DiagnosticsSettingsViewModel : SettingsViewModel
    {
        #region Fields (1) 
        /// <summary>
        /// The list of cameras.
        /// </summary>
        private BindingList<CameraDiagnosticInfo> m_cameras;
        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the DiagnosticsSettingsViewModel
        /// class.
        /// </summary>
        public DiagnosticsSettingsViewModel()
        {
            // The list is created once and only cleared and refilled, so anything bound to Cameras
            // keeps a valid reference across reloads.
            m_cameras = new BindingList<CameraDiagnosticInfo>();
        }
        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Gets all cameras.
        /// </summary>
        public IList<CameraDiagnosticInfo> Cameras
        {
            get
            {
                // This returns the live BindingList, so adding or clearing entries raises
                // ListChanged for any bound control.
                return m_cameras;
            }
        }

        #endregion Properties 

        #region Methods (7) 

        // Protected Methods (4) 

        /// <summary>
        /// Nothing is loaded from the model for this page.
        /// </summary>
        /// <returns>Always returns null, indicating success.
        /// </returns>
        protected override object LoadFromModel()
        {
            // A null result still lets the completed handler run, and that handler is where the
            // camera list is built.
            return null;
        }

        /// <summary>
        /// Initialize the cameras once loading has completed.
        /// </summary>
        protected override void LoadFromModelCompleted(object operationState)
        {
            // The camera list is filled before the base completion runs, so it is complete by the
            // time the base handling proceeds.
            InitializeCameras();

            base.LoadFromModelCompleted(operationState);
        }

        /// <summary>
        /// Nothing is saved to the model for this page.
        /// </summary>
        protected override void SaveToModel()
        {
        }

        // Private Methods (2) 

        /// <summary>
        /// Initialize the camera list with an entry for each camera known
        /// to the camera manager.
        /// </summary>
        private void InitializeCameras()
        {
            // Clearing first keeps repeated loads from duplicating entries.
            m_cameras.Clear();

            // Camera numbers run from 1 to 16 inclusive, which fits in an sbyte.
            for (sbyte i = 1; i <= 16; ++i)
            {
                CCamera camera = G.CameraMgr.CameraNumber2Camera(i);

                // Numbers with no camera return null and are skipped, so the list can hold fewer
                // than 16 entries or none at all.
                if (camera != null)
                {
                
                    m_cameras.Add(new CameraDiagnosticInfo { Name = camera.strCamNameNotNullOrEmpty, Number = camera.s8CameraNumber });
                }
            }
        }

        #endregion Methods 


    }

    /// <summary>
    /// Diagnostic information shown for a single camera.
    /// </summary>
    class CameraDiagnosticInfo : ObservableObject
    {
        #region Fields (2) 

        /// <summary>
        /// Name of the camera.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Camera number.
        /// </summary>
        private int m_number;

        #endregion Fields 

        #region Properties (2) 

        /// <summary>
        /// Gets or sets the name of the camera.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                // Change events are raised only when the value actually differs, which avoids
                // redundant refreshes of bound controls.
                if (m_name != value)
                {
                    m_name = value;
                    RaisePropertyChangedEvent("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the camera number.
        /// </summary>
        public int Number
        {
            get
            {
                return m_number;
            }
            set
            {
                if (m_number != value)
                {
                    m_number = value;
                    RaisePropertyChangedEvent("Number");
                }
            }
        }

        #endregion Properties 
    }
}
