// Stand-in for Aspose.Email: the Exchange data types (Aspose.Email.Clients.Exchange), PageInfo and
// OAuthNetworkCredential, as the EWS client stand-in (EwsClient.cs) fills them from the mailbox store.
// All members work (they are values read from the store). Enum values not named by the code are placeholders.
// Compile-only: none (ExchangeFolderType / WellKnownFolderType are only passed to compile-only members).
using System;
using System.Collections.Generic;
using System.Net;

namespace Aspose.Email
{
    /// <summary>
    /// One page of a listing. The stand-in's pages walk a snapshot of the folder's item file names taken by the first
    /// ListMessagesByPage(folder, itemsPerPage) call, so items deleted or appended during the walk neither shift nor
    /// repeat the following pages. NextPage is one stored object, so a PageOffset set on it is kept.
    /// </summary>
    public class PageInfo
    {
        internal PageInfo(string folderPath, IList<string> snapshot, int offset, int itemsPerPage)
        {
            FolderPath = folderPath;
            Snapshot = snapshot;
            PageOffset = offset;
            ItemsPerPage = itemsPerPage;
        }

        internal string FolderPath { get; }
        internal IList<string> Snapshot { get; }

        public int PageOffset { get; set; }
        internal int ItemsPerPage { get; }
        public PageInfo NextPage { get; internal set; }
    }
}

namespace Aspose.Email.Clients
{
    /// <summary>An OAuth 2 access token as credentials. The EWS stand-in reads the token as the account's address.</summary>
    public class OAuthNetworkCredential : NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken) : base(string.Empty, accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }
}

namespace Aspose.Email.Clients.Exchange
{
    public enum DeletionOptions
    {
        DeletePermanently,
        MoveToDeletedItems
    }

    public enum ExchangeFolderType
    {
        Mail,
        Appointment,
        Contact,
        Task,
        Note,
        Journal
    }

    public enum MessageInfoType
    {
        Message,
        Appointment,
        Contact,
        Task
    }

    public enum WellKnownFolderType
    {
        ArchiveMsgFolderRoot
    }

    public class ExchangeFolderInfo
    {
        public ExchangeFolderInfo() { }

        public string DisplayName { get; internal set; }
        /// <summary>Store URI: "&lt;address&gt;/Inbox/Projects".</summary>
        public string Uri { get; internal set; }
        /// <summary>Number of item files (.eml, .ics, .vcf) directly in the folder.</summary>
        public int TotalCount { get; internal set; }
    }

    public class ExchangeFolderInfoCollection : List<ExchangeFolderInfo>
    {
    }

    public class ExchangeMailbox
    {
        internal ExchangeMailbox(string displayName, MailAddress address)
        {
            DisplayName = displayName;
            EmailAddresses = new MailAddressCollection { address };
        }

        public string DisplayName { get; }
        public MailAddressCollection EmailAddresses { get; }
    }

    /// <summary>
    /// The URIs of a mailbox: RootUri = "&lt;address&gt;", the others "&lt;address&gt;/&lt;folder&gt;" for the folder of the usual
    /// English name directly under the mailbox (matched case-insensitively; the URI is given even when it is missing).
    /// </summary>
    public class ExchangeMailboxInfo
    {
        public string RootUri { get; internal set; }
        public string InboxUri { get; internal set; }
        public string DeletedItemsUri { get; internal set; }
        public string SentItemsUri { get; internal set; }
        public string DraftsUri { get; internal set; }
        public string OutboxUri { get; internal set; }
        public string CalendarUri { get; internal set; }
        public string ContactsUri { get; internal set; }
        public string TasksUri { get; internal set; }
        public string NotesUri { get; internal set; }
        public string JournalUri { get; internal set; }
    }

    public class ExchangeMessageInfo
    {
        internal ExchangeMessageInfo() { }

        /// <summary>Store URI of the item: "&lt;address&gt;/Inbox/a1.eml".</summary>
        public string UniqueUri { get; internal set; }
        public MessageInfoType MessageInfoType { get; internal set; }
        public string Subject { get; internal set; }
        public MailAddressCollection From { get; internal set; }
        public MailAddressCollection To { get; internal set; }
        /// <summary>The Date header (local time); the file's write time when the header is missing.</summary>
        public DateTime Date { get; internal set; }
        public DateTime InternalDate { get; internal set; }
        /// <summary>File length in bytes.</summary>
        public long Size { get; internal set; }
        public bool IsRead { get; internal set; }
        public AttachmentCollection Attachments { get; internal set; }
    }

    public class ExchangeMessageInfoCollection : List<ExchangeMessageInfo>
    {
    }

    public class ExchangeMessagePageInfo : PageInfo
    {
        internal ExchangeMessagePageInfo(string folderPath, IList<string> snapshot, int offset, int itemsPerPage)
            : base(folderPath, snapshot, offset, itemsPerPage)
        {
        }

        public ExchangeMessageInfoCollection Items { get; } = new ExchangeMessageInfoCollection();
    }
}
