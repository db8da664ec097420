/*
 * Holds a snapshot of one camera for the UI (name, number, detected state and device type) and
 * raises property-change notifications through the base class when a value actually changes. Icon
 * and IsNotDetected are derived, so the setters they depend on announce them too. Refresh copies
 * another instance's values through those setters, and Clone builds a fresh instance filled by a
 * full refresh.
 */
using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings
{
    public class CameraInfo : ItemViewModelBase
    {
        public class Property
        {  
            public const string Name = "Name";
            public const string Number = "Number";

            public const string IsDetected = "IsDetected";
            public const string IsNotDetected = "IsNotDetected";

            public const string DeviceType = "DeviceType";
            public const string Icon = "Icon";
        }

        private string m_name;
        private int m_number;

        private bool m_isDetected;
        private FirmwareDeviceType m_deviceType;

        public CameraInfo()
            : this(null, 0, false, FirmwareDeviceType.UnknownDevice)
        {
        }

        /// <summary>
        /// Copies the camera's values once; later changes to the CCamera are not tracked.
        /// </summary>
        public CameraInfo(CCamera camera)
            : this(camera.strCamNameNotNullOrEmpty, camera.s8CameraNumber, camera.IsDetected, camera.DeviceType)
        {
        }

        public CameraInfo(string name, int number, bool isDetected, FirmwareDeviceType deviceType)
            : base(null)
        {
            m_name = name;
            m_number = number;	
            m_isDetected = isDetected;
            m_deviceType = deviceType;
        }

        // IMPORTANT: Any new properties must be handled in Refresh to prevent being reset.
        public virtual void Refresh(CameraInfo newInfo, bool fullRefresh)
        {
            // Going through the setters means equal values raise nothing and only changed ones
            // notify listeners.
            base.Refresh(newInfo, fullRefresh);

            this.Name = newInfo.Name;
            this.Number = newInfo.Number;
        
            this.IsDetected = newInfo.IsDetected;
            this.DeviceType = newInfo.DeviceType;
        }

        /// <summary>
        /// Name of the camera
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { CheckAndNotifyIfValueChanged(ref m_name, value, Property.Name); }
        }

        /// <summary>
        /// Number of the camera
        /// </summary>
        public int Number
        {
            get { return m_number; }
            set { CheckAndNotifyIfValueChanged(ref m_number, value, Property.Number); }
        }

        /// <summary>
        /// Gets and sets whether or not a camera is detected.
        /// </summary>
        public virtual bool IsDetected
        {
            get { return m_isDetected; }
            // One change raises IsDetected, IsNotDetected and Icon, so listeners on any of them
            // update.
            set { CheckAndNotifyIfValueChanged(ref m_isDetected, value, Property.IsDetected, Property.IsNotDetected, Property.Icon); }
        }

        /// <summary>
        /// The opposite of IsDetected.
        /// </summary>
        public bool IsNotDetected
        {
            get { return !m_isDetected;  }
        }

        /// <summary>
        /// Gets and sets the device type of the camera.
        /// </summary>
        public FirmwareDeviceType DeviceType
        {
            get { return m_deviceType; }
            // DeviceType changes also announce Icon, because Icon picks its image from the type.
            set { CheckAndNotifyIfEnumValueChanged(ref m_deviceType, value, Property.DeviceType, Property.Icon); }
        }

        public System.Drawing.Image Icon
        {
            get
            {
                // An undetected camera always shows the offline image, whatever its device type.
                // Among detected cameras only WasatchOutdoorCamera gets the outdoor image; every
                // other type, WasatchUnknown included, gets the indoor one.
                if (IsDetected == false)
                {
                    return Properties.Resources.CameraOffline;
                }

                switch (DeviceType)
                {
                    case FirmwareDeviceType.WasatchOutdoorCamera:
                        return Properties.Resources.CameraOutdoor;

                    case FirmwareDeviceType.WasatchIndoorNightVisionCamera:
                        return Properties.Resources.CameraIndoor;

                    case FirmwareDeviceType.WasatchUnknown:
                    default:
                        return Properties.Resources.CameraIndoor;
                }
                
            }
        }

        public override string ToString()
        {
            // Gives, for example, "[Cam: #3 Name:Porch Detected:True
            // Device:WasatchOutdoorCamera]". Fields are read directly, and a null name prints as
            // empty.
            return string.Format("[Cam: #{0} Name:{1} Detected:{2} Device:{3}]", m_number, m_name, m_isDetected, m_deviceType);
        }

        public override void Refresh(IItemViewModel other, bool fullRefresh = false)
        {
            // The cast throws InvalidCastException when other is not a CameraInfo.
            Refresh((CameraInfo)other, fullRefresh);
        }

        public override IItemViewModel Clone()
        {
            // The clone starts from the default constructor and takes every value from this
            // instance.
            var clone = new CameraInfo();
            clone.Refresh(this, true);   // need full refresh to avoid exceptions in Refresh.
            return clone;
        }
    }
}
