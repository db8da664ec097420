using System.Windows.Forms;

namespace SyriRen.Werks
{
    /// <summary>
    /// A message box that stays open without blocking the main window.
    /// </summary>
    public class CModelessMsgBox : Form
    {
        public void HideMe()
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(HideMe));
            else
                Hide();
        }
    }
}
