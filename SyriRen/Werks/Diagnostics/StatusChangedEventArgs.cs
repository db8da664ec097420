using System;

namespace SyriRen.Werks.Diagnostics
{
    /// <summary>
    /// Carries a status text and how long it stays shown; a timeout of -1 keeps it.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        protected string _status;
        protected int _statusTimeoutMilliseconds;

        public StatusChangedEventArgs(string status)
            : this(status, -1)
        {
        }

        public StatusChangedEventArgs(string status, int statusTimeoutMilliseconds)
        {
            _status = status;
            _statusTimeoutMilliseconds = statusTimeoutMilliseconds;
        }

        public string Status
        {
            get { return _status; }
        }

        public int StatusTimeoutMilliseconds
        {
            get { return _statusTimeoutMilliseconds; }
        }
    }
}
