// Stand-in for the Telerik WinForms controls: the request for an element's tool tip text.
using System;

namespace Telerik.WinControls
{
    /// <summary>
    /// The sender is the element under the mouse.
    /// </summary>
    public delegate void ToolTipTextNeededEventHandler(object sender, ToolTipTextNeededEventArgs e);

    public class ToolTipTextNeededEventArgs : EventArgs
    {
        public string ToolTipText { get; set; }
    }
}
