/*
 * Describes one entry of an accordion section: its display text, optional image, title and
 * description, and the settings page it opens along with that page's index. The three shorter
 * constructors chain into the full one and pass null for whatever they leave out. The item owns
 * its page, so disposing the item takes the page out of its parent control and disposes it.
 */
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Settings.Pages;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// Item in an AccordionSection
    /// </summary>
    public class AccordionSectionItem : System.IDisposable
    {
        public AccordionSectionItem(string text, SettingsPage page, int pageIndex)
            : this(text, page, (string)null, null, (Image)null, pageIndex)
        {
        }

        public AccordionSectionItem(string text, SettingsPage page, Image image, int pageIndex)
            : this(text, page, (string)null, null, image, pageIndex)
        {
        }

        public AccordionSectionItem(string text, SettingsPage page, string title, string description, int pageIndex)
            : this(text, page, title, description, (Image)null, pageIndex)
        {
        }

        public AccordionSectionItem(string text, SettingsPage page, string title, string description, Image image, int pageIndex)
        {
            this.Text = text;
            this.Page = page;
            this.Title = title;
            this.Description = description;
            this.Image = image;
            this.PageIndex = pageIndex;
        }

        public int PageIndex { get; private set; }
        public SettingsPage Page { get; private set; }

        public string Text { get; set; }
        public Image Image { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }

        private bool m_disposed = false;
        public void Dispose()
        {
            // The flag is set before any cleanup, so a later or re-entrant call returns at once.
            if (!m_disposed)
            {
                m_disposed = true;

                Text = null;
                Title = null;
                Description = null;

                var page = this.Page;
                if (page != null && !page.IsDisposed)
                {
                    var container = page.Parent;
                    if (container != null)
                    {
                        // Removing the page first keeps a disposed control out of the parent's
                        // Controls collection.
                        container.Controls.Remove(page);
                    }

                    page.Dispose();
                }
                Page = null;
            }
        }

        public override string ToString()
        {
            // For Text "General" and PageIndex 2 this gives "AccordionSectionItem[ General ]:
            // PageIndex:2". A derived class puts its own type name in place of the first part.
            return string.Format("{0}[ {1} ]: PageIndex:{2}", GetType().Name, Text, PageIndex);
        }
    }

}
