/*
 * Shows a collapsible header above a vertical list of radio-style buttons, one per
 * AccordionSectionItem, and tracks which item is current. Setting Items destroys the old buttons,
 * disposing each item's Page, then builds new buttons tagged with their items and re-checks the
 * one at the earlier checked position. A user check raises the cancelable CurrentItemChanging and
 * then CurrentItemChanged. A veto restores the button recorded on the last mouse or key press.
 * Layout stacks the buttons at a fixed height. It sizes the control to the header alone when
 * collapsed, or to the header plus a capped, scrollable list when expanded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriRen.Werks.Properties;

namespace SyriRen.Werks.Controls
{
    public partial class AccordionSectionControl : UserControl
    {
        private const int MAX_SECTION_ITEMS_NUMBER = 9;
        private const int ITEM_HEIGHT = 25;
        private AccordionSectionItem[] m_items;
        private AccordionSectionItem m_currentItem;
        /// <summary>
        /// The button to re-check when a change is cancelled. SaveCheckedState sets it before a
        /// press alters the checks, and the CurrentItem setter sets it too.
        /// </summary>
        private FlatRadioButton m_previousChecked;
        /// <summary>
        /// Set around checks made from code, so Item_CheckedChanged does not treat them as user
        /// selections or raise events.
        /// </summary>
        private bool m_ignoreCheckChanged;
        /// <summary>
        /// Cached collection of the inner Panel's children. Non-button children are skipped by
        /// EnumItemControls.
        /// </summary>
        private readonly Control.ControlCollection m_panelControls;
        public AccordionSectionControl()
        {
            InitializeComponent();
            m_panelControls = Panel.Controls;

            // Caps the list area at 225 pixels high. Taller lists are clipped and scrolled by
            // UpdatePanelContainerSize.
            m_panelContainer.MaximumSize = new Size(this.Width, 225);
            // Forwards the header's Expand request so that handlers of this control's Expand event
            // can veto expansion.
            Expander.Expand += (s, e) => { e.Cancel = OnExpand(); };
        }

        /// <summary>
        /// Yields only FlatRadioButton children, in collection order.
        /// </summary>
        private IEnumerable<FlatRadioButton> EnumItemControls()
        {
            for (int i=0; i<m_panelControls.Count; i++)
                if (m_panelControls[i] is FlatRadioButton)
                    yield return (FlatRadioButton)m_panelControls[i];
        }

        public bool Expanded
        {
            get { return Expander.Expanded; }
            set { Expander.Expanded = value; }
        }

        [Category("Action")]
        public event EventHandler<CurrentItemChangingEventArgs> CurrentItemChanging;

        [Category("Action")]
        public event EventHandler CurrentItemChanged;

        public AccordionSectionItem CurrentItem
        {
            get
            {
                return m_currentItem;
            }
            set
            {
                // Selecting from code checks the matching button silently. Neither
                // CurrentItemChanging nor CurrentItemChanged is raised. If no button is tagged
                // with the value, only the field changes.
                if (!ReferenceEquals(m_currentItem, value))
                {
                    m_currentItem = value;
                    var c = GetControlForItem(m_currentItem);
                    if (c != null)
                    {
                        try
                        {
                            m_ignoreCheckChanged = true;
                            c.Checked = true;
                            m_previousChecked = c;
                        }
                        finally
                        {
                            m_ignoreCheckChanged = false;
                        }
                    }
                }
            }
        }

        private FlatRadioButton GetControlForItem(AccordionSectionItem item)
        {
            foreach (var c in EnumItemControls())
                if (c.Tag == m_currentItem)
                    return c;
            return null;
        }

        public AccordionSectionItem[] Items
        {
            get { return m_items; }
            set
            {
                if (m_items != value)
                {
                    // Captured before clearing so the new list re-selects the same position.
                    // IndexOfChecked gives 0 when nothing is checked.
                    var ci = IndexOfChecked();

                    ClearControls();
                    m_items = value;
                    if (m_items.Length > 0)
                        RebuildControls();

                    // Example: if index 4 was checked and the new array holds 3 items, Math.Min
                    // picks Items[2].
                    SetCheckedItemIndex(ci);
                }
            }
        }

        protected virtual void RebuildControls()
        {
            // More Perf
            SuspendLayout();
            Panel.SuspendLayout();
            try
            {
                for (var i = 0; i < Items.Length; i++)
                {
                    // One button per item, in array order.
                    m_panelControls.Add(CreateControl(Items[i]));
                }
            }
            finally
            { 
                Panel.ResumeLayout();
                ResumeLayout();
                // Runs after layout resumes so the container uses the Panel's new height.
                UpdatePanelContainerSize();
            }
            
        }

        protected virtual FlatRadioButton CreateControl(AccordionSectionItem item)
        {
            var result = new FlatRadioButton();
            UpdateControl(result, item);
            AttachEventHandlers(result);

            return result;
        }

        protected virtual void DestroyControl(FlatRadioButton control)
        {
            DetachEventHandlers(control);
            var item = control.Tag as AccordionSectionItem;
            if (item != null)
                if (item.Page != null)
                {
                    var parent = item.Page.Parent;
                    if (parent != null)
                        parent.Controls.Remove(item.Page);
                    // Clearing or replacing Items therefore disposes every item's page along with
                    // its button.
                    item.Page.Dispose(); // Destroy contents
                }

            control.Tag = null;
            control.Dispose();
        }

        protected virtual void UpdateControl(Control control, AccordionSectionItem item)
        {
            // Tag is the only link from a button back to its item. The check handler and
            // GetControlForItem rely on it.
            control.Tag = item;
            control.Text = item.Text;
            ((FlatRadioButton)control).Image = item.Image;
        }

        /// <summary>
        /// Returns the position of the checked button among the panel's children, or 0 when none is
        /// checked.
        /// </summary>
        protected int IndexOfChecked()
        {
            var i = 0;
            foreach (FlatRadioButton c in m_panelControls)
            {
                if (c.Checked)
                    return i;

                i++;
            }
            return 0;
        }

        protected virtual void ClearControls()
        {
            // Walks backward so that any removal during disposal does not shift the children still
            // to visit.
            for (var i = m_panelControls.Count - 1; i >= 0; i--)
            {
                var c = m_panelControls[i] as FlatRadioButton;
                if (c != null)
                {
                    DestroyControl(c);
                }
            }
            m_panelControls.Clear();
        }

        private void AttachEventHandlers(FlatRadioButton control)
        {
            control.MouseDown += Item_MouseDown;
            control.KeyDown += Item_KeyDown;
            control.CheckedChanged += Item_CheckedChanged;
        }

        private void DetachEventHandlers(FlatRadioButton control)
        {
            control.MouseDown -= Item_MouseDown;
            control.KeyDown -= Item_KeyDown;
            control.CheckedChanged -= Item_CheckedChanged;
        }

        private void SetCheckedItemIndex(int value)
        {
            // With an empty array the current item is left as is and the restore target is
            // dropped.
            if (Items.Length > 0)
                CurrentItem = Items[Math.Min(value, Items.Length - 1)];
            else
                m_previousChecked = null;
        }

        private void Item_MouseDown(object sender, EventArgs e)
        {
            // Records the checked button before the press changes it, so a cancelled change can go
            // back to it.
            SaveCheckedState();
        }

        private void Item_KeyDown(object sender, KeyEventArgs e)
        {
            SaveCheckedState();
        }

        private void SaveCheckedState()
        {
            foreach (var c in EnumItemControls())
                if (c.Checked)
                {
                    m_previousChecked = c;
                    break;
                }
        }

        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            if (m_ignoreCheckChanged)
                return;

            var control = (FlatRadioButton) sender;
            // Each switch raises CheckedChanged on both buttons. Only the newly checked one acts.
            if (control.Checked)
            {
                var item = (AccordionSectionItem) control.Tag;
                // An item without a live page can be checked, but it does not become current and
                // raises no events.
                if (item.Page == null || item.Page.IsDisposed)
                    return;

                var cancel = OnCurrentItemChanging(item);
                if (!cancel)
                {
                    m_currentItem = item;
                    OnCurrentItemChanged();
                }
                else
                {
                    try
                    {
                        m_ignoreCheckChanged = true;
                        control.Checked = false;
                        // Undoes the user's check under the guard, so the revert raises no second
                        // round of events.
                        m_previousChecked.Checked = true;
                    }
                    finally
                    {
                        m_ignoreCheckChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if a handler set Cancel. Without handlers it returns false, so the change
        /// goes ahead.
        /// </summary>
        protected virtual bool OnCurrentItemChanging(AccordionSectionItem newItem)
        {
            var cancel = false;
            var handler = CurrentItemChanging;
            if (handler != null)
            {
                var e = new CurrentItemChangingEventArgs(newItem);
                handler(this, e);
                cancel = e.Cancel;
            }
            return cancel;
        }

        protected virtual void OnCurrentItemChanged()
        {
            var ch = CurrentItemChanged;
            if (ch != null)
                ch(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same pattern for expansion. The result becomes the header's Cancel flag.
        /// </summary>
        protected virtual bool OnExpand()
        {
            var cancel = false;
            var handler = Expand;
            if (handler != null)
            {
                var e = new CancelEventArgs();
                handler(this, e);
                cancel = e.Cancel;
            }
            return cancel;
        }

        public event CancelEventHandler Expand;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Mirrors the control's text into the header caption.
            Expander.Text = Text;
        }

        /// <summary>
        /// Writes the screen rectangles and visibility of the control and its parts to Trace,
        /// tagged with index and message.
        /// </summary>
        private void DebugPrint(int index, string msg = null)
        {
            System.Diagnostics.Trace.WriteLine(
                string.Format(
                    "{4}) '{8}' this:{0}, Expd:{5}, Expr:{1}, m_pnlContainer:{2} vis:{7}, Panel:{3} Pnl.Vis:{6}",
                    RectangleToScreen(ClientRectangle), Expander.RectangleToScreen(Expander.ClientRectangle),
                    m_panelContainer.RectangleToScreen(m_panelContainer.ClientRectangle),
                    Panel.RectangleToScreen(Panel.ClientRectangle), index, Expanded, Panel.Visible,
                    m_panelContainer.Visible,
                    msg)
                );
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            var r = new Rectangle(0, 0, Width, Expander.Height);
            // Bounds are assigned only when they differ, so an unchanged layout pass sets nothing.
            if (Expander.Bounds != r) Expander.Bounds = r;

            var y = 0;
            foreach (var c in EnumItemControls())
            {
                // Buttons stack from the top at 25 pixels each, full width. For example, the third
                // button gets y = 50.
                r = new Rectangle(0, y, Width, ITEM_HEIGHT);
                if (c.Bounds != r) c.Bounds = r;
                y += ITEM_HEIGHT;
            }

            UpdatePanelContainerSize();
        }

        protected void UpdatePanelContainerSize()
        {
            var h = Panel.Height;
            var hh = h;
            // Example: 12 buttons give a Panel height of 300. With the cap at 225 and a 30-pixel
            // header, the list shows 225 pixels scrolled to the top and the control becomes 255
            // high. Collapsed, it is 30 high.
            if (Expanded)
            {
                // Scroll only a Part, Show First...
                if (h > m_panelContainer.MaximumSize.Height)
                {
                    hh = m_panelContainer.MaximumSize.Height;
                    m_panelContainer.VerticalScroll.Value = 0;
                }
            }
            var controlHeight = Expander.Height + (Expanded ? hh : 0);
            if (Height != controlHeight) Height = controlHeight;

            var r = new Rectangle(0, Expander.Bottom, Width, hh);
            if (m_panelContainer.Bounds != r) m_panelContainer.Bounds = r;

            // The Panel keeps its full height inside the container, which clips it and provides
            // the scrolling.
            Panel.SetBounds(0, 0, Width, h);
        }

        /// <summary>
        /// Reports the type name, child count and Tag, for debugging.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Controls:{1} Tag:{2}",
                GetType().Name, m_panelControls.Count, Tag);
        }
    }
}
