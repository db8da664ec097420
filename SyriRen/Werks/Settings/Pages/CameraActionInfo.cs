namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// Stores information about a camera that can be acted upon,
    /// including its state.
    /// </summary>
    public class CameraActionInfo : CameraInfo
    {
        /// <summary>
        /// Private members.
        /// </summary>
        private CameraActionState m_state;
        /// <summary>
        /// Backing fields of the state shown by the status icon, its tooltip text and an optional
        /// help link.
        /// </summary>
        private string m_stateDescription;
        private UrlManager.UrlName? m_stateUrl;

        /// <summary>
        /// Creates a new instance of CameraActionInfo.
        /// </summary>
        /// <param name="camera"></param>
        public CameraActionInfo(CCamera camera) : base(camera) { }

        /// <summary>
        /// Refreshes this old information with the new information received from another instance.
        /// </summary>
        /// <param name="newInfo"></param>
        /// <param name="fullRefresh"></param>
        public override void Refresh(CameraInfo newInfo, bool fullRefresh)
        {
            base.Refresh(newInfo, fullRefresh);

            if (fullRefresh)
            {
                // A full refresh assumes newInfo is also a CameraActionInfo; any other type throws
                // InvalidCastException.
                var cameraActionInfo = (CameraActionInfo)newInfo;

                // Each setter raises PropertyChanged only when the value really changes, so bound
                // templates repaint selectively.
                this.CurrentState = cameraActionInfo.CurrentState;
                this.StateDescription = cameraActionInfo.StateDescription;
                this.StateUrl = cameraActionInfo.StateUrl;
            }
        }

        public CameraActionState CurrentState
        {
            get { return m_state; }
            set
            {
                CheckAndNotifyIfEnumValueChanged(ref m_state, value, Property.CurrentState);
            }
        }

        public string StateDescription
        {
            get { return m_stateDescription; }
            set
            {
                CheckAndNotifyIfValueChanged(ref m_stateDescription, value, Property.StateDescription);
            }
        }

        public UrlManager.UrlName? StateUrl
        {
            get { return m_stateUrl; }
            set
            {
                // Compared by hand because the base helpers take a non-nullable value or a string.
                if (m_stateUrl != value)
                {
                    m_stateUrl = value;
                    RaisePropertyChangedEvent(Property.StateUrl);
                }
            }
        }

        /// <summary>
        /// Stores public property names.
        /// </summary>
        public class Property
        {
            /// <summary>
            /// These names must match the property names exactly, since templates compare
            /// e.PropertyName against them.
            /// </summary>
            public const string CurrentState = "CurrentState";

            public const string StateDescription = "StateDescription";

            public const string StateUrl = "StateUrl";
        }
    }
}
