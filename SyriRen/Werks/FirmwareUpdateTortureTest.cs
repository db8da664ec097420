/*
 * Repeatedly reflashes every detected camera with one fixed firmware version and times how long
 * each camera takes to be rediscovered after its programming ends. The timer is not started by the
 * constructor, so the first cycle begins when a discovery event arrives while all expected cameras
 * are found and no update is running. After that, a new cycle starts at that same point or when
 * the four-minute one-shot timer fires, whichever comes first. Each cycle runs on a background
 * thread that queues updates in a FirmwareUpdateManager and starts them on another thread. The
 * manager's progress events are painted as one text row per camera on a child form in the lower
 * part of the main window. Its per-camera completion events stamp the time that later discovery
 * events subtract from, and a flag checked under a lock keeps cycles from overlapping until the
 * all-complete event clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace SyriRen.Werks
{
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	public class FirmwareUpdateTortureTest
	{
		//-----------------------------------------------------------------------
		private class CamDiscData
		{
			/// <summary>
			/// Seconds from the last programming-complete stamp to the most recent discovery that
			/// was counted.
			/// </summary>
			private double m_Time_MostRecent;
			private double m_Time_Min;
			private double m_Time_Max;
			private double m_Time_Sum;
			private DateTime m_dtProgrammingCompleteTime;
			private int m_NumDiscoveries;
			private int m_NumRemovals;
			private int m_NumNotDiscovered;

			public CamDiscData()
			{
				// Min starts high so the first counted time replaces it; until something is
				// counted MinTime reports 999 while MaxTime reports 0.
				m_Time_Min = 999.0;
				m_Time_Max = 0.0;
				m_NumDiscoveries = 0;
				m_NumRemovals = 0;
				m_NumNotDiscovered = 0;
				// A stamp a year ahead makes the difference in CameraDiscovered negative, so no
				// discovery is counted before the first real programming-complete time is written.
				m_dtProgrammingCompleteTime = DateTime.Now.AddYears(1); // 1 year in future
			}
			public void CameraDiscovered()
			{
				// Example: stamp at 10:00:00.0 and discovery at 10:00:42.5 give 42.5 sec. The
				// stamp is not moved after counting, so a later DetectedAndReady event before the
				// next completion is counted again against the same stamp.
				TimeSpan ts = DateTime.Now - m_dtProgrammingCompleteTime;
				// Note that the DiscoveryState can jump to "DetectedAndReady" before cam is actually finished, in which case ts will be
				// negative -- we need to skip that one.
				if (ts.TotalSeconds > 0.0)
				{
					m_NumDiscoveries++;
					m_Time_MostRecent = ts.TotalSeconds;
					m_Time_Sum = m_Time_Sum + ts.TotalSeconds;
					if (ts.TotalSeconds > m_Time_Max) { m_Time_Max = ts.TotalSeconds; }
					if (ts.TotalSeconds < m_Time_Min) { m_Time_Min = ts.TotalSeconds; }
				}
			}
			public void CameraRemoved()
			{
				m_NumRemovals++;
			}
			//-------------------------------------------------------------------
			public double LastTime
			{
				get { return m_Time_MostRecent; }
				set { m_Time_MostRecent = value; }
			}
			public double MinTime
			{
				get { return m_Time_Min; }
			}
			public double MaxTime
			{
				get { return m_Time_Max; }
			}
			public double AveTime
			{
				get 
				{
					// Mean over counted discoveries only, e.g. a sum of 90 sec over 3 discoveries
					// gives 30; with none counted the -1 sentinel is returned instead of dividing
					// by zero.
					if (m_NumDiscoveries > 0)
					{
						return (m_Time_Sum / (double)m_NumDiscoveries);
					}
					else
					{
						return -1.0;
					}
				}
			}
			//-----------------------------------------------------------------------
			public int NumDiscoveries
			{
				get { return m_NumDiscoveries; }
			}
			public int NumRemovals
			{
				get { return m_NumRemovals; }
			}
			public int NumNotDiscovered
			{
				get { return m_NumNotDiscovered; }
				set { m_NumNotDiscovered = value; }
			}
			public DateTime dtProgrammingCompleteTime
			{
				// Written by fum_OnOneCameraUpdateComplete when a camera finishes programming, and
				// read as the start point by CameraDiscovered.
				get { return m_dtProgrammingCompleteTime; }
				set { m_dtProgrammingCompleteTime = value; }
			}
		};
		//-----------------------------------------------------------------------
		private Font m_Font = new Font("Tahoma", 12, FontStyle.Regular, GraphicsUnit.Pixel);
		/// <summary>
		/// fum_OnProgressStatusUpdate picks green for rows mentioning Transfer, red for Prog and
		/// yellow otherwise; the cycle header is also yellow.
		/// </summary>
		private Brush m_Brush_Red = new SolidBrush(Color.Red);
		private Brush m_Brush_Green = new SolidBrush(Color.LightGreen);
		private Brush m_Brush_Yellow = new SolidBrush(Color.Yellow);
		//-----------------------------------------------------------------------
		private FirmwareUpdateManager m_fum;
		/// <summary>
		/// One-shot timer that is restarted by TortureTest_EndCycleAndStartNewCycle each time a
		/// cycle is launched.
		/// </summary>
		private System.Timers.Timer m_TortureTestTimer;
		DateTime m_dtTimeOfLastTortureTestStart;
		/// <summary>
		/// Keyed by the camera MAC string; entries are created on a camera's first DetectedAndReady
		/// event and are never removed, so statistics accumulate across all cycles.
		/// </summary>
		Dictionary<String, CamDiscData> m_CamDiscData;
		/// <summary>
		/// Child form used only as a drawing surface for the status rows.
		/// </summary>
		private Form m_pb;
		private delegate void Delegate_Bool(bool b);
		/// <summary>
		/// Pre-incremented when drawn, so the first cycle shown is #1.
		/// </summary>
		private int m_TortureTestCycleNumber;
		/// <summary>
		/// Set under m_Lock_FirmwareUpdate by the cycle thread and cleared by the all-complete
		/// handler; while true, discovery events and new cycle threads do nothing.
		/// </summary>
		private bool m_bFirmwareUpdateTortureTestInProgress;
		private object m_Lock_FirmwareUpdate;


		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public FirmwareUpdateTortureTest()
		{
			//-----------------------------------------------------------------------
			G.WerksDebugLog_Initialize();
			//-----------------------------------------------------------------------
			m_TortureTestTimer = new System.Timers.Timer();
			// 1000 * 60 * 4 = 240000 ms. With AutoReset false it fires once per Start call.
			m_TortureTestTimer.Interval = (1000 * 60 * 4);				// every 4 minutes, end the test and start another cycle
			m_TortureTestTimer.AutoReset = false;
			// Left disabled here; the first Start happens only inside
			// TortureTest_EndCycleAndStartNewCycle.
			m_TortureTestTimer.Enabled = false;
			//-----------------------------------------------------------------------
			m_pb = new Form();
			// TopLevel must be false before the form can be added to the main form's Controls.
			m_pb.TopLevel = false;
			// Width is the main form width minus 420, starting 400 px from the left, and the 194
			// px height is kept 5 px above the main form's bottom edge.
			m_pb.Size = new System.Drawing.Size(G.MainForm.Size.Width - 400 - 20, 194);
			m_pb.Location = new Point(400, G.MainForm.Size.Height - m_pb.Size.Height - 5);
			m_pb.BackColor = System.Drawing.Color.Black;					// set the form colors
			m_pb.MinimizeBox = false;
			m_pb.Icon = null;
			m_pb.ControlBox = false;
			// The title shows the single target version that every cycle flashes.
			m_pb.Text = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Firmware Update Torture Test, FW Ver. {0}", G.FirmwareUpdateTortureTest_FwVersion);
			G.MainForm.Controls.Add(m_pb);
			m_pb.BringToFront();
			m_pb.Show();
			//-----------------------------------------------------------------------
			m_CamDiscData = new Dictionary<String, CamDiscData>();
			//-----------------------------------------------------------------------
			m_TortureTestTimer.Elapsed += new ElapsedEventHandler(TortureTestTimer_Elapsed);
			//-----------------------------------------------------------------------
			m_Lock_FirmwareUpdate = new Object();
			//-----------------------------------------------------------------------
			m_dtTimeOfLastTortureTestStart = DateTime.Now;
			//-----------------------------------------------------------------------
			m_fum = new FirmwareUpdateManager();
			// The available file lists must be loaded before GetFileForVersion searches them.
			m_fum.PopulateAvailableFileLists();
			//-----------------------------------------------------------------------
			G.CameraMgr.OnAnyCameraDiscoveryStatusChanged += new CCameraMgr.AnyCameraDiscoveryStatusChangedEvent(CameraMgr_OnAnyCameraDiscoveryStatusChanged);
			//-----------------------------------------------------------------------
			m_fum.OnProgressStatusUpdate += new FirmwareUpdateManager.ProgressStatusEvent(fum_OnProgressStatusUpdate);
			// These three subscriptions are removed again in CleanUpForExit.
			m_fum.OnOneCameraUpdateComplete += new FirmwareUpdateManager.OneCameraUpdateComplete(fum_OnOneCameraUpdateComplete);
			m_fum.OnAllCameraUpdatesComplete += new FirmwareUpdateManager.AllCameraUpdatesComplete(m_fum_OnAllCameraUpdatesComplete);
		}
		//-----------------------------------------------------------------------
		private void CameraMgr_OnAnyCameraDiscoveryStatusChanged(object sender, CCamera.CameraEventArgs e)
		{
			// The sender is assumed to be the camera whose state changed; a different sender type
			// would throw here.
			CCamera cam = (CCamera)sender;
			// Only a transition into DetectedAndReady is timed; other state changes skip straight
			// to the all-found check below.
			if (cam.DiscoveryState == CCamera.DiscovState.DetectedAndReady)
			{
				CamDiscData cdd;
				// A camera seen for the first time gets a fresh entry whose far-future stamp makes
				// this first discovery uncounted.
				if (!m_CamDiscData.TryGetValue(cam.strMacAddress_Camera, out cdd))
				{
					cdd = new CamDiscData();
					m_CamDiscData.Add(cam.strMacAddress_Camera, cdd);
				}
				if (cdd != null)
				{
					cdd.CameraDiscovered();
					// Tab-separated label/value pairs, logged even when CameraDiscovered did not
					// count the event, in which case the previous times are repeated.
					G.MsgToDebugLog(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Cam {0}\t{1}\t#Disc\t{2}\tTime\t{3:n1} sec\tTMin\t{4:n1}\tTAve\t{5:n1}\tTMax\t{6:n1}",
						cam.strMacAddress_Camera,
						cam.strAssignedName,
						cdd.NumDiscoveries,
						cdd.LastTime,
						cdd.MinTime,
						cdd.AveTime,
						cdd.MaxTime));
				}
			}

			//-------------------------------------------------------------------
			if (G.CameraMgr.bAllExpectedCamerasFound)
			{
				// Unlocked fast check; FirmwareTortureTest_NewThread repeats it under the lock
				// because the timer and this handler can both launch threads.
				if (!m_bFirmwareUpdateTortureTestInProgress)
				{
					//-------------------------------------------------------
					// end the test if we discover all expected cameras
					//-------------------------------------------------------
					m_TortureTestTimer.Stop();
					// After a cycle's updates finish and the flag clears, the discovery that
					// completes the set of expected cameras starts the next cycle at once, so the
					// four-minute timer mainly covers cycles where some camera never returns.
					TortureTest_EndCycleAndStartNewCycle();
				}
			}
		}
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		private void TortureTestTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			//-------------------------------------------------------------------
			if (G.CameraMgr.bAllExpectedCamerasFound)
			{
				// OK
			}
			else
			{
				// A shortfall is only logged; the next cycle is started regardless.
				G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture, "TORTURE TEST -- Just before firmware update, expected {0} cameras, only had {1}", G.CameraMgr.u8NumCamerasExpected, G.CameraMgr.u8NumCameras_Detected), true);
			}
			TortureTest_EndCycleAndStartNewCycle();
		}
		//-----------------------------------------------------------------------
		private void TortureTest_EndCycleAndStartNewCycle()
		{
			// Stopping before the later Start gives the next cycle a full four minutes, whether it
			// was triggered by the timer or by discovery.
			m_TortureTestTimer.Stop();
			//-------------------------------------------------------------------
			//-------------------------------------------------------------------
			Thread new_thread = new Thread(FirmwareTortureTest_NewThread);
			// A background thread does not keep the process alive on exit.
			new_thread.IsBackground = true;
			new_thread.Name = String.Format(System.Globalization.CultureInfo.InvariantCulture, "FirmwareTortureTest_NewThread");
			// Thread starts across the program are serialized on the shared G.Lock_ThreadCreation
			// lock.
			lock (G.Lock_ThreadCreation)
			{
				new_thread.Start();
			}
			//-------------------------------------------------------------------
			m_TortureTestTimer.Start();
		}
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		public bool bFirmwareUpdateTortureTestInProgress
		{
			get { return m_bFirmwareUpdateTortureTestInProgress; }
		}
		//-----------------------------------------------------------------------
		private void FirmwareTortureTest_NewThread()
		{
			// Sets this new thread's culture, which also governs the String.Compare in
			// GetFileForVersion.
			SyriRenCultureManager.SetThreadCulture();

			if (m_bFirmwareUpdateTortureTestInProgress)
			{
				return;
			}
			//-------------------------------------------------------------------
			//-------------------------------------------------------------------
			if (Monitor.TryEnter(m_Lock_FirmwareUpdate, 10000))
			{
				// Second check under the lock: another cycle thread may have set the flag between
				// the unlocked check and TryEnter.
				if (m_bFirmwareUpdateTortureTestInProgress)
				{
					Monitor.Exit(m_Lock_FirmwareUpdate);
					return;
				}
				// Set before the 5 s sleep so triggers arriving during the sleep and the whole
				// update run are ignored.
				m_bFirmwareUpdateTortureTestInProgress = true;
				//-------------------------------------------------------------------
				System.Threading.Thread.Sleep(5000);								// give a little time to clean up the record and playback threads after stopping the timer
				//-------------------------------------------------------------------
				G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture, "TORTURE TEST, FIRMWARE UPDATE BEGINNING..."), false);
				// Text drawn through CreateGraphics is not kept by the form, so a repaint erases
				// it until the next draw.
				Graphics g = m_pb.CreateGraphics();
				PointF pf = new PointF(0.0f, 0.0f);
				Point pt = new Point(0, 0);
				// Blanks the 15 px header strip at the top so the new cycle number does not
				// overlap the old one.
				g.FillRectangle(new SolidBrush(Color.Black), new Rectangle(pt, new Size(m_pb.Width, 15)));
				String strMsg = String.Format(System.Globalization.CultureInfo.InvariantCulture, "FIRMWARE UPDATE CYCLE #{0}", ++m_TortureTestCycleNumber);
				g.DrawString(strMsg, m_Font, m_Brush_Yellow, pf);
				g.Dispose();
				G.MsgToDebugLog(strMsg);
				//-------------------------------------------------------------------
				m_fum.ClearUpdates();
				// Camera numbers 1 through 16 are tried; numbers with no camera return null and
				// are skipped.
				for (sbyte sbCameraNum = 1; sbCameraNum <= 16; sbCameraNum++)
				{
					CCamera cam = G.CameraMgr.CameraNumber2Camera(sbCameraNum);
					if (cam != null)
					{
						// Disabled but detected cameras are flashed too; cameras in any other
						// state are left out of this cycle.
						if (cam.DiscoveryState == CCamera.DiscovState.DetectedAndReady
							|| cam.DiscoveryState == CCamera.DiscovState.DetectedButDisabled)
						{
							FirmwareDeviceType deviceType = cam.DeviceType;
							String strVersion = G.FirmwareUpdateTortureTest_FwVersion;
							// A null file means no file of that version exists for the device
							// type, and the camera is left out of this cycle.
							FirmwareUpdateFile file = GetFileForVersion(deviceType, strVersion);
							if (file != null)
							{
								m_fum.AddUpdate(cam, file);
							}
						}
					}
				}
				//-------------------------------------------------------------------
				Thread new_thread = new Thread(m_fum.BeginUpdates);
				// This thread is not marked background, so a running update keeps the process
				// alive.
				new_thread.Name = String.Format(System.Globalization.CultureInfo.InvariantCulture, "m_fum.BeginUpdates");
				lock (G.Lock_ThreadCreation)
				{
					new_thread.Start();
				}
				//-------------------------------------------------------------------
				Monitor.Exit(m_Lock_FirmwareUpdate);
			}
			else
			{
				// The lock was not obtained within 10 seconds, so this cycle is dropped; the timer
				// restarted by the caller triggers another attempt.
				G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture, "RemoveAndRediscover_NewThread skipped because of Try/Enter failure"), true);
			}
			//-------------------------------------------------------------------
		}
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		private FirmwareUpdateFile GetFileForVersion(FirmwareDeviceType deviceType, String strVersion)
		{
			// Returns the first non-null file whose version text exactly equals strVersion
			// (case-sensitive, culture-aware comparison), or null.
			FirmwareUpdateFile file = null;
			BindingList<FirmwareUpdateFile> files = m_fum.GetAvailFilesList(deviceType);
			foreach (FirmwareUpdateFile f in files)
			{
				if (f != null)
				{
					if (String.Compare(f.FirmwareVersion.ToString(), strVersion) == 0)
					{
						file = f;
						break;
					}
				}
			}
			//-------------------------------------------------------------------
			if (file == null)
			{
				// Logged once per camera that lacks a matching file, since this runs for each
				// camera in a cycle.
				G.MsgToEventLog(String.Format(System.Globalization.CultureInfo.InvariantCulture, "GetFileForVersion returning null file, device type {0}, version {1}", deviceType, strVersion), true);
			}
			return file;
		}
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void fum_OnProgressStatusUpdate(object sender, FirmwareUpdateManager.StatusEventArgs e)
		{
			// A new Graphics is created on each status event and disposed at the end, whether or
			// not the list is empty.
			Graphics g = m_pb.CreateGraphics();
			List<FirmwareUpdateManager.StatusEventArgs.OneCameraStatus> Statuses = e.GetStatus();
			if (Statuses.Count > 0)
			{
				foreach (FirmwareUpdateManager.StatusEventArgs.OneCameraStatus sc in Statuses)
				{
					CCamera cam = sc.camera;
					if (cam != null)
					{
						CamDiscData cdd = null;
						String strFirstPart;
						if (m_CamDiscData.TryGetValue(cam.strMacAddress_Camera, out cdd))
						{
							if (cdd != null)
							{
								// Statistics appear only after at least one counted rediscovery;
								// otherwise the row shows just the camera number and status text.
								if (cdd.NumDiscoveries >= 1)
								{
									strFirstPart = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Cam {0} - {1}, #Disc {2}, Redisc. Time {3:f1}, Tmin {4:f1}, Tave {5:f1}, Tmax {6:f1}",
										cam.s8CameraNumber,
										sc.statusMsg,
										cdd.NumDiscoveries,
										cdd.LastTime,
										cdd.MinTime,
										cdd.AveTime,
										cdd.MaxTime);
								}
								else
								{
									strFirstPart = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Cam {0} - {1}",
										cam.s8CameraNumber,
										sc.statusMsg);
								}
							}
							else
							{
								strFirstPart = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Cam {0} - {1}",
									cam.s8CameraNumber,
									sc.statusMsg);
							}
						}
						else
						{
							strFirstPart = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Cam {0} - {1}",
								cam.s8CameraNumber,
								sc.statusMsg);
						}
						//-------------------------------------------------------
						PointF pf = new PointF(0.0f, (5.0f + ((float)cam.s8CameraNumber * 15.0f)));
						Point pt = new Point(0, (5 + (cam.s8CameraNumber * 15)));
						// Each 15 px row is blanked before drawing so shorter text leaves no
						// remnants of the previous message.
						g.FillRectangle(new SolidBrush(Color.Black), new Rectangle(pt, new Size(m_pb.Width, 15)));
						// The match runs over the whole row, including the status message;
						// Transfer is tested first, so text containing both words is drawn green.
						if (strFirstPart.Contains(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Transfer")))
						{
							g.DrawString(strFirstPart, m_Font, m_Brush_Green, pf);
						}
						else if (strFirstPart.Contains(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Prog")))
						{
							g.DrawString(strFirstPart, m_Font, m_Brush_Red, pf);
						}
						else
						{
							g.DrawString(strFirstPart, m_Font, m_Brush_Yellow, pf);
						}
					}
				}
			}
			g.Dispose();
		}
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		private void fum_OnOneCameraUpdateComplete(object sender, FirmwareUpdateManager.OneCameraUpdateCompleteEventArgs e)
		{
			CCamera cam = e.CamUpdateInfo.camera;
			if (cam != null)
			{
				CamDiscData cdd = null;
				// Only cameras already seen as DetectedAndReady have an entry; others get no
				// stamp, and their next discovery creates an entry that is not timed.
				if (m_CamDiscData.TryGetValue(cam.strMacAddress_Camera, out cdd))
				{
					if (cdd != null)
					{
						// The next DetectedAndReady event for this camera measures its rediscovery
						// time from this moment.
						cdd.dtProgrammingCompleteTime = DateTime.Now;
					}
				}
			}
		}
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		private void m_fum_OnAllCameraUpdatesComplete(object sender, FirmwareUpdateManager.AllCameraUpdatesCompleteEventArgs e)
		{
			// Cleared without taking the lock; from here the next all-found discovery or timer
			// tick can launch a new cycle.
			m_bFirmwareUpdateTortureTestInProgress = false;
			// Turns live video streaming back on once every queued camera has finished.
			G.CameraMgr.LiveVideoStreamingEnabled(true);
		}
		//-----------------------------------------------------------------------
		private void CleanUpForExit(bool bSuccess)
		{
			// Removing a new delegate instance works because delegates compare equal by target and
			// method.
			m_fum.OnProgressStatusUpdate -= new FirmwareUpdateManager.ProgressStatusEvent(fum_OnProgressStatusUpdate);
			m_fum.OnOneCameraUpdateComplete -= new FirmwareUpdateManager.OneCameraUpdateComplete(fum_OnOneCameraUpdateComplete);
			m_fum.OnAllCameraUpdatesComplete -= new FirmwareUpdateManager.AllCameraUpdatesComplete(m_fum_OnAllCameraUpdatesComplete);
			// After this, any later cycle thread that reaches m_fum would find it null.
			m_fum = null;
			//---------------------------------------------------------------------------
			G.CameraMgr.LiveVideoStreamingEnabled(true);
			//-----------------------------------------------------------------------
			G.CameraMgr.OnAnyCameraDiscoveryStatusChanged -= new CCameraMgr.AnyCameraDiscoveryStatusChangedEvent(CameraMgr_OnAnyCameraDiscoveryStatusChanged);
			//---------------------------------------------------------------------------
		}
	};
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
}
