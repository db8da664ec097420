/*
 * Checks that the running program, shared by all StartTests through the RunningProgram fixture,
 * finds both cameras of CameraHost.xml at the addresses given there, that a name assigned in the
 * program reaches the simulated device, and that a recording from the camera lands in the video
 * folder. Every check polls with RunningProgram.Wait, because discovery, naming and archiving
 * happen on the program's own threads.
 */
using System;
using System.IO;
using System.Linq;
using SyriRen.Werks;
using SyriRen.Werks.RecordedVideo;
using SyriRen.Werks.Wasatch;
using Xunit;

namespace SyriRen.Start.Tests
{
    /// <summary>
    /// The cameras of the camera host stand-in as the started program finds and drives them: DormeRa
    /// discovery into the camera manager, a name written to the camera, a recording archived from its SD card.
    /// </summary>
    public partial class StartTests
    {
        /// <summary>
        /// Returns only once the manager both knows the MAC and marks that camera detected, waiting
        /// up to Wait's default of 120 seconds.
        /// </summary>
        private static CCamera DetectedCamera(string mac)
        {
            RunningProgram.Wait(() => G.CameraMgr.MacAddress2Camera(mac) != null && G.CameraMgr.MacAddress2Camera(mac).IsDetected, mac + " was not discovered");
            return G.CameraMgr.MacAddress2Camera(mac);
        }

        [Fact]
        public void DormeRaDiscovery_ReachesTheCameraManager()
        {
            Assert.Equal("127.0.0.2", DetectedCamera(RunningProgram.FrontDoor).strIPAddress);
            Assert.Equal("127.0.0.3", DetectedCamera(RunningProgram.BackYard).strIPAddress);
        }

        [Fact]
        public void CameraName_SetThroughCCamera_ReachesTheCamera()
        {
            CCamera camera = DetectedCamera(RunningProgram.BackYard);
            // The name is assigned on the UI thread through OnUi.
            RunningProgram.OnUi(() => camera.strAssignedName = "Porch");
            // The name is read back from the device itself and polled for up to 30 seconds,
            // because the write reaches the device later than the assignment.
            RunningProgram.Wait(() => DormeRaManager.Client.DeviceManager.FindDevice(RunningProgram.BackYard).DeviceName == "Porch", "the name did not reach the camera", 30);
        }

        [Fact]
        public void Recording_ArchivedFromTheCamera_LandsInTheVideoFolderIndex()
        {
            CCamera camera = null;
            VideoSegmentsIndex index;
            // Every file under the video folder is offered to VideoSegmentFromFullFilePath, and
            // the first file that maps to a segment leaves its camera in the captured variable
            // camera.
            RunningProgram.Wait(() => Directory.EnumerateFiles(m_program.VideoFolder, "*", SearchOption.AllDirectories)
                .Any(file => G.VideoFileManager.VideoSegmentFromFullFilePath(file, out camera, out index) != null), "no recording was archived");
            // Only Front Door is given motionSeconds and recordSeconds in the network, so the
            // archived recording must be its own.
            Assert.Equal(RunningProgram.FrontDoor, camera.strMacAddress_Camera);
        }
    }
}
