// Stand-in for the online SOAP account service (WerksService30) on 127.0.0.1: answers the SOAP 1.1
// calls RemoteAdapterWS makes (RequestAuthTicket, CheckAccountAvailability, CheckAccountValidity,
// CreateUserAccount) from its own account store; anything else gets a client fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace AccountService
{
    public class AccountServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://www.selnevik.com/schemas/werksservice/";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Ticket));

        private readonly HttpListener _listener = new HttpListener();
        private readonly RijndaelManaged _aes = new RijndaelManaged();
        private readonly byte[] _key;
        private readonly byte[] _iv;
        // accounts by lower-case e-mail address: the CreateUserAccount request that made them
        private readonly Dictionary<string, XElement> _accounts = new Dictionary<string, XElement>();
        private readonly HashSet<string> _tickets = new HashSet<string>();

        public AccountServer(string prefix, string key64, string iv64)
        {
            _key = Convert.FromBase64String(key64);
            _iv = Convert.FromBase64String(iv64);
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XElement body;
            try
            {
                XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                string name = call.Name.LocalName;
                body = new XElement(Ns + (name + "Response"), new XElement(Ns + (name + "Result"), Call(call)));
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                body = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message), new XElement("detail"));
            }
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
            byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Call(XElement call)
        {
            lock (_accounts)
            {
                switch (call.Name.LocalName)
                {
                    case "RequestAuthTicket":
                        // a request sealed with another key does not decrypt: the client is not known
                        string ticket = Encrypt(new Ticket { nOnce = Decrypt((string)call.Element(Ns + "ticketRequest")).nOnce, utcCreated = DateTime.UtcNow });
                        _tickets.Add(ticket);
                        return ticket;
                    case "CheckAccountAvailability":
                    case "CheckAccountValidity":
                    case "CreateUserAccount":
                        return _tickets.Contains((string)call.Element(Ns + "ticket") ?? "") ? Account(call) : "MissingOrInvalidTicket";
                }
                throw new NotSupportedException("The stand-in does not answer " + call.Name.LocalName);
            }
        }

        private string Account(XElement call)
        {
            string username = ((string)call.Element(Ns + "username")).ToLowerInvariant();
            XElement account;
            _accounts.TryGetValue(username, out account);
            if (call.Name.LocalName == "CheckAccountAvailability")
            {
                return account == null ? "Success" : "AccountAlreadyExists";
            }
            if (call.Name.LocalName == "CheckAccountValidity")
            {
                return account != null && (string)account.Element(Ns + "password") == (string)call.Element(Ns + "password") ? "Success" : "InvalidCredentials";
            }
            if (account != null)
            {
                return "AccountAlreadyExists";
            }
            _accounts.Add(username, call);
            return "Success";
        }

        private Ticket Decrypt(string ticket)
        {
            using (CryptoStream stream = new CryptoStream(new MemoryStream(Convert.FromBase64String(ticket)), _aes.CreateDecryptor(_key, _iv), CryptoStreamMode.Read))
            {
                return (Ticket)Serializer.Deserialize(stream);
            }
        }

        private string Encrypt(Ticket ticket)
        {
            MemoryStream bytes = new MemoryStream();
            using (CryptoStream stream = new CryptoStream(bytes, _aes.CreateEncryptor(_key, _iv), CryptoStreamMode.Write))
            {
                Serializer.Serialize(stream, ticket);
            }
            return Convert.ToBase64String(bytes.ToArray());
        }
    }
}
