// Stand-in for Microsoft.Identity.Client (MSAL.NET): the window that stands in for the Microsoft sign-in page.
// It asks for the account only; no password is checked and nothing goes to the network.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Identity.Client
{
    internal sealed class SignInForm : Form
    {
        private readonly TextBox textBoxAccount;

        private SignInForm()
        {
            Name = "SignInForm";
            Text = "Sign in";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 170);
            var labelInfo = new Label
            {
                Name = "labelInfo", Location = new Point(12, 12), Size = new Size(396, 34),
                Text = "This window stands in for the Microsoft sign-in page. Enter the account to sign in with.",
            };
            var labelAccount = new Label { Name = "labelAccount", Location = new Point(12, 56), AutoSize = true, Text = "Email, phone, or Skype" };
            textBoxAccount = new TextBox { Name = "textBoxAccount", Location = new Point(12, 78), Size = new Size(396, 22) };
            var buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(252, 126), Size = new Size(75, 28) };
            var buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(333, 126), Size = new Size(75, 28), DialogResult = DialogResult.Cancel };
            buttonOK.Click += (s, e) =>
            {
                if (textBoxAccount.Text.Trim().Length > 0) DialogResult = DialogResult.OK;
                else textBoxAccount.Focus();
            };
            Controls.AddRange(new Control[] { labelInfo, labelAccount, textBoxAccount, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>Shows the window modally (on the UI thread of the first open form, if any) and returns the
        /// trimmed account, or null when it was cancelled or closed.</summary>
        internal static string Ask()
        {
            Form owner = null;
            try
            {
                foreach (Form form in Application.OpenForms)
                    if (!(form is SignInForm) && !form.IsDisposed && form.IsHandleCreated) { owner = form; break; }
            }
            catch (InvalidOperationException) { } // the collection changed while being read
            if (owner != null && owner.InvokeRequired)
                return (string)owner.Invoke(new Func<string>(() => ShowModal(owner)));
            return ShowModal(owner);
        }

        private static string ShowModal(Form owner)
        {
            using (var form = new SignInForm())
            {
                form.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
                DialogResult result = owner != null ? form.ShowDialog(owner) : form.ShowDialog();
                string account = form.textBoxAccount.Text.Trim();
                return result == DialogResult.OK && account.Length > 0 ? account : null;
            }
        }
    }
}
