using System;
using System.Threading;
using Calbelia.Brarenia.MeldeTo;

namespace SyriRen.Werks.Wasatch
{
    /// <summary>
    /// Handles informational messages from <see cref="Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementService"/>.
    /// Only properly handle notifications related to bandwidth tests.
    /// </summary>
    /// <remarks>
    /// This class is intended to be passed to MeldeToSystemManagementService to capture the messages that are sent
    /// while doing a bandwidth test.  All other messages are ignored.
    /// </remarks>
    internal class MeldeToSystemManagementServiceBandwidthTestEventHandler : Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementServiceEventHandler
    {
        /// <summary>
        /// Manual reset and never reset here. Once signaled, every later wait returns at once with
        /// the stored results, so an instance serves a single test.
        /// </summary>
        private readonly EventWaitHandle m_bandwidthTestComplete = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Null until BandwidthTestComplete runs; a second completion replaces the earlier map.
        /// </summary>
        private IMeldeToStringMap m_results;

        #region Diagnostic messages

        /// <summary>
        /// Informs a listener that the diagnostics report has been generated.
        /// </summary>
        /// <param name="diagnosticsReportFileFullPath">The location in the NVR of the diagnostics report on the client's local disk.  Listener is responsible for moving the file.</param>
        /// <param name="reportOptions">Options that were to be supplied as part of the original request (e.g. cameras for each house to request files from).</param>
        public void DiagnosticsReportGenerated(string diagnosticsReportFileFullPath, Calbelia.Brarenia.MeldeTo.IMeldeToStringMap reportOptions)
        {
            /* this isn't used for bandwidth test, so we don't care */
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
            // Store before Set: a waiter released by Set must find the new map, not null.
            m_results = results;
            m_bandwidthTestComplete.Set();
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
            /* this isn't used for bandwidth test, so we don't care */
        }

        /// <summary>
        /// Informs a listener that the receipt of a file from a software update
        /// has completed and whether or not it succeeded.
        /// </summary>
        /// <param name="transferResult">Whether or not the transfer was successful.</param>
        /// <seealso cref="Calbelia.Brarenia.MeldeTo.IMeldeToSystemManagementService"/>
        public void SoftwareUpdateFileTransferComplete(Calbelia.Brarenia.MeldeTo.LNRESULT transferResult)
        {
            /* this isn't used for bandwidth test, so we don't care */
        }

        #endregion // File transfer notifications

        #region Software update notifications

        /// <remarks>
        /// <para>There appears to be a 30 second timer after data transfer complete before NVR sends this message.
        ///  - Client has completed transfer and NVR begins 30 second timer to give client time to prepare for SMS agent shutdown
        ///  - At the end of the timer, NVR begins shut down of its other services then calls "Committing" on SMS agent into some DLL in the client
        ///  - "Committing" method can return yes or no to cancel or allow operation
        ///  - Once upgrade is committed, NVR waits 30 seconds and then assumes the upgrade is done (verifies connection)
        /// </para>
        /// </remarks>
        public void SoftwareUpdateCommitting(ref bool cancel)
        {
            /* this isn't used for bandwidth test, so we don't care */
        }

        #endregion // Software update notifications

        /// <summary>
        /// Waits for a message notifying of bandwidth test results.
        /// </summary>
        /// <param name="timeout">Maximum amount of time to wait for results (0 means don't wait).</param>
        /// <returns>The property bag of results keys and their corresponding
        /// values including Max Payload, Bandwidth, Round Trip Time, and Packet Loss.</returns>
        /// <exception cref="TimeoutException">If <paramref name="timeout"/> elaspes before bandwidth results were obtained.</exception>
        public IMeldeToStringMap WaitForBandwidthTestResults(TimeSpan timeout)
        {
            // A zero timeout only tests the state. A TimeSpan of -1 ms waits without limit, and
            // other negative values throw ArgumentOutOfRangeException.
            if (m_bandwidthTestComplete.WaitOne(timeout, false) == false)
                throw new TimeoutException();

            // This is the map the NVR passed, returned as the same reference; if the NVR passed
            // null, null comes back.
            return m_results;
        }
    }
}
