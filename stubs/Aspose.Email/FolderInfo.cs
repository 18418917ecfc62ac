// Stand-in for Aspose.Email's FolderInfo and the collections and query it hands out: a <Folder>
// element of the plain stand-in store (see PersonalStorage.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Email.Storage.Pst
{
    public class FolderInfo
    {
        private readonly XElement element;
        private readonly PersonalStorage storage;

        internal FolderInfo(XElement element, PersonalStorage storage)
        {
            this.element = element;
            this.storage = storage;
        }

        public string DisplayName => (string)element.Attribute("DisplayName") ?? "";

        public bool HasSubFolders => element.Elements("Folder").Any();

        public FolderInfoCollection GetSubFolders()
        {
            return new FolderInfoCollection(element.Elements("Folder").Select(e => new FolderInfo(e, storage)));
        }

        public FolderInfo GetSubFolder(string name)
        {
            return GetSubFolders().FirstOrDefault(f => f.DisplayName == name);
        }

        public string RetrieveFullPath()
        {
            return string.Concat(element.AncestorsAndSelf("Folder").Reverse().Select(e => "\\" + (string)e.Attribute("DisplayName")));
        }

        public MessageInfoCollection GetContents()
        {
            return GetContents(new MailQuery(DateTime.MinValue, DateTime.MaxValue));
        }

        public MessageInfoCollection GetContents(MailQuery query)
        {
            return new MessageInfoCollection(element.Elements("Message")
                .Where(e => query.Matches(new Mapi.MapiMessage(e).ClientSubmitTime))
                .Select(e => new MessageInfo(e)));
        }

        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, "IPF.Note");
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            if (GetSubFolder(name) != null)
            {
                throw new InvalidOperationException("The folder " + name + " already exists.");
            }
            XElement folder = new XElement("Folder", new XAttribute("DisplayName", name), new XAttribute("ContainerClass", containerClass));
            element.Add(folder);
            storage.Save();
            return new FolderInfo(folder, storage);
        }

        public void AddMapiMessageItem(Mapi.MapiContact contact)
        {
            element.Add(contact.ToElement());
            storage.Save();
        }
    }

    public class FolderInfoCollection : List<FolderInfo>
    {
        internal FolderInfoCollection(IEnumerable<FolderInfo> folders) : base(folders)
        {
        }
    }

    /// <summary>
    /// No public members exist here, whereas Aspose.Email's MessageInfo exposes properties such as
    /// Subject and EntryIdString.
    /// </summary>
    public class MessageInfo
    {
        internal readonly XElement element;

        internal MessageInfo(XElement element)
        {
            this.element = element;
        }
    }

    public class MessageInfoCollection : List<MessageInfo>
    {
        internal MessageInfoCollection(IEnumerable<MessageInfo> messages) : base(messages)
        {
        }
    }

    public class MailQuery
    {
        private readonly DateTime since;
        private readonly DateTime before;

        internal MailQuery(DateTime since, DateTime before)
        {
            this.since = since;
            this.before = before;
        }

        internal bool Matches(DateTime sentDate)
        {
            return sentDate >= since && sentDate < before;
        }
    }

    public class DateComparisonField
    {
        internal DateTime since = DateTime.MinValue;
        internal DateTime before = DateTime.MaxValue;

        public void Since(DateTime date)
        {
            since = date;
        }

        public void Before(DateTime date)
        {
            before = date;
        }
    }

    public class PersonalStorageQueryBuilder
    {
        public DateComparisonField SentDate { get; } = new DateComparisonField();

        public MailQuery GetQuery()
        {
            return new MailQuery(SentDate.since, SentDate.before);
        }
    }
}
