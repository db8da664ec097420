/*
 * Draws one repeater row for a CameraPerformanceInfo: the camera name, an offline marker, a status
 * icon with a balloon tooltip, and a tick-style progress meter. DataBind binds the name and
 * detection flags, seeds the tooltip and the meter, then subscribes to the model's PropertyChanged
 * event. OnPropertyChanged then updates the icon, tooltip, cursor and meter as the state or value
 * changes. Status icons come from a shared ImageRepository. Dispose unsubscribes from the model
 * and disposes both the model and the repository.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

using SyriRen.Logging;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    public class CameraPerformanceItemTemplate : RepeaterItemTemplate
    {
        /// <summary>
        /// Private members.
        /// </summary>
        private ImageRepository m_imagesRepository = new ImageRepository();

        /// <summary>
        /// The meter lives inside PerformanceMeterHost rather than being a child control, and is
        /// created in InitializeWindowlessControls.
        /// </summary>
        private WindowlessProgressBar m_performanceMeter;

        private IContainer components;
        private ToolTip toolTip;
        private PictureBox CameraDetectedImage;
        private Label CameraNameLabel;
        private PictureBox StatusImage;
        private WindowlessHost PerformanceMeterHost;
        
        /// <summary>
        /// Creates a new instance of CameraPerformanceItemTemplate.
        /// </summary>
        public CameraPerformanceItemTemplate()
        {
            // InitializeComponent must run first, because the meter is added to
            // PerformanceMeterHost, which InitializeComponent creates.
            InitializeComponent();

            InitializeWindowlessControls();
        }

        /// <summary>
        /// Initializes wrapped controls displayed inside this CameraItemTemplate.
        /// </summary>
        private void InitializeWindowlessControls()
        {
            PerformanceMeterHost.WindowlessControls.Add(m_performanceMeter = new WindowlessProgressBar(PerformanceMeterHost));

            m_performanceMeter.ImageTick_Empty = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.ProgressTickLight_Empty.png");
            m_performanceMeter.ImageTick_Full = ResourceLoader.Current.TryLoadLocalizedBitmapResource("SyriRen.Werks.Images.ProgressTickTeal_Full.png");
            m_performanceMeter.TickSpacing = 3;
            // The meter takes the host's size only once, here.
            m_performanceMeter.Size = PerformanceMeterHost.Size;
        }

        protected override void DataBind()
        {
            base.DataBind();

            // These bindings go through ControlHelpers against Model, and Dispose removes them
            // with ClearDataBindings.
            ControlHelpers.CreateBinding(CameraNameLabel, "Enabled", Model, "IsDetected");
            ControlHelpers.CreateBinding(CameraNameLabel, "Text", Model, "Name");
            ControlHelpers.CreateBinding(CameraDetectedImage, "Visible", Model, "IsNotDetected");

            var model = (CameraPerformanceInfo)Model;
            // The status image itself is not set here; it is first set when CurrentState changes.
            toolTip.SetToolTip(StatusImage, model.StateDescription);

            // Only the meter value is seeded here. Its tooltip text is first set on the next
            // NormalizedValue change.
            m_performanceMeter.Value = model.NormalizedValue;

            // Dispose removes this same handler; without that, the model would keep calling into a
            // disposed row.
            model.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }
        
        /// <summary>
        /// Called when the state has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events can still arrive after the control is disposed, so returning early avoids
            // touching released controls.
            if (IsDisposed)
            {
                return;
            }

            try
            {
                if (e.PropertyName == CameraActionInfo.Property.CurrentState)
                {
                    var model = (CameraPerformanceInfo)Model;
                    StatusImage.Image = m_imagesRepository.GetImage(model.CurrentState);
                    // States with no icon, such as Default, get null from the repository, and the
                    // picture box is then hidden.
                    StatusImage.Visible = StatusImage.Image != null;
                }
                else if (e.PropertyName == CameraActionInfo.Property.StateDescription)
                {
                    var model = (CameraPerformanceInfo)Model;
                    toolTip.SetToolTip(StatusImage, model.StateDescription);
                }
                else if (e.PropertyName == CameraActionInfo.Property.StateUrl)
                {
                    var model = (CameraPerformanceInfo)Model;
                    // A hand cursor shows that clicking the icon opens the state URL; see
                    // StatusImage_Click.
                    StatusImage.Cursor = model.StateUrl.HasValue ? Cursors.Hand : Cursors.Default;
                }
                else if (e.PropertyName == CameraPerformanceInfo.Property.NormalizedValue)
                {
                    var model = (CameraPerformanceInfo)Model;
                    // This listens for NormalizedValue rather than Value. The Value setter raises
                    // both, so this branch runs on every value change.
                    m_performanceMeter.Value = model.NormalizedValue;
                    m_performanceMeter.ToolTipText = model.ValueString;
                }
            }
            catch (NullReferenceException nre)
            {
                // A null reference after disposal is only logged, while one on a live control is
                // rethrown so that it surfaces.
                if (IsDisposed)
                {
                    // This is expected on a disposed object; log it.
                    FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), nre);
                }
                else
                {
                    // Don't know how to handle! Guard that this does not happen. Rethrow for debugging purposes
                    throw;
                }
            }
            catch (ObjectDisposedException ode)
            {
                // Exceptions from a disposal race are logged and swallowed.
                FormatInvariantLogger.WriteUnexpectedError(G.WerksEventLog, MethodBase.GetCurrentMethod(), ode);
            }

        }

        /// <summary>
        /// Called when the text on the label is updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>
        /// Internal event required to position the 'not detected' image relative to the new text length.
        /// </remarks>
        private void cameraLbl_TextChanged(object sender, EventArgs e)
        {
            using (Graphics g = CameraNameLabel.CreateGraphics())
            {
                int textWidth = g.MeasureString(CameraNameLabel.Text, CameraNameLabel.Font).ToSize().Width;
                int currentLoc;
                // Places the offline marker just past the text, capped at the label's right edge.
                // Example: a label at X 10 with width 120 and text 80 wide puts the marker at 10 +
                // 83 = 93. Text 200 wide puts it at 10 + 120 = 130.
                currentLoc = CameraNameLabel.Location.X + Math.Min(CameraNameLabel.Width, textWidth + 3);

                CameraDetectedImage.Location = new Point(currentLoc, CameraDetectedImage.Location.Y);
            }
        }

        /// <summary>
        /// Handles the click on the status image and launches the browser.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusImage_Click(object sender, EventArgs e)
        {
            var model = (CameraPerformanceInfo)Model;
            if (model.StateUrl != null)
            {
                // Only a non-null URL is launched, and its UrlManager.UrlName value is passed on.
                UrlManager.LaunchUrlInWebBrowser(model.StateUrl.Value);
            }
        }

        /// <summary>
        /// This method overrides the default WinForms Dispose on controls.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                ControlHelpers.ClearDataBindings(this);
                // Detaches the bitmap from the picture box, because the shared repository disposes
                // its bitmaps once its last instance is disposed.
                StatusImage.Image = null;

                m_imagesRepository.Dispose();
                m_imagesRepository = null;

                var model = Model as CameraPerformanceInfo;
                if (model != null)
                {
                    model.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                    // This template disposes its model as well as unsubscribing, so the model
                    // cannot be reused after the row goes away.
                    model.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraPerformanceItemTemplate));
            this.toolTip = new ToolTip(this.components);
            this.CameraDetectedImage = new PictureBox();
            this.CameraNameLabel = new Label();
            this.StatusImage = new PictureBox();
            this.PerformanceMeterHost = new WindowlessHost();
            ((ISupportInitialize)(this.CameraDetectedImage)).BeginInit();
            ((ISupportInitialize)(this.StatusImage)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            // 
            // CameraDetectedImage
            // 
            this.CameraDetectedImage.Image = Resources.CameraOffline;
            resources.ApplyResources(this.CameraDetectedImage, "CameraDetectedImage");
            this.CameraDetectedImage.Name = "CameraDetectedImage";
            this.CameraDetectedImage.TabStop = false;
            // 
            // CameraNameLabel
            // 
            this.CameraNameLabel.AutoEllipsis = true;
            resources.ApplyResources(this.CameraNameLabel, "CameraNameLabel");
            this.CameraNameLabel.Name = "CameraNameLabel";
            this.CameraNameLabel.TextChanged += new EventHandler(this.cameraLbl_TextChanged);
            // 
            // StatusImage
            // 
            this.StatusImage.Cursor = Cursors.Default;
            resources.ApplyResources(this.StatusImage, "StatusImage");
            this.StatusImage.InitialImage = null;
            this.StatusImage.Name = "StatusImage";
            this.StatusImage.TabStop = false;
            this.StatusImage.Click += new EventHandler(this.StatusImage_Click);
            // 
            // PerformanceMeterHost
            // 
            this.PerformanceMeterHost.ButtonFont = null;
            resources.ApplyResources(this.PerformanceMeterHost, "PerformanceMeterHost");
            this.PerformanceMeterHost.Name = "PerformanceMeterHost";
            // 
            // CameraPerformanceItemTemplate
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.PerformanceMeterHost);
            this.Controls.Add(this.StatusImage);
            this.Controls.Add(this.CameraDetectedImage);
            this.Controls.Add(this.CameraNameLabel);
            resources.ApplyResources(this, "$this");
            this.Name = "CameraPerformanceItemTemplate";
            ((ISupportInitialize)(this.CameraDetectedImage)).EndInit();
            ((ISupportInitialize)(this.StatusImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
