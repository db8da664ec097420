/*
 * Receives firmware update progress for cameras and applies it to the camera objects that
 * G.CameraMgr holds. The constructor reports a splash-screen step when enabled and wraps
 * CB_FirmwareUpdateResult in a delegate kept in a field. Each callback finds the camera by IP
 * address and records the reported state on it. It then either stores a byte count or writes an
 * event-log entry chosen by that state. Nothing in this class starts an update; it only reacts to
 * reported states.
 */
#region

using System;
using System.Globalization;
using SyriRen.Werks.Interop;
using SyriRen.Werks.Properties;

#endregion

namespace SyriRen.Werks.Interop {
    public class CFirmwareUpdateDLL {
        //=============================
        // public methods
        //=============================
        /// <summary>
        /// The constructor. It initializes the class and passes its pointer to the DLL so it
        /// can pass its state of accomplishments in return 
        /// </summary>
        public CFirmwareUpdateDLL() {
            // Splash progress advances only when the splash screen is wanted. The post-increment
            // passes the current step and then moves the shared G.s32InitProgress counter on for
            // the next initializer.
            if (G.bWantSplashScreen) {
                G.WerksSplashScreen.ChangeProgressText(Resources.SplashScreenMsg_InitFirmwareUpdate);
                G.WerksSplashScreen.UpdateProgress(G.s32InitProgress++, 18);
            }

            // Create Delegate instances with our class' callback methods           
            m_CB_FirmwareUpdateResult = new CB_FirmwareUpdateResult(this.CB_FirmwareUpdateResult);          
        }
               

        /// <summary>
        /// strIpAddress selects the camera and currentState says what happened. s32Param is read
        /// only in the two in-progress states, where it is stored as a byte count.
        /// </summary>
        public void CB_FirmwareUpdateResult(string strIpAddress, FirmwareUpdateResult currentState, int s32Param) {
            try {
                CCamera camera = G.CameraMgr.IpAddress2Camera(strIpAddress);
                // An unknown IP is logged with the same true flag the failure cases use, and the
                // call ends without touching any camera.
                if (null == camera) {
                    G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                  "No camera found with IP address of {0}", strIpAddress), true);
                    return;
                }
                SByte s8CameraNumber = camera.s8CameraNumber;

                // Set before the switch, so every reported state, including one with no case
                // below, becomes the camera's current state.
                camera.FirmwareUpdate_CurrentState = currentState;

                switch (currentState) {
                    // Success steps log with false and failure steps with true, so the second
                    // MsgToEventLog argument separates the two kinds of entry.
                    case FirmwareUpdateResult.RESULT_DATA_TRANSFER_OK:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} data xfer OK, IP: {1}, /H{2}", camera.s8CameraNumber,
                                                          strIpAddress, camera.s8Index), false);
                            break;

                        case FirmwareUpdateResult.RESULT_ONCHIP_CHECKSUM_OK:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} onchip checksum OK, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), false);
                            break;

                        case FirmwareUpdateResult.RESULT_DATA_TRANSFER_IN_PROGRESS:
                            // Progress states only overwrite the counter and write no log entry,
                            // so repeated progress calls leave the event log unchanged.
                            camera.s32FirmwareBytesTransferred = s32Param;
                            break;

                        case FirmwareUpdateResult.RESULT_FLASH_SUCCESSFUL:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update successful, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), false);
                            break;

                        case FirmwareUpdateResult.RESULT_ONCHIP_CHECKSUM_ERROR:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, bad onchip checksum, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_DATA_TRANSFER_ERROR:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, data transfer error, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_FLASH_WRITE_ERROR:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, flash memory write error, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_FILE_ERROR:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, file error, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_IP_ERROR:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, IP error, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_FLASH_IN_PROGRESS:
                            camera.s32FirmwareBytesFlashed = s32Param;
                            break;

                        case FirmwareUpdateResult.RESULT_INSUFFICIENT_RAM:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, insufficient RAM in camera, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_ARM_FOR_UPDATE_ERROR:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, Arm For Update error, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;

                        case FirmwareUpdateResult.RESULT_NULL_UPNPSVCS_REF:
                            G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                                          "Camera {0} Firmware update failed, null m_UPnPSvcs reference, IP: {1}, /H{2}",
                                                          camera.s8CameraNumber, strIpAddress, camera.s8Index), true);
                            break;
                    }
            } catch( Exception ex ) {
                string strMsg = ex.Message;
                G.MsgToEventLog(String.Format(CultureInfo.InvariantCulture,
                                              "Exception in CB_FirmwareUpdateResult, IP={0}, {1}", strIpAddress,
                                              ex.Message), true);
            }
        }
        

        //--------------------------------
        // WiWerks event declarations
        //-------------------------------- 
        private CB_FirmwareUpdateResult m_CB_FirmwareUpdateResult;
    }
}
