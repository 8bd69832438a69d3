/*
 * Deletes messages, or whole folders in quick mode, from the source IMAP folders chosen in the
 * wizard, after first copying each chosen folder's path into the selected output: a PST, a Notes
 * database, a target IMAP account, an Exchange mailbox, mbox files or plain directories.
 * ReadFolderStructure hands some products and list indexes to sibling readers. Otherwise it opens
 * one source connection through MailBee or Aspose and walks ListSelectedPath, reading
 * ListSelectedTags at the same index. In batch mode the account named in each path switches the
 * credentials, the output root and the connection. Form fields such as blStop, strMailUserName,
 * mboxrdStorageWriter and blFlatFolderHierarchy carry state between steps and back to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using MailBee.ImapMail;
using Domino;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region Export Lotus Notes
        /// <summary>
        /// iSavingType selects the output kind. objMStorageReader and strTreePath are only passed
        /// on to the sibling readers. folderInfo_Write and folderPath are the PST and file-system
        /// roots, and strCurrentFolder is overwritten for each path. The three target clients are
        /// the IMAP target in Aspose, Chilkat and MailBee form. Nothing is returned: progress goes
        /// to MessageStatus, MessageStatusConverted and WriteLog, problems go to message boxes, and
        /// a stop or a fatal setup error leaves the form field blStop true.
        /// </summary>
        public void ReadFolderStructure(int iSavingType, MboxrdStorageReader objMStorageReader, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, ImapClient clientImapTarget, Chilkat.Imap clientImapTargetChilkat, Imap clientImapTargetX)
        {
            // With the IMAP product flag set, one product registry value sends the whole call to
            // ReadFolderStructureUsingPOP3 with the same arguments and returns. Any other product
            // value falls through to the list-index checks. Without the flag the product value is
            // not read at all.
            if (blIMAPProduct)
            {
                if (ProductRegistryValue == "POP3BkpWizard")
                {
                    ReadFolderStructureUsingPOP3(iSavingType, objMStorageReader, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, clientImapTarget, clientImapTargetChilkat, clientImapTargetX);
                    return;
                }
            }

            // Source list indexes 5, 6, 41, 74, 75 and 90 are handled in full by
            // ReadFolderStructure_Office365, and index 19 by ReadFolderStructure_Mdaemon. Both
            // calls return at once, so none of the connection setup below runs for those indexes.
            // Every other index is served by the rest of this method.
            if (iListViewSelectedIndex == 5 || iListViewSelectedIndex == 6 || iListViewSelectedIndex == 41 || iListViewSelectedIndex == 74 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
            {
                ReadFolderStructure_Office365(iSavingType, objMStorageReader, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, clientImapTarget, clientImapTargetChilkat, clientImapTargetX);
                return;
            }
            else if (iListViewSelectedIndex == 19)
            {
                ReadFolderStructure_Mdaemon(iSavingType, objMStorageReader, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, clientImapTarget, clientImapTargetChilkat, clientImapTargetX);
                return;
            }

            // Everything after the dispatch runs inside this one try. An exception that gets past
            // the many inner handlers ends the method, and the final catch sets blStop.
            try
            {
                // Both progress counters start at zero for the run. In batch mode they are reset
                // again at each account switch, so the figures shown belong to the current
                // account.
                MessageStatus(0);
                MessageStatusConverted(0);

                // At most one of these two source clients is live at a time, chosen by
                // iReadingMethod: imap for MailBee when it is 1, clientImap for Aspose otherwise.
                // Later code picks a client with the test 'imap != null && iReadingMethod == 1',
                // and the final cleanup uses whichever one is non-null. In batch mode both stay
                // null until the first path names a known account.
                ImapClient clientImap = null;
                Imap imap = null;

                // Outside batch mode the single account in strMailUserName is logged and connected
                // now. In batch mode connecting waits until the per-account block below.
                if (checkBoxBatchMode.Checked == false)
                {
                    try
                    {
                        // The account is logged once here. Batch mode logs at each account switch
                        // instead. A failure to write the log is ignored and cannot stop the run.
                        string strWriteLine = "Selected Source : " + strMailUserName;
                        WriteLog(strWriteLine);
                    }
                    catch { }

                    if (iReadingMethod == 1)
                    {
                        // MailBee reading, method 1, goes through a SOCKS5 proxy when the proxy
                        // box is on. The same three proxy settings are repeated wherever this
                        // client is rebuilt for a new account.
                        imap = new Imap();

                        if (checkBoxProxy.Checked == true)
                        {
                            imap.Proxy.Name = strProxyAddress;
                            // The proxy port text is parsed here. A non-numeric port throws before
                            // any connect, and the outer catch ends the method as aborted.
                            imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                            imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Socks5;
                        }

                        bool blErrorOccured = true;

                        try
                        {
                            // Connect and Login must both return true. A false Login disconnects,
                            // and any exception is swallowed, so every kind of failure reaches the
                            // check below with blErrorOccured still true.
                            if (imap.Connect(strSourceIMAP, iPortNoSource) == true)
                            {
                                if (imap.Login(strMailUserName, strMailPassword) == true)
                                    blErrorOccured = false;
                                else
                                    imap.Disconnect();
                            }
                        }
                        catch
                        { }

                        // A failed source login stops the run before any folder is touched. blStop
                        // tells the caller that the run ended. The same message text is used for
                        // every source connection failure in this method.
                        if (blErrorOccured == true)
                        {
                            blStop = true;
                            string strMessageDesc = "Problem in deletion. Please try again or Contact Support.";
                            TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption);
                            return;
                        }
                    }
                    else
                    {
                        // For the Aspose reader only construction and option setting happen here.
                        // A throw, for example from a proxy port that is not a number, ends the
                        // run with the same message and blStop as a failed MailBee login.
                        try
                        {
                            clientImap = new ImapClient(strSourceIMAP, iPortNoSource, strMailUserName, strMailPassword);
                            clientImap.SecurityOptions = SecurityOptions.Auto;

                            if (checkBoxProxy.Checked == true)
                            {
                                Proxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                clientImap.Proxy = proxy;
                            }
                        }
                        catch
                        {
                            blStop = true;
                            string strMessageDesc = "Problem in deletion. Please try again or Contact Support.";
                            TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption);
                            return;
                        }
                    }
                }

                // fileStreamLotusFilter is only ever closed and cleared in this method, at the
                // mbox steps, when it is not null.
                FileStream fileStreamLotusFilter = null;
                // folderInfoTemp and folderPathTemp hold the output root for the current account.
                // Each selected path first resets folderInfo_Write and folderPath from them,
                // because the segment walks below move those two down the tree. Without the reset,
                // a second path would be nested under the first.
                FolderInfo folderInfoTemp = folderInfo_Write;
                string folderPathTemp = folderPath;
                // strMailUserNameTemp names the account whose output root and source connection
                // are currently set up. In batch mode a different strMailUserName triggers the
                // per-account block. strLastLoginID plays the same role for the Exchange log
                // lines, so they are written only when the target mailbox changes.
                string strMailUserNameTemp = string.Empty;
                string strLastLoginID = string.Empty;

                // ListSelectedPath and ListSelectedTags are read at the same index. The path
                // drives the output folders and the display label. The tag gives the source folder
                // name on the server for the message phase.
                for (int iSelected = 0; iSelected < ListSelectedPath.Count; iSelected++)
                {
                    try
                    {
                        if (checkBoxBatchMode.Checked == true)
                        {
                            bool blFound = false;

                            string strBatchSelected = ListSelectedPath[iSelected];
                            int iCmdLocIndex = strBatchSelected.IndexOf('\\');
                            if (iCmdLocIndex != -1)
                            {
                                strBatchSelected = strBatchSelected.Substring(0, iCmdLocIndex);
                                for (int iBatchAccount = 0; iBatchAccount < strBatchEmailID.Count; iBatchAccount++)
                                {
                                    if (string.Compare(strBatchSelected, strBatchEmailID[iBatchAccount], true) == 0)
                                    {
                                        blFound = true;
                                        strMailUserName = strBatchSelected;
                                        strMailPassword = strBatchPasswords[iBatchAccount];
                                        break;
                                    }
                                }
                            }

                            // A path without a backslash, or whose account is not in the batch
                            // list, is skipped entirely, message phase included.
                            if (blFound == false)
                            {
                                continue;
                            }

                            // Each change of strMailUserName rebuilds the output root and
                            // reconnects the source, so paths of one account are handled with one
                            // connection. The switch is recorded in strMailUserNameTemp only at
                            // the end of this block. A path skipped inside the block with continue
                            // therefore leaves the account unrecorded, and the account's next path
                            // runs the whole block again.
                            if (strMailUserName != strMailUserNameTemp)
                            {
                                MessageStatus(0);
                                MessageStatusConverted(0);

                                try
                                {
                                    string strWriteLine = "Selected Source : " + strMailUserName;
                                    WriteLog(strWriteLine);
                                }
                                catch { }

                                // Saving type 0 gives each account its own Unicode PST. The
                                // previous account's storage object is disposed first, with errors
                                // ignored, before the field is reused for the new file.
                                if (iSavingType == 0)
                                {
                                    try
                                    {
                                        if (objPersStorage != null)
                                            objPersStorage.Dispose();
                                    }
                                    catch { }

                                    try
                                    {
                                        if (!System.IO.Directory.Exists(txtPath.Text))
                                            System.IO.Directory.CreateDirectory(txtPath.Text);

                                        string strFolderPath = txtPath.Text.Trim() + "\\" + strMailUserName + ".pst";
                                        // The store's display name is the save dialog's file name,
                                        // an underscore and the account, joined in that order.
                                        string strNewDisplayName = saveFileDialogDestination.FileName + "_" + strMailUserName;
                                        objPersStorage = PersonalStorage.Create(strFolderPath, FileFormatVersion.Unicode);
                                        objPersStorage.Store.ChangeDisplayName(strNewDisplayName);

                                        // The new PST root becomes both the current write folder
                                        // and the per-account root that each path resets to.
                                        folderInfo_Write = objPersStorage.RootFolder;
                                        folderInfoTemp = folderInfo_Write;
                                    }
                                    catch (Exception exFile)
                                    {
                                        // A failure to create the PST stops the whole run and
                                        // shows the exception's own message.
                                        blStop = true;

                                        TopMostMessageBox.Show(exFile.Message, strMessageBoxCaption, MessageBoxButtons.OK);
                                        return;
                                    }
                                }
                                else if (iSavingType == 10)
                                {
                                    // Saving type 10 creates one Notes database per account from a
                                    // mail template, then grants Default reader access. m_Contact
                                    // and m_Mail are cleared first, so a failure in this step
                                    // leaves no handle from the previous account behind.
                                    NotesDatabase dbMailTemp = null;
                                    try
                                    {
                                        m_Contact = null;
                                        m_Mail = null;

                                        if (!System.IO.Directory.Exists(txtPath.Text))
                                            System.IO.Directory.CreateDirectory(txtPath.Text);

                                        string strNsfFile = txtPath.Text.Trim() + "\\" + strMailUserName + ".nsf";
                                        // The template name is built from strActualVersion. For
                                        // example, with strActualVersion '9' the name is
                                        // 'mail9.ntf', and the new database file is the account
                                        // name with '.nsf' in the output directory.
                                        string strTemplateMail = "mail" + strActualVersion + ".ntf";

                                        dbMailTemp = m_Nsfsession.GetDatabase("", strTemplateMail, true);
                                        m_Mail = dbMailTemp.CreateFromTemplate("", strNsfFile, true, 0);
                                        m_Mail.GrantAccess("Default", ACLLEVEL.ACLLEVEL_READER);
                                    }
                                    catch
                                    {
                                        // Any failure in the database step stops the whole run.
                                        blStop = true;
                                        string strMessageDesc = "Unable to create Lotus Notes Mail Nsf. Kindly contact support.";
                                        TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption, MessageBoxButtons.OK);
                                        return;
                                    }
                                }
                                else if (iSavingType == 13)
                                {
                                    try
                                    {
                                        // For an IMAP target, target batch mapping applies only
                                        // when its checkbox is both checked and visible. Then each
                                        // source account is paired with its own target account,
                                        // and the target connection is rebuilt before the account
                                        // folder is made.
                                        if (checkBoxBatchModeTarget.Checked == true && checkBoxBatchModeTarget.Visible == true)
                                        {
                                            // The source account is the batch account, or the one
                                            // selected account outside batch mode. With several
                                            // selected accounts and no batch mode it stays empty.
                                            string strSourceAccount = string.Empty;
                                            try
                                            {
                                                if (checkBoxBatchMode.Checked)
                                                    strSourceAccount = strMailUserName;
                                                else if (strAccountsSelected.Count == 1)
                                                    strSourceAccount = strAccountsSelected[0];

                                            }
                                            catch (Exception) { }

                                            string strTargetAccount = string.Empty;
                                            try
                                            {
                                                for (int iBatchTargetChange = 0; iBatchTargetChange < strAccountsSelected.Count; iBatchTargetChange++)
                                                {
                                                    try
                                                    {
                                                        if (strSourceAccount.IndexOf(strAccountsSelected[iBatchTargetChange], 0, strSourceAccount.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                                        {
                                                            strTargetAccount = strTargetAccountsSelected[iBatchTargetChange];
                                                            break;
                                                        }
                                                    }
                                                    catch { }
                                                }

                                                // A target of '...' marks a source that has no
                                                // target. That case, an unknown target and a failed
                                                // login all use continue. The inner loop has already
                                                // ended, so each continue moves the outer loop on to
                                                // the next selected path.
                                                if (strTargetAccount != "...")
                                                {
                                                    try
                                                    {
                                                        bool blTargetFound = false;
                                                        // The mapped target name must appear exactly, case
                                                        // included, in strBatchEmailIDTargets. Its password
                                                        // comes from the same index of
                                                        // strBatchPasswordsTargets, and both go into the
                                                        // target credential fields.
                                                        for (int iBatchTarget = 0; iBatchTarget < strBatchEmailIDTargets.Count; iBatchTarget++)
                                                        {
                                                            if (strTargetAccount == strBatchEmailIDTargets[iBatchTarget])
                                                            {
                                                                blTargetFound = true;
                                                                strMailUserNameTarget = strBatchEmailIDTargets[iBatchTarget];
                                                                strMailPasswordTarget = strBatchPasswordsTargets[iBatchTarget];
                                                                break;
                                                            }
                                                        }

                                                        if (!blTargetFound)
                                                        {
                                                            continue;
                                                        }

                                                        // CreateIMAPConnection replaces the three target
                                                        // clients by ref. CreateIMAPFolders runs against the
                                                        // new clients only after that call succeeds and the
                                                        // new target has been logged.
                                                        if (CreateIMAPConnection(ref clientImapTargetChilkat, ref clientImapTarget, ref clientImapTargetX) == false)
                                                        {
                                                            try
                                                            {
                                                                // A failed target login is only written to the log,
                                                                // and this path is skipped.
                                                                string strWriteLine = "Some Error encountered while checking User name && Password " + strTargetAccount + " Email Account.";
                                                                WriteLog(strWriteLine);
                                                            }
                                                            catch { }
                                                            continue;
                                                        }

                                                        try
                                                        {
                                                            string strWriteLine = "Target Email Account" + " : " + strMailUserNameTarget;
                                                            WriteLog(strWriteLine);
                                                        }
                                                        catch { }

                                                        CreateIMAPFolders(clientImapTargetChilkat, clientImapTarget, clientImapTargetX);
                                                    }
                                                    catch (Exception exTarget)
                                                    {
                                                        // An exception while switching the target shows a
                                                        // box that names the target, and only this path is
                                                        // skipped; the run goes on.
                                                        MessageBoxButtons btTargetMsg = MessageBoxButtons.OK;
                                                        string strTargetMsg = "Some Error encountered while checking User name && Password " + strTargetAccount + " user." + "\r\n" + exTarget.Message + ".";
                                                        MessageBox.Show(strTargetMsg, strMessageBoxCaption, btTargetMsg, MessageBoxIcon.Exclamation);
                                                        continue;
                                                    }
                                                }
                                                else
                                                    continue;
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                    catch { }

                                    // The account folder on the target is made in one of three
                                    // clients: Chilkat when checkBoxChilkatSave is on, otherwise
                                    // Aspose for writing method 0 and MailBee for any other value.
                                    // All three use the same naming rule.
                                    try
                                    {
                                        string strFolderPath = txtPath.Text.ToString();

                                        if (checkBoxChilkatSave.Checked == true)
                                        {
                                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            {
                                                string strTempMailID = strMailUserName;
                                                if (blFlatFolderHierarchy == true)
                                                {
                                                    strTempMailID = strTempMailID.Replace('.', '_');
                                                    strFolderPath = strFolderPath + "." + strTempMailID;
                                                }
                                                else
                                                    strFolderPath = strFolderPath + "/" + strMailUserName;
                                            }

                                            // Chilkat's CreateMailbox is called without an
                                            // existence check, and its result is not tested, so an
                                            // existing folder does not stop the step.
                                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                clientImapTargetChilkat.CreateMailbox(strFolderPath);
                                            else
                                            {
                                                // With the target's default folders chosen, no
                                                // account folder is kept. A mailbox named after
                                                // txtPath alone is deleted, with errors ignored. The
                                                // empty path then makes later segments start at the
                                                // target root.
                                                try
                                                {
                                                    clientImapTargetChilkat.DeleteMailbox(strFolderPath);
                                                }
                                                catch { }

                                                strFolderPath = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            // Writing method 0 uses the Aspose target client; any
                                            // other value uses the MailBee client. The name rule
                                            // is the same as in the Chilkat branch.
                                            if (iWritingMethod == 0)
                                            {
                                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                {
                                                    string strTempMailID = strMailUserName;
                                                    if (blFlatFolderHierarchy == true)
                                                    {
                                                        strTempMailID = strTempMailID.Replace('.', '_');
                                                        strFolderPath = strFolderPath + "." + strTempMailID;
                                                    }
                                                    else
                                                        strFolderPath = strFolderPath + "/" + strMailUserName;
                                                }

                                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                {
                                                    // ExistFolder guards the create, so a second run for
                                                    // the same account reuses the folder that is already
                                                    // there.
                                                    if (!clientImapTarget.ExistFolder(strFolderPath))
                                                        clientImapTarget.CreateFolder(strFolderPath);
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        clientImapTarget.DeleteFolder(strFolderPath);
                                                    }
                                                    catch { }

                                                    strFolderPath = string.Empty;
                                                }
                                            }
                                            else
                                            {
                                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                {
                                                    string strTempMailID = strMailUserName;
                                                    if (blFlatFolderHierarchy == true)
                                                    {
                                                        strTempMailID = strTempMailID.Replace('.', '_');
                                                        strFolderPath = strFolderPath + "." + strTempMailID;
                                                    }
                                                    else
                                                        strFolderPath = strFolderPath + "/" + strMailUserName;
                                                }

                                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                {
                                                    // For MailBee, existence is tested with a folder
                                                    // listing filtered to this exact name. An empty
                                                    // listing means the folder has to be created.
                                                    MailBee.ImapMail.FolderCollection folders = clientImapTargetX.DownloadFolders(false, null, strFolderPath);
                                                    if (folders.Count == 0)
                                                        clientImapTargetX.CreateFolder(strFolderPath);
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        clientImapTargetX.DeleteFolder(strFolderPath);
                                                    }
                                                    catch
                                                    { }

                                                    strFolderPath = string.Empty;
                                                }
                                            }
                                        }

                                        // The account folder, or an empty string under the
                                        // default-folders option, becomes the root that every
                                        // later path of this account resets to.
                                        folderPath = strFolderPath;
                                        folderPathTemp = folderPath;
                                    }
                                    catch
                                    {
                                        // Any error in the target account-folder step stops the
                                        // whole run.
                                        blStop = true;

                                        string strMessageDesc = "Unable to create backup. Kindly contact support.";
                                        TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption, MessageBoxButtons.OK);
                                        return;
                                    }
                                }
                                else if (iSavingType == 11 || iSavingType == 23)
                                {
                                    // For saving types 11 and 23, the account folder path is kept
                                    // in strOffice365Path and created under the chosen root. With
                                    // default folders chosen, the path is empty and no folder is
                                    // made.
                                    try
                                    {
                                        string strOffice365PathTemp = string.Empty;

                                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            strOffice365PathTemp = txtPath.Text.ToString() + "/" + strMailUserName;
                                        else
                                            strOffice365PathTemp = string.Empty;

                                        // strOffice365Path is a form field. It keeps the account
                                        // folder as the prefix for every later path of this
                                        // account in the Exchange folder step.
                                        strOffice365Path = strOffice365PathTemp;

                                        var client = Client;
                                        string strRootUri = string.Empty;
                                        {
                                            // checkBoxPMailbox picks the mailbox root URI from
                                            // mailboxInfo. Otherwise the literal
                                            // 'archivemsgfolderroot' is passed as the parent.
                                            if (checkBoxPMailbox.Checked == true)
                                                strRootUri = mailboxInfo.RootUri;
                                            else
                                                strRootUri = "archivemsgfolderroot";
                                        }

                                        // With checkBoxPST visible and on, no account folder is
                                        // made here; each path is instead mapped to its own target
                                        // mailbox further down.
                                        if (checkBoxPST.Checked == false || checkBoxPST.Visible == false)
                                        {
                                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                RootFolder = client.CreateFolder(strRootUri, strOffice365PathTemp);
                                        }
                                    }
                                    catch
                                    {
                                        // Any failure while making the Exchange account folder
                                        // stops the whole run.
                                        blStop = true;

                                        string strMessageDesc = "Unable to create backup. Kindly contact support.";
                                        TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption, MessageBoxButtons.OK);
                                        return;
                                    }
                                }
                                else if (iSavingType == 12)
                                {
                                    strMboxFilePath = txtPath.Text.Trim() + "\\" + strMailUserName;
                                    // File.Create makes the file empty, cutting an existing file
                                    // of that name to zero length. Close releases the handle at
                                    // once, so the file is not kept open.
                                    File.Create(strMboxFilePath).Close();

                                    strMboxFilePath = txtPath.Text.Trim() + "\\" + strMailUserName + ".sbd";
                                    if (!System.IO.Directory.Exists(strMboxFilePath))
                                        System.IO.Directory.CreateDirectory(strMboxFilePath);

                                    folderPath = strMboxFilePath;
                                    folderPathTemp = folderPath;
                                }
                                else if (iSavingType != 27)
                                {
                                    // Every other saving type except 27 gets a plain directory per
                                    // account under txtPath. Type 27 writes nothing locally, so
                                    // its folderPath stays as it was passed in.
                                    string strFolderPath = txtPath.Text.Trim() + "\\" + strMailUserName;
                                    if (!System.IO.Directory.Exists(strFolderPath))
                                        System.IO.Directory.CreateDirectory(strFolderPath);

                                    folderPath = strFolderPath;
                                    folderPathTemp = folderPath;
                                }

                                // The source connection is rebuilt with the new account's
                                // credentials. Outside batch mode this block never runs, and the
                                // first connection is used for the whole run.
                                if (iReadingMethod == 1)
                                {
                                    try
                                    {
                                        imap.Disconnect();
                                    }
                                    catch
                                    { }
                                    // On the first account switch imap is still null. The
                                    // Disconnect call above then throws, and the empty catch
                                    // absorbs it before the new client is made.
                                    imap = new Imap();

                                    if (checkBoxProxy.Checked == true)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Socks5;
                                    }

                                    bool blErrorOccured = true;

                                    try
                                    {
                                        if (imap.Connect(strSourceIMAP, iPortNoSource) == true)
                                        {
                                            if (imap.Login(strMailUserName, strMailPassword) == true)
                                                blErrorOccured = false;
                                            else
                                                imap.Disconnect();
                                        }
                                    }
                                    catch { }

                                    if (blErrorOccured == true)
                                    {
                                        blStop = true;
                                        string strMessageDesc = "Problem in deletion. Please try again or Contact Support.";
                                        TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption);
                                        return;
                                    }
                                }
                                else
                                {
                                    // The Aspose client of the previous account is disposed, or on
                                    // the first switch the null reference throws and is ignored. A
                                    // new client is then made with the new credentials and the
                                    // same proxy rule.
                                    try
                                    {
                                        clientImap.Dispose();
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        clientImap = new ImapClient(strSourceIMAP, iPortNoSource, strMailUserName, strMailPassword);
                                        clientImap.SecurityOptions = SecurityOptions.Auto;

                                        if (checkBoxProxy.Checked == true)
                                        {
                                            Proxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                            clientImap.Proxy = proxy;
                                        }
                                    }
                                    catch
                                    {
                                        blStop = true;
                                        string strMessageDesc = "Problem in deletion. Please try again or Contact Support.";
                                        TopMostMessageBox.Show(strMessageDesc, strMessageBoxCaption);
                                        return;
                                    }
                                }

                                // Recording the account here marks its output root and connection
                                // as ready. Later paths of the same account skip the whole block.
                                strMailUserNameTemp = strMailUserName;
                            }
                        }

                        // blStop is checked once per path. A stop set while handling the previous
                        // path, such as answering No to resume, takes effect before the next
                        // folder begins.
                        if (blStop == true)
                        {
                            break;
                        }

                        // The converted counter is reset for every path, while the read counter is
                        // reset only per account.
                        MessageStatusConverted(0);
                        string strSourceRead = string.Empty;
                        ExchangeFolderInfo folderInfoWriteExchange = new ExchangeFolderInfo();
                        // An empty path skips both the folder copying and the message phase for
                        // this index.
                        if (ListSelectedPath[iSelected].Length > 0)
                        {
                            // For saving types 11 and 23 with checkBoxPST visible and on, each
                            // path's source account is mapped to a target mailbox. That mailbox is
                            // impersonated, and its info replaces mailboxInfo before the folders
                            // are made.
                            if (checkBoxPST.Checked == true && checkBoxPST.Visible == true)
                                if (iSavingType == 11 || iSavingType == 23)
                                {
                                    // The source is the batch account, or the single selected
                                    // account outside batch mode. With several accounts selected
                                    // and no batch mode it stays empty.
                                    try
                                    {
                                        if (checkBoxBatchMode.Checked)
                                            strSourceRead = strMailUserName;
                                        else if (strAccountsSelected.Count == 1)
                                            strSourceRead = strAccountsSelected[0];

                                    }
                                    catch (Exception) { }

                                    string strTargetAccount = string.Empty;
                                    if (checkBoxPST.Checked == true && checkBoxPST.Visible == true)
                                        if (iSavingType == 11 || iSavingType == 23)
                                        {
                                            try
                                            {
                                                // The same prefix match as for IMAP targets is used:
                                                // the first selected account that the source starts
                                                // with, ignoring case, gives the target at that
                                                // index. A target of '...' skips the path.
                                                for (int iBatchTargetChange = 0; iBatchTargetChange < strAccountsSelected.Count; iBatchTargetChange++)
                                                {
                                                    try
                                                    {
                                                        if (strSourceRead.IndexOf(strAccountsSelected[iBatchTargetChange], 0, strSourceRead.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                                        {
                                                            strTargetAccount = strTargetAccountsSelected[iBatchTargetChange];
                                                            break;
                                                        }
                                                    }
                                                    catch { }
                                                }

                                                if (strTargetAccount != "...")
                                                {
                                                    try
                                                    {
                                                        // A failed impersonation is ignored. GetMailboxInfo
                                                        // then runs with whatever identity the client
                                                        // already has.
                                                        try
                                                        {
                                                            Client.ImpersonateUser(ItemChoice.SmtpAddress, strTargetAccount);
                                                        }
                                                        catch (Exception) { }

                                                        // mailboxInfo is a form field, so the target's
                                                        // folder URIs read here serve this path's Exchange
                                                        // folder step.
                                                        mailboxInfo = Client.GetMailboxInfo(strTargetAccount);
                                                        string strActualLogin = strTargetAccount;
                                                        // The source and target names are logged only when
                                                        // the target mailbox changes, so consecutive paths
                                                        // for one mailbox write one pair of lines. The
                                                        // second line names Office 365 for type 11 and
                                                        // Exchange for type 23.
                                                        if (strActualLogin != strLastLoginID)
                                                        {
                                                            if (strActualLogin.Length > 0)
                                                            {
                                                                try
                                                                {
                                                                    string strWriteLine = "Source User Name" + " : " + strSourceRead;
                                                                    WriteLog(strWriteLine);


                                                                    if (iSavingType == 11)
                                                                        strWriteLine = "Office 365 User Name" + " : " + strActualLogin;
                                                                    else
                                                                        strWriteLine = "Exchange User Name" + " : " + strActualLogin;

                                                                    WriteLog(strWriteLine);
                                                                }
                                                                catch { }
                                                            }

                                                            strLastLoginID = strActualLogin;
                                                        }
                                                    }
                                                    catch (Exception exGetFolders)
                                                    {
                                                        // A failure to read the target mailbox shows a box
                                                        // naming the user and skips this path. The continue
                                                        // reaches the outer loop, and the run goes on with
                                                        // the next path.
                                                        MessageBoxButtons btFoldersMSg = MessageBoxButtons.OK;
                                                        string strFolderMsg = "Some Error encountered during mail folder enumeration for " + strTargetAccount + " user." + "\r\n" + exGetFolders.Message + ".";
                                                        MessageBox.Show(strFolderMsg, strMessageBoxCaption, btFoldersMSg, MessageBoxIcon.Exclamation);
                                                        continue;
                                                    }
                                                }
                                                else
                                                    continue;
                                            }
                                            catch { }
                                        }
                                }

                            try
                            {
                                string strCurFolder = ListSelectedPath[iSelected];
                                try
                                {
                                    int iPos = strCurFolder.LastIndexOf(" (");
                                    if (iPos != -1)
                                    {
                                        strCurFolder = strCurFolder.Substring(0, iPos);
                                    }
                                }
                                catch
                                {

                                }

                                // With both checkboxes on, only folders whose name ends in 'sent
                                // items' or 'sent', ignoring case, go on. The empty then-branch
                                // lets those through, and every other path is skipped, message
                                // phase included.
                                if (checkBoxSelectiveFolders.Checked == true && checkBoxExportSentFolder.Checked == true)
                                {
                                    if (strCurFolder.ToLower().EndsWith("sent items") || strCurFolder.ToLower().EndsWith("sent"))
                                    { }
                                    else
                                        continue;

                                }

                                int iPosClose;
                                // Each path starts again from the account's roots. The walks below
                                // move folderInfo_Write and folderPath into the path, and those
                                // moves must not carry over to the next path.
                                folderInfo_Write = folderInfoTemp;
                                folderPath = folderPathTemp;
                                strCurrentFolder = strCurFolder;
                                string tempPath = strCurrentFolder;
                                while (true)
                                {
                                    int iPosOpen = tempPath.IndexOf(" (", 0);
                                    if (iPosOpen == -1)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        iPosClose = tempPath.IndexOf(')', iPosOpen);
                                        if (iPosClose != -1)
                                            tempPath = tempPath.Remove(iPosOpen, iPosClose - iPosOpen + 1);
                                        else
                                            break;
                                    }
                                }
                                // A label longer than 40 characters keeps only its last 40, with
                                // '...' in front. A 50-character label is therefore shown as 43
                                // characters, and its first 10 are hidden.
                                if (tempPath.Length > 40)
                                {
                                    tempPath = tempPath.Remove(0, tempPath.Length - 40);
                                    tempPath = "..." + tempPath;
                                }
                                CurrentFolderName = tempPath;

                                string folderSubPath = strCurFolder;
                                int iCommandLoc = folderSubPath.IndexOf('\\');
                                if (iCommandLoc != -1)
                                    folderSubPath = folderSubPath.Remove(0, iCommandLoc + 1);
                                else
                                    continue;

                                // strCurrentFolder drops the same first segment and keeps its '
                                // (...)' groups; the Exchange step strips them later.
                                iCommandLoc = strCurrentFolder.IndexOf('\\');
                                if (iCommandLoc != -1)
                                    strCurrentFolder = strCurrentFolder.Remove(0, iCommandLoc + 1);
                                else
                                    continue;

                                // iCmdLocation starts at 1 only so that the walks below enter
                                // their loops. Each walk sets it from IndexOf on its first pass.
                                int iCmdLocation = 1;
                                // For a PST, each segment before the last is looked up under the
                                // current folder and created if missing, and folderInfo_Write
                                // moves into it. After the walk it names the deepest folder. For
                                // example, 'Inbox (5)\Work (2)' handles 'Inbox' in this branch and
                                // 'Work' in the last-segment branch.
                                if (iSavingType == 0)
                                {
                                    while (iCmdLocation != -1)
                                    {
                                        iCmdLocation = folderSubPath.IndexOf('\\');
                                        if (iCmdLocation != -1)
                                        {
                                            // A segment keeps the text before its last ' ('. For a
                                            // segment without one, LastIndexOf returns -1,
                                            // Substring throws, and the empty catch leaves the
                                            // segment whole.
                                            string strFolderAdd = folderSubPath.Substring(0, iCmdLocation);

                                            try
                                            {
                                                strFolderAdd = strFolderAdd.Substring(0, strFolderAdd.LastIndexOf(" ("));
                                            }
                                            catch
                                            { }

                                            // ReturnLanguageText takes the segment by ref and
                                            // returns a translated name, or an empty string for
                                            // none. strNotChange takes the name as it stands after
                                            // the call and drives the class tests, while a
                                            // non-empty return becomes the name that is looked up
                                            // and created.
                                            string strLanguageCheck = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLanguageCheck = ReturnLanguageText(ref strFolderAdd);

                                            string strNotChange = strFolderAdd;
                                            if (strLanguageCheck.Length > 0)
                                                strFolderAdd = strLanguageCheck;

                                            // GetSubFolder finds an existing folder of that name
                                            // under the current one. Only when it returns null is
                                            // a folder added, so repeated paths reuse the folders
                                            // already made.
                                            FolderInfo folderInfo_WriteTemp = folderInfo_Write.GetSubFolder(strFolderAdd, true);

                                            // A missing folder gets a container class from the end
                                            // of its source name, tested in this order: notes,
                                            // tasks, inbox, deleted items, drafts, sent items or
                                            // sent, outbox, calendar, contacts. For example,
                                            // 'Project Notes' ends with 'notes' and becomes a
                                            // sticky-note folder, while 'Inbox Archive' matches
                                            // none and gets a plain folder.
                                            if (folderInfo_WriteTemp == null)
                                            {
                                                if (strNotChange.ToLower().EndsWith("notes"))
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.StickyNote");
                                                else if (strNotChange.ToLower().EndsWith("tasks"))
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Task");
                                                else if (strNotChange.ToLower().EndsWith("inbox"))
                                                {
                                                    // Standard folders are made predefined only at the
                                                    // PST root. Below the root, or when
                                                    // CreatePredefinedFolder throws, an ordinary folder
                                                    // with class IPF.Inbox is added instead.
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            // An inbox at the root is created as the store's
                                                            // predefined inbox and carries the segment's name,
                                                            // translated if translation applied.
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderAdd, StandardIpmFolder.Inbox);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");

                                                }
                                                else if (strNotChange.ToLower().EndsWith("deleted items"))
                                                {
                                                    // Deleted items at the root is created as the
                                                    // predefined folder as well.
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderAdd, StandardIpmFolder.DeletedItems);
                                                        }
                                                        catch
                                                        {
                                                            // If creating deleted items throws, the store's
                                                            // existing predefined deleted-items folder is used
                                                            // instead, rather than adding a second one.
                                                            folderInfo_Write = objPersStorage.GetPredefinedFolder(StandardIpmFolder.DeletedItems);
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                }
                                                else if (strNotChange.ToLower().EndsWith("drafts"))
                                                {
                                                    // Drafts, sent and outbox follow the inbox pattern:
                                                    // predefined at the root, and class IPF.Inbox below
                                                    // it or when creation throws.
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderAdd, StandardIpmFolder.Drafts);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                }
                                                else if (strNotChange.ToLower().EndsWith("sent items") || strNotChange.ToLower().EndsWith("sent"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderAdd, StandardIpmFolder.SentItems);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                }
                                                else if (strNotChange.ToLower().EndsWith("outbox"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderAdd, StandardIpmFolder.Outbox);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Inbox");
                                                }
                                                else if (strNotChange.ToLower().EndsWith("calendar"))
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Appointment");
                                                else if (strNotChange.ToLower().EndsWith("contacts"))
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd, "IPF.Contact");
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderAdd);
                                            }
                                            else
                                                folderInfo_Write = folderInfo_WriteTemp;
                                            // The handled segment and its backslash are removed,
                                            // so the next pass sees the following segment.
                                            folderSubPath = folderSubPath.Remove(0, iCmdLocation + 1);
                                        }
                                        else
                                        {
                                            // The last segment follows the same lookup and class
                                            // rules, and every outcome ends the walk with break.
                                            // folderInfo_Write is left on the leaf folder.
                                            try
                                            {
                                                // The leaf also loses its last ' (' suffix; a leaf
                                                // without one keeps its whole name.
                                                folderSubPath = folderSubPath.Substring(0, folderSubPath.LastIndexOf(" ("));
                                            }
                                            catch
                                            { }

                                            string strLanguageCheck = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLanguageCheck = ReturnLanguageText(ref folderSubPath);

                                            // As for the inner segments, strNotChange holds the
                                            // name used for the class tests, and folderSubPath
                                            // holds the name that is created.
                                            string strNotChange = folderSubPath;
                                            if (strLanguageCheck.Length > 0)
                                                folderSubPath = strLanguageCheck;
                                            FolderInfo folderInfo_WriteTemp = folderInfo_Write.GetSubFolder(folderSubPath, true);
                                            if (folderInfo_WriteTemp == null)
                                            {
                                                // Each class case breaks out of the walk as soon as
                                                // the leaf is made, so folderInfo_Write stays on the
                                                // leaf when the walk ends.
                                                if (strNotChange.ToLower().EndsWith("notes"))
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.StickyNote");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("tasks"))
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Task");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("inbox"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(folderSubPath, StandardIpmFolder.Inbox);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");

                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("deleted items"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(folderSubPath, StandardIpmFolder.DeletedItems);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = objPersStorage.GetPredefinedFolder(StandardIpmFolder.DeletedItems);
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("drafts"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(folderSubPath, StandardIpmFolder.Drafts);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("sent items") || strNotChange.ToLower().EndsWith("sent"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(folderSubPath, StandardIpmFolder.SentItems);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("outbox"))
                                                {
                                                    if (folderInfo_Write == objPersStorage.RootFolder)
                                                    {
                                                        try
                                                        {
                                                            folderInfo_Write = objPersStorage.CreatePredefinedFolder(folderSubPath, StandardIpmFolder.Outbox);
                                                        }
                                                        catch
                                                        {
                                                            folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                        }
                                                    }
                                                    else
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Inbox");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("calendar"))
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Appointment");
                                                    break;
                                                }
                                                else if (strNotChange.ToLower().EndsWith("contacts"))
                                                {
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath, "IPF.Contact");
                                                    break;
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(folderSubPath);
                                                // The plain-folder case also ends the walk through
                                                // this break.
                                                break;
                                            }
                                            else
                                                folderInfo_Write = folderInfo_WriteTemp;
                                            // An existing leaf becomes the current folder and also
                                            // ends the walk.
                                            break;
                                        }
                                    }
                                }
                                else if (iSavingType == 13)
                                {
                                    // For the Rediffmail target type the whole path collapses to
                                    // its last segment, which is joined to the account root with
                                    // '_'. Every folder is therefore created at one level.
                                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                                    {
                                        try
                                        {
                                            // This loop only drops leading segments until one
                                            // without a backslash is left; nothing is created for
                                            // them. For example, 'Inbox (5)\Work (2)' leaves 'Work
                                            // (2)', and the suffix cut below leaves 'Work'.
                                            while (iCmdLocation != -1)
                                            {
                                                iCmdLocation = folderSubPath.IndexOf('\\');
                                                if (iCmdLocation == -1)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    folderSubPath = folderSubPath.Remove(0, iCmdLocation + 1);
                                                }
                                            }
                                            try
                                            {
                                                folderSubPath = folderSubPath.Substring(0, folderSubPath.LastIndexOf(" ("));
                                            }
                                            catch
                                            { }

                                            // The leaf is trimmed, has its dots turned into
                                            // underscores in a flat hierarchy, and may be replaced
                                            // by its translation before the join.
                                            folderSubPath = folderSubPath.Trim();
                                            if (blFlatFolderHierarchy == true)
                                                folderSubPath = folderSubPath.Replace('.', '_');

                                            string strLanguageCheck = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLanguageCheck = ReturnLanguageText(ref folderSubPath);

                                            if (strLanguageCheck.Length > 0)
                                                folderSubPath = strLanguageCheck;

                                            // With an empty root the leaf alone is the name;
                                            // otherwise the root, '_' and the leaf are joined. For
                                            // example, root 'Backup' and leaf 'Sent Items' give
                                            // 'Backup_Sent Items'.
                                            if (folderPath.Length == 0)
                                                folderPath = folderSubPath;
                                            else
                                                folderPath = folderPath + "_" + folderSubPath;

                                            // The characters / - space . @ ? ^ < > = in the joined
                                            // name all become '_'. For example, 'Backup_Sent
                                            // Items' becomes 'Backup_Sent_Items', 17 characters,
                                            // which is kept whole.
                                            folderPath = folderPath.Replace("/", "_");
                                            folderPath = folderPath.Replace("-", "_");
                                            folderPath = folderPath.Replace(" ", "_");
                                            folderPath = folderPath.Replace(".", "_");
                                            folderPath = folderPath.Replace("@", "_");
                                            folderPath = folderPath.Replace("?", "_");
                                            folderPath = folderPath.Replace("^", "_");
                                            folderPath = folderPath.Replace("<", "_");
                                            folderPath = folderPath.Replace(">", "_");
                                            folderPath = folderPath.Replace("=", "_");
                                            // Names longer than 20 characters are cut to their
                                            // first 20. For example, 'Backup_Project_Reports' has
                                            // 22 characters and becomes 'Backup_Project_Repor'.
                                            if (folderPath.Length > 20)
                                                folderPath = folderPath.Remove(20, folderPath.Length - 20);

                                            folderPath = folderPath.Trim();

                                            // Any creation error is swallowed by the catch below,
                                            // and the name stays in folderPath either way.
                                            if (checkBoxChilkatSave.Checked == true)
                                                clientImapTargetChilkat.CreateMailbox(folderPath);
                                            else if (iWritingMethod == 0)
                                                clientImapTarget.CreateFolder(folderPath);
                                            else
                                            {
                                                // For MailBee the folder is created only when a
                                                // listing filtered to this name comes back empty.
                                                MailBee.ImapMail.FolderCollection folders = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                if (folders.Count == 0)
                                                    clientImapTargetX.CreateFolder(folderPath);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        // With Chilkat, each segment is cleaned, checked against
                                        // the server's folder list and created if missing.
                                        // folderPath grows by one level per segment.
                                        if (checkBoxChilkatSave.Checked == true)
                                        {
                                            while (iCmdLocation != -1)
                                            {
                                                iCmdLocation = folderSubPath.IndexOf('\\');
                                                if (iCmdLocation != -1)
                                                {
                                                    string folderSegment = folderSubPath.Substring(0, iCmdLocation);

                                                    // Text from the first '!' on is dropped, then the
                                                    // last ' (' suffix, then spaces at the ends. For
                                                    // example, 'Work!1 (3)' becomes 'Work'.
                                                    int iPosImap = folderSegment.IndexOf('!', 0);
                                                    if (iPosImap != -1)
                                                        folderSegment = folderSegment.Remove(iPosImap, folderSegment.Length - iPosImap);

                                                    try
                                                    {
                                                        folderSegment = folderSegment.Substring(0, folderSegment.LastIndexOf(" ("));
                                                    }
                                                    catch
                                                    { }

                                                    folderSegment = folderSegment.Trim();
                                                    // With the target's default folders on for a Gmail
                                                    // or G Suite target, a segment naming a sent folder
                                                    // is pointed at '[Gmail]/Sent Mail'. 'Sent Mail' is
                                                    // tested first, so it is not rewritten twice, and
                                                    // 'Sent Items' is replaced whole. Any other text
                                                    // that contains 'Sent', case-sensitively, has that
                                                    // part replaced: 'Sent Old' becomes '[Gmail]/Sent
                                                    // Mail Old'.
                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                            if (folderSegment.IndexOf("Sent Mail", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent Items", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent", "[Gmail]/Sent Mail");

                                                    // A flat hierarchy joins levels with '.', so dots
                                                    // inside a segment become underscores to keep them
                                                    // from reading as separators.
                                                    if (blFlatFolderHierarchy == true)
                                                        folderSegment = folderSegment.Replace('.', '_');

                                                    // A non-empty translation from ReturnLanguageText
                                                    // replaces the segment after the Gmail and dot
                                                    // rules, so the translated name is not changed by
                                                    // them.
                                                    string strReadLanguage = string.Empty;
                                                    if (checkBoxLanguage.Checked == true)
                                                        strReadLanguage = ReturnLanguageText(ref folderSegment);

                                                    if (strReadLanguage.Length > 0)
                                                        folderSegment = strReadLanguage;

                                                    // A separator goes before the segment only when
                                                    // folderPath is already set: '.' for a flat
                                                    // hierarchy, a backslash for the IBM target,
                                                    // otherwise '/'. For example, root 'Backup' and
                                                    // segment 'Work' give '/Work' and the candidate
                                                    // 'Backup/Work'; with an empty root the candidate is
                                                    // just 'Work'.
                                                    string folderSegmentWithSep = string.Empty;
                                                    if (folderPath.Length == 0)
                                                        folderSegmentWithSep = folderSegment;
                                                    else
                                                    {
                                                        if (blFlatFolderHierarchy == true)
                                                            folderSegmentWithSep = "." + folderSegment;
                                                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                            folderSegmentWithSep = "\\" + folderSegment;
                                                        else
                                                            folderSegmentWithSep = "/" + folderSegment;
                                                    }

                                                    try
                                                    {
                                                        // Existence is tested by listing with the candidate
                                                        // as the reference and '*' as the pattern. Each
                                                        // listed name is then rebuilt with this code's
                                                        // separator and compared with the candidate,
                                                        // ignoring case. For example, server separator '.'
                                                        // turns 'Backup.Work' into 'Backup/Work' in a
                                                        // non-flat hierarchy, which matches.
                                                        Chilkat.Mailboxes mailBoxesTemp = clientImapTargetChilkat.ListMailboxes(folderPath + folderSegmentWithSep, "*");
                                                        bool blFound = false;
                                                        if (mailBoxesTemp.Count > 0)
                                                        {
                                                            try
                                                            {
                                                                // SeparatorChar is the hierarchy delimiter the
                                                                // Chilkat session reports. Splitting on it lets
                                                                // server names be rebuilt with '/' or '.'.
                                                                char[] splitWith = clientImapTargetChilkat.SeparatorChar.ToCharArray();

                                                                for (int iBox = 0; iBox < mailBoxesTemp.Count; iBox++)
                                                                {
                                                                    try
                                                                    {
                                                                        string[] strNameParts = mailBoxesTemp.GetName(iBox).Split(splitWith);
                                                                        string strListedFolder = strNameParts[0];
                                                                        for (int iPart = 1; iPart < strNameParts.Length; iPart++)
                                                                            if (blFlatFolderHierarchy == true)
                                                                                strListedFolder = strListedFolder + "." + strNameParts[iPart];
                                                                            else
                                                                                strListedFolder = strListedFolder + "/" + strNameParts[iPart];
                                                                        // A name that cannot be split or compared is skipped
                                                                        // by its own catch; only an exact match, ignoring
                                                                        // case, counts as found.
                                                                        if (string.Compare(strListedFolder, folderPath + folderSegmentWithSep, true) == 0)
                                                                        {
                                                                            blFound = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                    catch { }
                                                                }
                                                            }
                                                            catch { }
                                                        }

                                                        // Only a folder that is not already listed is
                                                        // created. folderPath moves to the candidate in
                                                        // every case except the fallback below, which
                                                        // replaces it.
                                                        if (blFound == false)
                                                        {
                                                            string folderPathPrev = folderPath;
                                                            folderPath = folderPath + folderSegmentWithSep;

                                                            try
                                                            {
                                                                folderPath = folderPath.Trim();
                                                                // If the server refuses the nested name, the segment
                                                                // is retried in another place. A flat hierarchy puts
                                                                // 'INBOX.' before it; otherwise it is joined to the
                                                                // previous path with '_'. For example, previous
                                                                // 'Backup/Inbox' and segment 'Work' give
                                                                // 'Backup/Inbox_Work'.
                                                                if (clientImapTargetChilkat.CreateMailbox(folderPath) == false)
                                                                {
                                                                    try
                                                                    {
                                                                        folderPath = folderPathPrev;
                                                                        if (blFlatFolderHierarchy)
                                                                            folderPath = folderPath + "INBOX." + folderSegment;
                                                                        else
                                                                            folderPath = folderPath + '_' + folderSegment;
                                                                        folderPath = folderPath.Trim();

                                                                        // The fallback name goes through the same listing
                                                                        // and comparison before it is created.
                                                                        mailBoxesTemp = clientImapTargetChilkat.ListMailboxes(folderPath, "*");
                                                                        blFound = false;
                                                                        if (mailBoxesTemp.Count > 0)
                                                                        {
                                                                            try
                                                                            {
                                                                                char[] splitWith = clientImapTargetChilkat.SeparatorChar.ToCharArray();

                                                                                for (int iBox = 0; iBox < mailBoxesTemp.Count; iBox++)
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        string[] strNameParts = mailBoxesTemp.GetName(iBox).Split(splitWith);
                                                                                        string strListedFolder = strNameParts[0];
                                                                                        for (int iPart = 1; iPart < strNameParts.Length; iPart++)
                                                                                            if (blFlatFolderHierarchy == true)
                                                                                                strListedFolder = strListedFolder + "." + strNameParts[iPart];
                                                                                            else
                                                                                                strListedFolder = strListedFolder + "/" + strNameParts[iPart];
                                                                                        if (string.Compare(strListedFolder, folderPath, true) == 0)
                                                                                        {
                                                                                            blFound = true;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                    catch { }
                                                                                }
                                                                            }
                                                                            catch { }
                                                                        }

                                                                        // The result of this create is not checked, and
                                                                        // folderPath keeps the fallback name either way.
                                                                        if (blFound == false)
                                                                            clientImapTargetChilkat.CreateMailbox(folderPath);
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        else
                                                            folderPath = folderPath + folderSegmentWithSep;
                                                    }
                                                    catch
                                                    {
                                                        // If listing or comparing throws, the candidate is
                                                        // taken as the path without creating it, so later
                                                        // segments still nest under it.
                                                        folderPath = folderPath + folderSegmentWithSep;
                                                    }

                                                    // The segment and its backslash are removed before
                                                    // the next pass.
                                                    folderSubPath = folderSubPath.Remove(0, iCmdLocation + 1);
                                                }
                                                else
                                                {
                                                    // The last segment gets the same cleanup. Here '!'
                                                    // is cut from folderSubPath itself before the copy
                                                    // is taken.
                                                    int iPosImap = folderSubPath.IndexOf('!', 0);
                                                    if (iPosImap != -1)
                                                        folderSubPath = folderSubPath.Remove(iPosImap, folderSubPath.Length - iPosImap);

                                                    string folderSegment = folderSubPath;

                                                    try
                                                    {
                                                        folderSegment = folderSegment.Substring(0, folderSegment.LastIndexOf(" ("));
                                                    }
                                                    catch
                                                    { }
                                                    folderSegment = folderSegment.Trim();
                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                            if (folderSegment.IndexOf("Sent Mail", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent Items", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent", "[Gmail]/Sent Mail");

                                                    if (blFlatFolderHierarchy == true)
                                                        folderSegment = folderSegment.Replace('.', '_');



                                                    string strReadLanguage = string.Empty;
                                                    if (checkBoxLanguage.Checked == true)
                                                        strReadLanguage = ReturnLanguageText(ref folderSegment);

                                                    if (strReadLanguage.Length > 0)
                                                        folderSegment = strReadLanguage;

                                                    string folderSegmentWithSep = string.Empty;
                                                    if (folderPath.Length == 0)
                                                        folderSegmentWithSep = folderSegment;
                                                    else
                                                    {
                                                        if (blFlatFolderHierarchy == true)
                                                            folderSegmentWithSep = "." + folderSegment;
                                                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                            folderSegmentWithSep = "\\" + folderSegment;
                                                        else
                                                            folderSegmentWithSep = "/" + folderSegment;
                                                    }

                                                    try
                                                    {
                                                        // Under the default-folders option on Gmail or G
                                                        // Suite, a top-level leaf that exists under
                                                        // '[Gmail]/' is used there instead. For example,
                                                        // leaf 'Drafts' at the root becomes '[Gmail]/Drafts'
                                                        // when the listing for that name is not empty.
                                                        if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                        {
                                                            try
                                                            {
                                                                if (folderPath.Length == 0)
                                                                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                                    {
                                                                        string folderSegmentGmail = "[Gmail]/" + folderSegmentWithSep;
                                                                        try
                                                                        {
                                                                            Chilkat.Mailboxes mailBoxesGmail = clientImapTargetChilkat.ListMailboxes(folderPath + folderSegmentGmail, "*");
                                                                            if (mailBoxesGmail.Count > 0)
                                                                                folderSegmentWithSep = folderSegmentGmail;
                                                                        }
                                                                        catch { }

                                                                    }
                                                            }
                                                            catch { }
                                                        }

                                                        // The leaf gets the same listing check as the inner
                                                        // segments, using the name that may now carry
                                                        // '[Gmail]/'.
                                                        Chilkat.Mailboxes mailBoxesTemp = clientImapTargetChilkat.ListMailboxes(folderPath + folderSegmentWithSep, "*");
                                                        bool blFound = false;
                                                        if (mailBoxesTemp.Count > 0)
                                                        {
                                                            try
                                                            {
                                                                char[] splitWith = clientImapTargetChilkat.SeparatorChar.ToCharArray();

                                                                for (int iBox = 0; iBox < mailBoxesTemp.Count; iBox++)
                                                                {
                                                                    try
                                                                    {
                                                                        string[] strNameParts = mailBoxesTemp.GetName(iBox).Split(splitWith);
                                                                        string strListedFolder = strNameParts[0];
                                                                        for (int iPart = 1; iPart < strNameParts.Length; iPart++)
                                                                            if (blFlatFolderHierarchy == true)
                                                                                strListedFolder = strListedFolder + "." + strNameParts[iPart];
                                                                            else
                                                                                strListedFolder = strListedFolder + "/" + strNameParts[iPart];
                                                                        if (string.Compare(strListedFolder, folderPath + folderSegmentWithSep, true) == 0)
                                                                        {
                                                                            blFound = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                    catch { }
                                                                }
                                                            }
                                                            catch { }
                                                        }

                                                        // A leaf that is not listed is created; one that is
                                                        // listed just becomes folderPath.
                                                        if (blFound == false)
                                                        {
                                                            string folderPathPrev = folderPath;
                                                            folderPath = folderPath + folderSegmentWithSep;
                                                            try
                                                            {
                                                                folderPath = folderPath.Trim();
                                                                if (clientImapTargetChilkat.CreateMailbox(folderPath) == false)
                                                                {
                                                                    try
                                                                    {
                                                                        // When the nested leaf is refused, the same
                                                                        // INBOX-or-underscore fallback as for inner segments
                                                                        // is built from the previous path.
                                                                        folderPath = folderPathPrev;
                                                                        if (blFlatFolderHierarchy)
                                                                            folderPath = folderPath + "INBOX." + folderSegment;
                                                                        else
                                                                            folderPath = folderPath + '_' + folderSegment;

                                                                        folderPath = folderPath.Trim();

                                                                        mailBoxesTemp = clientImapTargetChilkat.ListMailboxes(folderPath, "*");
                                                                        blFound = false;
                                                                        if (mailBoxesTemp != null)
                                                                            if (mailBoxesTemp.Count > 0)
                                                                            {
                                                                                try
                                                                                {
                                                                                    char[] splitWith = clientImapTargetChilkat.SeparatorChar.ToCharArray();

                                                                                    for (int iBox = 0; iBox < mailBoxesTemp.Count; iBox++)
                                                                                    {
                                                                                        try
                                                                                        {
                                                                                            string[] strNameParts = mailBoxesTemp.GetName(iBox).Split(splitWith);
                                                                                            string strListedFolder = strNameParts[0];
                                                                                            for (int iPart = 1; iPart < strNameParts.Length; iPart++)
                                                                                                if (blFlatFolderHierarchy == true)
                                                                                                    strListedFolder = strListedFolder + "." + strNameParts[iPart];
                                                                                                else
                                                                                                    strListedFolder = strListedFolder + "/" + strNameParts[iPart];
                                                                                            if (string.Compare(strListedFolder, folderPath, true) == 0)
                                                                                            {
                                                                                                blFound = true;
                                                                                                break;

                                                                                            }
                                                                                        }
                                                                                        catch
                                                                                        { }
                                                                                    }
                                                                                }
                                                                                catch { }
                                                                            }

                                                                        // If even the fallback is refused, the Chilkat
                                                                        // session is reconnected and the path is rebuilt as
                                                                        // the account root plus the rest flattened with '_'.
                                                                        // For example, root 'Backup' and fallback
                                                                        // 'Backup/Inbox/Projects_Work': slashes become '_'
                                                                        // giving 'Backup_Inbox_Projects_Work'; removing
                                                                        // 'Backup' leaves '_Inbox_Projects_Work'; dropping
                                                                        // the first character leaves 'Inbox_Projects_Work';
                                                                        // and 'Backup/Inbox_Projects_Work' is created.
                                                                        if (blFound == false)
                                                                            if (clientImapTargetChilkat.CreateMailbox(folderPath) == false)
                                                                            {
                                                                                try
                                                                                {
                                                                                    // The reconnect uses strHostTarget and the target
                                                                                    // credentials. Its failures are ignored, and the
                                                                                    // create below is still tried.
                                                                                    clientImapTargetChilkat.Disconnect();
                                                                                }
                                                                                catch (Exception) { }

                                                                                try
                                                                                {
                                                                                    if (clientImapTargetChilkat.Connect(strHostTarget))
                                                                                        clientImapTargetChilkat.Login(strMailUserNameTarget, strMailPasswordTarget);
                                                                                }
                                                                                catch { }

                                                                                folderPath = folderPath.Replace("/", "_");
                                                                                folderPath = folderPath.Replace(folderPathTemp, "");
                                                                                folderPath = folderPath.Remove(0, 1);
                                                                                folderPath = folderPathTemp + "/" + folderPath;
                                                                                clientImapTargetChilkat.CreateMailbox(folderPath);
                                                                            }
                                                                    }
                                                                    catch (Exception)
                                                                    {
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        else
                                                            folderPath = folderPath + folderSegmentWithSep;
                                                    }
                                                    catch
                                                    {
                                                        folderPath = folderPath + folderSegmentWithSep;
                                                    }
                                                    // The last segment always ends the walk, leaving
                                                    // folderPath as the leaf that belongs to this path.
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For MailBee writing, a target session that is no
                                            // longer connected is replaced by a new one logged in
                                            // as the target user before any folder call.
                                            if (iWritingMethod == 1)
                                            {
                                                try
                                                {
                                                    if (!clientImapTargetX.IsConnected)
                                                    {
                                                        try
                                                        {
                                                            // The new client is assigned to the parameter, so it
                                                            // serves the rest of this call.
                                                            clientImapTargetX = new Imap();
                                                            if (clientImapTargetX.Connect(strHostTarget, iPortNoTarget))
                                                                clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget);
                                                        }
                                                        catch { }
                                                    }
                                                }
                                                catch
                                                { }
                                            }

                                            // Aspose and MailBee targets use the same segment walk
                                            // as Chilkat. Existence is tested with ExistFolder for
                                            // writing method 0, or with a filtered DownloadFolders
                                            // listing otherwise.
                                            while (iCmdLocation != -1)
                                            {
                                                iCmdLocation = folderSubPath.IndexOf('\\');
                                                if (iCmdLocation != -1)
                                                {
                                                    string folderSegment = folderSubPath.Substring(0, iCmdLocation);

                                                    // As in the Chilkat walk, the segment loses the text
                                                    // from its first '!', its ' (' suffix and the spaces
                                                    // at its ends.
                                                    int iPosImap = folderSegment.IndexOf('!', 0);
                                                    if (iPosImap != -1)
                                                        folderSegment = folderSegment.Remove(iPosImap, folderSegment.Length - iPosImap);

                                                    try
                                                    {
                                                        folderSegment = folderSegment.Substring(0, folderSegment.LastIndexOf(" ("));
                                                    }
                                                    catch
                                                    { }

                                                    folderSegment = folderSegment.Trim();
                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                            if (folderSegment.IndexOf("Sent Mail", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent Items", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent", "[Gmail]/Sent Mail");

                                                    if (blFlatFolderHierarchy == true)
                                                        folderSegment = folderSegment.Replace('.', '_');

                                                    string strReadLanguage = string.Empty;
                                                    if (checkBoxLanguage.Checked == true)
                                                        strReadLanguage = ReturnLanguageText(ref folderSegment);

                                                    if (strReadLanguage.Length > 0)
                                                        folderSegment = strReadLanguage;

                                                    string folderSegmentWithSep = string.Empty;
                                                    if (folderPath.Length == 0)
                                                        folderSegmentWithSep = folderSegment;
                                                    else
                                                    {
                                                        if (blFlatFolderHierarchy == true)
                                                            folderSegmentWithSep = "." + folderSegment;
                                                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                            folderSegmentWithSep = "\\" + folderSegment;
                                                        else
                                                            folderSegmentWithSep = "/" + folderSegment;
                                                    }

                                                    try
                                                    {
                                                        // ExistFolder avoids a second create. When the
                                                        // folder is there, folderPath just moves into it.
                                                        if (iWritingMethod == 0)
                                                        {

                                                            if (!clientImapTarget.ExistFolder(folderPath + folderSegmentWithSep))
                                                            {
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTarget.CreateFolder(folderPath);
                                                                }
                                                                catch (Exception exCreate)
                                                                {
                                                                    // These fallbacks depend on the text of the server's
                                                                    // error. When the server asks for an 'INBOX.'
                                                                    // prefix, blFlatFolderHierarchy is switched on, and
                                                                    // as a form field it stays on for the rest of the
                                                                    // run; the path is then retried under 'INBOX.'. For
                                                                    // example, 'Backup/Work' becomes
                                                                    // 'INBOX.Backup/Work', and later segments join with
                                                                    // '.'.
                                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                                    {
                                                                        if (exCreate.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                                        {
                                                                            blFlatFolderHierarchy = true;
                                                                            folderPath = "INBOX." + folderPath;

                                                                            if (!clientImapTarget.ExistFolder(folderPath))
                                                                                clientImapTarget.CreateFolder(folderPath);
                                                                        }

                                                                    }
                                                                }
                                                            }
                                                            else
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                        }
                                                        else
                                                        {
                                                            // For MailBee an empty filtered listing means the
                                                            // folder is missing. The error text decides which
                                                            // fallback applies.
                                                            MailBee.ImapMail.FolderCollection folders = clientImapTargetX.DownloadFolders(false, null, folderPath + folderSegmentWithSep);
                                                            if (folders.Count == 0)
                                                            {
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                                }
                                                                catch (Exception exCreate)
                                                                {
                                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                                    {
                                                                        if (exCreate.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                                        {
                                                                            blFlatFolderHierarchy = true;
                                                                            folderPath = "INBOX." + folderPath;

                                                                            folders = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                            if (folders.Count == 0)
                                                                                clientImapTargetX.CreateFolder(folderPath);
                                                                        }
                                                                    }

                                                                    // A server that allows no subfolders gets the whole
                                                                    // path flattened with '_': 'Backup/Work' becomes
                                                                    // 'Backup_Work'. The tests ignore case, and each
                                                                    // runs on its own, so one error can trigger more
                                                                    // than one.
                                                                    if (exCreate.Message.IndexOf("allow no subfolder", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                                    {
                                                                        folderPath = folderPath.Replace("/", "_");
                                                                        try
                                                                        {
                                                                            folderPath = folderPath.Trim();
                                                                            clientImapTargetX.CreateFolder(folderPath);
                                                                        }
                                                                        catch { }
                                                                    }

                                                                    // A server that rejects characters gets every '+'
                                                                    // replaced by '_', so 'C++' becomes 'C__', and the
                                                                    // create is tried again.
                                                                    if (exCreate.Message.IndexOf("Folder name contained invalid characters or is only spaces", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                                    {
                                                                        folderPath = folderPath.Replace("+", "_");
                                                                        try
                                                                        {
                                                                            folderPath = folderPath.Trim();
                                                                            clientImapTargetX.CreateFolder(folderPath);
                                                                        }
                                                                        catch { }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        // As in the Chilkat walk, a failed check still
                                                        // extends folderPath, so deeper segments keep their
                                                        // place.
                                                        folderPath = folderPath + folderSegmentWithSep;
                                                    }

                                                    // The segment and its backslash are removed before
                                                    // the next pass.
                                                    folderSubPath = folderSubPath.Remove(0, iCmdLocation + 1);
                                                }
                                                else
                                                {
                                                    int iPosImap = folderSubPath.IndexOf('!', 0);
                                                    if (iPosImap != -1)
                                                        folderSubPath = folderSubPath.Remove(iPosImap, folderSubPath.Length - iPosImap);

                                                    string folderSegment = folderSubPath;

                                                    try
                                                    {
                                                        folderSegment = folderSegment.Substring(0, folderSegment.LastIndexOf(" ("));
                                                    }
                                                    catch
                                                    { }

                                                    folderSegment = folderSegment.Trim();
                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                            if (folderSegment.IndexOf("Sent Mail", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent Items", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                            else if (folderSegment.IndexOf("Sent", 0) != -1)
                                                                folderSegment = folderSegment.Replace("Sent", "[Gmail]/Sent Mail");

                                                    if (blFlatFolderHierarchy == true)
                                                        folderSegment = folderSegment.Replace('.', '_');

                                                    string strReadLanguage = string.Empty;
                                                    if (checkBoxLanguage.Checked == true)
                                                        strReadLanguage = ReturnLanguageText(ref folderSegment);

                                                    if (strReadLanguage.Length > 0)
                                                        folderSegment = strReadLanguage;

                                                    string folderSegmentWithSep = string.Empty;
                                                    if (folderPath.Length == 0)
                                                        folderSegmentWithSep = folderSegment;
                                                    else
                                                    {
                                                        if (blFlatFolderHierarchy == true)
                                                            folderSegmentWithSep = "." + folderSegment;
                                                        else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                            folderSegmentWithSep = "\\" + folderSegment;
                                                        else
                                                            folderSegmentWithSep = "/" + folderSegment;
                                                    }

                                                    try
                                                    {
                                                        if (iWritingMethod == 0)
                                                        {
                                                            // At the root, under the default-folders option, an
                                                            // existing '[Gmail]/' folder of the same name is
                                                            // preferred. For example, 'Drafts' becomes
                                                            // '[Gmail]/Drafts' when ExistFolder finds it.
                                                            if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                            {
                                                                try
                                                                {
                                                                    if (folderPath.Length == 0)
                                                                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                                        {
                                                                            string folderSegmentGmail = "[Gmail]/" + folderSegmentWithSep;
                                                                            if (clientImapTarget.ExistFolder(folderPath + folderSegmentGmail))
                                                                                folderSegmentWithSep = folderSegmentGmail;
                                                                        }
                                                                }
                                                                catch { }
                                                            }

                                                            if (!clientImapTarget.ExistFolder(folderPath + folderSegmentWithSep))
                                                            {
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTarget.CreateFolder(folderPath);
                                                                }
                                                                catch (Exception exCreate)
                                                                {
                                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                                    {
                                                                        if (exCreate.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                                        {
                                                                            blFlatFolderHierarchy = true;
                                                                            folderPath = "INBOX." + folderPath;

                                                                            if (!clientImapTarget.ExistFolder(folderPath))
                                                                                clientImapTarget.CreateFolder(folderPath);
                                                                        }

                                                                    }
                                                                }
                                                            }
                                                            else
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                        }
                                                        else
                                                        {
                                                            if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                            {
                                                                try
                                                                {
                                                                    // For MailBee the plain name is checked first, and
                                                                    // '[Gmail]/' is tried only when the plain name is
                                                                    // not listed.
                                                                    if (folderPath.Length == 0)
                                                                        if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                                        {
                                                                            MailBee.ImapMail.FolderCollection foldersGmail = clientImapTargetX.DownloadFolders(false, null, folderPath + folderSegmentWithSep);
                                                                            if (foldersGmail.Count == 0)
                                                                            {
                                                                                string folderSegmentGmail = "[Gmail]/" + folderSegmentWithSep;
                                                                                foldersGmail = clientImapTargetX.DownloadFolders(false, null, folderPath + folderSegmentGmail);
                                                                                if (foldersGmail.Count > 0)
                                                                                    folderSegmentWithSep = folderSegmentGmail;
                                                                            }
                                                                        }
                                                                }
                                                                catch { }
                                                            }

                                                            // The leaf is created only when its filtered listing
                                                            // is empty. The same error-text fallbacks as for
                                                            // inner segments follow.
                                                            MailBee.ImapMail.FolderCollection folders = clientImapTargetX.DownloadFolders(false, null, folderPath + folderSegmentWithSep);
                                                            if (folders.Count == 0)
                                                            {
                                                                folderPath = folderPath + folderSegmentWithSep;
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                                }
                                                                catch (Exception exCreate)
                                                                {
                                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                                    {
                                                                        if (exCreate.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                                        {
                                                                            blFlatFolderHierarchy = true;
                                                                            folderPath = "INBOX." + folderPath;

                                                                            folders = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                            if (folders.Count == 0)
                                                                                clientImapTargetX.CreateFolder(folderPath);

                                                                        }
                                                                    }

                                                                    if (exCreate.Message.IndexOf("allow no subfolder", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                                    {
                                                                        folderPath = folderPath.Replace("/", "_");
                                                                        try
                                                                        {
                                                                            folderPath = folderPath.Trim();
                                                                            clientImapTargetX.CreateFolder(folderPath);
                                                                        }
                                                                        catch { }
                                                                    }

                                                                    if (exCreate.Message.IndexOf("Folder name contained invalid characters or is only spaces", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                                    {
                                                                        folderPath = folderPath.Replace("+", "_");
                                                                        try
                                                                        {
                                                                            folderPath = folderPath.Trim();
                                                                            clientImapTargetX.CreateFolder(folderPath);
                                                                        }
                                                                        catch { }
                                                                    }
                                                                }

                                                                try
                                                                {
                                                                    // Under the default-folders option, a leaf still
                                                                    // missing after these attempts is created under
                                                                    // 'Folders/'. folderPath switches to that name only
                                                                    // if a listing then finds it. For example, a missing
                                                                    // 'Work' becomes 'Folders/Work'.
                                                                    if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                                                    {
                                                                        folders = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                        if (folders.Count == 0)
                                                                        {
                                                                            string folderPathFolders = "Folders/" + folderPath;
                                                                            clientImapTargetX.CreateFolder(folderPathFolders);
                                                                            folders = clientImapTargetX.DownloadFolders(false, null, folderPathFolders);
                                                                            if (folders.Count > 0)
                                                                                folderPath = folderPathFolders;
                                                                        }
                                                                    }
                                                                }
                                                                catch { }
                                                            }
                                                            else
                                                                folderPath = folderPath + folderSegmentWithSep;

                                                        }
                                                    }
                                                    catch
                                                    {
                                                        folderPath = folderPath + folderSegmentWithSep;
                                                    }
                                                    // The leaf ends the walk, and folderPath now names
                                                    // the target folder for this path.
                                                    break;
                                                }
                                            }
                                        }


                                    }
                                }
                                else if (iSavingType == 11 || iSavingType == 23)
                                {
                                    // For saving types 11 and 23 the path is cut after its last
                                    // 'IPM_SUBTREE' plus one character: 12 is the 11 letters and
                                    // the separator that follows. For example,
                                    // 'Root\IPM_SUBTREE\Inbox (5)\Work' gives 'Inbox (5)\Work'. A
                                    // path that ends at the marker makes Substring throw, and the
                                    // catch below leaves the step.
                                    try
                                    {
                                        string folderRecPath = string.Empty;
                                        int iPosSubtree = strCurrentFolder.LastIndexOf("IPM_SUBTREE");
                                        if (iPosSubtree != -1)
                                            folderRecPath = strCurrentFolder.Substring(iPosSubtree + 12);
                                        else
                                            folderRecPath = strCurrentFolder;

                                        // Every ' (...)' group is removed, and the path is trimmed
                                        // after each removal. For example, 'Inbox (5)\Work (2)'
                                        // becomes 'Inbox\Work'.
                                        try
                                        {
                                            while (true)
                                            {
                                                int iPosOpen = folderRecPath.IndexOf(" (", 0);
                                                if (iPosOpen == -1)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    int iPosEnd = folderRecPath.IndexOf(')', iPosOpen);
                                                    if (iPosEnd != -1)
                                                    {
                                                        folderRecPath = folderRecPath.Remove(iPosOpen, iPosEnd - iPosOpen + 1);
                                                        folderRecPath = folderRecPath.Trim();
                                                    }
                                                    else
                                                        break;
                                                }
                                            }
                                        }
                                        catch
                                        { }

                                        // With translation on, each backslash-separated segment is
                                        // passed through ReturnLanguageText and the path is joined
                                        // again with backslashes. An empty result leaves
                                        // folderRecPath unchanged.
                                        if (checkBoxLanguage.Checked == true)
                                        {
                                            string strSourceRest = folderRecPath;
                                            string strTargetPath = string.Empty;
                                            int iCmdLocSrc = 1;
                                            while (iCmdLocSrc != -1)
                                            {
                                                iCmdLocSrc = strSourceRest.IndexOf('\\');
                                                if (iCmdLocSrc != -1)
                                                {
                                                    string strFolderAdd = strSourceRest.Substring(0, iCmdLocSrc);

                                                    string strLanguageCheck = string.Empty;
                                                    if (checkBoxLanguage.Checked)
                                                        strLanguageCheck = ReturnLanguageText(ref strFolderAdd);

                                                    if (strLanguageCheck.Length > 0)
                                                        strFolderAdd = strLanguageCheck;


                                                    if (strTargetPath.Length == 0)
                                                        strTargetPath = strTargetPath + strFolderAdd;
                                                    else
                                                        strTargetPath = strTargetPath + '\\' + strFolderAdd;

                                                    strSourceRest = strSourceRest.Remove(0, iCmdLocSrc + 1);
                                                }
                                                else
                                                {
                                                    string strFolderAdd = strSourceRest;

                                                    string strLanguageCheck = string.Empty;
                                                    if (checkBoxLanguage.Checked)
                                                        strLanguageCheck = ReturnLanguageText(ref strFolderAdd);

                                                    if (strLanguageCheck.Length > 0)
                                                        strFolderAdd = strLanguageCheck;

                                                    if (strTargetPath.Length == 0)
                                                        strTargetPath = strTargetPath + strFolderAdd;
                                                    else
                                                        strTargetPath = strTargetPath + '\\' + strFolderAdd;

                                                }
                                            }

                                            if (strTargetPath.Length > 0)
                                                folderRecPath = strTargetPath;
                                        }

                                        string strFolderRecPathW = folderRecPath.Replace("\\", "/");
                                        string strFolderWPath;
                                        if (strOffice365Path.Length > 0)
                                            strFolderWPath = strOffice365Path + "/" + strFolderRecPathW;
                                        else
                                            strFolderWPath = strFolderRecPathW;

                                        strFolderWPath = strFolderWPath.Trim();
                                        // With the target's default folders chosen, the path is
                                        // mapped onto the mailbox's own standard folders instead
                                        // of a copy under the account folder.
                                        if (checkBoxCloudDefaultFoldersSave.Checked == true)
                                        {
                                            try
                                            {
                                                // The account prefix is dropped here: the path is
                                                // taken again from folderRecPath, with backslashes.
                                                strFolderWPath = folderRecPath.Replace("/", "\\");
                                                folderRecPath = strFolderWPath;

                                                // These lower-case names are the standard folders
                                                // that the nested tests also accept.
                                                // ReturnLanguageSpecificFolders receives them by ref
                                                // when translation is on.
                                                string strDeletedItemsName = "deleted items";
                                                string strInboxName = "inbox";
                                                string strOutboxName = "outbox";
                                                string strDraftsName = "drafts";
                                                string strSentItemsName = "sent items";
                                                string strCalendarName = "calendar";
                                                string strContactsName = "contacts";
                                                if (checkBoxLanguage.Checked == true)
                                                    ReturnLanguageSpecificFolders(ref strDeletedItemsName, ref strInboxName, ref strOutboxName, ref strDraftsName, ref strSentItemsName, ref strCalendarName, ref strContactsName);

                                                try
                                                {
                                                    string strFolderTest = strFolderWPath;

                                                    // A path whose end is a standard name maps straight
                                                    // to that folder's URI, and 'trash' also counts as
                                                    // deleted items. The whole path is tested, so
                                                    // 'Archive\Inbox' maps to the mailbox's own inbox,
                                                    // not to a folder under Archive.
                                                    if (strFolderTest.ToLower().EndsWith("notes"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.NotesUri);
                                                    else if (strFolderTest.ToLower().EndsWith("tasks"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.TasksUri);
                                                    else if (strFolderTest.ToLower().EndsWith("inbox"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.InboxUri);
                                                    else if (strFolderTest.ToLower().EndsWith("deleted items") || strFolderTest.ToLower().EndsWith("trash"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.DeletedItemsUri);
                                                    else if (strFolderTest.ToLower().EndsWith("drafts"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.DraftsUri);
                                                    else if (strFolderTest.ToLower().EndsWith("sent items") || strFolderTest.ToLower().EndsWith("sent"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.SentItemsUri);
                                                    else if (strFolderTest.ToLower().EndsWith("outbox"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.OutboxUri);
                                                    else if (strFolderTest.ToLower().EndsWith("journal"))
                                                        folderInfoWriteExchange = Client.GetFolderInfo(mailboxInfo.JournalUri);
                                                    else if (folderRecPath.IndexOf(@"notes\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        folderRecPath = folderRecPath.Replace(@"Notes\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        // FolderExists returns a found folder through its
                                                        // out argument. A null there means the folder must
                                                        // be created under that URI.
                                                        Client.FolderExists(mailboxInfo.NotesUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.NotesUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"tasks\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        folderRecPath = folderRecPath.Replace(@"Tasks\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.TasksUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.TasksUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"inbox\", StringComparison.OrdinalIgnoreCase) != -1 || folderRecPath.IndexOf(strInboxName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        if (folderRecPath.IndexOf(strInboxName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                            folderRecPath = folderRecPath.Replace(strInboxName + @"\", "");
                                                        folderRecPath = folderRecPath.Replace(@"Inbox\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.InboxUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.InboxUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"deleted items\", StringComparison.OrdinalIgnoreCase) != -1 || folderRecPath.IndexOf(strDeletedItemsName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        if (folderRecPath.IndexOf(strDeletedItemsName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                            folderRecPath = folderRecPath.Replace(strDeletedItemsName + @"\", "");
                                                        folderRecPath = folderRecPath.Replace(@"Deleted Items\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.DeletedItemsUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.DeletedItemsUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"drafts\", StringComparison.OrdinalIgnoreCase) != -1 || folderRecPath.IndexOf(strDraftsName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        if (folderRecPath.IndexOf(strDraftsName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                            folderRecPath = folderRecPath.Replace(strDraftsName + @"\", "");
                                                        folderRecPath = folderRecPath.Replace(@"Drafts\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.DraftsUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.DraftsUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"sent items\", StringComparison.OrdinalIgnoreCase) != -1 || folderRecPath.IndexOf(@"sent\", StringComparison.OrdinalIgnoreCase) != -1 || folderRecPath.IndexOf(strSentItemsName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        if (folderRecPath.IndexOf(strSentItemsName + @"\", StringComparison.OrdinalIgnoreCase) != -1)
                                                            folderRecPath = folderRecPath.Replace(strSentItemsName + @"\", "");
                                                        folderRecPath = folderRecPath.Replace(@"Sent Items\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.SentItemsUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.SentItemsUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"outbox\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        folderRecPath = folderRecPath.Replace(@"Outbox\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.OutboxUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.OutboxUri, strFolderWPath);
                                                    }
                                                    else if (folderRecPath.IndexOf(@"journal\", StringComparison.OrdinalIgnoreCase) != -1)
                                                    {
                                                        folderRecPath = folderRecPath.Replace(@"Journal\", "");
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        Client.FolderExists(mailboxInfo.JournalUri, strFolderWPath, out folderInfoWriteExchange);
                                                        if (folderInfoWriteExchange == null)
                                                            folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.JournalUri, strFolderWPath);
                                                    }
                                                    else
                                                    {
                                                        // Any other path is created under the mailbox root.
                                                        strFolderWPath = folderRecPath.Replace("\\", "/");
                                                        try
                                                        {
                                                            Client.FolderExists(mailboxInfo.RootUri, strFolderWPath, out folderInfoWriteExchange);
                                                            if (folderInfoWriteExchange == null)
                                                                folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.RootUri, strFolderWPath);

                                                        }
                                                        catch (Exception)
                                                        {
                                                            // If creating under the root throws, the trimmed
                                                            // label strCurFolder, account segment included, is
                                                            // tried as the name instead.
                                                            Client.FolderExists(mailboxInfo.RootUri, strCurFolder, out folderInfoWriteExchange);
                                                            if (folderInfoWriteExchange == null)
                                                                folderInfoWriteExchange = Client.CreateFolder(mailboxInfo.RootUri, strCurFolder);
                                                        }
                                                    }

                                                }
                                                catch
                                                { }
                                            }
                                            catch
                                            { }
                                        }
                                        else
                                        {
                                            // Without default folders, the full path is looked up
                                            // with GetFolderInfo. An exception or a null result
                                            // leads to a create.
                                            ExchangeFolderInfo folderInfoWriteExchangeTemp = null;
                                            try
                                            {
                                                folderInfoWriteExchangeTemp = Client.GetFolderInfo(strFolderWPath);
                                            }
                                            catch
                                            {
                                            }

                                            // The parent root is the primary mailbox or the
                                            // archive, chosen by checkBoxPMailbox exactly as in
                                            // the account-folder step.
                                            string strSaveRootRead = string.Empty;
                                            if (checkBoxPMailbox.Checked == true)
                                                strSaveRootRead = mailboxInfo.RootUri;
                                            else
                                                strSaveRootRead = "archivemsgfolderroot";


                                            // An existing folder is reused as it is; only a
                                            // missing one is created.
                                            if (folderInfoWriteExchangeTemp == null)
                                                folderInfoWriteExchange = Client.CreateFolder(strSaveRootRead, strFolderWPath);
                                            else
                                                folderInfoWriteExchange = folderInfoWriteExchangeTemp;
                                        }

                                    }
                                    catch (Exception)
                                    { }
                                }
                                else if (iSavingType == 12)
                                {
                                    // Mbox writers left from the previous path are released first,
                                    // so each path's files are opened on their own.
                                    try
                                    {
                                        if (fileStreamLotusFilter != null)
                                        {
                                            fileStreamLotusFilter.Close();
                                            fileStreamLotusFilter = null;
                                        }

                                        if (mboxrdStorageWriter != null)
                                        {
                                            mboxrdStorageWriter.Dispose();
                                            mboxrdStorageWriter = null;
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    string strSrcFldr = string.Empty;
                                    while (iCmdLocation != -1)
                                    {
                                        iCmdLocation = folderSubPath.IndexOf('\\');
                                        if (iCmdLocation != -1)
                                        {
                                            strSrcFldr = folderSubPath.Substring(0, iCmdLocation);

                                            try
                                            {
                                                strSrcFldr = strSrcFldr.Substring(0, strSrcFldr.LastIndexOf(" ("));
                                            }
                                            catch
                                            { }
                                            strSrcFldr = strSrcFldr.Trim();
                                            // The test is for a directory with the bare segment
                                            // name. When such a directory exists, the walk enters
                                            // it without '.sbd' and opens no writer.
                                            if (!System.IO.Directory.Exists(folderPath + '\\' + strSrcFldr))
                                            {
                                                strMboxFilePath = folderPath + "\\" + strSrcFldr;
                                                folderPath = folderPath + "\\" + strSrcFldr + ".sbd";

                                                System.IO.Directory.CreateDirectory(folderPath);
                                                // A writer is opened only for a file that does not
                                                // exist yet. Each new writer disposes the one
                                                // before, so after the walk only the deepest new
                                                // file has an open writer.
                                                if (!File.Exists(strMboxFilePath))
                                                {
                                                    if (mboxrdStorageWriter != null)
                                                    {
                                                        mboxrdStorageWriter.Dispose();
                                                        mboxrdStorageWriter = null;
                                                    }
                                                    mboxrdStorageWriter = new MboxrdStorageWriter(strMboxFilePath, false);
                                                }
                                            }
                                            else
                                                folderPath = folderPath + '\\' + strSrcFldr;

                                            folderSubPath = folderSubPath.Remove(0, iCmdLocation + 1);
                                        }
                                        else
                                        {
                                            strSrcFldr = folderSubPath;
                                            try
                                            {
                                                strSrcFldr = strSrcFldr.Substring(0, strSrcFldr.LastIndexOf(" ("));
                                            }
                                            catch
                                            { }
                                            strSrcFldr = strSrcFldr.Trim();
                                            strMboxFilePath = folderPath + "\\" + strSrcFldr;
                                            folderPath = folderPath + "\\" + strSrcFldr + ".sbd";

                                            System.IO.Directory.CreateDirectory(folderPath);
                                            if (!File.Exists(strMboxFilePath))
                                            {
                                                if (mboxrdStorageWriter != null)
                                                {
                                                    mboxrdStorageWriter.Dispose();
                                                    mboxrdStorageWriter = null;
                                                }
                                                mboxrdStorageWriter = new MboxrdStorageWriter(strMboxFilePath, false);
                                            }
                                            // The leaf ends the walk with its own mail file and
                                            // '.sbd' directory, so folderPath names the leaf's
                                            // directory.
                                            break;
                                        }
                                    }
                                }
                                else if (iSavingType == 24)
                                {
                                    // Type 24, and type 25 when attachment paths are not
                                    // extracted, only make sure the account folder exists; nothing
                                    // is created per segment. Type 25 with that box on falls
                                    // through to the directory walk below.
                                    if (!System.IO.Directory.Exists(folderPath))
                                        System.IO.Directory.CreateDirectory(folderPath);

                                }
                                else if (iSavingType == 25 && !checkBoxExtractAttachmentPath.Checked)
                                {
                                    if (!System.IO.Directory.Exists(folderPath))
                                        System.IO.Directory.CreateDirectory(folderPath);
                                }
                                else if (iSavingType != 27)
                                {
                                    // Type 26 places its tree under
                                    // 'Local\com.microsoft.__Messages' inside the account folder,
                                    // before the per-segment directories are made.
                                    if (iSavingType == 26)
                                    {
                                        folderPath = folderPath + '\\' + "Local\\com.microsoft.__Messages";


                                        if (!System.IO.Directory.Exists(folderPath))
                                        {
                                            System.IO.Directory.CreateDirectory(folderPath);
                                        }
                                    }

                                    // Each segment becomes a directory once its ' (' suffix is cut
                                    // and it is trimmed. For example, 'Inbox (5)\Work' gives
                                    // 'Root\Inbox\Work'.
                                    while (iCmdLocation != -1)
                                    {
                                        iCmdLocation = folderSubPath.IndexOf('\\');
                                        if (iCmdLocation != -1)
                                        {
                                            string folderSegment = folderSubPath.Substring(0, iCmdLocation);


                                            try
                                            {
                                                folderSegment = folderSegment.Substring(0, folderSegment.LastIndexOf(" ("));
                                            }
                                            catch { }
                                            folderSegment = folderSegment.Trim();
                                            // CreateDirectory runs only for a missing directory;
                                            // either way folderPath moves into the segment.
                                            if (!System.IO.Directory.Exists(folderPath + '\\' + folderSegment))
                                            {
                                                folderPath = folderPath + '\\' + folderSegment;
                                                System.IO.Directory.CreateDirectory(folderPath);
                                            }
                                            else
                                                folderPath = folderPath + '\\' + folderSegment;
                                            folderSubPath = folderSubPath.Remove(0, iCmdLocation + 1);
                                        }
                                        else
                                        {

                                            string folderSegment = folderSubPath;
                                            try
                                            {
                                                folderSegment = folderSegment.Substring(0, folderSegment.LastIndexOf(" ("));
                                            }
                                            catch { }
                                            folderSegment = folderSegment.Trim();

                                            if (!System.IO.Directory.Exists(folderPath + '\\' + folderSegment))
                                            {
                                                folderPath = folderPath + '\\' + folderSegment;
                                                System.IO.Directory.CreateDirectory(folderPath);
                                            }
                                            else
                                                folderPath = folderPath + '\\' + folderSegment;
                                            break;
                                        }
                                    }
                                }
                            }
                            catch { }
                            // A failure while copying folders is swallowed by the empty catch just
                            // before this point, and the message phase still runs for the path.
                            // Type 4 keeps one mbox file per folder, named after the last
                            // directory: 'Root\Inbox\Work' gives 'Root\Inbox\Work\Work.mbox'.
                            if (iSavingType == 4)
                            {
                                string strLastFolderName = string.Empty;
                                int iCmdLocation = folderPath.LastIndexOf('\\');
                                if (iCmdLocation != -1)
                                    strLastFolderName = folderPath.Substring(iCmdLocation + 1);

                                // With no backslash in folderPath the name part is empty, and the
                                // file is '.mbox' directly under folderPath.
                                string strFilePath = folderPath + "\\" + strLastFolderName + ".mbox";

                                // A writer is opened only when the file does not exist yet, and it
                                // replaces any earlier writer.
                                if (!File.Exists(strFilePath))
                                {
                                    if (mboxrdStorageWriter != null)
                                    {
                                        mboxrdStorageWriter.Dispose();
                                        mboxrdStorageWriter = null;
                                    }
                                    mboxrdStorageWriter = new MboxrdStorageWriter(strFilePath, false);
                                }
                            }

                            // iMsgListDel collects the numbers of messages whose action threw, for
                            // the retry pass after the main loop.
                            List<string> strMsgListDel = new List<string>();
                            List<int> iMsgListDel = new List<int>();
                            try
                            {
                                bool blMessageError = false;
                                // The tag holds the server folder name followed by ' (' and more,
                                // and everything from the last ' (' on is dropped; for example,
                                // 'Work (12)' gives 'Work'. A tag without ' (' makes Substring
                                // throw, and the catch at the end skips this folder's messages.
                                string strFolderTag = ListSelectedTags[iSelected];
                                string folderPathLong = strFolderTag.Substring(0, strFolderTag.LastIndexOf(" ("));
                                if (folderPathLong.Length > 0)
                                {
                                    MessageStatus(-3);
                                    try
                                    {
                                        string strWriteLine = "Folder Path : " + folderPathLong;
                                        WriteLog(strWriteLine);
                                    }
                                    catch { }


                                    bool blFolderDeleted = true;
                                    // Quick mode deletes the whole source folder in one call.
                                    // Success sets blFolderDeleted false, which skips both message
                                    // loops. A throw sets it back to true, so the folder is still
                                    // handled message by message. Without quick mode it stays
                                    // true.
                                    if (checkBoxQuickMode.Checked == true)
                                    {


                                        // This break leaves the loop over selected paths.
                                        if (blStop == true)
                                        {
                                            break;
                                        }

                                        try
                                        {
                                            blFolderDeleted = false;
                                            // The folder is deleted through MailBee when reading
                                            // method is 1, and through the Aspose client
                                            // otherwise.
                                            if (imap != null && iReadingMethod == 1)
                                                imap.DeleteFolder(folderPathLong);
                                            else
                                                clientImap.DeleteFolder(folderPathLong);
                                        }
                                        catch (Exception)
                                        {
                                            blFolderDeleted = true;
                                        }
                                    }

                                    // MailBee reading works by message sequence numbers. The
                                    // Aspose branch further down works by UID pages.
                                    if (imap != null && iReadingMethod == 1)
                                    {
                                        if (blFolderDeleted == true)
                                        {

                                            string strDelTrash = string.Empty;
                                            string strDelDefaultFolder = string.Empty;
                                            // For source list indexes 0, 1, 34, 50 and 80, and
                                            // only when the folder's own name lacks 'trash', a
                                            // trash folder is chosen to move messages into.
                                            // Indexes 50 and 80 try 'Trash'; 34 tries 'Trash',
                                            // then 'INBOX.Trash'; 0 and 1 try '[Gmail]/Trash',
                                            // '[Gmail]/Bin', then the folder flagged as trash.
                                            // strDelTrash gets the name, and strDelDefaultFolder
                                            // gets a lower-case marker for the later name tests.
                                            if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80)
                                                if (folderPathLong.ToLower().IndexOf("trash", 0) == -1)
                                                {
                                                    if (iListViewSelectedIndex == 80)
                                                    {
                                                        try
                                                        {
                                                            imap.SelectFolder("Trash");
                                                            strDelTrash = "Trash";
                                                            strDelDefaultFolder = "trash";
                                                        }
                                                        catch
                                                        { }
                                                    }
                                                    else if (iListViewSelectedIndex == 50)
                                                    {
                                                        try
                                                        {
                                                            imap.SelectFolder("Trash");
                                                            strDelTrash = "Trash";
                                                            strDelDefaultFolder = "trash";
                                                        }
                                                        catch
                                                        { }
                                                    }
                                                    else if (iListViewSelectedIndex == 34)
                                                    {
                                                        try
                                                        {
                                                            imap.SelectFolder("Trash");
                                                            strDelTrash = "Trash";
                                                            strDelDefaultFolder = "trash";
                                                        }
                                                        catch
                                                        {
                                                            // This second choice for index 34 is not in a try of
                                                            // its own. If it throws, the outer catch ends this
                                                            // folder's message phase.
                                                            imap.SelectFolder("INBOX.Trash");
                                                            strDelTrash = "INBOX.Trash";
                                                            strDelDefaultFolder = "inbox.trash";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            imap.SelectFolder("[Gmail]/Trash");
                                                            strDelTrash = "[Gmail]/Trash";
                                                            strDelDefaultFolder = "trash";
                                                        }
                                                        catch
                                                        {
                                                            try
                                                            {
                                                                imap.SelectFolder("[Gmail]/Bin");
                                                                strDelTrash = "[Gmail]/Bin";
                                                                strDelDefaultFolder = "bin";
                                                            }
                                                            catch
                                                            {
                                                                try
                                                                {
                                                                    // As a last resort the server's folder list is
                                                                    // searched for the folder flagged as trash. Its full
                                                                    // name becomes the target, and its short name,
                                                                    // lower-cased, becomes the marker.
                                                                    MailBee.ImapMail.FolderCollection folders = imap.DownloadFolders();
                                                                    if (folders != null)
                                                                    {
                                                                        MailBee.ImapMail.Folder specialFolderTrash = imap.GetSpecialFolder(folders, FolderFlags.Trash);
                                                                        if (specialFolderTrash != null)
                                                                        {
                                                                            imap.SelectFolder(specialFolderTrash.Name);
                                                                            strDelTrash = specialFolderTrash.Name;
                                                                            strDelDefaultFolder = specialFolderTrash.ShortName.ToLower();

                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception) { }

                                                            }
                                                        }
                                                    }
                                                }

                                            // Selecting the folder must come after the trash
                                            // probes, which changed the selected folder. If
                                            // selection returns false, the whole message phase for
                                            // this folder is skipped.
                                            if (imap.SelectFolder(folderPathLong))
                                            {
                                                string strStatusLine = string.Empty;

                                                bool blDateSearch = false;
                                                MessageNumberCollection collNums = null;
                                                try
                                                {
                                                    // If the search throws, blDateSearch stays false and the
                                                    // whole folder is processed without the date filter.
                                                    if (checkBoxBackup.Checked == true)
                                                        if (checkBoxDate.Checked == true)
                                                        {
                                                            // The search sends SINCE with the From date and
                                                            // BEFORE with the To date, both formatted by
                                                            // ImapUtils. In IMAP, SINCE includes its day and
                                                            // BEFORE excludes its day.
                                                            DateTime dateTimeMinimum = dateTimePickerFrom.Value;
                                                            DateTime dateTimeMaximum = dateTimePickerTo.Value;
                                                            collNums = (MessageNumberCollection)imap.Search(false, @"SINCE """ + ImapUtils.GetImapDateString(dateTimeMinimum) + @""" BEFORE """ + ImapUtils.GetImapDateString(dateTimeMaximum) + @"""", null);
                                                            blDateSearch = true;
                                                        }
                                                }
                                                catch (Exception)
                                                { }

                                                // iDeletedCount counts removals in this folder and
                                                // shifts later numbers. iPrevCount1 counts messages
                                                // that passed the filters and is what the demo cap
                                                // of 25 tests. iDownLoads counts loop passes for
                                                // MessageStatus.
                                                int iPrevIndex = 0;
                                                int iPrevCount1 = 0;
                                                int iDeletedCount = 0;
                                                // Without a date search the loop runs from 1 up to
                                                // MessageCount, and iTotal is one past the last
                                                // number. For example, 5 messages give iInit 1,
                                                // iTotal 6 and numbers 1 to 5. With a search it runs
                                                // over positions 0 to Count-1 of collNums. If the
                                                // count throws, iTotal stays 0 and the loop does not
                                                // run.
                                                int iTotal = 0;
                                                int iInit = 0;
                                                try
                                                {
                                                    if (blDateSearch)
                                                    {
                                                        iTotal = collNums.Count;
                                                        iInit = 0;
                                                    }
                                                    else
                                                    {
                                                        iTotal = imap.MessageCount;
                                                        iInit = 1;
                                                        iTotal++;
                                                    }

                                                }
                                                catch
                                                { }
                                                List<string> strTrashMessageIDs = new List<string>();
                                                int iDownLoads = 0;
                                                // Example without a date search: 5 messages, message
                                                // 2 removed. iEmail and iTotal step back to 1 and 5,
                                                // the loop moves to 2, which now holds the old
                                                // message 3, and stops after 4, the old 5.
                                                for (int iEmail = iInit; iEmail < iTotal; iEmail++)
                                                {
                                                    iDownLoads++;
                                                    // Example with a date search: collNums holds 3, 7
                                                    // and 9. After 3 is removed, iDeletedCount is 1 and
                                                    // iEmail returns to 0, so the next entry read is
                                                    // collNums[1], which is 7, and 7 - 1 = 6 is where
                                                    // that message now sits.
                                                    int iMsgNumber = 0;
                                                    if (blStop == true)
                                                    {
                                                        break;
                                                    }

                                                    // Demo runs stop at 20 by iPrevIndex for type 25,
                                                    // and at 25 filtered messages otherwise. The test
                                                    // runs before any download, so no message is fetched
                                                    // once the cap is reached.
                                                    if (iSavingType == 25 && blDemo == true)
                                                    {
                                                        if (iPrevIndex >= 20)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    else if (blDemo == true && iPrevCount1 >= 25)
                                                    {
                                                        break;
                                                    }

                                                    // collNums keeps the numbers the search gave. Each
                                                    // removal so far (iDeletedCount, stepped back with
                                                    // iEmail and iTotal) lay below the entries still to
                                                    // come, so the next entry is iEmail + iDeletedCount and
                                                    // its message now sits iDeletedCount lower.
                                                    if (blDateSearch)
                                                        iMsgNumber = collNums[iEmail + iDeletedCount] - iDeletedCount;
                                                    else
                                                        iMsgNumber = iEmail;
                                                    MailBee.Mime.MailMessage msg = null;
                                                    try
                                                    {
                                                        // The full message is fetched when the backup
                                                        // filters are on, or for the trash indexes while the
                                                        // folder is not the trash itself. In other cases,
                                                        // and when the download fails, msg stays null.
                                                        if (checkBoxBackup.Checked == true)
                                                            msg = imap.DownloadEntireMessage(iMsgNumber, false);
                                                        else if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80)
                                                            if (folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                msg = imap.DownloadEntireMessage(iMsgNumber, false);
                                                    }
                                                    catch (Exception)
                                                    { }

                                                    // blMsgSeen starts true and is set false only when
                                                    // the envelope flags lack \Seen. So it is true for
                                                    // messages already seen, and also when the envelope
                                                    // download fails.
                                                    bool blMsgSeen = true;
                                                    // Only the first envelope of the result is read, and
                                                    // its flags are tested as text for '\Seen'.
                                                    try
                                                    {
                                                        var envelopeCol = imap.DownloadEnvelopes(iMsgNumber.ToString(), false);
                                                        var envelope = envelopeCol[0];
                                                        var flags = envelope.Flags;
                                                        if (flags.ToString().IndexOf(@"\Seen", 0) == -1)
                                                            blMsgSeen = false;
                                                    }
                                                    catch (Exception)
                                                    { }
                                                    try
                                                    {
                                                        // The stop and demo tests repeat after the
                                                        // downloads, and each break here leaves the message
                                                        // loop.
                                                        if (blStop == true)
                                                        {
                                                            break;
                                                        }
                                                        if (blDemo == true)
                                                        {
                                                            if (iSavingType == 25 && iPrevIndex >= 20)
                                                            {
                                                                break;
                                                            }
                                                            else if (iSavingType != 25 && iPrevCount1 >= 25)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        // MessageStatus shows loop passes, including
                                                        // messages that are filtered out later.
                                                        MessageStatus(iDownLoads);
                                                        List<string> strRemovedAttachments = new List<string>();
                                                        bool blExtract = true;
                                                        bool blRemoveAttachment = false;
                                                        // With checkBoxBackup on, CheckMessageSave decides
                                                        // first. A message it passes then meets at most one
                                                        // of three filters, in this order: unread only,
                                                        // attachment size, any attachments.
                                                        if (checkBoxBackup.Checked == true)
                                                        {
                                                            blExtract = CheckMessageSave(null, msg);
                                                            if (blExtract == true)
                                                                if (checkBoxUnreadMails.Checked == true)
                                                                {
                                                                    // With the unread filter on, messages whose flags
                                                                    // hold \Seen (blMsgSeen true) are excluded and
                                                                    // only those without \Seen go on to be removed.
                                                                    if (blMsgSeen == true)
                                                                        blExtract = false;
                                                                }
                                                                else if (checkBoxAttachmentsSize.Checked == true)
                                                                    if (msg.HasAttachments == false)
                                                                        blExtract = false;
                                                                    else
                                                                    {
                                                                        blExtract = false;
                                                                        // The size box is read as an Int16 number of
                                                                        // megabytes: '5' gives 5 * 1024 * 1024 = 5242880
                                                                        // bytes. Text that is not a number, or above 32767,
                                                                        // throws, and the catch around the message skips it
                                                                        // without a retry.
                                                                        int iAttachSize = Convert.ToInt16(textBoxAttachmentSize.Text);
                                                                        iAttachSize = iAttachSize * 1024 * 1024;
                                                                        try
                                                                        {
                                                                            foreach (MailBee.Mime.Attachment attach in msg.Attachments)
                                                                            {
                                                                                // Only attachments larger than the limit are listed
                                                                                // and removed by file name. A message with none that
                                                                                // large fails the filter.
                                                                                if (attach.Size > iAttachSize)
                                                                                {
                                                                                    strRemovedAttachments.Add(attach.Filename);
                                                                                    blExtract = true;
                                                                                }
                                                                            }
                                                                        }
                                                                        catch (Exception)
                                                                        { }

                                                                        // blRemoveAttachment is set only when at least one
                                                                        // large attachment is dropped, which is always the
                                                                        // case for a message that passed the size filter.
                                                                        for (int iAtt = 0; iAtt < strRemovedAttachments.Count; iAtt++)
                                                                        {
                                                                            blRemoveAttachment = true;
                                                                            try
                                                                            {
                                                                                msg.Attachments.Remove(strRemovedAttachments[iAtt]);
                                                                            }
                                                                            catch
                                                                            { }
                                                                        }
                                                                    }
                                                                else if (checkBoxAttachments.Checked == true)
                                                                    if (msg.HasAttachments == false)
                                                                        blExtract = false;
                                                                    else
                                                                    {
                                                                        // Every attachment is cleared, and the stripped copy
                                                                        // replaces the original in the action below.
                                                                        blRemoveAttachment = true;
                                                                        msg.Attachments.Clear();
                                                                    }
                                                        }

                                                        // Passing messages are counted before the action
                                                        // runs, so the converted counter shows matches, not
                                                        // removals.
                                                        if (blExtract == true)
                                                        {
                                                            iPrevCount1++;
                                                            if (iSavingType == 25)
                                                                MessageStatusConverted(iPrevIndex);
                                                            else
                                                                MessageStatusConverted(iPrevCount1);

                                                            try
                                                            {
                                                                // Only saving type 27 acts on the server. The else
                                                                // below belongs to the blRemoveAttachment test, so
                                                                // for any other type matched messages are counted
                                                                // and left in place.
                                                                if (iSavingType == 27)
                                                                    if (blRemoveAttachment == true)
                                                                    {
                                                                        // The uploaded copy keeps the read state: '\Seen'
                                                                        // when the original was seen or its flags could not
                                                                        // be read, and no flags when it was unread.
                                                                        string strUploadFlags = MessageFlagSet.SystemFlagsToString(SystemMessageFlags.Seen);
                                                                        if (blMsgSeen == false)
                                                                            strUploadFlags = "";


                                                                        // The trash route is used for the trash indexes when
                                                                        // the folder name does not contain the trash marker.
                                                                        // Otherwise the message is flagged deleted and
                                                                        // expunged in place.
                                                                        if ((iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80) && folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                        {
                                                                            // The original is moved to trash first, then the
                                                                            // stripped copy is appended with the original's
                                                                            // date. The counters move only when both steps
                                                                            // succeed.
                                                                            if (imap.MoveMessages(iMsgNumber.ToString(), false, strDelTrash))
                                                                            {
                                                                                if (imap.UploadMessage(msg, folderPathLong, strUploadFlags, msg.Date))
                                                                                {
                                                                                    // iDeletedCount shifts the date-search index and
                                                                                    // feeds the final log line.
                                                                                    iDeletedCount++;
                                                                                    iEmail--;
                                                                                    iTotal--;

                                                                                    // Message-IDs of moved messages are queued so their
                                                                                    // trash copies can be purged later; a message with
                                                                                    // none is left in the trash. The purge runs
                                                                                    // in batches once more than 50 are queued, and once
                                                                                    // more after the folder.
                                                                                    if (!string.IsNullOrEmpty(msg.MessageID)) strTrashMessageIDs.Add(msg.MessageID);
                                                                                    if (strTrashMessageIDs.Count > 50)
                                                                                    {
                                                                                        if (imap.SelectFolder(strDelTrash))
                                                                                        {
                                                                                            for (int j = 0; j < strTrashMessageIDs.Count; j++)
                                                                                            {
                                                                                                try
                                                                                                {
                                                                                                    // The trash search matches by Message-ID, so only the
                                                                                                    // copy moved in this run is flagged and expunged.
                                                                                                    var uidCol = imap.Search(true, @"HEADER Message-ID " + ImapUtils.ToQuotedString(strTrashMessageIDs[j]), null) as UidCollection;
                                                                                                    // The search returns UIDs, so each copy found in the
                                                                                                    // trash can be flagged and expunged at once without
                                                                                                    // upsetting the rest of the batch.
                                                                                                    foreach (long uid in uidCol)
                                                                                                    {
                                                                                                        imap.SetMessageFlags(uid.ToString(), true, SystemMessageFlags.Deleted, MessageFlagAction.Add);
                                                                                                        imap.Expunge();
                                                                                                    }
                                                                                                }
                                                                                                catch { }
                                                                                            }
                                                                                            try
                                                                                            {
                                                                                                strTrashMessageIDs.Clear();
                                                                                                // The source folder is selected again so that the
                                                                                                // loop's sequence numbers refer to it once more.
                                                                                                imap.SelectFolder(folderPathLong);
                                                                                            }
                                                                                            catch { }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Without a trash folder the message is flagged
                                                                            // deleted directly and expunged. The stripped copy
                                                                            // is uploaded only if that succeeded.
                                                                            if (imap.DeleteMessages(iMsgNumber.ToString(), false))
                                                                            {
                                                                                imap.Expunge();
                                                                                if (imap.UploadMessage(msg, folderPathLong, strUploadFlags, msg.Date))
                                                                                {
                                                                                    iDeletedCount++;
                                                                                    // The expunge removes this sequence number and the
                                                                                    // upload appends a copy at the end. Stepping back
                                                                                    // revisits the number the next message now holds.
                                                                                    // Lowering the bound keeps the appended copy from
                                                                                    // being processed again in this pass.
                                                                                    iEmail--;
                                                                                    iTotal--;
                                                                                }
                                                                            }

                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if ((iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80) && folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                        {
                                                                            // A plain move counts as one deleted item. The trash
                                                                            // copy is purged later through the Message-ID queue.
                                                                            if (imap.MoveMessages(iMsgNumber.ToString(), false, strDelTrash))
                                                                            {
                                                                                iDeletedCount++;

                                                                                iEmail--;
                                                                                iTotal--;

                                                                                if (!string.IsNullOrEmpty(msg.MessageID)) strTrashMessageIDs.Add(msg.MessageID);
                                                                                if (strTrashMessageIDs.Count > 50)
                                                                                {
                                                                                    if (imap.SelectFolder(strDelTrash))
                                                                                    {
                                                                                        for (int j = 0; j < strTrashMessageIDs.Count; j++)
                                                                                        {
                                                                                            try
                                                                                            {
                                                                                                var uidCol = imap.Search(true, @"HEADER Message-ID " + ImapUtils.ToQuotedString(strTrashMessageIDs[j]), null) as UidCollection;
                                                                                                foreach (long uid in uidCol)
                                                                                                {
                                                                                                    imap.SetMessageFlags(uid.ToString(), true, SystemMessageFlags.Deleted, MessageFlagAction.Add);
                                                                                                    imap.Expunge();
                                                                                                }
                                                                                            }
                                                                                            catch { }
                                                                                        }
                                                                                        try
                                                                                        {
                                                                                            strTrashMessageIDs.Clear();
                                                                                            imap.SelectFolder(folderPathLong);
                                                                                        }
                                                                                        catch { }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (imap.DeleteMessages(iMsgNumber.ToString(), false))
                                                                            {
                                                                                // The delete only flags the message; the expunge
                                                                                // removes it.
                                                                                imap.Expunge();
                                                                                iDeletedCount++;

                                                                                iEmail--;
                                                                                iTotal--;
                                                                            }

                                                                        }
                                                                    }
                                                            }

                                                            catch (Exception)
                                                            {
                                                                // Only a thrown action lands here. A move or delete
                                                                // that just returns false is not queued for retry.
                                                                iMsgListDel.Add(iMsgNumber);
                                                                blMessageError = true;
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {

                                                    }

                                                    // After a failed action the run pauses five seconds
                                                    // and reconnects. If that fails, the user may
                                                    // resume, which tries once more, or stop the run.
                                                    // The failed message waits in iMsgListDel for the
                                                    // retry pass.
                                                    if (blMessageError == true)
                                                    {
                                                        System.Threading.Thread.Sleep(5000);
                                                        blMessageError = false;

                                                        bool blErrorOccured = true;
                                                        try
                                                        {
                                                            try
                                                            {
                                                                imap.Disconnect();
                                                            }
                                                            catch (Exception) { }

                                                            // The reconnect reuses the same MailBee object with
                                                            // the current account's credentials. A false Login
                                                            // disconnects it again.
                                                            if (imap.Connect(strSourceIMAP, iPortNoSource) == true)
                                                            {
                                                                if (imap.Login(strMailUserName, strMailPassword) == true)
                                                                    blErrorOccured = false;
                                                                else
                                                                    imap.Disconnect();
                                                            }
                                                        }
                                                        catch (Exception) { }

                                                        if (blErrorOccured == true)
                                                        {
                                                            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                                            string strReconnectMsg = "Problem encountered while deletion, Connection lost. Resume backup ?";
                                                            // Yes tries the reconnect one more time; No stops
                                                            // the run.
                                                            DialogResult result = MessageBox.Show(strReconnectMsg, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                                                            if (result == DialogResult.No)
                                                            {
                                                                blStop = true;
                                                                // This break leaves the message loop. blStop then
                                                                // ends the loop over paths at its next test.
                                                                break;
                                                            }

                                                            blErrorOccured = true;
                                                            try
                                                            {
                                                                try
                                                                {
                                                                    imap.Disconnect();
                                                                }
                                                                catch (Exception) { }

                                                                if (imap.Connect(strSourceIMAP, iPortNoSource) == true)
                                                                {
                                                                    if (imap.Login(strMailUserName, strMailPassword) == true)
                                                                        blErrorOccured = false;
                                                                    else
                                                                        imap.Disconnect();
                                                                }
                                                            }
                                                            catch (Exception) { }

                                                            // A second failure after Yes stops the run with the
                                                            // generic message.
                                                            if (blErrorOccured == true)
                                                            {
                                                                strReconnectMsg = "Problem in deletion. Please try again or Contact Support.";
                                                                TopMostMessageBox.Show(strReconnectMsg, strMessageBoxCaption);
                                                                blStop = true;
                                                                break;
                                                            }
                                                        }

                                                        try
                                                        {
                                                            // The new session has to select the folder again
                                                            // before the next number is used.
                                                            imap.SelectFolder(folderPathLong);
                                                        }
                                                        catch { }
                                                    }
                                                }

                                                // Message-IDs still queued after the main pass are
                                                // purged from the trash together.
                                                if (strTrashMessageIDs.Count > 0)
                                                {
                                                    if (imap.SelectFolder(strDelTrash))
                                                    {
                                                        for (int j = 0; j < strTrashMessageIDs.Count; j++)
                                                        {
                                                            try
                                                            {
                                                                var uidCol = imap.Search(true, @"HEADER Message-ID " + ImapUtils.ToQuotedString(strTrashMessageIDs[j]), null) as UidCollection;
                                                                foreach (long uid in uidCol)
                                                                {
                                                                    imap.SetMessageFlags(uid.ToString(), true, SystemMessageFlags.Deleted, MessageFlagAction.Add);
                                                                    imap.Expunge();
                                                                }
                                                            }
                                                            catch (Exception) { }
                                                        }

                                                        try
                                                        {
                                                            strTrashMessageIDs.Clear();
                                                            imap.SelectFolder(folderPathLong);
                                                        }
                                                        catch { }
                                                    }
                                                }

                                                int iRetriedCount = 0;
                                                if (iMsgListDel.Count > 0)
                                                {
                                                    // A stop raised during the main pass also skips the
                                                    // retry of failed messages.
                                                    string strMessageDesc = "Checking again for Messages not deleted : " + iMsgListDel.Count.ToString();
                                                    MessageStatusConvertedException(strMessageDesc);

                                                    // Retry pass over the numbers that failed before.
                                                    // The main pass took them in rising order and removed
                                                    // only messages above them, so each still names its
                                                    // message. A removal here moves the later numbers
                                                    // down by one, which iRemovedRetry takes off. Each
                                                    // message is checked through the same filters again.
                                                    int iRemovedRetry = 0;
                                                    for (int iFailedIndex = 0; iFailedIndex < iMsgListDel.Count; iFailedIndex++)
                                                    {
                                                        if (blStop == true)
                                                        {
                                                            break;
                                                        }

                                                        // Example: failures at 4 and 9. If 4 is removed on
                                                        // retry, iRemovedRetry becomes 1 and 9 is then read
                                                        // as 8.
                                                        int iDelMsg = iMsgListDel[iFailedIndex] - iRemovedRetry;

                                                        MailBee.Mime.MailMessage msg = null;
                                                        try
                                                        {
                                                            // The retry downloads the message again under the
                                                            // same rule as the main pass, so it meets the
                                                            // filters as fresh data.
                                                            if (checkBoxBackup.Checked == true)
                                                                msg = imap.DownloadEntireMessage(iDelMsg, false);
                                                            else if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80)
                                                                if (folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                    msg = imap.DownloadEntireMessage(iDelMsg, false);
                                                        }
                                                        catch (Exception)
                                                        { }

                                                        bool blMsgSeen = true;
                                                        try
                                                        {
                                                            var envelopeCol = imap.DownloadEnvelopes(iDelMsg.ToString(), false);
                                                            var envelope = envelopeCol[0];
                                                            var flags = envelope.Flags;
                                                            if (flags.ToString().IndexOf(@"\Seen", 0) == -1)
                                                                blMsgSeen = false;
                                                        }
                                                        catch
                                                        { }
                                                        try
                                                        {
                                                            // During the retry MessageStatus shows the current
                                                            // message number instead of a pass count.
                                                            MessageStatus(iDelMsg);
                                                            bool blExtract = true;
                                                            if (checkBoxBackup.Checked == true)
                                                                blExtract = CheckMessageSave(null, msg);
                                                            bool blRemoveAttachment = false;

                                                            // The retry applies the same filters in the same
                                                            // order, nested under a passing CheckMessageSave
                                                            // when the backup filters are on.
                                                            if (blExtract == true)
                                                            {
                                                                List<string> strRemovedAttachments = new List<string>();
                                                                if (checkBoxUnreadMails.Checked == true)
                                                                {
                                                                    if (blMsgSeen == true)
                                                                        blExtract = false;
                                                                }
                                                                else if (checkBoxAttachmentsSize.Checked == true)
                                                                    if (msg.HasAttachments == false)
                                                                        blExtract = false;
                                                                    else
                                                                    {
                                                                        blExtract = false;
                                                                        int iAttachSize = Convert.ToInt16(textBoxAttachmentSize.Text);
                                                                        iAttachSize = iAttachSize * 1024 * 1024;
                                                                        try
                                                                        {
                                                                            foreach (MailBee.Mime.Attachment attach in msg.Attachments)
                                                                            {
                                                                                if (attach.Size > iAttachSize)
                                                                                {
                                                                                    strRemovedAttachments.Add(attach.Filename);
                                                                                    blExtract = true;
                                                                                }
                                                                            }
                                                                        }
                                                                        catch (Exception)
                                                                        { }

                                                                        for (int iAtt = 0; iAtt < strRemovedAttachments.Count; iAtt++)
                                                                        {
                                                                            blRemoveAttachment = true;
                                                                            try
                                                                            {
                                                                                msg.Attachments.Remove(strRemovedAttachments[iAtt]);
                                                                            }
                                                                            catch
                                                                            { }
                                                                        }
                                                                    }
                                                                else if (checkBoxAttachments.Checked == true)
                                                                    if (msg.HasAttachments == false)
                                                                        blExtract = false;
                                                                    else
                                                                    {
                                                                        blRemoveAttachment = true;
                                                                        msg.Attachments.Clear();
                                                                    }


                                                                if (blExtract == true)
                                                                {


                                                                    iPrevCount1++;
                                                                    // iPrevCount1 keeps counting matches across both
                                                                    // passes, and iRetriedCount counts only retried
                                                                    // matches.
                                                                    iRetriedCount++;

                                                                    // The status line sets retried matches against the
                                                                    // number queued, for example '3/5'.
                                                                    strStatusLine = "Messages deleted (Next attempt) : " + iRetriedCount.ToString() + "/" + iMsgListDel.Count.ToString();
                                                                    MessageStatusConvertedException(strStatusLine);
                                                                    try
                                                                    {
                                                                        if (iSavingType == 27)
                                                                            if (blRemoveAttachment == true)
                                                                            {
                                                                                string strUploadFlags = MessageFlagSet.SystemFlagsToString(SystemMessageFlags.Seen);
                                                                                if (blMsgSeen == false)
                                                                                    strUploadFlags = "";

                                                                                if ((iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80) && folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                                {
                                                                                    // The retry acts on the message the same way as the
                                                                                    // main pass, adding iRemovedRetry to the counters it
                                                                                    // moves.
                                                                                    if (imap.MoveMessages(iDelMsg.ToString(), false, strDelTrash))
                                                                                    {
                                                                                        if (imap.UploadMessage(msg, folderPathLong, strUploadFlags, msg.Date))
                                                                                        {
                                                                                            iDeletedCount++;
                                                                                            // A successful retry moves the later numbers down
                                                                                            // by one, the same renumbering rule as in the main
                                                                                            // loop.
                                                                                            iRemovedRetry++;

                                                                                            if (!string.IsNullOrEmpty(msg.MessageID)) strTrashMessageIDs.Add(msg.MessageID);
                                                                                            if (strTrashMessageIDs.Count > 50)
                                                                                            {
                                                                                                if (imap.SelectFolder(strDelTrash))
                                                                                                {
                                                                                                    for (int j = 0; j < strTrashMessageIDs.Count; j++)
                                                                                                    {
                                                                                                        try
                                                                                                        {
                                                                                                            var uidCol = imap.Search(true, @"HEADER Message-ID " + ImapUtils.ToQuotedString(strTrashMessageIDs[j]), null) as UidCollection;
                                                                                                            foreach (long uid in uidCol)
                                                                                                            {
                                                                                                                imap.SetMessageFlags(uid.ToString(), true, SystemMessageFlags.Deleted, MessageFlagAction.Add);
                                                                                                                imap.Expunge();
                                                                                                            }
                                                                                                        }
                                                                                                        catch { }
                                                                                                    }
                                                                                                    try
                                                                                                    {
                                                                                                        strTrashMessageIDs.Clear();
                                                                                                        imap.SelectFolder(folderPathLong);
                                                                                                    }
                                                                                                    catch { }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (imap.DeleteMessages(iDelMsg.ToString(), false))
                                                                                    {
                                                                                        imap.Expunge();
                                                                                        if (imap.UploadMessage(msg, folderPathLong, strUploadFlags, msg.Date))
                                                                                        {
                                                                                            iDeletedCount++;
                                                                                            iRemovedRetry++;
                                                                                        }
                                                                                    }

                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if ((iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 50 || iListViewSelectedIndex == 80) && folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                                {
                                                                                    if (imap.MoveMessages(iDelMsg.ToString(), false, strDelTrash))
                                                                                    {
                                                                                        iDeletedCount++;
                                                                                        iRemovedRetry++;

                                                                                        if (!string.IsNullOrEmpty(msg.MessageID)) strTrashMessageIDs.Add(msg.MessageID);
                                                                                        if (strTrashMessageIDs.Count > 50)
                                                                                        {
                                                                                            if (imap.SelectFolder(strDelTrash))
                                                                                            {
                                                                                                for (int j = 0; j < strTrashMessageIDs.Count; j++)
                                                                                                {
                                                                                                    try
                                                                                                    {
                                                                                                        var uidCol = imap.Search(true, @"HEADER Message-ID " + ImapUtils.ToQuotedString(strTrashMessageIDs[j]), null) as UidCollection;
                                                                                                        foreach (long uid in uidCol)
                                                                                                        {
                                                                                                            imap.SetMessageFlags(uid.ToString(), true, SystemMessageFlags.Deleted, MessageFlagAction.Add);
                                                                                                            imap.Expunge();
                                                                                                        }
                                                                                                    }
                                                                                                    catch { }
                                                                                                }
                                                                                                try
                                                                                                {
                                                                                                    strTrashMessageIDs.Clear();
                                                                                                    imap.SelectFolder(folderPathLong);
                                                                                                }
                                                                                                catch { }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (imap.DeleteMessages(iDelMsg.ToString(), false))
                                                                                    {
                                                                                        imap.Expunge();
                                                                                        iDeletedCount++;
                                                                                        iRemovedRetry++;
                                                                                    }

                                                                                }
                                                                            }
                                                                    }

                                                                    catch
                                                                    {
                                                                        // A failed retry is logged by number and gets the
                                                                        // same reconnect handling. It is not queued again,
                                                                        // since the list is cleared after this loop.
                                                                        try
                                                                        {
                                                                            string strLogLine = "Mail not deleted number : " + iDelMsg.ToString();
                                                                            WriteLog(strLogLine);

                                                                        }
                                                                        catch { }

                                                                        blMessageError = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        // Retry failures get the same pause, reconnect and
                                                        // prompt as the main pass.
                                                        if (blMessageError == true)
                                                        {
                                                            System.Threading.Thread.Sleep(5000);
                                                            blMessageError = false;

                                                            bool blErrorOccured = true;
                                                            try
                                                            {
                                                                try
                                                                {
                                                                    imap.Disconnect();
                                                                }
                                                                catch (Exception) { }

                                                                if (imap.Connect(strSourceIMAP, iPortNoSource) == true)
                                                                {
                                                                    if (imap.Login(strMailUserName, strMailPassword) == true)
                                                                        blErrorOccured = false;
                                                                    else
                                                                        imap.Disconnect();
                                                                }
                                                            }
                                                            catch (Exception) { }

                                                            if (blErrorOccured == true)
                                                            {
                                                                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                                                string strReconnectMsg = "Problem encountered while deletion, Connection lost. Resume backup ?";
                                                                DialogResult result = MessageBox.Show(strReconnectMsg, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                                                                if (result == DialogResult.No)
                                                                {
                                                                    blStop = true;
                                                                    break;
                                                                }

                                                                blErrorOccured = true;
                                                                try
                                                                {
                                                                    try
                                                                    {
                                                                        imap.Disconnect();
                                                                    }
                                                                    catch (Exception) { }

                                                                    if (imap.Connect(strSourceIMAP, iPortNoSource) == true)
                                                                    {
                                                                        if (imap.Login(strMailUserName, strMailPassword) == true)
                                                                            blErrorOccured = false;
                                                                        else
                                                                            imap.Disconnect();
                                                                    }
                                                                }
                                                                catch (Exception) { }

                                                                if (blErrorOccured == true)
                                                                {
                                                                    strReconnectMsg = "Problem in deletion. Please try again or Contact Support.";
                                                                    TopMostMessageBox.Show(strReconnectMsg, strMessageBoxCaption);
                                                                    blStop = true;
                                                                    break;
                                                                }
                                                            }

                                                            try
                                                            {
                                                                imap.SelectFolder(folderPathLong);
                                                            }
                                                            catch { }
                                                        }
                                                    }

                                                    // Both lists are cleared after the retry pass, so
                                                    // failures do not carry over to the next folder.
                                                    iMsgListDel.Clear();
                                                    strMsgListDel.Clear();
                                                }

                                                // This second purge covers IDs queued by the retry
                                                // pass.
                                                if (strTrashMessageIDs.Count > 0)
                                                {
                                                    if (imap.SelectFolder(strDelTrash))
                                                    {
                                                        for (int j = 0; j < strTrashMessageIDs.Count; j++)
                                                        {
                                                            try
                                                            {
                                                                var uidCol = imap.Search(true, @"HEADER Message-ID " + ImapUtils.ToQuotedString(strTrashMessageIDs[j]), null) as UidCollection;
                                                                foreach (long uid in uidCol)
                                                                {
                                                                    imap.SetMessageFlags(uid.ToString(), true, SystemMessageFlags.Deleted, MessageFlagAction.Add);
                                                                    imap.Expunge();
                                                                }
                                                            }
                                                            catch (Exception) { }
                                                        }

                                                        try
                                                        {
                                                            strTrashMessageIDs.Clear();
                                                            imap.SelectFolder(folderPathLong);
                                                        }
                                                        catch { }
                                                    }
                                                }


                                                try
                                                {
                                                    if (!blDateSearch && iTotal > 0)
                                                        iTotal--;
                                                    // Saving type 25 logs its extraction count; every
                                                    // other type logs the number of removals.
                                                    if (iSavingType == 25)
                                                    {
                                                        strStatusLine = "Attachments Extracted" + " : " + iPrevIndex;
                                                        WriteLog(strStatusLine);
                                                    }
                                                    else
                                                    {
                                                        // iDeletedCount counts only messages whose move, or
                                                        // delete plus upload, succeeded. iPrevCount1 also
                                                        // counts matches that failed.
                                                        strStatusLine = "Items Deleted" + " : " + iDeletedCount.ToString();
                                                        WriteLog(strStatusLine);
                                                    }
                                                }
                                                catch
                                                { }
                                            }
                                        }
                                    }
                                    else if (blFolderDeleted == true)
                                    {
                                        // With the Aspose reader only indexes 0, 1 and 34 move
                                        // messages to trash; 50 and 80 delete in place in this
                                        // branch. Index 34 tries 'Trash', then 'INBOX.Trash'; the
                                        // others try '[Gmail]/Trash', then '[Gmail]/Bin'.
                                        string strDelTrash = string.Empty;
                                        string strDelDefaultFolder = string.Empty;
                                        if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34)
                                            if (folderPathLong.ToLower().IndexOf("trash", 0) == -1)
                                            {
                                                if (iListViewSelectedIndex == 34)
                                                {
                                                    try
                                                    {
                                                        clientImap.SelectFolder("Trash");
                                                        strDelTrash = "Trash";
                                                        strDelDefaultFolder = "trash";
                                                    }
                                                    catch
                                                    {
                                                        // This second choice for index 34 is not guarded. If
                                                        // it throws, the outer catch ends this folder's
                                                        // message phase.
                                                        clientImap.SelectFolder("INBOX.Trash");
                                                        strDelTrash = "INBOX.Trash";
                                                        strDelDefaultFolder = "inbox.trash";
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        clientImap.SelectFolder("[Gmail]/Trash");
                                                        strDelTrash = "[Gmail]/Trash";
                                                        strDelDefaultFolder = "trash";

                                                    }
                                                    catch
                                                    {
                                                        try
                                                        {
                                                            clientImap.SelectFolder("[Gmail]/Bin");
                                                            strDelTrash = "[Gmail]/Bin";
                                                            strDelDefaultFolder = "bin";
                                                        }
                                                        catch
                                                        { }

                                                    }
                                                }
                                            }
                                        // The source folder is selected after the trash probes, so
                                        // the listing and fetches below run against it.
                                        clientImap.SelectFolder(folderPathLong);

                                        // Messages are read in ascending pages of 30, and each
                                        // page is handled in full before the next one is listed.
                                        int iPageSize = 30;
                                        PageSettings pageSettings = new PageSettings() { AscendingSorting = true };
                                        // ListMessagesByPage returns the first page and a NextPage
                                        // descriptor. NextPage is null on the last page.
                                        ImapPageInfo pageInfo = clientImap.ListMessagesByPage(iPageSize, pageSettings);
                                        ImapMessageInfoCollection messageInfoCol = pageInfo.Items;
                                        int iExtracted = 0;
                                        int iDeleted = 0;
                                        int iProcessed = 0;
                                        int iMatched = 0;
                                        // Each pass handles messageInfoCol. After an error it
                                        // reconnects and resumes; otherwise it lists the next
                                        // page, moved back by the removals made on this one.
                                        while (true)
                                        {
                                            if (blStop == true)
                                            {
                                                break;
                                            }

                                            // The demo caps match the MailBee branch: 20 by
                                            // iExtracted for type 25, 25 matches otherwise. They
                                            // are tested again before each message.
                                            if (iSavingType == 25 && blDemo == true)
                                            {
                                                if (iExtracted >= 20)
                                                {
                                                    break;
                                                }
                                            }
                                            else if (blDemo == true && iMatched >= 25)
                                            {
                                                break;
                                            }

                                            // iDeletedBeforePage marks the removals at the start
                                            // of the page, so only this page's removals shift the
                                            // next offset.
                                            int iDeletedBeforePage = iDeleted;
                                            foreach (ImapMessageInfo msgInfo in messageInfoCol)
                                            {
                                                string strMsgDetails = string.Empty;
                                                string strMsgNumber = string.Empty;
                                                try
                                                {
                                                    if (blStop == true)
                                                    {
                                                        break;
                                                    }
                                                    if (blDemo == true)
                                                    {
                                                        if (iSavingType == 25 && iExtracted >= 20)
                                                        {
                                                            break;
                                                        }
                                                        else if (iSavingType != 25 && iMatched >= 25)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    // iProcessed counts every message seen in the folder
                                                    // and is the number logged on failure.
                                                    iProcessed++;
                                                    MessageStatus(iProcessed);
                                                    try
                                                    {
                                                        strMsgNumber = iProcessed.ToString();
                                                        // The subject, sender and date are kept for the log
                                                        // line if this message fails.
                                                        strMsgDetails = msgInfo.Subject + "_" + msgInfo.From + "_" + msgInfo.Date.ToString();
                                                    }
                                                    catch { }

                                                    List<string> strRemovedAttachments = new List<string>();
                                                    List<MapiAttachment> removedAttachments = new List<MapiAttachment>();
                                                    bool blExtract = true;
                                                    if (checkBoxBackup.Checked == true)
                                                        blExtract = CheckMessageSave(msgInfo, null);

                                                    // A failure to read IsRead leaves the message
                                                    // counted as read, so the unread filter excludes it.
                                                    bool blMsgRead = true;
                                                    try
                                                    {
                                                        blMsgRead = msgInfo.IsRead;
                                                    }
                                                    catch { }

                                                    // The message is fetched and converted to MAPI
                                                    // before any filter runs. The attachment filters and
                                                    // the re-upload both work on the MAPI copy.
                                                    Aspose.Email.MailMessage mailMsg = clientImap.FetchMessage(msgInfo.UniqueId);
                                                    MapiMessage mapiMsg = MapiMessage.FromMailMessage(mailMsg, MapiConversionOptions.UnicodeFormat);
                                                    bool blRemoveAttachment = false;
                                                    if (blExtract == true)
                                                        if (checkBoxUnreadMails.Checked == true)
                                                        {
                                                            if (blMsgRead == true)
                                                                blExtract = false;
                                                        }
                                                        else if (checkBoxAttachmentsSize.Checked == true)
                                                        {
                                                            // A message with no attachments, or whose attachment
                                                            // list cannot be read, fails the size filter.
                                                            try
                                                            {
                                                                if (mapiMsg.Attachments != null && mapiMsg.Attachments.Count > 0)
                                                                    blExtract = true;
                                                                else
                                                                    blExtract = false;
                                                            }
                                                            catch
                                                            {
                                                                blExtract = false;
                                                            }

                                                            if (blExtract == true)
                                                            {
                                                                blExtract = false;
                                                                // The limit uses the same megabyte box as the
                                                                // MailBee branch, with the same Int16 parse.
                                                                int iAttachSize = Convert.ToInt16(textBoxAttachmentSize.Text);
                                                                iAttachSize = iAttachSize * 1024 * 1024;
                                                                try
                                                                {
                                                                    foreach (MapiAttachment attach in mapiMsg.Attachments)
                                                                    {
                                                                        // Size here is the length of the attachment's binary
                                                                        // data in bytes. Large attachments are removed from
                                                                        // the MAPI copy by object, not by name.
                                                                        if (attach.BinaryData.Length > iAttachSize)
                                                                        {
                                                                            strRemovedAttachments.Add(attach.LongFileName);
                                                                            removedAttachments.Add(attach);
                                                                            blExtract = true;
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception)
                                                                { }

                                                                for (int iAtt = 0; iAtt < removedAttachments.Count; iAtt++)
                                                                {
                                                                    blRemoveAttachment = true;
                                                                    try
                                                                    {
                                                                        mapiMsg.Attachments.Remove(removedAttachments[iAtt]);
                                                                    }
                                                                    catch
                                                                    { }
                                                                }
                                                            }
                                                        }
                                                        else if (checkBoxAttachments.Checked == true)
                                                        {
                                                            // Any attachment makes the message pass, and all its
                                                            // attachments are cleared; a message without any, or
                                                            // an unreadable list, fails.
                                                            try
                                                            {
                                                                if (mapiMsg.Attachments != null && mapiMsg.Attachments.Count > 0)
                                                                {
                                                                    blRemoveAttachment = true;
                                                                    mapiMsg.Attachments.Clear();
                                                                }
                                                                else
                                                                    blExtract = false;
                                                            }
                                                            catch
                                                            {
                                                                blExtract = false;
                                                            }
                                                        }

                                                    // Matches are counted before the action, the same
                                                    // way as in the MailBee branch.
                                                    if (blExtract == true)
                                                    {
                                                        iMatched++;
                                                        if (iSavingType == 25)
                                                            MessageStatusConverted(iExtracted);
                                                        else
                                                            MessageStatusConverted(iMatched);

                                                        // As in the MailBee branch, only type 27 acts on the
                                                        // server, and the else belongs to the
                                                        // blRemoveAttachment test.
                                                        if (iSavingType == 27)
                                                            if (blRemoveAttachment == true)
                                                            {
                                                                if ((iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34) && folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                {
                                                                    // MoveMessage returns the message's UID in the
                                                                    // trash, or null, and CommitDeletes expunges the
                                                                    // source. With a UID the trash copy is deleted at
                                                                    // once, so nothing is queued here, and the source
                                                                    // folder is selected again.
                                                                    string strMovedUid = clientImap.MoveMessage(msgInfo.UniqueId, strDelTrash);
                                                                    clientImap.CommitDeletes();
                                                                    // The stripped MAPI copy is converted back without
                                                                    // TNEF and appended to the source folder.
                                                                    Aspose.Email.MailMessage mailMsgNew = mapiMsg.ToMailMessage(new MailConversionOptions() { ConvertAsTnef = false });
                                                                    clientImap.AppendMessage(folderPathLong, mailMsgNew);
                                                                    iDeleted++;
                                                                    if (strMovedUid != null)
                                                                    {
                                                                        clientImap.SelectFolder(strDelTrash);
                                                                        clientImap.DeleteMessage(strMovedUid);
                                                                        clientImap.CommitDeletes();
                                                                        clientImap.SelectFolder(folderPathLong);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Without the trash route the original is marked
                                                                    // deleted, the stripped copy is appended, and the
                                                                    // deletion is committed only after that.
                                                                    clientImap.DeleteMessage(msgInfo.UniqueId);
                                                                    Aspose.Email.MailMessage mailMsgNew = mapiMsg.ToMailMessage(new MailConversionOptions() { ConvertAsTnef = false });
                                                                    clientImap.AppendMessage(folderPathLong, mailMsgNew);
                                                                    clientImap.CommitDeletes();
                                                                    iDeleted++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Without attachment changes the message is moved to
                                                                // trash and its trash copy deleted at once, or it is
                                                                // deleted in place.
                                                                if ((iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1 || iListViewSelectedIndex == 34) && folderPathLong.ToLower().IndexOf(strDelDefaultFolder, 0) == -1)
                                                                {
                                                                    string strMovedUid = clientImap.MoveMessage(msgInfo.UniqueId, strDelTrash);
                                                                    clientImap.CommitDeletes();
                                                                    iDeleted++;
                                                                    if (strMovedUid != null)
                                                                    {
                                                                        clientImap.SelectFolder(strDelTrash);
                                                                        clientImap.DeleteMessage(strMovedUid);
                                                                        clientImap.CommitDeletes();
                                                                        clientImap.SelectFolder(folderPathLong);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    clientImap.DeleteMessage(msgInfo.UniqueId);
                                                                    clientImap.CommitDeletes();
                                                                    iDeleted++;
                                                                }
                                                            }
                                                    }
                                                }
                                                catch
                                                {
                                                    // Any failure logs the message's position and
                                                    // details, flags the error and leaves the page.
                                                    try
                                                    {
                                                        string strLogLine = "Mail not deleted number : " + iProcessed.ToString();
                                                        WriteLog(strLogLine);
                                                        if (strMsgDetails.Length > 0)
                                                        {
                                                            strLogLine = "Previous Mail deleted number(Mail Subject_From_Date): " + strMsgNumber + "(" + strMsgDetails + ")";
                                                            WriteLog(strLogLine);
                                                        }
                                                    }
                                                    catch { }

                                                    // blMessageError and the break pass control to the
                                                    // reconnect block and skip the rest of the page.
                                                    blMessageError = true;
                                                    break;
                                                }
                                            }

                                            // The client is rebuilt from scratch with the same
                                            // settings, and selecting the folder confirms that the
                                            // connection works.
                                            if (blMessageError == true)
                                            {
                                                System.Threading.Thread.Sleep(5000);
                                                try
                                                {
                                                    clientImap.Dispose();
                                                }
                                                catch { }

                                                bool blErrorOccured = true;
                                                try
                                                {
                                                    // The old client was disposed above, so this new
                                                    // instance carries on for the rest of the folder.
                                                    clientImap = new ImapClient(strSourceIMAP, iPortNoSource, strMailUserName, strMailPassword);
                                                    clientImap.SecurityOptions = SecurityOptions.Auto;

                                                    if (checkBoxProxy.Checked == true)
                                                    {
                                                        Proxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                                        clientImap.Proxy = proxy;
                                                    }

                                                    clientImap.SelectFolder(folderPathLong);
                                                    blErrorOccured = false;
                                                }
                                                catch { }

                                                // As in the MailBee branch, Yes tries once more and
                                                // No stops the run.
                                                if (blErrorOccured == true)
                                                {
                                                    MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                                    string strReconnectMsg = "Problem encountered while deletion, Connection lost. Resume backup ?";
                                                    DialogResult result = MessageBox.Show(strReconnectMsg, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                                                    if (result == DialogResult.No)
                                                    {
                                                        blStop = true;
                                                        break;
                                                    }

                                                    // The second attempt rebuilds the client the same
                                                    // way. A further failure stops the run.
                                                    blErrorOccured = true;
                                                    try
                                                    {
                                                        clientImap = new ImapClient(strSourceIMAP, iPortNoSource, strMailUserName, strMailPassword);
                                                        clientImap.SecurityOptions = SecurityOptions.Auto;

                                                        if (checkBoxProxy.Checked == true)
                                                        {
                                                            Proxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                                            clientImap.Proxy = proxy;
                                                        }

                                                        clientImap.SelectFolder(folderPathLong);
                                                        blErrorOccured = false;
                                                    }
                                                    catch { }

                                                    if (blErrorOccured == true)
                                                    {
                                                        strReconnectMsg = "Problem in deletion. Please try again or Contact Support.";
                                                        TopMostMessageBox.Show(strReconnectMsg, strMessageBoxCaption);
                                                        blStop = true;
                                                        break;
                                                    }
                                                }

                                                // Example: after 3 matches, three single-message
                                                // pages are skipped and the fourth, at position 3,
                                                // supplies the next items. Later pages then follow
                                                // on from that one-message page size.
                                                try
                                                {
                                                    clientImap.SelectFolder(folderPathLong);
                                                    int iSkippedPages = 0;
                                                    // Resume point: the folder is listed one message per
                                                    // page, and as many pages are skipped as messages
                                                    // have matched so far. The page reached there,
                                                    // the last one too, supplies the next items. A
                                                    // listing that ends first leaves no items, and the
                                                    // folder ends.
                                                    pageInfo = clientImap.ListMessagesByPage(1, pageSettings);
                                                    while (true)
                                                    {
                                                        if (pageInfo.NextPage == null && iSkippedPages < iMatched)
                                                        {
                                                            blMessageError = false;
                                                            messageInfoCol = new ImapMessageInfoCollection();
                                                            break;
                                                        }

                                                        if (iSkippedPages >= iMatched)
                                                        {
                                                            blMessageError = false;
                                                            messageInfoCol = pageInfo.Items;
                                                            break;
                                                        }

                                                        iSkippedPages++;
                                                        pageInfo = clientImap.ListMessagesByPage(pageInfo.NextPage, pageSettings);
                                                    }
                                                }
                                                catch
                                                { }

                                                // continue skips the next-page step, so the loop
                                                // carries on from the resume point.
                                                continue;
                                            }

                                            // A page without a next page ends the folder.
                                            if (pageInfo.NextPage == null)
                                            {
                                                break;
                                            }

                                            // Each message removed from this page moved the later
                                            // ones one place forward, so the next page starts that
                                            // many places earlier.
                                            pageInfo.NextPage.PageOffset = pageInfo.NextPage.PageOffset - (iDeleted - iDeletedBeforePage);
                                            // Example: 30 per page and 4 removed from the current
                                            // page; a next-page offset of 60 becomes 56, so no
                                            // message is skipped.
                                            pageInfo = clientImap.ListMessagesByPage(pageInfo.NextPage, pageSettings);
                                            messageInfoCol = pageInfo.Items;
                                        }

                                        try
                                        {
                                            if (iSavingType == 25)
                                            {
                                                string strLogLine = "Attachments Extracted" + " : " + iExtracted;
                                                WriteLog(strLogLine);
                                            }
                                            else
                                            {
                                                string strLogLine = "Items deleted" + " : " + iDeleted.ToString();
                                                WriteLog(strLogLine);
                                            }
                                        }
                                        catch
                                        { }
                                    }

                                    // Mbox writers are disposed after each folder's message phase.
                                    // For type 12 the field is cleared as well.
                                    if (iSavingType == 4)
                                    {
                                        if (mboxrdStorageWriter != null)
                                            mboxrdStorageWriter.Dispose();
                                    }
                                    else if (iSavingType == 12)
                                    {
                                        if (fileStreamLotusFilter != null)
                                        {
                                            fileStreamLotusFilter.Close();
                                            fileStreamLotusFilter = null;
                                        }

                                        if (mboxrdStorageWriter != null)
                                        {
                                            mboxrdStorageWriter.Dispose();
                                            mboxrdStorageWriter = null;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            { }

                        }
                    }
                    catch
                    {

                    }
                }

                // Cleanup uses whichever source client exists: MailBee is closed, disconnected and
                // disposed, and otherwise the Aspose client is disposed. Failures here are
                // ignored.
                try
                {
                    if (imap != null)
                    {
                        imap.Close();
                        imap.Disconnect();
                        imap.Dispose();
                    }
                    else
                        clientImap.Dispose();
                }
                catch { }
            }
            catch (Exception)
            {
                // A failure in setup ends the run; blStop makes the caller report it as aborted.
                blStop = true;
            }
        }
        #endregion
    }
}
