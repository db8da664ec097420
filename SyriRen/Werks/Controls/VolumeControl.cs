using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks.Controls.Windowless;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// Displays a slider and mute control.
    /// </summary>
    public class VolumeControl : WindowlessHost, IVolumeController
    {
        #region Fields

        /// <summary>
        /// The amount to increment or decrement the volume when the user presses the increase/decrease buttons.
        /// </summary>
        private const float _stepValue = 0.2f;

        /// <summary>
        /// When the user unmutes the audio, it would be really annoying if the audio volume, which may have
        /// been 0, were still at 0. This is the minimum volume that the audio should be when unmuted.
        /// </summary>
        private const float _minUnmuteVolume = 0.2f;

        /// <summary>
        /// The button that decreases the volume. This is also the mute button.
        /// </summary>
        private WindowlessButton m_volumeDecreaseButton;

        /// <summary>
        /// The button that increased the volume.
        /// </summary>
        private WindowlessRepeatButton m_volumeIncreaseButton;

        /// <summary>
        /// The slider that allows the user to select a volume.
        /// </summary>
        private WindowlessSlider m_volumeSlider;

        /// <summary>
        /// When the user mutes the audio, we save the current volume here so that when they unmute, we can
        /// set the volume back to what it was.
        /// </summary>
        private float m_savedValue;

        /// <summary>
        /// An <see cref="IContainer"/>.
        /// </summary>
        private IContainer components;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeControl"/> class.
        /// </summary>
        public VolumeControl()
        {
            InitializeWindowlessControls();

            // Seeded with the minimum so the first toggle from a volume of 0, before anything was
            // muted, raises the volume to 0.2 rather than leaving it silent.
            m_savedValue = _minUnmuteVolume;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Toggles mute status.
        /// </summary>
        public void ToggleMute()
        {
            // A volume of exactly 0 is the mute state; there is no separate flag. Dragging the
            // slider to 0 also counts as muted, and the next toggle restores the last saved value.
            if (m_volumeSlider.Value != 0)
            {
                // The saved value is never below 0.2. Muting at 0.05 and unmuting gives 0.2;
                // muting at 0.7 gives 0.7 back.
                m_savedValue = Math.Max(m_volumeSlider.Value, _minUnmuteVolume);
                m_volumeSlider.Value = 0;
            }
            else
            {
                m_volumeSlider.Value = m_savedValue;
            }
        }

        /// <summary>
        /// Performs a volume step up.
        /// </summary>
        public void VolumeStepUp()
        {
            // Adds 0.2 with no clamping here; the sum goes to the slider as is.
            m_volumeSlider.Value += _stepValue;
        }

        /// <summary>
        /// Performs a volume step down.
        /// </summary>
        public void VolumeStepDown()
        {
            m_volumeSlider.Value -= _stepValue;
        }

        #endregion

        #region Events
     
        /// <summary>
        /// The event handler for the volume changed event.
        /// </summary>
        public event EventHandler VolumeChanged;

        #endregion

        #region Event Handler

        /// <summary>
        /// The volume decrease button was clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments for this event.</param>
        private void m_volumeDecreaseButton_Click(object sender, EventArgs e)
        {
            // This button mutes and unmutes rather than stepping down.
            ToggleMute();
        }

        /// <summary>
        /// The volume increase button was clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments for this event.</param>
        private void m_volumeIncreaseButton_Click(object sender, EventArgs e)
        {
            VolumeStepUp();
        }

        /// <summary>
        /// The user moved the slider.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments for this event.</param>
        private void m_volumeSlider_ValueChanged(object sender, EventArgs e)
        {
            // Buttons are refreshed before listeners run, so handlers see tooltips and an enabled
            // state that match the new value.
            UpdateButtonStatus();

            // The local copy keeps a handler removed between the null test and the call from
            // causing a NullReferenceException.
            EventHandler volumeChanged = VolumeChanged;
            if (volumeChanged != null)
            {
                // The slider's own event args are passed on, with this control as sender.
                volumeChanged(this, e);
            }
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Updates the buttons based upon the volume setting.
        /// </summary>
        private void UpdateButtonStatus()
        {
            // Both tests use exact float equality, so only values of exactly 0 and exactly 1
            // switch the tooltip or disable the increase button.
            if (m_volumeSlider.Value == 0)
            {
                m_volumeDecreaseButton.ToolTipText = VolumeControlResources.MuteButton_ToolTip_Unmute;
            }
            else
            {
                m_volumeDecreaseButton.ToolTipText = VolumeControlResources.MuteButton_ToolTip_Mute;
            }

            if (m_volumeSlider.Value == 1)
            {
                m_volumeIncreaseButton.Enabled = false;
                m_volumeIncreaseButton.ToolTipText = null;
            }
            else
            {
                m_volumeIncreaseButton.Enabled = true;
                m_volumeIncreaseButton.ToolTipText = VolumeControlResources.IncreaseButton_ToolTip;
            }

            m_volumeSlider.ToolTipText = VolumeControlResources.Slider_ToolTip;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the <see cref="WindowlessControl"/>s.
        /// </summary>
        private void InitializeWindowlessControls()
        {
            WindowlessControls.AddRange(
                new WindowlessControl[] {
                m_volumeDecreaseButton = new WindowlessButton(this),
                m_volumeIncreaseButton = new WindowlessRepeatButton(this),
                m_volumeSlider = new WindowlessSlider(this),              
            });

            // Note: The images are dynamically loaded based on the current culture. We'll try to access an image
            // that includes the language abbreviation, and if that fails we'll load a file that has no
            // language abbreviation.

            #region Volume Decrease Button

            m_volumeDecreaseButton.ImageDisabled =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Volume.Decrease_Disabled.png", false);

            m_volumeDecreaseButton.ImageHot =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Volume.Decrease_Hot.png", false);

            m_volumeDecreaseButton.ImageNormal =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Volume.Decrease_Normal.png", false);

            // The pressed offsets are mirrored. The decrease button, left of the slider, shifts 1
            // pixel right and the increase button shifts 1 pixel left, so both move toward the
            // slider.
            m_volumeDecreaseButton.PressedOffsetX = 1;
            m_volumeDecreaseButton.Click += new EventHandler(m_volumeDecreaseButton_Click);

            #endregion

            #region Volume Increase Button

            m_volumeIncreaseButton.ImageDisabled =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Volume.Increase_Disabled.png", false);

            m_volumeIncreaseButton.ImageHot =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Volume.Increase_Hot.png", false);

            m_volumeIncreaseButton.ImageNormal =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Volume.Increase_Normal.png", false);

            m_volumeIncreaseButton.PressedOffsetX = -1;
            m_volumeIncreaseButton.Click += new EventHandler(m_volumeIncreaseButton_Click);

            #endregion

            #region Volume Slider

            m_volumeSlider.BackgroundImage =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderBackground.png", false);

            m_volumeSlider.FillImage =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderFill.png", false);

            m_volumeSlider.ThumbImageHot =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderThumb_Hot.png", false);

            m_volumeSlider.ThumbImageNormal =
                ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.Slider.SliderThumb_Normal.png", false);

            m_volumeSlider.ValueChanged += new EventHandler(m_volumeSlider_ValueChanged);
            m_volumeSlider.ThumbHorizontalAdj = 6;

            #endregion
            // Run once after wiring so tooltips and enabled state match the slider's starting
            // value before any change event.
            UpdateButtonStatus();
        }

        #endregion

        #region Layout

        /// <summary>
        ///  Performs the layout for the control.
        /// </summary>
        /// <param name="levent">A <see cref="LayoutEventArgs"/>.</param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Both buttons use the decrease button's image size, and the slider takes the same
            // height.
            int buttonWidth = m_volumeDecreaseButton.ImageNormal.Width;
            int buttonHeight = m_volumeDecreaseButton.ImageNormal.Height;
            int sliderWidth = m_volumeSlider.BackgroundImage.Width;

            int yBase = 0;
            // The slider is centred and each button overlaps it by 8 pixels. With a width of 200,
            // a 100-pixel slider and 30-pixel buttons, the slider spans 50 to 150, decrease 28 to
            // 58 and increase 142 to 172.
            int xBase = Width / 2 - sliderWidth / 2;

            m_volumeSlider.Bounds = new Rectangle(xBase, yBase, sliderWidth, buttonHeight);

            m_volumeDecreaseButton.Bounds = new Rectangle(m_volumeSlider.Left - (buttonWidth - 8),
                yBase, buttonWidth, buttonHeight);

            m_volumeIncreaseButton.Bounds = new Rectangle(m_volumeSlider.Right - 8, yBase,
                buttonWidth, buttonHeight);
        }

        #endregion


        #region IVolumeController Members

        /// <summary>
        /// The slider is the only store. Setting Volume to 0 is indistinguishable from muting, and
        /// the next ToggleMute restores m_savedValue.
        /// </summary>
        public float Volume
        {
            get
            {
                return m_volumeSlider.Value;
            }
            set
            {
                m_volumeSlider.Value = value;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
