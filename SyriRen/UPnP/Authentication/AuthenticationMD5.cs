using System;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

namespace SyriRen.UPnP.Authentication
{
	public class AuthenticationMD5
	{

		#region members

		/// <summary>
		/// Ensure the class can not be instantiated
		/// </summary>
		private AuthenticationMD5()
		{

		}

		/// <summary>
		/// HashAlgorithm instances keep internal state between calls. Concurrent ComputeHash calls
		/// on this one shared instance must therefore be serialized, which is why every use takes
		/// s_md5Lock.
		/// </summary>
		private static MD5 s_md5 = new MD5CryptoServiceProvider();
		private static object s_md5Lock = new Object();

		#endregion members

		#region functions

		
		/// <summary>
		/// Generates an MD5 hash from the input string
		/// </summary>
		/// <param name="input">An un-encoded string</param>
		/// <returns>A 16 byte MD5 Hash</returns>
		public static byte[] GenerateMD5Hash(string input)
		{
			if (input == null || input.Length < 1)
			{
				string message = string.Format(CultureInfo.InvariantCulture, "GenerateMD5Hash requires a non-empty input string");
				throw new System.ArgumentException(message, "input");
			}


			// The string is hashed as UTF-8, as ClientAuthentication does for passwords, so both
			// overloads give the same hash for the same text.
			byte[] inputBytes = Encoding.UTF8.GetBytes(input);


			byte[] hash;
			lock (s_md5Lock)
			{
                hash = s_md5.ComputeHash( inputBytes );
            }

			return hash;
        }


		/// <summary>
		/// Generates an MD5 hash from the input buffer
		/// </summary>
		/// <param name="inputBuffer">A buffer with the data to get a hash for </param>
		/// <returns>A 16 byte MD5 Hash</returns>
        public static byte[] GenerateMD5Hash(byte[] inputBuffer)
		{
			if (inputBuffer == null || inputBuffer.Length < 1)
			{
                string message = string.Format(CultureInfo.InvariantCulture, "GenerateMD5Hash requires a non-empty input string");
				throw new System.ArgumentException(message, "inputBuffer");
			}


			byte[] hash;
			lock (s_md5Lock)
			{
				hash = s_md5.ComputeHash(inputBuffer);
			}

			return hash;
		}


		#endregion functions
	}
}
