/*
 * Sets up the IMAP target for a conversion. It checks the typed address and password, picks a
 * server and port for the chosen provider, logs in, and checks that the destination folder can be
 * created before any mail is written. IMAPOption does this with the Chilkat client. On success it
 * either hands off to the batch-mode status steps or calls AfterIMAPOption, which locks the input
 * controls and starts ConvertToGmail on a worker thread. ConnectWriteMailUsingOtherMethods runs
 * the same check with the MailBee client and returns true or false instead of starting anything.
 * All three share the form's target host, port, user name and password fields and the
 * flat-hierarchy flag, and leave their results there.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Chilkat;
using ChilkatCrypt2 = Chilkat.Crypt2;
using ChilkatJsonObject = Chilkat.JsonObject;
using ChilkatGlobal = Chilkat.Global;
using ChilkatEmail = Chilkat.Email;
using ChilkatAuthAzureAD = Chilkat.AuthAzureAD;
using ChilkatHttpRequest = Chilkat.HttpRequest;
using ChilkatJsonArray = Chilkat.JsonArray;
using ChilkatFileAccess = Chilkat.FileAccess;
using ChilkatImap = Chilkat.Imap;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Validates the target account with the Chilkat IMAP client, then starts the conversion.
        /// Every failure path shows a message box and returns, so the caller never sees an error.
        /// Most failure paths also clear the batch-mode box and call ResetAll. The outer catch
        /// wraps the whole method, so an exception escaping the inner handlers ends as a generic
        /// "Error Initializing" warning followed by ResetAll.
        /// </summary>
        public void IMAPOption()
        {
            try
            {
                // Resets the writing method to 0 at the start of every attempt, before any check
                // can return early.
                iWritingMethod = 0;

                // Blank or whitespace-only address or password stops the run here. The warning
                // text depends on the selected provider; a provider not listed below leaves the
                // message empty.
                if (textBoxOffice365Email.Text.Trim() == string.Empty || textBoxOffice365Pwd.Text.Trim() == string.Empty)
                {
                    string strMessage = string.Empty;

                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail)
                        strMessage = "Please enter valid Gmail Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                        strMessage = "Please enter valid G Suite Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                        strMessage = "Please enter valid Yahoo Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                        strMessage = "Please enter valid Rediffmail Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                        strMessage = "Please enter valid IBM Verse Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                        strMessage = "Please enter valid Amazon WorkMail Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                        strMessage = "Please enter valid IceWarp Address & its Password";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        strMessage = "Please enter valid Email Address & its Password";

                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Warning);

                    // Clearing batch mode before ResetAll means a later retry starts in
                    // single-account mode.
                    checkBoxBatchModeTarget.Checked = false;
                    ResetAll();
                    return;
                }

                // The destination folder name comes from the path box. Most providers use it
                // unchanged.
                string strRemoteFolderName = txtPath.Text;

                // For Rediffmail, hyphens and spaces become underscores, so "My-Folder 1" is sent
                // as "My_Folder_1".
                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                {
                    strRemoteFolderName = txtPath.Text;
                    strRemoteFolderName = strRemoteFolderName.Replace("-", "_");
                    strRemoteFolderName = strRemoteFolderName.Replace(" ", "_");
                }

                ChilkatImap imap;
                try
                {
                    imap = new ChilkatImap();
                    // The client is created and unlocked in its own try block. A failure here
                    // shows an error and returns at once, without the batch-mode reset or ResetAll
                    // that the other failure paths perform.
                    bool success = imap.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                }

                catch
                {
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show("Error initializing. Please contact support.", strMessageBoxCaption, buttons, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    MessageStatus(-1);

                    string strMessage = string.Empty;

                    // Chooses host and port per provider. Every fixed provider uses port 993 with
                    // SSL, which is turned on below. The results are stored in the shared target
                    // fields for later use.
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                    {
                        strHostTarget = "imap.gmail.com";
                        iPortNoTarget = 993;
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                    {
                        strHostTarget = "imap.mail.yahoo.com";
                        iPortNoTarget = 993;
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                    {
                        strHostTarget = "imap.rediffmailpro.com";
                        iPortNoTarget = 993;
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                    {
                        strHostTarget = "imap.notes.na.collabserv.com";
                        iPortNoTarget = 993;
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                    {
                        strHostTarget = "imap.mail.us-east-1.awsapps.com";
                        iPortNoTarget = 993;
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                    {
                        // IceWarp has no fixed host; the text after the first '@' of the address
                        // is used as the server name. Without an '@', the target host keeps
                        // whatever value it already held.
                        int iIndex = textBoxOffice365Email.Text.IndexOf('@');
                        if (iIndex != -1)
                            strHostTarget = textBoxOffice365Email.Text.Substring(iIndex + 1);
                        iPortNoTarget = 993;
                    }
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                    {
                        // SmarterMail needs both host and port typed in. The host check runs
                        // first, so with both boxes empty only the host warning appears.
                        if (textBoxIMAP.Text.Trim() == string.Empty || textBoxPortNo.Text.Trim() == string.Empty)
                        {
                            strMessage = string.Empty;

                            if (textBoxIMAP.Text.Trim() == string.Empty)
                                strMessage = "Please enter valid IMAP Host";
                            else
                                strMessage = "Please enter valid IMAP Port No.";

                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Warning);

                            checkBoxBatchModeTarget.Checked = false;
                            ResetAll();
                            return;
                        }
                        else
                        {
                            strHostTarget = textBoxIMAP.Text;
                            // TryParse writes 0 on failure, so a port entry such as "99x" leaves
                            // the target port at 0 and the connection is attempted on that port.
                            int.TryParse(textBoxPortNo.Text, out iPortNoTarget);
                        }
                    }

                    // The address and password are stored in the shared target fields before
                    // connecting, so they hold the typed values even if the login later fails.
                    strMailUserNameTarget = textBoxOffice365Email.Text;
                    strMailPasswordTarget = textBoxOffice365Pwd.Text;
                    string strUserName = strMailUserNameTarget;

                    // SSL and the port must be set before Connect, because Connect opens the
                    // secured session on that port.
                    imap.Ssl = true;
                    imap.Port = iPortNoTarget;

                    // The success flag tracks only whether the TCP/SSL connection succeeded.
                    // blMailbox starts true, so a failed Connect is reported through success
                    // alone.
                    bool success = imap.Connect(strHostTarget);

                    bool blMailbox = true;
                    if (success)
                    {
                        // blMailbox is reused for each step in turn: first the login result, then
                        // the folder-creation results. Its final value means all steps up to
                        // folder creation worked.
                        blMailbox = imap.Login(strUserName, strMailPasswordTarget);
                        if (blMailbox == true)
                        {
                            // Tries to create the folder at the root first. On servers that refuse
                            // this, the INBOX. form is tried next.
                            blMailbox = imap.CreateMailbox(strRemoteFolderName);
                            if (blMailbox == false)
                            {
                                // The prefix is kept in the local name even if the second attempt
                                // also fails. Later retries therefore start from the prefixed
                                // name.
                                strRemoteFolderName = "INBOX." + strRemoteFolderName;
                                blMailbox = imap.CreateMailbox(strRemoteFolderName);
                                if (blMailbox == true)
                                {
                                    // Only when the INBOX.-prefixed folder was created are the
                                    // path box and the flat-hierarchy flag updated, so later
                                    // writing uses the same prefixed name.
                                    UpdatePath(strRemoteFolderName);
                                    blFlatFolderHierarchy = true;
                                }
                            }

                            // Disconnect runs only after a successful login. The connection is
                            // used here only to prove the account and folder work.
                            imap.Disconnect();
                        }

                        // A failed login or folder creation, after a successful connect, gets a
                        // second chance only for Amazon WorkMail. WorkMail is then retried against
                        // two more regional hosts in a fixed order. Other providers go straight to
                        // the error message.
                        if (blMailbox == false)
                        {
                            if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                            {
                                strHostTarget = "imap.mail.eu-west-1.awsapps.com";
                                iPortNoTarget = 993;
                                // The same client object is reconnected to the second regional
                                // host. Login and folder creation repeat as in the first attempt,
                                // starting from the folder name the first attempt left.
                                success = imap.Connect(strHostTarget);
                                blMailbox = true;
                                if (success)
                                {
                                    blMailbox = imap.Login(strUserName, strMailPasswordTarget);
                                    if (blMailbox == true)
                                    {
                                        blMailbox = imap.CreateMailbox(strRemoteFolderName);
                                        if (blMailbox == false)
                                        {
                                            strRemoteFolderName = "INBOX." + strRemoteFolderName;
                                            blMailbox = imap.CreateMailbox(strRemoteFolderName);
                                            if (blMailbox == true)
                                            {
                                                UpdatePath(strRemoteFolderName);
                                                blFlatFolderHierarchy = true;
                                            }
                                        }

                                        imap.Disconnect();
                                    }

                                    // The third host is tried only if the second connected but
                                    // login or folder creation still failed there.
                                    if (blMailbox == false)
                                    {
                                        strHostTarget = "imap.mail.us-west-2.awsapps.com";
                                        iPortNoTarget = 993;
                                        success = imap.Connect(strHostTarget);
                                        blMailbox = true;
                                        if (success)
                                        {
                                            blMailbox = imap.Login(strUserName, strMailPasswordTarget);
                                            if (blMailbox == true)
                                            {
                                                blMailbox = imap.CreateMailbox(strRemoteFolderName);
                                                if (blMailbox == false)
                                                {
                                                    strRemoteFolderName = "INBOX." + strRemoteFolderName;
                                                    blMailbox = imap.CreateMailbox(strRemoteFolderName);
                                                    if (blMailbox == true)
                                                    {
                                                        UpdatePath(strRemoteFolderName);
                                                        blFlatFolderHierarchy = true;
                                                    }
                                                }

                                                imap.Disconnect();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Either flag being false means the account could not be used. The message
                    // shown depends on the provider, and the batch-mode reset and ResetAll follow
                    // as for invalid input.
                    if (success == false || blMailbox == false)
                    {
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                            MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\n" + "Make sure these setting should be \"turn on\", If not Open below link :\r\n\r\n" + "https://www.google.com/settings/security/lesssecureapps & \"turn on\" access", strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                            MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\n" + "Make sure these setting should be \"turn on\", If not Open below link :\r\n\r\n" + "https://login.yahoo.com/account/security & " + "Go to Allow apps that use less secure sign-in & \"turn on\" access", strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                            MessageBox.Show("Error authenticating. Please enter valid email address, password, " + "IMAP Host & IMAP Port No.\r\n" + "Please check respective help by clicking [?] option." + "\r\n\n" + "Make sure IMAP settings are enabled.", strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                        // Any provider not in the lists above gets no message box, but the form is
                        // still reset here.
                        checkBoxBatchModeTarget.Checked = false;
                        ResetAll();
                        return;
                    }
                    strMailUserNameTarget = strUserName;
                }

                catch
                {
                    // An exception during connect, login or folder creation is treated as an
                    // authentication failure. It shows the same provider-specific text as the
                    // normal failure branch above.
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                        MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\n" + "Make sure these setting should be \"turn on\", If not Open below link :\r\n\r\n" + "https://www.google.com/settings/security/lesssecureapps & \"turn on\" access", strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                        MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\n" + "Make sure these setting should be \"turn on\", If not Open below link :\r\n\r\n" + "https://login.yahoo.com/account/security & " + "Go to Allow apps that use less secure sign-in & \"turn on\" access", strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        MessageBox.Show("Error authenticating. Please enter valid email address, password, " + "IMAP Host & IMAP Port No.\r\n" + "Please check respective help by clicking [?] option." + "\r\n\n" + "Make sure IMAP settings are enabled.", strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                    checkBoxBatchModeTarget.Checked = false;
                    ResetAll();
                    return;
                }

                // Batch mode counts only when its checkbox is both checked and visible. In that
                // case the per-user status steps run instead of starting the conversion thread
                // directly.
                if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
                {
                    MessageStatusUsers(0);
                    MessageStatusUsers(1);
                }
                else
                    AfterIMAPOption();
            }

            catch
            {
                // Reached only for exceptions thrown outside the inner try blocks, such as during
                // the empty-field check or in the final hand-off.
                string strMessage = "Error Initializing. Contact Support.";
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Warning);
                ResetAll();
            }

        }

        /// <summary>
        /// Starts the conversion on a worker thread and locks the settings controls so they cannot
        /// change mid-run. Any exception resets the form.
        /// </summary>
        private void AfterIMAPOption()
        {
            try
            {
                // checkBoxBackup is used only to test whether this call is on the UI thread.
                // Control changes must happen there, otherwise the call is re-posted through
                // Invoke.
                if (checkBoxBackup.InvokeRequired == false)
                {
                    buttonNext.Enabled = true;
                    // The new thread is stored in the shared thread field before it starts. The
                    // Convert button now reads "Stop".
                    thread = new Thread(ConvertToGmail);

                    if (thread != null)
                    {
                        buttonConvert.Text = "Stop";
                        buttonBrowse.Enabled = false;
                        textBoxOffice365Email.Enabled = false;
                        textBoxOffice365Pwd.Enabled = false;
                        textBoxIMAP.Enabled = false;
                        textBoxPortNo.Enabled = false;
                        checkBoxChilkatSave.Enabled = false;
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
                    // The thread starts only after the controls are disabled, so the user cannot
                    // edit settings while ConvertToGmail runs.
                    thread.Start();
                }
                else
                {
                    // Invoke blocks until the UI thread has run this same method. On that pass
                    // InvokeRequired is false, so the first branch runs.
                    _AfterIMAPOption method = AfterIMAPOption;
                    Invoke(method);
                }
            }

            catch
            {
                ResetAll();
            }
        }

        /// <summary>
        /// Checks the target account with the MailBee IMAP client and makes sure the destination
        /// folder exists or can be created. Returns true on success and false otherwise, with no
        /// thread started. Up to three connection attempts are made: the provider's main host; then
        /// a fallback host for IBM and Amazon WorkMail, or the same host again for the others;
        /// then, for Amazon WorkMail only, a third regional host. The method's result comes from
        /// the last attempt.
        /// </summary>
        private bool ConnectWriteMailUsingOtherMethods()
        {
            // The client variable is shared by the first attempt and its exception handler, which
            // reuses it to retry folder creation.
            MailBee.ImapMail.Imap objImap = null;
            // blError collects the outcome. Each retry block resets it to false, so only the last
            // attempt run decides the return value.
            bool blError = false;

            // Unlike IMAPOption, this check leaves the batch-mode checkbox untouched and reports
            // failure through the false return value.
            if (textBoxOffice365Email.Text.Trim() == string.Empty || textBoxOffice365Pwd.Text.Trim() == string.Empty)
            {
                string strMessage = string.Empty;

                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail)
                    strMessage = "Please enter valid Gmail Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                    strMessage = "Please enter valid G Suite Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                    strMessage = "Please enter valid Yahoo Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                    strMessage = "Please enter valid Rediffmail Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                    strMessage = "Please enter valid IBM Verse Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                    strMessage = "Please enter valid Amazon WorkMail Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                    strMessage = "Please enter valid IceWarp Address & its Password";
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                    strMessage = "Please enter valid Email Address & its Password";

                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Warning);

                ResetAll();
                return false;
            }

            // Same folder-name rule as in IMAPOption: Rediffmail swaps hyphens and spaces for
            // underscores.
            string strRemoteFolderName = txtPath.Text;

            if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
            {
                strRemoteFolderName = txtPath.Text;
                strRemoteFolderName = strRemoteFolderName.Replace("-", "_");
                strRemoteFolderName = strRemoteFolderName.Replace(" ", "_");
            }

            try
            {
                MessageStatus(-1);

                string strTemp = string.Empty;

                // Besides the host and port, each fixed provider sets a domain suffix. The suffix
                // is added to the login name if the typed name lacks it. Providers with an empty
                // suffix log in with the name exactly as typed.
                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                {
                    strTemp = "@gmail.com";
                    strHostTarget = "imap.gmail.com";
                    iPortNoTarget = 993;
                }
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                {
                    strTemp = "@yahoo.com";
                    strHostTarget = "imap.mail.yahoo.com";
                    iPortNoTarget = 993;
                }
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                {
                    strTemp = "@rediffmailpro.com";
                    strHostTarget = "imap.rediffmailpro.com";
                    iPortNoTarget = 993;
                }
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                {
                    strTemp = "";
                    strHostTarget = "imap.notes.na.collabserv.com";
                    iPortNoTarget = 993;
                }
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                {
                    strTemp = "";
                    strHostTarget = "imap.mail.us-east-1.awsapps.com";
                    iPortNoTarget = 993;
                }
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                {
                    strTemp = "";
                    int iIndex = textBoxOffice365Email.Text.IndexOf('@');
                    if (iIndex != -1)
                        strHostTarget = textBoxOffice365Email.Text.Substring(iIndex + 1);
                    iPortNoTarget = 993;
                }
                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                {
                    if (textBoxIMAP.Text.Trim() == string.Empty || textBoxPortNo.Text.Trim() == string.Empty)
                    {
                        strTemp = string.Empty;

                        if (textBoxIMAP.Text.Trim() == string.Empty)
                            strTemp = "Please enter valid IMAP Host";
                        else
                            strTemp = "Please enter valid IMAP Port No.";

                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show(strTemp, strMessageBoxCaption, buttons, MessageBoxIcon.Warning);

                        ResetAll();
                        return false;
                    }
                    else
                    {
                        strTemp = "";
                        strHostTarget = textBoxIMAP.Text;
                        int.TryParse(textBoxPortNo.Text, out iPortNoTarget);
                    }
                }

                // The typed address is stored first. It is replaced by the suffixed login name
                // only after the first attempt fully succeeds.
                strMailUserNameTarget = textBoxOffice365Email.Text;
                strMailPasswordTarget = textBoxOffice365Pwd.Text;
                string strUserName = strMailUserNameTarget;

                // MailBee's Connect takes the host and port together; no separate SSL flag is set
                // here.
                objImap = new MailBee.ImapMail.Imap();

                if (objImap.Connect(strHostTarget, iPortNoTarget))
                {
                    bool blMailbox = false;

                    // The lowercased, trimmed name is checked for the suffix. A name typed without
                    // a domain, such as "name" for Gmail, logs in as "name" followed by the Gmail
                    // suffix, and the local user name keeps that suffixed form.
                    if (strMailUserNameTarget.ToLower().Trim().Contains(strTemp))
                        blMailbox = objImap.Login(strUserName, strMailPasswordTarget);
                    else
                    {
                        blMailbox = objImap.Login(strUserName + strTemp, strMailPasswordTarget);
                        strUserName = strUserName + strTemp;
                    }

                    if (blMailbox == true)
                    {
                        // INBOX is selected after login, ahead of any folder work.
                        blMailbox = objImap.SelectFolder("Inbox");

                        if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Rediffmail)
                        {
                            // Rediffmail skips the folder check entirely, so for it a successful
                            // login is enough. For others, a folder listing filtered by the name
                            // shows whether the folder already exists; if it does, nothing is
                            // created.
                            MailBee.ImapMail.FolderCollection matchingFolders = objImap.DownloadFolders(false, null, strRemoteFolderName);
                            if (matchingFolders.Count == 0)
                            {
                                // Creation is tried in up to three forms: the plain name, then
                                // INBOX. plus the name, then "Folders/" plus whatever name the
                                // previous steps left. Only the INBOX. form sets the
                                // flat-hierarchy flag.
                                if (objImap.CreateFolder(strRemoteFolderName) == false)
                                    blError = true;

                                if (blError == true)
                                {
                                    strRemoteFolderName = "INBOX." + strRemoteFolderName;
                                    if (objImap.CreateFolder(strRemoteFolderName) == true)
                                    {
                                        blError = false;
                                        UpdatePath(strRemoteFolderName);
                                        blFlatFolderHierarchy = true;
                                    }
                                }

                                // The name is listed again whichever way the creation attempts
                                // went. Only an empty result moves on to the "Folders/" form.
                                matchingFolders = objImap.DownloadFolders(false, null, strRemoteFolderName);
                                if (matchingFolders.Count == 0)
                                {
                                    // If the INBOX. attempt failed, the name already carries that
                                    // prefix, so this tries "Folders/INBOX." plus the name.
                                    // Success is confirmed by listing again, not by the create
                                    // result alone.
                                    strRemoteFolderName = "Folders/" + strRemoteFolderName;
                                    if (objImap.CreateFolder(strRemoteFolderName) == true)
                                    {
                                        matchingFolders = objImap.DownloadFolders(false, null, strRemoteFolderName);
                                        if (matchingFolders.Count > 0)
                                        {
                                            blError = false;
                                            UpdatePath(strRemoteFolderName);
                                        }
                                    }
                                }
                            }
                        }

                        // The suffixed login name becomes the shared user name only when no error
                        // was recorded, so later steps log in with the form that worked.
                        if (blError == false)
                            strMailUserNameTarget = strUserName;
                    }
                    else
                        blError = true;

                    // Disconnect runs whenever the connection opened, including after a failed
                    // login.
                    objImap.Disconnect();
                }
                else
                    blError = true;
            }

            catch (Exception exImap)
            {
                // Any exception from connect, login or folder work marks the attempt as failed.
                // The one exception the code recovers from is a server message asking for the
                // INBOX. prefix.
                blError = true;

                // When the server's error text asks for the INBOX. prefix, creation is retried on
                // the same connection with that prefix. On success the path box and flat-hierarchy
                // flag are updated as in the normal path.
                if (exImap.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                {
                    strRemoteFolderName = "INBOX." + strRemoteFolderName;
                    if (objImap.CreateFolder(strRemoteFolderName) == true)
                    {
                        blError = false;
                        UpdatePath(strRemoteFolderName);
                        blFlatFolderHierarchy = true;
                    }
                }
            }

            // The second attempt changes the host only for IBM and Amazon WorkMail; every other
            // provider reconnects to the same host and port.
            if (blError == true)
            {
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

                // The error flag is cleared so this attempt's result replaces the first one.
                blError = false;

                try
                {
                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);

                    // The folder name is reloaded from the path box. Any INBOX. prefix from the
                    // first attempt and the Rediffmail underscore substitutions are dropped here.
                    strRemoteFolderName = txtPath.Text;

                    // The shared user name is used as it stands. After a failed first attempt it
                    // still holds the address as typed, without any added suffix.
                    string strUserName = strMailUserNameTarget;

                    // A new client object is created for each retry rather than reusing the
                    // previous connection.
                    objImap = new MailBee.ImapMail.Imap();

                    if (objImap.Connect(strHostTarget, iPortNoTarget))
                    {
                        bool blMailbox = false;

                        if (objImap.Login(strUserName, strMailPasswordTarget))
                        {
                            blMailbox = objImap.SelectFolder("Inbox");

                            // This retry tries only the plain and INBOX. forms of the folder, not
                            // the "Folders/" form.
                            if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Rediffmail)
                            {
                                MailBee.ImapMail.FolderCollection matchingFolders = objImap.DownloadFolders(false, null, strRemoteFolderName);
                                if (matchingFolders.Count == 0)
                                {
                                    if (objImap.CreateFolder(strRemoteFolderName) == false)
                                        blError = true;

                                    if (blError == true)
                                    {
                                        strRemoteFolderName = "INBOX." + strRemoteFolderName;
                                        if (objImap.CreateFolder(strRemoteFolderName) == true)
                                        {
                                            blError = false;
                                            UpdatePath(strRemoteFolderName);
                                            blFlatFolderHierarchy = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                            blError = true;

                        objImap.Disconnect();
                    }
                    else
                        blError = true;
                }

                catch
                {
                    blError = true;
                }
            }

            // A third attempt runs only for Amazon WorkMail and only if the second one also
            // failed.
            if (blError == true && iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
            {
                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                {
                    strHostTarget = "imap.mail.us-west-2.awsapps.com";
                    iPortNoTarget = 993;
                }

                // Like the second attempt, this clears the error so only the third host's result
                // counts.
                blError = false;

                try
                {
                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);

                    // Unlike the second attempt, the folder name is not reloaded. It keeps
                    // whatever the second attempt left, including any INBOX. prefix.
                    string strUserName = strMailUserNameTarget;

                    objImap = new MailBee.ImapMail.Imap();

                    if (objImap.Connect(strHostTarget, iPortNoTarget))
                    {
                        bool blMailbox = false;

                        if (objImap.Login(strUserName, strMailPasswordTarget))
                        {
                            blMailbox = objImap.SelectFolder("Inbox");

                            if (iCurrentComboBoxSavingTypeIndex != (int)OutputSaveType.Rediffmail)
                            {
                                MailBee.ImapMail.FolderCollection matchingFolders = objImap.DownloadFolders(false, null, strRemoteFolderName);
                                if (matchingFolders.Count == 0)
                                {
                                    if (objImap.CreateFolder(strRemoteFolderName) == false)
                                        blError = true;

                                    if (blError == true)
                                    {
                                        strRemoteFolderName = "INBOX." + strRemoteFolderName;
                                        if (objImap.CreateFolder(strRemoteFolderName) == true)
                                        {
                                            blError = false;
                                            UpdatePath(strRemoteFolderName);
                                            blFlatFolderHierarchy = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                            blError = true;

                        objImap.Disconnect();
                    }
                    else
                        blError = true;
                }

                catch
                {
                    blError = true;
                }
            }

            // The return value reflects only the last attempt that ran: true means the login
            // worked and, except for Rediffmail, the folder was found or created.
            if (blError == true)
                return false;
            else
                return true;
        }
    }
}
