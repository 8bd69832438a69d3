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
    /// The Start ("Delete") button on the mailbox of the folder-tree test. A logging xdg-open comes
    /// first on PATH, so the Explorer stand-in hands it the path and nothing is opened.
    /// </summary>
    public sealed class DeleteTests : IDisposable
    {
        private const string Alice = "alice@contoso.test";
        private const string Trial = "Trial version of LanvoTro EmailRaser Wizard will delete only first 25 Email Messages";
        private readonly string fakeBin = Path.Combine(Path.GetTempPath(), "xdg-" + Guid.NewGuid().ToString("N"));
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public DeleteTests()
        {
            Directory.CreateDirectory(fakeBin);
            File.WriteAllText(Path.Combine(fakeBin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + Path.Combine(fakeBin, "opened") + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(fakeBin, "xdg-open") + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", fakeBin + ":" + path);
            Environment.SetEnvironmentVariable("BROWSER", "true");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(fakeBin, true);
        }

        private string[] Opened()
        {
            string file = Path.Combine(fakeBin, "opened");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        /// <summary>The log file as the wizard names it.</summary>
        private static string LogFile(WizardHarness harness)
        {
            return harness.Get<string>("strInstallationPath") + @"\SavingLog.txt";
        }

        private static long LogLength(WizardHarness harness)
        {
            return File.Exists(LogFile(harness)) ? new FileInfo(LogFile(harness)).Length : 0;
        }

        /// <summary>The lines the run appended to the log (other runs may write to it too, or start it anew).</summary>
        private static List<string> LogSince(WizardHarness harness, long start)
        {
            using (FileStream stream = new FileStream(LogFile(harness), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = start <= stream.Length ? start : 0;
                return new StreamReader(stream).ReadToEnd().Split('\n').Select(line => line.TrimEnd('\r')).ToList();
            }
        }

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
                    harness.Get<Label>("labelMessagesConverted").TextChanged += (sender, e) => progress.Add(((Label)sender).Text);
                    harness.Get<Label>("MailsConvertedCount").TextChanged += (sender, e) => progress.Add(((Label)sender).Text);
                });
                harness.Ui(() => Folder(harness, tree, "Deleted Items").Checked = true);
                long logStart = LogLength(harness);

                DeleteAndWait(harness);

                string[] left = store.Messages(Alice, "Deleted Items").Select(Path.GetFileName).ToArray();
                Assert.Equal(new[] { "0031.eml", "0032.eml", "0033.eml", "0034.eml", "0035.eml" }, left);
                Assert.Equal(3, store.Messages(Alice, "Inbox").Length);
                Assert.Equal(4, store.Messages(Alice, "Junk Email").Length);
                Assert.Equal(new[] {
                    "Warning : Email Messages or Attachments once deleted cannot be retrieved back. Are you sure you want to continue.",
                    "Deleting Email Messages completed successfully." }, harness.Messages.Take(2));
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
                Tick(harness, "checkBoxBackup");
                Tick(harness, "checkBoxSubject");
                harness.Ui(() => harness.Get<TextBox>("textBoxSubject").Text = "INVOICE");

                DeleteAndWait(harness);

                string[] left = store.Messages(Alice, "Deleted Items");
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

                string[] texts = store.Messages(Alice, "Deleted Items").Select(file => File.ReadAllText(file).Replace("\r\n", "\n")).ToArray();
                Assert.Equal(30, texts.Length);
                Assert.DoesNotContain(texts, text => text.Contains("report.bin"));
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
                store.AddMessages(Alice, "Deleted Items/Old", 2);
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Ui(() => Folder(harness, tree, "Deleted Items").Checked = true);
                    Tick(harness, "checkBoxQuickMode");
                    long logStart = LogLength(harness);

                    DeleteAndWait(harness);

                    Assert.False(Directory.Exists(store.Folder(Alice, "Deleted Items/Old")));
                    Assert.Equal(5, store.Messages(Alice, "Deleted Items").Length);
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
                store.AddMessages(Alice, "Sent Items", 300);
                using (WizardHarness harness = WizardHarness.Start())
                {
                    TreeView tree = harness.SignInAndLoadFolders(Alice);
                    harness.Set("blDemo", false);
                    harness.Ui(() => Folder(harness, tree, "Sent Items").Checked = true);
                    Label deleted = harness.Get<Label>("labelMessagesConverted");
                    long logStart = LogLength(harness);
                    harness.Click("buttonConvert");
                    WizardHarness.WaitUntil(() => harness.Ui(() => deleted.Visible && deleted.Text.StartsWith("Messages Deleted : ")), "the first deletion");
                    Assert.Equal("Stop", harness.Ui(() => harness.Get<Button>("buttonConvert").Text));

                    DeleteAndWait(harness, "Deleting Email Messages aborted.");

                    Assert.Equal("Are you sure you want to stop ?", harness.Messages[1]);
                    Assert.Equal(3, harness.Messages.Count);
                    Assert.InRange(store.Messages(Alice, "Sent Items").Length, 1, 300);
                    AssertInOrder(LogSince(harness, logStart), "Status : Deleting Email Messages erasing aborted");
                }
            }
        }
    }
}
