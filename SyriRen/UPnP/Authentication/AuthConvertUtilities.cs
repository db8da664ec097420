using System;
using System.Globalization;
using System.Text;


namespace SyriRen.UPnP.Authentication
{
	/// <summary>
	/// Static helpers only. Every method rejects a null or empty input with ArgumentException
	/// rather than returning an empty result.
	/// </summary>
	public class AuthConvertUtilities
	{

		#region members

        /// <summary>
        /// Prevent class from being instantiated
        /// </summary>
        private AuthConvertUtilities()
        {
        }

		#endregion members

		#region functions

        /// <summary>
        /// Performs Base64Encoding.  This is the same algoritm used by .NET's Convert.ToBase64 methods.
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static string Base64Encode(byte[] buffer)
        {
            if ((buffer == null) || (buffer.Length < 1))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "ConvertToBase64 requires a non-empty buffer");
                throw new System.ArgumentException(message, "buffer" );
            }

            return Convert.ToBase64String(buffer);
        }


        /// <summary>
        /// Performs Base64 decoding.  This is the same algorithm used by .NET Framework's Convert.FromBase64String methods.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
	    public static byte[] Base64Decode(string input)
        {
            if ((input == null) || (input.Length < 1))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "ConvertFromBase64 requires a non-empty input string");
                throw new System.ArgumentException(message, "input");
            }

            // Malformed Base64 makes Convert.FromBase64String throw FormatException. The callers
            // in AuthenticationAlgorithms turn that into UnauthorizedAccessException.
            return Convert.FromBase64String(input);
        }


        /// <summary>
        /// Converts a byte array to a string where each byte of the array is represented as
        /// a two character hexidecimal value
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static string ConvertToBinHex(byte[] buffer)
        {
            if ((buffer == null) || (buffer.Length < 1))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "ConvertToBinHex requires a non-empty buffer");
                throw new System.ArgumentException(message, "buffer");
            }

            StringBuilder sb = new StringBuilder(buffer.Length * 2);
            foreach (byte b in buffer)
            {
                // X2 gives two uppercase hex digits per byte, so the result is exactly twice the
                // buffer length; { 0x0A, 0xFF } becomes "0AFF".
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", b);
            }

            return sb.ToString();
        }

		#endregion functions
	}


}
