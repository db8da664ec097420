// Stand-in for user32.dll: window calls act on the Windows Forms control behind the handle, paint calls
// on the DCs of the gdi32 stand-in, and list-view and header messages on the ListView they are sent to.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Win32StandIn
{
    public static class User32
    {
        private const uint AW_VER_POSITIVE = 0x4, AW_VER_NEGATIVE = 0x8, AW_HIDE = 0x10000, AW_BLEND = 0x80000;
        private const uint LWA_COLORKEY = 0x1, LWA_ALPHA = 0x2;
        private const uint SWP_NOSIZE = 0x1, SWP_NOMOVE = 0x2, SWP_NOZORDER = 0x4, SWP_SHOWWINDOW = 0x40, SWP_HIDEWINDOW = 0x80;
        private const int GWL_STYLE = -16, GWL_EXSTYLE = -20;
        private const uint SPI_GETSCREENSAVERRUNNING = 0x72;
        private const int WM_PAINT = 0x000F;
        private const uint LVM_GETITEM = 0x1005, LVM_SETITEM = 0x1006, LVM_GETHEADER = 0x101F, LVM_SETEXTENDEDLISTVIEWSTYLE = 0x1036;
        private const uint HDM_GETITEM = 0x120B, HDM_SETITEM = 0x120C;
        private const uint LVIF_IMAGE = 0x2, LVIF_INDENT = 0x10, HDI_FORMAT = 0x4;
        private const int LVS_EX_SUBITEMIMAGES = 0x2, HDF_SORTDOWN = 0x200, HDF_SORTUP = 0x400, HDF_STRING = 0x4000;

        [StructLayout(LayoutKind.Sequential)]
        private struct LVITEM
        {
            public uint mask;
            public int iItem;
            public int iSubItem;
            public uint state;
            public uint stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public IntPtr lParam;
            public int iIndent;
            public int iGroupId;
            public uint cColumns;
            public IntPtr puColumns;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct HDITEM
        {
            public uint mask;
            public int cxy;
            public IntPtr pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public IntPtr lParam;
            public int iImage;
            public int iOrder;
            public uint type;
            public IntPtr pvFilter;
        }

        /// <summary>
        /// The image a layered window last got through UpdateLayeredWindow, drawn again after each paint.
        /// </summary>
        private static readonly Dictionary<IntPtr, Bitmap> Layered = new Dictionary<IntPtr, Bitmap>();
        /// <summary>
        /// The shape (rectangles of pixels not of the colour key) each colour-keyed layered window was last given.
        /// </summary>
        private static readonly ConditionalWeakTable<Form, StrongBox<Rectangle[]>> KeyShapes = new ConditionalWeakTable<Form, StrongBox<Rectangle[]>>();
        [ThreadStatic]
        private static bool s_shaping;
        private static readonly ConditionalWeakTable<ListView, StrongBox<int>> ExtendedStyles = new ConditionalWeakTable<ListView, StrongBox<int>>();
        private static readonly ConditionalWeakTable<ColumnHeader, StrongBox<int>> HeaderFormats = new ConditionalWeakTable<ColumnHeader, StrongBox<int>>();
        private static readonly ConditionalWeakTable<ListViewItem.ListViewSubItem, StrongBox<int>> SubItemImages = new ConditionalWeakTable<ListViewItem.ListViewSubItem, StrongBox<int>>();
        private static LayeredPaint s_layeredPaint;

        private static Rectangle RectOf(IntPtr rect)
        {
            int left = Marshal.ReadInt32(rect), top = Marshal.ReadInt32(rect, 4);
            return Rectangle.FromLTRB(left, top, Marshal.ReadInt32(rect, 8), Marshal.ReadInt32(rect, 12));
        }

        /// <summary>
        /// Only the vertical slide and, for a Form, the blend are acted out. AW_HOR_POSITIVE,
        /// AW_HOR_NEGATIVE and AW_CENTER are not read, so such a call just shows or hides the
        /// window after the delay, where Windows animates it.
        /// </summary>
        public static int AnimateWindow(IntPtr hWnd, int time, uint flags)
        {
            Control control = Native.ControlOf(hWnd);
            bool hide = (flags & AW_HIDE) != 0;
            if (control == null || control.Visible != hide)
            {
                return 0;
            }
            Form form = control as Form;
            double opacity = form != null ? form.Opacity : 1;
            bool fromBottom = ((flags & AW_VER_NEGATIVE) != 0) != hide;
            int steps = Math.Max(1, time / 20);
            for (int step = 1; step <= steps; step++)
            {
                double shown = hide ? 1 - (double)step / steps : (double)step / steps;
                if ((flags & AW_BLEND) != 0 && form != null)
                {
                    form.Opacity = opacity * shown;
                }
                else if ((flags & (AW_VER_POSITIVE | AW_VER_NEGATIVE)) != 0)
                {
                    int height = (int)(control.Height * shown);
                    control.Region = new Region(new Rectangle(0, fromBottom ? control.Height - height : 0, control.Width, height));
                }
                control.Visible = true;
                control.Update();
                Thread.Sleep(time / steps);
            }
            control.Visible = !hide;
            // The slide is over: the window is whole again, and is painted whole (a step's paint only
            // covered the part shown then).
            control.Region = null;
            control.Invalidate(true);
            if (form != null)
            {
                form.Opacity = opacity;
            }
            return 1;
        }

        /// <summary>
        /// Unlike Windows, rcPaint spans from the origin to the size read back, not just the
        /// invalid part, fErase is always 0, and nothing here validates the update region.
        /// </summary>
        public static IntPtr BeginPaint(IntPtr hWnd, IntPtr paint)
        {
            IntPtr hdc = Gdi32.WindowDC(hWnd);
            object[] position = { hWnd, false, 0, 0, 0, 0, 0, 0 };
            Native.Xplat("GetWindowPos", position);
            Marshal.WriteIntPtr(paint, hdc);
            Marshal.WriteInt32(paint, IntPtr.Size, 0);
            int[] rect = { 0, 0, (int)position[6], (int)position[7] };
            Marshal.Copy(rect, 0, paint + IntPtr.Size + 4, rect.Length);
            return hdc;
        }

        public static int EndPaint(IntPtr hWnd, IntPtr paint)
        {
            return Gdi32.DeleteDC(Marshal.ReadIntPtr(paint));
        }

        public static int FillRect(IntPtr hdc, IntPtr rect, IntPtr brush)
        {
            Gdi32.Of(hdc).Graphics.FillRectangle(Gdi32.BrushOf(brush), RectOf(rect));
            return 1;
        }

        public static IntPtr GetDC(IntPtr hWnd)
        {
            return Gdi32.WindowDC(hWnd);
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hdc)
        {
            return Gdi32.DeleteDC(hdc);
        }

        public static IntPtr GetFocus()
        {
            return (IntPtr)Native.Xplat("GetFocus");
        }

        /// <summary>
        /// The erase flag is ignored. A handle with no control behind it returns 0 here. That
        /// includes a null handle, which Windows takes as a request to invalidate every window.
        /// </summary>
        public static int InvalidateRect(IntPtr hWnd, IntPtr rect, int erase)
        {
            Control control = Native.ControlOf(hWnd);
            if (control == null)
            {
                return 0;
            }
            if (rect == IntPtr.Zero)
            {
                control.Invalidate();
            }
            else
            {
                control.Invalidate(RectOf(rect));
            }
            return 1;
        }

        public static int IsChild(IntPtr parent, IntPtr hWnd)
        {
            Control control = Native.ControlOf(hWnd);
            for (Control ancestor = control != null ? control.Parent : null; ancestor != null; ancestor = ancestor.Parent)
            {
                if (ancestor.IsHandleCreated && ancestor.Handle == parent)
                {
                    return 1;
                }
            }
            return 0;
        }

        public static int IsWindow(IntPtr hWnd)
        {
            return Native.Bool(NativeWindow.FromHandle(hWnd) != null);
        }

        public static int IsWindowVisible(IntPtr hWnd)
        {
            Control control = Native.ControlOf(hWnd);
            return Native.Bool(control != null && control.Visible);
        }

        /// <summary>
        /// Only these list-view and header messages are answered. Any other message returns zero
        /// without reaching the window, where Windows hands every message to the window's
        /// procedure.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Native.ControlOf(hWnd);
            ListView listView = control as ListView;
            switch (msg)
            {
                case LVM_GETHEADER:
                    object header = listView != null ? typeof(ListView).GetField("header_control", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listView) : null;
                    return header != null ? ((Control)header).Handle : IntPtr.Zero;
                // The extended styles are only recorded, not applied. The only bit that changes
                // anything is the sub-item image bit, which turns owner drawing on.
                case LVM_SETEXTENDEDLISTVIEWSTYLE:
                    if (listView == null)
                    {
                        return IntPtr.Zero;
                    }
                    StrongBox<int> styles = ExtendedStyles.GetOrCreateValue(listView);
                    int old = styles.Value, mask = wParam == IntPtr.Zero ? -1 : wParam.ToInt32();
                    styles.Value = (old & ~mask) | (lParam.ToInt32() & mask);
                    if ((styles.Value & LVS_EX_SUBITEMIMAGES) != 0)
                    {
                        OwnerDraw(listView);
                    }
                    return new IntPtr(old);
                case LVM_GETITEM:
                case LVM_SETITEM:
                    return listView != null ? new IntPtr(ListViewItemMessage(listView, msg == LVM_SETITEM, lParam)) : IntPtr.Zero;
                // Of the HDITEM fields only the format is read or written. Text, width, image and
                // the other mask bits are ignored on both get and set, unlike Windows.
                case HDM_GETITEM:
                case HDM_SETITEM:
                    listView = control != null ? control.Parent as ListView : null;
                    int column = wParam.ToInt32();
                    if (listView == null || column < 0 || column >= listView.Columns.Count)
                    {
                        return IntPtr.Zero;
                    }
                    HDITEM item = (HDITEM)Marshal.PtrToStructure(lParam, typeof(HDITEM));
                    if ((item.mask & HDI_FORMAT) != 0)
                    {
                        StrongBox<int> format = HeaderFormats.GetValue(listView.Columns[column], c => new StrongBox<int>(HDF_STRING | (int)c.TextAlign));
                        if (msg == HDM_SETITEM)
                        {
                            format.Value = item.fmt;
                            OwnerDraw(listView);
                            listView.Invalidate(true);
                        }
                        item.fmt = format.Value;
                        Marshal.StructureToPtr(item, lParam, false);
                    }
                    return new IntPtr(1);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Only the indent and image are handled. Text, state and lParam named in the mask are left
        /// as the caller wrote them, where LVM_GETITEM on Windows fills them in.
        /// </summary>
        private static int ListViewItemMessage(ListView listView, bool set, IntPtr lParam)
        {
            LVITEM item = (LVITEM)Marshal.PtrToStructure(lParam, typeof(LVITEM));
            if (item.iItem < 0 || item.iItem >= listView.Items.Count || item.iSubItem < 0)
            {
                return 0;
            }
            ListViewItem row = listView.Items[item.iItem];
            if ((item.mask & LVIF_INDENT) != 0)
            {
                if (set)
                {
                    row.IndentCount = item.iIndent;
                }
                item.iIndent = row.IndentCount;
            }
            if ((item.mask & LVIF_IMAGE) != 0)
            {
                if (item.iSubItem == 0)
                {
                    if (set)
                    {
                        // I_IMAGENONE (-2) is no image, as -1 is to Windows Forms.
                        row.ImageIndex = Math.Max(item.iImage, -1);
                    }
                    item.iImage = row.ImageIndex;
                }
                else
                {
                    while (row.SubItems.Count <= item.iSubItem)
                    {
                        row.SubItems.Add(string.Empty);
                    }
                    StrongBox<int> image = SubItemImages.GetValue(row.SubItems[item.iSubItem], s => new StrongBox<int>(-1));
                    if (set)
                    {
                        image.Value = item.iImage;
                        listView.Invalidate();
                    }
                    item.iImage = image.Value;
                }
            }
            Marshal.StructureToPtr(item, lParam, false);
            return 1;
        }

        /// <summary>
        /// Draws the header sort arrows and the sub-item images, which Mono's ListView does not draw itself.
        /// </summary>
        private static void OwnerDraw(ListView listView)
        {
            if (listView.OwnerDraw)
            {
                return;
            }
            listView.OwnerDraw = true;
            listView.DrawColumnHeader += (sender, e) =>
            {
                e.DrawBackground();
                e.DrawText();
                StrongBox<int> format;
                if (HeaderFormats.TryGetValue(e.Header, out format) && (format.Value & (HDF_SORTUP | HDF_SORTDOWN)) != 0)
                {
                    int x = e.Bounds.Right - 12, y = e.Bounds.Top + e.Bounds.Height / 2;
                    Point[] arrow = (format.Value & HDF_SORTUP) != 0
                        ? new[] { new Point(x, y + 2), new Point(x + 8, y + 2), new Point(x + 4, y - 2) }
                        : new[] { new Point(x, y - 2), new Point(x + 8, y - 2), new Point(x + 4, y + 2) };
                    e.Graphics.FillPolygon(SystemBrushes.ControlDark, arrow);
                }
            };
            listView.DrawItem += (sender, e) => e.DrawDefault = listView.View != View.Details;
            listView.DrawSubItem += (sender, e) =>
            {
                StrongBox<int> image;
                ImageList images = listView.SmallImageList;
                if (e.ColumnIndex == 0 || images == null || !SubItemImages.TryGetValue(e.SubItem, out image) || image.Value < 0 || image.Value >= images.Images.Count)
                {
                    e.DrawDefault = true;
                    return;
                }
                e.DrawBackground();
                e.Graphics.DrawImage(images.Images[image.Value], e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - images.ImageSize.Height) / 2);
                Rectangle text = Rectangle.FromLTRB(e.Bounds.X + images.ImageSize.Width + 4, e.Bounds.Y, e.Bounds.Right, e.Bounds.Bottom);
                TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, text, e.SubItem.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            };
        }

        /// <summary>
        /// Windows makes this call fail unless the window has the WS_EX_LAYERED extended style.
        /// This stub never checks the style.
        /// </summary>
        public static int SetLayeredWindowAttributes(IntPtr hWnd, uint key, byte alpha, uint flags)
        {
            Form form = Native.ControlOf(hWnd) as Form;
            if (form == null)
            {
                return Native.Fail(1400);
            }
            if ((flags & LWA_ALPHA) != 0)
            {
                form.Opacity = alpha / 255.0;
            }
            if ((flags & LWA_COLORKEY) != 0)
            {
                form.TransparencyKey = Color.FromArgb((int)(key & 0xFF), (int)(key >> 8) & 0xFF, (int)(key >> 16) & 0xFF);
                // Mono's X11 windows ignore TransparencyKey: after each paint the window is shaped to the pixels it
                // painted in other colours, so the key colour shows what is below and lets the mouse through.
                StrongBox<Rectangle[]> shape;
                if (!KeyShapes.TryGetValue(form, out shape))
                {
                    KeyShapes.Add(form, new StrongBox<Rectangle[]>());
                    EventHandler reshape = (sender, e) =>
                    {
                        if (!s_shaping && form.IsHandleCreated)
                        {
                            form.BeginInvoke(new MethodInvoker(() => ShapeToColorKey(form)));
                        }
                    };
                    form.Paint += new PaintEventHandler(reshape);
                    form.SizeChanged += reshape;
                }
            }
            return 1;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XRectangle
        {
            public short x, y;
            public ushort width, height;
        }

        [DllImport("libXext.so.6")]
        private static extern void XShapeCombineRectangles(IntPtr display, IntPtr window, int kind, int x, int y, XRectangle[] rectangles, int count, int op, int ordering);

        /// <summary>
        /// Gives a colour-keyed window the region of the pixels it paints in other colours than its key, and its X
        /// window that shape (bounding and input).
        /// </summary>
        private static void ShapeToColorKey(Form form)
        {
            Size size = form.ClientSize;
            if (!form.IsHandleCreated || size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            int[] pixels = new int[size.Width * size.Height];
            using (Bitmap image = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
            {
                s_shaping = true;
                try
                {
                    form.DrawToBitmap(image, new Rectangle(Point.Empty, size));
                }
                finally
                {
                    s_shaping = false;
                }
                BitmapData data = image.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                image.UnlockBits(data);
            }
            // Runs of shown pixels, row by row; a run under one just like it in the row above lengthens it.
            int key = form.TransparencyKey.ToArgb();
            List<Rectangle> shown = new List<Rectangle>();
            Dictionary<long, int> above = new Dictionary<long, int>(), row = new Dictionary<long, int>();
            for (int y = 0; y < size.Height; y++)
            {
                for (int x = 0; x < size.Width; x++)
                {
                    int start = x;
                    while (x < size.Width && pixels[y * size.Width + x] != key)
                    {
                        x++;
                    }
                    if (x > start)
                    {
                        long run = ((long)start << 32) | (uint)x;
                        int index;
                        if (above.TryGetValue(run, out index))
                        {
                            shown[index] = new Rectangle(start, shown[index].Y, x - start, y + 1 - shown[index].Y);
                        }
                        else
                        {
                            index = shown.Count;
                            shown.Add(new Rectangle(start, y, x - start, 1));
                        }
                        row[run] = index;
                    }
                }
                Dictionary<long, int> done = above;
                above = row;
                row = done;
                row.Clear();
            }
            StrongBox<Rectangle[]> last = KeyShapes.GetOrCreateValue(form);
            if (last.Value != null && last.Value.SequenceEqual(shown))
            {
                return;
            }
            last.Value = shown.ToArray();
            Region region = new Region();
            region.MakeEmpty();
            XRectangle[] rectangles = new XRectangle[shown.Count];
            for (int i = 0; i < shown.Count; i++)
            {
                region.Union(shown[i]);
                rectangles[i] = new XRectangle { x = (short)shown[i].X, y = (short)shown[i].Y, width = (ushort)shown[i].Width, height = (ushort)shown[i].Height };
            }
            form.Region = region;
            Assembly forms = typeof(Control).Assembly;
            object hwnd = forms.GetType("System.Windows.Forms.Hwnd").GetMethod("ObjectFromHandle", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { form.Handle });
            IntPtr display = (IntPtr)forms.GetType("System.Windows.Forms.XplatUIX11").GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            IntPtr window = (IntPtr)hwnd.GetType().GetField("whole_window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(hwnd);
            // ShapeBounding, ShapeSet, Unsorted
            XShapeCombineRectangles(display, window, 0, 0, 0, rectangles, rectangles.Length, 0, 0);
        }

        /// <summary>
        /// Flags other than these, such as SWP_NOACTIVATE or SWP_FRAMECHANGED, are not read, so
        /// activation and frame changes never happen here.
        /// </summary>
        public static int SetWindowPos(IntPtr hWnd, IntPtr insertAfter, int x, int y, int width, int height, uint flags)
        {
            Control control = Native.ControlOf(hWnd);
            if (control == null)
            {
                return Native.Fail(1400);
            }
            if ((flags & SWP_NOMOVE) == 0)
            {
                control.Location = new Point(x, y);
            }
            if ((flags & SWP_NOSIZE) == 0)
            {
                control.Size = new Size(width, height);
            }
            if ((flags & SWP_NOZORDER) == 0)
            {
                Form form = control as Form;
                long after = insertAfter.ToInt64();
                if ((after == -1 || after == -2) && form != null)
                {
                    form.TopMost = after == -1;
                }
                else if (after == 0)
                {
                    control.BringToFront();
                }
                else if (after == 1)
                {
                    control.SendToBack();
                }
                else if (after > 1)
                {
                    Native.Xplat("SetZOrder", hWnd, insertAfter, false, false);
                }
            }
            if ((flags & (SWP_SHOWWINDOW | SWP_HIDEWINDOW)) != 0)
            {
                control.Visible = (flags & SWP_SHOWWINDOW) != 0;
            }
            return 1;
        }

        /// <summary>
        /// Any nonzero command just shows the window. Minimise, maximise, restore and the
        /// activation differences between the SW_ values are not carried out, as they are on
        /// Windows.
        /// </summary>
        public static int ShowWindow(IntPtr hWnd, int command)
        {
            Control control = Native.ControlOf(hWnd);
            if (control == null)
            {
                return 0;
            }
            bool wasVisible = control.Visible;
            control.Visible = command != 0;
            return Native.Bool(wasVisible);
        }

        private static CreateParams CreateParamsOf(Control control)
        {
            return (CreateParams)typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control, null);
        }

        /// <summary>
        /// The style comes from the control's CreateParams, not from the live window. Any index but
        /// these two fails here, where Windows also answers others such as GWL_ID.
        /// </summary>
        public static int GetWindowLong(IntPtr hWnd, int index)
        {
            Control control = Native.ControlOf(hWnd);
            if (control == null || (index != GWL_STYLE && index != GWL_EXSTYLE))
            {
                return Native.Fail(1400);
            }
            CreateParams createParams = CreateParamsOf(control);
            return index == GWL_STYLE ? createParams.Style : createParams.ExStyle;
        }

        /// <summary>
        /// The style bits the program sets (system menu, group) have no meaning to an X11 window:
        /// the previous value is returned and nothing changes.
        /// </summary>
        public static int SetWindowLong(IntPtr hWnd, int index, int value)
        {
            return GetWindowLong(hWnd, index);
        }

        /// <summary>
        /// The colour key, blend function and flags are ignored, and hdcDst is unused. The source
        /// image is drawn opaque over the window, with none of the per-pixel or constant alpha
        /// Windows applies.
        /// </summary>
        public static int UpdateLayeredWindow(IntPtr hWnd, IntPtr hdcDst, IntPtr pointDst, IntPtr size, IntPtr hdcSrc, IntPtr pointSrc, int key, IntPtr blend, int flags)
        {
            Control control = Native.ControlOf(hWnd);
            if (control == null)
            {
                return Native.Fail(1400);
            }
            if (pointDst != IntPtr.Zero)
            {
                control.Location = new Point(Marshal.ReadInt32(pointDst), Marshal.ReadInt32(pointDst, 4));
            }
            if (size != IntPtr.Zero)
            {
                control.Size = new Size(Marshal.ReadInt32(size), Marshal.ReadInt32(size, 4));
            }
            if (hdcSrc != IntPtr.Zero)
            {
                Point from = pointSrc != IntPtr.Zero ? new Point(Marshal.ReadInt32(pointSrc), Marshal.ReadInt32(pointSrc, 4)) : Point.Empty;
                Bitmap image = new Bitmap(control.Width, control.Height);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.DrawImage(Gdi32.Of(hdcSrc).Surface, new Rectangle(Point.Empty, image.Size), from.X, from.Y, image.Width, image.Height, GraphicsUnit.Pixel);
                }
                lock (Layered)
                {
                    Bitmap old;
                    if (Layered.TryGetValue(hWnd, out old))
                    {
                        old.Dispose();
                    }
                    else
                    {
                        control.HandleDestroyed += (sender, e) => { lock (Layered) { Layered.Remove(hWnd); } };
                    }
                    Layered[hWnd] = image;
                    if (s_layeredPaint == null)
                    {
                        Application.AddMessageFilter(s_layeredPaint = new LayeredPaint());
                    }
                }
                DrawLayered(control);
            }
            return 1;
        }

        private static void DrawLayered(Control control)
        {
            lock (Layered)
            {
                Bitmap image;
                if (control.IsHandleCreated && Layered.TryGetValue(control.Handle, out image))
                {
                    using (Graphics graphics = Graphics.FromHwnd(control.Handle))
                    {
                        graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a layered window's image again once the window has painted itself.
        /// </summary>
        private sealed class LayeredPaint : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                bool layered;
                lock (Layered)
                {
                    layered = m.Msg == WM_PAINT && Layered.ContainsKey(m.HWnd);
                }
                Control control = layered ? Native.ControlOf(m.HWnd) : null;
                if (control != null)
                {
                    control.BeginInvoke(new MethodInvoker(() => DrawLayered(control)));
                }
                return false;
            }
        }

        /// <summary>
        /// Only this one action is answered, and every other action fails, where Windows supports
        /// many more.
        /// </summary>
        public static int SystemParametersInfo(uint action, uint param, IntPtr value, uint winIni)
        {
            if (action != SPI_GETSCREENSAVERRUNNING)
            {
                return Native.Fail(87);
            }
            // An X11 session without a screen saver the program can see: never running.
            Marshal.WriteInt32(value, 0);
            return 1;
        }
    }
}
