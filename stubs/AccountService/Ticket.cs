// Stand-in for the online SOAP account service: the auth ticket, XML-serialized and AES-encrypted as
// RemoteAdapterWS sends it.
using System;

namespace AccountService
{
    public class Ticket
    {
        public int nOnce;

        public DateTime utcCreated;
    }
}
