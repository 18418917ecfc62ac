// Stand-in for Aspose.Email's Exchange Web Services client (an Exchange / Office 365 server can't be
// had here): the mailbox is kept in the local folder named by mailboxUri. Folders are directories,
// a message is written as .eml, a contact as .vcf in the mailbox's Contacts folder, an appointment
// as .ics and a task as a text file. No network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aspose.Email.Clients.Exchange
{
    public enum ExchangeFolderType
    {
        Appointment,
        Contact,
        Task
    }

    public class ExchangeFolderInfo
    {
        internal ExchangeFolderInfo(string displayName, string uri)
        {
            DisplayName = displayName;
            Uri = uri;
        }

        public string DisplayName { get; }

        public string Uri { get; }
    }

    public class ExchangeFolderInfoCollection : List<ExchangeFolderInfo>
    {
        internal ExchangeFolderInfoCollection(IEnumerable<ExchangeFolderInfo> folders) : base(folders)
        {
        }
    }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public class ExchangeMailboxInfo
    {
        internal ExchangeMailboxInfo(string rootUri)
        {
            RootUri = rootUri;
        }

        public string RootUri { get; }
    }

    public interface IEWSClient
    {
        ExchangeMailboxInfo MailboxInfo { get; }

        void CreateFolder(string parentUri, string name);

        void CreateFolder(string parentUri, string name, ExchangeFolderType folderType);

        ExchangeFolderInfoCollection ListSubFolders(string folderUri);

        void AppendMessage(string folderUri, Mapi.MapiMessage message, bool markAsSent);

        void CreateContact(PersonalInfo.Contact contact);

        void CreateAppointment(Mapi.MapiCalendar appointment, string folderUri);

        void CreateTask(string folderUri, Mapi.MapiTask task);
    }

    public static class EWSClient
    {
        /// <summary>
        /// No server is contacted here: the uri is only created as a local folder, and username and
        /// password are ignored. Aspose.Email's GetEWSClient connects to the service with these
        /// credentials.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            Directory.CreateDirectory(mailboxUri);
            return new LocalMailboxClient(new ExchangeMailboxInfo(mailboxUri));
        }
    }

    class LocalMailboxClient : IEWSClient
    {
        internal LocalMailboxClient(ExchangeMailboxInfo mailboxInfo)
        {
            MailboxInfo = mailboxInfo;
        }

        public ExchangeMailboxInfo MailboxInfo { get; }

        public void CreateFolder(string parentUri, string name)
        {
            if (Directory.Exists(parentUri + "\\" + name))
            {
                throw new InvalidOperationException("The folder " + name + " already exists.");
            }
            Directory.CreateDirectory(parentUri + "\\" + name);
        }

        /// <summary>
        /// The folder type is ignored here, unlike Aspose.Email, where it sets the kind of folder
        /// the server creates.
        /// </summary>
        public void CreateFolder(string parentUri, string name, ExchangeFolderType folderType)
        {
            CreateFolder(parentUri, name);
        }

        public ExchangeFolderInfoCollection ListSubFolders(string folderUri)
        {
            return new ExchangeFolderInfoCollection(new DirectoryInfo(folderUri).GetDirectories()
                .Select(d => new ExchangeFolderInfo(d.Name, folderUri + "\\" + d.Name)));
        }

        public void AppendMessage(string folderUri, Mapi.MapiMessage message, bool markAsSent)
        {
            // The markAsSent argument is ignored in this version.
            message.Save(NewItem(folderUri, ".eml"), SaveOptions.DefaultEml);
        }

        public void CreateContact(PersonalInfo.Contact contact)
        {
            Directory.CreateDirectory(MailboxInfo.RootUri + "\\Contacts");
            contact.mapiContact.Save(NewItem(MailboxInfo.RootUri + "\\Contacts", ".vcf"), Mapi.ContactSaveFormat.VCard);
        }

        public void CreateAppointment(Mapi.MapiCalendar appointment, string folderUri)
        {
            appointment.Save(NewItem(folderUri, ".ics"), Calendar.AppointmentSaveFormat.Ics);
        }

        public void CreateTask(string folderUri, Mapi.MapiTask task)
        {
            File.WriteAllText(NewItem(folderUri, ".txt"), "Subject: " + task.subject + "\r\nDueDate: " + task.dueDate + "\r\n");
        }

        private static string NewItem(string folderUri, string extension)
        {
            return folderUri + "\\" + Guid.NewGuid().ToString("N") + extension;
        }
    }
}
