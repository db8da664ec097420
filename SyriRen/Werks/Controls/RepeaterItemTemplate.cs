using System.Windows.Forms;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// Base of the item views of a <see cref="RepeaterEx"/>: setting the model binds the view to it.
    /// </summary>
    public class RepeaterItemTemplate : UserControl, IItemView
    {
        private IItemViewModel m_model;

        public IItemViewModel Model
        {
            get { return m_model; }
            set
            {
                m_model = value;
                DataBind();
            }
        }

        protected virtual void DataBind()
        {
        }
    }
}
