/*
 * Event handlers for the wizard form that load mail folders, choose a saving type and destination,
 * and start or stop a run that deletes the checked messages or attachments. A BackgroundWorker
 * fills the folder tree, once per account in batch mode. The convert button then collects the
 * checked folders into shared lists, validates the filter settings, writes a log header and starts
 * EraseEmailMessages on a new thread. While that thread runs, the same button reads "Stop" and
 * signals the thread through the blStop and blPauseWorker flags, and buttonPreviousTab_Click
 * unlocks the controls afterwards. Tab indices shift by one when batch mode is checked and by one
 * more when the proxy option is checked, and seven ProductRegistryValue strings decide whether the
 * source list or pictureBoxIMAP is shown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using BrightIdeasSoftware;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region"Private Methods"

        #region Reset Previous Settings
        /// <summary>
        /// Asks before discarding the current session, and a "No" changes nothing. A "Yes" clears
        /// the credentials, the progress text and the folder tree, and disables the tabs that
        /// follow the source tab, so the user has to pass through the earlier steps again to reach
        /// them.
        /// </summary>
        private void buttonPrevious_Click(object sender, EventArgs e)
        {

            string strSent = "Are you sure you want to reset current Mail Backup ?";
            MessageBoxButtons btnButtons = MessageBoxButtons.YesNo;
            DialogResult dlgResult = MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Question);

            if (dlgResult == DialogResult.Yes)
            {
                textBoxEmailId.Text = string.Empty;
                textBoxPassword.Text = string.Empty;


                // IMAP products whose ProductRegistryValue is not one of the seven listed strings
                // show pictureBoxIMAP in place of both the source list and the folder tree. The
                // listed products and non-IMAP builds show objectListViewSource instead. The same
                // seven-string test is repeated in the tab, toolbar and menu handlers below, so a
                // change to the list has to be made in every copy.
                if (blIMAPProduct)
                {
                    if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                    {
                        objectListViewSource.Visible = false;
                        treeViewMail.Visible = false;
                        pictureBoxIMAP.Visible = true;
                    }
                    else
                        objectListViewSource.Visible = true;
                }
                else
                {
                    objectListViewSource.Visible = true;
                }

                ProgressText.Text = string.Empty;
                treeViewMail.Nodes.Clear();

                // Batch mode shifts the later tabs one place to the right, so the pair disabled
                // here is 2 and 3 instead of 1 and 2.
                if (checkBoxBatchMode.Checked)
                {
                    TabPage firstPage = tabControlMsg.TabPages[2];
                    firstPage.Enabled = false;

                    TabPage secondPage = tabControlMsg.TabPages[3];
                    secondPage.Enabled = false;

                }
                else
                {
                    TabPage firstPage = tabControlMsg.TabPages[1];
                    firstPage.Enabled = false;

                    TabPage secondPage = tabControlMsg.TabPages[2];
                    secondPage.Enabled = false;
                }
                // The proxy option shifts them one more place. For example, with batch and proxy
                // both checked, tabs 2 and 3 are disabled and then tabs 3 and 4, which leaves 2, 3
                // and 4 disabled. With neither option checked, only tabs 1 and 2 are disabled.
                if (checkBoxProxy.Checked)
                {
                    if (checkBoxBatchMode.Checked)
                    {
                        TabPage firstPage = tabControlMsg.TabPages[3];
                        firstPage.Enabled = false;

                        TabPage secondPage = tabControlMsg.TabPages[4];
                        secondPage.Enabled = false;
                    }
                    else
                    {
                        TabPage firstPage = tabControlMsg.TabPages[2];
                        firstPage.Enabled = false;

                        TabPage secondPage = tabControlMsg.TabPages[3];
                        secondPage.Enabled = false;
                    }
                }
            }
        }
        #endregion

        #region Fill Source Tree

        /// <summary>
        /// Runs on the backgroundSourceWorker thread. In batch mode it loads each account in turn
        /// by setting the shared fields strMailUserName, strMailPassword and strParentFolder before
        /// calling FillTree. Without batch mode, FillTree runs once with whatever those fields
        /// already hold.
        /// </summary>
        private void backgroundSourceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Every exception from the loop or from FillTree is swallowed here, so the worker
            // always ends normally and RunWorkerCompleted receives no error.
            try
            {
                if (checkBoxBatchMode.Checked)
                {
                    // strBatchEmailID and strBatchPasswords are parallel lists read at the same
                    // index, and strAccountsSelected gains one entry per account. If an assignment
                    // throws, the exception is swallowed and FillTree still runs for that index
                    // with whatever the fields hold at that point.
                    for (int i = 0; i < strBatchEmailID.Count; i++)
                    {
                        try
                        {
                            strMailUserName = strBatchEmailID[i]; ;
                            strMailPassword = strBatchPasswords[i];
                            strParentFolder = strBatchEmailID[i];
                            strAccountsSelected.Add(strMailUserName);

                        }
                        catch
                        {

                        }
                        FillTree();
                    }
                    // ResetAll runs once, after every batch account has been loaded, and not
                    // between accounts.
                    ResetAll();
                }
                else
                {

                    FillTree();
                }

            }
            catch
            {
            }
        }
        #endregion

        #region Stop Button Click
        /// <summary>
        /// Only sets blStopButton, and a "No" clears an earlier "Yes". This flag is separate from
        /// blStop, which buttonConvert_Click sets.
        /// </summary>
        private void StopButton_Click(object sender, EventArgs e)
        {
            string strSent = "Are you sure you want to stop ?";
            MessageBoxButtons btnButtons = MessageBoxButtons.YesNo;
            DialogResult dlgResult = MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Question);

            if (dlgResult == DialogResult.Yes)
            {
                blStopButton = true;
            }
            else
            {
                blStopButton = false;
            }
        }
        #endregion

        #region Source Worker Completed

        /// <summary>
        /// Raised when backgroundSourceWorker finishes. It puts the saving option list back on its
        /// first entry and sets iCurrentComboBoxSavingTypeIndex to match. buttonBrowse_Click,
        /// tabControlMsg_Click and labelCloudDefaultFolders_Click branch on that field rather than
        /// on the list, so the two must stay in step.
        /// </summary>
        private void backgroundSourceWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.objectListViewSavingOptions.SelectedIndex = 0;
            iCurrentComboBoxSavingTypeIndex = 0;
        }


        #endregion

        #region Button Start Convert
        /// <summary>
        /// One button both starts and stops a run. Its text becomes "Stop" once a run is started
        /// below, and buttonPreviousTab_Click sets it back to "Backup". Any text other than "Stop"
        /// therefore means a new run.
        /// </summary>
        private void buttonConvert_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing in this branch joins, aborts or waits for the thread; it only sets the
                // pause and stop flags around the dialog.
                if (buttonConvert.Text == "Stop")
                {
                    // The worker waits at its next progress report while the confirmation dialog
                    // is open, so nothing more is deleted while the user is deciding whether to
                    // stop. It waits there, not at an arbitrary point, so it holds no lock.
                    blPauseWorker = true;

                    string strSent = "Are you sure you want to stop ?";
                    MessageBoxButtons btnButtons = MessageBoxButtons.YesNo;
                    DialogResult dlgResult = MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Question);

                    if (dlgResult == DialogResult.Yes)
                    {
                        blStop = true;
                    }
                    else
                    {
                        blStop = false;
                    }

                    // The wait ends whichever answer was chosen. The worker sees blStop on its
                    // next check, and a "No" lets it carry on from where it waited.
                    blPauseWorker = false;

                }
                else
                {
                    List<string> lstSelectedTags = new List<string>();
                    // CheckedNames returns the checked folder paths and fills lstSelectedTags
                    // through the ref argument. Both lists are stored so the worker can match each
                    // path to its tag.
                    List<string> lstSelectedFolders = CheckedNames(treeViewMail.Nodes, ref lstSelectedTags);


                    // With nothing checked, it shows either the trial notice (when blDemo is set)
                    // or a prompt to select folders. It then returns without touching srcMboxFiles
                    // or the stored lists, so an earlier selection survives.
                    if (lstSelectedFolders.Count == 0)
                    {
                        string strSent;
                    
                        if (blDemo)
                            strSent = "Trial version of LanvoTro EmailRaser Wizard will delete only first 25 Email Messages or Attachments from Spam, Trash, Deleted Items or Bulk Mail folder Only.\r\n\r\nTo Remove All Email Messages or Attachments, please Order Licensed version.";
                        else
                            strSent = "Please Select folders & again click on \"Delete\" to start conversion...";
                        
                        MessageBoxButtons btnButtons = MessageBoxButtons.OK;
                        MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // srcMboxFiles is cleared and refilled so a second run does not keep the
                    // folders from the first one. ListSelectedTags and ListSelectedPath are
                    // assigned the same list objects built above, not copies.
                    srcMboxFiles.Clear();
                    ListSelectedTags = lstSelectedTags;

                    ListSelectedPath = lstSelectedFolders;

                    for (int i = 0; i < lstSelectedFolders.Count; i++)
                        srcMboxFiles.Add(lstSelectedFolders[i].ToString());


                    strBkpSourceDir = strSourceDirectory;



                    // The progress bar counts folders, not messages; for example, three checked
                    // folders give a Maximum of 3.
                    currentProgressBar.Maximum = srcMboxFiles.Count;

                    if (srcMboxFiles.Count == 0)
                    {
                        string strSent = "Select folders.";
                        MessageBoxButtons btnButtons = MessageBoxButtons.OK;
                        MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Exclamation);
                        return;
                    }

                    // The filter text boxes are validated only while checkBoxBackup is checked,
                    // which is also when checkBoxBackup_CheckedChanged shows them. A checked
                    // filter with an empty text box stops the run before the deletion warning
                    // appears. The date pickers and the size, unread and age options are not
                    // validated here.
                    if (checkBoxBackup.Checked)
                    {
                        if (checkBoxSubject.Checked)
                        {
                            if (textBoxSubject.Text.Length == 0)
                            {
                                string strSent = "Advance Settings for Subject is blank.";
                                MessageBoxButtons btnButtons = MessageBoxButtons.OK;
                                MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Exclamation);
                                return;
                            }

                        }

                        if (checkBoxFrom.Checked)
                        {
                            if (textBoxFrom.Text.Length == 0)
                            {
                                string strSent = "Advance Settings for From is blank.";
                                MessageBoxButtons btnButtons = MessageBoxButtons.OK;
                                MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Exclamation);
                                return;
                            }
                        }

                        if (checkBoxTo.Checked)
                        {
                            if (textBoxTo.Text.Length == 0)
                            {
                                string strSent = "Advance Settings for To is blank.";
                                MessageBoxButtons btnButtons = MessageBoxButtons.OK;
                                MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Exclamation);
                                return;
                            }
                        }
                        if (checkBoxAttachmentsSize.Checked)
                        {
                            if (textBoxAttachmentSize.Text.Length == 0)
                            {
                                string strSent = "Advance Settings for Delete Email Attachments size is blank.";
                                MessageBoxButtons btnButtons = MessageBoxButtons.OK;
                                MessageBox.Show(strSent, strMessageBoxCaption, btnButtons, MessageBoxIcon.Exclamation);
                                return;
                            }
                        }
                    }

                    // This is the last point at which the user can cancel. Unlike the other
                    // dialogs in this handler, it passes its own caption rather than
                    // strMessageBoxCaption. The dialog offers only Yes and No, so only an explicit
                    // "No" returns.
                    DialogResult result = MessageBox.Show("Warning : Email Messages or Attachments once deleted cannot be retrieved back. Are you sure you want to continue.", "LanvoTro LanvoTro EmailRaser Wizard", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.No)
                        return;

                    MessageStatus(-1);

                    try
                    {
                        // If a log from an earlier run already exists, two blank lines separate
                        // the new entry from it. The start stamp is kept in the strBkpDateTime
                        // field so it outlives this method. Any failure while logging is ignored
                        // and the run still starts.
                        string strPath = strInstallationPath + @"\SavingLog.txt";
                        if (File.Exists(strPath))
                        {
                            WriteLog("");
                            WriteLog("");
                        }

                        // The format "dd-MM-yyyy hh-mm" uses a 12-hour clock with no AM/PM marker
                        // and dashes instead of colons. buttonBrowse_Click builds file and folder
                        // names from the same pattern.
                        string strBkpStartDateTime = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                        strBkpDateTime = strBkpStartDateTime;
                        string strBkpStart = "Start Date & Time : " + strBkpStartDateTime;
                        WriteLog("------------------------------------------------------------------------------");
                        WriteLog(strBkpStart);
                        WriteLog("------------------------------------------------------------------------------");
                    }
                    catch
                    {

                    }

                        // EraseEmailMessages runs on a plain Thread rather than the
                        // BackgroundWorker. The controls below are disabled before Start so the
                        // settings cannot be changed while the run is in progress.
                        thread = new Thread(EraseEmailMessages);

                    if (thread != null)
                    {
                        // Changing the text to "Stop" sends the next click on this button into the
                        // stop branch above.
                        buttonConvert.Text = "Stop";
                        buttonBrowse.Enabled = false;
                        comboBoxFileNaming.Enabled = false;
                        labelFileNaming.Enabled = false;
                        comboBoxSavingType.Enabled = false;
                        checkBoxBackup.Enabled = false;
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
                        comboBoxSavingType.Enabled = false;
                        checkBoxChilkatSave.Enabled = false;
                        groupBoxEmailAccount.Enabled = false;
                        groupBoxSourceIMAP.Enabled = false;
                            buttonNext.Enabled = false;
                        buttonPrevious.Enabled = false;
                    }

                    thread.Start();


                }

            }
            catch (Exception ex)
            {
                // Any exception while preparing or starting the run is shown as the full exception
                // text, including the stack trace.
                MessageBox.Show(ex.ToString());

            }
        }
        #endregion

        #region Check Event-Backup
        /// <summary>
        /// Checking the box turns quick mode off and shows every filter control. Unchecking hides
        /// the filters but does not touch quick mode or clear the values already entered. Those
        /// values then skip the blank-field checks in buttonConvert_Click, because those checks run
        /// only while this box is checked.
        /// </summary>
        private void checkBoxBackup_CheckedChanged(object sender, EventArgs e)
        {

            if (checkBoxBackup.Checked)
            {

                checkBoxQuickMode.Checked = false;
                panelBackupSettings.Visible = true;
                checkBoxDate.Visible = true;
                checkBoxFrom.Visible = true;
                checkBoxSubject.Visible = true;
                checkBoxTo.Visible = true;
                dateTimePickerFrom.Visible = true;
                dateTimePickerTo.Visible = true;
                labelDate.Visible = true;
                textBoxFrom.Visible = true;
                textBoxTo.Visible = true;
                textBoxSubject.Visible = true;
                checkBoxAttachments.Visible = true;
                checkBoxAttachmentsSize.Visible = true;
                textBoxAttachmentSize.Visible = true;
                checkBoxUnreadMails.Visible = true;
                checkBoxEmailSize.Visible = true;
                numericUpDownEmailSize.Visible = true;
                labelEmailSize.Visible = true;
                checkBoxEmailMonths.Visible = true;
                numericUpDownEmailOlder.Visible = true;
                labelEmailOlder.Visible = true;
                checkBoxSocialNotification.Visible = true;
            }
            else
            {
                panelBackupSettings.Visible = false;
                checkBoxDate.Visible = false;
                checkBoxFrom.Visible = false;
                checkBoxSubject.Visible = false;
                checkBoxTo.Visible = false;
                dateTimePickerFrom.Visible = false;
                dateTimePickerTo.Visible = false;
                labelDate.Visible = false;
                textBoxFrom.Visible = false;
                textBoxTo.Visible = false;
                textBoxSubject.Visible = false;
                checkBoxAttachments.Visible = false;
                checkBoxAttachmentsSize.Visible = false;
                textBoxAttachmentSize.Visible = false;
                checkBoxUnreadMails.Visible = false;
                checkBoxEmailSize.Visible = false;
                numericUpDownEmailSize.Visible = false;
                labelEmailSize.Visible = false;
                checkBoxEmailMonths.Visible = false;
                numericUpDownEmailOlder.Visible = false;
                labelEmailOlder.Visible = false;
                checkBoxSocialNotification.Visible = false;
            }
        }

        #endregion

        #region help click
        /// <summary>
        /// Opens a help page through Process.Start, chosen by iListViewSelectedIndex. Index 34 has
        /// its own page. Indices 41, 75 and 90 get the impersonation page when
        /// checkBoxOffice365Impersonation is checked and the IMAP page otherwise. Every other index
        /// gets the IMAP page.
        /// </summary>
        private void labelIMAPSourceQuestion_Click(object sender, EventArgs e)
        {
            if (iListViewSelectedIndex == 34)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendorsite.example/delete-all-email-messages/help/hostgator.html"));
            }
            else if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
            {
                if (checkBoxOffice365Impersonation.Checked)
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/admin-impersonation.html"));
                else
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://mailhelp.example/help/imap.html"));
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://mailhelp.example/help/imap.html"));
            }
        }
        #endregion

        private void textBoxPortNo_TextChanged(object sender, EventArgs e)
        {
            
        }


        #region Saving Option
        private void objectListViewSavingOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
           
        }
        #endregion






        #region Combobox Saving type dropdown
        /// <summary>
        /// Shows the saving option list in place of the combo's own drop-down. Index 0 is selected
        /// first and then replaced by 22 or 23 for two ProductRegistryValue strings. The list gets
        /// focus with its focused item set to the selection, so keyboard navigation starts from
        /// there. SelectedItems[0] relies on one of those assignments having selected an item.
        /// </summary>
        private void comboBoxSavingType_DropDown(object sender, EventArgs e)
        {
            objectListViewSavingOptions.Visible = true;
            objectListViewSavingOptions.SelectedIndex = 0;

            if (blIMAPProduct)
            {
                if (ProductRegistryValue == "EmailAddExtWizard")
                    objectListViewSavingOptions.SelectedIndex = 22;
                else if (ProductRegistryValue == "EmailAttExtDownload")
                    objectListViewSavingOptions.SelectedIndex = 23;

            }

            objectListViewSavingOptions.Focus();
            objectListViewSavingOptions.FocusedItem = objectListViewSavingOptions.SelectedItems[0];
        }
        #endregion

        #region Browse Button

        /// <summary>
        /// Picks the destination according to the saving type. Indices 0 and 13 go to the else
        /// branch. Every other index asks for a folder and, except for 15, creates a timestamped
        /// subfolder inside it and sets TypePST to "Multiple". Cancelling any dialog returns with
        /// txtPath unchanged.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (iCurrentComboBoxSavingTypeIndex != 0 && iCurrentComboBoxSavingTypeIndex != 13)
            {
                if (folderBrowserDialogDestination.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                string strMailDateTime = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                string strFolderSavePath = folderBrowserDialogDestination.SelectedPath;

                // The subfolder name is strProductDest (or "EmailRaserWizard" for non-IMAP
                // builds), then an underscore, then the stamp. Picking a folder twice in the same
                // minute therefore names the same subfolder, and Directory.CreateDirectory returns
                // without error when it already exists.
                if (blIMAPProduct)
                    strFolderSavePath = strFolderSavePath + "\\" + strProductDest + "_" + strMailDateTime;
                else
                    strFolderSavePath = strFolderSavePath + "\\EmailRaserWizard_" + strMailDateTime;

                // Saving type 15 uses the chosen folder exactly as picked, creates nothing, and
                // also stores the path in strThunderbirdMailFolder. TypePST is not changed on this
                // path.
                if (iCurrentComboBoxSavingTypeIndex != 15)
                {

                    Directory.CreateDirectory(strFolderSavePath);
                    txtPath.Text = strFolderSavePath;
                    TypePST = "Multiple";
                }
                else
                {
                    strFolderSavePath = folderBrowserDialogDestination.SelectedPath;
                    txtPath.Text = strFolderSavePath;
                    strThunderbirdMailFolder = strFolderSavePath;
                }
            }
            else
            {
                // In batch mode, saving type 0 takes the same folder-plus-timestamped-subfolder
                // path as the other types but sets TypePST to "Single". Without batch mode, a
                // single file is chosen through the save dialog.
                if (iCurrentComboBoxSavingTypeIndex == 0)
                {

                    if (checkBoxBatchMode.Checked)
                    {
                        if (folderBrowserDialogDestination.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        string strMailDateTime = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                        string strFolderSavePath = folderBrowserDialogDestination.SelectedPath;

                        if (blIMAPProduct)
                            strFolderSavePath = strFolderSavePath + "\\" + strProductDest + "_" + strMailDateTime;
                        else
                            strFolderSavePath = strFolderSavePath + "\\EmailRaserWizard_" + strMailDateTime;
                        Directory.CreateDirectory(strFolderSavePath);
                        txtPath.Text = strFolderSavePath;
                        TypePST = "Single";
                    }
                    else
                    {
                        // When blOffice365Admin is set, the suggested file name is the stamp
                        // alone; otherwise it is prefixed with strProductDest or
                        // "EmailRaserWizard". After a confirmed choice, FileName is set back to
                        // the suggestion, so the shared dialog next opens on it rather than on the
                        // path just picked.
                        if (blOffice365Admin)
                        {
                            string strMailDateTime = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                            string strFileName = strMailDateTime;
                            saveFileDialogDestination.FileName = strFileName;

                            if (saveFileDialogDestination.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }
                            txtPath.Text = saveFileDialogDestination.FileName;
                            saveFileDialogDestination.FileName = strFileName;
                            TypePST = "Single";
                        }
                        else
                        {
                            string strMailDateTime = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                            string strFileName;

                            if (blIMAPProduct)
                                strFileName = strProductDest + "_" + strMailDateTime;
                            else
                                strFileName = "EmailRaserWizard_" + strMailDateTime;

                            saveFileDialogDestination.FileName = strFileName;

                            if (saveFileDialogDestination.ShowDialog() != DialogResult.OK)
                            {
                                return;
                            }
                            txtPath.Text = saveFileDialogDestination.FileName;
                            saveFileDialogDestination.FileName = strFileName;
                            TypePST = "Single";
                        }
                        

                    }
                }
                else if (iCurrentComboBoxSavingTypeIndex == 13)
                {
                    if (checkBoxBatchMode.Checked)
                    {
                        if (folderBrowserDialogDestination.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }

                        string strMailDateTime = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                        string strFolderSavePath = folderBrowserDialogDestination.SelectedPath;

                        if (blIMAPProduct)
                            strFolderSavePath = strFolderSavePath + "\\" + strProductDest + "_" + strMailDateTime;
                        else
                            strFolderSavePath = strFolderSavePath + "\\EmailRaserWizard_" + strMailDateTime;

                        Directory.CreateDirectory(strFolderSavePath);
                        txtPath.Text = strFolderSavePath;
                        TypePST = "Single";
                    }
                    else
                    {
                        string strMailDateTime = DateTime.Now.ToString("MM-dd-yyyy hh-mm");
                        string strFileName;

                        if (blIMAPProduct)
                            strFileName = strProductDest + "_" + strMailDateTime;
                        else
                            strFileName = "EmailRaserWizard_" + strMailDateTime;

                        saveFileDialogDestination.FileName = strFileName;
                        saveFileDialogDestination.Filter = "*.nsf  |  *.nsf";

                        if (saveFileDialogDestination.ShowDialog() == DialogResult.OK)
                        {
                            txtPath.Text = saveFileDialogDestination.FileName;
                            TypePST = "Single";
                        }

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Marks every key as handled and suppresses it, so the source list ignores all keyboard
        /// input, including arrow keys and typed characters.
        /// </summary>
        private void objectListViewSource_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Handles mouse clicks on the tab strip. The source tab is index 0, and the folder tab is
        /// index 2 in batch mode and 1 otherwise. On the source tab, the Source toolbar button is
        /// disabled and Export is enabled. On the folder tab the two are reversed, and the tree
        /// replaces pictureBoxIMAP for IMAP products outside the seven-string list. Clicking any
        /// other tab changes nothing.
        /// </summary>
        private void tabControlMsg_Click(object sender, EventArgs e)
        {
            if (checkBoxBatchMode.Checked)
            {
                if (tabControlMsg.SelectedIndex == 0)
                {

                    if (blIMAPProduct)
                    {
                        if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                        {
                            objectListViewSource.Visible = false;
                            treeViewMail.Visible = false;
                            pictureBoxIMAP.Visible = true;
                        }
                        else
                            objectListViewSource.Visible = true;
                    }

                    else
                        objectListViewSource.Visible = true;

                    toolStripButtonSource.Enabled = false;
                    tBarButtonExport.Enabled = true;
                }
                else if (tabControlMsg.SelectedIndex == 2)
                {
                    // Leaving the source tab hides objectListViewSource for the listed products
                    // and non-IMAP builds. For the other IMAP products it swaps the picture for
                    // the folder tree instead.
                    tBarButtonExport.Enabled = false;
                    toolStripButtonSource.Enabled = true;
                    if (blIMAPProduct)
                    {
                        if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                        {
                            pictureBoxIMAP.Visible = false;
                            treeViewMail.Visible = true;
                        }
                        else
                            objectListViewSource.Visible = false;
                    }
                    else
                        objectListViewSource.Visible = false;
                    
                    // With saving type 0 in batch mode, checkBoxPST is shown only when
                    // blOffice365Admin is set. The file-naming combo and its label are hidden
                    // either way.
                    if (iCurrentComboBoxSavingTypeIndex == 0)
                    {
                        if (blOffice365Admin)
                        {
                            checkBoxPST.Visible = true;
                            comboBoxFileNaming.Visible = false;
                            labelFileNaming.Visible = false;
                        }
                        else
                        {
                            checkBoxPST.Visible = false;
                            comboBoxFileNaming.Visible = false;
                            labelFileNaming.Visible = false;
                        }

                    }


                }
            }
            else
            {
                // Same steps as the batch branch above, but the folder tab sits at index 1 here.
                if (tabControlMsg.SelectedIndex == 0)
                {
                    if (blIMAPProduct)
                    {
                        if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                        {
                            objectListViewSource.Visible = false;
                            treeViewMail.Visible = false;
                            pictureBoxIMAP.Visible = true;
                        }
                        else
                            objectListViewSource.Visible = true;
                    }

                    else
                        objectListViewSource.Visible = true;

                    toolStripButtonSource.Enabled = false;
                    tBarButtonExport.Enabled = true;
                }
                else if (tabControlMsg.SelectedIndex == 1)
                {
                    tBarButtonExport.Enabled = false;
                    toolStripButtonSource.Enabled = true;
                    if (blIMAPProduct)
                    {
                        if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                        {
                            pictureBoxIMAP.Visible = false;
                            treeViewMail.Visible = true;
                        }
                        else
                            objectListViewSource.Visible = false;
                    }
                    else
                        objectListViewSource.Visible = false;

                    // Without batch mode, checkBoxPST stays hidden whatever blOffice365Admin
                    // holds.
                    if (iCurrentComboBoxSavingTypeIndex == 0)
                    {
                        checkBoxPST.Visible = false;
                        comboBoxFileNaming.Visible = false;
                        labelFileNaming.Visible = false;
                    }
                }

            }
        }

        private void objectListViewSource_SelectedIndexChanged(object sender, EventArgs e)
        {
           
         
        }

        /// <summary>
        /// Setting SelectedIndex from code does not raise the tab control's Click event. So the
        /// visibility and button toggles that tabControlMsg_Click makes for tab 0 are repeated
        /// here, and mItemSource_Click repeats them again.
        /// </summary>
        private void toolStripButtonSource_Click(object sender, EventArgs e)
        {
            if (blIMAPProduct)
            {
                if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                {
                    objectListViewSource.Visible = false;
                    treeViewMail.Visible = false;
                    pictureBoxIMAP.Visible = true;
                }
                else
                    objectListViewSource.Visible = true;
            }

            else
                objectListViewSource.Visible = true;

            tabControlMsg.SelectedIndex = 0;
            toolStripButtonSource.Enabled = false;
            tBarButtonExport.Enabled = true;
        }

        /// <summary>
        /// Chooses the troubleshooting page by iListViewSelectedIndex. Indices 3, 14 and 19 each
        /// have their own page, and 0 and 1 share one. Every other index goes to one of two general
        /// settings pages, chosen by blCalromexProduct.
        /// </summary>
        private void labelTroubleShooting_Click(object sender, EventArgs e)
        {
            if (iListViewSelectedIndex == 3)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendorsite.example/yahoo/backup/app-password.html"));
            }
            else if (iListViewSelectedIndex == 14)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/blog/yandex-settings-imap-and-app-password/"));
            }
            else if (iListViewSelectedIndex == 19)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/settings/icloud-app-password.html"));
            }
            else if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/settings/gmail.html"));
            }
            else
            {
                if (blCalromexProduct)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.partnerapps.example/email/settings.html"));
                }
                else
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/settings.html"));
                }
            }
        }

        private void labelIMAPQuestion_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/imap.html"));
        }

        /// <summary>
        /// Menu counterpart of toolStripButtonSource_Click, with the same effect.
        /// </summary>
        private void mItemSource_Click(object sender, EventArgs e)
        {
            if (blIMAPProduct)
            {
                if (ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
                {
                    objectListViewSource.Visible = false;
                    treeViewMail.Visible = false;
                    pictureBoxIMAP.Visible = true;
                }
                else
                    objectListViewSource.Visible = true;

            }

            else
                objectListViewSource.Visible = true;

            tabControlMsg.SelectedIndex = 0;
            toolStripButtonSource.Enabled = false;
            tBarButtonExport.Enabled = true;
        }

        private void lblRequestFeature_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendorsite.example/delete-all-email-messages/request-feature.html?p=EmailRaserWizard"));
        }

        private void objectListViewSavingOptions_Enter(object sender, EventArgs e)
        {


        }

        private void objectListViewSavingOptions_MouseClick(object sender, MouseEventArgs e)
        {
           

        }

        private void objectListViewSavingOptions_MouseMove(object sender, MouseEventArgs e)
        {

        }

        private void objectListViewSavingOptions_Click(object sender, EventArgs e)
        {
        
            int itemIndex = this.objectListViewSavingOptions.SelectedIndex;
        }

        private void objectListViewSavingOptions_ItemActivate(object sender, EventArgs e)
        {

        }

        private void objectListViewSavingOptions_CellClick(object sender, CellClickEventArgs e)
        {

        }

        private void objectListViewSavingOptions_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void objectListViewSavingOptions_ColumnClick(object sender, ColumnClickEventArgs e)
        {
           
               
        }

        /// <summary>
        /// Setting Capture sends later mouse input to the saving option list until capture is
        /// released.
        /// </summary>
        private void comboBoxSavingType_Click(object sender, EventArgs e)
        {
            this.objectListViewSavingOptions.Capture = true;
        }

        #region Impersonation Types
        /// <summary>
        /// For indices 5, 41, 75 and 90, the box only sets the admin label text (index 5 gets one
        /// wording, the other three another) and shows or hides labelImpersonation and
        /// labelAdminHelp. It then returns early, so iReadingMethod keeps its previous value for
        /// those indices.
        /// </summary>
        private void checkBoxOffice365Impersonation_CheckedChanged(object sender, EventArgs e)
        {
            if (iListViewSelectedIndex == 5 || iListViewSelectedIndex==41 || iListViewSelectedIndex== 75 || iListViewSelectedIndex == 90)
            {

                if(iListViewSelectedIndex==5)
                    labelImpersonation.Text = "(Login using Office 365 Admin Account to Backup All User Accounts)";
                else
                    labelImpersonation.Text = "(Login using Exchange Server Admin Account to Backup All User Accounts)";


                if (checkBoxOffice365Impersonation.Checked)
                { 
                    
                    labelImpersonation.Visible = true;
                    labelAdminHelp.Visible = true;
                }
                else
                {
                    labelImpersonation.Visible = false;
                    labelAdminHelp.Visible = false;
                }
                return;
            }

            // For every other index, checked selects reading method 0 and unchecked selects 1.
            if (checkBoxOffice365Impersonation.Checked)
                iReadingMethod = 0;
            else
                iReadingMethod = 1;
        }
        #endregion

 
        /// <summary>
        /// The impersonation page opens only when blOffice365Admin is set and the saving type is
        /// Microsoft365, 25 or 26. The saving type is an int list index, which is why
        /// OutputSaveType is cast for the comparison. Every other case opens the default-folders
        /// page.
        /// </summary>
        private void labelCloudDefaultFolders_Click(object sender, EventArgs e)
        {
            if(blOffice365Admin)
            {
                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365 || iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/admin-impersonation.html"));
                    
                }
                else
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/default-folders.html"));
                }
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/default-folders.html"));
            }
        }

        /// <summary>
        /// Two ProductRegistryValue strings of IMAP products each open their own page. Every other
        /// product, and any non-IMAP build, opens the impersonation page.
        /// </summary>
        private void labelAdminHelp_Click(object sender, EventArgs e)
        {
            if (blIMAPProduct)
            {
                if (ProductRegistryValue == "GodaddyBkpWizard")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/godaddy-exchange.html"));
                }
                else if (ProductRegistryValue == "RackspaceBkpWizard")
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/rackspace-exchange.html"));
                }
                else
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/admin-impersonation.html"));
                }
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://mailhelp.example/help/admin-impersonation.html"));
            }
        }

        /// <summary>
        /// The header row has RowIndex -1 and is ignored. Only content clicks in column 2 of a data
        /// row open the menu.
        /// </summary>
        private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 2)
            {
                // attach row index to menu handler
                contextMenuStrip.Tag = e.RowIndex;

                // show popup menu at mouse position
                contextMenuStrip.Show(Cursor.Position);
            }
        }
        /// <summary>
        /// Returns from a run to the folder tab and undoes the locking done when the run started.
        /// The tab index is 1, plus one for batch mode and one more for proxy, so batch with proxy
        /// lands on 3.
        /// </summary>
        private void buttonPreviousTab_Click(object sender, EventArgs e)
        {
            if (checkBoxBatchMode.Checked)
                tabControlMsg.SelectedIndex = 2;
            else
                tabControlMsg.SelectedIndex = 1;

            if (checkBoxProxy.Checked)
                if (checkBoxBatchMode.Checked)
                    tabControlMsg.SelectedIndex = 3;
                else
                    tabControlMsg.SelectedIndex = 2;

            // The extra target-users tab is removed only when target batch mode is both checked
            // and visible.
            if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
                tabControlMsg.TabPages.Remove(tabExchangeUsers);

            currentProgressBar.Visible = false;
            MailsConvertedCount.Visible = false;
            MailsConvertedCount.Text = "";
            // TypePST goes back to "Multiple" and blStop is cleared, so the next run does not
            // start already flagged to stop.
            TypePST = "Multiple";
            comboBoxFileNaming.Enabled = false;
            comboBoxFileNaming.Visible = false;
            labelFileNaming.Visible = false;
            blStop = false;
            comboBoxSavingType.Enabled = true;
            checkBoxBackup.Enabled = true;
            checkBoxSelectiveFolders.Enabled = true;
            // The sent-folder and exclude-body options are enabled only while
            // checkBoxSelectiveFolders is checked.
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
            txtPath.Visible = false;
            buttonBrowse.Visible = false;



            // The credential fields are first shown and enabled, then hidden again when target
            // batch mode is checked and visible. With the SmarterMail saving type, the server and
            // port fields and their labels are hidden as well.
            labelEmailOffice365.Visible = true;
            textBoxOffice365Email.Visible = true;
            labelPwdOffice365.Visible = true;
            textBoxOffice365Pwd.Visible = true;
            textBoxOffice365Email.Enabled = true;
            textBoxOffice365Pwd.Enabled = true;

            textBoxIMAP.Enabled = true;
            textBoxPortNo.Enabled = true;
            checkBoxChilkatSave.Enabled = true;


            if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible)
            {
                textBoxOffice365Email.Visible = false;
                textBoxOffice365Pwd.Visible = false;
                labelEmailOffice365.Visible = false;
                labelPwdOffice365.Visible = false;

                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                {
                    textBoxIMAP.Visible = false;
                    textBoxPortNo.Visible = false;
                    labelIMAP.Visible = false;
                    labelPortNo.Visible = false;
                    labelIMAPQuestion.Visible = false;
                }
            }
            // Setting the text to "Backup" puts buttonConvert_Click back on its start branch,
            // because that handler tests only for the text "Stop".
            buttonConvert.Text = "Backup";
        }
        #endregion
    }
}
