/*
 * The form side of IShadowForm, which receives its shadow through Init.
 */
using System.Windows.Forms;

namespace SyriRen.Werks.Scheduler
{
    public interface IShadowedForm<T>
        where T : Form
    {
        T Form { get; }

        void Init(IShadowForm<T> shadow);
    }
}
