// Stand-in for Aspose.Email: the Exchange Web Services client (EWSClient / IEWSClient /
// ItemChoice), working on the mailbox store of MailStore.cs instead of an Exchange server. Any EWS URL is accepted
// and otherwise ignored; the store root is read from EWS_STANDIN_ROOT when a client is made.
// Sign-in: an OAuthNetworkCredential whose token is the address of a mailbox; or user name (the address, or with a
// domain also the local part) + the password held in the first line of <address>/.password. Anything else throws
// "The request failed with HTTP status 401: Unauthorized." as a refused sign-in does.
// A client acts on its signed-in mailbox, or after ImpersonateUser on that one; URIs of other mailboxes are refused.
// Working: GetEWSClient (3 overloads), GetMailboxes, GetMailboxInfo (2), ImpersonateUser, GetFolderInfo,
//   ListSubFolders, ListItems, ListMessagesByPage (2), FetchMessage, FetchAppointment, FetchMapiTasks,
//   DeleteItem (DeletePermanently), DeleteFolder (deletePermanently = true), AppendMessage, SetReadFlag,
//   UseSlashAsFolderSeparator, Dispose.
// Compile-only (throw NotSupportedException): CreateFolder (2 overloads), FolderExists, DeleteItem with
//   MoveToDeletedItems, DeleteFolder with deletePermanently = false.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Aspose.Email.Calendar;
using Aspose.Email.Mapi;
using Aspose.Email.StandIn;
using MimeKit;

namespace Aspose.Email.Clients.Exchange.WebService
{
    public enum ItemChoice
    {
        PrimarySmtpAddress,
        SmtpAddress
    }

    public interface IEWSClient : IDisposable
    {
        bool UseSlashAsFolderSeparator { get; set; }

        ExchangeMailbox[] GetMailboxes();
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);
        void ImpersonateUser(ItemChoice itemChoice, string value);

        ExchangeFolderInfo GetFolderInfo(string folderUri);
        ExchangeFolderInfoCollection ListSubFolders(ExchangeFolderInfo folder);
        string[] ListItems(string folder);
        ExchangeMessagePageInfo ListMessagesByPage(string folder, int itemsPerPage);
        ExchangeMessagePageInfo ListMessagesByPage(string folder, PageInfo pageInfo);

        MailMessage FetchMessage(string uri);
        Appointment FetchAppointment(string uri);
        IList<MapiTask> FetchMapiTasks(IEnumerable<string> uris);

