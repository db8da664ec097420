// Stand-in for the Telerik WinForms controls: the base of the controls, with their root element and theme.
using System.ComponentModel;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public class RadControl : Control, ISupportInitialize
    {
        private string themeName;

        public RadControl()
        {
            RootElement = new RootRadElement(this);
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public RootRadElement RootElement { get; private set; }

        public bool AllowToolTips { get; set; }

        /// <summary>
        /// The name of a theme loaded by a ThemeSource; its settings are applied when the control
        /// is created.
        /// </summary>
        public string ThemeName
        {
            get { return themeName; }
            set
            {
                themeName = value;
                if (Created)
                {
                    ThemeSource.Apply(this, themeName);
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ThemeSource.Apply(this, themeName);
        }
    }
}
