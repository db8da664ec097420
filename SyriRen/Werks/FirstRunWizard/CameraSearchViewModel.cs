/*
 * View model for the camera search page. It keeps a BindingList of CameraData in step with
 * CameraMgr's detected cameras by rerunning UpdateCameras on each discovery-status event, moved
 * onto the view's thread first. It also exposes whether all expected cameras are found and whether
 * a non-default password is in use. Initialize subscribes, fills the list, clears the active
 * site's do-not-add list, checks the password on a background delegate while device processing
 * starts, and only then resets the base. The search itself runs through TaskRunnerBase with a new
 * FindCamerasTask. CameraData maps its DiscoveryState to an image and disposes each image it
 * replaces.
 */
using Calbelia.Brarenia.DormeRa;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using SyriRen.Werks.Site;
using ISite = SyriRen.Werks.Site.ISite;
using SyriRen.Werks.Wasatch;
using SyriRen.Werks.Utilities;
using SyriRen.Werks.Controls;

namespace SyriRen.Werks.FirstRunWizard
{
	public class CameraSearchViewModel : TaskRunnerBase
	{
		/// <summary>
		/// Exists so CheckIfUsingPassword can run asynchronously through BeginInvoke/EndInvoke.
		/// </summary>
		private delegate bool CheckIfUsingPasswordDelegate();

		private ICameraSearchView m_view;
		private bool m_allCamerasFound;
		private bool m_usingPassword;

		public CameraSearchViewModel(ICameraSearchView view)
		{
			m_view = view;
			Cameras = new BindingList<CameraData>();
		}

		public override void Initialize()
		{
			G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += CameraDiscoveryStatusChanged;
			UpdateCameras();
			AllCamerasFound = G.CameraMgr.bAllExpectedCamerasFound;

			ISite activeSite = G.RemoteViewing.SiteManager.ActiveSite;
			if (activeSite != null)
			{
				DormeRaManager.ClearCamerasFromDoNoAddList(activeSite);
			}

			// The password check runs on a pool thread while ProcessDevicesAsync is started.
			// Initialize then blocks until the check ends, and EndInvoke returns its result or
			// rethrows what it threw.
			var checkPassword = new CheckIfUsingPasswordDelegate(CheckIfUsingPassword);
			IAsyncResult asyncResult = checkPassword.BeginInvoke(null, null);
			DormeRaManager.ProcessDevicesAsync();
			asyncResult.AsyncWaitHandle.WaitOne();
			asyncResult.AsyncWaitHandle.Close();
			UsingPassword = checkPassword.EndInvoke(asyncResult);

			// The base reset of progress, retry and problems comes last, after the camera list and
			// password state are set.
			base.Initialize();
		}

		public override void Terminate()
		{
			// Cancels any running task before unsubscribing, so no further discovery events update
			// the list.
			base.Terminate();
			G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= CameraDiscoveryStatusChanged;
		}

		#region Observable Properties
		public BindingList<CameraData> Cameras { get; set; }

		public bool AllCamerasFound
		{
			get { return m_allCamerasFound; }
			set { this.CheckAndNotifyIfValueChanged(ref m_allCamerasFound, value, "AllCamerasFound"); }
		}

		public bool UsingPassword
		{
			get { return m_usingPassword; }
			set { this.CheckAndNotifyIfValueChanged(ref m_usingPassword, value, "UsingPassword"); }
		}
		#endregion

		protected override ITask GetTask()
		{
			// A new task per call, so each run starts with a fresh search.
			return new FindCamerasTask();
		}

		/// <summary>
		/// Walks camera indexes 0 to 15. The nth detected camera reuses the list entry at position
		/// n, so UI-bound objects are kept, or appends a new one. Entries past the detected count
		/// become NotFound, and placeholders pad the list up to the larger of expected and detected
		/// counts. The list never shrinks here. Example: empty list, 3 expected, cameras detected
		/// at indexes 0 and 5, so two typed entries are added and then one NotFound placeholder.
		/// </summary>
		private void UpdateCameras()
		{
			var cameras = Cameras;
			int found = 0;
			for (sbyte index = 0; index < 16; index++)
			{
				// Picks the entry by position among detected cameras, not by camera index.
				CameraData existing = found < cameras.Count ? cameras[found] : null;
				CCamera camera = G.CameraMgr.CameraIndex2Camera(index);
				if (camera != null && camera.IsDetected)
				{
					found++;
					bool isNew = existing == null;
					CameraData data = existing ?? new CameraData();
					switch (camera.DeviceType)
					{
						case FirmwareDeviceType.WasatchOutdoorCamera:
							data.State = DiscoveryState.Outdoor;
							break;
						case FirmwareDeviceType.WasatchIndoorNightVisionCamera:
							data.State = DiscoveryState.IndoorNightVision;
							break;
						// An unknown type is shown as indoor, the same as any other unlisted type.
						case FirmwareDeviceType.WasatchUnknown:
						default:
							data.State = DiscoveryState.Indoor;
							break;
					}

					if (isNew)
					{
						cameras.Add(data);
					}
				}
			}

			for (int i = found; i < cameras.Count; i++)
			{
				cameras[i].State = DiscoveryState.NotFound;
			}

			// The byte counts are compared as ints, and a negative result just skips the padding
			// loop.
			int missing = Math.Max(G.CameraMgr.u8NumCamerasExpected, G.CameraMgr.u8NumCameras_Detected) - cameras.Count;
			for (int i = 0; i < missing; i++)
			{
				cameras.Add(new CameraData());
			}
		}

