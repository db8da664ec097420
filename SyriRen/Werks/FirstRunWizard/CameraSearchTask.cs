/*
 * Polls CameraMgr once a second, for up to two and a half minutes, until it reports all expected
 * cameras found. Progress is elapsed time as a percentage. A pending cancel is acknowledged and
 * ends the loop, and a timeout reports the failure message at 100.
 */
using System;
using System.Threading;

namespace SyriRen.Werks.FirstRunWizard
{
	internal class CameraSearchTask : ITask
	{
		static readonly TimeSpan _maxFindTime = new TimeSpan(0, 2, 30);

		public void Run(ITaskStatus taskStatus)
		{
			taskStatus.ReportProgress(FirstRunWizardResources.FindingCameras, 0);

			// will run for a while looking for cameras, checking every second

			var start = DateTime.Now;
			TimeSpan span;

			while ((span = (DateTime.Now - start)) < _maxFindTime)
			{
				if (taskStatus.CancelPending)
				{
					taskStatus.CancelAcknowledged();
					return;
				}

				if (G.CameraMgr.bAllExpectedCamerasFound)
				{
					taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasComplete, 100);
					return;
				}

				// Example: 75 s into the 150 s window gives (75/150)*100 = 50.
				var progress = Math.Min((int)((span.TotalSeconds/_maxFindTime.TotalSeconds)*100), 100);
				taskStatus.ReportProgress(FirstRunWizardResources.FindingCameras, progress);

				Thread.Sleep(1000);
			}

			taskStatus.ReportProgress(FirstRunWizardResources.FindingCamerasFail, 100);
		}
	}
}
