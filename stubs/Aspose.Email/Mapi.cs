// Stand-in for Aspose.Email: the MAPI model (Aspose.Email.Mapi) and the calendar types
// (Aspose.Email.Calendar.Appointment / Task), over MimeKit and the .ics reader of MailStore.cs.
// Working: MapiMessage.FromMailMessage(message, options) (a copy of the message whose Attachments list its
//   attachment parts), Attachments (Remove/Clear drop parts from the copy), Flags/SetMessageFlags (MSGFLAG_READ
//   comes from the Status header), ToMailMessage(options) (the copy without the removed attachments, headers and
//   body kept, Status header following MSGFLAG_READ), ToMapiMessageItem() (a text/calendar part: VEVENT ->
//   MapiCalendar, VTODO -> MapiTask), the read-only values of MapiMessage / MapiAttachment / MapiCalendar / MapiTask,
//   MapiConversionOptions.UnicodeFormat, MailConversionOptions, Appointment (Summary, StartDate, EndDate, Location,
//   Attachments, RequestApointment).
// Compile-only (throw NotSupportedException): MapiMessage.FromMailMessage(message) (one argument), MapiMessage.Save,
//   MapiAttachment.Save. MapiContact and its property sets, the MapiCalendar values Billing / Mileage /
//   ReminderFileParameter / ReminderSet and Calendar.Task are plain held values that nothing fills.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.StandIn;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public enum BodyContentType
    {
        PlainText,
        Html,
        Rtf
    }

    [Flags]
    public enum MapiMessageFlags
    {
        MSGFLAG_READ = 0x1
    }

    public interface IMapiMessageItem
    {
    }

    public class MapiConversionOptions
    {
        private MapiConversionOptions()
        {
        }

        public static MapiConversionOptions UnicodeFormat { get; } = new MapiConversionOptions();
    }

    public class MailConversionOptions
    {
        public bool ConvertAsTnef { get; set; }
    }

    public static class MapiPropertyTag
    {
        public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
        public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
    }

    public class MapiProperty
    {
        private readonly string value;

        internal MapiProperty(string value)
        {
            this.value = value;
        }

        public string GetString()
        {
            return value;
        }
    }

    public class MapiPropertyCollection : SortedList<long, MapiProperty>
    {
    }

    public class MapiMessage
    {
        private readonly MimeMessage mime;   // this message's own copy

        private MapiMessage(MimeMessage copy)
        {
            mime = copy;
            Attachments = new MapiAttachmentCollection();
            foreach (MimeEntity part in MailStore.AttachmentParts(copy))
                Attachments.Add(new MapiAttachment(this, part));
            Flags = MailStore.IsRead(copy.Headers) ? MapiMessageFlags.MSGFLAG_READ : 0;
        }

        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            return new MapiMessage(MailStore.Clone(message.Mime));
        }

        /// <summary>
        /// In Aspose.Email this overload converts the message with default options, as the
        /// two-argument form does; in this stub only the two-argument form gives a message.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message)
        {
            throw new NotSupportedException("MapiMessage.FromMailMessage(MailMessage)");
        }

        public MapiAttachmentCollection Attachments { get; }
        public MapiMessageFlags Flags { get; private set; }

        public void SetMessageFlags(MapiMessageFlags flags)
        {
            Flags = flags;
        }

        public string Subject => mime.Subject ?? string.Empty;
        public string Body => mime.TextBody ?? string.Empty;
        public string BodyHtml => mime.HtmlBody ?? string.Empty;
        /// <summary>
        /// Never Rtf here: Aspose.Email reports Rtf for a message whose body is RTF, but this stub
        /// only checks whether an HTML body exists.
        /// </summary>
        public BodyContentType BodyType => mime.HtmlBody != null ? BodyContentType.Html : BodyContentType.PlainText;
        public DateTime DeliveryTime => MailStore.MessageDate(mime, null);
        public string DisplayTo => Display(mime.To);
        public string DisplayCc => Display(mime.Cc);
        public string DisplayBcc => Display(mime.Bcc);
        public string SenderEmailAddress => mime.From.Mailboxes.Select(m => m.Address).FirstOrDefault() ?? string.Empty;

        private static string Display(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
        }

        /// <summary>
        /// A new message: this one's headers and body, without the attachment parts no longer in Attachments;
        /// its Status header has 'R' exactly when Flags has MSGFLAG_READ.
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            // The options argument is ignored, so ConvertAsTnef has no effect here, while
            // Aspose.Email uses it to keep the resulting message in TNEF form.
            MimeMessage copy = MailStore.Clone(mime);
            List<MimeEntity> parts = MailStore.AttachmentParts(copy);
            HashSet<int> kept = new HashSet<int>(Attachments.Where(a => a.Owner == this).Select(a => a.Index));
            HashSet<MimeEntity> remove = new HashSet<MimeEntity>(parts.Where((p, i) => !kept.Contains(i)));
            if (remove.Count > 0)
                copy.Body = MailStore.Strip(copy.Body, remove);
            MailStore.SetRead(copy.Headers, (Flags & MapiMessageFlags.MSGFLAG_READ) != 0);
            return new MailMessage(copy);
        }

        /// <summary>The appointment (VEVENT) or task (VTODO) of the message's text/calendar part.</summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            // Only text/calendar parts are examined, so a MapiContact never comes out here,
            // whereas Aspose.Email picks the item type from the message class and can return a
            // contact.
            foreach (TextPart part in mime.BodyParts.OfType<TextPart>())
            {
                if (!part.ContentType.IsMimeType("text", "calendar"))
                    continue;
                CalendarItem item = CalendarItem.Parse(part.Text ?? string.Empty, "VEVENT", "VTODO");
                if (item != null)
                    return item.Component == "VEVENT" ? new MapiCalendar(item) : new MapiTask(item);
            }
            throw new InvalidOperationException("The message holds no appointment or task.");
        }

        /// <summary>
        /// Aspose.Email writes the message to the file in the format the options name; this stub
        /// writes no file.
        /// </summary>
        public void Save(string fileName, SaveOptions options)
        {
            throw new NotSupportedException("MapiMessage.Save");
        }
    }

    public class MapiAttachment
    {
        private readonly MimeEntity part;

        internal MapiAttachment(MapiMessage owner, MimeEntity part)
        {
            Owner = owner;
            this.part = part;
            Index = owner.Attachments.Count;
            LongFileName = MailStore.AttachmentName(part);
        }

        internal MapiMessage Owner { get; }
        internal int Index { get; }

        public string LongFileName { get; }
        public string FileName => LongFileName;
        public string DisplayName => LongFileName;
        public string Extension => Path.GetExtension(LongFileName);
        public string MimeTag => part.ContentType.MimeType;
        public byte[] BinaryData => MailStore.Content(part);

        public MapiPropertyCollection Properties
        {
            get
            {
                // Built anew on every read and holding at most the one content-ID property, so
                // values written into it are lost, whereas Aspose.Email returns the attachment's
                // own stored property collection with all its properties.
                MapiPropertyCollection properties = new MapiPropertyCollection();
                if (!string.IsNullOrEmpty(part.ContentId))
                    properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W] = new MapiProperty(part.ContentId);
                return properties;
            }
        }

        public void Save(string fileName)
        {
            // Aspose.Email writes the attachment's data to the named file; this stub writes
            // nothing.
            throw new NotSupportedException("MapiAttachment.Save");
        }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }

    public class MapiCalendar : IMapiMessageItem
    {
        internal MapiCalendar(CalendarItem item)
        {
            Subject = item.GetText("SUMMARY") ?? string.Empty;
            Location = item.GetText("LOCATION") ?? string.Empty;
            StartDate = item.GetDate("DTSTART");
            EndDate = item.GetDate("DTEND");
            if (EndDate == DateTime.MinValue)
                EndDate = StartDate;
            IsAllDay = item.IsDateOnly("DTSTART");
            Categories = item.GetList("CATEGORIES");
        }

        public string Subject { get; }
        public string Location { get; }
        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        public bool IsAllDay { get; }
        public string[] Categories { get; }
        public string Billing { get; set; }
        public string Mileage { get; set; }
        public string ReminderFileParameter { get; set; }
        public bool ReminderSet { get; set; }
    }

    public class MapiTask : IMapiMessageItem
    {
        internal MapiTask(CalendarItem item)
        {
            Subject = item.GetText("SUMMARY") ?? string.Empty;
            StartDate = item.GetDate("DTSTART");
            DueDate = item.GetDate("DUE");
        }

        public string Subject { get; }
        public DateTime StartDate { get; }
        public DateTime DueDate { get; }
        /// <summary>Always empty: the .ics items of the store carry no attachments.</summary>
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();
    }

    public enum MapiContactGender
    {
        Unspecified,
        Female,
        Male
    }

    public class MapiContact : IMapiMessageItem
    {
        public MapiContactNamePropertySet NameInfo { get; set; } = new MapiContactNamePropertySet();
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; set; } = new MapiContactProfessionalPropertySet();
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; set; } = new MapiContactPhysicalAddressPropertySet();
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; set; } = new MapiContactElectronicAddressPropertySet();
        public MapiContactTelephonePropertySet Telephones { get; set; } = new MapiContactTelephonePropertySet();
        public MapiContactPersonalInfoPropertySet PersonalInfo { get; set; } = new MapiContactPersonalInfoPropertySet();
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string Title { get; set; }
    }

    public class MapiContactPhysicalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; set; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress HomeAddress { get; set; } = new MapiContactPhysicalAddress();
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; set; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress BusinessFax { get; set; } = new MapiContactElectronicAddress();
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public MapiContactGender Gender { get; set; }
        public string Notes { get; set; }
    }
}

namespace Aspose.Email.Calendar
{
    public class Appointment
    {
        private readonly string text;

        internal Appointment(CalendarItem item)
        {
            text = item.Text;
            Summary = item.GetText("SUMMARY") ?? string.Empty;
            Location = item.GetText("LOCATION") ?? string.Empty;
            StartDate = item.GetDate("DTSTART");
            EndDate = item.GetDate("DTEND");
            if (EndDate == DateTime.MinValue)
                EndDate = StartDate;
        }

        public string Summary { get; }
        public string Location { get; }
        public DateTime StartDate { get; }
        public DateTime EndDate { get; }
        /// <summary>Always empty: the .ics items of the store carry no attachments.</summary>
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        /// <summary>The appointment's iCalendar text as a text/calendar (method=REQUEST) view.</summary>
        public AlternateView RequestApointment()
        {
            return new AlternateView(text, "calendar", new Dictionary<string, string> { { "method", "REQUEST" } });
        }
    }

    public class Task
    {
        public string Subject { get; set; }
        public DateTime StartDate { get; set; }
    }
}
