/*
 * Checks an Office 365 export end to end. A store with mail in a nested folder, a contact, an
 * appointment and a task is converted, and the files written under the mailbox folder are read
 * back. Messages become .eml, contacts .vcf and appointments .ics.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Aspose.Email.Clients.Exchange.WebService;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class OfficeTests
    {
        [Fact]
        public void Office365FillsTheMailboxWithFoldersMessagesContactsAppointmentsAndTasks()
        {
            string folder = Harness.NewFolder();
            // The task item is written directly as a Message element with the IPM.Task class, a
            // subject and a due date.
            string store = Harness.Store(folder, "Mailbox.pst",
                Harness.Folder("Inbox", "IPF.Note", Harness.Mail("Lunch", "2024-03-04T12:30:00", "<p>At one.</p>"),
                    Harness.Folder("Projects", "IPF.Note", Harness.Mail("Kick-off", "2024-02-20T08:15:00", "<p>Monday.</p>"))),
                Harness.Folder("Contacts", "IPF.Contact", Harness.Contact("Carol White", "555-0101", "555-0102", "carol@example.com")),
                Harness.Folder("Calendar", "IPF.Appointment", Harness.Appointment("Design review", "2024-03-05T14:00:00", "2024-03-05T15:00:00")),
                Harness.Folder("Tasks", "IPF.Task", new XElement("Message", new XAttribute("MessageClass", "IPM.Task"),
                    new XAttribute("Subject", "Send invoice"), new XAttribute("DueDate", "2024-03-08T00:00:00"))));
            Harness.Prepare("Office 365", store, "/Inbox", "/Inbox/Projects", "/Contacts", "/Calendar", "/Tasks");
            string mailbox = folder + "/mailbox";
            // The client is built on the mailbox path under the test folder, with backslashes, and
            // the assertions read the output from there.
            globalVar.client = EWSClient.GetEWSClient(mailbox.Replace('/', '\\'), "user", "password");
            Assert.DoesNotContain("Conversion failed", Harness.Run());

            Assert.Contains("Subject: Lunch", File.ReadAllText(Directory.GetFiles(mailbox + "/Mailbox/Inbox", "*.eml").Single()));
            Assert.Contains("Subject: Kick-off", File.ReadAllText(Directory.GetFiles(mailbox + "/Mailbox/Inbox/Projects", "*.eml").Single()));
            // Contacts land directly under the mailbox root, not under Mailbox like the other
            // folders.
            Assert.Contains("FN:Carol White", File.ReadAllText(Directory.GetFiles(mailbox + "/Contacts", "*.vcf").Single()));
            Assert.Contains("SUMMARY:Design review", File.ReadAllText(Directory.GetFiles(mailbox + "/Mailbox/Calendar", "*.ics").Single()));
            Assert.Contains("Subject: Send invoice", File.ReadAllText(Directory.GetFiles(mailbox + "/Mailbox/Tasks").Single()));
        }
    }
}
