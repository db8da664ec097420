using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using SyriRen.Werks.Utilities;

namespace SyriRen.Werks.Controls.Windowless
{
    /// <summary>
    /// Combines a <see cref="WindowlessCheckButton"/> with a <see cref="WindowlessHostMenu{T}"/> to form
    /// a button that drops down a menu when clicked.
    /// </summary>
    /// <typeparam name="T">
    /// The type of data that will be shown in the drop down menu.
    /// </typeparam>
    public abstract class WindowlessComboButton<T> : WindowlessCheckButton where T : class
    {
        #region Fields

        WindowlessHostMenu<T> m_menu;
        System.Threading.Timer m_timer;
        /// <summary>
        /// Nonzero while the menu has just closed; clicks are ignored until the timer resets it to
        /// zero. Read and written with Interlocked because the timer callback runs on a thread pool
        /// thread.
        /// </summary>
        long m_timerExpectedTicks;

        #endregion // Fields

        public WindowlessComboButton( IWindowlessHost owner, WindowlessHostMenu<T> menu )
            : base( owner )
        {
            // The button subscribes to its own Click event to toggle the menu open.
            Click += OnClick;

            m_menu = menu;
            // The menu is shared state; these subscriptions are removed in Dispose so the menu
            // does not keep this button alive.
            m_menu.ItemSelected += OnMenuItemSelected;
            m_menu.VisibleChanged += OnMenuVisibleChanged;

            // Created stopped (infinite due time); it is armed as a one-shot each time the menu
            // closes.
            m_timer = new System.Threading.Timer( ( state ) =>
            {
                Interlocked.Exchange( ref m_timerExpectedTicks, 0 );
            }, null, Timeout.Infinite, Timeout.Infinite );
        }

        /// <summary>
        /// Gets the list of distinct items that can be picked in the drop down menu.
        /// </summary>
        public BindingList<T> DataSource
        {
            get { return m_menu.DataSource; }
            set { m_menu.DataSource = value; }
        }

        public int SelectedItemIndex
        {
            get { return m_menu.SelectedItemIndex; }
            set { m_menu.SelectedItemIndex = value; }
        }

        /// <summary>
        /// Gets the item currently selected by the user in the drop down menu.
        /// </summary>
        public T SelectedItem
        {
            get { return m_menu.SelectedItem; }
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Occurs when the mouse pointer is no longer over the control.
        /// </summary>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> that provides data for this event.
        /// </param>
        public override void OnMouseLeave( System.EventArgs e )
        {
            base.OnMouseLeave( e );

            // hack the control to paint its text as if it were always hovered
            // over if the menu is actually showing
            if( m_menu.Visible )
            {
                // While the menu is open the button keeps its hover look even after the pointer
                // leaves it.
                IsMouseOver = true;
            }
        }

        /// <summary>
        /// Draws the current text of the control to the specified <see cref="Graphics"/> instance.
        /// </summary>
        /// <param name="graphics">
        /// The instance to use for rendering.  The instance's clipping bounds are already applied
        /// when this method is invoked.
        /// </param>
        protected override void DrawCurrentText( Graphics graphics )
        {
            string text = Text;
            // Null text draws nothing at all, not even through the base class.
            if( text == null )
            {
                return;
            }

            bool isChecked = Checked;
            // Unchecked buttons use the base text colours; while the menu is open (Checked) the
            // text is always drawn in the hot colour.
            if( !isChecked )
            {
                base.DrawCurrentText( graphics );
                return;
            }

            using( var brush = new SolidBrush( TextHotColor ) )
            {
                DrawText( graphics, text, brush );
            }
        }

        /// <summary>
        /// Handles the event that a menu item has been selected.
        /// </summary>
        /// <param name="info">
        /// The info object contained on the menu item that was selected.
        /// </param>
        /// <remark>
        /// The default implementation does nothing.
        /// </remark>
        protected virtual void HandleMenuItemSelected(T info)
        {
        }

        protected virtual void OnMenuItemSelected(object sender, PropertyValueChangedEventArgs<T> e)
        {
            HandleMenuItemSelected(e.NewValue);
            // Raised after HandleMenuItemSelected so subscribers see any state the derived class
            // updated.
            SelectedItemChanged.RaiseChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Implements the Dispose pattern.
        /// </summary>
        /// <param name="disposing">
        /// True if the object is being disposed explicitly.  False if we're getting disposed by the finalizer thread.
        /// </param>
        /// <remarks>
        /// This method implements the Dispose Pattern described here:
        /// http://msdn.microsoft.com/en-us/library/fs2xkftw.aspx.
        /// When the Dispose() method of this object is invoked disposing is true.
        /// When we are invoked by the finalizer thread disposing is false.
        /// Your derived class should disposed any managed resources.  It should also
        /// unsubscribe itself from any resource to which it has previously subscribed for
        /// events.
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is disposed before the menu is closed so a late callback cannot
                // outlive the button's teardown.
                m_timer.Dispose();
                m_timer = null;

                m_menu.ItemSelected -= OnMenuItemSelected;
                m_menu.VisibleChanged -= OnMenuVisibleChanged;
                // The menu is closed here, so a menu passed to this button is owned by it and must
                // not be reused after disposal.
                m_menu.Close();
                m_menu = null;
            }

            base.Dispose(disposing);
        }

