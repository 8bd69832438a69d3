// Stand-in for Chilkat .NET (Chilkat Software), not served here: only the types and members that src/ calls, written
// from the callers. In this program's configuration (Office 365 source, delete job) no job reaches Chilkat, so every
// member is compile-only: methods throw NotSupportedException naming the member, properties are plain
// auto-properties. Crypt2, JsonObject, Global, AuthAzureAD, HttpRequest, JsonArray and FileAccess are empty: they
// exist only for the unused `using` aliases of Wizard.ImapOption.cs.
using System;

namespace Chilkat
{
    public class Imap
    {
        public Imap() { }
        public bool Ssl { get; set; }
        public int Port { get; set; }
        public bool PeekMode { get; set; }
        /// <summary>
        /// Stays 0 here unless something sets it, whereas Chilkat's NumMessages is read-only and
        /// reports the message count of the mailbox that SelectMailbox selected.
        /// </summary>
        public int NumMessages { get; set; }
        public string SeparatorChar { get; set; }
        public bool UnlockComponent(string unlockCode) => throw new NotSupportedException("Imap.UnlockComponent");
        /// <summary>
        /// Chilkat reports a failed connect, login or other call by returning false, with details
        /// in LastErrorText; this stub throws on every call instead, so a caller's check for false
        /// is never reached.
        /// </summary>
        public bool Connect(string domainName) => throw new NotSupportedException("Imap.Connect");
        public bool Login(string loginName, string password) => throw new NotSupportedException("Imap.Login");
        public bool Disconnect() => throw new NotSupportedException("Imap.Disconnect");
        public Mailboxes ListMailboxes(string reference, string wildcardedMailbox) => throw new NotSupportedException("Imap.ListMailboxes");
        public bool SelectMailbox(string mailbox) => throw new NotSupportedException("Imap.SelectMailbox");
        public bool CreateMailbox(string mailbox) => throw new NotSupportedException("Imap.CreateMailbox");
        public bool DeleteMailbox(string mailbox) => throw new NotSupportedException("Imap.DeleteMailbox");
        public Email FetchSingle(int msgId, bool bUid) => throw new NotSupportedException("Imap.FetchSingle");
        public int GetMailFlag(Email email, string flagName) => throw new NotSupportedException("Imap.GetMailFlag");
        public bool AppendMail(string mailbox, Email email) => throw new NotSupportedException("Imap.AppendMail");
    }

    public class Mailboxes
    {
        public int Count { get; set; }
        public string GetName(int index) => throw new NotSupportedException("Mailboxes.GetName");
    }

    public class Email
    {
        public Email() { }
        public string Subject { get; set; }
        public string From { get; set; }
        public string FromName { get; set; }
        public string FromAddress { get; set; }
        public int NumTo { get; set; }
        public DateTime EmailDate { get; set; }
        public int Size { get; set; }
        public string GetToName(int index) => throw new NotSupportedException("Email.GetToName");
        public string GetToAddr(int index) => throw new NotSupportedException("Email.GetToAddr");
        public bool LoadEml(string mimePath) => throw new NotSupportedException("Email.LoadEml");
        public bool SaveEml(string emlPath) => throw new NotSupportedException("Email.SaveEml");
    }

    public class Zip
    {
        public Zip() { }
        public bool UnlockComponent(string regCode) => throw new NotSupportedException("Zip.UnlockComponent");
        public bool NewZip(string zipFilePath) => throw new NotSupportedException("Zip.NewZip");
        public bool AppendFiles(string filePattern, bool recurse) => throw new NotSupportedException("Zip.AppendFiles");
        public bool WriteZipAndClose() => throw new NotSupportedException("Zip.WriteZipAndClose");
    }

    public class Tar
    {
        public Tar() { }
        public string WriteFormat { get; set; }
        public bool UnlockComponent(string unlockCode) => throw new NotSupportedException("Tar.UnlockComponent");
        public bool AddDirRoot(string dirPath) => throw new NotSupportedException("Tar.AddDirRoot");
        public bool WriteTarGz(string gzPath) => throw new NotSupportedException("Tar.WriteTarGz");
    }

    public class Crypt2 { }
    public class JsonObject { }
    public class Global { }
    public class AuthAzureAD { }
    public class HttpRequest { }
    public class JsonArray { }
    public class FileAccess { }
}
