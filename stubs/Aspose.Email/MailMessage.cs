// Stand-in for Aspose.Email: the MIME message model (Aspose.Email: MailMessage, MailAddress(Collection),
// Attachment(Collection), AlternateView, LinkedResource(Collection), Mime.ContentType, SaveOptions & co, License),
// a small model over a MimeKit MimeMessage.
// Working: new MailMessage(), AddAlternateView, BodyEncoding/SubjectEncoding (held values), Subject, From, To, CC,
//   Bcc, Date, Attachments (read from the MIME parts: a fresh collection on each read), MailAddress/Attachment values.
// Compile-only (throw NotSupportedException): MailMessage.Load, MailMessage.Save, MailMessage.Body/HtmlBody setters,
//   MailMessage.LinkedResources, Attachment.Save, LinkedResource.Save/ContentType.
//   SaveOptions/MsgSaveOptions/MailMessageSaveType only hold values. License.SetLicense reads nothing and changes
//   nothing: this stand-in has no licensed mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.StandIn;
using MimeKit;

namespace Aspose.Email
{
    /// <summary>
    /// Models a mail message as a thin view over a MimeKit MimeMessage. The address, subject, date
    /// and attachment properties read the MIME headers and parts on each access. AddAlternateView
    /// writes new text parts into the body.
    /// </summary>
    public class MailMessage
    {
        public MailMessage() : this(new MimeMessage())
        {
        }

        internal MailMessage(MimeMessage mime)
        {
            Mime = mime;
        }

        internal MimeMessage Mime { get; }

        /// <summary>
        /// Subject, From, To, CC, Bcc and Date have only getters in this stub, unlike Aspose, where
        /// they can also be set.
        /// </summary>
        public string Subject => Mime.Subject ?? string.Empty;
        public MailAddressCollection From => MailAddressCollection.From(Mime.From);
        public MailAddressCollection To => MailAddressCollection.From(Mime.To);
        public MailAddressCollection CC => MailAddressCollection.From(Mime.Cc);
        public MailAddressCollection Bcc => MailAddressCollection.From(Mime.Bcc);
        public DateTime Date => MailStore.MessageDate(Mime, null);
        /// <summary>
        /// Each read builds a new list from the MIME parts, so adding to or removing from it leaves
        /// the message unchanged. In Aspose, Attachments.Add adds an attachment to the message.
        /// </summary>
        public AttachmentCollection Attachments => AttachmentCollection.From(Mime);

        public Encoding BodyEncoding { get; set; }
        public Encoding SubjectEncoding { get; set; }

        public string Body
        {
            set { throw new NotSupportedException("MailMessage.Body"); }
        }

        public string HtmlBody
        {
            set { throw new NotSupportedException("MailMessage.HtmlBody"); }
        }

        public LinkedResourceCollection LinkedResources
        {
            get { throw new NotSupportedException("MailMessage.LinkedResources"); }
        }

        /// <summary>Adds the view as a MIME part: the body, or an alternative to the existing body.</summary>
        public void AddAlternateView(AlternateView view)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            TextPart part = new TextPart(view.MediaSubtype) { Text = view.Content };
            foreach (KeyValuePair<string, string> parameter in view.Parameters)
                part.ContentType.Parameters[parameter.Key] = parameter.Value;
            if (Mime.Body == null)
                Mime.Body = part;
            else if (Mime.Body is Multipart multipart && multipart.ContentType.IsMimeType("multipart", "alternative"))
                multipart.Add(part);
            else
                Mime.Body = new MultipartAlternative { Mime.Body, part };
        }

        public static MailMessage Load(string fileName)
        {
            throw new NotSupportedException("MailMessage.Load");
        }

