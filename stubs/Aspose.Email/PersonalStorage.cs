// Stand-in for Aspose.Email's PersonalStorage. No served package reads or writes Outlook's binary
// PST, so this reads and writes a plain stand-in store: one XML file whose elements and attributes
// carry the names of the members they fill (see README.md).
using System;
using System.IO;
using System.Xml.Linq;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public enum StandardIpmFolder
    {
        Contacts
    }

    public class PersonalStorage : IDisposable
    {
        private readonly string path;
        private readonly XDocument document;

        private PersonalStorage(string path, XDocument document)
        {
            this.path = path;
            this.document = document;
            RootFolder = new FolderInfo(document.Root, this);
        }

        public FolderInfo RootFolder { get; }

        public static PersonalStorage FromFile(string path)
        {
            using (Stream stream = File.OpenRead(path))
            {
                return new PersonalStorage(path, XDocument.Load(stream));
            }
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            PersonalStorage storage = new PersonalStorage(path, new XDocument(new XElement("PersonalStorage")));
            storage.Save();
            return storage;
        }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folder)
        {
            return RootFolder.AddSubFolder(name, "IPF.Contact");
        }

        public Mapi.MapiMessage ExtractMessage(MessageInfo messageInfo)
        {
            return new Mapi.MapiMessage(messageInfo.element);
        }

        public Mapi.MapiAttachmentCollection ExtractAttachments(MessageInfo messageInfo)
        {
            return ExtractMessage(messageInfo).Attachments;
        }

        internal void Save()
        {
            using (Stream stream = File.Create(path))
            {
                document.Save(stream);
            }
        }

        public void Dispose()
        {
        }
    }
}
