/*
 * A settings page that creates its view model on the first read of ViewModel, binds its controls
 * to it, and drives a run/cancel button through the view model's test events. A click starts an
 * async test and subscribes to the test events. When the view model reports a long run, the button
 * becomes a cancel button. Ending or cancelling restores the button and unsubscribes.
 */
using System;
using System.Windows.Forms;
using SyriRen.Controls;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
	public partial class DiagnosticsPowerlineSettings : SettingsPage
	{
		#region *** Constructors ***

		public DiagnosticsPowerlineSettings()
		{
			InitializeComponent();
		}

		#endregion

		#region *** ISettingsPage interface ***

		public override ISettingsViewModel ViewModel
		{
			get
			{
				// Creation and binding happen only once; TrackForDispose ties the view model's
				// lifetime to components.
				if( m_viewModel == null )
				{
					m_viewModel = new DiagnosticsPowerlineSettingsViewModel( this );
					TrackForDispose( ref components, m_viewModel );

					BindToViewModel();
				}
				return m_viewModel;
			}
		}

		#endregion

		#region *** Private methods ***

		private void BindToViewModel()
		{
			ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
			ControlHelpers.CreateBinding(AdditionalInfoLinkLabel, "Visible", m_viewModel, "AtLeastOneCameraHasIssue");
			CameraList.DataSource = m_viewModel.Cameras;

			CameraList.ItemsFactory = new ItemViewFactory<CameraPerformanceItemTemplate>();
		}

		private void RunTestButton_Click( object sender, EventArgs e )
		{
			// Only TestRunningLong sets this flag, so a click cancels only after the view model
			// reports a long run.
			if( m_buttonUsedForCancel )
			{
				// Unsubscribing before CancelTest means any TestEnding raised during the cancel
				// does not reach this page.
				TestEndingOrCanceled();
				using( new WaitCursor() )
				{
					m_viewModel.CancelTest();
				}
			}
			else
			{
				// Disabled until TestRunningLong or the test's end, so a second click cannot start
				// an overlapping test.
				RunTestButton.Enabled = false;
				m_viewModel.TestStarting += m_viewModel_TestStarting;
				m_viewModel.TestRunningLong += m_viewModel_TestRunningLong;
				m_viewModel.TestEnding += m_viewModel_TestEnding;
				m_viewModel.RunTestAsync();
			}
		}

		void m_viewModel_TestStarting(object sender, EventArgs e)
		{
		}

		void m_viewModel_TestRunningLong(object sender, EventArgs e)
		{
			m_buttonUsedForCancel = true;
			RunTestButton.Text = Resources.Settings_Diagnostics_CancelTest;
			RunTestButton.Enabled = true;
		}

		void m_viewModel_TestEnding(object sender, EventArgs e)
		{
			TestEndingOrCanceled();
		}

		private void TestEndingOrCanceled()
		{
			// Test events may arrive off the UI thread, so this re-queues itself on the control's
			// thread before touching the button.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(TestEndingOrCanceled));
				return;
			}

			m_buttonUsedForCancel = false;
			RunTestButton.Text = Resources.Settings_Diagnostics_RunTestAgain;
			RunTestButton.Enabled = true;
			m_viewModel.TestStarting -= m_viewModel_TestStarting;
			m_viewModel.TestRunningLong -= m_viewModel_TestRunningLong;
			m_viewModel.TestEnding -= m_viewModel_TestEnding;
		}

		private void AdditionalInfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			UrlManager.LaunchUrlInWebBrowser(UrlManager.UrlName.KnowledgeBase_PowerlineStrength);
		}

		#endregion

		#region *** Private variables ***

		private DiagnosticsPowerlineSettingsViewModel m_viewModel;
		private bool m_buttonUsedForCancel;

		#endregion
	}
}
