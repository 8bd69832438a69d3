using System;
using System.Drawing;
using System.Windows.Forms;

using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Message boxes raised from the worker threads. Each one gets its own top-most owner, so
        /// it is not hidden behind the wizard. It is shown on the UI thread of the open window,
        /// and the worker waits for the answer: Mono's modal loop disables every open window
        /// from the thread it runs on, and its drawing is not safe from two threads at once.
        /// </summary>
        public static class TopMostMessageBox
        {
            public static DialogResult Show(string text, string caption)
            {
                return Show(text, caption, MessageBoxButtons.OK);
            }

            public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
            {
                Form window = null;
                try
                {
                    foreach (Form form in Application.OpenForms)
                        if (form.IsHandleCreated && !form.IsDisposed) { window = form; break; }
                }
                catch (InvalidOperationException)
                {
                    // the list changed while being read: the box is shown on this thread
                }
                if (window != null && window.InvokeRequired)
                    return (DialogResult)window.Invoke(new Func<DialogResult>(() => Show(text, caption, buttons)));
                using (Form topMostForm = new Form())
                {
                    topMostForm.Size = new Size(1, 1);
                    topMostForm.StartPosition = FormStartPosition.Manual;
                    topMostForm.ShowInTaskbar = false;
                    topMostForm.TopMost = true;
                    topMostForm.Show();
                    return MessageBox.Show(topMostForm, text, caption, buttons);
                }
            }
        }

        /// <summary>
        /// The sign-in thread that Next starts. ConnectOFFICE365Imap routes every source entry to
        /// its own sign-in; the thread waits until that has ended.
        /// </summary>
        private void ConnectMail()
        {
            ConnectOFFICE365Imap().Wait();
        }

        /// <summary>
        /// Source selection: the selected row becomes the source entry and the login page is
        /// shown for it. The Office 365, Outlook.com and Hotmail entries (5, 6, 74) sign in to
        /// fixed service addresses, so only they need no host and port.
        /// </summary>
        private void objectListViewSource_Click(object sender, EventArgs e)
        {
            if (objectListViewSource.SelectedIndex < 0)
                return;
            iListViewSelectedIndex = objectListViewSource.SelectedIndex;
            groupBoxSourceIMAP.Visible = iListViewSelectedIndex != 5 && iListViewSelectedIndex != 6 && iListViewSelectedIndex != 74;
            tabControlMsg.SelectedIndex = 0;
        }

        /// <summary>
        /// The reader of the POP3 product ("POP3BkpWizard"); this build is not that product.
        /// </summary>
        public void ReadFolderStructureUsingPOP3(int iSavingType, MboxrdStorageReader objMStorageReader, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, ImapClient clientImapTarget, Chilkat.Imap clientImapTargetChilkat, MailBee.ImapMail.Imap clientImapTargetX)
        {
            throw new NotSupportedException("ReadFolderStructureUsingPOP3");
        }
    }
}
