// Stand-in for the Coversant SoapBox XMPP library: an XMPP address, user@server/resource.
using System;
using System.Globalization;
using System.Text;

namespace Coversant.SoapBox.Base
{
    public class JabberID
    {
        private const string Escaped = " \"&'/:<>@\\";

        public JabberID(string jid)
        {
            int at = jid.IndexOf('@');
            int slash = jid.IndexOf('/', at + 1);
            User = at > 0 ? jid.Substring(0, at) : null;
            Server = slash < 0 ? jid.Substring(at + 1) : jid.Substring(at + 1, slash - at - 1);
            Resource = slash < 0 ? null : jid.Substring(slash + 1);
        }

        public string User { get; private set; }

        public string Server { get; private set; }

        public string Resource { get; private set; }

        /// <summary>
        /// The address without its resource.
        /// </summary>
        public string BareJID
        {
            get { return User == null ? Server : User + "@" + Server; }
        }

        /// <summary>
        /// Escapes the characters a node (user part) may not hold as \hh (XEP-0106), so that
        /// "john smith@home" becomes "john\20smith\40home".
        /// </summary>
        public static string EscapeNode(string node)
        {
            StringBuilder result = new StringBuilder(node.Length);
            foreach (char c in node)
            {
                if (Escaped.IndexOf(c) >= 0)
                {
                    result.Append('\\').Append(((int)c).ToString("x2", CultureInfo.InvariantCulture));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        public override string ToString()
        {
            return Resource == null ? BareJID : BareJID + "/" + Resource;
        }

        public override bool Equals(object obj)
        {
            JabberID other = obj as JabberID;
            return other != null && String.Equals(other.ToString(), ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ToString().ToLowerInvariant().GetHashCode();
        }
    }
}
