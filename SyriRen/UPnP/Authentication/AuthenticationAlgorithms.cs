using System;
using System.Globalization;

namespace SyriRen.UPnP.Authentication
{
	/// <summary>
	/// Challenge-response helpers for client and device. They build authentication codes that carry
	/// their own challenge, and mask password hashes for transit.
	/// </summary>
	public class AuthenticationAlgorithms
	{

		#region members

        /// <summary>
        /// Prevent the class from being instantiated
        /// </summary>
		private AuthenticationAlgorithms()
		{
		}

        /// <summary>
        /// Matches the 16-byte MD5 output. Both transit functions require exactly this length.
        /// </summary>
        public const int PASSWORD_HASH_SIZE = 16;
        public const int AUTHENTICATION_CODE_SIZE_INT_CHALLENGE = 12;
        public const int BASE64_SIZE_OF_INT = 8;

		#endregion members

		#region functions


        /// <summary>
        /// Converts a base64-encoded challenge to a byte array.
        /// </summary>
        /// <param name="challenge">A non-empty challenge, in the form of a base64-encoded string</param>
        /// <returns></returns>
        public static byte[] ConvertChallengeToBytes(string challenge)
        {
            if (challenge == null || challenge.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "ConvertChallengeToByteArray requires a non-empty challenge");
                throw new System.ArgumentException(message, "challenge");
            }

            byte[] challengeBu = null;

            try
            {
                // Any decode failure is reported as UnauthorizedAccessException, so callers treat
                // a malformed challenge as a failed authentication, not an argument error.
                challengeBu = AuthConvertUtilities.Base64Decode(challenge);
            }
            catch ( Exception )
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Invalid challenge string. Not properly base 64 encoded.");
                throw new System.UnauthorizedAccessException(message);
            }

