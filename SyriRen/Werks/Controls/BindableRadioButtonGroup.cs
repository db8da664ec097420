/*
 * Keeps one value in step with the radio buttons inside the group, in both directions. When a
 * button becomes checked, its CheckedChanged handler sets Value to that button's Tag. When Value
 * is set from code or a binding, each radio child is checked exactly when its Tag equals the new
 * value, and ValueChanged is raised. Handlers are attached as radio buttons are added and detached
 * as they are removed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A group of radio buttons whose <see cref="Value"/> is the Tag of the checked button, so
    /// the choice can be data bound.
    /// </summary>
    public class BindableRadioButtonGroup : GroupBox
    {
        private object m_value;

        public BindableRadioButtonGroup(IContainer container)
        {
            // The container takes the group, so the group is disposed with it; a null container
            // throws here.
            container.Add(this);
        }

        public event EventHandler ValueChanged;

        [Bindable(true)]
        public object Value
        {
            get { return m_value; }
            set
            {
                // This guard ends the loop. Setting button.Checked raises CheckedChanged, which
                // sets Value again with the same Tag and returns here. A value that matches no Tag
                // leaves every button unchecked.
                if (!Equals(m_value, value))
                {
                    m_value = value;
                    foreach (Control control in Controls)
                    {
                        RadioButton button = control as RadioButton;
                        if (button != null)
                        {
                            button.Checked = Equals(button.Tag, value);
                        }
                    }
                    EventHandler handler = ValueChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            RadioButton button = e.Control as RadioButton;
            if (button != null)
            {
                button.CheckedChanged += Button_CheckedChanged;
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            RadioButton button = e.Control as RadioButton;
            if (button != null)
            {
                button.CheckedChanged -= Button_CheckedChanged;
            }
            base.OnControlRemoved(e);
        }

        private void Button_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            // Unchecking also raises CheckedChanged. Ignoring it keeps Value from being cleared
            // while another button takes over.
            if (button.Checked)
            {
                Value = button.Tag;
            }
        }
    }
}
