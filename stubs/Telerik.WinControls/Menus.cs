// Stand-in for the Telerik WinForms controls: context menus and their items, shown as a WinForms
// ContextMenuStrip built from the items each time it opens.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace Telerik.WinControls
{
    public class RadItem
    {
        public RadItem()
        {
            Enabled = true;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public bool Enabled { get; set; }

        public event EventHandler Click;

        public void PerformClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class RadItemCollection : Collection<RadItem>
    {
        public void AddRange(RadItem[] items)
        {
            foreach (RadItem item in items)
            {
                Add(item);
            }
        }
    }
}

namespace Telerik.WinControls.UI
{
    public class RadMenuItem : RadItem
    {
        public Image Image { get; set; }
    }

    public class RadMenuSeparatorItem : RadItem
    {
    }

    public class RadContextMenu : Component
    {
        public RadContextMenu()
        {
            Items = new RadItemCollection();
            DropDown = new RadDropDownMenu(this);
        }

        public RadContextMenu(IContainer container) : this()
        {
            container.Add(this);
        }

        public RadItemCollection Items { get; private set; }

        public RadDropDownMenu DropDown { get; private set; }

        public event EventHandler DropDownClosed;

        internal void OnDropDownClosed()
        {
            if (DropDownClosed != null)
            {
                DropDownClosed(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DropDown.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class RadDropDownMenu : ContextMenuStrip
    {
        private readonly RadContextMenu owner;

        internal RadDropDownMenu(RadContextMenu owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Unlike Telerik's context menu, whose items are shown live, this stub rebuilds the strip
        /// from owner.Items each time it opens. Later changes to the list, Text or Enabled show
        /// only on the next opening, and every item but a separator becomes a plain menu item with
        /// no submenus.
        /// </summary>
        protected override void OnOpening(CancelEventArgs e)
        {
            Items.Clear();
            foreach (RadItem item in owner.Items)
            {
                if (item is RadMenuSeparatorItem)
                {
                    Items.Add(new ToolStripSeparator());
                    continue;
                }
                RadItem clicked = item;
                RadMenuItem menuItem = item as RadMenuItem;
                ToolStripMenuItem stripItem = new ToolStripMenuItem(item.Text, menuItem == null ? null : menuItem.Image, delegate { clicked.PerformClick(); });
                stripItem.Enabled = item.Enabled;
                Items.Add(stripItem);
            }
            e.Cancel = Items.Count == 0;
            base.OnOpening(e);
        }

        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            owner.OnDropDownClosed();
        }
    }
}
