// Stand-in for Aspose.Email: the parts no job of this configuration reaches — IMAP and POP3 clients
// (Aspose.Email.Clients.Imap / .Pop3, Proxy, SocksProxy, SecurityOptions), PST writing (Aspose.Email.Storage.Pst),
// MBOX writing (Aspose.Email.Storage.Mbox), XPS printing (Aspose.Email.Printing), and the namespaces the code only
// names in `using` lines.
// Compile-only, all of it: every method and the constructors that would open something (PersonalStorage.Create,
// MboxrdStorageWriter) throw NotSupportedException naming the member; constructors of clients keep nothing;
// properties only hold values; Dispose does nothing. Enum values are placeholders.
using System;
using System.Collections.Generic;
using Aspose.Email.Mapi;

namespace Aspose.Email.Clients
{
    [Flags]
    public enum SecurityOptions
    {
        None = 0,
        SSLExplicit = 1,
        SSLImplicit = 2,
        Auto = 4
    }

    public abstract class Proxy
    {
    }

    public class SocksProxy : Proxy
    {
        public SocksProxy(string address, int port)
        {
        }
    }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient : IDisposable
    {
        /// <summary>
        /// The arguments are dropped here. Aspose.Email keeps them as the client's host, port and
        /// login settings.
        /// </summary>
        public ImapClient(string host, int port, string username, string password)
        {
        }

        public Proxy Proxy { get; set; }
        public SecurityOptions SecurityOptions { get; set; }
        public int Timeout { get; set; }

        public string Delimiter
        {
            get { throw new NotSupportedException("ImapClient.Delimiter"); }
        }

        /// <summary>
        /// Every command of this client throws NotSupportedException here. In Aspose.Email these
        /// commands run against the IMAP server.
        /// </summary>
        public string AppendMessage(string folderName, MailMessage message) { throw new NotSupportedException("ImapClient.AppendMessage"); }
        public void CommitDeletes() { throw new NotSupportedException("ImapClient.CommitDeletes"); }
        public void CreateFolder(string folderName) { throw new NotSupportedException("ImapClient.CreateFolder"); }
        public void DeleteFolder(string folderName) { throw new NotSupportedException("ImapClient.DeleteFolder"); }
        public void DeleteMessage(string uniqueId) { throw new NotSupportedException("ImapClient.DeleteMessage"); }
        public bool ExistFolder(string folderName) { throw new NotSupportedException("ImapClient.ExistFolder"); }
        public MailMessage FetchMessage(string uniqueId) { throw new NotSupportedException("ImapClient.FetchMessage"); }
        public ImapFolderInfo GetFolderInfo(string folderName) { throw new NotSupportedException("ImapClient.GetFolderInfo"); }
        public ImapFolderInfoCollection ListFolders(bool recursive) { throw new NotSupportedException("ImapClient.ListFolders"); }
        public ImapFolderInfoCollection ListFolders(string parentFolder, bool recursive) { throw new NotSupportedException("ImapClient.ListFolders"); }
        public ImapPageInfo ListMessagesByPage(PageInfo pageInfo, PageSettings settings) { throw new NotSupportedException("ImapClient.ListMessagesByPage"); }
        public ImapPageInfo ListMessagesByPage(int itemsPerPage, PageSettings settings) { throw new NotSupportedException("ImapClient.ListMessagesByPage"); }
        public string MoveMessage(string uniqueId, string destinationFolder) { throw new NotSupportedException("ImapClient.MoveMessage"); }
        public void SelectFolder(string folderName) { throw new NotSupportedException("ImapClient.SelectFolder"); }

        /// <summary>
        /// Does nothing here, whereas Aspose.Email closes the client's connection.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ImapFolderInfo
    {
        public string Name { get; set; }
        public int TotalMessageCount { get; set; }
    }

    public class ImapFolderInfoCollection : List<ImapFolderInfo>
    {
    }

    public class ImapMessageInfo
    {
        public string UniqueId { get; set; }
        public string Subject { get; set; }
        public MailAddressCollection From { get; set; }
        public MailAddressCollection To { get; set; }
        public DateTime Date { get; set; }
        public DateTime InternalDate { get; set; }
        public bool IsRead { get; set; }
        public long Size { get; set; }
    }

    public class ImapMessageInfoCollection : List<ImapMessageInfo>
    {
    }

    public class ImapPageInfo : PageInfo
    {
        private ImapPageInfo() : base(null, null, 0, 0)
        {
        }

        public ImapMessageInfoCollection Items { get; } = new ImapMessageInfoCollection();
    }

    public class PageSettings
    {
        public bool AscendingSorting { get; set; }
    }
}

namespace Aspose.Email.Clients.Pop3
{
    public class Pop3Client : IDisposable
    {
        public Pop3Client(string host, int port, string username, string password)
        {
        }

