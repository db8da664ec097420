using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Globalization;

namespace SyriRen.Controls
{
    /// <summary>
    /// A managed wrapper for the native ImageList operations used to manage a drag image.
    /// </summary>
    /// <remarks>
    /// This implements the native methods as documented at: http://msdn2.microsoft.com/en-us/library/bb761313.aspx
    /// </remarks>
    public class ImageListDrag : IDisposable
    {
        #region Enums
        [Flags]
        enum ImageListCreateFlags
        {
            ILC_COLOR = 0x0,
            ILC_COLOR4 = 0x4,
            ILC_COLOR8 = 0x8,
            ILC_COLOR16 = 0x10,
            ILC_COLOR24 = 0x18,
            ILC_COLOR32 = 0x20,
            ILC_COLORDDB = 0xFE,
            ILC_MASK = 0x1,
            ILC_MIRROR = 0x00002000,
            ILC_PERITEMMIRROR = 0x00008000,
        }

        #endregion
        #region Structs
        private struct POINT
        {
            public int X;
            public int Y;
        }

        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        #endregion
        #region Attributes

        /// <summary>
        /// Storage for the owner of the drag operation property
        /// </summary>
        private Control m_owner;

        /// <summary>
        /// Storage for the image list handle
        /// </summary>
        private IntPtr m_imageListHandle = IntPtr.Zero;

        /// <summary>
        /// Storage for the flag telling whether the class owns the image list handle.
        /// </summary>
        private bool m_takeOwnershipOfImageListHandle = false;

        /// <summary>
        /// A flag to trace if the class is managing the drag for some control or not.
        /// </summary>
        private bool m_inDrag = false;

        /// <summary>
        /// The window that the last drag was in.
        /// </summary>
        private IntPtr m_hWndLast = IntPtr.Zero;

        /// <summary>
        /// A flag to trace if the drag_enter has been called.
        /// </summary>
        private bool m_startDrag = false;

        /// <summary>
        /// Set by Dispose; keeps an owned list from being destroyed twice.
        /// </summary>
        private bool m_disposed = false;
        #endregion
        #region Imports

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern void ImageList_EndDrag();

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_DragEnter(IntPtr hwndLock, int x, int y);

        /// <summary>
        ///  The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_DragLeave(IntPtr hwndLock);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_DragMove(int x, int y);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_SetDragCursorImage(IntPtr himlDrag, int iDrag, int dxHotspot, int dyHotspot);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_DragShowNolock(int fShow);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_GetDragImage(ref POINT ppt, ref POINT pptHotspot);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern IntPtr ImageList_Create(int cx, int cy, uint flags, int cInitial, int cGrow);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern bool ImageList_Destroy(IntPtr himl);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_Add(IntPtr himl, IntPtr hbmImage, IntPtr hbmMask);

        /// <summary>
        /// The managed wrapper for the operation.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern int ImageList_AddMasked(IntPtr himl, IntPtr hbmImage, uint crMask);

        /// <summary>
        /// Gets the image width, height for list.
        /// </summary>
        [DllImport("ComCtl32.dll", ExactSpelling = true)]
        static extern bool ImageList_GetIconSize(IntPtr himl, ref int cx, ref int cy);

