using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Syriren.Core.Types
{
    /// <summary>
    /// A device's hardware address. Text is read with or without separators (":", "-", ".",
    /// spaces) in either case, so "00:1a:2B-33 44.55" and "001A2B334455" are the same address; it
    /// is written as six pairs of upper-case hex digits joined by "-" ("00-1A-2B-33-44-55"), the
    /// form the Werks keys its cameras by. An empty or null text gives the empty address, which
    /// is written as "".
    /// </summary>
    public class MacAddress
    {
        private readonly string m_address;

        public MacAddress()
        {
            m_address = String.Empty;
        }

        /// <exception cref="FormatException">The text is not twelve hex digits.</exception>
        public MacAddress(string address)
        {
            StringBuilder digits = new StringBuilder(12);
            foreach (char c in address ?? String.Empty)
            {
                if (Uri.IsHexDigit(c))
                {
                    digits.Append(Char.ToUpperInvariant(c));
                }
                else if (c != ':' && c != '-' && c != '.' && !Char.IsWhiteSpace(c))
                {
                    throw new FormatException(String.Format(CultureInfo.InvariantCulture, "'{0}' is not a MAC address.", address));
                }
            }
            if (digits.Length != 0 && digits.Length != 12)
            {
                throw new FormatException(String.Format(CultureInfo.InvariantCulture, "'{0}' is not a MAC address.", address));
            }
            m_address = digits.ToString();
        }

        public bool IsEmpty
        {
            get { return m_address.Length == 0; }
        }

        public string ToWerksString()
        {
            return IsEmpty ? m_address : String.Join("-", Enumerable.Range(0, 6).Select(i => m_address.Substring(2 * i, 2)));
        }

        public override string ToString()
        {
            return ToWerksString();
        }

        public override bool Equals(object obj)
        {
            MacAddress other = obj as MacAddress;
            return other != null && other.m_address == m_address;
        }

        public override int GetHashCode()
        {
            return m_address.GetHashCode();
        }

        public static explicit operator string(MacAddress address)
        {
            return address == null ? null : address.ToString();
        }

        public static explicit operator MacAddress(string address)
        {
            return address == null ? null : new MacAddress(address);
        }
    }
}
