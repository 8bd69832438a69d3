/*
 * Covers two wizard paths. Going back after sign-in asks once, then clears the login fields and
 * the folder tree and disables the later tabs. Trying to exit or close while a run's thread is
 * alive is refused with the same message both times and leaves the window open.
 */
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void PreviousAfterSignInAsksAndReturnsToAnEmptyLoginPage()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                TreeView tree = harness.SignInAndLoadFolders("alice@contoso.test");
                TabControl tabs = harness.Get<TabControl>("tabControlMsg");
                // The toolbar click comes before Previous. The reset question is then the only
                // message expected, and the harness's default answer is Yes.
                harness.Ui(() => harness.Get<ToolStripButton>("toolStripButtonSource").PerformClick());
                harness.Click("buttonPrevious");

                Assert.Equal(new[] { "Are you sure you want to reset current Mail Backup ?" }, harness.Messages);
                Assert.Equal(0, harness.Ui(() => tabs.SelectedIndex));
                Assert.Equal("", harness.Ui(() => harness.Get<TextBox>("textBoxEmailId").Text + harness.Get<TextBox>("textBoxPassword").Text));
                Assert.Equal(0, harness.Ui(() => tree.Nodes.Count));
                Assert.False(harness.Ui(() => tabs.TabPages[1].Enabled || tabs.TabPages[2].Enabled));
            }
        }

        [Fact]
        public void ExitAndClosingAreRefusedWhileARunIsInProgress()
        {
            using (ManualResetEventSlim finish = new ManualResetEventSlim())
            using (WizardHarness harness = WizardHarness.Start())
            {
                // The run's thread, alive until it is told to finish. No answers the exit question,
                // should it be asked, so that a Yes does not end the test run.
                Thread run = new Thread(() => finish.Wait()) { IsBackground = true };
                run.Start();
                // Setting the wizard's private thread field by reflection makes it see a run in
                // progress without starting one through the UI.
                harness.Set("thread", run);
                harness.Answer = DialogResult.No;

                harness.Ui(() => harness.Get<ToolStripMenuItem>("mItemExit").PerformClick());
                harness.Ui(() => harness.Wizard.Close());

                string refusal = "Conversion is in progress. Click on Stop button first if you want to close the software";
                Assert.Equal(new[] { refusal, refusal }, harness.Messages);
                Assert.True(harness.Ui(() => harness.Wizard.Visible));
                // The thread must be released before the harness is disposed, because Dispose
                // joins the wizard's thread field for up to a minute.
                finish.Set();
                Assert.True(run.Join(10000), "the run's thread was left suspended");
            }
        }
    }
}
