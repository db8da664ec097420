/*
 * Shows and edits the settings of one camera, chosen by the number passed to the constructor. The
 * constructor only builds the controls with default values. The view model is created, and every
 * control bound to it, the first time ViewModel is read. After that the whole page is enabled only
 * while the view model reports IsLoaded. Dispose releases the container passed to TrackForDispose
 * and clears the page's bindings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    /// <summary>
    /// One camera's settings: its name and title overlay, audio, lights, picture and night
    /// vision. A camera that is no longer detected can be removed here.
    /// </summary>
    public class CameraSettings : SettingsPage
    {
        /// <summary>
        /// Nothing in this class assigns it except possibly through the ref argument to
        /// TrackForDispose; Dispose releases it only when it is not null.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Kept until the view model is built on the first read of ViewModel, since the constructor
        /// does not create it.
        /// </summary>
        private readonly int m_cameraNumber;
        private readonly IAudioDisclaimer m_audioDisclaimer;
        private CameraSettingsViewModel m_viewModel;
        private TextBox m_nameFld;
        private ComboBox m_titlePositionFld;
        private ComboBox m_titleColorFld;
        private CheckBox m_audioEnabledFld;
        private TrackBar m_gainFld;
        private CheckBox m_statusLedFld;
        private CheckBox m_motionLedFld;
        private CheckBox m_autoLevelsFld;
        private TrackBar m_brightnessFld;
        private TrackBar m_contrastFld;
        private CheckBox m_flipFld;
        private CheckBox m_mirrorFld;
        private ComboBox m_nightVisionFld;
        private TrackBar m_lowLightPreferenceFld;
        private Button m_removeCameraBtn;

        public CameraSettings(int cameraNumber, IAudioDisclaimer audioDisclaimer)
        {
            m_cameraNumber = cameraNumber;
            m_audioDisclaimer = audioDisclaimer;
            InitializeComponent();
        }

        /// <summary>
        /// The first read creates the view model, registers it for disposal and binds the controls,
        /// so no control shows camera data before that read; later reads return the same instance.
        /// </summary>
        public override ISettingsViewModel ViewModel
        {
            get
            {
                if (m_viewModel == null)
                {
                    m_viewModel = new CameraSettingsViewModel(m_cameraNumber, m_audioDisclaimer);
                    TrackForDispose(ref components, m_viewModel);
                    BindToViewModel();
                }
                return m_viewModel;
            }
        }

        /// <summary>
        /// Each combo box gets DisplayMember and ValueMember before DataSource, and only then its
        /// SelectedValue binding, so SelectedValue holds the item's Position, Color or State rather
        /// than the item itself. OnPropertyChanged sends each edit to the view model at once, not
        /// when the control loses focus.
        /// </summary>
        private void BindToViewModel()
        {
            var update = DataSourceUpdateMode.OnPropertyChanged;
            ControlHelpers.CreateBinding(this, "Enabled", m_viewModel, "IsLoaded");
            ControlHelpers.CreateBinding(m_nameFld, "Text", m_viewModel, "Name", update);
            m_titlePositionFld.DisplayMember = "PositionName";
            m_titlePositionFld.ValueMember = "Position";
            m_titlePositionFld.DataSource = m_viewModel.TitlePositions;
            ControlHelpers.CreateBinding(m_titlePositionFld, "SelectedValue", m_viewModel, "TitlePosition", update);
            m_titleColorFld.DisplayMember = "Color";
            m_titleColorFld.ValueMember = "Color";
            m_titleColorFld.DataSource = m_viewModel.TitleColors;
            ControlHelpers.CreateBinding(m_titleColorFld, "SelectedValue", m_viewModel, "TitleColor", update);
            ControlHelpers.CreateBinding(m_audioEnabledFld, "Checked", m_viewModel, "AudioEnabled", update);
            ControlHelpers.CreateBinding(m_gainFld, "Value", m_viewModel, "Gain", update);
            // HasStatusLed and HasMotionLed raise no PropertyChanged: they are read once the page
            // has loaded.
            ShowLeds(this, new PropertyChangedEventArgs("IsLoaded"));
            // The direct call covers a view model already loaded here; the subscription covers one
            // that loads later.
            m_viewModel.PropertyChanged += ShowLeds;
            ControlHelpers.CreateBinding(m_statusLedFld, "Checked", m_viewModel, "StatusLed", update);
            ControlHelpers.CreateBinding(m_motionLedFld, "Checked", m_viewModel, "MotionLed", update);
            ControlHelpers.CreateBinding(m_autoLevelsFld, "Checked", m_viewModel, "AutoLevels", update);
            ControlHelpers.CreateBinding(m_brightnessFld, "Enabled", m_viewModel, "CanSetBrightness");
            ControlHelpers.CreateBinding(m_brightnessFld, "Value", m_viewModel, "Brightness", update);
            ControlHelpers.CreateBinding(m_contrastFld, "Enabled", m_viewModel, "CanSetContrast");
            ControlHelpers.CreateBinding(m_contrastFld, "Value", m_viewModel, "Contrast", update);
            ControlHelpers.CreateBinding(m_flipFld, "Checked", m_viewModel, "Flip", update);
            ControlHelpers.CreateBinding(m_mirrorFld, "Checked", m_viewModel, "Mirror", update);
            m_nightVisionFld.DisplayMember = "Description";
            m_nightVisionFld.ValueMember = "State";
            m_nightVisionFld.DataSource = m_viewModel.NightVisionStates;
            // With Never, the combo box's Enabled state follows HasNightVision and is not written
            // back.
            ControlHelpers.CreateBinding(m_nightVisionFld, "Enabled", m_viewModel, "HasNightVision", DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_nightVisionFld, "SelectedValue", m_viewModel, "NightVisionEnabled", update);
            ControlHelpers.CreateBinding(m_lowLightPreferenceFld, "Enabled", m_viewModel, "LowLightPreferenceAvailableAndNightVisionAuto", DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_lowLightPreferenceFld, "Value", m_viewModel, "LowLightPreference", update);
            // The remove button shows only while IsNotDetected is true.
            ControlHelpers.CreateBinding(m_removeCameraBtn, "Visible", m_viewModel, "IsNotDetected");
        }

        /// <summary>
        /// Every change except IsLoaded is ignored, so the LED check boxes keep the visibility set
        /// at load.
        /// </summary>
        private void ShowLeds(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLoaded")
            {
                m_statusLedFld.Visible = m_viewModel.HasStatusLed;
                m_motionLedFld.Visible = m_viewModel.HasMotionLed;
            }
        }

        /// <summary>
        /// Draws each entry as a color swatch instead of text; with Index -1 only the background
        /// and focus frame are drawn. For 100 by 16 bounds at the origin the swatch is (2, 2, 95,
        /// 11), and its outline ends at 97 and 13. The cast needs TitleColors to hold TitleColor
        /// items.
        /// </summary>
        private void m_titleColorFld_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                var swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Width - 5, e.Bounds.Height - 5);
                // The brush is disposed per item; the outline uses the shared Pens.Black, which is
                // not disposed.
                using (var brush = new SolidBrush(((TitleColor)m_titleColorFld.Items[e.Index]).Color))
                {
                    e.Graphics.FillRectangle(brush, swatch);
                }
                e.Graphics.DrawRectangle(Pens.Black, swatch);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Button2 makes No the default, so pressing Enter keeps the camera; only Yes calls
        /// DeleteCamera.
        /// </summary>
        private void m_removeCameraBtn_Click(object sender, EventArgs e)
        {
            var message = string.Format(CultureInfo.CurrentCulture, Resources.Menu_RightClick_ConfirmRemoveCamera, m_viewModel.Name);
            if (ShowMessageBox(message, Resources.SetupControls_RemoveCamera, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                m_viewModel.DeleteCamera();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                ControlHelpers.ClearDataBindings(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are added in display order through PageLayout, with resources looked up by
        /// field name. Gain, brightness and contrast run from 0 to 100, and low light from 0 to the
        /// view model's m_LLPrefMax.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CameraSettings));
            var layout = PageLayout.Create(this);
            this.m_nameFld = layout.AddRow(resources, "m_nameFld", new TextBox { Dock = DockStyle.Fill, MaxLength = C.s8MaxLenCameraName });
            this.m_titlePositionFld = layout.AddRow(resources, "m_titlePositionFld", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            this.m_titleColorFld = layout.AddRow(resources, "m_titleColorFld", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DrawMode = DrawMode.OwnerDrawFixed });
            this.m_titleColorFld.DrawItem += new DrawItemEventHandler(this.m_titleColorFld_DrawItem);
            this.m_audioEnabledFld = layout.AddWide(resources, "m_audioEnabledFld", new CheckBox { AutoSize = true });
            this.m_gainFld = layout.AddRow(resources, "m_gainFld", new TrackBar { AutoSize = false, Dock = DockStyle.Fill, Height = 30, Maximum = 100, TickStyle = TickStyle.None });
            this.m_statusLedFld = layout.AddWide(resources, "m_statusLedFld", new CheckBox { AutoSize = true });
            this.m_motionLedFld = layout.AddWide(resources, "m_motionLedFld", new CheckBox { AutoSize = true });
            this.m_autoLevelsFld = layout.AddWide(resources, "m_autoLevelsFld", new CheckBox { AutoSize = true });
            this.m_brightnessFld = layout.AddRow(resources, "m_brightnessFld", new TrackBar { AutoSize = false, Dock = DockStyle.Fill, Height = 30, Maximum = 100, TickStyle = TickStyle.None });
            this.m_contrastFld = layout.AddRow(resources, "m_contrastFld", new TrackBar { AutoSize = false, Dock = DockStyle.Fill, Height = 30, Maximum = 100, TickStyle = TickStyle.None });
            this.m_flipFld = layout.AddWide(resources, "m_flipFld", new CheckBox { AutoSize = true });
            this.m_mirrorFld = layout.AddWide(resources, "m_mirrorFld", new CheckBox { AutoSize = true });
            this.m_nightVisionFld = layout.AddRow(resources, "m_nightVisionFld", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            this.m_lowLightPreferenceFld = layout.AddRow(resources, "m_lowLightPreferenceFld", new TrackBar { AutoSize = false, Height = 30, Maximum = CameraSettingsViewModel.m_LLPrefMax });
            this.m_removeCameraBtn = layout.AddWide(resources, "m_removeCameraBtn", new Button { AutoSize = true, Text = Resources.SetupControls_RemoveCamera });
            this.m_removeCameraBtn.Click += new EventHandler(this.m_removeCameraBtn_Click);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "CameraSettings";
        }
    }
}
