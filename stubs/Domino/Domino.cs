// Stand-in for the Lotus Notes / Domino COM interop (a host program, not rebuilt). Opening a mail
// template succeeds; CreateFromTemplate creates the database file at the path given; each saved
// document is appended to that file as text: its items, MIME headers, body, the names of its
// embedded attachments and the folder it was put in.
using System;
using System.IO;
using System.Text;

namespace Domino
{
    public enum ACLLEVEL
    {
        ACLLEVEL_READER
    }

    public enum EMBED_TYPE
    {
        EMBED_ATTACHMENT
    }

    public enum MIME_ENCODING
    {
        ENC_NONE
    }

    public class NotesSession
    {
        public bool ConvertMime { get; set; }

        /// <summary>
        /// Any password is accepted and nothing is set up in this stub, while Notes checks the
        /// password against the user ID.
        /// </summary>
        public void Initialize(string password)
        {
        }

        public NotesDbDirectory GetDbDirectory(string server)
        {
            return new NotesDbDirectory();
        }

        public NotesStream CreateStream()
        {
            return new NotesStream();
        }
    }

    public class NotesDbDirectory
    {
        public NotesDatabase OpenDatabase(string path, bool failover)
        {
            return new NotesDatabase(path);
        }
    }

    public class NotesDatabase
    {
        private readonly string path;

        internal NotesDatabase(string path)
        {
            this.path = path;
        }

        public string Title { get; set; }

        public string FilePath => path;

        public NotesDatabase CreateFromTemplate(string server, string path, bool inherit, int maxSize)
        {
            File.WriteAllText(path, "");
            return new NotesDatabase(path);
        }

        /// <summary>
        /// The access list is left unchanged in this stub, while Notes adds the name at the level
        /// given.
        /// </summary>
        public void GrantAccess(string name, ACLLEVEL level)
        {
        }

        public NotesDocument CreateDocument()
        {
            return new NotesDocument(path);
        }
    }

    public class NotesDocument
    {
        private readonly string path;
        private readonly StringBuilder text = new StringBuilder();

        internal NotesDocument(string path)
        {
            this.path = path;
        }

        public void ReplaceItemValue(string name, object value)
        {
            text.AppendLine(name + ": " + value);
        }

        public NotesMIMEEntity CreateMIMEEntity(string name)
        {
            return new NotesMIMEEntity(text);
        }

        public NotesRichTextItem CreateRichTextItem(string name)
        {
            return new NotesRichTextItem(text);
        }

        /// <summary>
        /// Each call appends all the text gathered so far, so saving the same document twice writes
        /// it twice, while Notes stores the document once.
        /// </summary>
        public void Save(bool force, bool makeResponse, bool markRead)
        {
            File.AppendAllText(path, text.ToString());
        }

        public void PutInFolder(string folder, bool createOnFail)
        {
            File.AppendAllText(path, "Folder: " + folder + Environment.NewLine + Environment.NewLine);
        }
    }

    public class NotesMIMEEntity
    {
        private readonly StringBuilder text;

        internal NotesMIMEEntity(StringBuilder text)
        {
            this.text = text;
        }

        public NotesMIMEHeader CreateHeader(string name)
        {
            return new NotesMIMEHeader(text, name);
        }

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            text.AppendLine("Content-Type: " + contentType).AppendLine(stream.text);
        }
    }

    public class NotesMIMEHeader
    {
        private readonly StringBuilder text;
        private readonly string name;

        internal NotesMIMEHeader(StringBuilder text, string name)
        {
            this.text = text;
            this.name = name;
        }

        public void SetHeaderVal(string value)
        {
            text.AppendLine(name + ": " + value);
        }
    }

    public class NotesStream
    {
        internal string text = "";

        public void Open(string path, string charset)
        {
            text = File.ReadAllText(path);
        }

        public void Close()
        {
        }
    }

    public class NotesRichTextItem
    {
        private readonly StringBuilder text;

        internal NotesRichTextItem(StringBuilder text)
        {
            this.text = text;
        }

        public NotesEmbeddedObject EmbedObject(EMBED_TYPE type, string className, string source, string name)
        {
            text.AppendLine("Attachment: " + source.Substring(source.LastIndexOf('\\') + 1));
            return new NotesEmbeddedObject();
        }
    }

    public class NotesEmbeddedObject
    {
    }
}
