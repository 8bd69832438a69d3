/*
 * Runs the wizard as an administrator using impersonation. Three mailboxes are seeded, and the
 * search dialog picks two of them by typed fragments. The test then checks that only those two
 * appear in the folder tree, each with its folders and counts. It deletes both in one run and
 * compares every mailbox's remaining message counts.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class AdminTests
    {
        [Fact]
        public void TheAdminPicksTwoOfThreeMailboxesSeesTheirFoldersAndDeletesInBoth()
        {
            using (TestStore store = new TestStore())
            using (WizardHarness harness = WizardHarness.Start())
            {
                foreach (string name in new[] { "Alice Adams", "Bob Brown", "Carol Clark" })
                {
                    string mailbox = name.Split(' ')[0].ToLower() + "@contoso.test";
                    store.AddMessages(mailbox, "Inbox", 2);
                    store.AddMessages(mailbox, "Deleted Items", 30);
                    File.WriteAllText(Path.Combine(store.Root, mailbox, ".name"), name);
                }
                // Each typed fragment is matched regardless of case, so "brown" finds Bob Brown
                // and "CLARK" finds Carol Clark, as the second and third shown lists prove.
                harness.SearchMailsTyped = new[] { "brown", "CLARK" };
                harness.Ui(() => harness.Get<CheckBox>("checkBoxOffice365Impersonation").Checked = true);
                TreeView tree = harness.SignInAndLoadFolders("alice@contoso.test");

                // The first list is the unfiltered one, with all three mailboxes; each later list
                // is what one typed fragment left.
                Assert.Equal(new[] {
                    new[] { "Alice Adams alice@contoso.test", "Bob Brown bob@contoso.test", "Carol Clark carol@contoso.test" },
                    new[] { "Bob Brown bob@contoso.test" },
                    new[] { "Carol Clark carol@contoso.test" } }, harness.SearchMailsShown);
                TreeNode[] mailboxes = harness.Ui(() => tree.Nodes[0].Nodes.Cast<TreeNode>().ToArray());
                // Only the picked mailboxes hang under the root, not the signed-in alice. Their
                // folders appear with counts, Deleted Items before Inbox.
                Assert.Equal(new[] { "bob@contoso.test: Deleted Items (30), Inbox (2)", "carol@contoso.test: Deleted Items (30), Inbox (2)" },
                    harness.Ui(() => mailboxes.Select(node => node.Text + ": " + string.Join(", ", node.Nodes.Cast<TreeNode>().Select(folder => folder.Text))).ToArray()));

                harness.Ui(() => { foreach (TreeNode node in mailboxes) node.Checked = true; });
                Assert.Equal("Delete", harness.Ui(() => harness.Get<Button>("buttonConvert").Text));
                harness.Click("buttonConvert");
                harness.WaitForMessage("Deleting Email Messages completed successfully.");
                // The trial limit of 25 applies to each mailbox, so both Deleted Items drop from
                // 30 to 5. Inboxes keep 2 and alice, never picked, keeps all 30.
                Assert.Equal(new[] { 2, 5, 2, 5, 2, 30 }, new[] { "bob", "carol", "alice" }
                    .SelectMany(user => new[] { "Inbox", "Deleted Items" }.Select(folder => store.Messages(user + "@contoso.test", folder).Length)));
            }
        }
    }
}
