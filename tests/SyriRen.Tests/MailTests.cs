using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SyriRen.Werks;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// E-mail alerts through CMail: the setup's checks, the message sent to each recipient (short for
    /// phones), and the setup kept in the settings file.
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

            private static void StopSenders()
            {
                G.WerksTerminatingEvent.Set();
                Thread.Sleep(500);
                G.WerksTerminatingEvent.Reset();
            }
        }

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

        /// <summary>A mail server on this machine: takes count messages, one session each, and gives their text.</summary>
        private static Task<string[]> Receive(int port, int count)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return Task.Run(() =>
            {
                try
                {
                    return Enumerable.Range(0, count).Select(i =>
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (StreamReader reader = new StreamReader(client.GetStream()))
                        using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                        {
                            StringBuilder data = new StringBuilder();
                            writer.WriteLine("220 sink");
                            for (string line; (line = reader.ReadLine()) != null && !line.StartsWith("QUIT"); )
                            {
                                if (line.StartsWith("DATA"))
                                {
                                    writer.WriteLine("354 go");
                                    for (string text; (text = reader.ReadLine()) != "."; )
                                    {
                                        data.AppendLine(text);
                                    }
                                }
                                writer.WriteLine("250 ok");
                            }
                            writer.WriteLine("221 bye");
                            return data.ToString();
                        }
                    }).ToArray();
                }
                finally
                {
                    listener.Stop();
                }
            });
        }

        private static string[] Received(Task<string[]> messages)
        {
            Assert.True(messages.Wait(20000));
            return messages.Result;
        }

        private static string Body(string message)
        {
            string base64 = Regex.Match(message, @"base64\s+([A-Za-z0-9+/=]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64)).TrimStart('\uFEFF');
        }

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
            if (recipients.Length > 0)
            {
                to.Add(recipients);
            }
            Assert.Equal(expected, G.Mail.ValidateEmailValues(address, account, password, server, to, true));
        }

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
            Assert.Equal(phone ? address.Split('@')[0] : "", whole);
        }

        [Fact]
        public void AlertMail_GoesToEachRecipientShortForPhonesAndItsAttachmentIsDeletedAfterwards()
        {
            SetUp("127.0.0.1", "ann@example.org", "5551234567@txt.example");
            string snapshot = Path.Combine(CameraSetUp.NewDirectory(), "frame.jpg");
            File.WriteAllBytes(snapshot, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            SyriRenMailMessageInfo info = new SyriRenMailMessageInfo("Motion at Café door", "Motion!", "Long body", "Short body", snapshot, "image/jpeg", CMail.RecipientsType.AlertsRecipients, true);

            Task<string[]> messages = Receive(25, 2);
            G.Mail.QueueUpMessageToSend(info);

            string regular = Received(messages).Single(m => m.Contains("To: ann@example.org"));
            string phone = messages.Result.Single(m => m.Contains("To: 5551234567@txt.example"));
            Assert.Contains("Subject: =?utf-8?", regular, StringComparison.OrdinalIgnoreCase);
            Assert.Equal("Long body", Body(regular));
            Assert.Contains("filename=frame.jpg", regular);
            Assert.Contains("Subject: Motion!", phone);
            Assert.Equal("Short body", Body(phone));
            Assert.Contains("From: commander@home.example", phone);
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
            Assert.DoesNotContain("mail-secret", file);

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
            Assert.Equal(CMail.EmailSetupResult.NoErrors, mail.LastEmailSetupResult);
        }
    }
}
