/*
 * Builds a pan/tilt/zoom panel of windowless widgets: a preview editor, four nudge arrows around
 * it, home and undo buttons, a camera combo and a zoom slider flanked by zoom buttons. The preview
 * editor raises position changes. Its handler maps the new width onto the slider, pushes the
 * position to Presenter, then re-enables controls from the editor's Can* flags. Those flags apply
 * only while the presenter's selected camera is detected and can control PTZ. Arrow keys click the
 * nudge buttons, and other keys and the mouse wheel go to the preview unless a windowless control
 * holds capture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Settings;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.PanTiltZoom
{
	/// <summary>
	/// Implements ISynchronizeInvoke through the Control base, which is what lets ShowWarning
	/// marshal calls from other threads with InvokeRequired and Invoke.
	/// </summary>
	public class PtzControls : WindowlessHost, IPtzView, ISynchronizeInvoke
	{
		/// <summary>
		/// Order matters: InitializeComponent creates m_warningToolTip before its title is set, and
		/// InitializeWindowlessControls creates m_ptzEditAndPreview before
		/// RegisterForInternalEvents subscribes to it.
		/// </summary>
		public PtzControls()
		{
			//Force the creation of the window handle
			IntPtr bogus = this.Handle;

			//Make sure BackgroundImage does not tile our background image
			BackgroundImageLayout = ImageLayout.None;

			//Initialize the widgets normally used to host windowed controls, even if we use them windowless
			InitializeComponent();

			//Initialize the image buttons and register for events
			this.InitializeWindowlessControls();
			// Subscribing here needs m_ptzEditAndPreview to exist already; Dispose removes the
			// same handler.
			this.RegisterForInternalEvents();
			Font = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
			m_warningToolTip.ToolTipTitle = Resources.Warning;
		}

		/// <summary>
		/// Null is tolerated by OnSelectedCameraChanged and UpdateRepositionAndZoomControlsEnabled,
		/// but Preview_PtzPositionChanged reads it directly, so it must be set before the preview
		/// raises position changes.
		/// </summary>
		public PtzPresenter Presenter
		{
			get;
			set;
		}

		/// <summary>
		/// Each call adds another SelectedItemChanged subscription, so calling this twice makes
		/// OnSelectedCameraChanged run twice per selection change.
		/// </summary>
		public void SetCamerasDataSource(BindingList<CameraInfo> dataSource)
		{
			m_camerasComboButton.DataSource = dataSource;
			m_camerasComboButton.SelectedItemChanged += OnSelectedCameraChanged;	// Assign event after changing the DataSource so as not to trigger it immediately
		}

		/// <summary>
		/// The AddRange array assigns every widget field inline, so all the Initialize* helpers
		/// below must run after it or they would hit null fields.
		/// </summary>
		private void InitializeWindowlessControls()
		{
			//Add the reset buttons
			this.WindowlessControls.AddRange(new WindowlessControl[]
                {
                    m_homeButton = new WindowlessButton(this),
                    m_undoButton = new WindowlessButton(this),
                    m_repositionLeftButton = new PtzWindowlessRepositionButton(this, ArrowDirection.Left),
                    m_repositionUpButton = new PtzWindowlessRepositionButton(this, ArrowDirection.Up),
                    m_repositionRightButton = new PtzWindowlessRepositionButton(this, ArrowDirection.Right),
                    m_repositionDownButton = new PtzWindowlessRepositionButton(this, ArrowDirection.Down),
                    m_ptzEditAndPreview = new PtzWindowlessPtzEditAndPreview(this),
                    m_camerasComboButton = new PtzCamerasComboButton(this),
                    m_zoomOutButton = new PtzWindowlessZoomButton(this, PtzWindowlessZoomButton.ZoomDirection.ZoomOut),
                    m_zoomInButton = new PtzWindowlessZoomButton(this, PtzWindowlessZoomButton.ZoomDirection.ZoomIn),
                    m_zoomRange = new PtzWindowlessZoomRangeControl(this),
                });

			InitializeToolTips();
			InitializeResetButtons();
			InitializeRepositionButtons();
			InitializeCameraButtons();
			InitializeZoomButtons();

			//Disable the reposition and zoom controls until there is a preview to work with
			m_ptzEditAndPreview.Enabled = true;
			// These stay off until UpdateRepositionAndZoomControlsEnabled runs, from EnablePreview
			// or from a preview position change.
			m_repositionLeftButton.Enabled = false;
			m_repositionRightButton.Enabled = false;
			m_repositionUpButton.Enabled = false;
			m_repositionDownButton.Enabled = false;
			m_zoomOutButton.Enabled = false;
			m_zoomInButton.Enabled = false;
			m_zoomRange.Enabled = false;
		}

		/// <summary>
		/// Camera numbers are 1-based and combo indices 0-based: camera 1 selects index 0.
		/// OnSelectedCameraChanged does the reverse by adding 1.
		/// </summary>
		public void SelectCameraNumber(SByte value)
		{
			m_camerasComboButton.SelectedItemIndex = value - 1;
		}

		public void SetPreviewPtz(Ptz ptz)
		{
			m_ptzEditAndPreview.SetPtz(ptz);
		}

		public void SetPreviewPtzPosition(RectangleF position)
		{
			m_ptzEditAndPreview.SetPtzPreviewPosition(position);
		}

		/// <summary>
		/// Recomputing right away keeps the nudge, zoom, home and undo buttons in step with the
		/// preview's new state.
		/// </summary>
		public void EnablePreview(bool isEnabled)
		{
			m_ptzEditAndPreview.Enabled = isEnabled;
			UpdateRepositionAndZoomControlsEnabled();
		}

		public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return G.MainForm.ShowModalMessageBox(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public void ShowWarning(string message)
		{
			// Off the UI thread, the call is re-posted through Invoke and the caller blocks until
			// it finishes. On the UI thread InvokeRequired is false, so the recursive call falls
			// through to the tooltip code.
			if (InvokeRequired)
			{
				Invoke(new Action(() => ShowWarning(message)));
				return;
			}

			// Hiding first restarts the balloon so a new message replaces any visible one. The
			// balloon is shown at offset (0, -120) from this control for 20000 ms, that is 20
			// seconds.
			m_warningToolTip.Hide(this);
			m_warningToolTip.Show(message, this, 0, -120, 20000);
		}

		public void ClearWarning()
		{
			// Unlike ShowWarning this does not check InvokeRequired, so it has to be called on the
			// UI thread.
			m_warningToolTip.Hide(this);
		}

		public PtzWindowlessPtzEditAndPreview PtzEditAndPreviewControl { get { return m_ptzEditAndPreview; } }

		private void InitializeToolTips()
		{
			m_homeButton.ToolTipText = PtzControlResources.PtzToolTip_HomeButton;
			m_undoButton.ToolTipText = PtzControlResources.PtzToolTip_UndoButton;
			m_ptzEditAndPreview.ToolTipText = PtzControlResources.PtzToolTip_EditAndPreview_NotActive;
			m_repositionLeftButton.ToolTipText = PtzControlResources.PtzToolTip_RepositionLeftButton;
			m_repositionUpButton.ToolTipText = PtzControlResources.PtzToolTip_RepositionUpButton;
			m_repositionRightButton.ToolTipText = PtzControlResources.PtzToolTip_RepositionRightButton;
			m_repositionDownButton.ToolTipText = PtzControlResources.PtzToolTip_RepositionDownButton;
			m_camerasComboButton.ToolTipText = null;	// Must be dynamically set.
			m_zoomOutButton.ToolTipText = PtzControlResources.PtzToolTip_ZoomOutButton;
			m_zoomInButton.ToolTipText = PtzControlResources.PtzToolTip_ZoomInButton;
			// A factor of 1.0 matches the initial unzoomed state: Preview_PtzPositionChanged
			// computes zoomMin / width, which is 1 when the width equals the maximum zoom-out
			// width.
			m_zoomRange.ToolTipText = string.Format(CultureInfo.CurrentCulture, PtzControlResources.PtzToolTip_ZoomRangeButtonFormat, 1.0f);
		}
		/// <summary>
		/// Both buttons start disabled; UpdateRepositionAndZoomControlsEnabled later enables them
		/// from CanGoToHome and CanUndoSession.
		/// </summary>
		private void InitializeResetButtons()
		{
			//Set the reset icons
			m_homeButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.HomeButton_Normal.png", false);
			m_homeButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.HomeButton_Hot.png", false);
			m_homeButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.HomeButton_Disabled.png", false);
			m_homeButton.PressedOffsetY = 1;
			m_homeButton.Click += OnHomeButtonClicked;
			m_homeButton.Enabled = false;

			m_undoButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.UndoButton_Normal.png", false);
			m_undoButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.UndoButton_Hot.png", false);
			m_undoButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.UndoButton_Disabled.png", false);
			m_undoButton.PressedOffsetY = 1;
			m_undoButton.Click += OnUndoButtonClicked;
			m_undoButton.Enabled = false;
		}
		/// <summary>
		/// Each arrow's pressed offset moves it one pixel toward the preview: left +X, right -X, up
		/// +Y, down -Y. The up and down images are aligned to their outer edge.
		/// </summary>
		private void InitializeRepositionButtons()
		{
			//
			//Set the reposition arrow icons
			//
			m_repositionLeftButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionLeftButton_Disabled.png", false);
			m_repositionLeftButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionLeftButton_Hot.png", false);
			m_repositionLeftButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionLeftButton_Normal.png", false);
			m_repositionLeftButton.PressedOffsetX = 1;


			m_repositionUpButton.ImageAlign = ContentAlignment.TopCenter;
			m_repositionUpButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionUpButton_Disabled.png", false);
			m_repositionUpButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionUpButton_Hot.png", false);
			m_repositionUpButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionUpButton_Normal.png", false);
			m_repositionUpButton.PressedOffsetY = 1;


			m_repositionRightButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionRightButton_Disabled.png", false);
			m_repositionRightButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionRightButton_Hot.png", false);
			m_repositionRightButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionRightButton_Normal.png", false);
			m_repositionRightButton.PressedOffsetX = -1;


			m_repositionDownButton.ImageAlign = ContentAlignment.BottomCenter;
			m_repositionDownButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionDownButton_Disabled.png", false);
			m_repositionDownButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionDownButton_Hot.png", false);
			m_repositionDownButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.PtzRepositionDownButton_Normal.png", false);
			m_repositionDownButton.PressedOffsetY = -1;
		}

		private void InitializeCameraButtons()
		{
			// Leave empty
			m_camerasComboButton.Text = "";
		}

		/// <summary>
		/// The pressed offsets move each zoom button one pixel toward the slider it overlaps: zoom
		/// in sits on the slider's left, zoom out on its right. UpdateLayoutZoomControls sizes the
		/// slider from BackgroundImage and the buttons from ImageNormal.
		/// </summary>
		private void InitializeZoomButtons()
		{
			m_zoomOutButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.ZoomOut_Disabled.png", false);
			m_zoomOutButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.ZoomOut_Hot.png", false);
			m_zoomOutButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.ZoomOut_Normal.png", false);
			m_zoomOutButton.PressedOffsetX = -1;

			m_zoomInButton.ImageDisabled = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.ZoomIn_Disabled.png", false);
			m_zoomInButton.ImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.ZoomIn_Hot.png", false);
			m_zoomInButton.ImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.ZoomIn_Normal.png", false);
			m_zoomInButton.PressedOffsetX = 1;

			m_zoomRange.BackgroundImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderBackground.png", false);
			m_zoomRange.FillImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderFill.png", false);
			m_zoomRange.ThumbImageHot = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderThumb_Hot.png", false);
			m_zoomRange.ThumbImageNormal = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderThumb_Normal.png", false);
			m_zoomRange.ThumbHorizontalAdj = 6;

			m_ptzEditAndPreview.BackgroundImage = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.PanTiltZoom.EditBackgroundDark.png", false);
		}

		/// <summary>
		/// Paired with UnregisterForInternalEvents; Dispose calls the unregister step.
		/// </summary>
		protected void RegisterForInternalEvents()
		{
			m_ptzEditAndPreview.PtzPreviewPositionChanged += Preview_PtzPositionChanged;
		}

		protected void UnregisterForInternalEvents()
		{
			m_ptzEditAndPreview.PtzPreviewPositionChanged -= Preview_PtzPositionChanged;
		}

		/// <summary>
		/// Slider value = (zoomMin - width) / (zoomMin - zoomMax), so it is 0 at the widest view
		/// and 1 at the narrowest. Example: zoomMin 400, zoomMax 100, width 250 gives 150 / 300 =
		/// 0.5, and the tooltip factor is 400 / 250 = 1.6. These are float divisions, so equal
		/// bounds or a zero width give NaN or infinity rather than an exception.
		/// </summary>
		private void Preview_PtzPositionChanged(object sender, PtzWindowlessPtzEditAndPreview.PtzPreviewPositionChangedEventArgs e)
		{
			//Calculate the zoom
			float newZoomValue = e.NewPtzPosition.Width;
			// Only the widths of the two presenter sizes take part in the calculation.
			Size maxZoomOutPtzSize = Presenter.MaxZoomOutPtzSize;
			float zoomMin = maxZoomOutPtzSize.Width;
			float zoomMax = Presenter.MaxZoomInPtzSize.Width;

			//Convert to zoom factor
			m_zoomRange.Value = (zoomMin - newZoomValue) / (zoomMin - zoomMax);
			m_zoomRange.ToolTipText = string.Format(CultureInfo.CurrentCulture, PtzControlResources.PtzToolTip_ZoomRangeButtonFormat, zoomMin / newZoomValue);

			//Update the presenter
			Presenter.CurrentPtzPosition = e.NewPtzPosition;

			// A move can change the preview's Can* flags, such as reaching an edge, so enabling is
			// recomputed after every change.
			UpdateRepositionAndZoomControlsEnabled();
		}

		/// <summary>
		/// The sender is cast to PtzCamerasComboButton, so this handler assumes only that combo is
		/// wired to it.
		/// </summary>
		private void OnSelectedCameraChanged(object sender, EventArgs e)
		{
			if (Presenter != null)
				Presenter.SelectedCameraNumber = (sbyte)(((PtzCamerasComboButton)sender).SelectedItemIndex + 1);
		}

		/// <summary>
		/// Only the preview is asked to move; button enabling is refreshed by other paths, such as
		/// the position-change handler or EnablePreview.
		/// </summary>
		private void OnHomeButtonClicked(object sender, EventArgs e)
		{
			m_ptzEditAndPreview.GoToHome();
		}

		private void OnUndoButtonClicked(object sender, EventArgs e)
		{
			m_ptzEditAndPreview.UndoSession();
		}

		/// <summary>
		/// All nine widgets are enabled only when a presenter exists and its selected camera is
		/// both detected and PTZ-capable. Otherwise every one is forced off, whatever the preview
		/// reports.
		/// </summary>
		protected void UpdateRepositionAndZoomControlsEnabled()
		{
			ICamera camera = null;
			if (Presenter != null)
				camera = Presenter.SelectedCamera;

			if (camera != null && camera.IsDetected && camera.CanControlPtz)
			{
				m_homeButton.Enabled = m_ptzEditAndPreview.CanGoToHome;
				m_undoButton.Enabled = m_ptzEditAndPreview.CanUndoSession;
				m_repositionLeftButton.Enabled = m_ptzEditAndPreview.CanNudgeLeft;
				m_repositionRightButton.Enabled = m_ptzEditAndPreview.CanNudgeRight;
				m_repositionUpButton.Enabled = m_ptzEditAndPreview.CanNudgeUp;
				m_repositionDownButton.Enabled = m_ptzEditAndPreview.CanNudgeDown;
				m_zoomOutButton.Enabled = m_ptzEditAndPreview.CanZoomOut;
				m_zoomInButton.Enabled = m_ptzEditAndPreview.CanZoomIn;
				// The slider stays usable while zooming is possible in at least one direction.
				m_zoomRange.Enabled = m_ptzEditAndPreview.CanZoomOut || m_ptzEditAndPreview.CanZoomIn;
			}
			else
			{
				m_homeButton.Enabled = false;
				m_undoButton.Enabled = false;
				m_repositionLeftButton.Enabled = false;
				m_repositionRightButton.Enabled = false;
				m_repositionUpButton.Enabled = false;
				m_repositionDownButton.Enabled = false;
				m_zoomOutButton.Enabled = false;
				m_zoomInButton.Enabled = false;
				m_zoomRange.Enabled = false;
			}
		}

		/// <summary>
		/// The Width check skips layout while the control has no size. Call order is a dependency
		/// chain: the preview bounds feed the arrows, the down arrow's bottom places the combo, and
		/// the combo's bottom places the zoom row.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			if (Width > 0)
			{
				UpdateLayoutResetButtons();
				UpdateLayoutEditAndPreviewControl();
				UpdateLayoutRepositionButtons();
				UpdateLayoutCameraButtons();
				UpdateLayoutZoomControls();
			}
		}

		private void UpdateLayoutResetButtons()
		{
			// Each button is sized to its normal image; home sits 6 px from the left edge and undo
			// 6 px from the right edge.
			m_homeButton.Bounds = new Rectangle(6, 0, m_homeButton.ImageNormal.Width, m_homeButton.ImageNormal.Height);
			m_undoButton.Bounds = new Rectangle(Width - m_undoButton.ImageNormal.Width - 6, 0, m_undoButton.ImageNormal.Width, m_undoButton.ImageNormal.Height);
		}

		/// <summary>
		/// A fixed 188x141 area inflated by 1 px per side gives 190x143, centered 37 px from the
		/// top. Example: Width 300 gives x = (300 - 190) / 2 = 55.
		/// </summary>
		protected void UpdateLayoutEditAndPreviewControl()
		{
			//Set the bounds for our windowless edit and preview control
			Rectangle unpaddedBounds = new Rectangle(0, 0, 188, 141);
			Size paddedSize = Rectangle.Inflate(unpaddedBounds, 1, 1).Size;
			m_ptzEditAndPreview.Bounds = new Rectangle(new Point((Width - paddedSize.Width) / 2, 37), paddedSize);
		}

		/// <summary>
		/// Each arrow is a strip _repositionButtonBreadth thick hugging one side of the preview.
		/// With the preview at x 55, the left strip spans x 28 to 55.
		/// </summary>
		protected void UpdateLayoutRepositionButtons()
		{
			//Left button
			Rectangle editBounds = m_ptzEditAndPreview.Bounds;
			m_repositionLeftButton.Bounds = new Rectangle(editBounds.Left - _repositionButtonBreadth, editBounds.Top, _repositionButtonBreadth, editBounds.Height);

			//Up button
			m_repositionUpButton.Bounds = new Rectangle(editBounds.Left, editBounds.Top - _repositionButtonBreadth, editBounds.Width, _repositionButtonBreadth);

			//Right button
			m_repositionRightButton.Bounds = new Rectangle(editBounds.Right, editBounds.Top, _repositionButtonBreadth, editBounds.Height);

			//Down button
			m_repositionDownButton.Bounds = new Rectangle(editBounds.Left, editBounds.Bottom, editBounds.Width, _repositionButtonBreadth);
		}

		/// <summary>
		/// The combo goes 20 px below the bottom of the down arrow.
		/// </summary>
		protected void UpdateLayoutCameraButtons()
		{
			const int upMargin = 20;
			CenterHorizontally(m_repositionDownButton.Bottom + upMargin, 0, 0, m_camerasComboButton);
		}

		/// <summary>
		/// The slider is centered under the preview, 15 px below the combo, and as tall as a zoom
		/// button image. Each zoom button overlaps the slider by 8 px. Example: preview center 150
		/// and bar width 120 put the slider at 90; a 30 px zoom-in button starts at 90 - 22 = 68.
		/// </summary>
		protected void UpdateLayoutZoomControls()
		{
			int zoomButtonWidth = m_zoomOutButton.ImageNormal.Width;
			int zoomButtonHeight = m_zoomOutButton.ImageNormal.Height;

			int zoomBarWidth = m_zoomRange.BackgroundImage.Width;
			int top = m_camerasComboButton.Bottom + 15;

			int left = m_ptzEditAndPreview.Bounds.Left + m_ptzEditAndPreview.Bounds.Width / 2 - zoomBarWidth / 2;
			m_zoomRange.Bounds = new Rectangle(left, top, zoomBarWidth, zoomButtonHeight);
			m_zoomInButton.Bounds = new Rectangle(m_zoomRange.Left - (zoomButtonWidth - 8), top, zoomButtonWidth, zoomButtonHeight);
			m_zoomOutButton.Bounds = new Rectangle(m_zoomRange.Right - 8, top, zoomButtonWidth, zoomButtonHeight);
		}

		/// <summary>
		/// Taking focus on any click lets later arrow and other keys reach OnKeyDown.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
		}

		/// <summary>
		/// Wheel input drives the preview's zoom path unless some windowless control holds mouse
		/// capture, in which case the base host handles it.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (!WindowlessControls.ControlHasCatpure)
				m_ptzEditAndPreview.OnMouseWheel(e);
			else
				base.OnMouseWheel(e);
		}

		/// <summary>
		/// Arrow keys are normally consumed as focus navigation; returning true makes them arrive
		/// in OnKeyDown as nudges.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					return true;
				default:
					return base.IsInputKey(keyData);
			}
		}

		/// <summary>
		/// Arrow keys always go to the nudge buttons, even while a control holds capture; only
		/// other keys depend on the capture check.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Left:
					m_repositionLeftButton.DoClick();
					break;
				case Keys.Right:
					m_repositionRightButton.DoClick();
					break;
				case Keys.Up:
					m_repositionUpButton.DoClick();
					break;
				case Keys.Down:
					m_repositionDownButton.DoClick();
					break;
				default:
					if (!WindowlessControls.ControlHasCatpure)
						m_ptzEditAndPreview.OnKeyDown(e);
					else
						base.OnKeyDown(e);
					break;
			}
		}

		/// <summary>
		/// The handler is unsubscribed whether or not disposing is true, before components and the
		/// base are released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.UnregisterForInternalEvents();

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PtzControls));
			this.m_warningToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// m_warningToolTip
			// 
			this.m_warningToolTip.AutomaticDelay = 0;
			this.m_warningToolTip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.m_warningToolTip.IsBalloon = true;
			this.m_warningToolTip.ShowAlways = true;
			this.m_warningToolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Warning;
			// 
			// PtzControls
			// 
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Thickness in pixels of each reposition strip around the preview.
		/// </summary>
		const int _repositionButtonBreadth = 27;

		private WindowlessButton m_homeButton;
		private WindowlessButton m_undoButton;
		private PtzWindowlessPtzEditAndPreview m_ptzEditAndPreview;
		private PtzWindowlessRepositionButton m_repositionLeftButton;
		private PtzWindowlessRepositionButton m_repositionUpButton;
		private PtzWindowlessRepositionButton m_repositionRightButton;
		private PtzWindowlessRepositionButton m_repositionDownButton;
		private PtzCamerasComboButton m_camerasComboButton;
		private PtzWindowlessZoomButton m_zoomOutButton;
		private PtzWindowlessZoomButton m_zoomInButton;
		private PtzWindowlessZoomRangeControl m_zoomRange;
		/// <summary>
		/// Owns m_warningToolTip, created with it in InitializeComponent, so disposing components
		/// also disposes the tooltip.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Balloon tooltip configured in InitializeComponent; its title comes from the constructor,
		/// and it is shown by ShowWarning and hidden by ClearWarning.
		/// </summary>
		private ToolTip m_warningToolTip;
	}
}
