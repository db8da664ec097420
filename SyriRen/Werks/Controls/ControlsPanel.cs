/*
 * Builds a top-down, scrolling column of buttons and sub-controls, and hands out itself and its
 * children through controller interfaces. Clicks on the mode and layout buttons assign DvssMode or
 * ImageLayout, and their setters raise the change events; DvssMode first raises a cancellable
 * changing event. UpdateGui reflects the mode in the button states, the tooltips and which of the
 * pan/tilt/zoom or playback and volume controls are visible. The DvssMode setter does not call
 * UpdateGui itself, so those change only when UpdateGui runs. The settings button and the alerts
 * link only raise events; their handlers do the work.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SyriRen.Werks.PanTiltZoom;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// The column of controls beside the camera images: the clock, the live and playback mode
    /// buttons, the image layout buttons, the settings button and the alert status, and below them
    /// the pan/tilt/zoom controls in live view or the playback controls in playback.
    /// </summary>
    public class ControlsPanel : UserControl, IDvssUIController, IImagesLayoutController
    {
        private readonly Label m_dateTimeLabel = new Label();
        private readonly Button m_liveButton = new Button();
        private readonly Button m_playbackButton = new Button();
        private readonly Button m_oneImageButton = new Button();
        private readonly Button m_fourImagesButton = new Button();
        private readonly Button m_sixImagesButton = new Button();
        private readonly Button m_settingsButton = new Button();
        private readonly LinkLabel m_alertsLabel = new LinkLabel();
        private readonly ToolTip m_toolTip = new ToolTip();
        private readonly PtzControls m_ptzControls = new PtzControls();
        private readonly PtzPresenter m_ptzPresenter;
        private readonly PlaybackViewControls m_playbackViewControls = new PlaybackViewControls();
        private readonly VolumeControl m_volumeControl = new VolumeControl();

        /// <summary>
        /// Starting at Undefined makes the first assignment of a real mode or layout a change, so
        /// it raises the events. Until then all three layout buttons stay enabled.
        /// </summary>
        private DvssModes m_dvssMode = DvssModes.Undefined;
        private ImageLayoutStyle m_imageLayout = ImageLayoutStyle.Undefined;
        /// <summary>
        /// The current culture's format is used until SetDateTimeFormat replaces it.
        /// </summary>
        private DateTimeFormatInfo m_dateTimeFormat = DateTimeFormatInfo.CurrentInfo;

        public ControlsPanel()
        {
            // The presenter is built first because it takes the view, and the view is then given
            // the presenter, so each refers to the other.
            m_ptzPresenter = new PtzPresenter(m_ptzControls);
            m_ptzControls.Presenter = m_ptzPresenter;

            BackColor = C.Color_CalbeliaGray7;
            ForeColor = C.Color_CalbeliaGray1;
            m_dateTimeLabel.AutoSize = true;
            m_dateTimeLabel.Font = new Font("Arial", 12F, FontStyle.Bold);
            m_toolTip.SetToolTip(m_dateTimeLabel, Resources.MainForm_DateTimePanelTooltip_CurrentTime);

            // The click handlers go through the properties, so a click raises the same events as
            // setting the property from code.
            SetupButton(m_liveButton, Resources.GoToLiveView, (s, e) => DvssMode = DvssModes.LiveView);
            SetupButton(m_playbackButton, Resources.GoToPlayback, (s, e) => DvssMode = DvssModes.Search);
            SetupButton(m_oneImageButton, "1", (s, e) => ImageLayout = ImageLayoutStyle.OneImage);
            SetupButton(m_fourImagesButton, "4", (s, e) => ImageLayout = ImageLayoutStyle.FourImages);
            SetupButton(m_sixImagesButton, "6", (s, e) => ImageLayout = ImageLayoutStyle.SixImages);
            SetupButton(m_settingsButton, Resources.Settings_Title, (s, e) => SettingsActivated.RaiseChanged(this, EventArgs.Empty));
            m_settingsButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_toolTip.SetToolTip(m_settingsButton, Resources.MainForm_SetupButtonTooltip_OpenSetup);
            m_alertsLabel.AutoSize = true;
            m_alertsLabel.LinkColor = C.Color_CalbeliaTealAccent;
            m_alertsLabel.LinkClicked += (s, e) => AlertsSettingsActivated.RaiseChanged(this, EventArgs.Empty);

            var column = new FlowLayoutPanel();
            column.FlowDirection = FlowDirection.TopDown;
            column.WrapContents = false;
            column.AutoScroll = true;
            column.Dock = DockStyle.Fill;
            // The order here is the top-to-bottom order in the column. The last three controls
            // share the bottom, and UpdateGui hides the ones that do not fit the mode.
            column.Controls.AddRange(new Control[]
            {
                m_dateTimeLabel,
                CreateLabel(Resources.Label_Display), CreateRow(m_liveButton, m_playbackButton),
                CreateLabel(Resources.Label_Layout), CreateRow(m_oneImageButton, m_fourImagesButton, m_sixImagesButton),
                CreateLabel(Resources.Label_Alerts), m_settingsButton, m_alertsLabel,
                m_ptzControls, m_playbackViewControls, m_volumeControl
            });
            Controls.Add(column);
            // With the mode still Undefined, both mode buttons are enabled, the pan/tilt/zoom
            // controls are shown, and the playback and volume controls are hidden.
            UpdateGui();
        }

        private void SetupButton(Button button, string text, EventHandler click)
        {
            button.Text = text;
            button.AutoSize = true;
            button.FlatStyle = FlatStyle.Flat;
            button.Click += click;
        }

        private static Label CreateLabel(string text)
        {
            var label = new Label();
            label.Text = text;
            label.AutoSize = true;
            return label;
        }

        /// <summary>
        /// AutoSize shrinks the row to fit its buttons, and WrapContents false keeps them on one
        /// line.
        /// </summary>
        private static FlowLayoutPanel CreateRow(params Control[] controls)
        {
            var row = new FlowLayoutPanel();
            row.AutoSize = true;
            row.WrapContents = false;
            row.Controls.AddRange(controls);
            return row;
        }

        /// <summary>
        /// These properties return a child control, its presenter or the panel itself, so one panel
        /// serves several controller roles.
        /// </summary>
        public IPtzController PtzController
        {
            get { return m_ptzPresenter; }
        }

        public IVolumeController VolumeController
        {
            get { return m_volumeControl; }
        }

        public IPlaybackController PlaybackController
        {
            get { return m_playbackViewControls; }
        }

        public IDvssUIController DvssController
        {
            get { return this; }
        }

        public IImagesLayoutController ImagesLayoutController
        {
            get { return this; }
        }

        /// <summary>
        /// The settings button and the alert status.
        /// </summary>
        public ControlsPanel SettingsController
        {
            get { return this; }
        }

        #region Date and time

        /// <summary>
        /// While false the clock keeps its text.
        /// </summary>
        public bool TimeUpdateEnabled { get; set; }

        public void SetDateTimeFormat(DateTimeFormatInfo dateTimeFormat)
        {
            m_dateTimeFormat = dateTimeFormat;
        }

        /// <summary>
        /// Shows the time; with updateCalendar the playback calendar moves to its date too.
        /// </summary>
        public void UpdateDateTime(DateTime dateTime, bool updateCalendar)
        {
            // TimeUpdateEnabled starts false, so the clock stays empty until it is turned on. The
            // calendar update below does not depend on it.
            if (TimeUpdateEnabled)
            {
                // Two lines: the short date pattern ("d"), then the long time pattern ("T") of the
                // chosen format.
                m_dateTimeLabel.Text = dateTime.ToString("d", m_dateTimeFormat) + Environment.NewLine + dateTime.ToString("T", m_dateTimeFormat);
            }
            if (updateCalendar)
            {
                m_playbackViewControls.SetCalendarDate(dateTime, false);
            }
        }

        #endregion

        #region IDvssUIController

        public event EventHandler<DvssModeChangedEventArgs> DvssModeChanged;

        public event EventHandler<DvssModeChangingEventArgs> DvssModeChanging;

        /// <summary>
        /// A handler of DvssModeChanging can cancel the change.
        /// </summary>
        public DvssModes DvssMode
        {
            get { return m_dvssMode; }
            set
            {
                // Assigning the current mode returns early, without either event.
                if (m_dvssMode == value)
                {
                    return;
                }

                // The arguments carry the old and new mode. If a handler sets Cancel, the mode is
                // unchanged and DvssModeChanged is not raised.
                var changing = new DvssModeChangingEventArgs(m_dvssMode, value);
                DvssModeChanging.RaiseChanged(this, changing);
                if (changing.Cancel)
                {
                    return;
                }

                // The old mode is kept before it is overwritten, so the changed event can report
                // both.
                DvssModes oldMode = m_dvssMode;
                m_dvssMode = value;
                DvssModeChanged.RaiseChanged(this, new DvssModeChangedEventArgs(oldMode, value));
            }
        }

        public void UpdateGui()
        {
            // Only Search counts as playback, so every other mode, Undefined included, shows the
            // pan/tilt/zoom controls.
            bool playback = m_dvssMode == DvssModes.Search;
            // The live button is disabled only in LiveView and the playback button only in Search,
            // so in Undefined both are enabled.
            m_liveButton.Enabled = m_dvssMode != DvssModes.LiveView;
            m_playbackButton.Enabled = !playback;
            m_toolTip.SetToolTip(m_liveButton, m_liveButton.Enabled ? Resources.MainForm_LiveButtonTooltip_EnterLiveViewMode : Resources.MainForm_LiveButtonTooltip_LiveViewMode);
            m_toolTip.SetToolTip(m_playbackButton, playback ? Resources.MainForm_PlaybackButtonTooltip_PlaybackMode : Resources.MainForm_PlaybackButtonTooltip_EnterPlaybackMode);
            // The pan/tilt/zoom controls and the playback and volume controls are never shown at
            // the same time.
            m_ptzControls.Visible = !playback;
            m_playbackViewControls.Visible = playback;
            m_volumeControl.Visible = playback;
        }

        #endregion

        #region IImagesLayoutController

        public event EventHandler<WindowsLayoutChangedEventArgs> ImageLayoutChanged;

        public ImageLayoutStyle ImageLayout
        {
            get { return m_imageLayout; }
            set
            {
                if (m_imageLayout == value)
                {
                    return;
                }

                ImageLayoutStyle oldLayout = m_imageLayout;
                m_imageLayout = value;
                // The button for the current layout is disabled so it cannot be chosen again.
                // Unlike the mode change, a layout change cannot be cancelled.
                m_oneImageButton.Enabled = value != ImageLayoutStyle.OneImage;
                m_fourImagesButton.Enabled = value != ImageLayoutStyle.FourImages;
                m_sixImagesButton.Enabled = value != ImageLayoutStyle.SixImages;
                ImageLayoutChanged.RaiseChanged(this, new WindowsLayoutChangedEventArgs(oldLayout, value));
            }
        }

        #endregion

        #region Settings and alerts

        public event EventHandler SettingsActivated;

        public event EventHandler AlertsSettingsActivated;

        /// <summary>
        /// Shows the error image on the settings button; null clears it.
        /// </summary>
        public void SetSettingsImageError(Image errorImage)
        {
            // May be called from another thread. BeginInvoke reposts the call on the UI thread and
            // returns without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Image>(SetSettingsImageError), errorImage);
                return;
            }
            m_settingsButton.Image = errorImage;
        }

        public void SetupAlerts(bool alertsArmed, string status, string details)
        {
            // Armed alerts show in red, others in teal. The two-argument overload leaves the
            // colour as it was.
            m_alertsLabel.LinkColor = alertsArmed ? C.Color_CalbeliaRed : C.Color_CalbeliaTealAccent;
            SetupAlerts(status, details);
        }

        public void SetupAlerts(string status, string details)
        {
            // Unlike SetSettingsImageError, this does not marshal to the UI thread, so it expects
            // to be called on it.
            m_alertsLabel.Text = status;
            m_toolTip.SetToolTip(m_alertsLabel, details);
        }

        #endregion
    }
}
