/*
 * Builds a mailbox store on disk for the tests. Each instance creates a unique temporary root,
 * points the environment variable at it and writes numbered .eml files under root/mailbox/folder.
 * Message numbers run across the whole store, so file names and Message-IDs do not repeat within
 * one instance. Dispose deletes the tree.
 */
using System;
using System.IO;
using System.Linq;

namespace QuadeRio.Tests
{
    /// <summary>
    /// A mailbox store in a temporary folder (the folder EWS_STANDIN_ROOT names), filled with
    /// plain .eml files.
    /// </summary>
    public sealed class TestStore : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no dashes) keeps each store's root apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        private int messageCount;

        public TestStore()
        {
            Directory.CreateDirectory(Root);
            // The variable is process-wide, so the code under test sees the most recently
            // constructed store.
            Environment.SetEnvironmentVariable("EWS_STANDIN_ROOT", Root);
        }

        /// <summary>
        /// A store with alice's Inbox (3), Inbox/Projects (2), Deleted
        /// Items (30, every third with an attachment), Junk Email (4), Sent Items (1) and an
        /// archive folder (1).
        /// </summary>
        public static TestStore Alice()
        {
            TestStore store = new TestStore();
            store.AddMessages("alice@contoso.test", "Inbox", 3);
            store.AddMessages("alice@contoso.test", "Inbox/Projects", 2);
            // An even i gives an Invoice subject and an odd i a Newsletter. An i divisible by 3
            // (0, 3, …, 27) adds an attachment, so 10 of the 30 messages carry one.
            for (int i = 0; i < 30; i++)
                store.AddMessage("alice@contoso.test", "Deleted Items", (i % 2 == 0 ? "Invoice " : "Newsletter ") + i, i % 3 == 0);
            store.AddMessages("alice@contoso.test", "Junk Email", 4);
            store.AddMessages("alice@contoso.test", "Sent Items", 1);
            store.AddMessages("alice@contoso.test", ".archive/Old Mail", 1);
            return store;
        }

        public void AddMessages(string mailbox, string folder, int count)
        {
            for (int i = 0; i < count; i++)
                AddMessage(mailbox, folder, "Message " + i, false);
        }

        public string AddMessage(string mailbox, string folder, string subject, bool withAttachment)
        {
            string directory = Folder(mailbox, folder);
            Directory.CreateDirectory(directory);
            // The counter is incremented before use and padded to four digits, so the first file
            // is 0001.eml and names sort in creation order up to 9999.
            string path = Path.Combine(directory, (++messageCount).ToString("D4") + ".eml");
            string headers = "From: Bob <bob@fabrikam.test>\r\nTo: " + mailbox + "\r\nSubject: " + subject +
                "\r\nDate: Mon, 01 Jan 2024 10:00:00 +0000\r\nMessage-ID: <" + messageCount + "@fabrikam.test>\r\nMIME-Version: 1.0\r\n";
            if (withAttachment)
                File.WriteAllText(path, headers + "Content-Type: multipart/mixed; boundary=\"b\"\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nBody of " + subject +
                    "\r\n--b\r\nContent-Type: application/octet-stream; name=\"report.bin\"\r\nContent-Disposition: attachment; filename=\"report.bin\"\r\nContent-Transfer-Encoding: base64\r\n\r\nAAECAwQF\r\n--b--\r\n");
            else
                File.WriteAllText(path, headers + "Content-Type: text/plain\r\n\r\nBody of " + subject + "\r\n");
            return path;
        }

        public string Folder(string mailbox, string folder)
        {
            return Path.Combine(Root, mailbox, folder);
        }

        public string[] Messages(string mailbox, string folder)
        {
            string directory = Folder(mailbox, folder);
            // Thanks to the padded names, sorting by path gives creation order. A missing folder
            // yields an empty array rather than an exception.
            return Directory.Exists(directory) ? Directory.GetFiles(directory, "*.eml").OrderBy(path => path).ToArray() : new string[0];
        }

        public void Dispose()
        {
            try
            {
                // The deletion is recursive, and an IOException from it is ignored.
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
