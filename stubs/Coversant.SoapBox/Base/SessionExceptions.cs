// Stand-in for the Coversant SoapBox XMPP library: the errors of logging in and of waiting for
// a reply.
using System;

namespace Coversant.SoapBox.Base
{
    /// <summary>
    /// The server refused the user name or password (SASL failure).
    /// </summary>
    public class NotAuthorizedSASLException : Exception
    {
        public NotAuthorizedSASLException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// No reply came in time.
    /// </summary>
    public class TimeoutException : Exception
    {
        public TimeoutException(string message)
            : base(message)
        {
        }
    }
}
