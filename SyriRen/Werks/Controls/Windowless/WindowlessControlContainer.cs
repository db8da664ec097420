/*
 * Routes a host's paint, mouse, wheel and key events to a list of lightweight controls kept in
 * painting order, so hit-testing walks that list from its end. Three fields track which control
 * holds the capture, which one the pointer is over and which one took the last press. Removing or
 * clearing controls drops them from these fields and from the hover timer, so no later event
 * reaches a control that has left the list. The paint passes work on a copy of the list, so a
 * control that edits the list while painting does not disturb the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// The windowless controls of a host, in painting order (the last is on top). The host hands
    /// its paint and mouse events here and the container passes them to the controls: the control
    /// under the mouse gets enter, leave, hover, move, down and up, a press released over the same
    /// control clicks it, and a control holding the capture gets all mouse and key input.
    /// </summary>
    public class WindowlessControlContainer : Collection<WindowlessControl>, IDisposable
    {
        /// <summary>
        /// Host used to hide its tooltip when a control is pressed.
        /// </summary>
        private readonly IWindowlessHost m_owner;
        /// <summary>
        /// Started for a control when the pointer enters it, and cancelled when the pointer leaves
        /// it, presses it or the control is removed.
        /// </summary>
        private readonly WindowlessMouseHoverTimer m_hoverTimer = new WindowlessMouseHoverTimer();
        /// <summary>
        /// While set, moves, wheel turns, key presses and the target of presses and releases go to
        /// this control wherever the pointer is.
        /// </summary>
        private WindowlessControl m_capture;
        /// <summary>
        /// Last control entered; SetMouseOver compares against it so enter and leave fire once per
        /// change.
        /// </summary>
        private WindowlessControl m_mouseOver;
        /// <summary>
        /// Control that took the last press; OnMouseUp reads and clears it to decide on a click.
        /// </summary>
        private WindowlessControl m_mouseDown;

        public WindowlessControlContainer(IWindowlessHost owner)
        {
            m_owner = owner;
        }

        public bool ControlHasCatpure
        {
            get { return m_capture != null; }
        }

        public void AddRange(IEnumerable<WindowlessControl> controls)
        {
            foreach (WindowlessControl control in controls)
            {
                Add(control);
            }
        }

        /// <summary>
        /// Disposes and removes every control.
        /// </summary>
        public void Reset()
        {
            // The controls are copied out and the list is cleared before any is disposed. This
            // drops capture, hover and press state first, and a Dispose that touches the container
            // cannot change the array being walked.
            WindowlessControl[] controls = new WindowlessControl[Count];
            CopyTo(controls, 0);
            Clear();
            foreach (WindowlessControl control in controls)
            {
                control.Dispose();
            }
        }

        /// <summary>
        /// The topmost visible control at <paramref name="pt"/>, or null.
        /// </summary>
        public WindowlessControl FindControl(Point pt)
        {
            // Walks from the end because later controls paint on top: if visible controls at
            // indices 0 and 2 both contain the point, index 2 is returned.
            for (int i = Count - 1; i >= 0; i--)
            {
                WindowlessControl control = this[i];
                if (control.Visible && control.HitTest(pt))
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces any current capture without notifying the previous holder; passing null clears
        /// it with no notification.
        /// </summary>
        public void SetCapture(WindowlessControl control)
        {
            m_capture = control;
        }

        public void ReleaseCapture(WindowlessControl control)
        {
            // Only the current holder can release. A call from another control, or with null, is
            // ignored, and the field is cleared before the control is told.
            if (m_capture == control && control != null)
            {
                m_capture = null;
                control.OnMouseCaptureChanged(EventArgs.Empty);
            }
        }

        public void OnPaintBackground(PaintEventArgs e)
        {
            // Uses a snapshot of the list and draws back to front, skipping hidden controls and
            // any whose bounds miss the clip rectangle.
            foreach (WindowlessControl control in ToArray())
            {
                if (control.Visible && e.ClipRectangle.IntersectsWith(control.Bounds))
                {
                    control.PaintBackground(e.Graphics);
                }
            }
        }

        public void OnPaint(PaintEventArgs e)
        {
            // Same snapshot and clip test as the background pass, so only damaged controls
            // repaint.
            foreach (WindowlessControl control in ToArray())
            {
                if (control.Visible && e.ClipRectangle.IntersectsWith(control.Bounds))
                {
                    control.Paint(e.Graphics);
                }
            }
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            // With a capture, moves skip hit-testing and mouse-over tracking, so no enter or leave
            // fires while dragging.
            if (m_capture != null)
            {
                m_capture.OnMouseMove(e);
                return;
            }
            // Disabled controls count as empty space, so moving onto one makes the previous
            // control leave.
            WindowlessControl control = FindEnabledControl(e.Location);
            SetMouseOver(control);
            if (control != null)
            {
                control.OnMouseMove(e);
            }
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            // A captured control takes the press even outside its bounds.
            WindowlessControl control = m_capture ?? FindEnabledControl(e.Location);
            m_mouseDown = control;
            if (control != null)
            {
                // The pending hover and the tooltip are cleared before the control sees the press.
                m_hoverTimer.Cancel(control);
                m_owner.UpdateToolTip(null);
                control.OnMouseDown(e);
            }
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            // The press target is read and cleared first, so each press pairs with at most one
            // release.
            WindowlessControl pressed = m_mouseDown;
            m_mouseDown = null;
            // The release goes to the captured control, else to the pressed one even if the
            // pointer has moved off it, else to the enabled control under the pointer.
            WindowlessControl control = m_capture ?? pressed ?? FindEnabledControl(e.Location);
            if (control == null)
            {
                return;
            }
            control.OnMouseUp(e);
            // A click needs the left button on the control that took the press, still live,
            // enabled, visible and under the pointer. Pressing a button and dragging off it before
            // release sends an up but no click.
            if (control == pressed && e.Button == MouseButtons.Left && !control.IsDisposed &&
                control.Enabled && control.Visible && control.HitTest(e.Location))
            {
                control.OnClick(EventArgs.Empty);
            }
            // Mouse-over is refreshed at the release point, since the up or click handlers may
            // have hidden, disabled or moved controls or released the capture.
            if (m_capture == null)
            {
                SetMouseOver(FindEnabledControl(e.Location));
            }
        }

        public void OnMouseWheel(MouseEventArgs e)
        {
            WindowlessControl control = m_capture ?? FindEnabledControl(e.Location);
            if (control != null)
            {
                control.OnMouseWheel(e);
            }
        }

        public void OnMouseLeave(EventArgs e)
        {
            // Leaving the host clears mouse-over unless a control holds the capture.
            if (m_capture == null)
            {
                SetMouseOver(null);
            }
        }

        public void OnKeyDown(KeyEventArgs e)
        {
            // Keys reach a control only while it holds the capture; otherwise they are dropped.
            if (m_capture != null)
            {
                m_capture.OnKeyDown(e);
            }
        }

        public void Dispose()
        {
            Reset();
            m_hoverTimer.Dispose();
        }

        protected override void RemoveItem(int index)
        {
            // Remove and RemoveAt pass through here, so tracked state and the timer stop referring
            // to the control before it leaves the list.
            Forget(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Clear drops every pending hover and all three tracked controls at once instead of
            // calling Forget per item.
            m_hoverTimer.Cancel();
            m_capture = m_mouseOver = m_mouseDown = null;
            base.ClearItems();
        }

        /// <summary>
        /// Clears references only; the removed control gets no leave or capture-changed call.
        /// </summary>
        private void Forget(WindowlessControl control)
        {
            m_hoverTimer.Cancel(control);
            if (m_capture == control) m_capture = null;
            if (m_mouseOver == control) m_mouseOver = null;
            if (m_mouseDown == control) m_mouseDown = null;
        }

        private WindowlessControl FindEnabledControl(Point pt)
        {
            WindowlessControl control = FindControl(pt);
            return (control != null && control.Enabled) ? control : null;
        }

        private void SetMouseOver(WindowlessControl control)
        {
            // The same target as before raises nothing, so repeated moves inside one control give
            // a single enter.
            if (control == m_mouseOver)
            {
                return;
            }
            WindowlessControl previous = m_mouseOver;
            // The field is updated before the leave and enter handlers run, so those handlers see
            // the new target.
            m_mouseOver = control;
            if (previous != null)
            {
                // The old control's hover is cancelled before it leaves, and the new control's
                // timer starts only after its enter handler has run.
                m_hoverTimer.Cancel(previous);
                previous.OnMouseLeave(EventArgs.Empty);
            }
            if (control != null)
            {
                control.OnMouseEnter(EventArgs.Empty);
                m_hoverTimer.Start(control);
            }
        }

        private WindowlessControl[] ToArray()
        {
            WindowlessControl[] controls = new WindowlessControl[Count];
            CopyTo(controls, 0);
            return controls;
        }
    }
}
