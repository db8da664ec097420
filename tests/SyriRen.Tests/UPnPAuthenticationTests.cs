/*
 * Tests the challenge-response password exchange between ClientAuthentication and
 * ServerAuthentication. Both sides store a password, the server issues a challenge, the client
 * turns it into a code, and the server either accepts the code or throws
 * UnauthorizedAccessException. The second test uses an accepted code to authorise a password
 * change that the client sends in its transit form.
 */
using System;
using SyriRen.UPnP.Authentication;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The cameras' challenge-response password check: the program's client side against the server side.
    /// </summary>
    public class UPnPAuthenticationTests
    {
        [Fact]
        public void ClientAnswersServerChallengeOnceAndWrongPasswordFails()
        {
            var server = new ServerAuthentication();
            server.StorePassword("camera-pass");
            var client = new ClientAuthentication();
            client.StorePassword("camera-pass");

            string challenge = server.GenerateChallenge();
            string code = client.GenerateAuthenticationCodeString(challenge);
            // There is no assertion here because this first validation passes simply by not
            // throwing.
            server.ValidateAuthenticationCode(code);
            // A used challenge is revoked, so the same code cannot be replayed.
            Assert.Throws<UnauthorizedAccessException>(() => server.ValidateAuthenticationCode(code));

            var wrong = new ClientAuthentication();
            wrong.StorePassword("other");
            // The wrong client answers a fresh challenge, so the failure comes from the differing
            // password and not from a revoked challenge.
            Assert.Throws<UnauthorizedAccessException>(() => server.ValidateAuthenticationCode(wrong.GenerateAuthenticationCodeString(server.GenerateChallenge())));
        }

        [Fact]
        public void PasswordChangeSentInTransitFormatReplacesServerPassword()
        {
            var server = new ServerAuthentication();
            server.StorePassword("old");
            var client = new ClientAuthentication();
            client.StorePassword("old");

            string code = client.GenerateAuthenticationCodeString(server.GenerateChallenge());
            // The new password is accepted only together with a code that answers a fresh
            // challenge made with the old password.
            server.SetPassword(code, client.EncryptNewPasswordForTransit("new"));

            Assert.True(server.ComparePasswordToStoredPassword("new"));
            Assert.False(server.ComparePasswordToStoredPassword("old"));
        }
    }
}
