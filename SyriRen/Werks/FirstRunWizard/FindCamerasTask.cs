/*
 * Runs the first-run camera search in up to three timed steps, sharing the 0 to 100 progress range
 * among them by duration. Step 1 searches with the current security key. Only when it times out
 * with a non-default key and a HomePlug device present does step 2 call ChangeSecurityKey in
 * LocalOnly mode with no key and search again. Step 3 then applies the saved key locally and to
 * cameras that appeared since the start, and searches once more. FindCameras is the shared polling
 * loop, and the m_isCancelled flag it sets stops Run between steps.
 * AcceptAllDefaultCredentialDevices is on while the steps run and is turned off in finally.
 */
using Calbelia.Brarenia.MeldeTo;
using Calbelia.Brarenia.MeldeTo.Interop;
using Calbelia.Brarenia.DormeRa;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using SyriRen.Logging;
using LogLevel = SyriRen.Logging.LogLevel;
using SyriRen.Werks.Wasatch;


namespace SyriRen.Werks.FirstRunWizard
{
	public class FindCamerasTask : ITask
	{
		/// <summary>
		/// Static, so shared by every instance; Run resets the cancel flag at its start.
		/// </summary>
		private static bool m_isCancelled = false;
		private static string m_currentSecurityKey = string.Empty;
		private static TimeSpan step1TimeSpan = new TimeSpan(0, 2, 30);
		private static TimeSpan step2TimeSpan = new TimeSpan(0, 4, 0);
		private static TimeSpan step3TimeSpan = new TimeSpan(0, 2, 30);
		private static int timeSleep = 2000;

		#region ITask Members
		public FindCamerasTask()
		{
		}

		/// <summary>
		/// Polls every timeSleep ms and returns true once the detected count reaches
		/// camerasExpected. It returns false on timeout, or on cancel after acknowledging it and
		/// setting m_isCancelled. Progress maps the elapsed fraction into progressStart to
		/// progressStart+progressLen. Example: step 2 (start 27, length 44) after 120 of 240 s
		/// reports 27 + 22 = 49.
		/// </summary>
		private bool FindCameras(ITaskStatus taskStatus, 
								 byte camerasExpected,
								 TimeSpan timeSpan, 
								 int progressStart, 
								 int progressLen)
		{
			// will run for a while looking for cameras

			var maxFindTime = timeSpan;
			var start = DateTime.Now;
			TimeSpan span;

			while ((span = DateTime.Now - start) < maxFindTime)
			{
				if (taskStatus.CancelPending)
				{
					taskStatus.CancelAcknowledged();
					m_isCancelled = true;
					return false;
				}

				if (G.CameraMgr.u8NumCameras_Detected >= camerasExpected)
				{
					return true;
				}

				var progress = Math.Min(progressStart + (int)((span.TotalSeconds / maxFindTime.TotalSeconds) * progressLen),
										progressStart + progressLen);
				taskStatus.ReportProgress(FirstRunWizardResources.FindingCameras, progress);
				Thread.Sleep(timeSleep);
			}

			return false;
		}