        #endregion
        #region Properties
        /// <summary>
        /// The starting Control this operation is bound to. You can simply replace this at
        /// any point if the the drag moves to another control.
        /// </summary>
        public Control Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// <summary>
        /// Returns the size of the image.
        /// </summary>
        public Size ImageSize
        {
            get
            {
                int width = 0;
                int height = 0;

                if (m_imageListHandle != IntPtr.Zero)
                {
                    // Without a handle the size is reported as 0 x 0.
                    ImageList_GetIconSize(m_imageListHandle, ref width, ref height);
                }

                return new Size(width, height);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Method to start the drag with an offset of 0.
        /// </summary>
        /// <param name="imageIndex">The image index to start the drag</param>
        public void StartDrag(int imageIndex)
        {
            // A (0, 0) hotspot puts the image's top-left corner at the cursor.
            StartDrag(imageIndex, 0, 0);
        }

        /// <summary>
        /// Method to start the drag with an offset.
        /// </summary>
        public void StartDrag(int imageIndex, int xOffset, int yOffset)
        {
            //Call this to ensure that any current drags are completed.
            this.CompleteDrag();

            int retVal;

            // EndDrag and DragMove take no handle, so only one native drag runs at a time; the
            // CompleteDrag call above ends this instance's earlier one first.
            retVal = ImageList_BeginDrag(m_imageListHandle, imageIndex, xOffset, yOffset);

            // A zero result leaves m_inDrag false, and DragDrop and CompleteDrag then do nothing.
            if (0 != retVal)
            {
                m_inDrag = true;
                //set start flag so that drag_enter will be called.
                m_startDrag = true;
            }
        }

        /// <summary>
        /// Method to perform the drag drop operation for the current cursor position.
        /// </summary>
        public void DragDrop()
        {
            Point cursor = new Point();

            // If we are in a drag...
            if (m_inDrag)
            {
                // Get the cursor position relative to the owner.
                cursor = System.Windows.Forms.Cursor.Position;
                // The point must be relative to the same window later passed to DragEnter; with no
                // owner it stays in screen coordinates and that window handle is zero.
                if (m_owner != null)
                    cursor = m_owner.PointToClient(cursor);

                // If drag entry is not done, do it.
                // Second iterations of drag/drop skip this and do a Move only.
                if (m_startDrag)
                {
                    // The locked window is captured only on entry, so a new Owner takes effect
                    // after the next HideDragImage(true) or StartDrag.
                    m_hWndLast = m_owner == null ? IntPtr.Zero : m_owner.Handle;
                    // DragEnter locks updates to the window and shows the image; DragMove alone
                    // would move an image that was never shown.
                    ImageList_DragEnter(m_hWndLast, cursor.X, cursor.Y);
                    m_startDrag = false;
                }

                ImageList_DragMove(cursor.X, cursor.Y);
            }
        }

        /// <summary>
        /// Method to complete a drag and release the resources used.
        /// </summary>
        public void CompleteDrag()
        {
            // A no-op outside a drag, so StartDrag and Dispose can call it unconditionally.
            // DragLeave uses the saved window rather than the current Owner, since that is the
            // window DragEnter locked.
            if (m_inDrag)
            {
                // Leave the drag.
                ImageList_DragLeave(m_hWndLast);
                //This releases the drag and the resources used.
                ImageList_EndDrag();
                m_hWndLast = IntPtr.Zero;
                m_inDrag = false;
            }
        }

        /// <summary>
        ///This method allows to temporally hide and show the drag image for such things as scroll etc.
        ///In ours it is called right when the user modifies the mouse button.
        /// </summary>
        public void HideDragImage(bool state)
        {
            if (m_inDrag)
            {
                if (state)
                {
                    // Hiding goes through DragLeave, which unlocks the window; setting m_startDrag
                    // makes the next DragDrop re-enter at the current cursor position and owner.
                    ImageList_DragLeave(m_hWndLast);
                    m_startDrag = true;
                }
                else
                {
                    // Showing again re-enters at once instead of waiting for the next mouse move.
                    DragDrop();
                }
            }
        }
        #endregion
        #region Class Construction

        /// <summary>
        /// Constructor used to create an instance from an existing Image List.
        /// </summary>
        public ImageListDrag(ImageList imageList)
        {
            // Reading ImageList.Handle creates the native list if needed; the ImageList keeps
            // ownership, so Dispose never destroys it.
            m_imageListHandle = imageList.Handle;
            m_takeOwnershipOfImageListHandle = false;

            if (m_imageListHandle == IntPtr.Zero)
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture,
                    "Unexpected error with ImageListDrag: Image List handle is not set."));
            }
        }

        /// <summary>
        /// Constructor used to create an instance from an existing Image List.
        /// </summary>
        /// <param name="imageListHandle">The handle of the image list.</param>
        /// <param name="takeOwnership">Whether or not the class assumes ownership of it. Default is not to.</param>
        public ImageListDrag(IntPtr imageListHandle, bool takeOwnership)
        {
            // With takeOwnership true the list is destroyed on Dispose, so the caller must not
            // destroy it too.
            m_imageListHandle = imageListHandle;
            m_takeOwnershipOfImageListHandle = takeOwnership;
        }

        /// <summary>
        /// Frees the resources used.
        /// </summary>
        public void Dispose()
        {
            // Repeat calls do nothing, because the flag below is set on the first call.
            if (!m_disposed)
            {
                //Always call this first.
                this.CompleteDrag();
                // Ownership is decided at construction; a borrowed list is left alone.
                if (m_takeOwnershipOfImageListHandle == true && m_imageListHandle != IntPtr.Zero)
                {
                    ImageList_Destroy(m_imageListHandle);
                    m_imageListHandle = IntPtr.Zero;
                }
            }

            m_disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor which will call dispose only if the client did not request so.
        /// </summary>
        /// <remarks>The default member m_takeOwnershipOfImageListHandle is FALSE.</remarks>
        ~ImageListDrag()
        {
            if (!m_disposed)
            {
                // Reached only when Dispose was not called, since Dispose suppresses finalization.
                Dispose();
            }
        }
        #endregion
    }
}
