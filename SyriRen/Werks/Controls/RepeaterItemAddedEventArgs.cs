using System;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// Raised by <see cref="RepeaterEx"/> for each item view it creates.
    /// </summary>
    public class RepeaterItemAddedEventArgs : EventArgs
    {
        public RepeaterItemAddedEventArgs(object item, Control template)
        {
            Item = item;
            Template = template;
        }

        public object Item { get; private set; }

        public Control Template { get; private set; }
    }
}