            return challengeBu;
        }


        
        /// <summary>
        /// Extracts the challenge from an authentication code as a byte array.
        /// </summary>
        /// <param name="authenticationCode"></param>
        /// <returns></returns>
        public static byte[] ExtractChallengeFromAuthenticationCodeString(string authenticationCode)
        {
            // Parsing throws for empty or malformed codes and for lengths not divisible by 3.
            byte[] authenticationCodeBuffer = ParseAuthenticationCode(authenticationCode);
            return ExtractChallengeFromAuthenticationCode(authenticationCodeBuffer);
        }
        
		/// <summary>
        /// Performs a byte by byte comparison of the left and right byte arrays.
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns>
        /// true if the arrays are equal, false otherwise
		/// </returns>
        public static bool CompareByteArrays(byte[] left, byte[] right)
        {
            // Two null arrays compare equal.
            if (left == null && right == null)
            {
                return true;
            }

            if ((left == null || right == null) ||
                (left.Length != right.Length ))
            {
                return false;
            }

            int bufferLength = left.Length;
            bool areEqual = true;

            // Stops at the first mismatching byte.
            for (int i = 0; areEqual && i < bufferLength; i++)
            {
                areEqual = (left[i] == right[i]);
            }

            return areEqual;
        }

        /// <summary>
        /// Generates an authentication code from a passwordHash and a challenge.  The challenge is a string that is 
        /// base 64 encoded.
        /// </summary>
        /// <param name="passwordHash"></param>
        /// <param name="challenge"></param>
        /// <returns></returns>
        internal static byte[] GenerateAuthenticationCode(byte[] passwordHash, string challenge)
        {
            if ( passwordHash == null || passwordHash.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "GenerateAuthenticationCode requires a non-empty password");
                throw new System.ArgumentException(message, "password");
            }

            // Throws UnauthorizedAccessException when the challenge is not valid Base64.
            byte[] challengeBuffer= ConvertChallengeToBytes(challenge);
            return GenerateAuthenticationCode(passwordHash, challengeBuffer);
        }



        /// <summary>
        /// Generates an authentication code
        /// </summary>
        /// <param name="passwordHash"></param>
        /// <param name="challenge"></param>
        /// <returns></returns>
        internal static byte[] GenerateAuthenticationCode(byte[] passwordHash, byte[] challenge)
        {
            if (passwordHash == null || passwordHash.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "GenerateAuthenticationCode requires a non-empty password hash");
                throw new System.ArgumentException(message, "password");
            }

            if (challenge == null || challenge.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "GenerateAuthenticationCode requires a non-empty challenge");
                throw new System.ArgumentException(message, "challenge");
            }

            // XOR the challenge and the hash together
            byte[] r1 = new byte[passwordHash.Length];

            int passwordHashLength = passwordHash.Length;
            int challengeLength = challenge.Length;
            for (int i = 0; i < passwordHashLength; i++)
            {
                // The challenge repeats when it is shorter than the hash. With a 16-byte hash and
                // a 4-byte challenge, hash byte 5 is XORed with challenge byte 1.
                r1[i] = (byte)(passwordHash[i] ^ challenge[i % challengeLength]);
            }


            // r2 is the 16-byte MD5 of the mixed value.
            byte[] r2 = AuthenticationMD5.GenerateMD5Hash(r1);

            int r2Length = r2.Length;

            // Extend the challenge
            int result3Length =  challengeLength * 3;

            // The code holds three bytes per challenge byte. Positions 0 and 2 of each triple come
            // from pairs of r2 bytes. Position 1 is the challenge byte XORed with position 0, so
            // the receiver can recover the challenge without the password. A 4-byte challenge
            // gives a 12-byte code.
            byte[] result3 = new byte[result3Length];
            int j = 0;
            int k = 0;
            int l = 0;
            int step = 1;
            for (; j < result3Length; j++)
            {
                // Middle byte of each triple. k advances once per triple, so it never passes
                // challengeLength - 1.
                if (j % 3 == 1)
                {
                    result3[j] = (byte)(challenge[k] ^ result3[j - 1]);
                    k++;
                }
                else
                {
                    // l walks the even indices of r2, and each wrap increases step. The first pass
                    // pairs r2[0]^r2[1], r2[2]^r2[3] and so on; the second pairs r2[0]^r2[2],
                    // r2[2]^r2[4] and so on.
                    result3[j] = (byte)(r2[l] ^ r2[(l + step) % r2Length]);
                    l = l + 2;
                }

                if (l >= r2Length)
                {
                     l = 0;
                     step++;
                }
            }

            return result3;
        }



        /// <summary>
        /// Decodes an authentication code from base 64 and verifies that it is of the proper length.
        /// </summary>
        /// <param name="authenticationCode"></param>
        /// <returns></returns>
        internal static byte[] ParseAuthenticationCode(string authenticationCode)
        {
            if ( authenticationCode == null || authenticationCode.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "ValidateAuthenticationCode requires a non-empty input string");
                throw new System.ArgumentException(message, "authenticationCode");
            }

            byte[] authenticationCodeBuffer = null;
            try
            {
                authenticationCodeBuffer = AuthConvertUtilities.Base64Decode(authenticationCode);
            }
            catch ( Exception )
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Invalid authentication code. Not properly base 64 encoded.");
                throw new System.UnauthorizedAccessException(message);
            }


            // Every code from GenerateAuthenticationCode is three bytes per challenge byte, so no
            // other length can be one.
            if ((authenticationCodeBuffer.Length % 3) != 0)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "Invalid authentication code. Expected a length divisible by 3, got a length of {0}.",  authenticationCodeBuffer.Length);
                throw new System.UnauthorizedAccessException(message);
            }


            return authenticationCodeBuffer;
        }



        /// <summary>
        /// Extracts an challenge from an authentication code as a byte array.
        /// </summary>
        /// <param name="authenticationCodeBuffer">A byte array containing the authentication code</param>
        /// <returns>A byte array containing the challenge</returns>
        // The client will use this
        internal static byte[] ExtractChallengeFromAuthenticationCode(byte[] authenticationCodeBuffer)
        {
            // Returns null, not an exception, when the length is zero or not a multiple of 3.
            if (authenticationCodeBuffer.Length == 0 || ((authenticationCodeBuffer.Length % 3) != 0))
            {
                return null;
            }

            int challengeLength = authenticationCodeBuffer.Length / 3;
            byte[] challengeBuffer = new byte[challengeLength];

            int i = 0;
            int j = 0;
            for (; i < challengeLength; i++)
            {
                // Inverts the middle byte of each triple. Since code[j+1] = challenge[i] ^
                // code[j], XORing with code[j] again yields challenge[i]; no password is needed.
                challengeBuffer[i] = (byte)(authenticationCodeBuffer[j+1] ^ authenticationCodeBuffer[j]);
                
                j = j + 3;
            }

            return challengeBuffer;

        }

        /// <summary>
        /// Encrypts a new password hash for transit over the network so that it is not transmitted in plain text.
        /// </summary>
        /// <param name="newPasswordHash">a new password hash</param>
        /// <param name="currentPasswordHash">The current password hash</param>
        /// <returns>The new password encrypt for transit in a byte array</returns>
        internal static byte[] EncryptNewPasswordHashForTransit(byte[] newPasswordHash, byte[] currentPasswordHash)
        {
            if (newPasswordHash == null || newPasswordHash.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "EncryptNewPasswordHashForTransit requires a non-empty new password hash");
                throw new System.ArgumentException(message, "newPasswordHash");
            }

            if (currentPasswordHash == null || currentPasswordHash.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "EncryptNewPasswordHashForTransit requires a non-empty current password hash");
                throw new System.ArgumentException(message, "currentPasswordHash");
            }

            // Both hashes must be exactly 16 bytes, because the mask pairs byte i of one with byte
            // 15 - i of the other.
            if ( ( newPasswordHash.Length != PASSWORD_HASH_SIZE )
                || ( currentPasswordHash.Length != PASSWORD_HASH_SIZE ) )
            {
                string message = string.Format(CultureInfo.InvariantCulture, "EncryptNewPasswordHashForTransit requires the password hashes to be {0} bytes in length", PASSWORD_HASH_SIZE);
                throw new System.ArgumentException(message, "currentPasswordHash,newPasswordHash");
            }

            int hashLength = newPasswordHash.Length;

            byte[] encryptedNewPasswordHash = new byte[hashLength];
            for (int i = 0; i < hashLength; i++)
            {
                // Byte i is current[i] XOR new[15 - i]. DecryptTransitPasswordHash undoes this
                // only with the same current hash, so both sides must hold it.
                encryptedNewPasswordHash[i] = (byte)(currentPasswordHash[i] ^ newPasswordHash[hashLength - 1 - i]);
            }

            return encryptedNewPasswordHash;
        }


        /// <summary>
        /// Decrypts a transit password hash into a real password hash.
        /// </summary>
        /// <param name="transitPasswordHash">The new password hash that has been encrypted for secure transmission</param>
        /// <param name="currentPasswordHash">The current password hash</param>
        /// <returns>A decrypted new password hash as a byte array</returns>
        internal static byte[] DecryptTransitPasswordHash(byte[] transitPasswordHash, byte[] currentPasswordHash)
        {
            if (transitPasswordHash == null || transitPasswordHash.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "DecryptTransitPasswordHash requires a non-empty transit password hash");
                throw new System.ArgumentException(message, "transitPasswordHash");
            }

            if (currentPasswordHash == null || currentPasswordHash.Length < 1)
            {
                string message = string.Format(CultureInfo.InvariantCulture, "DecryptTransitPasswordHash requires a non-empty current password hash");
                throw new System.ArgumentException(message, "currentPasswordHash");
            }

            if ((transitPasswordHash.Length != PASSWORD_HASH_SIZE)
                || (currentPasswordHash.Length != PASSWORD_HASH_SIZE))
            {
                string message = string.Format(CultureInfo.InvariantCulture, "DecryptTransitPasswordHash requires the password hashes to be {0} bytes in length", PASSWORD_HASH_SIZE);
                throw new System.ArgumentException(message, "currentPasswordHash,transitPasswordHash");
            }


            int hashLength = transitPasswordHash.Length;

            byte[] reconstitutedNewPasswordHash = new byte[hashLength];
            for (int i = 0; i < hashLength; i++)
            {
                // Writing to the mirrored index gives new[15 - i] = current[i] ^ transit[i], which
                // exactly inverts EncryptNewPasswordHashForTransit.
                reconstitutedNewPasswordHash[hashLength - 1 - i] = (byte)(currentPasswordHash[i] ^ transitPasswordHash[i]);
            }

            return reconstitutedNewPasswordHash;
        }

		#endregion functions
	}
}
