// Stand-in for Aspose.Email: the mailbox store on this machine that the EWS client stand-in works on.
// Nothing here is Aspose surface (all internal). Conventions (see also EwsClient.cs):
//   <root>            = the folder named by the environment variable EWS_STANDIN_ROOT (read when a client is made)
//   <root>/<address>/ = one mailbox (directory name contains '@', matched case-insensitively)
//   sub-directories   = mail folders (name = DisplayName, nesting = folder tree); names starting with '.' are not
//                       mail folders, except <address>/.archive, the online archive (URI "archivemsgfolderroot")
//   items             = *.eml (messages), *.ics (VEVENT = appointment, VTODO = task), *.vcf (contacts)
//   <address>/.password = first line is the password for user-name sign-in; <address>/.name = display name
//   read state        = the message's "Status" header contains 'R' (mbox convention)
//   URIs              = paths relative to <root> with '/' separators: "alice@contoso.test/Inbox/a1.eml"
// Compile-only members: none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;

namespace Aspose.Email.StandIn
{
    internal static class MailStore
    {
        internal const string RootVariable = "EWS_STANDIN_ROOT";
        internal const string ArchiveDirectory = ".archive";
        internal const string PasswordFile = ".password";
        internal const string NameFile = ".name";

        // Folders directly under a mailbox root (or under its archive root) that Exchange will not delete.
        internal static readonly string[] WellKnownFolders =
            { "Inbox", "Deleted Items", "Junk Email", "Sent Items", "Drafts", "Outbox", "Calendar", "Contacts", "Tasks", "Notes", "Journal" };

        static readonly string[] ItemExtensions = { ".eml", ".ics", ".vcf" };

        internal static string Root()
        {
            string root = Environment.GetEnvironmentVariable(RootVariable);
            if (string.IsNullOrWhiteSpace(root))
                throw new InvalidOperationException("EWS stand-in: the environment variable " + RootVariable +
                    " is not set. It must name the folder of the mailbox store (one sub-folder per mailbox address).");
            if (!Directory.Exists(root))
                throw new DirectoryNotFoundException("EWS stand-in: the mailbox store folder '" + root + "' named by " +
                    RootVariable + " does not exist.");
            string full = Path.GetFullPath(root);
            return full.Length > 1 ? full.TrimEnd(Path.DirectorySeparatorChar) : full;
        }

        /// <summary>The refusal a sign-in with a wrong token or password gets.</summary>
        internal static Exception Unauthorized()
        {
            return new WebException("The request failed with HTTP status 401: Unauthorized.", WebExceptionStatus.ProtocolError);
        }

        internal static Exception NotFound(string uri)
        {
            return new InvalidOperationException("The specified object was not found in the store: '" + uri + "'.");
        }

