// Stand-in for Aspose.Email's MapiMessage and its attachments: a <Message> element of the plain
// stand-in store, saved for real as EML and MHTML through MimeKit, as MSG through MsgKit and as an
// HTML page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public interface IMapiMessageItem
    {
    }

    public class MapiMessage : IMapiMessageItem, IDisposable
    {
        private readonly XElement element;

        internal MapiMessage(XElement element)
        {
            this.element = element;
        }

        public string Subject => Text("Subject");

        public string SenderName => Text("SenderName");

        public string SenderEmailAddress => Text("SenderEmailAddress");

        public string DisplayTo => Text("DisplayTo");

        public DateTime DeliveryTime => Date("DeliveryTime");

        public DateTime ClientSubmitTime => Date("ClientSubmitTime");

        internal string Body => (string)element.Element("Body") ?? "";

        /// <summary>
        /// Each read decodes the attachments again into a new list, so adding to or removing from
        /// that list changes nothing stored, while in Aspose the collection belongs to the message.
        /// </summary>
        internal MapiAttachmentCollection Attachments => new MapiAttachmentCollection(element.Elements("Attachment")
            .Select(e => new MapiAttachment((string)e.Attribute("LongFileName"), Convert.FromBase64String(e.Value))));

        private string Text(string name)
        {
            return (string)element.Attribute(name) ?? "";
        }

        private DateTime Date(string name)
        {
            return (DateTime?)element.Attribute(name) ?? DateTime.MinValue;
        }

        /// <summary>
        /// Only contacts, appointments and tasks become their own types in this stub, and any other
        /// class, such as a distribution list or a note, gives back the message itself, while
        /// Aspose also returns its distribution list and note types.
        /// </summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            switch (Text("MessageClass"))
            {
                case "IPM.Contact":
                    return new MapiContact(Text("DisplayName"), Text("MobileTelephoneNumber"), Text("HomeTelephoneNumber"), Text("EmailAddress"), Text("CompanyName"), Text("Title"));
                case "IPM.Appointment":
                    return new MapiCalendar(Subject, Date("StartDate"), Date("EndDate"), Text("Location"));
                case "IPM.Task":
                    return new MapiTask(Subject, Date("DueDate"));
            }
            return this;
        }

        /// <summary>
        /// Only HTML, MSG and MHTML are told apart here, and every other option is written as EML
        /// whatever format it names, while Aspose writes the format its options ask for.
        /// </summary>
        public void Save(string path, SaveOptions options)
        {
            if (options == SaveOptions.DefaultHtml)
            {
                File.WriteAllText(path, ToHtml());
            }
            else if (options == SaveOptions.DefaultMsg)
            {
                SaveMsg(path);
            }
            else
            {
                using (Stream stream = File.Create(path))
                {
                    ToMime(options == SaveOptions.DefaultMhtml).WriteTo(stream);
                }
            }
        }

        private string ToHtml()
        {
            return "<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(Subject) + "</title></head><body>"
                + "<p><b>From:</b> " + WebUtility.HtmlEncode(SenderName + " <" + SenderEmailAddress + ">") + "<br>"
                + "<b>Sent:</b> " + WebUtility.HtmlEncode(ClientSubmitTime.ToString()) + "<br>"
                + "<b>To:</b> " + WebUtility.HtmlEncode(DisplayTo) + "<br>"
                + "<b>Subject:</b> " + WebUtility.HtmlEncode(Subject) + "</p><hr>"
                + Body + "</body></html>";
        }

        private MimeMessage ToMime(bool mhtml)
        {
            MimeMessage message = new MimeMessage();
            message.From.Add(new MailboxAddress(SenderName, SenderEmailAddress));
            foreach (string name in DisplayTo.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                message.To.Add(new GroupAddress(name.Trim()));
            }
            message.Subject = Subject;
            message.Date = ClientSubmitTime;
            if (mhtml)
            {
                MultipartRelated related = new MultipartRelated();
                related.Add(new TextPart("html") { Text = ToHtml() });
                message.Body = related;
            }
            else
            {
                BodyBuilder builder = new BodyBuilder { HtmlBody = Body };
                foreach (MapiAttachment attachment in Attachments)
                {
                    if (string.IsNullOrEmpty(attachment.LongFileName))
                    {
                        builder.Attachments.Add(new MimePart("application", "octet-stream")
                        {
                            Content = new MimeContent(new MemoryStream(attachment.data)),
                            ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                            ContentTransferEncoding = ContentEncoding.Base64
                        });
                    }
                    else
                    {
                        builder.Attachments.Add(attachment.LongFileName, attachment.data);
                    }
                }
                message.Body = builder.ToMessageBody();
            }
            return message;
        }

        private void SaveMsg(string path)
        {
            using (MsgKit.Email email = new MsgKit.Email(new MsgKit.Sender(SenderEmailAddress, SenderName), Subject))
            {
                foreach (string name in DisplayTo.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    email.Recipients.AddTo("", name.Trim());
                }
                email.SentOn = ClientSubmitTime;
                email.BodyHtml = Body;
                foreach (MapiAttachment attachment in Attachments)
                {
                    email.Attachments.Add(new MemoryStream(attachment.data), attachment.LongFileName);
                }
                using (Stream stream = File.Create(path))
                {
                    email.Save(stream);
                }
            }
        }

        public void Dispose()
        {
        }
    }

    public class MapiAttachment
    {
        internal readonly byte[] data;

        internal MapiAttachment(string longFileName, byte[] data)
        {
            LongFileName = longFileName;
            this.data = data;
        }

        public string LongFileName { get; }

        public void Save(string path)
        {
            File.WriteAllBytes(path, data);
        }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
        internal MapiAttachmentCollection(IEnumerable<MapiAttachment> attachments) : base(attachments)
        {
        }
    }
}
