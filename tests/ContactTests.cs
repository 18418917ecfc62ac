using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class ContactTests
    {
        /// <summary>
        /// Inbox with mail, Contacts with three contacts and a distribution list, Calendar with two appointments
        /// </summary>
        private static string Store(string name)
        {
            XElement eve = Harness.Contact("Evans, Eve", "555-0301", "555-0302", "eve@example.com");
            // Company and title are added only to Eve, so the CSV rows for Carol and Dan end with
            // two empty fields.
            eve.Add(new XAttribute("CompanyName", "Acme, Inc."), new XAttribute("Title", "Engineer"));
            return Harness.Store(Harness.NewFolder(), name,
                Harness.Folder("Inbox", "IPF.Note", Harness.Mail("Lunch", "2024-03-04T12:30:00", "<p>At one.</p>")),
                Harness.Folder("Contacts", "IPF.Contact",
                    Harness.Contact("Carol White", "555-0101", "555-0102", "carol@example.com"),
                    Harness.Contact("Dan Brown", "555-0201", "555-0202", "dan@example.com"),
                    eve, new XElement("Message", new XAttribute("MessageClass", "IPM.DistList"), new XAttribute("Subject", "Team"))),
                Harness.Folder("Calendar", "IPF.Appointment",
                    Harness.Appointment("Design review", "2024-03-05T14:00:00", "2024-03-05T15:00:00"),
                    Harness.Appointment("Retrospective", "2024-03-08T09:30:00", "2024-03-08T10:00:00")));
        }

        private static string Convert(string format, string folder)
        {
            Harness.Prepare(format, Store("Mailbox.pst"), folder);
            return Harness.RunToOutput() + "/" + format + "/Mailbox";
        }

        [Fact]
        public void VcfWritesAVCardForEachContact()
        {
            string output = Convert("VCF", "/Contacts") + "/Contacts/";
            string card = File.ReadAllText(output + "Carol White.vcf");

            Assert.StartsWith("BEGIN:VCARD\r\nVERSION:3.0\r\n", card);
            Assert.Contains("\r\nFN:Carol White\r\nTEL;TYPE=CELL:555-0101\r\nTEL;TYPE=HOME:555-0102\r\nEMAIL;TYPE=INTERNET:carol@example.com\r\nEND:VCARD", card);
            Assert.Contains("FN:Dan Brown", File.ReadAllText(output + "Dan Brown.vcf"));
        }

        [Fact]
        public void VcfOfAMailFolderWritesNoContact()
        {
            // A mail folder yields no contact, yet the store's output folder is still expected to
            // exist, empty.
            string output = Convert("VCF", "/Inbox");

            Assert.Empty(Directory.GetFileSystemEntries(output));
        }

        [Fact]
        public void CsvWritesAHeaderAndARowForEachContact()
        {
            string[] lines = File.ReadAllLines(Convert("CSV", "/Contacts") + "/Contacts.csv");

            // Rows follow the store's order, and a field that contains a comma is wrapped in
            // double quotes, as with "Evans, Eve" and "Acme, Inc.".
            Assert.Equal(new[]
            {
                "Name,Phone,Home Phone,Email,Company,Job Title",
                "Carol White,555-0101,555-0102,carol@example.com,,",
                "Dan Brown,555-0201,555-0202,dan@example.com,,",
                "\"Evans, Eve\",555-0301,555-0302,eve@example.com,\"Acme, Inc.\",Engineer"
            }, lines);
        }

        [Theory]
        [InlineData("VCF", "Contacts/Carol White.vcf")]
        [InlineData("CSV", "Contacts.csv")]
        [InlineData("ICS", "Calendar/Design review.ics")]
        public void EachDataFileGetsItsOwnFolderBesideTheOthers(string format, string entry)
        {
            Harness.Prepare(format, Store("Work.pst"), "/Contacts", "/Calendar");
            // pstPath holds a store path followed by its folders, so adding a second store and the
            // same folders after Prepare makes one run convert two data files, each written under
            // a folder named after its file.
            globalVar.pstPath.AddRange(new[] { Store("Clean.pst").Replace('/', '\\'), "/Contacts", "/Calendar" });
            string output = Harness.RunToOutput() + "/" + format;

            Assert.Equal(new[] { "Clean", "Work" }, Directory.GetDirectories(output).Select(Path.GetFileName).OrderBy(n => n));
            Assert.True(File.Exists(output + "/Work/" + entry));
            Assert.True(File.Exists(output + "/Clean/" + entry));
        }

        [Fact]
        public void PstWritesANewStoreWithTheContacts()
        {
            // PST output is a single file, Mailbox.pst, at the place where the other formats put a
            // Mailbox folder.
            string output = Convert("PST", "/Contacts");

            using (PersonalStorage pst = PersonalStorage.FromFile(output + ".pst"))
            {
                FolderInfo contacts = pst.RootFolder.GetSubFolder("Contacts");
                Assert.Equal(new[] { "Carol White", "Dan Brown", "Evans, Eve" }, contacts.GetContents()
                    .Select(info => ((Aspose.Email.Mapi.MapiContact)pst.ExtractMessage(info).ToMapiMessageItem()).NameInfo.DisplayName));
            }
        }

        [Fact]
        public void IcsWritesAnEventForEachAppointment()
        {
            string output = Convert("ICS", "/Calendar") + "/Calendar/";
            string ics = File.ReadAllText(output + "Design review.ics");

            Assert.StartsWith("BEGIN:VCALENDAR\r\n", ics);
            Assert.Contains("\r\nBEGIN:VEVENT\r\n", ics);
            // Times are written as date and time with no zone suffix, so 2024-03-05T14:00:00
            // becomes 20240305T140000; the location comes from Harness.Appointment.
            Assert.Contains("\r\nSUMMARY:Design review\r\nDTSTART:20240305T140000\r\nDTEND:20240305T150000\r\nLOCATION:Room 2\r\n", ics);
            Assert.Contains("DTSTART:20240308T093000", File.ReadAllText(output + "Retrospective.ics"));
        }
    }
}
