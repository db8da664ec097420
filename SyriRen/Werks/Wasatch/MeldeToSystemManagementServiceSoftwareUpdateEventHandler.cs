using SyriRen.Werks.Interop;
using System.Threading;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// Handles informational messages from <see cref="Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementService"/>.
    /// Only properly handle firmware update related messages from the NVR.  All other messages are ignored.
    /// </summary>
    /// <remarks>
    /// This class is intended to be passed to MeldeToSystemManagementService to capture the messages that are sent
    /// while doing a firmware update.  Since we can have an extremely large number of uncompleted tasks, we want the
    /// event handling to occupy the NVR thread for a minimal amount of time (it has to be done before MeldeToSystemManagementService
    /// will send another message).
    /// </remarks>
    internal class MeldeToSystemManagementServiceSoftwareUpdateEventHandler : Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementServiceEventHandler
    {
        /// <summary>
        /// Every notification this handler acts on writes to this one camera, so each camera's
        /// update needs its own handler.
        /// </summary>
        private CCamera m_camera;
        private Calbelia.Brarenia.MeldeTo.LNRESULT m_transferResult;

        /// <summary>
        /// camera must not be null. It is used without a check when progress with a nonzero total
        /// arrives, or when a transfer completes successfully.
        /// </summary>
        public MeldeToSystemManagementServiceSoftwareUpdateEventHandler(CCamera camera)
        {
            m_camera = camera;
            m_transferResult = Calbelia.Brarenia.MeldeTo.LNRESULT.LN_E_INTERNAL_FAILURE; // not attempted/unknown reason
        }

        /// <summary>
        /// Stays LN_E_INTERNAL_FAILURE until SoftwareUpdateFileTransferComplete runs. After that it
        /// holds whatever the NVR reported, success or failure, unless a caller overwrites it
        /// through the setter.
        /// </summary>
        public Calbelia.Brarenia.MeldeTo.LNRESULT TransferResult
        {
            get { return m_transferResult; }
            set { m_transferResult = value; }
        }

        #region Diagnostic messages

        /// <summary>
        /// Informs a listener that the diagnostics report has been generated.
        /// </summary>
        /// <param name="diagnosticsReportFileFullPath">The location in the NVR of the diagnostics report on the client's local disk.  Listener is responsible for moving the file.</param>
        /// <param name="reportOptions">Options that were to be supplied as part of the original request (e.g. cameras for each house to request files from).</param>
        public void DiagnosticsReportGenerated(string diagnosticsReportFileFullPath, Calbelia.Brarenia.MeldeTo.IMeldeToStringMap reportOptions)
        {
            /* this isn't used for software update, so we don't care */
        }

        #endregion // Diagnostic messages

        #region Bandwidth test notifications

        /// <summary>
        /// Informs a listener that a bandwidth test has completed successfully and it
        /// has finished running its course.
        /// </summary>
        /// <param name="results">The property bag of results keys and their corresponding
        /// values including Max Payload, Bandwidth, Round Trip Time, and Packet Loss.</param>
        public void BandwidthTestComplete(Calbelia.Brarenia.MeldeTo.IMeldeToStringMap results)
        {
            /* this isn't used for software update, so we don't care */
        }

        #endregion // Bandwidth test notifications

        #region File transfer notifications

        /// <summary>
        /// Informs a listener that bytes have been received of the firmware file
        /// to be used for upgrade.
        /// </summary>
        /// <remarks>
        /// If the total bytes is zero, transfer has not yet been initiated by the NVR or did not begin due to some error.
        /// </remarks>
        /// <param name="bytesTransferred">Number of bytes recevied so far.</param>
        /// <param name="totalBytes">The total bytes that will be needed to be transferred or zero if transfer hasn't started or began due to an error.</param>
        /// <seealso cref="Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementService"/>
        public void SoftwareUpdateFileTransferProgress(long bytesTransferred, long totalBytes)
        {
            // we want to save off the first time we're notified for a transfer (there's no signal
            // from the NVR that it is done)
            if (totalBytes != 0)
                m_camera.s32FirmwareBytesTransferred = (int)bytesTransferred;
        }

        /// <summary>
        /// Informs a listener that the receipt of a file from a software update
        /// has completed and whether or not it succeeded.
        /// </summary>
        /// <param name="transferResult">Whether or not the transfer was successful.</param>
        /// <seealso cref="Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementService"/>
        public void SoftwareUpdateFileTransferComplete(Calbelia.Brarenia.MeldeTo.LNRESULT transferResult)
        {
            // Stored before the success test so that a failure code is kept as well; only LN_S_OK
            // goes on to change camera state.
            m_transferResult = transferResult;
            // A failed transfer leaves FirmwareUpdate_CurrentState as it was.
            if (m_transferResult == Calbelia.Brarenia.MeldeTo.LNRESULT.LN_S_OK)
            {
                // The state is set before the 500 ms pause so the GUI can show it while this call
                // still holds the NVR thread.
                m_camera.FirmwareUpdate_CurrentState = FirmwareUpdateResult.RESULT_DATA_TRANSFER_OK;

                // Allow the GUI to update
                Thread.Sleep(500);
            }

        }

        #endregion // File transfer notifications

        /// <remarks>
        /// <para>There appears to be a 30 second timer after data transfer complete before NVR sends this message.
        ///  - Client has completed transfer and NVR begins 30 second timer to give client time to prepare for SMS agent shutdown
        ///  - At the end of the timer, NVR begins shut down of its other services then calls "Committing" on SMS agent into some DLL in the client
        ///  - "Committing" method can return yes or no to cancel or allow operation
        ///  - Once upgrade is committed, NVR waits 30 seconds and then assumes the upgrade is done (verifies connection)
        /// </para>
        /// <para>
        /// This method attempts to spread out multiple calls (it can receive multiple calls from the NVR) by at least 1 second.  Actual image copying from
        /// an NVR datastream into a camera datastream occurs in a separate thread to NVR software update (e.g. firmware update).  With hundreds of updates,
        /// saving to disk can become saturated (normally you can achieve 30-50 updates in one second).  This simple metering system does not attempt to
        /// deal with multiple NVRs because it is a rare to degenerate instance.
        /// </para>
        /// </remarks>
        public void SoftwareUpdateCommitting(ref bool cancel)
        {
            /* not relevant to this particular story at this time.  User can only choose to upgrade when idle. */

            SoftwareUpdateCommitMetering.WaitForTurn();
        }
    }
}