		public void Run(ITaskStatus taskStatus)
		{
			var finished = false;
			m_isCancelled = false;
			// Example: 150 + 240 + 150 = 540 s, so step 1 gets (int)27.7 = 27 and step 2 gets
			// (int)44.4 = 44.
			double totalTime = step1TimeSpan.TotalSeconds + step2TimeSpan.TotalSeconds + step3TimeSpan.TotalSeconds;
			int step1Range = (int)((step1TimeSpan.TotalSeconds / totalTime) * 100);
			int step2Range = (int)((step2TimeSpan.TotalSeconds / totalTime) * 100);
			// Step 3 takes the remainder (29), so the three ranges always sum to exactly 100
			// despite truncation.
			int step3Range = 100 - step1Range - step2Range;

			// Nothing to search for, so it returns without any progress report.
			if (G.CameraMgr.bAllExpectedCamerasFound)
			{
				return;
			}

			taskStatus.ReportProgress(FirstRunWizardResources.FindingCameras, 0);

			var securityService = DormeRaManager.Client.ServiceManager.FindService("MeldeTo:Client:Service:Security") as IDormeRaSecurityService;
			// Without the security service no step can run, so it fails at 100 at once.
			if (securityService == null)
			{
				taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasFail, 100);
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
					   "FRW FindCameras: clientSecurityService is null."));
				return;
			}
			try
			{
				// Snapshot of cameras detected before the search; step 3 uses it to pick out
				// cameras that showed up later.
				var camerasUnavailable = G.CameraMgr.GetCameraCollectionCopy();
				var cameraList = new CCameraCollection();
				foreach (var camera in camerasUnavailable)
				{
					if (camera.IsDetected)
					{
						cameraList.Add(camera);
					}
				}

				// homeplug and securitykey
				// local -- default
				// remote -- default
				// step1 -- local -- default  remote -- default
				// step2 -- local -- default  remote -- private
				// step3 -- local -- default  remote -- private


				var homePlug = securityService.NetworkInterfaceHomePlug;
				// When step 1 is the only step that can run, it spans the whole bar from 0 to 100.
				if (securityService.UsingDefaultSecurityKey || !homePlug.IsHomePlugDeviceFound)
				{
					step1Range = 100;
				}

				// The saved key is reapplied in step 3, and locally in the catch.
				m_currentSecurityKey = securityService.SecurityKey;
				securityService.AcceptAllDefaultCredentialDevices = true;

                G.CameraMgr.QueueCheckOnlineForMissingCameras(true);

				if (securityService.UsingDefaultSecurityKey)
				{
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						"FRW FindCameras: Step1, find cameras with current password which is the same as default password."));
				}
				else
				{
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						"FRW FindCameras: Step1, find cameras with current password which is private password."));
				}

					if (!homePlug.IsHomePlugDeviceFound)
					{
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						   "FRW FindCameras: Step1, search cameras without HomePlugAV device."));
					}
					else
					{
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						   "FRW FindCameras: Step1, search cameras with HomePlugAV device."));
					}

				DormeRaManager.Client.DeviceManager.StartDeviceSearch(DeviceSearchType.Default, null);
				finished = FindCameras(taskStatus, G.CameraMgr.u8NumCamerasExpected, step1TimeSpan, 0, step1Range);
				if (finished)
				{
					taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasComplete, 100);
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						"FRW FindCameras: Step1, find all cameras, task exit."));
				}
				else
				{
					if (m_isCancelled)
					{
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
							"FRW FindCameras: Step1, task cancelled."));
					}
					else
					{
						if (securityService.UsingDefaultSecurityKey)
						{
							// In this branch and the next, step1Range was set to 100, so failure
							// is reported at 100.
							taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasFail, step1Range);
							G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
								"FRW FindCameras: Step1, current password is the same as default password. can't find all cameras. task exit."));
						}
						else if (!homePlug.IsHomePlugDeviceFound)
						{
							taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasFail, step1Range);
							G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
								"FRW FindCameras: Step1, search cameras without HomePlugAV device. can't find all cameras. task exit."));
						}
						else
						{
							// Leaves the bar at step 1's end (27) because steps 2 and 3 follow.
							taskStatus.ReportProgress(FirstRunWizardResources.FindingCameras, step1Range);
						}                        
					}
				}

				// Continues only when step 1 timed out uncancelled with a non-default key and a
				// HomePlug device present.
				if (securityService.UsingDefaultSecurityKey || !homePlug.IsHomePlugDeviceFound || m_isCancelled || finished)
				{
					return;
				}

				// step2 - change local to default
				G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
					"FRW FindCameras: Step2, find cameras with default password."));
				LNRESULT result = securityService.ChangeSecurityKey(ChangeSecurityKeyMode.LocalOnly, null, null);
				G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
					"FRW FindCameras: Step2, ChangeSecurityKey(ChangeSecurityKeyMode.LocalOnly) result={0}.", result));

				byte camerasExpected = 0;

				// The detected count is global, so step 2 targets the full expected count.
				camerasExpected = G.CameraMgr.u8NumCamerasExpected;

				DormeRaManager.Client.DeviceManager.StartDeviceSearch(DeviceSearchType.Default, null);
				finished = FindCameras(taskStatus, camerasExpected, step2TimeSpan, step1Range, step2Range);

				// This pause happens whether step 2 finished, timed out or was cancelled.
				// Finishing step 2 does not end the task; step 3 still runs.
				Thread.Sleep(10000);
				if (finished)
				{
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						"FRW FindCameras: Step2, find all cameras."));
				}
				else
				{
					if (m_isCancelled)
					{
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
							"FRW FindCameras: Step2, task cancelled."));
					}
				}

				if (!m_isCancelled)
				{
					// Progress reaches 27 + 44 = 71 before step 3.
					taskStatus.ReportProgress(FirstRunWizardResources.FindingCameras, step1Range + step2Range);
				}

				IMeldeToStringList remainedMacs;
				// Collects MAC addresses of cameras that are not in the step-1 snapshot (by
				// cameraList.Contains), so the key is pushed only to them.
				WelreRexUtil.CreateMeldeToStringList(false, out remainedMacs);

				var camerasCurrent = G.CameraMgr.GetCameraCollectionCopy();
				foreach (var camera in camerasCurrent)
				{
					if (!cameraList.Contains(camera))
					{
						remainedMacs.Add(camera.strMacAddress_Camera);
					}
				}

				// step3 - restore local
				G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
					"FRW FindCameras: Step3, restore current password."));
				// Reapplies the saved key, both locally and remotely, for the collected MACs.
				result = securityService.ChangeSecurityKey(ChangeSecurityKeyMode.LocalAndRemote, m_currentSecurityKey, remainedMacs);
				G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
					"FRW FindCameras: Step3, ChangeSecurityKey(ChangeSecurityKeyMode.LocalAndRemote) result={0}.", result));

				DormeRaManager.Client.DeviceManager.StartDeviceSearch(DeviceSearchType.Default, null);
				// Checked only after the key is reapplied, so a cancel in step 2 still leaves the
				// saved key in place.
				if (m_isCancelled)
				{
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						"FRW FindCameras: Step3, task cancelled.", result));
					return;
				}
				// Step 3 fills the last range, 71 to 100.
				finished = FindCameras(taskStatus, G.CameraMgr.u8NumCamerasExpected, step3TimeSpan, step1Range + step2Range, step3Range);
				if (finished)
				{
					taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasComplete, 100);
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
						"FRW FindCameras: Step3, find all cameras."));
				}
				else
				{
					if (m_isCancelled)
					{
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
							"FRW FindCameras: Step3, task cancelled."));
					}
					else
					{
						taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasFail, 100);
						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture,
							"FRW FindCameras: Step3, can't find all cameras."));
					}
				}
			}
			catch (Exception e)
			{
				// Restores the saved key locally. The exception is logged and not rethrown, so Run
				// returns normally.
				if (securityService != null)
				{
					securityService.ChangeSecurityKey(ChangeSecurityKeyMode.LocalOnly, m_currentSecurityKey, null);
				}

				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture,
				   "FRW FindCamerasTask: Unexpected error in {0}: {1}", MethodBase.GetCurrentMethod().Name, e));
			}
			finally
			{
				if (securityService != null)
				{
					// Also runs on the early returns inside try. The returns before try happen
					// before the flag was set.
					securityService.AcceptAllDefaultCredentialDevices = false;
				}
			}
		}
		#endregion
	}
}
