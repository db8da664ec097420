/*
 * Checks where image windows are placed and which culture the program takes. The layout strategy
 * tests use Place, which hands one fake window per index to a strategy and reads back the
 * rectangle it was given, and AssertInsideAndApart, which checks that these rectangles fit and do
 * not overlap. The window manager tests build a CWindowMgr on FakeWindows, so every window reports
 * its index and owns a real Control whose visibility can be read. The culture test writes the
 * product key under HKEY_LOCAL_MACHINE and restores both the key and the thread cultures in its
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriRen.Werks;
using SyriRen.Werks.ImageWindows;
using SyriRen.Werks.RecordedVideo;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// Where the image windows go (the layout strategies and the window manager's choices) and the
    /// program's culture.
    /// </summary>
    [Collection("Program")]
    public class LayoutTests
    {
        /// <summary>
        /// Offset from the origin, so a strategy that ignored the area's location would put cells
        /// outside it. 640 x 480 has the 4:3 shape the symmetric cells keep.
        /// </summary>
        private static readonly Rectangle Area = new Rectangle(10, 20, 640, 480);

        /// <summary>
        /// xUnit builds a new instance for each test, so the program set-up runs before every test
        /// in this class.
        /// </summary>
        public LayoutTests()
        {
            ProgramSetUp.Init();
        }

        /// <summary>
        /// Returns one rectangle per index from 0 to ImagesCount - 1, in index order, so the result
        /// can be compared element by element with the window manager's windows.
        /// </summary>
        private static Rectangle[] Place(ImagesLayoutStrategy strategy, Rectangle area)
        {
            return Enumerable.Range(0, strategy.ImagesCount).Select(i =>
            {
                var window = new Fake<IImageWindow>();
                // The strategy picks the cell from the index the window reports, so each fake must
                // report its own index.
                window.Values["get_s8WindowIndex"] = (sbyte)i;
                strategy.SetWindowSizeAndLocation(window.Object, area);
                return new Rectangle(window.Object.TiledLocation, window.Object.TiledSize);
            }).ToArray();
        }

        /// <summary>
        /// A non-empty cell intersects itself, so a count of exactly 1 means no other cell touches
        /// it. A duplicate cell gives 2, and a zero-sized cell gives 0, because IntersectsWith is
        /// false for an empty rectangle even against itself.
        /// </summary>
        private static void AssertInsideAndApart(Rectangle[] cells, Rectangle area)
        {
            foreach (Rectangle cell in cells)
            {
                Assert.True(area.Contains(cell), cell + " outside " + area);
                Assert.Equal(1, cells.Count(other => other.IntersectsWith(cell)));
            }
        }

        /// <summary>
        /// Window factory passed to CWindowMgr. The Control lets the manager show and hide windows
        /// without a real image window.
        /// </summary>
        private class FakeWindows : WindowsFactory
        {
            public override IImageWindow CreateWindow(sbyte index, IWindowManager windowMgr, IMainForm mainForm, ICameraManager cameraMgr)
            {
                var window = new Fake<IImageWindow>();
                window.Values["get_s8WindowIndex"] = index;
                window.Values["get_Control"] = new Control();
                return window.Object;
            }
        }

        [Fact]
        public void WindowManager_PlacesOneWindowPerCameraInTheLayoutTheUserChose()
        {
            var cameras = new Fake<ICameraManager>();
            cameras.Values["get_u8NumCameraObjects"] = (byte)6;
            var manager = new CWindowMgr(new Fake<IMainForm>().Object, cameras.Object, new Fake<ISplashScreenController>().Object, new FakeWindows());
            // The expected cells are computed over this panel's client rectangle, which the
            // manager is given as its container.
            var panel = new Panel { Size = new Size(646, 486) };
            manager.SetNormalWindowLayoutModeContainerWindow(panel);

            // Six cameras make the manager pick style 6, which is asymmetric, with every window
            // placed exactly where the asymmetric six-image strategy puts it. Only six windows
            // exist, so index 6 gives null.
            manager.PickBestWindowLayoutForNumberOfCameras();
            Assert.Equal((ImageLayoutStyle)6, manager.ActiveLayoutStyleEnum);
            Assert.False(manager.ActiveLayout.Symmetric);
            Rectangle[] windows = Enumerable.Range(0, 6).Select(i => manager.WindowIndex2Window(i)).Select(w => new Rectangle(w.TiledLocation, w.TiledSize)).ToArray();
            Assert.Equal(Place(AsymmetricImagesLayoutStrategy.GetStrategyForImagesCount(6), panel.ClientRectangle), windows);
            Assert.Null(manager.WindowIndex2Window(6));

            // Only the four-image choice takes the symmetric grids: six cameras then fill 3 x 2.
            manager.UserSelectedLayout = ImageLayoutStyle.FourImages;
            // Index 5 is the sixth cell of the symmetric six-image grid, so it checks the grid's
            // last position.
            Assert.True(manager.ActiveLayout.Symmetric);
            Assert.Equal(Place(SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(6), panel.ClientRectangle)[5],
                         new Rectangle(manager.WindowIndex2Window(5).TiledLocation, manager.WindowIndex2Window(5).TiledSize));

            // Fewer cameras: the windows stay created, those past the count are hidden.
            cameras.Values["get_u8NumCameraObjects"] = (byte)4;
            // Picking again with four cameras reuses the six windows and only changes their
            // visibility.
            manager.PickBestWindowLayoutForNumberOfCameras();
            Assert.Equal(new[] { true, true, true, true, false, false }, Enumerable.Range(0, 6).Select(i => manager.WindowIndex2Window(i).Control.Visible));
        }

        [Fact]
        public void WindowManager_RestoredStateAndSuspendRules()
        {
            var cameras = new Fake<ICameraManager>();
            // Builds a manager from a saved-state stream. The Version line comes first, then two
            // WindowMgr entries, then a "/" line.
            Func<string, CWindowMgr> restore = version =>
            {
                var restored = new CWindowMgr(new Fake<IMainForm>().Object, cameras.Object, new Fake<ISplashScreenController>().Object, new FakeWindows());
                using (var sr = new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
                    "Version:" + version + "\nWindowMgr:1:SelectedLayoutStyle:FourImages\nWindowMgr:1:AllowSuspendLayout:True\n/\n"))))
                {
                    // The version line must be consumed before RestoreState reads the WindowMgr
                    // lines.
                    CPers.ReadVersion(sr);
                    restored.RestoreState(sr);
                }
                return restored;
            };
            cameras.Values["get_u8NumCameraObjects"] = (byte)3;
            CWindowMgr allowed = restore("3:4:8");
            // Restoring alone picks no layout, so the active style stays Undefined.
            Assert.Equal(ImageLayoutStyle.Undefined, allowed.ActiveLayoutStyleEnum);

            // Suspending freezes the layout only where allowed, and counts nested calls.
            allowed.SuspendLayout();
            allowed.SuspendLayout();
            // Two suspends and one resume leave one suspension open, so the layout is still
            // frozen.
            allowed.ResumeLayout();
            Assert.True(allowed.IsLayoutFrozen());
            allowed.PickBestWindowLayoutForNumberOfCameras();
            // While frozen, picking a layout changes nothing: the style stays Undefined.
            Assert.Equal(ImageLayoutStyle.Undefined, allowed.ActiveLayoutStyleEnum);
            // The same AllowSuspendLayout line under version 3:4:7 does not let SuspendLayout
            // freeze, so picking goes through and takes style 3 for three cameras.
            CWindowMgr older = restore("3:4:7");
            older.SuspendLayout();
            Assert.False(older.IsLayoutFrozen());
            older.PickBestWindowLayoutForNumberOfCameras();
            Assert.Equal((ImageLayoutStyle)3, older.ActiveLayoutStyleEnum);

            // A window under 480 x 360 in either direction takes the low-resolution stream.
            Assert.True(older.IsLowResolution(new Size(640, 300)));
            Assert.False(older.IsLowResolution(new Size(480, 360)));
        }

        /// <summary>
        /// In playback, the camera's recording being queued turns its window from "no recording" to video with
        /// the same camera: the video is then pointed at the window, once.
        /// </summary>
        [Fact]
        public void ImageWindow_PlaybackGoingFromNoRecordingToVideo_PointsTheVideoAtTheWindow()
        {
            DateTime now = DateTime.Now;
            // The DVSS controller is in Search mode. Together with the playback manager's
            // reference time and the camera's playback segment, this is the playback situation the
            // window reacts to.
            var dvss = new Fake<IDvssController>();
            dvss.Values["get_DvssMode"] = DvssModes.Search;
            var mainForm = new Fake<IMainForm>();
            mainForm.Values["get_DvssController"] = dvss.Object;
            mainForm.Values["get_FormInstance"] = new Form();
            var playback = new Fake<IPlaybackManager>();
            playback.Values["get_CurrentReferenceTime"] = now.ToFileTime();
            var cameras = new Fake<ICameraManager>();
            cameras.Values["get_PBTimeManager"] = playback.Object;
            var windows = new Fake<IWindowManager>();
            windows.Values["get_FullViewWindow"] = null;

            var targets = new List<IntPtr>();
            var camera = new Fake<ICamera>();
            camera.Values["get_strMacAddress_Camera"] = "00-12-AB-01-02-09";
            camera.Values["get_IsDetected"] = true;
            camera.Values["get_bEnabled_Playback"] = true;
            // The segment starts one minute before the reference time.
            camera.Values["get_PlaybackSegment"] = new VideoSegment(now.AddMinutes(-1).ToFileTime(), 120 * 10000000L, 0, 1000,
                false, false, false, false, true, false, VideoSegment.VideoSegmentType.H264InMP4);
            camera.Values["get_PB_State"] = CCamera.PlaybackState.State_NoFile;
            // Records the handle only for calls whose second argument is false, so the test counts
            // those calls and nothing else.
            camera.Values["SetTargetWindow"] = new Func<object[], object>(args =>
            {
                if (!(bool)args[1])
                {
                    targets.Add((IntPtr)args[0]);
                }
                return null;
            });

            using (var window = new CImageWindow(0, windows.Object, mainForm.Object, cameras.Object))
            {
                window.TiledSize = new Size(320, 240);
                window.MyCamera = camera.Object;
                // In State_NoFile the window points no video at itself.
                window.UpdateWindowState();
                Assert.Empty(targets);

                // Queuing the file changes the state. Two updates then give exactly one call
                // carrying this window's handle, so the repeated update does not point the video
                // again.
                camera.Values["get_PB_State"] = CCamera.PlaybackState.State_FileQueued;
                window.UpdateWindowState();
                window.UpdateWindowState();
                Assert.Equal(new[] { window.Handle }, targets);
            }
        }

        [Fact]
        public void SymmetricGrid_EqualFourByThreeCellsRowByRowCentred()
        {
            // With 2 images in 642 x 240, each cell is 320 x 240 and the second starts at 322,
            // leaving a 2-pixel spacing.
            Assert.Equal(new[] { new Rectangle(0, 0, 320, 240), new Rectangle(322, 0, 320, 240) },
                         Place(SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(2), new Rectangle(0, 0, 642, 240)));
            for (int count = 1; count <= 16; count++)
            {
                ImagesLayoutStrategy strategy = SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(count);
                Assert.True(strategy.Symmetric);
                Assert.Equal(count, strategy.ImagesCount);
                Rectangle[] cells = Place(strategy, Area);
                AssertInsideAndApart(cells, Area);
                // All cells match within 2 pixels in total, counting the width spread plus the
                // height spread.
                Assert.InRange(cells.Max(c => c.Width) - cells.Min(c => c.Width) + cells.Max(c => c.Height) - cells.Min(c => c.Height), 0, 2);
                // The ratio stays near 4:3, which is 1.333.
                Assert.InRange(cells[0].Width / (double)cells[0].Height, 1.32, 1.35);
                // The number of columns is the square root rounded up, so 5 images give 3 columns.
                // The first row is the cells sharing cell 0's top.
                int columns = (int)Math.Ceiling(Math.Sqrt(count));
                Assert.Equal(columns, cells.Count(c => c.Top == cells[0].Top));
                // Centred: the space left and right of the first row is the same within a pixel.
                Rectangle row = cells.Take(columns).Aggregate(Rectangle.Union);
                Assert.InRange((row.Left - Area.Left) - (Area.Right - row.Right), -1, 1);
            }
        }

        [Fact]
        public void AsymmetricLayout_FirstImageTakesFourCellsOthersFillTheRest()
        {
            Rectangle[] six = Place(AsymmetricImagesLayoutStrategy.GetStrategyForImagesCount(6), Area);
            AssertInsideAndApart(six, Area);
            // 3 x 3 cells: the large image is two cells (and a spacing) wide and high.
            Assert.InRange(six[0].Width - (2 * six[1].Width + 2), -1, 1);
            Assert.InRange(six[0].Height - (2 * six[1].Height + 2), -1, 1);
            // Cell 1 sits beside the large image and cell 2 sits under cell 1. Cell 3 starts a row
            // 1 to 3 pixels below the large image, left-aligned with it, and cell 5 is aligned
            // with cell 1.
            Assert.Equal(six[0].Top, six[1].Top);
            Assert.Equal(six[1].Left, six[2].Left);
            Assert.InRange(six[3].Top - six[0].Bottom, 1, 3);
            Assert.Equal(new[] { six[0].Left, six[1].Left }, new[] { six[3].Left, six[5].Left });

            for (int count = 1; count <= 16; count++)
            {
                // The cast takes layout styles 1 to 16 by their numeric values. In each of them
                // the first image is more than twice as wide as any other.
                Rectangle[] cells = Place(AsymmetricImagesLayoutStrategy.GetStrategyForLayout((ImageLayoutStyle)count), Area);
                AssertInsideAndApart(cells, Area);
                Assert.True(cells.Skip(1).All(c => c.Width * 2 < cells[0].Width));
            }
        }

        [Fact]
        public void LayoutCounts_NoCameraGivesNoBoundsAndOnlyZeroToSixteenExist()
        {
            // A zero-image strategy gives the window an empty location and size. Valid counts run
            // from 0 to 16: 17 and -1 throw.
            ImagesLayoutStrategy none = SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(0);
            Assert.Equal(0, none.ImagesCount);
            var window = new Fake<IImageWindow>();
            none.SetWindowSizeAndLocation(window.Object, Area);
            Assert.Equal(Rectangle.Empty, new Rectangle(window.Object.TiledLocation, window.Object.TiledSize));
            Assert.False(AsymmetricImagesLayoutStrategy.GetStrategyForImagesCount(0).Symmetric);
            Assert.Throws<IndexOutOfRangeException>(() => SymmetricImagesLayoutStrategy.GetStrategyForImagesCount(17));
            Assert.Throws<IndexOutOfRangeException>(() => AsymmetricImagesLayoutStrategy.GetStrategyForImagesCount(-1));
        }

        [Fact]
        public void CultureManager_TakesTheLanguageSetInTheRegistryElseEnglish()
        {
            const string key = @"SOFTWARE\Calbelia\Calbelia Alert Commander";
            // Initialize sets the thread's UI culture, as the assertion below shows, so both
            // cultures are saved and put back.
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture, format = Thread.CurrentThread.CurrentCulture;
            try
            {
                using (RegistryKey product = Registry.LocalMachine.CreateSubKey(key))
                {
                    product.SetValue("Active Language", "de-DE");
                }
                // A string value is read as a culture name.
                SyriRenCultureManager.Initialize(false);
                Assert.Equal("de-DE", SyriRenCultureManager.UICulture.Name);
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);

                // A DWORD value is a culture id.
                using (RegistryKey product = Registry.LocalMachine.CreateSubKey(key))
                {
                    // 1036 is the culture id of fr-FR.
                    product.SetValue("Active Language", 1036, RegistryValueKind.DWord);
                }
                SyriRenCultureManager.Initialize(false);
                Assert.Equal("fr-FR", SyriRenCultureManager.UICulture.Name);

                // Without the value (or with a bad one) the program speaks US English.
                Registry.LocalMachine.DeleteSubKeyTree(key);
                SyriRenCultureManager.Initialize(false);
                Assert.Equal("en-US", SyriRenCultureManager.UICulture.Name);
            }
            finally
            {
                // Passing false means no exception if the key is already gone. Initializing again
                // leaves the manager in its no-value state for later tests before the saved thread
                // cultures are restored.
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
                SyriRenCultureManager.Initialize(false);
                Thread.CurrentThread.CurrentUICulture = ui;
                Thread.CurrentThread.CurrentCulture = format;
            }
        }
    }
}
