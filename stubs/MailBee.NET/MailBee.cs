// Stand-in for MailBee.NET Objects (AfterLogic), not served here: only the types and members that src/ calls, written
// from the callers. In this program's configuration (Office 365 source, delete job) no job reaches MailBee, so every
// member is compile-only: methods throw NotSupportedException naming the member, properties are plain auto-properties.
// The one member set at start-up, Global.LicenseKey (Wizard.MessageStatus.cs ReadEncodedLicenceRead), only stores the value.
using System;
using System.Collections;

namespace MailBee
{
    public static class Global
    {
        public static string LicenseKey { get; set; }
    }
}

namespace MailBee.Proxy
{
    public enum ProxyProtocol { Http, Socks5 }

    public class ProxyServerConfig
    {
        public string Name { get; set; }
        public int Port { get; set; }
        public ProxyProtocol Protocol { get; set; }
    }
}

namespace MailBee.ImapMail
{
    using MailBee.Mime;
    using MailBee.Proxy;

    public class Imap : IDisposable
    {
        public Imap() { }
        public ProxyServerConfig Proxy { get; set; }
        public bool IsConnected { get; set; }
        public int MessageCount { get; set; }
        public bool Connect(string serverName, int port) => throw new NotSupportedException("Imap.Connect");
        public bool Login(string accountName, string password) => throw new NotSupportedException("Imap.Login");
        public bool Disconnect() => throw new NotSupportedException("Imap.Disconnect");
        public void Close() => throw new NotSupportedException("Imap.Close");
        /// <summary>
        /// Here Dispose throws NotSupportedException, so leaving a using block around an Imap
        /// throws. The library's Dispose releases the connection and does not throw.
        /// </summary>
        public void Dispose() => throw new NotSupportedException("Imap.Dispose");
        public bool CreateFolder(string folderName) => throw new NotSupportedException("Imap.CreateFolder");
        public bool DeleteFolder(string folderName) => throw new NotSupportedException("Imap.DeleteFolder");
        public bool SelectFolder(string folderName) => throw new NotSupportedException("Imap.SelectFolder");
        public FolderCollection DownloadFolders() => throw new NotSupportedException("Imap.DownloadFolders");
        public FolderCollection DownloadFolders(bool subscribedOnly, string folderName, string pattern) => throw new NotSupportedException("Imap.DownloadFolders");
        public Folder GetSpecialFolder(FolderCollection folders, FolderFlags flag) => throw new NotSupportedException("Imap.GetSpecialFolder");
        public object Search(bool returnUids, string searchCondition, string charset) => throw new NotSupportedException("Imap.Search");
        public MailMessage DownloadEntireMessage(long index, bool indexIsUid) => throw new NotSupportedException("Imap.DownloadEntireMessage");
        public EnvelopeCollection DownloadEnvelopes(string messageIndexSet, bool indexIsUid) => throw new NotSupportedException("Imap.DownloadEnvelopes");
        public bool MoveMessages(string messageIndexSet, bool indexIsUid, string targetFolderName) => throw new NotSupportedException("Imap.MoveMessages");
        public bool DeleteMessages(string messageIndexSet, bool indexIsUid) => throw new NotSupportedException("Imap.DeleteMessages");
        public bool SetMessageFlags(string messageIndexSet, bool indexIsUid, SystemMessageFlags systemFlags, MessageFlagAction action) => throw new NotSupportedException("Imap.SetMessageFlags");
        public bool Expunge() => throw new NotSupportedException("Imap.Expunge");
        public bool UploadMessage(MailMessage msg, string folderName, string flags, DateTime dateTime) => throw new NotSupportedException("Imap.UploadMessage");
    }

    public static class ImapUtils
    {
        public static string GetImapDateString(DateTime date) => throw new NotSupportedException("ImapUtils.GetImapDateString");
        public static string ToQuotedString(string str) => throw new NotSupportedException("ImapUtils.ToQuotedString");
    }

    public class Folder
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string Delimiter { get; set; }
    }

    public class FolderCollection : IEnumerable
    {
        public int Count { get; set; }
        public IEnumerator GetEnumerator() => throw new NotSupportedException("FolderCollection.GetEnumerator");
    }

    [Flags]
    public enum FolderFlags { Trash = 1 }

    [Flags]
    public enum SystemMessageFlags { Seen = 1, Deleted = 2 }

    public enum MessageFlagAction { Add }

    public class MessageFlagSet
    {
        public static string SystemFlagsToString(SystemMessageFlags flags) => throw new NotSupportedException("MessageFlagSet.SystemFlagsToString");
    }

    public class Envelope
    {
        public MessageFlagSet Flags { get; set; }
    }

    public class EnvelopeCollection
    {
        public Envelope this[int index] => throw new NotSupportedException("EnvelopeCollection[int]");
    }

    public class MessageNumberCollection
    {
        public int Count { get; set; }
        public int this[int index] => throw new NotSupportedException("MessageNumberCollection[int]");
    }

    public class UidCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() => throw new NotSupportedException("UidCollection.GetEnumerator");
    }
}

namespace MailBee.Mime
{
    public class MailMessage
    {
        public MailMessage() { }
        public string Subject { get; set; }
        public string MessageID { get; set; }
        public EmailAddress From { get; set; }
        public EmailAddressCollection To { get; set; }
        public DateTime Date { get; set; }
        public int Size { get; set; }
        public bool HasAttachments { get; set; }
        public AttachmentCollection Attachments { get; set; }
        public bool LoadMessage(string filename) => throw new NotSupportedException("MailMessage.LoadMessage");
    }

    public class EmailAddress
    {
        public string DisplayName { get; set; }
        public string Email { get; set; }
    }

    public class EmailAddressCollection
    {
        public int Count { get; set; }
        public EmailAddress this[int index] => throw new NotSupportedException("EmailAddressCollection[int]");
    }

    public class Attachment
    {
        public string Filename { get; set; }
        public int Size { get; set; }
    }

    public class AttachmentCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() => throw new NotSupportedException("AttachmentCollection.GetEnumerator");
        public void Remove(string filename) => throw new NotSupportedException("AttachmentCollection.Remove");
        public void Clear() => throw new NotSupportedException("AttachmentCollection.Clear");
    }
}

namespace MailBee.Pop3Mail
{
    using MailBee.Proxy;

    public class Pop3
    {
        public Pop3() { }
        public ProxyServerConfig Proxy { get; set; }
        public int InboxMessageCount { get; set; }
        public bool Connect(string serverName, int port) => throw new NotSupportedException("Pop3.Connect");
        public bool Login(string accountName, string password) => throw new NotSupportedException("Pop3.Login");
        public bool Disconnect() => throw new NotSupportedException("Pop3.Disconnect");
    }
}

namespace MailBee.SmtpMail
{
    // Wizard.LicenceAndMessageFilters.cs imports this namespace and uses nothing from it; a namespace exists in an
    // assembly only through a type, so this internal placeholder is all it holds.
    internal static class NamespacePlaceholder { }
}