		private bool CheckIfUsingPassword()
		{
			// If the lookup finds nothing or a service of another type, the result stays false.
			var securityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
			bool usingPassword = false;
			if (securityService != null)
			{
				var homePlug = securityService.NetworkInterfaceHomePlug;
				// A password counts as in use when a HomePlug device is found with a non-default
				// key, or whenever the credentials are non-default.
				usingPassword = (homePlug.IsHomePlugDeviceFound && !securityService.UsingDefaultSecurityKey) || !securityService.UsingDefaultCredentials;
			}
			return usingPassword;
		}

		private void CameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
		{
			// Ignores events once the application is shutting down.
			if (G.bAppTerminating)
			{
				return;
			}

			if (m_view.InvokeRequired)
			{
				// Re-dispatches the same arguments on the view's thread and returns, so the update
				// runs once, on that thread.
				m_view.Invoke(new MethodInvoker(() => CameraDiscoveryStatusChanged(sender, e)), null);
				return;
			}

			UpdateCameras();
			AllCamerasFound = G.CameraMgr.bAllExpectedCamerasFound;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Terminate();
				// Cameras is set to null only when the helper reports that the items were cleared
				// and disposed.
				if (Cameras.TryClearAndDisposeItems())
				{
					Cameras = null;
				}
			}
			base.Dispose(disposing);
		}
	}

	///////////////////////////////////////////////
	// CameraData class -- associates camera state and an image for the UI
	///////////////////////////////////////////////

	public class CameraData : ItemViewModelBase
	{
		private Image m_image;
		private DiscoveryState m_state;

		public CameraData()
			: base(null)
		{
			m_state = DiscoveryState.NotFound;
			// Starts as NotFound with the matching image, so a later State change to another value
			// swaps the image.
			m_image = SyriRen.Werks.Properties.Resources.FirstRunNotFound;
		}

		#region Observable Properties
		public Image Image
		{
			get { return m_image; }
			set
			{
				if (m_image != value)
				{
					var old = m_image;
					m_image = value;
					RaisePropertyChangedEvent("Image");

					// The old image is disposed only after the change event, once listeners have
					// been told of the new one.
					if (old != null)
					{
						old.TryDispose();
					}
				}
			}
		}

		public DiscoveryState State
		{
			get { return m_state; }
			set
			{
				// The image changes only when the state actually changes, and both indoor kinds
				// share the indoor image.
				if (this.CheckAndNotifyIfEnumValueChanged(ref m_state, value, "State"))
				{
					if (m_state == DiscoveryState.NotFound)
					{
						Image = SyriRen.Werks.Properties.Resources.FirstRunNotFound;
					}
					else if (m_state == DiscoveryState.Outdoor)
					{
						Image = SyriRen.Werks.Properties.Resources.FirstRunOutdoor;
					}
					else
					{
						Image = SyriRen.Werks.Properties.Resources.FirstRunIndoor;
					}
				}
			}
		}
		#endregion

		public override void Refresh(IItemViewModel other, bool fullRefresh = false)
		{
			var typed = (CameraData)other;
			base.Refresh(other, fullRefresh);
			// The other item's image is cloned so the two items never share one disposable image.
			// If State then changes, its setter replaces that clone with the state's resource
			// image.
			Image = typed.Image != null ? (Image)typed.Image.Clone() : null;
			State = typed.State;
		}

		public override IItemViewModel Clone()
		{
			var item = new CameraData();
			// Copies every field through Refresh with fullRefresh set, so Clone and Refresh stay
			// in step.
			item.Refresh(this, true);
			return item;
		}

		protected override void Dispose(bool disposing)
		{
			// m_image is cleared only when TryDispose reports success.
			if (disposing && m_image.TryDispose())
			{
				m_image = null;
			}
			base.Dispose(disposing);
		}
	}
}
