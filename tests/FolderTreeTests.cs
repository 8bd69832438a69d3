/*
 * Signs in against the prepared store and checks the folder tree: a single root, the top-level
 * folders with counts and paths, subfolders nested below their parents, the saving options and
 * Next enabled, and a parent's check reaching its child.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class FolderTreeTests
    {
        [Fact]
        public void ShowsEveryFolderWithItsCountNestedAsOnDiskAndEnablesTheOptions()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                TreeView tree = harness.SignInAndLoadFolders("alice@contoso.test");
                TreeNode root = harness.Ui(() => tree.Nodes[0]);
                Assert.Equal("Office365", root.Text);
                // Each node's text and tag are joined here. The archive node's tag equals its
                // text, and it shows no count.
                string[] folders = harness.Ui(() => root.Nodes.Cast<TreeNode>().Select(node => node.Text + " " + node.Tag).ToArray());
                Assert.Equal(new[] {
                    "Deleted Items (30) alice@contoso.test/Deleted Items",
                    "Inbox (3) alice@contoso.test/Inbox",
                    "Junk Email (4) alice@contoso.test/Junk Email",
                    "Sent Items (1) alice@contoso.test/Sent Items",
                    "Personal Archive Personal Archive" }, folders);
                // Index 1 is Inbox and index 4 is the archive, whose subfolders hold 2 messages
                // and 1 message.
                Assert.Equal("Projects (2)", harness.Ui(() => root.Nodes[1].Nodes[0].Text));
                Assert.Equal("Old Mail (1)", harness.Ui(() => root.Nodes[4].Nodes[0].Text));
                Assert.True(harness.Ui(() => harness.Get<ComboBox>("comboBoxSavingType").Enabled && harness.Get<CheckBox>("checkBoxBackup").Enabled && harness.Get<Button>("buttonNext").Enabled));

                harness.Ui(() => root.Nodes[1].Checked = true);
                Assert.True(harness.Ui(() => root.Nodes[1].Nodes[0].Checked));
            }
        }
    }
}
