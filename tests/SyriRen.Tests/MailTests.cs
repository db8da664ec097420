/*
 * Tests CMail's e-mail alert code: the address and setup checks, the phone-address parsing,
 * sending through a local MailSink on port 25, and the setup's round trip through the settings
 * file. One CMail, made by the OneMailSender fixture and held in G.Mail, serves the whole class.
 * SetUp rewrites its account and recipients before each test that needs them. The fixture stops
 * any earlier senders first, so only this CMail's sender is running.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading;
using MimeKit;
using OnlineService;
using SyriRen.Werks;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// E-mail alerts through CMail: the setup's checks, the message sent to each recipient (short for
    /// phones) as the online service stand-in's mail server receives it, and the setup kept in the
    /// settings file.
    /// </summary>
    [Collection("Program")]
    public class MailTests : IClassFixture<MailTests.OneMailSender>
    {
        /// <summary>
        /// One CMail, as in the program: the senders of all CMail objects wait on one wake-up event,
        /// and under Mono another sender can take a wake-up meant for this one. So the senders of
        /// CMail objects made before are stopped first, through the program's shutdown signal, and
        /// this one afterwards.
        /// </summary>
        public sealed class OneMailSender : IDisposable
        {
            /// <summary>
            /// The senders are stopped before the new CMail exists, so the new one never sees the
            /// shutdown signal.
            /// </summary>
            public OneMailSender()
            {
                CameraSetUp.Init();
                StopSenders();
                G.Mail = new CMail();
            }

            public void Dispose()
            {
                StopSenders();
                G.Mail = null;
            }

            /// <summary>
            /// Setting the event tells each running sender to end; the 500 ms sleep gives them time
            /// to do so, and Reset clears the signal so senders started later keep running.
            /// </summary>
            private static void StopSenders()
            {
                G.WerksTerminatingEvent.Set();
                Thread.Sleep(500);
                G.WerksTerminatingEvent.Reset();
            }
        }

        /// <summary>
        /// A new recipients collection is made on each call, so recipients from an earlier test do
        /// not carry over.
        /// </summary>
        private static void SetUp(string server, params string[] recipients)
        {
            CMail mail = G.Mail;
            mail.strMyEmailAddress = "commander@home.example";
            mail.strEmailAccountName = "commander";
            mail.strEmailPassword = "mail-secret";
            mail.strEmailServer = server;
            mail.EmailDestinations_AlertsList = new MailAddressCollection();
            foreach (string recipient in recipients)
            {
                mail.EmailDestinations_AlertsList.Add(recipient);
            }
        }

        /// <summary>
        /// The domain needs a dot with text after it and the local part must not be empty; null is
        /// refused rather than thrown on.
        /// </summary>
        [Theory]
        [InlineData("ann@example.org", true)]
        [InlineData("ann.lee-b+c@mail.example.co.uk", true)]
        [InlineData("a@b.c", true)]
        [InlineData("ann@localhost", false)]
        [InlineData("ann.example.org", false)]
        [InlineData("@example.org", false)]
        [InlineData("ab@c.", false)]
        [InlineData(null, false)]
        public void EmailAddress_IsCheckedForItsForm(string address, bool valid)
        {
            Assert.Equal(valid, CMail.ValidateEmailAddress(address));
        }

        /// <summary>
        /// Each row fills in one more field, so the result names the first missing one in the order
        /// address, account, password, server, recipients; a single space counts as missing.
        /// </summary>
        [Theory]
        [InlineData("commander", " ", " ", " ", "", CMail.EmailSetupResult.BadMyEmailAddress)]
        [InlineData("me@home.example", " ", " ", " ", "", CMail.EmailSetupResult.BadAccountName)]
        [InlineData("me@home.example", "me", " ", " ", "", CMail.EmailSetupResult.BadPassword)]
        [InlineData("me@home.example", "me", "pw", " ", "", CMail.EmailSetupResult.BadServerName)]
        [InlineData("me@home.example", "me", "pw", "smtp.home.example", "", CMail.EmailSetupResult.BadRecipientsList)]
        [InlineData("me@home.example", "me", "pw", "smtp.home.example", "ann@example.org", CMail.EmailSetupResult.NoErrors)]
        public void EmailSetup_ReportsItsFirstProblem(string address, string account, string password, string server, string recipients, CMail.EmailSetupResult expected)
        {
            MailAddressCollection to = new MailAddressCollection();
            // An empty recipient string is not passed to Add, so that row checks an empty list.
            if (recipients.Length > 0)
            {
                to.Add(recipients);
            }
            Assert.Equal(expected, G.Mail.ValidateEmailValues(address, account, password, server, to, true));
        }

        /// <summary>
        /// Only a local part of all digits, at least seven long, counts as a phone; ten digits
        /// split 3-3-4, twelve keep the first ten, and seven leave the last part empty.
        /// </summary>
        [Theory]
        [InlineData("5551234567@txt.example", true, "555", "123", "4567")]
        [InlineData("555123456789@txt.example", true, "555", "123", "4567")]
        [InlineData("5551234@txt.example", true, "555", "123", "")]
        [InlineData("555123@txt.example", false, "", "", "")]
        [InlineData("555-123-4567@txt.example", false, "", "", "")]
        [InlineData("5551234567", false, "", "", "")]
        public void PhoneAddress_IsRecognisedByItsDigits(string address, bool phone, string area, string first, string second)
        {
            string a, f, s, whole, domain;
            bool known;
            Assert.Equal(phone, G.Mail.ParseMobilePhoneNumber(address, out a, out f, out s, out whole, out domain, out known));
            Assert.Equal(new[] { area, first, second }, new[] { a, f, s });
            // The whole number is the part before the @ for a phone and empty otherwise.
            Assert.Equal(phone ? address.Split('@')[0] : "", whole);
        }

        [Fact]
        public void AlertMail_GoesToEachRecipientShortForPhonesWithThePictureAttachedWhichIsDeletedAfterwards()
        {
            SetUp("127.0.0.1", "ann@example.org", "5551234567@txt.example");
            string snapshot = Path.Combine(CameraSetUp.NewDirectory(), "frame.jpg");
            byte[] jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x2E, 0x0D, 0x0A, 0x2E, 0xFF, 0xD9 };
            File.WriteAllBytes(snapshot, jpeg);
            SyriRenMailMessageInfo info = new SyriRenMailMessageInfo("Motion at Café door", "Motion!", "Long body", "Short body", snapshot, "image/jpeg", CMail.RecipientsType.AlertsRecipients, true);

            MimeMessage[] received;
            using (MailSink sink = new MailSink(25))
            {
                G.Mail.QueueUpMessageToSend(info);
                // Sending runs on CMail's own sender, so the test waits up to 20 s for both
                // messages.
                ProgramSetUp.WaitFor(() => sink.Received.Length == 2, 20000);
                received = sink.Received;
            }

            MimeMessage regular = received.Single(m => m.To.Mailboxes.Single().Address == "ann@example.org");
            MimeMessage phone = received.Single(m => m.To.Mailboxes.Single().Address == "5551234567@txt.example");
            Assert.Equal("Motion at Café door", regular.Subject);
            // The received body may start with a byte-order mark, which is trimmed before
            // comparing.
            Assert.Equal("Long body", regular.TextBody.TrimStart('\uFEFF'));
            MimePart picture = (MimePart)regular.Attachments.Single();
            Assert.Equal("frame.jpg", picture.FileName);
            Assert.Equal("image/jpeg", picture.ContentType.MimeType);
            MemoryStream bytes = new MemoryStream();
            // The attachment is decoded from its transfer encoding and compared byte for byte with
            // the file written above.
            picture.Content.DecodeTo(bytes);
            Assert.Equal(jpeg, bytes.ToArray());
            Assert.Equal("Motion!", phone.Subject);
            Assert.Equal("Short body", phone.TextBody.TrimStart('\uFEFF'));
            Assert.Equal("commander@home.example", phone.From.Mailboxes.Single().Address);
            // After sending, the snapshot file is deleted; the test allows up to 5 s for that.
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(snapshot), 5000));
        }

        [Fact]
        public void EmailSetup_SavedInTheSettingsFile_IsRestoredWithoutThePasswordInClear()
        {
            CMail mail = G.Mail;
            SetUp("smtp.home.example", "ann@example.org", "bob@example.org");
            mail.MyRecipientsType = CMail.RecipientsType.SendToRecipients;
            mail.EmailDestinations_SendToList = new MailAddressCollection { "carl@example.org" };
            string file;
            using (StreamWriter sw = new StreamWriter(new MemoryStream()))
            {
                CPers.WriteVersion(sw);
                mail.SaveState(sw);
                sw.Flush();
                file = Encoding.UTF8.GetString(((MemoryStream)sw.BaseStream).ToArray());
            }
            // The saved text must not hold the password as written.
            Assert.DoesNotContain("mail-secret", file);

            // Every field is changed before the restore, so each assert below shows a value that
            // RestoreState brought back.
            SetUp("other.example", "ann@example.org");
            mail.strEmailPassword = "changed";
            mail.MyRecipientsType = CMail.RecipientsType.AlertsRecipients;
            using (StreamReader sr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(file))))
            {
                Assert.True(CPers.ReadVersion(sr));
                mail.RestoreState(sr);
            }

            Assert.Equal("smtp.home.example", mail.strEmailServer);
            Assert.Equal("mail-secret", mail.strEmailPassword);
            Assert.Equal(new[] { "ann@example.org", "bob@example.org" }, mail.EmailDestinations_AlertsList.Select(a => a.Address));
            Assert.Equal(CMail.RecipientsType.SendToRecipients, mail.MyRecipientsType);
            Assert.Equal("carl@example.org", mail.EmailDestinations_SendToList.Single().Address);
            // The restored setup is checked again, which gives NoErrors for these values.
            Assert.Equal(CMail.EmailSetupResult.NoErrors, mail.LastEmailSetupResult);
        }
    }
}
