/*
 * Carries the outcome of an asynchronous video upload: either an error or cancellation passed to
 * the base class, or the server's response bytes with no error and no cancellation.
 */
using System.ComponentModel;
using System;

namespace SyriRen.Werks.RemoteViewing
{
    public class UploadVideoFileCompletedEventArgs : AsyncCompletedEventArgs
    {          
        /// <summary>
        /// This stays null when the error/cancel constructor is used, so Response is null in that
        /// case.
        /// </summary>
        byte [] m_response;

        public UploadVideoFileCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }

        public UploadVideoFileCompletedEventArgs(byte[] response, object userState)
            : base(null, false, userState)
        {
            this.m_response = response;
        }

        public UploadVideoFileCompletedEventArgs(byte[] response)
            : base(null, false, null)
        {
            this.m_response = response;
        }

        public byte[] Response
        {
            get { return this.m_response; }
        }
    }
}
