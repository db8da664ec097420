/*
 * Shows a borderless splash window with a version line, a status line and a tick-image progress
 * bar, all drawn as windowless controls over a localized background bitmap. The constructor builds
 * and shows the window at once. Other threads drive it through the public _ThreadSafe methods,
 * which marshal onto the UI thread when needed. The form refuses every close request except one
 * raised by Close_ThreadSafe_Async, which fades the window out first.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SyriRen.Interop;
using SyriRen.Werks.Controls.Windowless;
using System.Drawing;

namespace SyriRen.Werks
{
	public class SplashScreen : WindowlessHostLayeredUpdate
	{
		private IContainer components;
		private WindowlessLabel m_versionText;
		private WindowlessLabel m_progressText;
		private WindowlessProgressBar m_progress;
		/// <summary>
		/// OnClosing allows a close only while this is nonzero, and only Close_ThreadSafe_Async
		/// increments it.
		/// </summary>
		private int m_validCloseRequestsCount;

		public SplashScreen()
		{
			InitializeComponent();
			InitializeWindowlessControls();

			BackgroundImage = (Image)ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.SplashScreen.png");

			// The form shows itself during construction, so callers do not call Show.
			Show();
			UpdateWindow();
		}

		void InitializeWindowlessControls()
		{
			WindowlessControls.AddRange(new WindowlessControl[]
			{
				m_versionText 	= new WindowlessLabel(this),
				m_progressText 	= new WindowlessLabel(this),
				m_progress 		= new WindowlessProgressBar(this)
			});

			m_versionText.Text = Properties.Resources.SplashScreenVersionString;
			m_versionText.Font = new Font("Arial", 8, FontStyle.Bold);
			m_versionText.Foreground = Color.White;

			m_progressText.Font = new Font("Arial", 8, FontStyle.Regular);
			m_progressText.Foreground = Color.White;

			m_progress.ImageTick_Empty = (Bitmap)ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.ProgressTick_Empty.png");
			m_progress.ImageTick_Full = (Bitmap)ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.ProgressTick_Full.png");
			m_progress.TickSpacing = 3;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Positions are fixed pixel offsets and are not scaled, matching AutoScaleMode.None.
			m_versionText.Bounds = new Rectangle(218, 240, 270, 15);
			m_progressText.Bounds = new Rectangle(m_versionText.Left, m_versionText.Bottom, 270, 15);
			// The bar's height comes from the empty tick image, so that image must already be
			// assigned, which InitializeWindowlessControls does before the constructor calls Show.
			m_progress.Bounds = new Rectangle(m_versionText.Left + 2, m_progressText.Bottom + 2, 270, m_progress.ImageTick_Empty.Height);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// While no valid request has been counted, any close, such as Alt+F4 or a system
			// request, is cancelled.
			e.Cancel = m_validCloseRequestsCount == 0;

			base.OnClosing(e);
		}

		protected override void WndProc(ref Message m)
		{
			// Answering every hit test with HTCAPTION makes the whole window act as a title bar,
			// so it can be dragged.
			if (m.Msg == WindowsMessage.WM_NCHITTEST)
				m.Result = (IntPtr)WindowsMessage.HTCAPTION;
			else
				base.WndProc(ref m);
		}

		public void ChangeProgressText_ThreadSafe_Async(string text)
		{
			if (InvokeRequired)
				BeginInvoke(new ChangeProgressText_Delegate(ChangeProgressText_ThreadSafe_Async), text);
			else
				m_progressText.Text = text;
		}
		delegate void ChangeProgressText_Delegate(string text);
		public void UpdateProgress_ThreadSafe_Async(int progress, int totalProgress)
		{
			if (InvokeRequired)
				BeginInvoke(new UpdateProgress_Delegate(UpdateProgress_ThreadSafe_Async), progress, totalProgress);
			else
				m_progress.Value = (float)progress / (float)totalProgress;
		}
		delegate void UpdateProgress_Delegate(int progress, int totalProgress);

		public void Activate_ThreadSafe_Async()
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Activate_ThreadSafe_Async));
			else
				Activate();
		}

		public void SetTopMost_ThreadSafe_Sync(bool isTopMost)
		{
			// Invoke blocks the caller until TopMost is set, unlike the other methods here, which
			// queue work with BeginInvoke and return.
			if (InvokeRequired)
				Invoke(new SetTopMost_Delegate(SetTopMost_ThreadSafe_Sync), isTopMost);
			else
				TopMost = isTopMost;
		}
		delegate void SetTopMost_Delegate(bool isTopMost);

		public void Close_ThreadSafe_Async()
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Close_ThreadSafe_Async));
			else
			{
				// Fades the window out over 200 milliseconds before it closes.
				User32.AnimateWindow(Handle, 200, User32.AnimateWindowFlags.AW_HIDE | User32.AnimateWindowFlags.AW_BLEND);

				// Counting this request lets OnClosing accept the Close call that follows.
				m_validCloseRequestsCount++;
				Close();
			}
		}

		/// <summary>
		/// Prevent painting of the background image
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Prevent painting of any background
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();

			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
            this.SuspendLayout();
            // 
            // SplashScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
		}
	}
}