        /// <summary>All mailbox directory names of the store, ordered by name.</summary>
        internal static List<string> Mailboxes(string root)
        {
            return Directory.GetDirectories(root).Select(Path.GetFileName)
                .Where(n => n.IndexOf('@') > 0 && !n.StartsWith(".", StringComparison.Ordinal))
                .OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>The mailbox directory name for an address (case-insensitive), or null.</summary>
        internal static string FindMailbox(string root, string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return null;
            address = address.Trim();
            return Mailboxes(root).FirstOrDefault(n => string.Equals(n, address, StringComparison.OrdinalIgnoreCase));
        }

        internal static string FirstLine(string path)
        {
            if (!File.Exists(path))
                return null;
            return File.ReadLines(path).FirstOrDefault() ?? string.Empty;
        }

        internal static string MailboxDisplayName(string root, string mailbox)
        {
            string name = FirstLine(Path.Combine(root, mailbox, NameFile));
            if (!string.IsNullOrWhiteSpace(name))
                return name.Trim();
            return mailbox.Substring(0, mailbox.IndexOf('@'));
        }

        /// <summary>A sub-directory by exact name, else by case-insensitive name; null when there is none.</summary>
        internal static string ChildDirectory(string dir, string name)
        {
            string exact = Path.Combine(dir, name);
            if (Directory.Exists(exact))
                return exact;
            return Directory.GetDirectories(dir)
                .FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The mail folders directly under a directory, ordered by name.</summary>
        internal static List<string> MailFolders(string dir)
        {
            return Directory.GetDirectories(dir)
                .Where(d => !Path.GetFileName(d).StartsWith(".", StringComparison.Ordinal))
                .OrderBy(d => Path.GetFileName(d), StringComparer.Ordinal).ToList();
        }

        internal static bool IsItemFile(string path)
        {
            string name = Path.GetFileName(path);
            return !name.StartsWith(".", StringComparison.Ordinal) &&
                   ItemExtensions.Contains(Path.GetExtension(name).ToLowerInvariant());
        }

        /// <summary>The file names of the items directly in a folder, ordered by name.</summary>
        internal static List<string> ItemNames(string dir)
        {
            return Directory.GetFiles(dir).Where(IsItemFile).Select(Path.GetFileName)
                .OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        internal static string Extension(string path)
        {
            return Path.GetExtension(path).ToLowerInvariant();
        }

        // ---- read state (Status header) ----

        internal static bool IsRead(HeaderList headers)
        {
            string status = headers["Status"];
            return status != null && status.IndexOf('R') >= 0;
        }

        internal static void SetRead(HeaderList headers, bool read)
        {
            string status = (headers["Status"] ?? string.Empty).Trim();
            status = status.Replace("R", string.Empty);
            if (read)
                status = "R" + status;
            if (status.Length == 0)
                headers.Remove("Status");
            else
                headers["Status"] = status;
        }

        internal static MimeMessage LoadMessage(string path)
        {
            return MimeMessage.Load(path);
        }

        /// <summary>Writes a message to a new file, or replaces an existing one through a hidden temporary file.</summary>
        internal static void WriteMessage(MimeMessage message, string path, bool replace)
        {
            if (!replace)
            {
                using (FileStream stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                    message.WriteTo(stream);
                return;
            }
            string temp = Path.Combine(Path.GetDirectoryName(path), "." + Guid.NewGuid().ToString("N") + ".tmp");
            using (FileStream stream = new FileStream(temp, FileMode.CreateNew, FileAccess.Write))
                message.WriteTo(stream);
            File.Delete(path);
            File.Move(temp, path);
        }

        internal static MimeMessage Clone(MimeMessage message)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                message.WriteTo(stream);
                stream.Position = 0;
                return MimeMessage.Load(stream);
            }
        }

        internal static DateTime MessageDate(MimeMessage message, string path)
        {
            if (message.Date != DateTimeOffset.MinValue)
                return message.Date.LocalDateTime;
            return path != null ? File.GetLastWriteTime(path) : DateTime.MinValue;
        }

        // ---- attachments of a MIME message ----

        /// <summary>
        /// The attachment parts of a message in document order: leaf parts whose disposition is "attachment", or that
        /// have no disposition but carry a file name and are not a text body. Attached messages are not entered.
        /// </summary>
        internal static List<MimeEntity> AttachmentParts(MimeMessage message)
        {
            List<MimeEntity> list = new List<MimeEntity>();
            Collect(message.Body, list);
            return list;
        }

        static void Collect(MimeEntity entity, List<MimeEntity> list)
        {
            if (entity == null)
                return;
            if (entity is Multipart multipart)
            {
                foreach (MimeEntity child in multipart)
                    Collect(child, list);
                return;
            }
            if (IsAttachment(entity))
                list.Add(entity);
        }

        static bool IsAttachment(MimeEntity entity)
        {
            if (entity.ContentDisposition != null)
                return entity.ContentDisposition.IsAttachment;
            if (entity is TextPart text && (text.IsPlain || text.IsHtml))
                return false;
            return AttachmentName(entity).Length > 0;
        }

        internal static string AttachmentName(MimeEntity entity)
        {
            string name = entity.ContentDisposition?.FileName ?? entity.ContentType?.Name;
            if (string.IsNullOrEmpty(name) && entity is MessagePart messagePart && messagePart.Message != null)
                name = (messagePart.Message.Subject ?? string.Empty) + ".eml";
            return name ?? string.Empty;
        }

        internal static byte[] Content(MimeEntity entity)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                if (entity is MimePart part)
                    part.Content?.DecodeTo(stream);
                else if (entity is MessagePart messagePart)
                    messagePart.Message?.WriteTo(stream);
                return stream.ToArray();
            }
        }

