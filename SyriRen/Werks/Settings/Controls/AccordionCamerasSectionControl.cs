/*
 * Section control for camera items that reuses its existing item controls instead of recreating
 * them. RebuildControls lifts the current children off the panel and passes them, with the new
 * camera items, to UIItemsListUpdater.SoftUpdate, then puts the returned controls back.
 * ClearControls is overridden to do nothing so the children survive until that point. Controls are
 * tied to camera items through their Tag, which ExtractModel reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime;
using System.Security.Permissions;
using SyriRen.Werks.CommonTypes;
using SyriRen.Werks.Controls;

namespace SyriRen.Werks.Settings.Controls
{
    public class AccordionCamerasSectionControl : AccordionSectionControl
    {
        private readonly UIItemsListUpdater<Control, AccordionSectionCameraItem> m_itemsUpdater;

        public AccordionCamerasSectionControl()
        {
            // SoftUpdate is given callbacks to read a control's item, refresh a control, create a
            // control and destroy controls.
            m_itemsUpdater = new UIItemsListUpdater<Control, AccordionSectionCameraItem>(ExtractModel, UpdateControl, base.CreateControl, DestroyControls);
        }

        protected override void ClearControls()
        {
            // Do nothing. Cleanup will happen in RebuildControls()
        }

        protected override void RebuildControls()
        {
            Panel.SuspendLayout();
            this.SuspendLayout();
            try
            {
                // Items must be an array of camera items at runtime; Accordion chooses this
                // control only for sections of camera items.
                var cameras = (AccordionSectionCameraItem[])Items;
                Control[] enumeratedExisting = new Control[Panel.Controls.Count];
                // The children are copied out before clearing so the updater can reuse them.
                Panel.Controls.CopyTo(enumeratedExisting, 0);
                Panel.Controls.Clear();

                var newEnumeratedExisting = m_itemsUpdater.SoftUpdate(enumeratedExisting, cameras);
                Panel.Controls.AddRange(newEnumeratedExisting);
            }
            finally
            {
                Panel.ResumeLayout();
                this.ResumeLayout();
                // Runs after layout is resumed so the container is sized from the final set of
                // controls.
                this.UpdatePanelContainerSize();
            }
        }

        protected override FlatRadioButton CreateControl(AccordionSectionItem item)
        {
            FlatRadioButton ctrl = base.CreateControl(item);
            var sectionItem = ((AccordionSectionCameraItem)item);
            // Binds the button's Text to the camera's Name, so renames show without a rebuild.
            SyriRen.Werks.Utilities.ControlHelpers.CreateBinding(ctrl, "Text", sectionItem.CameraInfo, "Name");
            return ctrl;
        }

        protected override void UpdateControl(Control control, AccordionSectionItem item)
        {
            AccordionSectionCameraItem cameraItem = (AccordionSectionCameraItem)item;
            cameraItem.Refresh(cameraItem);
            base.UpdateControl(control, item);
        }

        protected override void DestroyControl(FlatRadioButton control)
        {
            // Removes the Name binding added in CreateControl before the base class destroys the
            // control.
            control.DataBindings.Clear();
            base.DestroyControl(control);
        }

        private static AccordionSectionCameraItem ExtractModel(Control control)
        {
            // A null control, or one whose Tag is not a camera item, yields a null model.
            if(control == null)
            {
                return null;
            }
            return (control.Tag as AccordionSectionCameraItem);
        }

        private void DestroyControls(IList<Control> controls)
        {
            var clen = controls.Count;
            // Walks from last to first and skips entries that are not FlatRadioButton; it calls
            // the base DestroyControl directly.
            for (int i = clen - 1; i >= 0; i--)
            {
                FlatRadioButton control = controls[i] as FlatRadioButton;
                if (control != null)
                {
                    base.DestroyControl(control);
                }
            }
        }
    }
}
