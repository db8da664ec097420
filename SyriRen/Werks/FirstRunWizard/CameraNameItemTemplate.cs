/*
 * Shows one camera in a repeater row, bound in DataBind to a CameraNames.CameraData model, and
 * name and audio edits write back on each change. Dispose clears these bindings before disposing
 * the components container.
 */
using System.ComponentModel;
using System.Windows.Forms;

using SyriRen.Werks.Controls;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.FirstRunWizard
{
    /// <summary>
    /// A camera names row: the camera's picture, its name and its audio switch.
    /// </summary>
    public class CameraNameItemTemplate : RepeaterItemTemplate
    {
        private IContainer components;
        private PictureBox m_imageFld;
        private TextBox m_nameFld;
        private CheckBox m_audioFld;

        public CameraNameItemTemplate()
        {
            InitializeComponent();
        }

        protected override void DataBind()
        {
            base.DataBind();

            // Model must be a CameraNames.CameraData, and any other type makes this cast throw.
            var camera = (CameraNames.CameraData)Model;
            // Never: the row's Enabled state only reads IsDiscovered and is never pushed back to
            // the model.
            ControlHelpers.CreateBinding(this, "Enabled", camera, "IsDiscovered", DataSourceUpdateMode.Never);
            ControlHelpers.CreateBinding(m_imageFld, "Image", camera, "Image");
            ControlHelpers.CreateBinding(m_nameFld, "Text", camera, "Name", DataSourceUpdateMode.OnPropertyChanged);
            // Binds to the AudioEnabled object itself, using its Name as the property to read and
            // write.
            ControlHelpers.CreateBinding(m_audioFld, "Checked", camera.AudioEnabled, camera.AudioEnabled.Name, DataSourceUpdateMode.OnPropertyChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlHelpers.ClearDataBindings(this);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(CameraNameItemTemplate));
            this.m_imageFld = new PictureBox();
            this.m_nameFld = new TextBox();
            this.m_audioFld = new CheckBox();
            ((ISupportInitialize)(this.m_imageFld)).BeginInit();
            this.SuspendLayout();
            // 
            // m_imageFld
            // 
            this.m_imageFld.Dock = DockStyle.Top;
            this.m_imageFld.Height = 120;
            this.m_imageFld.SizeMode = PictureBoxSizeMode.Zoom;
            this.m_imageFld.Name = "m_imageFld";
            this.m_imageFld.TabStop = false;
            // 
            // m_nameFld
            // 
            this.m_nameFld.Dock = DockStyle.Top;
            this.m_nameFld.MaxLength = C.s8MaxLenCameraName;
            this.m_nameFld.Name = "m_nameFld";
            // 
            // m_audioFld
            // 
            resources.ApplyResources(this.m_audioFld, "m_audioFld");
            this.m_audioFld.Dock = DockStyle.Top;
            this.m_audioFld.Name = "m_audioFld";
            // 
            // CameraNameItemTemplate
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.m_audioFld);
            this.Controls.Add(this.m_nameFld);
            this.Controls.Add(this.m_imageFld);
            this.Name = "CameraNameItemTemplate";
            this.Size = new System.Drawing.Size(160, 170);
            ((ISupportInitialize)(this.m_imageFld)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
