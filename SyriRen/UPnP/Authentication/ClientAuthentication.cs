using System.Globalization;
using System.Text;


namespace SyriRen.UPnP.Authentication
{
	/// <summary>
	/// Holds only the MD5 of the password. Code generation and transit encryption throw
	/// ArgumentException until a StorePassword overload has set it.
	/// </summary>
	public class ClientAuthentication
	{
		#region members

        // The MD5 value computed from a password
        private byte[] m_passwordHash;

		#endregion members

		#region functions

        /// <summary>
        /// ClientAuthentication ctor
        /// </summary>
        public ClientAuthentication()
		{
		}


        /// <summary>
        /// Stores the password value as an MD5 hash
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public byte[] StorePassword(string password)
        {
            
            if (password == null || password.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "StorePassword requires a non-empty password");
                throw new System.ArgumentException(message, "password");
            }
            
            // Same bytes as the string overload of GenerateMD5Hash, so a password stored by either
            // StorePassword overload compares equal to the same text.
            m_passwordHash = AuthenticationMD5.GenerateMD5Hash(Encoding.UTF8.GetBytes(password));

            return m_passwordHash;
        }



        /// <summary>
        /// Stores the password value as an MD5 hash
        /// </summary>
        /// <param name="passwordUtf8Buffer"></param>
        /// <returns></returns>
        public byte[] StorePassword(byte[] passwordUtf8Buffer)
        {

            if (passwordUtf8Buffer == null || passwordUtf8Buffer.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "StorePassword requires a non-empty password");
                throw new System.ArgumentException(message, "passwordBuffer");
            }

            m_passwordHash = AuthenticationMD5.GenerateMD5Hash(passwordUtf8Buffer);

            return m_passwordHash;
        }




        /// <summary>
        /// Compares the password to a stored password
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool ComparePasswordToStoredPassword(string password)
        {
            byte[] passwordHash = null;

            // A null password leaves passwordHash null, and the comparison is then true only when
            // no password has been stored. An empty password throws ArgumentException from
            // GenerateMD5Hash.
            if (password != null)
            {
                passwordHash = AuthenticationMD5.GenerateMD5Hash(Encoding.UTF8.GetBytes(password));
            }

            return AuthenticationAlgorithms.CompareByteArrays(passwordHash, m_passwordHash);
        }

        /// <summary>
        /// Compares the UTF-8 encoded password to a stored password
        /// </summary>
        /// <param name="passwordUtf8Buffer"></param>
        /// <returns></returns>
        public bool ComparePasswordToStoredPassword(byte[] passwordUtf8Buffer)
        {
            byte[] passwordHash = null;

            if (passwordUtf8Buffer != null)
            {
                passwordHash = AuthenticationMD5.GenerateMD5Hash(passwordUtf8Buffer);
            }

            return AuthenticationAlgorithms.CompareByteArrays(passwordHash, m_passwordHash);
        }


        /// <summary>
        /// Generates an authentication code based upon the challenge and password
        /// </summary>
        /// <param name="challenge"></param>
        /// <returns></returns>
        public byte[] GenerateAuthenticationCode(string challenge)
        {
            return AuthenticationAlgorithms.GenerateAuthenticationCode(m_passwordHash, challenge);
        }

        /// <summary>
        /// Generates an authentication code based upon the challenge and password and returns the result in base64 format
        /// </summary>
        /// <param name="challenge"></param>
        /// <returns></returns>
        public string GenerateAuthenticationCodeString(string challenge)
        {
            byte[] authenticationCode = this.GenerateAuthenticationCode(challenge);

            // A non-empty challenge always yields three bytes per challenge byte, so Base64Encode
            // never sees an empty code here.
            return AuthConvertUtilities.Base64Encode(authenticationCode);
        }
        /// <summary>
        /// Encrypts a new password hash for transit over the network so that it is not sent in plain text.
        /// </summary>
        /// <param name="newPasswordHash"></param>
        /// <returns></returns>
        public byte[] EncryptNewPasswordHashForTransit(byte[] newPasswordHash)
        {
            return AuthenticationAlgorithms.EncryptNewPasswordHashForTransit(newPasswordHash, m_passwordHash);
        }

        /// <summary>
        /// Encrypts a new password for transit over the network so that it is not sent in plain text.
        /// </summary>
        /// <param name="newPassword">a new password</param>
        /// <returns></returns>
        public string EncryptNewPasswordForTransit(string newPassword)
        {
            // A null newPassword throws ArgumentNullException from GetBytes, and an empty one
            // throws ArgumentException from GenerateMD5Hash.
            byte[] newPasswordHash = AuthenticationMD5.GenerateMD5Hash(Encoding.UTF8.GetBytes(newPassword));

            // The stored hash is the mask key, so the receiver must still hold the current
            // password hash to recover the new one.
            byte[] encryptedNewPasswordHash = this.EncryptNewPasswordHashForTransit(newPasswordHash);

            return AuthConvertUtilities.Base64Encode(encryptedNewPasswordHash);
        }
		#endregion functions
	}
}
