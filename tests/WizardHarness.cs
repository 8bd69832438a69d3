using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadeRio.Tests
{
    /// <summary>
    /// Runs the wizard as Main does, on the harness's UI thread, and answers its dialogs: message
    /// boxes (recording their text) and the sign-in window.
    /// </summary>
    public sealed class WizardHarness : IDisposable
    {
        private static readonly Type messageBoxFormType = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");

        /// <summary>
        /// One UI thread runs the wizards of all tests, one after the other. Mono's
        /// WindowsFormsSynchronizationContext posts every BackgroundWorker completion to the
        /// thread that first used it, so a UI thread per test would run later tests' completions
        /// on an earlier test's thread.
        /// </summary>
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> uiRuns = StartUiThread();

        public Wizard Wizard;
        public readonly List<string> Messages = new List<string>();
        /// <summary>The answer to every message box; OK where a box has no such button.</summary>
        public DialogResult Answer = DialogResult.Yes;
        /// <summary>The account typed into the sign-in window; null cancels the sign-in.</summary>
        public string SignInAccount;
        /// <summary>The mailbox picker: each text is typed in its search box and every row it then shows is checked.</summary>
        public string[] SearchMailsTyped = new string[0];
        /// <summary>The rows ("name address") the picker showed: first as opened, then after each text typed.</summary>
        public readonly List<string[]> SearchMailsShown = new List<string[]>();
        private volatile bool watching = true;
        private readonly ManualResetEventSlim ended = new ManualResetEventSlim();

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
        {
            System.Collections.Concurrent.BlockingCollection<Action> runs = new System.Collections.Concurrent.BlockingCollection<Action>();
            Thread uiThread = new Thread(() =>
            {
                foreach (Action run in runs.GetConsumingEnumerable())
                    run();
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            return runs;
        }

        public static WizardHarness Start()
        {
            WizardHarness harness = new WizardHarness();
            ManualResetEventSlim shown = new ManualResetEventSlim();
            uiRuns.Add(() =>
            {
                try
                {
                    harness.Wizard = new Wizard();
                    harness.Wizard.Shown += (sender, e) => shown.Set();
                    Application.Run(harness.Wizard);
                }
                finally
                {
                    harness.ended.Set();
                }
            });
            Assert.True(shown.Wait(TimeSpan.FromSeconds(60)), "the wizard did not open");
            new Thread(harness.WatchDialogs) { IsBackground = true }.Start();
            return harness;
        }

        public T Ui<T>(Func<T> function)
        {
            return (T)Wizard.Invoke(function);
        }

        public void Ui(Action action)
        {
            Wizard.Invoke(action);
        }

        public T Get<T>(string name)
        {
            return Ui(() => (T)typeof(Wizard).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Wizard));
        }

        public void Set(string name, object value)
        {
            Ui(() => typeof(Wizard).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Wizard, value));
        }

        public object Call(string name, params object[] arguments)
        {
            return Ui(() => typeof(Wizard).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(method => method.Name == name && method.GetParameters().Length == arguments.Length)
                .Invoke(Wizard, arguments));
        }

        /// <summary>
        /// Clicks a button of the wizard by its field name, as a user does.
        /// </summary>
        public void Click(string name)
        {
            Ui(() => Get<Button>(name).PerformClick());
        }

        /// <summary>
        /// Types the address on the login page, presses Next and signs in as the account in the
        /// sign-in window (null cancels it).
        /// </summary>
        public void SignIn(string address, string account)
        {
            SignInAccount = account;
            Ui(() => Get<TextBox>("textBoxEmailId").Text = address);
            Click("buttonNext");
        }

        /// <summary>
        /// Signs in and waits until the folder tree has been loaded.
        /// </summary>
        public TreeView SignInAndLoadFolders(string address)
        {
            SignIn(address, address);
            TreeView tree = Get<TreeView>("treeViewMail");
            WaitUntil(() => Ui(() => tree.Nodes.Count > 0 && !Get<System.ComponentModel.BackgroundWorker>("backgroundSourceWorker").IsBusy), "the folder tree");
            return tree;
        }

        public static void WaitUntil(Func<bool> condition, string what, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        public bool HasMessage(string part)
        {
            lock (Messages)
                return Messages.Any(message => message.Contains(part));
        }

        public void WaitForMessage(string part, int seconds = 60)
        {
            WaitUntil(() => HasMessage(part), "the message \"" + part + "\"", seconds);
        }

        private void WatchDialogs()
        {
            while (watching)
            {
                Form[] forms;
                try
                {
                    forms = Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                foreach (Form form in forms)
                {
                    try
                    {
                        if (form.GetType() == messageBoxFormType && form.Visible)
                            AnswerMessageBox(form);
                        else if (form.Name == "SignInForm" && form.Visible)
                            AnswerSignIn(form);
                        else if (form is SearchMails && form.Visible)
                            AnswerSearchMails(form);
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(100);
            }
        }

        private void AnswerMessageBox(Form box)
        {
            string text = (string)messageBoxFormType.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
            MessageBoxButtons buttons = (MessageBoxButtons)messageBoxFormType.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
            DialogResult answer = Answer;
            if (buttons == MessageBoxButtons.OK)
                answer = DialogResult.OK;
            lock (Messages)
                Messages.Add(text);
            box.Invoke((Action)(() => box.DialogResult = answer));
            WaitUntil(() => !box.Visible, "a message box to close", 10);
        }

        private void AnswerSignIn(Form signIn)
        {
            string account = SignInAccount;
            signIn.Invoke((Action)(() =>
            {
                if (account == null)
                {
                    ((Button)signIn.Controls.Find("buttonCancel", true)[0]).PerformClick();
                }
                else
                {
                    signIn.Controls.Find("textBoxAccount", true)[0].Text = account;
                    ((Button)signIn.Controls.Find("buttonOK", true)[0]).PerformClick();
                }
            }));
            WaitUntil(() => !signIn.Visible, "the sign-in window to close", 10);
        }

        private void AnswerSearchMails(Form picker)
        {
            picker.Invoke((Action)(() =>
            {
                ListView list = (ListView)picker.Controls.Find("listViewMailboxes", true)[0];
                Func<string[]> shown = () => list.Items.Cast<ListViewItem>().Select(item => item.Text + " " + item.SubItems[1].Text).ToArray();
                SearchMailsShown.Add(shown());
                foreach (string text in SearchMailsTyped)
                {
                    picker.Controls.Find("textBoxSearch", true)[0].Text = text;
                    SearchMailsShown.Add(shown());
                    foreach (ListViewItem item in list.Items)
                        item.Checked = true;
                }
                ((Button)picker.Controls.Find("buttonOK", true)[0]).PerformClick();
            }));
            WaitUntil(() => !picker.Visible, "the mailbox picker to close", 10);
        }

        public void Dispose()
        {
            // A run's last message boxes (its status, the trial notice) are answered for this test,
            // not recorded by the next test's harness.
            Thread run = Get<Thread>("thread");
            if (run != null)
                run.Join(TimeSpan.FromSeconds(60));
            watching = false;
            try
            {
                // Closing would run the wizard's exit question and end the process; disposing the
                // window ends Application.Run and frees the UI thread for the next test.
                Wizard.BeginInvoke((Action)(() => Wizard.Dispose()));
            }
            catch (Exception)
            {
            }
            ended.Wait(TimeSpan.FromSeconds(30));
        }
    }
}