        public void Save(string fileName, SaveOptions options)
        {
            throw new NotSupportedException("MailMessage.Save");
        }
    }

    public class MailAddress
    {
        public MailAddress(string address, string displayName)
        {
            Address = address ?? string.Empty;
            DisplayName = displayName ?? string.Empty;
        }

        public string Address { get; }
        public string DisplayName { get; }
        /// <summary>The local part of the address.</summary>
        public string User => Address.IndexOf('@') >= 0 ? Address.Substring(0, Address.IndexOf('@')) : Address;

        /// <summary>"Display Name &lt;address&gt;", or the bare address when there is no display name.</summary>
        public override string ToString()
        {
            return DisplayName.Length > 0 ? DisplayName + " <" + Address + ">" : Address;
        }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        internal static MailAddressCollection From(InternetAddressList list)
        {
            MailAddressCollection collection = new MailAddressCollection();
            if (list != null)
                foreach (MailboxAddress mailbox in list.Mailboxes)
                    collection.Add(new MailAddress(mailbox.Address, mailbox.Name));
            return collection;
        }

        /// <summary>The addresses separated by ", ".</summary>
        public override string ToString()
        {
            return string.Join(", ", this.Select(a => a.ToString()));
        }
    }

    public class Attachment
    {
        internal Attachment(MimeEntity entity)
        {
            Name = MailStore.AttachmentName(entity);
            ContentType = new Mime.ContentType(entity.ContentType.MimeType, entity.ContentType.Name);
        }

        public string Name { get; }
        public Mime.ContentType ContentType { get; }

        public void Save(string fileName)
        {
            throw new NotSupportedException("Attachment.Save");
        }
    }

    public class AttachmentCollection : List<Attachment>
    {
        internal static AttachmentCollection From(MimeMessage message)
        {
            AttachmentCollection collection = new AttachmentCollection();
            foreach (MimeEntity entity in MailStore.AttachmentParts(message))
                collection.Add(new Attachment(entity));
            return collection;
        }
    }

    /// <summary>A body alternative (the stand-in only makes text/calendar views, from Appointment.RequestApointment).</summary>
    public class AlternateView
    {
        internal AlternateView(string content, string mediaSubtype, IDictionary<string, string> parameters)
        {
            Content = content;
            MediaSubtype = mediaSubtype;
            Parameters = parameters ?? new Dictionary<string, string>();
        }

        internal string Content { get; }
        internal string MediaSubtype { get; }
        internal IDictionary<string, string> Parameters { get; }
    }

    public class LinkedResource
    {
        private LinkedResource()
        {
        }

        public Mime.ContentType ContentType
        {
            get { throw new NotSupportedException("LinkedResource.ContentType"); }
        }

        public void Save(string fileName)
        {
            throw new NotSupportedException("LinkedResource.Save");
        }
    }

    public class LinkedResourceCollection : List<LinkedResource>
    {
    }

    public abstract class SaveOptions
    {
        public static EmlSaveOptions DefaultEml => new EmlSaveOptions();
        public static HtmlSaveOptions DefaultHtml => new HtmlSaveOptions();
        public static MhtSaveOptions DefaultMhtml => new MhtSaveOptions();
    }

    public class EmlSaveOptions : SaveOptions
    {
    }

    public class HtmlSaveOptions : SaveOptions
    {
    }

    public class MhtSaveOptions : SaveOptions
    {
    }

    public class MsgSaveOptions : SaveOptions
    {
        public MsgSaveOptions(MailMessageSaveType saveType)
        {
            SaveType = saveType;
        }

        public MailMessageSaveType SaveType { get; }
        public bool PreserveOriginalDates { get; set; }
    }

    public class MailMessageSaveType
    {
        private MailMessageSaveType(string name)
        {
            name_ = name;
        }

        private readonly string name_;

        public static MailMessageSaveType OutlookMessageFormatUnicode { get; } = new MailMessageSaveType("OutlookMessageFormatUnicode");

        public override string ToString()
        {
            return name_;
        }
    }

    /// <summary>Licence holder: accepts the call and changes nothing (the stand-in has no licensed mode).</summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }
}

namespace Aspose.Email.Mime
{
    public class ContentType
    {
        internal ContentType(string mediaType, string name)
        {
            MediaType = mediaType;
            Name = name;
        }

        public string MediaType { get; }
        public string Name { get; }
    }
}
