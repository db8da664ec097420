/*
 * Draws one repeater row for a CameraActionInfo, with Reboot and Reset links, a status icon, a
 * wait label and an offline marker beside the camera name. DataBind binds the name and detection
 * flags, enables the links from IsDetected, and subscribes to the model's PropertyChanged event.
 * OnPropertyChanged then keeps the links and the wait label in step with the action state and
 * detection. Link clicks are passed on as RebootClicked and ResetClicked events for the owner to
 * act on. Dispose clears those events, the bindings and the subscription, but does not dispose the
 * model.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

using SyriRen.Logging;
using SyriRen.Werks.Controls;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Settings.Pages
{
    public class CameraResetItemTemplate : RepeaterItemTemplate
    {
        /// <summary>
        /// Reboot fired.
        /// </summary>
        public event EventHandler RebootClicked;

        /// <summary>
        /// Reset fired.
        /// </summary>
        public event EventHandler ResetClicked;

        /// <summary>
        /// Private member.
        /// </summary>
        private ImageRepository m_imagesRepository = new ImageRepository();

        private IContainer components;
        private ToolTip toolTip;
        private PictureBox CameraDetectedImage;
        private Label CameraNameLabel;
        /// <summary>
        /// Lays out the marker, both links, label1, the status icon and the wait label in one
        /// flowing row.
        /// </summary>
        private FlowLayoutPanel flowLayoutPanel1;
        private LinkLabel RebootLink;
        private LinkLabel ResetLink;
        private PictureBox StatusImage;
        private Label WaitLabel;
        private Label label1;

        /// <summary>
        /// Creates a new instance of CameraResetItemTemplate.
        /// </summary>
        public CameraResetItemTemplate() : base()
        {
            InitializeComponent();
        }

        protected override void DataBind()
        {
            base.DataBind();

            ControlHelpers.CreateBinding(CameraNameLabel, "Enabled", Model, "IsDetected");
            ControlHelpers.CreateBinding(CameraNameLabel, "Text", Model, "Name");
            ControlHelpers.CreateBinding(CameraDetectedImage, "Visible", Model, "IsNotDetected");

            var model = (CameraActionInfo)Model;
            // The links start enabled only for a detected camera. The action state is not
            // considered until CurrentState changes.
            RebootLink.Enabled = model.IsDetected;
            ResetLink.Enabled = model.IsDetected;

            // The wait label starts hidden even if the model is already Running, and appears on
            // the next CurrentState change.
            WaitLabel.Visible = false;
            toolTip.SetToolTip(StatusImage, model.StateDescription);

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
                    var model = (CameraActionInfo)Model;
                    StatusImage.Image = m_imagesRepository.GetImage(model.CurrentState);
                    StatusImage.Visible = StatusImage.Image != null;

                    // The order of these checks matters, because Running and Disabled are tested
                    // before detection. A Running camera therefore shows the wait label even when
                    // it is not detected. Only a detected camera in some other state gets enabled
                    // links.
                    if (model.CurrentState == CameraActionState.Running)
                    {
                        RebootLink.Enabled = false;
                        ResetLink.Enabled = false;
                        WaitLabel.Visible = true;
                    }
                    else if (model.CurrentState == CameraActionState.Disabled)
                    {
                        RebootLink.Enabled = false;
                        ResetLink.Enabled = false;
                        WaitLabel.Visible = false;
                    }
                    else if (model.IsNotDetected)
                    {
                        RebootLink.Enabled = false;
                        ResetLink.Enabled = false;
                        WaitLabel.Visible = false;
                    }
                    else
                    {
                        RebootLink.Enabled = true;
                        ResetLink.Enabled = true;
                        WaitLabel.Visible = false;
                    }
                }
                else if (e.PropertyName == CameraActionInfo.Property.StateDescription)
                {
                    var model = (CameraActionInfo)Model;
                    toolTip.SetToolTip(StatusImage, model.StateDescription);
                }
                else if (e.PropertyName == CameraActionInfo.Property.StateUrl)
                {
                    var model = (CameraActionInfo)Model;
                    StatusImage.Cursor = model.StateUrl.HasValue ? Cursors.Hand : Cursors.Default;
                }
                else if (e.PropertyName == "IsDetected")
                {
                    // Detection changes only affect the links and never the wait label.
                    var model = (CameraActionInfo)Model;
                    //Reset the buttons and text when this becomes Detected and is in Warning state
                    if (model.IsDetected)
                    {
                        // On re-detection, a Warning is cleared by writing Default and an empty
                        // description back through the model's setters. The links are not set in
                        // this branch.
                        if (model.CurrentState == CameraActionState.Warning)
                        {
                            model.CurrentState = CameraActionState.Default;
                            model.StateDescription = string.Empty;
                        }
                        else if (model.CurrentState != CameraActionState.Running && model.CurrentState != CameraActionState.Disabled)
                        {
                            // A Running or Disabled camera keeps its links disabled even after
                            // detection returns.
                            RebootLink.Enabled = true;
                            ResetLink.Enabled = true;
                        }
                    }
                    else
                    {
                        // Losing detection disables both links, whatever the state.
                        RebootLink.Enabled = false;
                        ResetLink.Enabled = false;
                    }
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
                // Example: a label at X 4 with width 150 and text 60 wide puts the marker at 4 +
                // 63 = 67. Any text 147 or more wide is capped at 4 + 150 = 154.
                currentLoc = CameraNameLabel.Location.X + Math.Min(CameraNameLabel.Width, textWidth + 3);

                CameraDetectedImage.Location = new Point(currentLoc, CameraDetectedImage.Location.Y);
            }
        }

        /// <summary>
        /// Reboot clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RebootLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hands RebootClicked to EventHelper, with this template as the sender, so a handler
            // can tell which row was clicked. The template itself does no rebooting.
            EventHelper.FireEventSync(RebootClicked, this, EventArgs.Empty, G.WerksEventLog);
        }

        /// <summary>
        /// Reset clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Follows the same pattern as the reboot link, for ResetClicked.
            EventHelper.FireEventSync(ResetClicked, this, EventArgs.Empty, G.WerksEventLog);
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
                // Clearing the events drops the references to subscribers, so they are neither
                // kept alive by, nor called from, this disposed row.
                RebootClicked = null;
                ResetClicked = null;

                ControlHelpers.ClearDataBindings(this);

                var model = Model as CameraActionInfo;
                if (model != null)
                {
                    // Here the model is only unsubscribed, not disposed.
                    model.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                }

                // Lowers the shared image cache count; the last repository disposed frees the
                // cached bitmaps.
                m_imagesRepository.Dispose();
                m_imagesRepository = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// resources.ApplyResources supplies each control's position, size and text from the
        /// resource file, keyed by control name.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraResetItemTemplate));
            this.toolTip = new ToolTip(this.components);
            this.RebootLink = new LinkLabel();
            this.ResetLink = new LinkLabel();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.label1 = new Label();
            this.StatusImage = new PictureBox();
            this.WaitLabel = new Label();
            this.CameraDetectedImage = new PictureBox();
            this.CameraNameLabel = new Label();
            this.flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.StatusImage)).BeginInit();
            ((ISupportInitialize)(this.CameraDetectedImage)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 750;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 500;
            // 
            // RebootLink
            // 
            resources.ApplyResources(this.RebootLink, "RebootLink");
            this.RebootLink.Name = "RebootLink";
            this.RebootLink.TabStop = true;
            this.toolTip.SetToolTip(this.RebootLink, resources.GetString("RebootLink.ToolTip"));
            this.RebootLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.RebootLink_LinkClicked);
            // 
            // ResetLink
            // 
            resources.ApplyResources(this.ResetLink, "ResetLink");
            this.ResetLink.Name = "ResetLink";
            this.ResetLink.TabStop = true;
            this.toolTip.SetToolTip(this.ResetLink, resources.GetString("ResetLink.ToolTip"));
            this.ResetLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ResetLink_LinkClicked);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.CameraDetectedImage);
            this.flowLayoutPanel1.Controls.Add(this.RebootLink);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.ResetLink);
            this.flowLayoutPanel1.Controls.Add(this.StatusImage);
            this.flowLayoutPanel1.Controls.Add(this.WaitLabel);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // StatusImage
            // 
            this.StatusImage.Cursor = Cursors.Default;
            resources.ApplyResources(this.StatusImage, "StatusImage");
            this.StatusImage.InitialImage = null;
            this.StatusImage.Name = "StatusImage";
            this.StatusImage.TabStop = false;
            // 
            // WaitLabel
            // 
            resources.ApplyResources(this.WaitLabel, "WaitLabel");
            this.WaitLabel.Name = "WaitLabel";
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
            // CameraResetItemTemplate
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.CameraNameLabel);
            resources.ApplyResources(this, "$this");
            this.Name = "CameraResetItemTemplate";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.StatusImage)).EndInit();
            ((ISupportInitialize)(this.CameraDetectedImage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