        public Proxy Proxy { get; set; }
        public SecurityOptions SecurityOptions { get; set; }

        /// <summary>
        /// Throws here instead of querying the POP3 server for the mailbox details, as Aspose.Email
        /// does.
        /// </summary>
        public Pop3MailboxInfo GetMailboxInfo() { throw new NotSupportedException("Pop3Client.GetMailboxInfo"); }

        public void Dispose()
        {
        }
    }

    public class Pop3MailboxInfo
    {
        public int MessageCount { get; set; }
    }

    public class Pop3MessageInfo
    {
        public string Subject { get; set; }
        public MailAddressCollection From { get; set; }
        public MailAddressCollection To { get; set; }
        public DateTime Date { get; set; }
        public long Size { get; set; }
    }
}

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public enum StandardIpmFolder
    {
        Inbox,
        DeletedItems,
        Drafts,
        Outbox,
        SentItems
    }

    public class PersonalStorage : IDisposable
    {
        private PersonalStorage()
        {
        }

        /// <summary>
        /// Throws here. Aspose.Email creates a new PST file at the given path.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version) { throw new NotSupportedException("PersonalStorage.Create"); }
        public FolderInfo RootFolder { get { throw new NotSupportedException("PersonalStorage.RootFolder"); } }
        public MessageStore Store { get { throw new NotSupportedException("PersonalStorage.Store"); } }
        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder defaultFolder) { throw new NotSupportedException("PersonalStorage.CreatePredefinedFolder"); }
        public FolderInfo GetPredefinedFolder(StandardIpmFolder defaultFolder) { throw new NotSupportedException("PersonalStorage.GetPredefinedFolder"); }

        public void Dispose()
        {
        }
    }

    public class MessageStore
    {
        private MessageStore()
        {
        }

        public void ChangeDisplayName(string displayName) { throw new NotSupportedException("MessageStore.ChangeDisplayName"); }
    }

    public class FolderInfo
    {
        private FolderInfo()
        {
        }

        public void AddMessage(MapiMessage message) { throw new NotSupportedException("FolderInfo.AddMessage"); }
        public FolderInfo AddSubFolder(string name) { throw new NotSupportedException("FolderInfo.AddSubFolder"); }
        public FolderInfo AddSubFolder(string name, string containerClass) { throw new NotSupportedException("FolderInfo.AddSubFolder"); }
        public FolderInfo GetSubFolder(string name, bool ignoreCase) { throw new NotSupportedException("FolderInfo.GetSubFolder"); }
    }
}

namespace Aspose.Email.Storage.Mbox
{
    public class MboxrdStorageReader
    {
        private MboxrdStorageReader()
        {
        }
    }

    public class MboxrdStorageWriter : IDisposable
    {
        /// <summary>
        /// Throws here, so no MBOX file is ever opened, unlike Aspose.Email, which opens the file
        /// for writing.
        /// </summary>
        public MboxrdStorageWriter(string filePath, bool leaveOpen)
        {
            throw new NotSupportedException("MboxrdStorageWriter(string, bool)");
        }

        public void WriteMessage(MailMessage message) { throw new NotSupportedException("MboxrdStorageWriter.WriteMessage"); }

        public void Dispose()
        {
        }
    }
}

namespace Aspose.Email.Printing
{
    public enum MessageFormattingFlags
    {
        None
    }

    public enum PrintFormat
    {
        Xps
    }

    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        public void Print(MailMessage message, string fileName, PrintFormat format) { throw new NotSupportedException("MailPrinter.Print"); }
    }
}

// Namespaces the program only imports. A namespace exists in a referenced assembly only through a type in it,
// hence one internal marker type each (nothing uses them).
namespace Aspose.Email.AutoDiscover { internal static class NamespaceMarker { } }
namespace Aspose.Email.Charset { internal static class NamespaceMarker { } }
namespace Aspose.Email.Clients.Exchange.WebService.Data { internal static class NamespaceMarker { } }
namespace Aspose.Email.Clients.Exchange.WebService.Schema { internal static class NamespaceMarker { } }
namespace Aspose.Email.Clients.Outlook { internal static class NamespaceMarker { } }
namespace Aspose.Email.Clients.Smtp { internal static class NamespaceMarker { } }
namespace Aspose.Email.Imap { internal static class NamespaceMarker { } }
namespace Aspose.Email.Outlook.Pst { internal static class NamespaceMarker { } }
namespace Aspose.Email.Storage { internal static class NamespaceMarker { } }
