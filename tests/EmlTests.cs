using System;
using System.IO;
using System.Linq;
using MimeKit;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class EmlTests
    {
        [Fact]
        public void EmlWritesEachMessageOfTheCheckedFoldersWithHeadersAndAttachments()
        {
            string store = Harness.MailStore(Harness.NewFolder());
            Harness.Prepare("EML", store, "/Inbox", "/Inbox/Projects");
            string output = Harness.RunToOutput() + "/EML/Mailbox";

            // Projects is a subfolder, so GetFiles on Inbox lists only the two messages, while
            // Kick-off is written to Inbox/Projects.
            Assert.Equal(new[] { "Lunch.eml", "Quarterly report.eml" }, Directory.GetFiles(output + "/Inbox").Select(Path.GetFileName).OrderBy(n => n));
            Assert.True(File.Exists(output + "/Inbox/Projects/Kick-off.eml"));
            MimeMessage message = MimeMessage.Load(output + "/Inbox/Quarterly report.eml");
            Assert.Equal("alice@example.com", message.From.Mailboxes.Single().Address);
            Assert.Equal("Bob Jones", message.To.Single().Name);
            Assert.Equal("Quarterly report", message.Subject);
            Assert.Equal(2024, message.Date.Year);
            Assert.Contains("Figures attached.", message.HtmlBody);
            // The attachment with an empty name is written with no file name, so its FileName is
            // null, yet its bytes still read back as "Nameless".
            Assert.Equal(new[] { "figures.txt", null }, message.Attachments.Select(a => a.ContentDisposition.FileName));
            Assert.Equal("Nameless", new StreamReader(((MimePart)message.Attachments.Last()).Content.Open()).ReadToEnd());
        }

        [Fact]
        public void DateFilterKeepsMessagesSentFromTheFirstDayUpToTheLast()
        {
            string store = Harness.MailStore(Harness.NewFolder());
            Harness.Prepare("EML", store, "/Inbox");
            globalVar.dateFltr = true;
            // The range runs from 2 March 15:00 to 5 March 09:00, so Quarterly report (1 March
            // 10:00) falls before the start, Lunch (4 March 12:30) falls inside, and only Lunch is
            // written.
            globalVar.frmDate = new DateTime(2024, 3, 2, 15, 0, 0);
            globalVar.toDate = new DateTime(2024, 3, 5, 9, 0, 0);
            string output = Harness.RunToOutput() + "/EML/Mailbox/Inbox";

            Assert.Equal(new[] { "Lunch.eml" }, Directory.GetFiles(output).Select(Path.GetFileName));
        }

        [Fact]
        public void LicenceStateStopsEachFolderAtTwentyItems()
        {
            string folder = Harness.NewFolder();
            string store = Harness.Store(folder, "Big.pst", Harness.Folder("Inbox", "IPF.Note",
                Enumerable.Range(1, 25).Select(i => Harness.Mail("Message " + i, "2024-03-01T10:00:00", "<p>Text</p>")).ToArray()));
            Harness.Prepare("EML", store, "/Inbox");
            string output = Harness.RunToOutput() + "/EML/Big/Inbox";

            // 25 messages go in but only 20 files come out, while globalVar.lic holds this value
            // after the run.
            Assert.Equal("ZGVtbw", globalVar.lic);
            Assert.Equal(20, Directory.GetFiles(output).Length);
        }

        [Fact]
        public void SameSubjectGetsANumberedNameAndUnsafeCharactersAreDropped()
        {
            string folder = Harness.NewFolder();
            string store = Harness.Store(folder, "Twice.pst", Harness.Folder("Inbox", "IPF.Note",
                Harness.Mail("Re: Budget/Q1?", "2024-03-01T10:00:00", "<p>First</p>"),
                Harness.Mail("Re: Budget/Q1?", "2024-03-02T10:00:00", "<p>Second</p>")));
            Harness.Prepare("EML", store, "/Inbox");
            string output = Harness.RunToOutput() + "/EML/Twice/Inbox";

            // "Re: Budget/Q1?" loses ':', '/' and '?' to give "Re BudgetQ1", and the second
            // message with the same subject gets "(1)" before the extension.
            Assert.Contains("First", File.ReadAllText(output + "/Re BudgetQ1.eml"));
            Assert.Contains("Second", File.ReadAllText(output + "/Re BudgetQ1(1).eml"));
        }

        [Fact]
        public void AnErrorInAConversionIsShownAndEndsTheRun()
        {
            // The store file does not exist, so the run shows a form captioned "Conversion failed"
            // and still sets frmClose.
            Harness.Prepare("EML", Harness.NewFolder() + "/Missing.pst", "/Inbox");

            Assert.Contains("Conversion failed", Harness.Run());
            Assert.True(globalVar.frmClose);
        }
    }
}
