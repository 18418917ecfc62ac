using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelbeRel._0_.Tests
{
    /// <summary>
    /// Writes stand-in stores and runs the dispatch as the program does
    /// </summary>
    static class Harness
    {
        public static string NewFolder()
        {
            // A GUID in the name gives each call its own folder, so tests do not share stores or
            // output.
            string path = Path.Combine(Path.GetTempPath(), "selberel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static XElement Folder(string name, string containerClass, params object[] content)
        {
            // content may hold both Message and Folder elements, so folders can nest, as Projects
            // does inside Inbox in MailStore.
            return new XElement("Folder", new XAttribute("DisplayName", name), new XAttribute("ContainerClass", containerClass), content);
        }

        public static XElement Mail(string subject, string sent, string body, params XElement[] attachments)
        {
            return new XElement("Message", new XAttribute("MessageClass", "IPM.Note"), new XAttribute("Subject", subject),
                new XAttribute("SenderName", "Alice Smith"), new XAttribute("SenderEmailAddress", "alice@example.com"),
                new XAttribute("DisplayTo", "Bob Jones"), new XAttribute("DeliveryTime", sent), new XAttribute("ClientSubmitTime", sent),
                new XElement("Body", body), attachments);
        }

        public static XElement Attachment(string name, byte[] data)
        {
            // The data is stored as base64 text, which MapiMessage turns back into bytes with
            // Convert.FromBase64String.
            return new XElement("Attachment", new XAttribute("LongFileName", name), Convert.ToBase64String(data));
        }

        public static XElement Attachment(string name, string text)
        {
            return Attachment(name, Encoding.UTF8.GetBytes(text));
        }

        public static XElement Contact(string name, string mobile, string home, string email)
        {
            return new XElement("Message", new XAttribute("MessageClass", "IPM.Contact"), new XAttribute("DisplayName", name),
                new XAttribute("MobileTelephoneNumber", mobile), new XAttribute("HomeTelephoneNumber", home), new XAttribute("EmailAddress", email));
        }

        public static XElement Appointment(string subject, string start, string end)
        {
            return new XElement("Message", new XAttribute("MessageClass", "IPM.Appointment"), new XAttribute("Subject", subject),
                new XAttribute("StartDate", start), new XAttribute("EndDate", end), new XAttribute("Location", "Room 2"));
        }

        /// <summary>
        /// Two messages in Inbox, the first with a text attachment and a nameless one, and a subfolder
        /// </summary>
        public static string MailStore(string folder)
        {
            return Store(folder, "Mailbox.pst", Folder("Inbox", "IPF.Note",
                Mail("Quarterly report", "2024-03-01T10:00:00", "<p>Figures attached.</p>", Attachment("figures.txt", "Figures"), Attachment("", "Nameless")),
                Mail("Lunch", "2024-03-04T12:30:00", "<p>At one.</p>"),
                Folder("Projects", "IPF.Note", Mail("Kick-off", "2024-02-20T08:15:00", "<p>Monday.</p>"))));
        }

        public static string Store(string folder, string name, params XElement[] folders)
        {
            string path = Path.Combine(folder, name);
            new XDocument(new XElement("PersonalStorage", folders)).Save(path);
            return path;
        }

        /// <summary>
        /// Sets globalVar as the start does for the checked folders of one data file
        /// </summary>
        public static void Prepare(string format, string storePath, params string[] folders)
        {
            globalVar.outputFormat = format;
            globalVar.nameFormat = "Subject";
            // Each run gets a fresh destination, written with backslashes like the program's
            // paths, so RunToOutput finds only this run's folder.
            globalVar.destPath = NewFolder().Replace('/', '\\');
            globalVar.dateFltr = false;
            globalVar.embdAttch = false;
            globalVar.snglPdf = false;
            globalVar.pdfAttch = false;
            globalVar.sprtFile = false;
            globalVar.splitFile = false;
            // Every flag is reset so that one test's settings do not carry into the next, and a
            // test that needs a flag sets it after Prepare.
            globalVar.isFile = false;
            globalVar.stop = false;
            globalVar.pause = false;
            globalVar.frmClose = false;
            // pstPath lists the store path first and then its checked folders, for example
            // "…\Mailbox.pst", "/Inbox", "/Inbox/Projects".
            globalVar.pstPath = new List<string> { storePath.Replace('/', '\\') };
            globalVar.pstPath.AddRange(folders);
        }

        /// <summary>
        /// Runs the dispatch, closing the message boxes it shows; returns their captions
        /// </summary>
        public static List<string> Run()
        {
            List<string> captions = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                // A Windows Forms timer ticks on the UI thread only while messages are pumped,
                // which a modal dialog's loop does, so each tick records and closes the forms open
                // at that moment.
                timer.Tick += (sender, e) =>
                {
                    // The list is copied first because closing a form removes it from
                    // Application.OpenForms during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        captions.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                frmMain.RunConversion();
            }
            return captions;
        }

        /// <summary>
        /// Runs the dispatch, checks that it ended well and returns the folder it wrote under the destination
        /// </summary>
        public static string RunToOutput()
        {
            Assert.DoesNotContain("Conversion failed", Run());
            Assert.True(globalVar.frmClose);
            // Turns the destination back into forward slashes and takes the last subfolder by
            // name, which in the fresh destination made by Prepare is the folder this run wrote.
            return Directory.GetDirectories(globalVar.destPath.Replace('\\', '/')).OrderBy(d => d).Last();
        }
    }
}