        /// <summary>Removes the given parts from a body; a multipart/mixed left with one part becomes that part.</summary>
        internal static MimeEntity Strip(MimeEntity entity, ICollection<MimeEntity> remove)
        {
            if (entity == null)
                return null;
            if (remove.Contains(entity))
                return new TextPart("plain") { Text = string.Empty };
            if (entity is Multipart multipart)
            {
                for (int i = multipart.Count - 1; i >= 0; i--)
                {
                    if (remove.Contains(multipart[i]))
                    {
                        multipart.RemoveAt(i);
                        continue;
                    }
                    MimeEntity replaced = Strip(multipart[i], remove);
                    if (!ReferenceEquals(replaced, multipart[i]))
                        multipart[i] = replaced;
                }
                if (multipart.ContentType.IsMimeType("multipart", "mixed"))
                {
                    if (multipart.Count == 1)
                        return multipart[0];
                    if (multipart.Count == 0)
                        return new TextPart("plain") { Text = string.Empty };
                }
            }
            return entity;
        }
    }

    /// <summary>
    /// The first VEVENT / VTODO / VCARD of an .ics or .vcf text: its properties by upper-case name (first occurrence),
    /// nested components (VALARM) skipped.
    /// </summary>
    internal sealed class CalendarItem
    {
        internal string Component { get; private set; }
        internal string Text { get; private set; }
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        internal static CalendarItem Load(string path, params string[] components)
        {
            return Parse(File.ReadAllText(path), components);
        }

        internal static CalendarItem Parse(string text, params string[] components)
        {
            List<string> lines = new List<string>();
            foreach (string raw in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                if ((raw.StartsWith(" ", StringComparison.Ordinal) || raw.StartsWith("\t", StringComparison.Ordinal)) && lines.Count > 0)
                    lines[lines.Count - 1] += raw.Substring(1);
                else
                    lines.Add(raw);
            }
            CalendarItem item = null;
            int depth = 0;
            foreach (string line in lines)
            {
                if (item == null)
                {
                    foreach (string component in components)
                        if (string.Equals(line.Trim(), "BEGIN:" + component, StringComparison.OrdinalIgnoreCase))
                            item = new CalendarItem { Component = component, Text = text };
                    continue;
                }
                if (line.StartsWith("BEGIN:", StringComparison.OrdinalIgnoreCase))
                {
                    depth++;
                    continue;
                }
                if (line.StartsWith("END:", StringComparison.OrdinalIgnoreCase))
                {
                    if (depth == 0)
                        return item;
                    depth--;
                    continue;
                }
                if (depth > 0)
                    continue;
                int colon = ValueStart(line);
                if (colon <= 0)
                    continue;
                string[] head = line.Substring(0, colon).Split(';');
                string name = head[0].Trim().ToUpperInvariant();
                int dot = name.LastIndexOf('.');   // vCard group prefix "item1.EMAIL"
                if (dot >= 0)
                    name = name.Substring(dot + 1);
                if (item.values.ContainsKey(name))
                    continue;
                item.values[name] = line.Substring(colon + 1);
                item.parameters[name] = string.Join(";", head.Skip(1)).ToUpperInvariant();
            }
            return item;
        }

        static int ValueStart(string line)
        {
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                    quoted = !quoted;
                else if (line[i] == ':' && !quoted)
                    return i;
            }
            return -1;
        }

        internal string GetText(string name)
        {
            string value;
            if (!values.TryGetValue(name, out value))
                return null;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char c = value[++i];
                    sb.Append(c == 'n' || c == 'N' ? '\n' : c);
                }
                else
                    sb.Append(value[i]);
            }
            return sb.ToString();
        }

        internal bool IsDateOnly(string name)
        {
            string p;
            string v;
            return (parameters.TryGetValue(name, out p) && p.Contains("VALUE=DATE") && !p.Contains("VALUE=DATE-TIME")) ||
                   (values.TryGetValue(name, out v) && v.Trim().Length == 8);
        }

        /// <summary>A DATE or DATE-TIME value; UTC ("Z") is turned into local time, a TZID is read as local time.</summary>
        internal DateTime GetDate(string name)
        {
            string value;
            if (!values.TryGetValue(name, out value))
                return DateTime.MinValue;
            value = value.Trim();
            bool utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
            if (utc)
                value = value.Substring(0, value.Length - 1);
            DateTime date;
            if (!DateTime.TryParseExact(value, new[] { "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmm", "yyyyMMdd" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return DateTime.MinValue;
            return utc ? DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime() : date;
        }

        internal string[] GetList(string name)
        {
            string text = GetText(name);
            if (string.IsNullOrEmpty(text))
                return new string[0];
            return text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }
    }
}
