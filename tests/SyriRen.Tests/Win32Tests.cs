/*
 * Exercises the SyriRen.Interop wrappers and some program classes built on them, against real
 * WinForms windows, the screen and temporary folders. Window tests show forms and run Pump so that
 * queued messages take effect. They then read back window state, or copy the screen with
 * CopyFromScreen and compare ARGB pixels with known colours. File tests build small trees under
 * fresh folders from NewDirectory and check counts, sizes, moves and deletes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SyriRen.Interop;
using SyriRen.Werks;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Utilities;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The program's Win32 wrappers (SyriRen.Interop) on the Windows DLL stand-in of stubs/Win32.
    /// </summary>
    public class Win32Tests
    {
        private static string NewDirectory()
        {
            // Each call gives a new folder under temp/Win32Tests, named by a GUID without hyphens,
            // so tests do not see each other's files.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Win32Tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void Pump()
        {
            // Ten rounds of DoEvents with 30 ms sleeps, about 300 ms in all, let shows, moves and
            // paints that arrive as window messages finish before state or pixels are read.
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(30);
            }
        }

        [Fact]
        public void StrFormatByteSize_KeepsThreeDigitsTruncated()
        {
            // The separator is taken from the current culture so that the expected strings hold in
            // any locale.
            string point = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            Assert.Equal("532 bytes", Shlwapi.StrFormatByteSize(532));
            // 1340 / 1024 = 1.308…, which is cut to three digits and gives 1.30 rather than a
            // rounded 1.31. Likewise 23506 / 1024 = 22.955… gives 22.9, not 23.0.
            Assert.Equal("1" + point + "30 KB", Shlwapi.StrFormatByteSize(1340));
            Assert.Equal("22" + point + "9 KB", Shlwapi.StrFormatByteSize(23506));
            // 1047552 / 1048576 = 0.99902… gives 0.99 MB, and 2400000000 / 1073741824 = 2.235…
            // gives 2.23 GB, so truncation also holds below one unit and in the largest unit.
            Assert.Equal("0" + point + "99 MB", Shlwapi.StrFormatByteSize(1047552));
            Assert.Equal("2" + point + "23 GB", Shlwapi.StrFormatByteSize(2400000000));
        }

        [Fact]
        public void WindowCalls_MoveHideAndShowTheForm()
        {
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 10, 200, 150) })
            {
                form.Show();
                // With flags 0 the call both moves and resizes, and the form's Bounds must then
                // equal the requested rectangle.
                Assert.True(User32.SetWindowPos(form.Handle, User32.HWND_TOP, 40, 50, 300, 200, 0));
                Assert.Equal(new Rectangle(40, 50, 300, 200), form.Bounds);

                // The blend hide is given 40 ms, and the window must be invisible once the call
                // returns.
                Assert.True(User32.AnimateWindow(form.Handle, 40, User32.AnimateWindowFlags.AW_HIDE | User32.AnimateWindowFlags.AW_BLEND));
                Assert.False(User32.IsWindowVisible(form.Handle));
                // Hiding a hidden window fails, as on Windows.
                Assert.False(User32.AnimateWindow(form.Handle, 40, User32.AnimateWindowFlags.AW_HIDE));

                User32.ShowWindow(form.Handle, User32.ShowWindowFlags.SW_SHOW);
                Assert.True(User32.IsWindowVisible(form.Handle));
                // After the blend hide, showing again must leave opacity at full, with no partial
                // transparency left behind.
                Assert.Equal(1.0, form.Opacity);
            }
        }

        [Fact]
        public void ListViewMessages_SetTheIndentAndTheHeaderSortArrow()
        {
            using (Form form = new Form())
            {
                ListView list = new ListView { View = View.Details };
                list.Columns.Add("Camera");
                list.Items.Add("Front door");
                form.Controls.Add(list);
                form.Show();

                // The mask marks which fields are valid, so only iIndent is applied to item 0.
                User32.LVITEM item = new User32.LVITEM { iItem = 0, iIndent = 2, mask = (uint)ListViewItemMask.LVIF_INDENT };
                Assert.True(User32.SendListViewItemMessage(list.Handle, (uint)ListViewMessages.LVM_SETITEM, IntPtr.Zero, ref item));
                Assert.Equal(2, list.Items[0].IndentCount);

                // The handle this message returns is used as the target window for the following
                // header messages.
                IntPtr header = User32.SendMessage(list.Handle, 0x101F, IntPtr.Zero, IntPtr.Zero);
                User32.HDITEM column = new User32.HDITEM { mask = 0x4 };
                // The struct is filled by the first message, bit 0x400 is ORed into its fmt, and
                // it is sent back with 0x120C.
                User32.SendListViewHeaderItemMessage(header, 0x120B, IntPtr.Zero, ref column);
                column.fmt |= 0x400;
                User32.SendListViewHeaderItemMessage(header, 0x120C, IntPtr.Zero, ref column);
                column = new User32.HDITEM { mask = 0x4 };
                // A fresh struct, filled by the same message as before, must now carry the changed
                // format.
                Assert.True(User32.SendListViewHeaderItemMessage(header, 0x120B, IntPtr.Zero, ref column));
                // Masking with 0x600 checks two bits at once: 0x400 must be set and 0x200 clear.
                // For example, fmt 0x4400 passes while 0x0600 fails.
                Assert.Equal(0x400, column.fmt & 0x600);
            }
        }

        private class LayeredHost : WindowlessHostLayeredUpdate
        {
            // As the splash screen: nothing but UpdateLayeredWindow draws the window.
            protected override void OnPaint(PaintEventArgs e)
            {
            }

            /// <summary>
            /// Background painting is suppressed too. Otherwise WinForms would paint
            /// BackgroundImage itself, and the blue check could pass without the layered path.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }
        }

        private static Bitmap Filled(Color color, int width, int height)
        {
            // Gives a solid-colour image whose pixels the screen checks compare by ARGB value.
            Bitmap image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(color);
            }
            return image;
        }

        [Fact]
        public void LayeredUpdate_DrawsTheImageAndTheWindowlessControlsOnTheWindow()
        {
            // The host is a 60×40 blue image with a 20×20 red label at its top-left corner. Screen
            // point (10,10) falls inside the label and (40,30) falls outside it.
            LayeredHost host = new LayeredHost { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), BackgroundImage = Filled(Color.Blue, 60, 40) };
            host.WindowlessControls.Add(new WindowlessLabel(host) { Bounds = new Rectangle(0, 0, 20, 20), BackgroundImage = Filled(Color.Red, 20, 20) });
            host.Show();
            Pump();
            host.Invalidate();
            Pump();
            Bitmap screen = new Bitmap(60, 40);
            using (Graphics graphics = Graphics.FromImage(screen))
            {
                // Copying 60×40 from the host's location captures just the window, which is meant
                // to be on top of that screen area at this moment.
                graphics.CopyFromScreen(host.Location, Point.Empty, screen.Size);
            }
            // The window is hidden before the assertions, so a failing assertion does not leave it
            // shown.
            host.Hide();
            Assert.Equal(Color.Red.ToArgb(), screen.GetPixel(10, 10).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), screen.GetPixel(40, 30).ToArgb());
        }

        [Fact]
        public void ColorKey_TheHoverShowsTheVideoBelowAndOnlyItsButtonOverIt()
        {
            // Both forms take the same bounds, so a point in the copied image lies at the same
            // place in the video form and in the hover window.
            Rectangle bounds = new Rectangle(300, 300, 200, 150);
            using (Form video = new Form { StartPosition = FormStartPosition.Manual, FormBorderStyle = FormBorderStyle.None, BackColor = Color.Blue, Bounds = bounds })
            using (VideoHoverWindow hover = new VideoHoverWindow(null, null) { StartPosition = FormStartPosition.Manual, Bounds = bounds })
            {
                video.Show();
                hover.Show();
                hover.BringToFront();
                Pump();
                Bitmap screen = new Bitmap(bounds.Width, bounds.Height);
                using (Graphics graphics = Graphics.FromImage(screen))
                {
                    graphics.CopyFromScreen(bounds.Location, Point.Empty, screen.Size);
                }
                // The full view button sits in the top right corner; the rest is the key colour.
                Point button = new Point(bounds.Width - 12, 12), middle = new Point(100, 100);
                // Blue in the middle shows the video form beneath, seen through the hover window.
                Assert.Equal(Color.Blue.ToArgb(), screen.GetPixel(middle.X, middle.Y).ToArgb());
                // At the button point the pixel is not blue, so the hover window draws there over
                // the video.
                Assert.NotEqual(Color.Blue.ToArgb(), screen.GetPixel(button.X, button.Y).ToArgb());
                // The region checks confirm the same split in window terms: the middle is outside
                // the hover window's region and the button is inside it.
                Assert.False(hover.Region.IsVisible(middle));
                Assert.True(hover.Region.IsVisible(button));
            }
        }

        [Fact]
        public void NotificationWindow_SlidesInBesideTheActiveWindowAndIsDrawnWhole()
        {
            using (Form main = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(0, 0, 500, 400) })
            {
                main.Show();
                main.Activate();
                Pump();
                // As the alerts manager shows it: on a thread of its own, which runs its message loop.
                NotificationWindow window = null;
                // The main thread reads window only after five Pump calls, about 1.5 s. Until the
                // other thread assigns it, window is null.
                Thread shown = new Thread(() =>
                {
                    window = new NotificationWindow(new NotificationWindowParameters(NotificationWindowBackgrounds.Backgrounds[NotificationWindowBackgroundType.IndoorMotionDetected], null, "Motion", "Front Door", null));
                    Application.Run(window);
                });
                // STA is set because this thread runs a WinForms message loop with
                // Application.Run.
                shown.SetApartmentState(ApartmentState.STA);
                shown.Start();
                for (int i = 0; i < 5; i++)
                {
                    Pump();
                }
                Rectangle bounds = window.Bounds;
                Bitmap screen = new Bitmap(bounds.Width, bounds.Height);
                using (Graphics graphics = Graphics.FromImage(screen))
                {
                    graphics.CopyFromScreen(bounds.Location, Point.Empty, screen.Size);
                }
                // The background is copied before the close, so the comparison does not rely on
                // the window's image once it is closed.
                Bitmap background = new Bitmap(window.BackgroundImage);
                // Close is run on the window's own thread through Invoke. Closing ends that
                // thread's Application.Run, and Join then waits up to 10 s for it to exit.
                window.Invoke(new MethodInvoker(window.Close));
                Assert.True(shown.Join(10000));
                // Pixels five points in from the top-left and bottom-right corners match the
                // background, which shows the whole window was drawn in its final place.
                Assert.Equal(background.GetPixel(5, 5).ToArgb(), screen.GetPixel(5, 5).ToArgb());
                Assert.Equal(background.GetPixel(bounds.Width - 5, bounds.Height - 5).ToArgb(), screen.GetPixel(bounds.Width - 5, bounds.Height - 5).ToArgb());
            }
        }

        [Fact]
        public void Dpapi_ReadsBackOnlyWithTheSameEntropy()
        {
            string cipher = DPAPI.Encrypt(DPAPI.KeyType.MachineKey, "s3cret", "entropy", "mail password");
            // The cipher is Base64. Searching its decoded bytes for the plain text shows that the
            // secret is not stored in clear.
            Assert.DoesNotContain("s3cret", Encoding.UTF8.GetString(Convert.FromBase64String(cipher)));
            string description;
            Assert.Equal("s3cret", DPAPI.Decrypt(cipher, "entropy", out description));
            Assert.Equal("mail password", description);
            // A different entropy string makes Decrypt throw Win32Exception instead of returning
            // other text.
            Assert.Throws<Win32Exception>(() => DPAPI.Decrypt(cipher, "other", out description));
        }

        [Fact]
        public void FileFinds_CountAndSizeMatchingFilesDownTheTree()
        {
            string root = NewDirectory();
            Directory.CreateDirectory(Path.Combine(root, "a", "b"));
            File.WriteAllBytes(Path.Combine(root, "1.avi"), new byte[10]);
            File.WriteAllBytes(Path.Combine(root, "a", "b", "2.avi"), new byte[20]);
            File.WriteAllBytes(Path.Combine(root, "a", "3.txt"), new byte[5]);

            // 1.avi sits at the root and 2.avi two levels down, while the pattern leaves out
            // 3.txt. That gives a count of 2 with recursion, 1 without, and 10 + 20 = 30 bytes.
            Assert.Equal(2, FileSystemHelpers.GetFileCountForDirectory(root, "*.avi", true));
            Assert.Equal(1, FileSystemHelpers.GetFileCountForDirectory(root, "*.avi", false));
            Assert.Equal(30L, FileSystemHelpers.GetFileSizeBytesForDirectory(root, "*.avi", true));
            Assert.False(FileSystemHelpers.IsDirectoryEmpty(root));
            // A fresh folder from NewDirectory has no entries, so it counts as empty.
            Assert.True(FileSystemHelpers.IsDirectoryEmpty(NewDirectory()));
        }

        [Fact]
        public void FileOperations_MergeADirectoryIntoAnotherThenDeleteIt()
        {
            string from = NewDirectory(), to = NewDirectory();
            Directory.CreateDirectory(Path.Combine(from, "day1"));
            Directory.CreateDirectory(Path.Combine(to, "day1"));
            File.WriteAllText(Path.Combine(from, "day1", "x.avi"), "x");
            File.WriteAllText(Path.Combine(from, "y.avi"), "y");
            File.WriteAllText(Path.Combine(to, "day1", "z.avi"), "z");
            bool aborted;

            // day1 exists on both sides, so its contents are merged: x.avi joins z.avi. A return
            // of 0 means success.
            Assert.Equal(0, Shell32.MoveAllSubdirectoriesAndFiles(from, to, Shell32.FileOpFlags.FOF_NOCONFIRMMKDIR | Shell32.FileOpFlags.FOF_NOCONFIRMATION, null, out aborted));
            Assert.False(aborted);
            Assert.True(File.Exists(Path.Combine(to, "day1", "x.avi")) && File.Exists(Path.Combine(to, "day1", "z.avi")) && File.Exists(Path.Combine(to, "y.avi")));
            // The source folder itself stays behind but has no entries left.
            Assert.Empty(Directory.GetFileSystemEntries(from));

            Assert.Equal(0, Shell32.DeleteDirectoriesNoPrompt(new List<string> { from }, null, out aborted));
            Assert.False(Directory.Exists(from));
            // Deleting the folder again, now that it is gone, returns non-zero, so callers must
            // read any non-zero return as a failure.
            Assert.NotEqual(0, Shell32.DeleteDirectoriesNoPrompt(new List<string> { from }, null, out aborted));
        }
    }
}
