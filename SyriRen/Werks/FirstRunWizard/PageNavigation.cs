/*
 * Carries one wizard page change (the page left, the page entered and the direction) along with a
 * cancel flag and an optional redirect page, which must differ from the target.
 */
namespace SyriRen.Werks.FirstRunWizard
{
    public class PageNavigation
    {
        /// <summary>
        /// Redirect target; only written by the GoToPage setter.
        /// </summary>
        private Page m_goto;

        public PageNavigation(Page oldPage, Page newPage, PageDirection direction)
        {
            OldPage = oldPage;
            NewPage = newPage;
            Direction = direction;
        }

        public Page OldPage { get; private set; }
        public Page NewPage { get; private set; }
        public PageDirection Direction { get; private set; }

        public bool Cancel { get; set; }

        public Page GoToPage
        {
            get { return m_goto; }
            // Assigning NewPage itself is ignored, so an earlier redirect stays in place.
            set
            {
                // Do not let user goto the page they are going to from
                if (NewPage != value)
                {
                    m_goto = value;
                }
            }
        }

        /// <summary>
        /// Reports a redirect whenever GoToPage holds anything other than Page.None.
        /// </summary>
        public bool IsChanged()
        {
// ReSharper disable CSharpWarnings::CS0252
            return GoToPage != Page.None;
// ReSharper restore CSharpWarnings::CS0252
        }

        public override string ToString()
        {
            return string.Format("<Direction: {0}, OldPage: {1}, NewPage: {2}, Goto: {3}>", Direction, OldPage, NewPage, GoToPage);
        }
    }
}
