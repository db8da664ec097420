using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SyriRen.UPnP.Authentication
{
    /// <summary>
    /// Represents the Alert Server's side of the authentication protocol
    /// </summary>
    public class ServerAuthentication
    {

        #region Private Instance Variables

        /// <summary>
        /// Holds the MD5 hash of the current password and is null until StorePassword or
        /// SetPassword runs. Password comparisons and authentication codes are always computed from
        /// this hash, never from the raw text.
        /// </summary>
        private byte[] m_passwordHash;

        /// <summary>
        /// Stores and tracks all outstanding challenges issued to clients
        /// </summary>
        private OutstandingChallenges m_outstandingChallenges = new OutstandingChallenges();

        /// <summary>
        /// The random number generator used in the generation of challenges
        /// </summary>
        private RandomNumberGenerator m_random = RandomNumberGenerator.Create();

        #endregion

        // constructor
        public ServerAuthentication()
        {
        }

        #region Methods Dealing with Passwords

        /// <summary>
        /// This method stores the specified password in the server for successive authentication.
        /// This is a non-reversable operation as this method loses any known idea of the specified
        /// password beyond the generated hash.
        /// </summary>
        /// <param name="password">A raw password in UTF-8 encoded format to store in the server for successive authentications</param>
        /// <returns>The MD5 hash that was stored for authentication. This hash can be used for transfering to a client.</returns>
        public byte[] StorePassword(string password)
        {
            // Null and empty strings both fail with ArgumentException, so a stored hash always
            // comes from at least one character.
            if (password == null || password.Length <1)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "StorePassword requires a non-empty password"), "password");

            // generate an md5 hash of this password
            m_passwordHash = AuthenticationMD5.GenerateMD5Hash(System.Text.Encoding.UTF8.GetBytes(password));
            // The caller gets the same array instance the server keeps, so writing into it changes
            // the stored hash.
            return m_passwordHash;
        }

        /// <summary>
        /// This method stores the specified password in the server for successive authentication.
        /// This is a non-reversable operation as this method loses any known idea of the specified
        /// password beyond the generated hash. This function takes the UTF-8 encoded version of the
        /// password.
        /// </summary>
        /// <param name="passwordUtf8Buffer">The raw password buffer in UTF-8 encoding</param>
        /// <returns>The MD5 hash that was stored for authentication. This hash can be used for transfering to
        /// a client.</returns>
        public byte[] StorePassword(byte[] passwordUtf8Buffer)
        {
            // Both overloads hash UTF-8 bytes, so the same text stored either way gives the same
            // hash.
            if (passwordUtf8Buffer == null || passwordUtf8Buffer.Length < 1)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "StorePassword requires a non-empty password"), "passwordBuffer");

            // generate an md5 hash of this password
            m_passwordHash = AuthenticationMD5.GenerateMD5Hash(passwordUtf8Buffer);
            return m_passwordHash;
        }

        /// <summary>
        /// This method compares a password to the stored and already processed password in the server
        /// </summary>
        /// <param name="password">The raw password string to compare with the stored counterpart</param>
        /// <returns>A value of true if the incoming password matches the stored password on the server, else false</returns>
        public bool ComparePasswordToStoredPassword(string password)
        {
            byte[] hashedPasswordToTest=null;

            // A null password is not hashed. The null test hash goes to CompareByteArrays as it
            // is.
            if (password !=null)
                hashedPasswordToTest = AuthenticationMD5.GenerateMD5Hash(System.Text.Encoding.UTF8.GetBytes(password));

            return AuthenticationAlgorithms.CompareByteArrays(hashedPasswordToTest, m_passwordHash);
        }

        /// <summary>
        /// This method compares a password to the stored and already processed password in the server. This
        /// method takes a UTF-8 encoded version of the password.
        /// </summary>
        /// <param name="passwordUtf8Buffer">The raw password buffer to compare with the stored counterpart (UTF-8 encoded format)</param>
        /// <returns>A value of true if the incoming password matches the stored password on the server, else false</returns>
        public bool ComparePasswordToStoredPassword(byte[] passwordUtf8Buffer)
        {
            byte[] hashedPasswordToTest = null;

            if (passwordUtf8Buffer != null)
                hashedPasswordToTest = AuthenticationMD5.GenerateMD5Hash(passwordUtf8Buffer);

            return AuthenticationAlgorithms.CompareByteArrays(hashedPasswordToTest, m_passwordHash);
        }

        #endregion

        #region Methods Dealing with Challenges and Authentication

        /// <summary>
        /// This method generates and returns a 4-byte challenge to send to a client as a Base64 encoded string.
        /// </summary>
        /// <returns>A challenge for the client to encrypt with the aid of our stored hashed password</returns>
        public string GenerateChallenge()
        {
            // get a random 4-byte number
            byte[] randomBytes = new byte[4];
            // The challenge bytes come from the cryptographic generator created with the instance,
            // not from System.Random.
            m_random.GetBytes(randomBytes);
            // ToUInt32 and GetBytes both use the machine's byte order. The array rebuilt below
            // therefore equals randomBytes unless the value was clamped, for example 0 becoming 1.
            uint challenge = BitConverter.ToUInt32(randomBytes, 0);

            // make sure we don't have a 0 or 0xFFFFFFFF challenge; we can't encode either of those
            // values in a Base64 challenge 
            if (challenge == 0)
                challenge =1;
            else if (challenge == 0xFFFFFFFF)
                challenge = 0xFFFFFFFE;

            // The registered and returned bytes come from the clamped value, so the client sees
            // exactly what was recorded.
            byte[] challengeArray = BitConverter.GetBytes(challenge);

            // first register the challenge in the internal registry for later checking; leave
            // it to the registration function to enforce non-duplicates
            m_outstandingChallenges.RegisterChallenge(challengeArray);
                
            // now return the challenge in Base64 encoded string format
            return AuthConvertUtilities.Base64Encode(challengeArray);
        }

        /// <summary>
        /// This method attempts to validate an incoming client connection. It first checks if the challenge code
        /// that was generated in the authentication code is a valid challenge that was handed to the client. Then
        /// it verifies that the same challenge code can be generated by using the stored password
        /// </summary>
        /// <param name="authenticationCode">The authentication code to test</param>
        public void ValidateAuthenticationCode(string authenticationCode)
        {
            // first we need to grab the original challenge code from the authentication code
            byte[] authenticationCodeBytes = AuthenticationAlgorithms.ParseAuthenticationCode(authenticationCode);
            // The challenge here is read from the client's code, not chosen by the server.
            // ValidateChallenge decides whether it was ever issued.
            byte[] challengeArray = AuthenticationAlgorithms.ExtractChallengeFromAuthenticationCode(authenticationCodeBytes);

            // now that we have a challenge, make sure it is indeed outstanding; if not, we will throw an exception
            m_outstandingChallenges.ValidateChallenge(challengeArray);

            // generate the authentication code from our stored password and check them for a match
            byte[] authCodeFromArguments = AuthenticationAlgorithms.GenerateAuthenticationCode(m_passwordHash, challengeArray);
            // The whole incoming code is compared, embedded challenge included. On a mismatch the
            // challenge stays outstanding.
            bool authenticationCodesMatch = AuthenticationAlgorithms.CompareByteArrays(authenticationCodeBytes, authCodeFromArguments);

            // check for a failure and throw an exception
            if (authenticationCodesMatch == false)
                throw new System.UnauthorizedAccessException(string.Format(CultureInfo.InvariantCulture, "Invalid authentication code. Authentication code generated using stored password with incoming challenge doesn't match incoming authentication code."));

            // only revoke challenges in successful authentication attempts
            m_outstandingChallenges.RevokeChallenge(challengeArray);



        }

        /// <summary>
        /// This method sets the server password if the provided authentication code is the same as the calculated
        /// authentication code based on the stored password and valid outstanding challenge registered with the
        /// calculated authentication code. The transitPasswordHash argument provided should be in what is called
        /// "Transit Password Hash" format which is the new hashed password XOR the hashed authentication code and
        /// Base64 encoded.
        /// </summary>
        /// <param name="authenticationCode">Authentication code to match with the authentication code calculated with the
        /// valid challenge and stored password.</param>
        /// <param name="transitPasswordHash">"Transit format" hashed password encoded in Base64 encoding. This
        /// "transit password hash" gets sent from a client and computed with a common code library.</param>
        /// <returns>The new hashed password stored on the server. An exception is thrown if the
        /// authentication code provided doesn't match the calculated authentication code.</returns>
        public byte[] SetPassword(string authenticationCode, string transitPasswordHash)
        {
            // check the authentication code for validity, if the function doesn't throw
            // an exception, then the authentication sequence suceeded and we can do a password
            // change
            ValidateAuthenticationCode(authenticationCode);
      
            // now decrypt the "transit format" password hash
            byte[] encryptedPasswordHash = AuthConvertUtilities.Base64Decode(transitPasswordHash);



            // The old hash is the key for decoding the new one, so it must be read before it is
            // overwritten. The challenge is already revoked at this point. If decoding throws,
            // that challenge is spent and the old password stays in place.
            m_passwordHash = AuthenticationAlgorithms.DecryptTransitPasswordHash(encryptedPasswordHash, m_passwordHash);
            // This is the stored instance itself, as in StorePassword.
            return m_passwordHash;
        }
        #endregion

    }
}
