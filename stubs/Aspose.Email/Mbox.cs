// Stand-in for Aspose.Email's MailMessage and mbox writers: an EML read through MimeKit, written
// for real as mboxrd (a "From " line before each message, body lines that begin with ">*From "
// quoted with one more ">").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email
{
    public class MailMessage : IDisposable
    {
        internal readonly MimeMessage mime;

        private MailMessage(MimeMessage mime)
        {
            this.mime = mime;
        }

        /// <summary>
        /// Reads the file only as MIME through MimeKit, so an MSG file fails to load here, while
        /// Aspose detects the format and also loads MSG.
        /// </summary>
        public static MailMessage Load(string path)
        {
            using (Stream stream = File.OpenRead(path))
            {
                return new MailMessage(MimeMessage.Load(stream));
            }
        }

        public void Dispose()
        {
            mime.Dispose();
        }
    }
}

namespace Aspose.Email.Storage.Mbox
{
    public abstract class MboxStorageWriter : IDisposable
    {
        public abstract void WriteMessage(MailMessage message);

        public abstract void Dispose();
    }

    public class MboxrdStorageWriter : MboxStorageWriter
    {
        private static readonly Encoding bytes = Encoding.GetEncoding("iso-8859-1");
        private readonly StreamWriter writer;

        public MboxrdStorageWriter(Stream stream, bool leaveOpen)
        {
            writer = new StreamWriter(stream, bytes, 4096, leaveOpen) { NewLine = "\n" };
        }

        public override void WriteMessage(MailMessage message)
        {
            MailboxAddress sender = message.mime.From.Mailboxes.FirstOrDefault();
            writer.WriteLine("From " + (sender?.Address ?? "MAILER-DAEMON") + " " + message.mime.Date.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            MemoryStream text = new MemoryStream();
            message.mime.WriteTo(text);
            using (StringReader reader = new StringReader(bytes.GetString(text.ToArray())))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    writer.WriteLine(Regex.IsMatch(line, "^>*From ") ? ">" + line : line);
                }
            }
            writer.WriteLine();
        }

        public override void Dispose()
        {
            writer.Dispose();
        }
    }
}
