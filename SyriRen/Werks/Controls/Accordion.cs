/*
 * Shows a list of sections as child controls stacked top to bottom, with one expanded at a time,
 * and tracks which section and item are current. Setting Sections disposes the old children and
 * builds one section control per section, storing the section in the control's Tag so later
 * lookups match controls to sections by reference. The section controls report expand requests and
 * item changes to the accordion. The accordion passes these on as cancelable Changing events and
 * then Changed events, updating m_currentSection and m_currentSectionItem along the way. When a
 * section replaces its Items array, the matching control gets the new items and the current item
 * is re-clamped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyriRen.Werks.Settings;
using System.Collections;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls
{
    public class Accordion : ContainerControl
    {
        /// <summary>
        /// Caller-supplied sections, in the same order as the section controls created from them.
        /// </summary>
        private IList<AccordionSection> m_sections;

        /// <summary>
        /// Section whose control was last expanded. It is changed by the CurrentSection setter,
        /// RebuildControls and Section_Expand.
        /// </summary>
        private AccordionSection m_currentSection;
        /// <summary>
        /// Mirrors the current item of the expanded section's control. It is read back from that
        /// control after each switch or item change.
        /// </summary>
        private AccordionSectionItem m_currentSectionItem;
        /// <summary>
        /// Created in InitializeComponent, so it exists before any rebuild. It holds one tip per
        /// section expander and is emptied by ClearControls.
        /// </summary>
        private ToolTip m_toolTip;

        private IContainer components;
        /// <summary>
        /// Raised only from Section_Expand, not from the CurrentSection setter; setting Cancel to
        /// true keeps the requested section collapsed.
        /// </summary>
        [Category("Action")]
        public event EventHandler<CurrentSectionChangingEventArgs> CurrentSectionChanging;
        [Category("Action")]
        public event EventHandler CurrentSectionChanged;
        /// <summary>
        /// Raised whenever any section control reports an item change; Cancel is handed back to
        /// that control.
        /// </summary>
        [Category("Action")]
        public event EventHandler<CurrentItemChangingEventArgs> CurrentSectionItemChanging;
        [Category("Action")]
        public event EventHandler CurrentSectionItemChanged;

        public Accordion()
        {
            // Must run before any rebuild, since RebuildControls and ClearControls use m_toolTip.
            InitializeComponent();
        }

        /// <summary>
        /// Yields only AccordionSectionControl children, in child order, and skips any other
        /// control. It reads Controls lazily, so callers that dispose children while looping must
        /// copy the result first.
        /// </summary>
        private IEnumerable<AccordionSectionControl> EnumSectionControls()
        {
            for (int a = 0; a < Controls.Count; a++)
            {
                AccordionSectionControl ctrl = Controls[a] as AccordionSectionControl;
                if (ctrl != null)
                {
                    yield return ctrl;
                }
            }
        }

        public AccordionSection CurrentSection
        {
            get
            {
                return m_currentSection;
            }
            // Matches by reference. If no control's Tag equals the value, every control is
            // collapsed and m_currentSection keeps its old value. No Changing or Changed event is
            // raised here.
            set
            {
                if (!Object.ReferenceEquals(m_currentSection, value))
                {
                    foreach (AccordionSectionControl ctrl in EnumSectionControls())
                    {
                        if (Object.ReferenceEquals(ctrl.Tag, value))
                        {
                            m_currentSection = value;
                            ctrl.Expanded = true;
                            // The accordion's current item becomes whatever that section control
                            // has selected.
                            m_currentSectionItem = ctrl.CurrentItem;
                        }
                        else
                        {
                            ctrl.Expanded = false;
                        }
                    }
                }
            }
        }

        public AccordionSectionItem CurrentSectionItem
        {
            get
            {
                return m_currentSectionItem;
            }
            set
            {
                // The item is handed to the control of the current section, which is found by its
                // Tag.
                if (!Object.ReferenceEquals(m_currentSectionItem, value))
                {
                    m_currentSectionItem = value;
                    AccordionSectionControl ctrl = ControlFromSection(m_currentSection);
                    ctrl.CurrentItem = m_currentSectionItem;
                }
            }
        }

        public IList<AccordionSection> Sections
        {
            get
            {
                return m_sections;
            }
            set
            {
                // A new list with no sections leaves the existing controls in place; only a
                // non-empty list triggers a rebuild.
                if (!Object.ReferenceEquals(m_sections, value))
                {
                    m_sections = value;
                    if (m_sections.Count > 0)
                    {
                        RebuildControls();
                    }
                }
            }
        }

        private void RebuildControls()
        {
            // Keeps the previously expanded position, clamped to the new list. Example: the 3rd of
            // 5 controls was expanded and the new list has 2 sections, so Min(2, 1) = 1 and the
            // second section expands. With no previous controls, ClearControls returns 0 and the
            // first section expands.
            int expandedIndex = Math.Min(ClearControls(), Sections.Count - 1);

            try
            {
                SuspendLayout();

                for (int a = 0; a < Sections.Count; a++)
                {
                    var section = Sections[a];
                    // Sections of camera items get the camera-specific control; every other
                    // section gets the base control.
                    var ctrl = section is AccordionSection<Settings.Controls.AccordionSectionCameraItem> ? 
                        (AccordionSectionControl)new Settings.Controls.AccordionCamerasSectionControl() : 
                        new AccordionSectionControl();
                    // Only this control is set expanded here; the others keep the control's
                    // default state.
                    if (a == expandedIndex)
                    {
                        ctrl.Expanded = true;
                        m_currentSection = section;
                        // The current item is the first item, or null when the section has none.
                        m_currentSectionItem = (section.Items != null && section.Items.Length > 0) ?
                            section.Items[0] : null;
                    }
                    ctrl.Text = section.Text;
                    ctrl.Tag = section;
                    ctrl.Items = section.Items;
                    // These three handlers are removed again in ClearControls before the control
                    // is disposed.
                    ctrl.Expand += Section_Expand;
                    ctrl.CurrentItemChanging += Section_CurrentItemChanging;
                    ctrl.CurrentItemChanged += Section_CurrentItemChanged;
                    m_toolTip.SetToolTip(ctrl.Expander, section.ToolTip);
                    Controls.Add(ctrl);
                    // Lets a later replacement of the section's Items array reach its control
                    // through Section_ItemsListChanged.
                    section.ItemsChanged += Section_ItemsListChanged;
                }
            }
            finally
            {
                // Runs in finally so layout is resumed even if building a control throws.
                ResumeLayout();
            }
        }

        /// <summary>
        /// Disposes every section control and returns the index, among section controls, of the
        /// last expanded one, or 0 if none was expanded.
        /// </summary>
        private int ClearControls()
        {
            int index = 0;
            int expandedIndex = 0;
            // ToList is needed because disposing a child removes it from Controls, which would
            // disturb the lazy enumeration.
            foreach (AccordionSectionControl ctrl in EnumSectionControls().ToList())
            {
                ctrl.Expand -= Section_Expand;
                ctrl.CurrentItemChanging -= Section_CurrentItemChanging;
                ctrl.CurrentItemChanged -= Section_CurrentItemChanged;
                if (ctrl.Expanded)
                {
                    expandedIndex = index;
                }
                ctrl.Dispose();
                index++;
            }
            m_toolTip.RemoveAll();
            // Clearing removes any remaining children that are not section controls.
            Controls.Clear();
            return expandedIndex;
        }

        /// <summary>
        /// Handles a section control asking to expand. The Changing result is written into
        /// e.Cancel, so the requesting control learns of a veto.
        /// </summary>
        private void Section_Expand(object sender, CancelEventArgs e)
        {
            AccordionSectionControl expandedSectionCtrl = (AccordionSectionControl)sender;
            AccordionSection expandedSection = (AccordionSection)expandedSectionCtrl.Tag;
            e.Cancel = OnCurrentSectionChanging(expandedSection);
            if (e.Cancel)
            {
                return;
            }

            foreach (AccordionSectionControl ctrl in EnumSectionControls())
            {
                if (!Object.ReferenceEquals(ctrl, sender))
                {
                    // Collapses every other section so only the sender stays expanded.
                    ctrl.Expanded = false;
                }
            }
            m_currentSection = expandedSection;
            // CurrentSectionChanged fires before the current item is updated, so its handlers
            // still see the previous section's item through CurrentSectionItem.
            OnCurrentSectionChanged();
            m_currentSectionItem = expandedSectionCtrl.CurrentItem;
            // CurrentSectionItemChanged is raised on every accepted section switch, even if the
            // item came from the control unchanged.
            OnCurrentSectionItemChanged();
        }
        /// <summary>
        /// Returns true only if a handler set Cancel. With several handlers sharing one args
        /// object, the last write wins; with none, it returns false. Copying the delegate first
        /// keeps the null check and the call on the same value.
        /// </summary>
        protected virtual bool OnCurrentSectionChanging(AccordionSection newSection)
        {
            bool cancel = false;
            EventHandler<CurrentSectionChangingEventArgs> eh = this.CurrentSectionChanging;
            if (eh != null)
            {
                var e = new CurrentSectionChangingEventArgs(newSection);
                eh(this, e);
                cancel = e.Cancel;
            }
            return cancel;
        }

        protected virtual void OnCurrentSectionChanged()
        {
            EventHandler eh = this.CurrentSectionChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        private void Section_CurrentItemChanging(object sender, CurrentItemChangingEventArgs e)
        {
            // Forwards the new item to the accordion's listeners, whichever section control raised
            // the request.
            e.Cancel = OnCurrentSectionItemChanging(e.NewItem);
        }

        private void Section_CurrentItemChanged(object sender, EventArgs e)
        {
            // The item is read back from the sending control rather than taken from the event.
            m_currentSectionItem = ((AccordionSectionControl)sender).CurrentItem;
            OnCurrentSectionItemChanged();
        }

        protected virtual bool OnCurrentSectionItemChanging(AccordionSectionItem newItem)
        {
            bool cancel = false;
            EventHandler<CurrentItemChangingEventArgs> eh = this.CurrentSectionItemChanging;
            if (eh != null)
            {
                var e = new CurrentItemChangingEventArgs(newItem);
                eh(this, e);
                cancel = e.Cancel;
            }
            return cancel;
        }

        protected virtual void OnCurrentSectionItemChanged()
        {
            EventHandler eh = this.CurrentSectionItemChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs when a section replaces its Items array. It finds that section's control by Tag,
        /// gives it the new array and, if this is the current section, keeps the current item at
        /// the same PageIndex, clamped to the new length.
        /// </summary>
        private void Section_ItemsListChanged(object sender, EventArgs e)
        {
            try
            {
                SuspendLayout();
                foreach (AccordionSectionControl ctrl in EnumSectionControls())
                {
                    if (Object.ReferenceEquals(ctrl.Tag, sender))
                    {
                        AccordionSection section = (AccordionSection)sender;
                        ctrl.Items = section.Items;
                        if (Object.ReferenceEquals(m_currentSection, section))
                        {
                            // Example: the current item has PageIndex 4 and the new array has 3
                            // items, so the index is clamped to 2 and Items[2] is chosen. An empty
                            // array gives -1 and a null current item. Without a current item,
                            // index 0 is used.
                            int currentIndex = (m_currentSectionItem != null) ?
                                m_currentSectionItem.PageIndex : 0;
                            if (currentIndex >= section.Items.Length)
                            {
                                currentIndex = section.Items.Length - 1;
                            }
                            // Only the field changes here; no item-changed event is raised and the
                            // control's CurrentItem is not set.
                            m_currentSectionItem = (currentIndex >= 0) ? 
                                section.Items[currentIndex] : null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                ResumeLayout();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Draws a one-pixel black line on the right edge; OnLayout sizes children to Width - 2
            // so they do not cover it.
            e.Graphics.DrawLine(Pens.Black, Width - 1, 0, Width - 1, Height);
        }

        /// <summary>
        /// Stacks section controls in child order at their own heights. Example: heights 30, 120
        /// and 30 give tops of 0, 30 and 150.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int y = 0;
            foreach (AccordionSectionControl ctrl in EnumSectionControls())
            {
                ctrl.SetBounds(0, y, Width - 2, ctrl.Height);
                y += ctrl.Height;
            }
        }

        /// <summary>
        /// Returns null when no section control carries that section in its Tag.
        /// </summary>
        private AccordionSectionControl ControlFromSection(AccordionSection section)
        {
            foreach (AccordionSectionControl ctrl in EnumSectionControls())
            {
                if (Object.ReferenceEquals(ctrl.Tag, section))
                {
                    return ctrl;
                }
            }
            return null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            //
            // m_toolTip
            //
            this.m_toolTip.ShowAlways = true;
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Model for one section, holding its title, tooltip, data and item array. ItemsChanged fires
    /// only when Items is set to a different array reference; changing elements in place raises
    /// nothing.
    /// </summary>
    public class AccordionSection : IDisposable
    {
        private AccordionSectionItem[] m_items;
        private Boolean m_disposed;

        public AccordionSection() : this(null, null, null) { }
        public AccordionSection(String text, SectionData data) : this(text, data, null) { }
        public AccordionSection(String text, SectionData data, String tooltip)
        {
            Text = text;
            SectData = data;
            ToolTip = tooltip;
        }

        public SectionData SectData { get; set; }
        public String Text { get; set; }
        public String ToolTip { get; set; }

        public AccordionSectionItem[] Items
        {
            get
            {
                return m_items;
            }
            set
            {
                // Assigning the same array again is ignored, so no refresh is triggered.
                if (!Object.ReferenceEquals(m_items, value))
                {
                    m_items = value;
                    EventHandler eh = ItemsChanged;
                    if (eh != null)
                    {
                        eh(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler ItemsChanged;

        public override string ToString()
        {
            // Example: text "Cameras" with 3 items gives "AccordionSection[ Cameras ]: Items:3"; a
            // null array counts as 0 items.
            return String.Format("{0}[ {1} ]: Items:{2}", GetType().Name, Text, m_items != null ? m_items.Length : 0);
        }
        /// <summary>
        /// Only the first call does any work. It drops all ItemsChanged subscribers before handing
        /// the items to TryClearAndDisposeItems and clearing the other properties.
        /// </summary>
        public void Dispose()
        {
            if(!m_disposed)
            {
                m_disposed = true;
                ItemsChanged = null;

                if (m_items != null)
                {
                    m_items.TryClearAndDisposeItems();
                }
                SectData = null;
                Text = null;
                ToolTip = null;
            }
        }
    }
    /// <summary>
    /// Carries the section about to be expanded; Cancel comes from CancelEventArgs.
    /// </summary>
    public class CurrentSectionChangingEventArgs : CancelEventArgs
    {
        public CurrentSectionChangingEventArgs(AccordionSection newSection)
        {
            NewSection = newSection;
        }

        public AccordionSection NewSection { get; private set; }
    }
}
