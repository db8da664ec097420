/*
 * Bindable list of RecipientInfo items, adding nothing to BindingList.
 */
using System.ComponentModel;

namespace SyriRen.Werks.Settings
{
    public class RecipientCollection : System.ComponentModel.BindingList<RecipientInfo>
    {
        public RecipientCollection()
        {
        }
    }
}
