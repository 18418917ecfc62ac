/*
 * Checks that when items inside one folder are chosen, only those are converted: messages are
 * picked by their sent time as text and contacts by their display name. Choose switches on the
 * chosen-items mode after Harness.Prepare has reset everything else, so it must come after Prepare
 * and before the run. The last test expects a PST conversion of one chosen message to leave the
 * store's output folder empty, and that folder must exist, because Directory.GetFileSystemEntries
 * throws on a missing one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class ChosenItemTests
    {
        /// <summary>
        /// Sets globalVar as the start does when items of one folder are checked in its list
        /// </summary>
        private static void Choose(string storePath, string folderPath, params string[] keys)
        {
            globalVar.isFile = true;
            // The store path gets backslashes but is joined to the folder path with a forward
            // slash, and pstPath then holds item keys instead of the store path and its folders.
            globalVar.selectedNode = storePath.Replace('/', '\\') + "/" + folderPath;
            globalVar.pstPath = new List<string>(keys);
        }

        [Fact]
        public void OnlyTheChosenMessagesAreWritten()
        {
            string store = Harness.Store(Harness.NewFolder(), "Mailbox.pst", Harness.Folder("Inbox", "IPF.Note",
                Harness.Mail("One", "2024-03-01T10:00:00", "<p>1</p>"),
                Harness.Mail("Two", "2024-03-02T10:00:00", "<p>2</p>"),
                Harness.Mail("Three", "2024-03-03T10:00:00", "<p>3</p>")));
            Harness.Prepare("EML", store);
            // The keys are the sent times of One and Three, formatted by DateTime.ToString in the
            // current culture, so Two, sent on 2 March, is left out.
            Choose(store, "/Inbox", new DateTime(2024, 3, 1, 10, 0, 0).ToString(), new DateTime(2024, 3, 3, 10, 0, 0).ToString());
            string output = Harness.RunToOutput() + "/EML/Mailbox/Inbox";

            // Names are sorted because Directory.GetFiles gives no fixed order.
            Assert.Equal(new[] { "One.eml", "Three.eml" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void OnlyTheChosenContactIsWritten()
        {
            string store = Harness.Store(Harness.NewFolder(), "Mailbox.pst", Harness.Folder("Contacts", "IPF.Contact",
                Harness.Contact("Carol White", "555-0101", "555-0102", "carol@example.com"),
                Harness.Contact("Dan Brown", "555-0201", "555-0202", "dan@example.com")));
            Harness.Prepare("VCF", store);
            Choose(store, "/Contacts", "Dan Brown");
            string output = Harness.RunToOutput() + "/VCF/Mailbox/Contacts";

            Assert.Equal(new[] { "Dan Brown.vcf" }, Directory.GetFiles(output).Select(Path.GetFileName));
        }

        [Fact]
        public void ContactsPstOfAChosenMessageWritesNothing()
        {
            string store = Harness.MailStore(Harness.NewFolder());
            Harness.Prepare("PST", store);
            Choose(store, "/Inbox", new DateTime(2024, 3, 4, 12, 30, 0).ToString());

            Assert.Empty(Directory.GetFileSystemEntries(Harness.RunToOutput() + "/PST/Mailbox"));
        }
    }
}