        void DeleteItem(string itemUri, DeletionOptions options);
        void DeleteFolder(string folderUri, bool deletePermanently);
        string AppendMessage(string folderUri, MailMessage message);
        void SetReadFlag(string messageUri, bool isRead);

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType);
        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);
    }

    public static class EWSClient
    {
        /// <summary>
        /// No server is contacted and mailboxUri is never used, unlike Aspose.Email, which calls
        /// the EWS endpoint at that URL. Sign-in is checked against the mailbox directories under
        /// MailStore.Root(). An OAuth credential's AccessToken is taken as the mailbox address. Any
        /// other credential goes through GetCredential with the parsed URL and "Basic", and the
        /// result is checked as in SignIn.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, ICredentials credentials)
        {
            string root = MailStore.Root();
            OAuthNetworkCredential oauth = credentials as OAuthNetworkCredential;
            if (oauth != null)
            {
                string mailbox = MailStore.FindMailbox(root, oauth.AccessToken);
                if (mailbox == null)
                    throw MailStore.Unauthorized();
                return new StoreEwsClient(root, mailbox);
            }
            Uri uri;
            System.Uri.TryCreate(mailboxUri ?? string.Empty, UriKind.Absolute, out uri);
            NetworkCredential plain = credentials != null ? credentials.GetCredential(uri, "Basic") : null;
            if (plain == null)
                throw MailStore.Unauthorized();
            return SignIn(root, plain.UserName, plain.Password, plain.Domain);
        }

        /// <summary>
        /// mailboxUri is ignored here as well; only the user name and password decide the sign-in.
        /// </summary>
        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            return SignIn(MailStore.Root(), username, password, null);
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            return SignIn(MailStore.Root(), username, password, domain);
        }

        static IEWSClient SignIn(string root, string username, string password, string domain)
        {
            string mailbox = MailStore.FindMailbox(root, username);
            if (mailbox == null && !string.IsNullOrEmpty(domain) && !string.IsNullOrWhiteSpace(username) && username.IndexOf('@') < 0)
            {
                // "DOMAIN\user": the user name is the local part of exactly one mailbox address.
                List<string> matches = MailStore.Mailboxes(root)
                    .Where(m => string.Equals(m.Substring(0, m.IndexOf('@')), username.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                if (matches.Count == 1)
                    mailbox = matches[0];
            }
            if (mailbox == null || password == null)
                throw MailStore.Unauthorized();
            // The password must equal the first line of the mailbox's password file exactly, case
            // included. A null first line is refused like a wrong password.
            string stored = MailStore.FirstLine(Path.Combine(root, mailbox, MailStore.PasswordFile));
            if (stored == null || stored != password)
                throw MailStore.Unauthorized();
            return new StoreEwsClient(root, mailbox);
        }
    }

    internal sealed class StoreEwsClient : IEWSClient
    {
        const string ArchiveUri = "archivemsgfolderroot";

        readonly string root;
        string mailbox;   // directory name of the mailbox the client acts on

        internal StoreEwsClient(string root, string mailbox)
        {
            this.root = root;
            this.mailbox = mailbox;
        }

        public bool UseSlashAsFolderSeparator { get; set; } = true;

        public void Dispose()
        {
        }

        // ---- mailboxes ----

        public ExchangeMailbox[] GetMailboxes()
        {
            return MailStore.Mailboxes(root).Select(m =>
            {
                string displayName = MailStore.MailboxDisplayName(root, m);
                return new ExchangeMailbox(displayName, new MailAddress(m, displayName));
            }).ToArray();
        }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            return MailboxInfo(mailbox);
        }

        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            string name = MailStore.FindMailbox(root, mailboxAddress);
            if (name == null)
                throw new InvalidOperationException("The SMTP address has no mailbox associated with it: '" + mailboxAddress + "'.");
            return MailboxInfo(name);
        }

        ExchangeMailboxInfo MailboxInfo(string name)
        {
            string dir = Path.Combine(root, name);
            Func<string, string> uri = folder =>
            {
                string found = MailStore.ChildDirectory(dir, folder);
                return name + "/" + (found != null ? Path.GetFileName(found) : folder);
            };
            return new ExchangeMailboxInfo
            {
                RootUri = name,
                InboxUri = uri("Inbox"),
                DeletedItemsUri = uri("Deleted Items"),
                SentItemsUri = uri("Sent Items"),
                DraftsUri = uri("Drafts"),
                OutboxUri = uri("Outbox"),
                CalendarUri = uri("Calendar"),
                ContactsUri = uri("Contacts"),
                TasksUri = uri("Tasks"),
                NotesUri = uri("Notes"),
                JournalUri = uri("Journal")
            };
        }

        public void ImpersonateUser(ItemChoice itemChoice, string value)
        {
            string name = MailStore.FindMailbox(root, value);
            if (name == null)
                throw new InvalidOperationException("The impersonation principal name is invalid: no mailbox '" + value + "'.");
            mailbox = name;
        }

        // ---- URIs ----

        string MailboxDirectory => Path.Combine(root, mailbox);
        string ArchiveDirectory => Path.Combine(MailboxDirectory, MailStore.ArchiveDirectory);

        string ToUri(string path)
        {
            return path.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>The directory or item file a URI names in the mailbox the client acts on.</summary>
        string Resolve(string uri, out bool isItem)
        {
            isItem = false;
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentException("EWS stand-in: empty folder or item URI.");
            if (string.Equals(uri.Trim(), ArchiveUri, StringComparison.OrdinalIgnoreCase))
            {
                if (!Directory.Exists(ArchiveDirectory))
                    throw new InvalidOperationException("The mailbox '" + mailbox + "' has no online archive.");
                return ArchiveDirectory;
            }
            string[] segments = uri.Split('/');
            if (!string.Equals(segments[0], mailbox, StringComparison.OrdinalIgnoreCase) || !Directory.Exists(MailboxDirectory))
                throw MailStore.NotFound(uri);
            string path = MailboxDirectory;
            for (int i = 1; i < segments.Length; i++)
            {
                string segment = segments[i];
                if (segment.Length == 0 || segment == "." || segment == ".." || segment.IndexOf('\\') >= 0 ||
                    (segment.StartsWith(".", StringComparison.Ordinal) && !(i == 1 && segment == MailStore.ArchiveDirectory)))
                    throw MailStore.NotFound(uri);
                string child = MailStore.ChildDirectory(path, segment);
                if (child != null)
                {
                    path = child;
                    continue;
                }
                string file = Path.Combine(path, segment);
                if (i == segments.Length - 1 && File.Exists(file) && MailStore.IsItemFile(file))
                {
                    isItem = true;
                    return file;
                }
                throw MailStore.NotFound(uri);
            }
            return path;
        }

        string ResolveFolder(string uri)
        {
            bool isItem;
            string path = Resolve(uri, out isItem);
            if (isItem)
                throw new InvalidOperationException("'" + uri + "' is an item, not a folder.");
            return path;
        }

        string ResolveItem(string uri)
        {
            bool isItem;
            string path = Resolve(uri, out isItem);
            if (!isItem)
                throw new InvalidOperationException("'" + uri + "' is a folder, not an item.");
            return path;
        }

        bool IsWellKnown(string path)
        {
            string parent = Path.GetDirectoryName(path);
            if (path == MailboxDirectory || path == ArchiveDirectory)
                return true;
            return (parent == MailboxDirectory || parent == ArchiveDirectory) &&
                   MailStore.WellKnownFolders.Any(w => string.Equals(w, Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
        }

        // ---- folders ----

        ExchangeFolderInfo FolderInfo(string dir)
        {
            return new ExchangeFolderInfo
            {
                DisplayName = Path.GetFileName(dir),
                Uri = ToUri(dir),
                TotalCount = MailStore.ItemNames(dir).Count
            };
        }

        public ExchangeFolderInfo GetFolderInfo(string folderUri)
        {
            return FolderInfo(ResolveFolder(folderUri));
        }

        public ExchangeFolderInfoCollection ListSubFolders(ExchangeFolderInfo folder)
        {
            if (folder == null || folder.Uri == null)
                throw new ArgumentNullException(nameof(folder));
            ExchangeFolderInfoCollection list = new ExchangeFolderInfoCollection();
            foreach (string dir in MailStore.MailFolders(ResolveFolder(folder.Uri)))
                list.Add(FolderInfo(dir));
            return list;
        }

        public string[] ListItems(string folder)
        {
            string dir = ResolveFolder(folder);
            return MailStore.ItemNames(dir).Select(n => ToUri(Path.Combine(dir, n))).ToArray();
        }

        public ExchangeMessagePageInfo ListMessagesByPage(string folder, int itemsPerPage)
        {
            if (itemsPerPage <= 0)
                throw new ArgumentOutOfRangeException(nameof(itemsPerPage));
            string dir = ResolveFolder(folder);
            return Page(dir, MailStore.ItemNames(dir), 0, itemsPerPage);
        }

        public ExchangeMessagePageInfo ListMessagesByPage(string folder, PageInfo pageInfo)
        {
            if (pageInfo == null)
                throw new ArgumentNullException(nameof(pageInfo));
            string dir = ResolveFolder(folder);
            IList<string> snapshot = pageInfo.Snapshot != null && pageInfo.FolderPath == dir ? pageInfo.Snapshot : MailStore.ItemNames(dir);
            return Page(dir, snapshot, Math.Max(0, pageInfo.PageOffset), pageInfo.ItemsPerPage > 0 ? pageInfo.ItemsPerPage : 1);
        }

        /// <summary>
        /// Pages run over the list of file names captured in PageInfo, not a live query to the
        /// server as in Aspose.Email. Files added later are not seen. A name deleted since the
        /// snapshot is skipped, so that page has fewer than itemsPerPage items. NextPage is set
        /// only while names remain after this page.
        /// </summary>
        ExchangeMessagePageInfo Page(string dir, IList<string> snapshot, int offset, int itemsPerPage)
        {
            ExchangeMessagePageInfo page = new ExchangeMessagePageInfo(dir, snapshot, offset, itemsPerPage);
            for (int i = offset; i < snapshot.Count && i < offset + itemsPerPage; i++)
            {
                string path = Path.Combine(dir, snapshot[i]);
                if (File.Exists(path))   // deleted since the snapshot: no longer listed
                    page.Items.Add(MessageInfo(path));
            }
            if (offset + itemsPerPage < snapshot.Count)
                page.NextPage = new PageInfo(dir, snapshot, offset + itemsPerPage, itemsPerPage);
            return page;
        }

        /// <summary>
        /// The info comes from the file, not from server properties as in Aspose.Email. .eml files
        /// are parsed as MIME, .ics files as an event or task, and any other extension as a vCard.
        /// If parsing throws FormatException, the subject stays empty and the date stays the file's
        /// last write time.
        /// </summary>
        ExchangeMessageInfo MessageInfo(string path)
        {
            ExchangeMessageInfo info = new ExchangeMessageInfo
            {
                UniqueUri = ToUri(path),
                Size = new FileInfo(path).Length,
                Subject = string.Empty,
                From = new MailAddressCollection(),
                To = new MailAddressCollection(),
                Attachments = new AttachmentCollection(),
                Date = File.GetLastWriteTime(path)
            };
            info.InternalDate = info.Date;
            string extension = MailStore.Extension(path);
            try
            {
                if (extension == ".eml")
                {
                    MimeMessage message = MailStore.LoadMessage(path);
                    info.MessageInfoType = MessageInfoType.Message;
                    info.Subject = message.Subject ?? string.Empty;
                    info.From = MailAddressCollection.From(message.From);
                    info.To = MailAddressCollection.From(message.To);
                    info.Date = info.InternalDate = MailStore.MessageDate(message, path);
                    info.IsRead = MailStore.IsRead(message.Headers);
                    info.Attachments = AttachmentCollection.From(message);
                }
                else if (extension == ".ics")
                {
                    CalendarItem item = CalendarItem.Load(path, "VEVENT", "VTODO");
                    bool task = item != null && item.Component == "VTODO";
                    info.MessageInfoType = task ? MessageInfoType.Task : MessageInfoType.Appointment;
                    info.IsRead = true;
                    if (item != null)
                    {
                        info.Subject = item.GetText("SUMMARY") ?? string.Empty;
                        DateTime date = item.GetDate("DTSTART");
                        if (date == DateTime.MinValue && task)
                            date = item.GetDate("DUE");
                        if (date != DateTime.MinValue)
                            info.Date = info.InternalDate = date;
                    }
                }
                else
                {
                    CalendarItem card = CalendarItem.Load(path, "VCARD");
                    info.MessageInfoType = MessageInfoType.Contact;
                    info.IsRead = true;
                    if (card != null)
                        info.Subject = card.GetText("FN") ?? string.Empty;
                }
            }
            catch (FormatException)
            {
                // An item that cannot be parsed is still listed, with its URI, size and file date.
            }
            return info;
        }

        // ---- items ----

        string ResolveMessage(string uri)
        {
            string path = ResolveItem(uri);
            if (MailStore.Extension(path) != ".eml")
                throw new InvalidOperationException("'" + uri + "' is not a mail message.");
            return path;
        }

        public MailMessage FetchMessage(string uri)
        {
            return new MailMessage(MailStore.LoadMessage(ResolveMessage(uri)));
        }

        public Appointment FetchAppointment(string uri)
        {
            string path = ResolveItem(uri);
            CalendarItem item = MailStore.Extension(path) == ".ics" ? CalendarItem.Load(path, "VEVENT") : null;
            if (item == null)
                throw new InvalidOperationException("'" + uri + "' is not an appointment.");
            return new Appointment(item);
        }

        public IList<MapiTask> FetchMapiTasks(IEnumerable<string> uris)
        {
            List<MapiTask> tasks = new List<MapiTask>();
            foreach (string uri in uris)
            {
                string path = ResolveItem(uri);
                CalendarItem item = MailStore.Extension(path) == ".ics" ? CalendarItem.Load(path, "VTODO") : null;
                if (item == null)
                    throw new InvalidOperationException("'" + uri + "' is not a task.");
                tasks.Add(new MapiTask(item));
            }
            return tasks;
        }

        /// <summary>
        /// Only DeletePermanently works here. MoveToDeletedItems throws, whereas Aspose.Email moves
        /// the item to Deleted Items.
        /// </summary>
        public void DeleteItem(string itemUri, DeletionOptions options)
        {
            if (options != DeletionOptions.DeletePermanently)
                throw new NotSupportedException("IEWSClient.DeleteItem with " + options);
            File.Delete(ResolveItem(itemUri));
        }

        /// <summary>
        /// Distinguished folders are refused first. With deletePermanently false this throws,
        /// rather than moving the folder to Deleted Items as Aspose.Email does.
        /// </summary>
        public void DeleteFolder(string folderUri, bool deletePermanently)
        {
            string dir = ResolveFolder(folderUri);
            if (IsWellKnown(dir))
                throw new InvalidOperationException("Distinguished folders cannot be deleted: '" + folderUri + "'.");
            if (!deletePermanently)
                throw new NotSupportedException("IEWSClient.DeleteFolder without deletePermanently");
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Instead of uploading to a server, this writes a new .eml file. Its name is the UTC time
        /// to the millisecond plus the first 12 hex digits of a new GUID. The returned value is the
        /// file's store-relative URI.
        /// </summary>
        public string AppendMessage(string folderUri, MailMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            string dir = ResolveFolder(folderUri);
            string path = Path.Combine(dir, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 12) + ".eml");
            MailStore.WriteMessage(message.Mime, path, false);
            return ToUri(path);
        }

        public void SetReadFlag(string messageUri, bool isRead)
        {
            // The file is rewritten only when the read flag actually changes.
            string path = ResolveMessage(messageUri);
            MimeMessage message = MailStore.LoadMessage(path);
            if (MailStore.IsRead(message.Headers) == isRead)
                return;
            MailStore.SetRead(message.Headers, isRead);
            MailStore.WriteMessage(message, path, true);
        }

        // ---- compile-only (target side of other saving options) ----

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            // CreateFolder and FolderExists throw here, whereas Aspose.Email creates or looks up
            // the folder on the server.
            throw new NotSupportedException("IEWSClient.CreateFolder");
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName, ExchangeFolderType folderType)
        {
            throw new NotSupportedException("IEWSClient.CreateFolder");
        }

        public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo)
        {
            throw new NotSupportedException("IEWSClient.FolderExists");
        }
    }
}
