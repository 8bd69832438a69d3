/*
 * Checks sign-in outcomes. The mailbox owner reaches the enabled folder page with no message. An
 * empty address, an address with no mailbox in the prepared store and a cancelled sign-in window
 * each raise their message and leave Next usable on the login page.
 */
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SigningInAsTheMailboxOwnerOpensTheFolderPage()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                harness.SignIn("alice@contoso.test", "alice@contoso.test");
                TabControl tabs = harness.Get<TabControl>("tabControlMsg");
                WizardHarness.WaitUntil(() => harness.Ui(() => tabs.SelectedIndex == 1), "the folder page");
                Assert.True(harness.Ui(() => tabs.TabPages[1].Enabled));
                Assert.Empty(harness.Messages);
            }
        }

        [Fact]
        public void AnAccountWithoutMailboxOrACancelledSignInIsRefusedAndNextWorksAgain()
        {
            using (TestStore store = TestStore.Alice())
            using (WizardHarness harness = WizardHarness.Start())
            {
                Button next = harness.Get<Button>("buttonNext");
                // An empty address draws the login-details message rather than an authentication
                // error.
                harness.SignIn("", "alice@contoso.test");
                harness.WaitForMessage("Please Enter Correct Login Details to go to Next Step !");

                // This address has no mailbox in the prepared store, and the authentication error
                // follows.
                harness.SignIn("carol@contoso.test", "carol@contoso.test");
                harness.WaitForMessage("Error authenticating. Please enter valid email address & its password.");
                WizardHarness.WaitUntil(() => harness.Ui(() => next.Enabled), "Next to work again");

                // Messages is cleared so the wait below can only match the error raised by the
                // cancelled sign-in, not the earlier identical one.
                harness.Messages.Clear();
                harness.SignIn("alice@contoso.test", null);
                harness.WaitForMessage("Error authenticating. Please enter valid email address & its password.");
                WizardHarness.WaitUntil(() => harness.Ui(() => next.Enabled), "Next to work again");
                Assert.Equal(0, harness.Ui(() => harness.Get<TabControl>("tabControlMsg").SelectedIndex));
            }
        }
    }
}
