/*
 * Wraps an inner form of type T in a shadow frame with a set thickness and Telerik shape.
 */
using System;
using System.Windows.Forms;

using Telerik.WinControls;

namespace SyriRen.Werks.Scheduler
{
    public interface IShadowForm<T>
        where T : Form
    {
        Int32 ShadowThickness { get; set; }

        Telerik.WinControls.ElementShape Shape { get; set; }

        T InnerForm { get; }

        void Close();
    }
}