        #region Private Members

        void LayoutMenu()
        {
            Size menuSize = m_menu.CalculateMenuSize();

            // The menu is placed directly above the button: its bottom edge meets the button's
            // top, left edges aligned. For a button at screen (100, 600) and a 150x90 menu, the
            // menu bounds are (100, 510, 150, 90).
            Rectangle controlBounds = Owner.RectangleToScreen( Bounds );
            var menuBounds = new Rectangle(
                controlBounds.Left,
                controlBounds.Top-menuSize.Height,
                menuSize.Width,
                menuSize.Height
            );

            // Bounds are assigned only when they differ, avoiding a needless move and relayout of
            // the layered window.
            if( m_menu.Bounds != menuBounds )
            {
                m_menu.Bounds = menuBounds;
            }
        }

        void OnClick( object sender, System.EventArgs e )
        {
            // check the status of 'm_timerExpectedTicks' when deciding whether to show the menu: this makes sure
            // that if the menu is just now closing, we don't immediately reopen it
            if( Interlocked.Read( ref m_timerExpectedTicks ) == 0 )
            {
                LayoutMenu();

                // NOTE: we explicitly set 'Checked' to true (even though it's set to false when the menu
                // closes) just in case the menu is being opened a second time, and 'VisibleChanged' is not
                // guaranteed to be called twice (it may only be called when the visible state actually changes)
                Checked = true;

                m_menu.Show( G.MainForm );
            }
        }

        void OnMenuVisibleChanged( object sender, System.EventArgs e )
        {
            if( !m_menu.Visible )
            {
                // The hover state is recomputed from the real cursor position because OnMouseLeave
                // forced it on while the menu was open.
                IsMouseOver = Owner.RectangleToScreen( Bounds ).Contains( Cursor.Position );

                Checked = false;

                // NOTE: we delay setting 'm_timerExpectedTicks' to zero for 500ms after the menu closes
                // before we'll track mouse clicks on the button; this is to prevent the problem where:
                //
                // 1. user activates menu
                // 2. menu pops up
                // 3. menu closes either because the user selects an item on the menu, or because they
                //    click somewhere else to close the menu
                // 4. user then immediately clicks on the menu button again, which will
                //    cause the menu to be reopened immediately
                // 5. due to a combination of (possibly buggy) mouse events being sent to the button, and the
                //    rather awkward Checked-state-based rendering in the control, the menu ends up getting
                //    shown twice
                //
                // The only alternative appears to be nailing down the exact conditions in the button which
                // should prevent the menu from being displayed, which is prone to a lot of error.
                Interlocked.Exchange( ref m_timerExpectedTicks, 1 );
                // One-shot 500 ms delay; after it fires, m_timerExpectedTicks returns to zero and
                // clicks open the menu again.
                m_timer.Change( 500, Timeout.Infinite );
            }
        }

        #endregion // Private Members
    }
}
