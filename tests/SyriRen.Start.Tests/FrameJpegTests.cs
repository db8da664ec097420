using System.IO;
using SyriRen.Werks;
using SyriRen.Werks.Wasatch;
using Xunit;

namespace SyriRen.Start.Tests
{
    /// <summary>
    /// The still frame of a camera e-mailed from the started program: its JPEG file is written in the
    /// camera's video folder, at the path the e-mail attaches.
    /// </summary>
    public partial class StartTests
    {
        [Fact]
        public void EmailedFrame_IsWrittenInTheCamerasVideoFolder()
        {
            CCamera camera = DetectedCamera(RunningProgram.FrontDoor);
            RunningProgram.Wait(() => CMeldeToDxCam.GetCurrentVMRImage(RunningProgram.FrontDoor) != null, "the camera showed no frame");

            string path = RunningProgram.OnUi(() => camera.CreateJpegFromCurrentImage(80));

            Assert.Equal(G.VideoFileManager.EnsureCameraVideoDirectory(camera), Path.GetDirectoryName(path));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { File.ReadAllBytes(path)[0], File.ReadAllBytes(path)[1] });
            File.Delete(path);
        }
    }
}
