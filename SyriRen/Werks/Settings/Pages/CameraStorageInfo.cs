namespace SyriRen.Werks.Settings.Pages
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    internal class CameraStorageInfo : CameraInfo
    {
        private DateTime m_oldestClip;
        private Boolean? m_ready;
        private Boolean m_isFormatting;

        /// <summary>
        /// Initialize a new instance of the <see cref="CameraStorageInfo"/> class.
        /// </summary>
        /// <param name="camera">Camera to store</param>
        /// <param name="oldestClip">Date/Time of oldest clip on storage</param>
        /// <param name="ready">Boolean indicating camera is ready</param>
        public CameraStorageInfo(CCamera camera, DateTime oldestClip, Boolean? ready)
            : base(camera)
        {
            m_oldestClip = oldestClip;
            m_ready = ready;
        }

        /// <summary>
        /// Refreshes the details of the camera with new information.
        /// </summary>
        /// <param name="newInfo">
        /// The source of the refresh, must be the same object type as this instance.
        /// </param>
        /// <param name="fullRefresh">
        /// A value indicating whether to perform a full refresh or only those values that are not invalid.
        /// </param>
        public override void Refresh(CameraInfo newInfo, Boolean fullRefresh)
        {
            base.Refresh(newInfo, fullRefresh);

            // Throws InvalidCastException if newInfo is not a CameraStorageInfo, so callers must
            // pair refreshes of the same type.
            var cameraStorageInfo = (CameraStorageInfo)newInfo;

            // A partial refresh treats DateTime.MinValue as "not reported" and keeps the last
            // known date; only a full refresh can reset it to unknown.
            if (fullRefresh || (cameraStorageInfo.OldestClip != DateTime.MinValue))
            {
                this.OldestClip = cameraStorageInfo.OldestClip;
            }

            // A null Ready in a partial refresh means "not reported", so the current state is kept
            // rather than dropping back to the unknown icon.
            if (fullRefresh || cameraStorageInfo.Ready.HasValue)
            {
                this.Ready = cameraStorageInfo.Ready;
            }
        }

        /// <summary>
        /// Gets or sets the date/time of the oldest available clip on the camera storage
        /// </summary>
        /// <remarks>
        /// DateTime.MinValue indicates unknown or no clips.
        /// </remarks>
        public DateTime OldestClip
        {
            get
            {
                return this.m_oldestClip;
            }

            set
            {
                if (this.m_oldestClip != value)
                {
                    this.m_oldestClip = value;

                    this.RaisePropertyChangedEvent("OldestClip");
                    // OldestClipString is derived from OldestClip, so bindings to the display text
                    // must be told it changed too.
                    this.RaisePropertyChangedEvent("OldestClipString");
                }
            }
        }

        /// <summary>
        /// Gets the date/time of the oldest available clip on the camera storage for the purpose of display
        /// </summary>
        /// <returns>If the OldestClip is DateTime.MinValue, the no-recordings text when the camera is detected or the unknown text otherwise; otherwise a string representation of OldestClip</returns>
        public String OldestClipString
        {
            get
            {
                // MinValue means no date; the text then depends on IsDetected, so a detected
                // camera reads as having no recordings rather than unknown.
                if (OldestClip == DateTime.MinValue)
                {
                    return IsDetected ? SyriRen.Werks.Properties.Resources.Settings_CameraStorage_NoRecordings : SyriRen.Werks.Properties.Resources.Settings_CameraStorage_Unknown;
                }
                else
                {
                    // Uses the current culture's short date and time, e.g. "3/14/2024 9:05 AM"
                    // under en-US.
                    return this.OldestClip.ToShortDateString() + " " + this.OldestClip.ToShortTimeString();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the camera storage is ready
        /// </summary>
        public Boolean? Ready
        {
            get
            {
                return this.m_ready;
            }

            set
            {
                if (this.m_ready != value)
                {
                    this.m_ready = value;

                    this.RaisePropertyChangedEvent("Ready");
                    // ReadyImage and ReadyString both derive from Ready and need their own
                    // notifications to refresh.
                    this.RaisePropertyChangedEvent("ReadyImage");
                    this.RaisePropertyChangedEvent("ReadyString");
                }
            }
        }

        /// <summary>
        /// Gets an image to display the status of the camera storage
        /// </summary>
        public Image ReadyImage
        {
            get
            {
                // Null gives the unknown icon; true and false pick the OK and error icons.
                if (this.Ready.HasValue)
                {
                    return this.Ready.Value ? SyriRen.Werks.Properties.Resources.SDOK : SyriRen.Werks.Properties.Resources.SDError;
                }

                return SyriRen.Werks.Properties.Resources.SDUnknown;
            }
        }

        /// <summary>
        /// Gets a string displaying the status of the camera storage
        /// </summary>
        public String ReadyString
        {
            get
            {
                if (this.Ready.HasValue)
                {
                    return this.Ready.Value ? SyriRen.Werks.Properties.Resources.Settings_CameraStorage_SDOK : SyriRen.Werks.Properties.Resources.Settings_CameraStorage_SDError;
                }

                return SyriRen.Werks.Properties.Resources.Settings_CameraStorage_Unknown;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the camera is detected on the network.
        /// </summary>
        /// <remarks>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for "CanFormat".
        /// </remarks>
        public override Boolean IsDetected
        {
            get
            {
                return base.IsDetected;
            }

            set
            {
                // CanFormat depends on IsDetected, so it is raised after the base setter has
                // stored the new value.
                base.IsDetected = value;
                this.RaisePropertyChangedEvent("CanFormat");

                // A camera seen on the network again is taken to have finished any format, which
                // re-enables CanFormat.
                if (value)
                {
                    // Setting this raises CanFormat a second time if it was true; losing detection
                    // leaves IsFormatting as it was.
                    this.IsFormatting = false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the camera's storage can be formatted at this time
        /// </summary>
        public Boolean CanFormat
        {
            get
            {
                // Blocks a new format while one is running or while the camera cannot be reached.
                return this.IsDetected && !this.IsFormatting;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the camera's storage is being formatted
        /// </summary>
        public Boolean IsFormatting
        {
            get
            {
                return this.m_isFormatting;
            }

            set
            {
                // Changes are ignored when the value is the same, so no redundant notifications
                // reach the UI.
                if (this.m_isFormatting != value)
                {
                    this.m_isFormatting = value;

                    this.RaisePropertyChangedEvent("IsFormatting");
                    // CanFormat is derived from IsFormatting and must be raised with it.
                    this.RaisePropertyChangedEvent("CanFormat");
                }
            }
        }
    }
}
