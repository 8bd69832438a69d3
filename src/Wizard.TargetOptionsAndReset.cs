/*
 * Checks the chosen mail target, signs in to it, starts the export thread, and puts the wizard's
 * controls back when a run ends or fails. IMAP targets go through GmailOption, which fills
 * strHostTarget, iPortNoTarget and the sign-in fields from the form, probes the server with
 * fallback hosts and then hands off to AfterGmailOption. Office365Option and ExchangeServerOption
 * do the same through the Aspose EWS client and hand off to their own After methods. Each After
 * method starts a thread on ConvertToGmail, ConvertToOffice365 or ConvertToExchangeServer and
 * disables the inputs; ResetAll re-enables them and clears shared state such as Client and
 * blFlatFolderHierarchy. Methods that change controls and may run off the UI thread check
 * InvokeRequired and call themselves again through Invoke.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Net;
using Microsoft.Win32;
using QuadeRio;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Collections.Generic;
using Aspose.Email.Mapi;
using Aspose.Email.Outlook.Pst;
using Aspose.Email;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange.WebService.Schema;
using Aspose.Email.Mime;
using Aspose.Email.Clients.Outlook;
using MailMessage = Aspose.Email.MailMessage;
using Aspose.Email.Clients;
using System.IO.Compression;
using Aspose.Email.Clients.Imap;

namespace QuadeRio
{
    /// <summary>
    /// A wizard implementation class.
    /// </summary>
    public partial class Wizard : Form
    {
        ///<Summary>
        ///  Executed when "Gmail" Option is chosen
        /// </Summary>
        public void GmailOption()
        {
            // When ConnectWriteMailUsingOtherMethods returns true, the IMAP credential check and
            // server probe below are skipped and iWritingMethod is set to 1. Otherwise
            // iWritingMethod is 0 and the full sign-in runs.
            if (ConnectWriteMailUsingOtherMethods())
            {
                iWritingMethod = 1;
                // Batch mode counts only when its checkbox is both checked and visible. In that
                // case MessageStatusUsers is called with 0 and then with 1, instead of starting
                // the single-account export through AfterGmailOption.
                if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
                {
                    MessageStatusUsers(0);

                    MessageStatusUsers(1);
                }
                else
                    AfterGmailOption();
            }
            else
            {
                // client is declared outside the try blocks so that the fallback catches can
                // dispose it and build a new one against another host.
                ImapClient client = null;
                iWritingMethod = 0;
                try
                {
                    /// Start Authenticate 
                    /// 
                    if (textBoxOffice365Email.Text.Trim() == String.Empty || textBoxOffice365Pwd.Text.Trim() == String.Empty)
                    {
                        // An address or password that is empty or only whitespace stops the run
                        // here. The message depends on the current target type; a type not listed
                        // keeps strMsg empty and the box is still shown. Batch mode is unchecked
                        // and the form is reset before returning.
                        string strMsg = string.Empty;
                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail)
                            strMsg = "Please enter valid Gmail Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                            strMsg = "Please enter valid G Suite Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                            strMsg = "Please enter valid Yahoo Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                            strMsg = "Please enter valid Rediffmail Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                            strMsg = "Please enter valid IBM Verse Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                            strMsg = "Please enter valid Amazon WorkMail Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                            strMsg = "Please enter valid IceWarp Address & its Password";
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                            strMsg = "Please enter valid Email Address & its Password";

                        MessageBoxButtons btnO = MessageBoxButtons.OK;
                        MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                        checkBoxBatchModeTarget.Checked = false;
                        ResetAll();
                        return;
                    }

                    // strFolderName starts as the target folder path typed in txtPath.
                    string strFolderName = txtPath.Text;
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                    {
                        strFolderName = txtPath.Text;
                        // For Rediffmail, dashes and spaces become underscores, so 'My-Mail box'
                        // becomes 'My_Mail_box'.
                        strFolderName = strFolderName.Replace("-", "_");
                        strFolderName = strFolderName.Replace(" ", "_");
                    }

                    try
                    {
                        // MessageStatus(-1) is called before any network work, for every IMAP
                        // target type that reaches this point.
                        MessageStatus(-1);

                        string strEmailSuffix = string.Empty;

                        // Each branch sets the server fields that the sign-in and every retry
                        // below read. strEmailSuffix is added to an address that lacks it, and it
                        // is empty for the types whose users must type a full address.
                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                        {
                            strEmailSuffix = "@gmail.com";
                            strHostTarget = "imap.gmail.com";
                            // 993 is the standard port for IMAP over TLS, used by every fixed-host
                            // type here.
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                        {
                            strEmailSuffix = "@yahoo.com";
                            strHostTarget = "imap.mail.yahoo.com";
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                        {
                            strEmailSuffix = "@rediffmailpro.com";
                            strHostTarget = "imap.rediffmailpro.com";
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                        {
                            strEmailSuffix = "";
                            strHostTarget = "imap.notes.na.collabserv.com";
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                        {
                            strEmailSuffix = "";
                            strHostTarget = "imap.mail.us-east-1.awsapps.com";
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                        {
                            strEmailSuffix = "";
                            // IceWarp takes its host from the address itself, as everything after
                            // the first '@'. With no '@' in the text, strHostTarget keeps the
                            // value it already held.
                            int iIndex = textBoxOffice365Email.Text.IndexOf('@');
                            if (iIndex != -1)
                                strHostTarget = textBoxOffice365Email.Text.Substring(iIndex + 1);
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        {
                            // SmarterMail needs a host and port typed by the user. A missing host
                            // is reported before a missing port.
                            if (textBoxIMAP.Text.Trim() == String.Empty || textBoxPortNo.Text.Trim() == String.Empty)
                            {
                                string strMsg;
                                if (textBoxIMAP.Text.Trim() == String.Empty)
                                    strMsg = "Please enter valid IMAP Host";
                                else
                                    strMsg = "Please enter valid IMAP Port No.";

                                MessageBoxButtons btnO = MessageBoxButtons.OK;
                                MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                                checkBoxBatchModeTarget.Checked = false;
                                ResetAll();
                                return;
                            }
                            strEmailSuffix = "";
                            strHostTarget = textBoxIMAP.Text;
                            // The result of TryParse is ignored, so a port that is not a number,
                            // such as 'abc', leaves iPortNoTarget at 0.
                            Int32.TryParse(textBoxPortNo.Text, out iPortNoTarget);
                        }

                        // The sign-in fields are shared with the rest of the class, so they are
                        // written here before the probe and are updated again if a suffix is
                        // added.
                        strMailUserNameTarget = textBoxOffice365Email.Text;
                        strMailPasswordTarget = textBoxOffice365Pwd.Text;

                        string strUserName = strMailUserNameTarget;
                        // With an empty suffix, Contains always returns true, so IBM,
                        // Amazon_WorkMail, IceWarp and SmarterMail use the address as typed. For
                        // the Gmail types a bare name gets the suffix added. A name that already
                        // contains the suffix, in any letter case, is passed on unchanged.
                        if (strMailUserNameTarget.ToLower().Trim().Contains(strEmailSuffix))
                        {
                            client = new ImapClient(strHostTarget, iPortNoTarget, strUserName, strMailPasswordTarget);
                        }
                        else
                        {
                            client = new ImapClient(strHostTarget, iPortNoTarget, strUserName + strEmailSuffix, strMailPasswordTarget);
                            // Keeps the completed address, so that strMailUserNameTarget holds the
                            // full sign-in name for the fallback attempts and once authentication
                            // succeeds.
                            strUserName += strEmailSuffix;
                            strMailUserNameTarget = strUserName;
                        }

                        // Timeout is in milliseconds, so each request on this client may wait up
                        // to 15 seconds.
                        client.Timeout = 15000;

                        // This is the first request made on the client, so a wrong host, port or
                        // password fails here and sends control to the fallback catch below. The
                        // folder information it returns is discarded.
                        client.GetFolderInfo("inbox");

                        /* Create Folder if not exist */
                        if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Rediffmail && !client.ExistFolder(strFolderName))
                        {
                            // Rediffmail never gets a folder created here. For other types, the
                            // folder is created only when ExistFolder reports it missing.
                            try
                            {
                                client.CreateFolder(strFolderName);
                            }
                            catch
                            {
                                // When a top-level folder cannot be created, it is tried again
                                // under INBOX with a dot separator, so 'Backup' becomes
                                // 'INBOX.Backup'. The new name is written back to txtPath through
                                // UpdatePath and blFlatFolderHierarchy is set; ResetAll clears
                                // that flag. A second failure goes on to the catch below.
                                strFolderName = "INBOX." + strFolderName;
                                client.CreateFolder(strFolderName);
                                UpdatePath(strFolderName);
                                blFlatFolderHierarchy = true;
                            }

                        }

                        // The probe client is disposed once sign-in and folder setup have
                        // succeeded.
                        client.Dispose();
                        /// End Authentication

                        strMailUserNameTarget = strUserName;
                    }
                    catch (Exception)
                    {
                        // After a failed first attempt, IBM and Amazon_WorkMail switch to a second
                        // regional host, while the other types try the same host and port again.
                        // strMailUserNameTarget already holds any suffix added in the first
                        // attempt.
                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                        {
                            strHostTarget = "imap.notes.ap.collabserv.com";
                            iPortNoTarget = 993;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                        {
                            strHostTarget = "imap.mail.eu-west-1.awsapps.com";
                            iPortNoTarget = 993;
                        }

                        try
                        {
                            // The folder name is read again from txtPath, which UpdatePath may
                            // already have changed to the INBOX form.
                            strFolderName = txtPath.Text;

                            // The failed client is disposed, and a new one goes through the same
                            // timeout, probe and folder steps as the first attempt.
                            client.Dispose();
                            client = new ImapClient(strHostTarget, iPortNoTarget, strMailUserNameTarget, strMailPasswordTarget);
                            client.Timeout = 15000;

                            client.GetFolderInfo("inbox");

                            /* Create Folder if not exist */
                            if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Rediffmail && !client.ExistFolder(strFolderName))
                            {
                                try
                                {
                                    client.CreateFolder(strFolderName);
                                }
                                catch
                                {
                                    strFolderName = "INBOX." + strFolderName;
                                    client.CreateFolder(strFolderName);
                                    UpdatePath(strFolderName);
                                    blFlatFolderHierarchy = true;
                                }

                            }

                            client.Dispose();
                            /// End Authentication
                        }
                        catch (Exception)
                        {
                            /* us-west-2 */
                            if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Amazon_WorkMail)
                            {
                                // Only Amazon_WorkMail gets a third attempt. Every other type
                                // shows an error chosen by its type, unchecks batch mode, resets
                                // the form and returns, so AfterGmailOption is never reached.
                                MessageBoxButtons btnO = MessageBoxButtons.OK;
                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"turn on\", If not Open below link :\r\n\r\nhttps://www.google.com/settings/security/lesssecureapps & \"turn on\" access", strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"turn on\", If not Open below link :\r\n\r\nhttps://login.yahoo.com/account/security & Go to Allow apps that use less secure sign-in & \"turn on\" access", strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                                    MessageBox.Show("Error authenticating. Please enter valid email address, password, IMAP Host & IMAP Port No.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure IMAP settings are enabled.", strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);

                                checkBoxBatchModeTarget.Checked = false;
                                ResetAll();
                                return;
                            }

                            // Amazon_WorkMail tries its third regional host. If this also fails,
                            // the same error, reset and return follow as for the other types.
                            strHostTarget = "imap.mail.us-west-2.awsapps.com";
                            iPortNoTarget = 993;
                            try
                            {
                                client.Dispose();
                                client = new ImapClient(strHostTarget, iPortNoTarget, strMailUserNameTarget, strMailPasswordTarget);
                                client.Timeout = 15000;

                                client.GetFolderInfo("inbox");

                                /* Create Folder if not exist */
                                if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Rediffmail && !client.ExistFolder(strFolderName))
                                {
                                    try
                                    {
                                        client.CreateFolder(strFolderName);
                                    }
                                    catch
                                    {
                                        strFolderName = "INBOX." + strFolderName;
                                        client.CreateFolder(strFolderName);
                                        UpdatePath(strFolderName);
                                        blFlatFolderHierarchy = true;
                                    }

                                }

                                client.Dispose();
                                /// End Authentication
                            }
                            catch
                            {
                                MessageBoxButtons btnO = MessageBoxButtons.OK;
                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"turn on\", If not Open below link :\r\n\r\nhttps://www.google.com/settings/security/lesssecureapps & \"turn on\" access", strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"turn on\", If not Open below link :\r\n\r\nhttps://login.yahoo.com/account/security & Go to Allow apps that use less secure sign-in & \"turn on\" access", strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                                    MessageBox.Show("Error authenticating. Please enter valid email address, password, IMAP Host & IMAP Port No.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure IMAP settings are enabled.", strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);

                                checkBoxBatchModeTarget.Checked = false;
                                ResetAll();
                                return;
                            }
                        }
                    }

                    // This point is reached only after one of the attempts has signed in. Batch
                    // mode is again decided by the checkbox being both checked and visible.
                    if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
                    {
                        MessageStatusUsers(0);

                        MessageStatusUsers(1);
                    }
                    else
                        AfterGmailOption();

                }
                catch
                {
                    // Exceptions that the fallback chain does not handle, such as one from
                    // MessageStatusUsers or AfterGmailOption, end here with a generic message,
                    // batch mode unchecked and the form reset.
                    string strMsg = "Error Initializing. Contact Support.";
                    MessageBoxButtons btnO = MessageBoxButtons.OK;
                    MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                    checkBoxBatchModeTarget.Checked = false;
                    ResetAll();
                }
            }
        }///End GmailOption

        /// <summary>
        /// Starts the IMAP export on a new thread running ConvertToGmail and locks the inputs that
        /// feed it. When called from a worker thread, it calls itself again on the UI thread
        /// through Invoke, because it changes controls.
        /// </summary>
        private void AfterGmailOption()
        {
            /// Convert
            try
            {
                if (!checkBoxBackup.InvokeRequired)
                {
                    buttonNext.Enabled = true;
                    // The thread field is shared with the Office 365 and Exchange paths, which
                    // store their own export threads in it.
                    thread = new Thread(ConvertToGmail);
                    if (thread != null)
                    {
                        // The convert button shows Stop while the thread runs, and ResetAll gives
                        // it back its Delete caption.
                        buttonConvert.Text = "Stop";
                        buttonBrowse.Enabled = false;
                        textBoxOffice365Email.Enabled = false;
                        textBoxOffice365Pwd.Enabled = false;
                        textBoxIMAP.Enabled = false;
                        textBoxPortNo.Enabled = false;
                        checkBoxBackup.Enabled = false;
                        checkBoxQuickMode.Enabled = false;
                        checkBoxSelectiveFolders.Enabled = false;
                        checkBoxExportSentFolder.Enabled = false;
                        checkBoxExcludeEmailBody.Enabled = false;
                        checkBoxDate.Enabled = false;
                        checkBoxFrom.Enabled = false;
                        checkBoxSubject.Enabled = false;
                        checkBoxTo.Enabled = false;
                        dateTimePickerFrom.Enabled = false;
                        dateTimePickerTo.Enabled = false;
                        textBoxFrom.Enabled = false;
                        textBoxSubject.Enabled = false;
                        textBoxTo.Enabled = false;
                    }
                    // The thread starts only after every input above has been disabled, so the
                    // settings are locked before the export begins.
                    thread.Start();
                }
                else
                {
                    // The delegate calls this method again on the UI thread. Invoke blocks the
                    // calling thread until that call returns.
                    _AfterGmailOption d = AfterGmailOption;
                    Invoke(d, new object[] { });
                }
            }
            catch
            {
                // If creating or starting the thread throws, the form is reset so the user can try
                // again.
                ResetAll();
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread and chooses the sign-in path from the current target
        /// type. The IMAP types use GmailOption, or IMAPOption when checkBoxChilkatSave is checked.
        /// Raw index 19 and Microsoft365 use Office365Option, and raw indexes 25 and 26 use
        /// ExchangeServerOption. Any other type does nothing, and every exception is swallowed
        /// here.
        /// </summary>
        private void backgroundSavingWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite ||
                    iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail ||
                    iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail ||
                    iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                {
                    if (!checkBoxChilkatSave.Checked)
                        GmailOption();
                    else
                        IMAPOption();
                }
                else if (iCurrentComboBoxSavingTypeIndex == 19 || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365)
                    Office365Option();
                else if (iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26)
                    ExchangeServerOption();
            }
            catch
            {
            }
        }

        
        private void AfterTreeFolderInsertion()
        {
        }
        
        private void groupBoxAttachments_Enter(object sender, EventArgs e)
        {
        }

        private void comboBoxFileNaming_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the selection into iCurrentComboBoxFileNamingIndex on every change, so the
            // field always matches the combo box.
            iCurrentComboBoxFileNamingIndex = comboBoxFileNaming.SelectedIndex;
        }

        private void checkBoxOutlook_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void lblOutlookHelp_Click(object sender, EventArgs e)
        {
            // Opens the help page with the system's default handler for web links.
            Process.Start("https://www.mailtools.example/delete-all-email-messages//outlook-mode/");
        }

        /// <summary>
        /// Writes strPath into txtPath, moving to the UI thread when needed. GmailOption calls it
        /// after falling back to an INBOX-prefixed folder from its probe. Failures are swallowed.
        /// </summary>
        private void UpdatePath(string strPath)
        {
            try
            {
                if (!currentProgressBar.InvokeRequired)
                    txtPath.Text = strPath;
                else
                {
                    _UpdatePath d = UpdatePath;
                    Invoke(d, new object[] { strPath });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts the form back in its ready state after a run ends or any sign-in step fails. It
        /// clears the extracted addresses and the flat-hierarchy flag, hides progress, and
        /// re-enables the inputs locked by the After methods. Which credential and file-naming
        /// controls are shown depends on iCurrentComboBoxSavingTypeIndex. Off the UI thread it
        /// calls itself again through Invoke, and any exception is swallowed.
        /// </summary>
        private void ResetAll()
        {
            try
            {
                if (!currentProgressBar.InvokeRequired)
                {
                    strEmailAddressExtracted.Clear();
                    blFlatFolderHierarchy = false;
                    StopButton.Visible = false;
                    blStopButton = false;
                    groupBoxProgressFolders.Visible = false;

                    // Delete is the idle caption, which the After methods replace with Stop.
                    buttonConvert.Text = "Delete";
                    buttonNext.Enabled = true;
                    currentProgressBar.Visible = false;
                    MailsConvertedCount.Visible = false;
                    labelMessagesConverted.Visible = false;
                    // blStop and blStopButton are both cleared, so a stop asked for during the
                    // last run does not carry into the next one.
                    blStop = false;

                    comboBoxSavingType.Enabled = true;
                    checkBoxBackup.Enabled = true;
                    checkBoxQuickMode.Enabled = true;
                    checkBoxSelectiveFolders.Enabled = true;

                    // In batch mode, the tabExchangeUsers page is removed from tabControlMsg.
                    if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
                        tabControlMsg.TabPages.Remove(tabExchangeUsers);
                    
                    // These raw type indexes hide file naming. For 14 and 16, checkBoxPST is shown
                    // only when blOffice365Admin is set, with a caption asking for a Zip per user
                    // for 16 and a TGZ per user for 14.
                    if (iCurrentComboBoxSavingTypeIndex == 4 || iCurrentComboBoxSavingTypeIndex == 12 ||
                        iCurrentComboBoxSavingTypeIndex == 14 || iCurrentComboBoxSavingTypeIndex == 16 ||
                        iCurrentComboBoxSavingTypeIndex == 17 || iCurrentComboBoxSavingTypeIndex == 22 ||
                        iCurrentComboBoxSavingTypeIndex == 23)
                    {
                        comboBoxFileNaming.Visible = false;
                        labelFileNaming.Visible = false;
                        comboBoxFileNaming.Enabled = false;
                        labelFileNaming.Enabled = false;
                        if ((iCurrentComboBoxSavingTypeIndex == 14 || iCurrentComboBoxSavingTypeIndex == 16) && blOffice365Admin)
                        {
                            checkBoxPST.Visible = true;
                            if (iCurrentComboBoxSavingTypeIndex == 16)
                                checkBoxPST.Text = "Separate Zip per user";
                            else
                                checkBoxPST.Text = "Separate TGZ per user";
                        }
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == 0 || iCurrentComboBoxSavingTypeIndex == 13)
                    {
                        comboBoxFileNaming.Visible = false;
                        labelFileNaming.Visible = false;
                        comboBoxFileNaming.Enabled = false;
                        labelFileNaming.Enabled = false;
                    }
                    else
                    {
                        comboBoxFileNaming.Visible = true;
                        labelFileNaming.Visible = true;
                        comboBoxFileNaming.Enabled = true;
                        labelFileNaming.Enabled = true;
                    }
                    // checkBoxChilkatSave, which switches backgroundSavingWorker_DoWork between
                    // GmailOption and IMAPOption, is always re-enabled.
                    checkBoxChilkatSave.Enabled = true;
                    /// Office365/GMail Options - To Make it Same when Reseting
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == 19 ||
                        iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail ||
                        iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365 || 
                        iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26 ||
                        iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM ||
                        iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                    {
                        // For online targets, Client is cleared, TypePST is set to Multiple, and
                        // the path controls give way to the address and password fields. Those
                        // fields, plus the source and target host and port boxes, are re-enabled.
                        // Clearing Client means that a later sign-in in which no endpoint succeeds
                        // leaves it null, and the sign-in methods then show their
                        // invalid-credentials message.
                        Client = null;
                        TypePST = "Multiple";
                        comboBoxFileNaming.Visible = false;
                        labelFileNaming.Visible = false;
                        comboBoxFileNaming.Enabled = false;
                        labelFileNaming.Enabled = false;
                        txtPath.Visible = false;
                        buttonBrowse.Visible = false;

                        labelEmailOffice365.Visible = true;
                        textBoxOffice365Email.Visible = true;
                        labelPwdOffice365.Visible = true;
                        textBoxOffice365Pwd.Visible = true;

                        textBoxOffice365Email.Enabled = true;
                        textBoxOffice365Pwd.Enabled = true;
                        textBoxIMAP.Enabled = true;
                        textBoxPortNo.Enabled = true;
                        textBoxIMAPSource.Enabled = true;
                        textBoxPortNoSource.Enabled = true;

                        // Raw indexes 25 and 26 show only the host box, which ExchangeServerOption
                        // reads as the server name. SmarterMail shows host, port and the help
                        // label, and the other types hide all three.
                        if (iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26)
                        {
                            labelIMAP.Visible = true;
                            textBoxIMAP.Visible = true;

                            labelPortNo.Visible = false;
                            textBoxPortNo.Visible = false;
                        }
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        {
                            labelIMAP.Visible = true;
                            labelPortNo.Visible = true;
                            textBoxIMAP.Visible = true;
                            textBoxPortNo.Visible = true;
                            labelIMAPQuestion.Visible = true;
                        }
                        else
                        {
                            labelIMAP.Visible = false;
                            labelPortNo.Visible = false;
                            textBoxIMAP.Visible = false;
                            textBoxPortNo.Visible = false;
                            labelIMAPQuestion.Visible = false;
                        }
                    }

                    // Batch mode hides the single-account address and password fields, and for
                    // SmarterMail the host and port fields too, even when the block above has just
                    // shown them.
                    if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
                    {
                        textBoxOffice365Email.Visible = false;
                        textBoxOffice365Pwd.Visible = false;
                        labelEmailOffice365.Visible = false;
                        labelPwdOffice365.Visible = false;
                        if(iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        {
                            textBoxIMAP.Visible = false;
                            textBoxPortNo.Visible = false;
                            labelIMAP.Visible = false;
                            labelPortNo.Visible = false;
                            labelIMAPQuestion.Visible = false;
                        }
                    }
                    
                    txtPath.Enabled = true;
                    buttonBrowse.Enabled = true;
                    // txtPath is emptied, so a path changed to the INBOX form by UpdatePath does
                    // not carry into the next run.
                    txtPath.Text = String.Empty;
                    checkBoxBackup.Enabled = true;
                    checkBoxQuickMode.Enabled = true;
                    checkBoxSelectiveFolders.Enabled = true;

                    // The sent-folder and exclude-body options are enabled only when selective
                    // folders is checked.
                    if (checkBoxSelectiveFolders.Checked)
                    {
                        checkBoxExportSentFolder.Enabled = true;
                        checkBoxExcludeEmailBody.Enabled = true;
                    }
                    else
                    {
                        checkBoxExportSentFolder.Enabled = false;
                        checkBoxExcludeEmailBody.Enabled = false;
                    }

                    // The filter controls locked by AfterGmailOption are all re-enabled, along
                    // with the account groups and both navigation buttons.
                    checkBoxDate.Enabled = true;
                    checkBoxFrom.Enabled = true;
                    checkBoxSubject.Enabled = true;
                    checkBoxTo.Enabled = true;
                    dateTimePickerFrom.Enabled = true;
                    dateTimePickerTo.Enabled = true;
                    textBoxFrom.Enabled = true;
                    textBoxSubject.Enabled = true;
                    textBoxTo.Enabled = true;
                    comboBoxSavingType.Enabled = true;
                    checkBoxBackup.Enabled = true;
                    checkBoxQuickMode.Enabled = true;
                    groupBoxEmailAccount.Enabled = true;
                    groupBoxSourceIMAP.Enabled = true;
                    buttonNext.Enabled = true;
                    buttonPrevious.Enabled = true;
                }
                else
                {
                    _ResetAll d = ResetAll;

                    Invoke(d, new object[] { });
                }
            }
            catch
            {
            }
        }

        private void ResetAllConnect()
        {
            try
            {
                // Enables Next, hides ProgressText and disables Previous on the UI thread.
                // Exceptions are swallowed.
                if (!ProgressText.InvokeRequired)
                {
                    buttonNext.Enabled = true;
                    ProgressText.Visible = false;
                    buttonPrevious.Enabled = false;
                }
                else
                {
                    _ResetAllConnect d = ResetAllConnect;

                    Invoke(d, new object[] { });
                }
            }
            catch
            {
            }
        }

        private void selectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Fills column 1 of the grid row whose index is held in contextMenuStrip.Tag with the
            // clicked item's text. The '<empty>' item sets it to an empty string instead. Tag must
            // hold a boxed int row index before the menu is used, or the cast throws.
            if (!(sender is ToolStripItem)) return;
            ToolStripItem item = (ToolStripItem)sender;

            if (item.Text == "<empty>")
            {
                dataGridView.Rows[(int)contextMenuStrip.Tag].Cells[1].Value = "";
                return;
            }

            dataGridView.Rows[(int)contextMenuStrip.Tag].Cells[1].Value = item.Text;
        }

        #region Office365 Offering
        private void backgroundOffice365Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Runs Office365Option on a BackgroundWorker thread and discards any exception.
                Office365Option();
            }
            catch
            {
            }
        }
        ///<summary>
        /// Executed when "Office 365" is chosen
        ///</summary>
        public void Office365Option()
        {
            // Signs in to Office 365 through EWS. It then either lists the mailboxes for a
            // per-user export or starts the single-mailbox export.
            try
            {
                // Both the address and the password must be non-blank, though the message names
                // only the address.
                if (textBoxOffice365Email.Text.Trim() == String.Empty || textBoxOffice365Pwd.Text.Trim() == String.Empty)
                {
                    string strMsg = "Please enter Office 365 email address";
                    MessageBoxButtons btnO = MessageBoxButtons.OK;
                    MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                    ResetAll();
                    return;
                }

                try
                {
                    // With checkBoxPST checked and visible, the run is per user and
                    // MessageStatusUsers(0) is called; otherwise MessageStatus(-1) is called.
                    if (checkBoxPST.Checked && checkBoxPST.Visible)
                        MessageStatusUsers(0);
                    else
                        MessageStatus(-1);

                    // The same credentials, with an empty domain, are used for every endpoint in
                    // the list.
                    NetworkCredential credentials = new NetworkCredential(textBoxOffice365Email.Text, textBoxOffice365Pwd.Text, "");
                    List<string> exchangeDomains = new List<string>();
                    exchangeDomains.Add("https://outlook.office365.com/EWS/Exchange.asmx");
                    exchangeDomains.Add("https://outlook.office.de/EWS/Exchange.asmx");
                    exchangeDomains.Add("https://partner.outlook.cn/EWS/Exchange.asmx");
                    exchangeDomains.Add("https://outlook-dod.office365.us/EWS/Exchange.asmx");
                    exchangeDomains.Add("https://outlook.office365.us/EWS/Exchange.asmx");
                    exchangeDomains.Add("https://webmail.apps.mil/EWS/Exchange.asmx");
                    // Endpoints are tried in list order, and the first one for which GetEWSClient
                    // returns without throwing is kept. A failing endpoint is skipped silently and
                    // the next one is tried.
                    for (int i = 0; i < exchangeDomains.Count; i++)
                    {
                        try
                        {
                            Client = EWSClient.GetEWSClient(exchangeDomains[i], credentials);
                            break;
                        }
                        catch
                        {

                        }
                       
                    }
                    Client.UseSlashAsFolderSeparator = true;
                    // mailboxInfo is read for the typed address and kept in the shared field.
                    mailboxInfo = Client.GetMailboxInfo(textBoxOffice365Email.Text);
                    
                    if (Client == null)
                    {
                        string strMsg = "Please enter valid email address and password";
                        MessageBoxButtons btnO = MessageBoxButtons.OK;
                        MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                        ResetAll();
                        return;
                    }
                    // In per-user mode, a successful GetMailboxes fills MailboxesTargetAdmin, sets
                    // blOffice365Admin and calls MessageStatusUsers(1), then returns without
                    // starting the export thread. If GetMailboxes throws, the error is swallowed
                    // and the single-mailbox export starts instead, with blOffice365Admin
                    // unchanged.
                    if (checkBoxPST.Checked && checkBoxPST.Visible)
                    {
                        try
                        {
                            MailboxesTargetAdmin = Client.GetMailboxes();
                            blOffice365Admin = true;
                            MessageStatusUsers(1);
                            return;
                        }
                        catch
                        {
                        }
                    }
                    else
                        blOffice365Admin = false;
                }
                catch 
                {
                    // An exception thrown after Client was set, such as one from GetMailboxInfo,
                    // does not stop the run. Only a null Client shows the credentials message;
                    // otherwise control falls through to AfterOffice365Option.
                    if (Client == null)
                    {
                        string strMsg = "Please enter valid email address and password";
                        MessageBoxButtons btnO = MessageBoxButtons.OK;
                        MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                        ResetAll();
                        return;
                    }
                }

                AfterOffice365Option();

            }
            catch (Exception)
            {
                // Any exception outside the sign-in block ends with a generic message and a form
                // reset.
                string strMsg = "Error Initializing. Contact Support.";
                MessageBoxButtons btnO = MessageBoxButtons.OK;
                MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                ResetAll();
            }
        }

        /// <summary>
        /// Starts ConvertToOffice365 on a new thread, kept in the shared thread field, after
        /// locking the address, password and browse controls. Off the UI thread it calls itself
        /// again through Invoke, and it resets the form if the thread cannot be started.
        /// </summary>
        private void AfterOffice365Option()
        {
            /// Convert
            try
            {
                if (!lblStatus.InvokeRequired)
                {
                    buttonConvert.Enabled = true;
                    thread = new Thread(ConvertToOffice365);
                    if (thread != null)
                    {
                        buttonConvert.Text = "Stop";
                        buttonBrowse.Enabled = false;
                        textBoxOffice365Email.Enabled = false;
                        textBoxOffice365Pwd.Enabled = false;
                    }
                    thread.Start();
                }
                else
                {
                    _AfterOffice365Option d = AfterOffice365Option;
                    Invoke(d, new object[] { });
                }
            }
            catch
            {
                ResetAll();
            }
        }
        #endregion

        #region Exchange Server Offering
        /// <summary>
        /// Signs in through EWS to the Exchange server named in textBoxIMAP. It then either lists
        /// the mailboxes for a per-user export or starts the single-mailbox export, in the same
        /// pattern as Office365Option.
        /// </summary>
        public void ExchangeServerOption()
        {
            try
            {
                // Address, password and server name must all be non-blank.
                if (textBoxOffice365Email.Text.Trim() == String.Empty || textBoxOffice365Pwd.Text.Trim() == String.Empty || textBoxIMAP.Text.Trim() == String.Empty)
                {
                    string strMsg = "Please enter Exchange server Domain\\username, Password & Server Name";
                    MessageBoxButtons btnO = MessageBoxButtons.OK;
                    MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                    ResetAll();
                    return;
                }

                try
                {
                    if (checkBoxPST.Checked && checkBoxPST.Visible)
                        MessageStatusUsers(0);
                    else
                        MessageStatus(-1);
                    // The EWS endpoint is built from the typed server name over HTTPS, with the
                    // standard EWS path added.
                    string strUrl = "https://" + textBoxIMAP.Text + "/ews/exchange.asmx";

                    int index = textBoxOffice365Email.Text.IndexOf("\\");
                    string strUserName;
                    string strDomain = string.Empty;
                    if (index != -1)
                    {
                        strDomain = textBoxOffice365Email.Text.Substring(0, index);
                        strUserName = textBoxOffice365Email.Text.Substring(index + 1);
                    }
                    else
                        strUserName = textBoxOffice365Email.Text;

                    // Unlike Office365Option there is only one endpoint, so a failure here goes
                    // straight to the catch.
                    Client = EWSClient.GetEWSClient(strUrl, strUserName, textBoxOffice365Pwd.Text, strDomain);
                    Client.UseSlashAsFolderSeparator = true;
                    mailboxInfo = Client.GetMailboxInfo();

                    if (Client == null)
                    {
                        string strMsg = "Please enter valid Domain\\username, Password & Server Name";
                        MessageBoxButtons btnO = MessageBoxButtons.OK;
                        MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                        ResetAll();
                        return;
                    }
                    // Per-user handling matches Office365Option: a successful GetMailboxes returns
                    // after MessageStatusUsers(1), while a failed one falls through to the
                    // single-mailbox export.
                    if (checkBoxPST.Checked && checkBoxPST.Visible)
                    {
                        try
                        {
                            MailboxesTargetAdmin = Client.GetMailboxes();
                            blOffice365Admin = true;
                            MessageStatusUsers(1);
                            return;
                        }
                        catch
                        {
                        }
                    }
                    else
                        blOffice365Admin = false;
                }
                catch (Exception)
                {
                    // Here too, only a null Client stops the run. An exception thrown after Client
                    // was assigned still leads on to AfterExchangeServerOption.
                    if (Client == null)
                    {
                        string strMsg = "Please enter valid Domain\\username, Password & Server Name";
                        MessageBoxButtons btnO = MessageBoxButtons.OK;
                        MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                        ResetAll();
                        return;
                    }
                }

                AfterExchangeServerOption();

            }
            catch (Exception)
            {
                string strMsg = "Error Initializing. Contact Support.";
                MessageBoxButtons btnO = MessageBoxButtons.OK;
                MessageBox.Show(strMsg, strMessageBoxCaption, btnO, MessageBoxIcon.Exclamation);
                ResetAll();
            }
        }

        /// <summary>
        /// Starts ConvertToExchangeServer on a new thread and locks the address, password, server
        /// and browse controls, moving to the UI thread when needed. If the thread cannot be
        /// started, the form is reset.
        /// </summary>
        private void AfterExchangeServerOption()
        {
            /// Convert
            try
            {
                if (!lblStatus.InvokeRequired)
                {
                    buttonConvert.Enabled = true;
                    thread = new Thread(ConvertToExchangeServer);
                    if (thread != null)
                    {
                        buttonConvert.Text = "Stop";
                        buttonBrowse.Enabled = false;
                        textBoxOffice365Email.Enabled = false;
                        textBoxOffice365Pwd.Enabled = false;
                        textBoxIMAP.Enabled = false;
                    }
                    thread.Start();
                }
                else
                {
                    _AfterExchangeServerOption d = AfterExchangeServerOption;
                    Invoke(d, new object[] { });
                }
            }
            catch
            {
                ResetAll();
            }
        }
        #endregion
    }
}
