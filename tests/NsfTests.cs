/*
 * Checks NSF output: which documents go into an NSF file, the header lines written for each, and
 * how the separate-file and split options divide documents among files. Each test runs a
 * conversion and reads the .nsf files back as plain text.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class NsfTests
    {
        [Fact]
        public void NsfHoldsEveryDocumentOfTheCheckedFolders()
        {
            Harness.Prepare("NSF", Harness.MailStore(Harness.NewFolder()), "/Inbox");
            string nsf = Directory.GetFiles(Harness.RunToOutput(), "*.nsf").Single();
            string text = File.ReadAllText(nsf);

            Assert.StartsWith("Converted NSF_", Path.GetFileName(nsf));
            Assert.Contains(string.Join(Environment.NewLine, "Subject: Quarterly report", "SendTo: Bob Jones", "From: alice@example.com", ""), text);
            Assert.Contains("<p>Figures attached.</p>", text);
            Assert.Contains("Attachment: figures.txt", text);
            Assert.Contains("Subject: Lunch", text);
            // "\\Inbox" is a single backslash, and an Inbox\Projects document would also start
            // with this prefix. A count of two therefore also shows that the unchecked subfolder
            // was left out.
            Assert.Equal(2, text.Split('\n').Count(line => line.StartsWith("Folder: \\Inbox")));
        }

        [Fact]
        public void SeparateFileOptionWritesOneNsfForEachDataFile()
        {
            string folder = Harness.NewFolder();
            Harness.Prepare("NSF", Harness.MailStore(folder), "/Inbox");
            globalVar.sprtFile = true;
            string second = Harness.Store(folder, "Archive.pst", Harness.Folder("Old", "IPF.Note", Harness.Mail("Old news", "2020-01-01T10:00:00", "<p>Old.</p>")));
            // The second data file is appended as a backslash path followed by its checked folder,
            // after the option is set and before the run.
            globalVar.pstPath.AddRange(new[] { second.Replace('/', '\\'), "/Old" });
            string output = Harness.RunToOutput();

            Assert.Contains("Subject: Lunch", File.ReadAllText(output + "/Mailbox.nsf"));
            Assert.Contains("Subject: Old news", File.ReadAllText(output + "/Archive.nsf"));
            Assert.DoesNotContain("Subject: Lunch", File.ReadAllText(output + "/Archive.nsf"));
        }

        [Fact]
        public void SplitOptionStartsANewNsfOnceTheFirstReachesTheSizeAndTheNextFolderGoesOnInIt()
        {
            Harness.Prepare("NSF", Harness.MailStore(Harness.NewFolder()), "/Inbox", "/Inbox/Projects");
            globalVar.splitFile = true;
            globalVar.splitSize = "0.0004 MB";
            // Files are ordered by path length, so the first is the one with the shorter name. The
            // tiny size fills it after one message, and Lunch and the next folder's Kick-off must
            // then share the second file instead of starting a third.
            string[] nsfs = Directory.GetFiles(Harness.RunToOutput(), "*.nsf").OrderBy(n => n.Length).ToArray();

            Assert.Equal(2, nsfs.Length);
            Assert.Contains("Subject: Quarterly report", File.ReadAllText(nsfs[0]));
            Assert.DoesNotContain("Subject: Lunch", File.ReadAllText(nsfs[0]));
            Assert.Contains("Subject: Lunch", File.ReadAllText(nsfs[1]));
            Assert.Contains("Subject: Kick-off", File.ReadAllText(nsfs[1]));
        }
    }
}
