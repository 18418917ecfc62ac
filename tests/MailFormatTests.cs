/*
 * Checks that each single-message mail format and the Zimbra archive come out of a conversion with
 * the expected names, layout and content. Each test converts a fresh mail store with only /Inbox
 * checked. It then reads the result back with a library that understands the format: MimeKit for
 * MHT, OpenMcdf for MSG and SharpZipLib for the .tgz. Options on globalVar are set between
 * Harness.Prepare and the run.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MimeKit;
using OpenMcdf;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class MailFormatTests
    {
        /// <summary>
        /// Builds the folder to read from as output root, then format name, then subfolder. For
        /// example, Convert("EMLX", "/Mailbox/Inbox") gives &lt;output&gt;/EMLX/Mailbox/Inbox:
        /// Mailbox is the data file and Inbox the checked folder.
        /// </summary>
        private static string Convert(string format, string subfolder)
        {
            Harness.Prepare(format, Harness.MailStore(Harness.NewFolder()), "/Inbox");
            return Harness.RunToOutput() + "/" + format + subfolder;
        }

        [Fact]
        public void EmlxHoldsTheMessageAsEmlText()
        {
            string output = Convert("EMLX", "/Mailbox/Inbox");

            Assert.Contains("Subject: Quarterly report", File.ReadAllText(output + "/Quarterly report.emlx"));
            Assert.True(File.Exists(output + "/Lunch.emlx"));
        }

        [Fact]
        public void MsgIsACompoundFileWithTheSubjectAndAttachment()
        {
            string output = Convert("MSG", "/Mailbox/Inbox");

            // The subject stream holds UTF-16 text, so it is read with Encoding.Unicode and its
            // trailing NUL characters are trimmed before comparing. For the attachment, only the
            // presence of the first attachment's storage is checked.
            using (RootStorage msg = RootStorage.OpenRead(output + "/Quarterly report.msg", StorageModeFlags.None))
            using (CfbStream subject = msg.OpenStream("__substg1.0_0037001F"))
            using (StreamReader reader = new StreamReader(subject, Encoding.Unicode))
            {
                Assert.Equal("Quarterly report", reader.ReadToEnd().TrimEnd('\0'));
                Assert.True(msg.ContainsEntry("__attach_version1.0_#00000000"));
            }
        }

        [Fact]
        public void HtmlPageHasTheHeaderLinesThenTheBody()
        {
            string output = Convert("HTML", "/Mailbox/Inbox");
            string page = File.ReadAllText(output + "/Quarterly report.html");

            // Assert.Matches takes a regex: [^<]+ accepts any Sent value up to the next tag, so
            // date formatting doesn't matter. The rest pins the header order, the escaped angle
            // brackets and the <hr> before the body.
            Assert.Matches("From:</b> Alice Smith &lt;alice@example.com&gt;<br><b>Sent:</b> [^<]+<br><b>To:</b> Bob Jones<br><b>Subject:</b> Quarterly report</p><hr><p>Figures attached.</p>", page);
        }

        [Fact]
        public void MhtIsMultipartRelatedAroundTheHtmlPage()
        {
            string output = Convert("MHT", "/Mailbox/Inbox");
            MimeMessage message = MimeMessage.Load(output + "/Quarterly report.mht");

            MultipartRelated related = Assert.IsType<MultipartRelated>(message.Body);
            Assert.Contains("<b>Subject:</b> Quarterly report</p><hr><p>Figures attached.</p>", ((TextPart)related.Root).Text);
        }

        [Fact]
        public void MboxHasASeparatorAMessageAndQuotesFromLines()
        {
            string folder = Harness.NewFolder();
            // This test builds its own store because the first body has one line starting with
            // "From " and one already starting with ">From".
            string store = Harness.Store(folder, "Mailbox.pst", Harness.Folder("Inbox", "IPF.Note",
                Harness.Mail("First", "2024-03-01T10:00:00", "<p>Hi</p>\nFrom the team\n>From the board"),
                Harness.Mail("Second", "2024-03-02T10:00:00", "<p>Again</p>")));
            Harness.Prepare("MBOX", store, "/Inbox");
            string mbox = File.ReadAllText(Harness.RunToOutput() + "/MBOX/Mailbox/Inbox.mbox");

            // Multiline makes ^ match at every line start, so exactly two separator lines means
            // one per message and none produced by a body line.
            Assert.Equal(2, Regex.Matches(mbox, "^From alice@example.com ", RegexOptions.Multiline).Count);
            // Each From-quoted line gains one more >. "From the team" becomes ">From the team" and
            // ">From the board" becomes ">>From the board", so the original lines stay
            // recoverable.
            Assert.Contains("\n>From the team\n>>From the board\n", mbox);
            Assert.Contains("Subject: Second", mbox);
        }

        [Fact]
        public void ZimbraPacksEachDataFileIntoATgzAndRemovesItsFolder()
        {
            string output = Convert("Zimbra", "");
            // An empty subfolder gives the Zimbra root itself. It must hold only Mailbox.tgz,
            // which shows the unpacked folder was removed after packing.
            Assert.Equal(new[] { "Mailbox.tgz" }, Directory.GetFileSystemEntries(output).Select(Path.GetFileName));

            using (TarInputStream tar = new TarInputStream(new GZipInputStream(File.OpenRead(output + "/Mailbox.tgz")), Encoding.UTF8))
            {
                string names = "";
                // Each name is followed by a newline, so the checks below, with a newline on both
                // sides, match whole entry names only and require some entry before each.
                for (TarEntry entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                {
                    names += entry.Name + "\n";
                }
                Assert.Contains("\nMailbox/Inbox/Quarterly report.eml\n", names);
                Assert.Contains("\nMailbox/Inbox/Lunch.eml\n", names);
            }
        }

        /// <summary>
        /// Parts joined with + are concatenated with no separator, and the spaces inside a Date
        /// pattern are dropped. For 2024-03-01, Date(MM - DD - YYYY) + From + Subject gives
        /// 03-01-2024Alice SmithQuarterly report.
        /// </summary>
        [Theory]
        [InlineData("Subject", "Quarterly report")]
        [InlineData("Subject + Date(DD - MM - YYYY)", "Quarterly report01-03-2024")]
        [InlineData("From + Subject + Date(YYYY - MM - DD)", "Alice SmithQuarterly report2024-03-01")]
        [InlineData("Date(DD - MM - YYYY) + From + Subject", "01-03-2024Alice SmithQuarterly report")]
        [InlineData("Date(YYYY - MM - DD) + From + Subject", "2024-03-01Alice SmithQuarterly report")]
        [InlineData("Date(MM - DD - YYYY) + From + Subject", "03-01-2024Alice SmithQuarterly report")]
        [InlineData("Date(YYYY - MM - DD) + Subject", "2024-03-01Quarterly report")]
        public void NamingFormatsBuildTheFileName(string nameFormat, string fileName)
        {
            // The culture is pinned to en-GB so that culture-dependent formatting gives the same
            // names on any machine. The finally block restores it for later tests on this thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                Harness.Prepare("MSG", Harness.MailStore(Harness.NewFolder()), "/Inbox");
                globalVar.nameFormat = nameFormat;
                Assert.True(File.Exists(Harness.RunToOutput() + "/MSG/Mailbox/Inbox/" + fileName + ".msg"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
