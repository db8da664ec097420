using System;
using System.Windows.Forms;

namespace SyriRen.Controls
{
    /// <summary>
    /// class for Wait Cursor
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private Cursor cursor;

        /// <summary>
        /// Default constructor
        /// </summary>
        public WaitCursor()
        {
            // The previous cursor is restored by Dispose; use in a using block around the busy
            // work.
            cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Dispose the cursor
        /// </summary>
        public void Dispose()
        {
            Cursor.Current = cursor;
        }
    }
}
