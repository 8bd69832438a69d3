/*
 * Exercises the wizard's delete run on the file-backed mailbox from TestStore.Alice through
 * WizardHarness. Each test checks folders in the tree, ticks filter check boxes and clicks the
 * Delete button. It then inspects the files left in the store, the message boxes shown, the
 * progress labels and the lines appended to SavingLog.txt. The constructor puts a recording
 * xdg-open first on PATH and Dispose restores PATH, so the log the wizard opens at the end is only
 * noted in a file. Store assertions come after DeleteAndWait, which waits for the final message
 * and for the worker thread to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>
    /// The Start ("Delete") button on the mailbox of TestStore.Alice. A logging xdg-open comes
    /// first on PATH, so the Explorer stand-in hands it the path and nothing is opened.
    /// </summary>
    public sealed class DeleteTests : IDisposable
    {
        private const string Alice = "alice@contoso.test";
        /// <summary>
        /// The trial notice's fixed opening; tests match it with StartsWith because the message
        /// goes on after it.
        /// </summary>
        private const string Trial = "Trial version of LanvoTro EmailRaser Wizard will delete only first 25 Email Messages";
        /// <summary>
        /// A GUID in "N" format (32 hex digits) gives each test instance its own directory, so
        /// instances never share the "opened" record.
        /// </summary>
        private readonly string fakeBin = Path.Combine(Path.GetTempPath(), "xdg-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read when the instance is created, before the constructor changes PATH, so Dispose can
        /// put back the value it found.
        /// </summary>
        private readonly string originalPath = Environment.GetEnvironmentVariable("PATH");

        public DeleteTests()
        {
            Directory.CreateDirectory(fakeBin);
            // The script appends its first argument, quoted so paths with spaces stay whole, as
            // one line of the "opened" file.
            File.WriteAllText(Path.Combine(fakeBin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + Path.Combine(fakeBin, "opened") + "\"\n");
            // WaitForExit makes sure the script is executable before any run can look it up on
            // PATH.
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(fakeBin, "xdg-open") + "\"").WaitForExit();
            // Prepended, so this xdg-open is found before any system one.
            Environment.SetEnvironmentVariable("PATH", fakeBin + ":" + originalPath);
            // BROWSER names the shell's true command, which exits without doing anything.
            Environment.SetEnvironmentVariable("BROWSER", "true");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", originalPath);
            Directory.Delete(fakeBin, true);
        }

        /// <summary>
        /// An empty array until the script has run once, so callers can poll its length.
        /// </summary>
        private string[] Opened()
        {
            string file = Path.Combine(fakeBin, "opened");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        /// <summary>The log file as the wizard names it.</summary>
        private static string LogFile(WizardHarness harness)
        {
            // Joined with a backslash rather than Path.Combine, so the string is exactly the one
            // the wizard builds.
            return harness.Get<string>("strInstallationPath") + @"\SavingLog.txt";
        }

        private static long LogLength(WizardHarness harness)
        {
            // Zero when no log exists yet, so LogSince then reads the whole file the run creates.
            return File.Exists(LogFile(harness)) ? new FileInfo(LogFile(harness)).Length : 0;
        }

        /// <summary>The lines the run appended to the log (other runs may write to it too, or start it anew).</summary>
        private static List<string> LogSince(WizardHarness harness, long start)
        {
            // FileShare.ReadWrite lets the log be opened while the wizard may still hold it open
            // for writing.
            using (FileStream stream = new FileStream(LogFile(harness), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // If the log is now shorter than the saved offset, it was started anew, so reading
                // begins at 0. For example, an offset of 100 with a 40-byte file reads from 0.
                stream.Position = start <= stream.Length ? start : 0;
                // Splitting on '\n' and trimming '\r' gives the same lines whether the wizard
                // wrote LF or CRLF endings.
                return new StreamReader(stream).ReadToEnd().Split('\n').Select(line => line.TrimEnd('\r')).ToList();
            }
        }

        /// <summary>
        /// Lines must match whole, and each search starts where the previous match was found. With
        /// lines [a, x, b], expecting a then b finds a at 0 and b at 2, while b then a fails.
        /// </summary>
        private static void AssertInOrder(List<string> lines, params string[] expected)
        {
            int at = 0;
            foreach (string line in expected)
            {
                at = lines.IndexOf(line, at);
                Assert.True(at >= 0, "the log lacks \"" + line + "\" in its place:\n" + string.Join("\n", lines));
            }
        }

        private static TreeNode Folder(WizardHarness harness, TreeView tree, string name)
        {
            // Only children of the first root node are searched. Requiring name + " (" matches the
            // folder's own label, such as "Deleted Items (30)", and not a longer name with the
            // same start. First throws if nothing matches.
            return harness.Ui(() => tree.Nodes[0].Nodes.Cast<TreeNode>().First(node => node.Text.StartsWith(name + " (")));
        }

        private static void Tick(WizardHarness harness, string checkBox)
        {
            harness.Ui(() => harness.Get<CheckBox>(checkBox).Checked = true);
        }

        /// <summary>
        /// Clicks the Delete/Stop button (the harness answers Yes) and waits for the run's message and its end.
        /// </summary>
        private static void DeleteAndWait(WizardHarness harness, string ending = "Deleting Email Messages completed successfully.")
        {
            harness.Click("buttonConvert");
            harness.WaitForMessage(ending);
            // The button reverting to "Delete" and the worker thread ending mean the run has
            // finished, so the store is no longer changing when the test reads it.
            WizardHarness.WaitUntil(() => harness.Ui(() => harness.Get<Button>("buttonConvert").Text) == "Delete" && !harness.Get<Thread>("thread").IsAlive, "the run to end");
        }

        [Fact]
        public void StartOnDeletedItemsDeletesTheFirst25WithProgressLogAndTrialNotice()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                TreeView tree = harness.SignInAndLoadFolders(Alice);
                List<string> progress = new List<string>();
                harness.Ui(() =>
                {
                    // Every text the two progress labels take during the run is recorded, so
                    // intermediate values can be asserted afterwards.
                    harness.Get<Label>("labelMessagesConverted").TextChanged += (sender, e) => progress.Add(((Label)sender).Text);
                    harness.Get<Label>("MailsConvertedCount").TextChanged += (sender, e) => progress.Add(((Label)sender).Text);
                });
                harness.Ui(() => Folder(harness, tree, "Deleted Items").Checked = true);
                // Taken before the run, so only this run's log lines are checked.
                long logStart = LogLength(harness);

                DeleteAndWait(harness);

                string[] left = store.Messages(Alice, "Deleted Items").Select(Path.GetFileName).ToArray();
                // Deleted Items holds 30 messages, and the trial deletes the first 25, so only the
                // five last-named files remain.
                Assert.Equal(new[] { "0031.eml", "0032.eml", "0033.eml", "0034.eml", "0035.eml" }, left);
                // Folders that were not checked keep all their messages.
                Assert.Equal(3, store.Messages(Alice, "Inbox").Length);
                Assert.Equal(4, store.Messages(Alice, "Junk Email").Length);
                Assert.Equal(new[] {
                    "Warning : Email Messages or Attachments once deleted cannot be retrieved back. Are you sure you want to continue.",
                    "Deleting Email Messages completed successfully." }, harness.Messages.Take(2));
                // The trial notice follows the completion message as a third message box.
                Assert.StartsWith(Trial, harness.Messages[2]);
                Assert.Contains("Office365\\Deleted Items : 25 Messages Read", progress);
                Assert.Contains("Messages Deleted : 25", progress);
                AssertInOrder(LogSince(harness, logStart), "Selected Source : " + Alice, "Folder Path : Office365\\Deleted Items",
                    "Items deleted : 25", "Status : Deleting Email Messages erasing completed successfully");
                WizardHarness.WaitUntil(() => Opened().Length > 0, "Explorer to open the log");
                string opened = Assert.Single(Opened());
                Assert.EndsWith("SavingLog.txt", opened);
                Assert.True(File.Exists(opened));
            }
        }

        [Fact]
        public void StartWithOnlyTheInboxCheckedInTheTrialDeletesNothingAndSaysWhy()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                TreeView tree = harness.SignInAndLoadFolders(Alice);
                harness.Ui(() => Folder(harness, tree, "Inbox").Checked = true);

                harness.Click("buttonConvert");

                // The Inbox alone is refused in the trial. The notice is the only message, with no
                // deletion warning before it, and neither the Inbox nor its Projects subfolder
                // loses a message.
                Assert.StartsWith(Trial, Assert.Single(harness.Messages));
                Assert.Equal(3, store.Messages(Alice, "Inbox").Length);
                Assert.Equal(2, store.Messages(Alice, "Inbox/Projects").Length);
                Assert.Equal("Delete", harness.Ui(() => harness.Get<Button>("buttonConvert").Text));
            }
        }

        [Fact]
        public void ASubjectFilterDeletesOnlyTheMatchingMessages()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                TreeView tree = harness.SignInAndLoadFolders(Alice);
                harness.Ui(() => Folder(harness, tree, "Deleted Items").Checked = true);
                // Ticking checkBoxBackup opens the advanced settings, where the subject check box
                // is ticked.
                Tick(harness, "checkBoxBackup");
                Tick(harness, "checkBoxSubject");
                // Upper case still matches the "Invoice" subjects, so the subject comparison
                // ignores case.
                harness.Ui(() => harness.Get<TextBox>("textBoxSubject").Text = "INVOICE");

                DeleteAndWait(harness);

                string[] left = store.Messages(Alice, "Deleted Items");
                // 15 of the 30 messages are Invoice ones, below the trial limit of 25, so all of
                // them go and the 15 Newsletter ones stay.
                Assert.Equal(15, left.Length);
                Assert.All(left, file => Assert.Contains("Subject: Newsletter ", File.ReadAllText(file)));
            }
        }

        [Fact]
        public void TheAttachmentFilterLeavesTheMessagesWithoutTheirAttachments()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                TreeView tree = harness.SignInAndLoadFolders(Alice);
                harness.Ui(() => Folder(harness, tree, "Deleted Items").Checked = true);
                Tick(harness, "checkBoxBackup");
                Tick(harness, "checkBoxAttachments");

                DeleteAndWait(harness);

                // CRLF is turned into LF so the "\n" searches below work whatever line ending the
                // rewritten files use.
                string[] texts = store.Messages(Alice, "Deleted Items").Select(file => File.ReadAllText(file).Replace("\r\n", "\n")).ToArray();
                // Stripping attachments keeps every message, so all 30 are still there.
                Assert.Equal(30, texts.Length);
                Assert.DoesNotContain(texts, text => text.Contains("report.bin"));
                // Every third message, starting at 0, is checked. Even numbers are Invoice and odd
                // ones Newsletter, and each Message-ID is the number plus 6. The trailing "\n" on
                // the subject makes sure exactly one file matches.
                for (int i = 0; i < 30; i += 3)
                {
                    string subject = (i % 2 == 0 ? "Invoice " : "Newsletter ") + i;
                    string stripped = Assert.Single(texts, text => text.Contains("Subject: " + subject + "\n"));
                    Assert.Contains("From: Bob <bob@fabrikam.test>", stripped);
                    Assert.Contains("Message-ID: <" + (i + 6) + "@fabrikam.test>", stripped);
                    Assert.Contains("Body of " + subject, stripped);
                }
            }
        }

        [Fact]
        public void QuickModeRemovesACheckedSubfolderWholeAndEmptiesDeletedItemsItemByItem()
        {
            using (TestStore store = TestStore.Alice())
            {
                // A subfolder under Deleted Items, so quick mode has a checked child folder to
                // remove whole.
                store.AddMessages(Alice, "Deleted Items/Old", 2);
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Ui(() => Folder(harness, tree, "Deleted Items").Checked = true);
                    Tick(harness, "checkBoxQuickMode");
                    long logStart = LogLength(harness);

                    DeleteAndWait(harness);

                    // The subfolder's directory is gone entirely, while the parent still loses
                    // only the trial's 25 of its 30 messages, one by one.
                    Assert.False(Directory.Exists(store.Folder(Alice, "Deleted Items/Old")));
                    Assert.Equal(5, store.Messages(Alice, "Deleted Items").Length);
                    // Deleted Items is logged first and its subfolder after.
                    AssertInOrder(LogSince(harness, logStart), "Folder Path : Office365\\Deleted Items", "Items deleted : 25",
                        "Folder Path : Office365\\Deleted Items\\Old");
                }
            }
        }

        [Fact]
        public void StopAsksAndEndsTheRunAborted()
        {
            using (TestStore store = TestStore.Alice())
            {
                // 300 messages keep the run busy long enough for Stop to be clicked while it is
                // still deleting.
                store.AddMessages(Alice, "Sent Items", 300);
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Set("blDemo", false);
                    harness.Ui(() => Folder(harness, tree, "Sent Items").Checked = true);
                    Label deleted = harness.Get<Label>("labelMessagesConverted");
                    long logStart = LogLength(harness);
                    harness.Click("buttonConvert");
                    // The button only shows Stop during a run, so this waits until deletions have
                    // begun.
                    WizardHarness.WaitUntil(() => harness.Ui(() => deleted.Visible && deleted.Text.StartsWith("Messages Deleted : ")), "the first deletion");
                    Assert.Equal("Stop", harness.Ui(() => harness.Get<Button>("buttonConvert").Text));

                    DeleteAndWait(harness, "Deleting Email Messages aborted.");

                    Assert.Equal("Are you sure you want to stop ?", harness.Messages[1]);
                    // There are exactly three messages: the start warning, the stop question and
                    // the aborted message.
                    Assert.Equal(3, harness.Messages.Count);
                    // At least one message is left, so the run ended before the folder was
                    // emptied.
                    Assert.InRange(store.Messages(Alice, "Sent Items").Length, 1, 300);
                    AssertInOrder(LogSince(harness, logStart), "Status : Deleting Email Messages erasing aborted");
                }
            }
        }

        /// <summary>
        /// Writes one .ics item (a VEVENT appointment or a VTODO task) dated on the given day. The mailbox gets
        /// the Calendar, Contacts and Tasks folders that every Exchange mailbox has.
        /// </summary>
        private static string AddCalendarItem(TestStore store, string folder, string name, string component, string day)
        {
            // Created empty on every call; creating an existing directory again does nothing.
            foreach (string standard in new[] { "Calendar", "Contacts", "Tasks" })
                Directory.CreateDirectory(store.Folder(Alice, standard));
            string directory = store.Folder(Alice, folder);
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, name + ".ics");
            // The DTSTART line is at 09:00 on the day, and a VTODO gets DUE where a VEVENT gets
            // DTEND, both at 10:00. For example, "VTODO" and "20240601" give DUE:20240601T100000.
            File.WriteAllText(path, "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:" + component + "\r\nUID:" + name + "@contoso.test\r\nSUMMARY:" + name +
                "\r\nDTSTART:" + day + "T090000\r\n" + (component == "VTODO" ? "DUE:" : "DTEND:") + day + "T100000\r\nEND:" + component + "\r\nEND:VCALENDAR\r\n");
            return path;
        }

        /// <summary>Writes one message with an attachment of the given size.</summary>
        private static string AddMessageWithAttachment(TestStore store, string folder, string name, int size)
        {
            string directory = store.Folder(Alice, folder);
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, name + ".eml");
            // The message is multipart/mixed with boundary "b": a text part "Body of " + name,
            // then name.bin. The attachment is size zero bytes in base64 with line breaks; a size
            // of 6 gives "AAAAAAAA".
            File.WriteAllText(path, "From: Bob <bob@fabrikam.test>\r\nTo: " + Alice + "\r\nSubject: " + name + "\r\nDate: Mon, 01 Jan 2024 10:00:00 +0000\r\n" +
                "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"b\"\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nBody of " + name +
                "\r\n--b\r\nContent-Type: application/octet-stream; name=\"" + name + ".bin\"\r\nContent-Disposition: attachment; filename=\"" + name +
                ".bin\"\r\nContent-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(new byte[size], Base64FormattingOptions.InsertLineBreaks) + "\r\n--b--\r\n");
            return path;
        }

        [Fact]
        public void AnAppointmentRemovedElsewhereAtTheEndOfAFolderDoesNotKeepTheRunGoing()
        {
            using (TestStore store = TestStore.Alice())
            {
                // Five appointments go into Trash, and the paths are kept so the handler below can
                // remove the fifth.
                string[] appointments = Enumerable.Range(1, 5).Select(i => AddCalendarItem(store, "Trash", "Meeting " + i, "VEVENT", "20240601")).ToArray();
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    List<string> progress = new List<string>();
                    // The last appointment goes (deleted by another client) just before the run deletes it.
                    harness.Ui(() => harness.Get<Label>("labelMessagesConverted").TextChanged += (sender, e) =>
                    {
                        progress.Add(((Label)sender).Text);
                        // The label reads 5 while the fifth item is being taken up, before it is
                        // deleted. The log's "Items deleted : 4" below bears this out.
                        if (((Label)sender).Text == "Messages Deleted : 5")
                            File.Delete(appointments[4]);
                    });
                    harness.Ui(() => Folder(harness, tree, "Trash").Checked = true);
                    long logStart = LogLength(harness);

                    DeleteAndWait(harness);

                    Assert.Empty(Directory.GetFiles(store.Folder(Alice, "Trash")));
                    // No sixth count means the vanished item did not send the run looking for
                    // more.
                    Assert.DoesNotContain("Messages Deleted : 6", progress);
                    AssertInOrder(LogSince(harness, logStart), "Folder Path : Office365\\Trash", "Items deleted : 4",
                        "Status : Deleting Email Messages erasing completed successfully");
                }
            }
        }

        [Fact]
        public void TheAttachmentSizeFilterStripsOnlyAttachmentsLargerThanTheLimit()
        {
            using (TestStore store = TestStore.Alice())
            {
                string small = AddMessageWithAttachment(store, "Spam", "small", 6);
                // 2 MiB of attachment against a limit of 1, which the 6-byte one stays under.
                string large = AddMessageWithAttachment(store, "Spam", "large", 2 * 1024 * 1024);
                string smallText = File.ReadAllText(small);
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Ui(() => Folder(harness, tree, "Spam").Checked = true);
                    Tick(harness, "checkBoxBackup");
                    Tick(harness, "checkBoxAttachmentsSize");
                    harness.Ui(() => harness.Get<TextBox>("textBoxAttachmentSize").Text = "1");

                    DeleteAndWait(harness);

                    // The small message is left byte for byte as it was.
                    Assert.Equal(smallText, File.ReadAllText(small));
                    // The large message's file is replaced: the stripped message sits in a new
                    // file, found as the one Spam file other than the small one.
                    Assert.False(File.Exists(large));
                    string stripped = File.ReadAllText(Assert.Single(store.Messages(Alice, "Spam"), file => file != small));
                    Assert.Contains("Subject: large", stripped);
                    Assert.Contains("Body of large", stripped);
                    Assert.DoesNotContain("large.bin", stripped);
                }
            }
        }

        [Fact]
        public void TheAttachmentFilterWithoutAdvancedSettingsKeepsTasksAndAppointments()
        {
            using (TestStore store = TestStore.Alice())
            {
                for (int i = 1; i <= 3; i++)
                {
                    AddCalendarItem(store, "Trash", "Meeting " + i, "VEVENT", "20240601");
                    AddCalendarItem(store, "Spam", "Task " + i, "VTODO", "20240601");
                }
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Ui(() => Folder(harness, tree, "Trash").Checked = true);
                    harness.Ui(() => Folder(harness, tree, "Spam").Checked = true);
                    // Ticked under the advanced settings, which are then closed again: the filter stays on.
                    Tick(harness, "checkBoxBackup");
                    Tick(harness, "checkBoxAttachments");
                    // Unticking checkBoxBackup closes the advanced settings, while the attachment
                    // filter stays ticked.
                    harness.Ui(() => harness.Get<CheckBox>("checkBoxBackup").Checked = false);

                    DeleteAndWait(harness);

                    // The .ics items carry no attachments, so neither folder loses any.
                    Assert.Equal(3, Directory.GetFiles(store.Folder(Alice, "Trash"), "*.ics").Length);
                    Assert.Equal(3, Directory.GetFiles(store.Folder(Alice, "Spam"), "*.ics").Length);
                }
            }
        }

        [Fact]
        public void TheAttachmentFilterKeepsTasksAppointmentsAndContactsWithoutAttachments()
        {
            using (TestStore store = TestStore.Alice())
            {
                AddCalendarItem(store, "Trash", "Meeting", "VEVENT", "20240601");
                AddCalendarItem(store, "Spam", "Task", "VTODO", "20240601");
                Directory.CreateDirectory(store.Folder(Alice, "Bulk Mail"));
                File.WriteAllText(Path.Combine(store.Folder(Alice, "Bulk Mail"), "carol.vcf"), "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Carol\r\nEMAIL:carol@fabrikam.test\r\nEND:VCARD\r\n");
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    foreach (string folder in new[] { "Trash", "Spam", "Bulk Mail" })
                        harness.Ui(() => Folder(harness, tree, folder).Checked = true);
                    Tick(harness, "checkBoxBackup");
                    Tick(harness, "checkBoxAttachments");

                    DeleteAndWait(harness);

                    // Exactly one file stays in each folder: the appointment, the task and the
                    // contact, none of which has an attachment.
                    Assert.Single(Directory.GetFiles(store.Folder(Alice, "Trash")));
                    Assert.Single(Directory.GetFiles(store.Folder(Alice, "Spam")));
                    Assert.Single(Directory.GetFiles(store.Folder(Alice, "Bulk Mail")));
                }
            }
        }

        [Fact]
        public void AFilteredRunOnATaskFolderGoesOnPastItsFirstPage()
        {
            using (TestStore store = TestStore.Alice())
            {
                for (int i = 1; i <= 35; i++)
                    AddCalendarItem(store, "Trash", "Task " + i.ToString("D2"), "VTODO", i <= 30 ? "20200601" : "20240601");
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Ui(() => Folder(harness, tree, "Trash").Checked = true);
                    Tick(harness, "checkBoxBackup");
                    Tick(harness, "checkBoxDate");
                    harness.Ui(() =>
                    {
                        harness.Get<DateTimePicker>("dateTimePickerFrom").Value = new DateTime(2024, 1, 1);
                        harness.Get<DateTimePicker>("dateTimePickerTo").Value = new DateTime(2024, 12, 31);
                    });

                    DeleteAndWait(harness);

                    string[] left = Directory.GetFiles(store.Folder(Alice, "Trash")).Select(Path.GetFileName).OrderBy(name => name).ToArray();
                    // Only the five 2024 tasks are gone, so the run reached items past the first
                    // 30.
                    Assert.Equal(Enumerable.Range(1, 30).Select(i => "Task " + i.ToString("D2") + ".ics"), left);
                }
            }
        }
    }
}
