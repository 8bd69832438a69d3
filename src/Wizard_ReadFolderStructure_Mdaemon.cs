/*
 * Copies mail from a source IMAP account, read through Chilkat, into the output chosen by
 * iSavingType: PST, IMAP, Exchange, mbox, or files and CSV rows on disk. For each entry of
 * ListSelectedPath, the destination folder is first found or created by walking the path's
 * segments from the roots passed in. The mailbox named by ListSelectedTags at the same index is
 * then read message by message. Each message is staged as a temporary .eml, loaded with Aspose and
 * written by the branch for iSavingType. blStop ends both loops, and mboxrdStorageWriter carries
 * the mbox writer from preparation to the writes.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NReco.PdfGenerator;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;
using Domino;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        #region Export Folder Structure (MDaemon)
        /// <summary>
        /// folderInfo_Write and folderPath arrive as the root PST folder and the root output path.
        /// Both are reassigned while descending into each folder, and reset from saved copies
        /// before the next folder. strCurrentFolder is overwritten from each selected path, and
        /// strTreePath only reaches GetSavingName. The three target IMAP clients are read by the
        /// iSavingType 13 code; checkBoxChilkatSave and iWritingMethod pick which one. Reconnects
        /// assign new client objects to these parameters, so the caller keeps its own references.
        /// </summary>
        public void ReadFolderStructure_Mdaemon(int iSavingType, MboxrdStorageReader objMStorageReader, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, Aspose.Email.Clients.Imap.ImapClient clientImapTarget
            , Chilkat.Imap clientImapTargetChilkat, MailBee.ImapMail.Imap clientImapTargetX)
        {
            // Exceptions that escape every inner handler land in the empty catch at the very end.
            // That ends the run with no message and skips the final disconnect of the source
            // client.
            try
            {
                // Both progress counters are zeroed before connecting. The message loop later
                // feeds MessageStatus with the number of fetched messages. It feeds
                // MessageStatusConverted with the number converted, or, for attachment extraction,
                // the number of attachments saved.
                MessageStatus(0);
                MessageStatusConverted(0);
                Chilkat.Imap clientChilkat;
                try
                {
                    // The source client is built and unlocked inside its own try. An exception
                    // from either step shows an error box and returns before any connection is
                    // opened or any folder is touched.
                    clientChilkat = new Chilkat.Imap();

                    clientChilkat.UnlockComponent("CHILKAT_UNLOCK_CODE");
                }
                catch
                {
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    // The message box is modal, so the method waits for the user before returning.
                    MessageBox.Show("Error initializing. Please contact support.", strMessageBoxCaption, buttons, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    // Logging the selected source account is best effort; a failure inside
                    // WriteLog is ignored and the run continues.
                    string strLogInContent = "Selected Source : " + strMailUserName;
                    WriteLog(strLogInContent);
                }
                catch
                {
                }
                try
                {
                    // The source session uses SSL on iPortNoSource with strDomainName as host. The
                    // same host, user and password are used again when the message loop reconnects
                    // after an error, and the Ssl and Port settings stay on the same client
                    // object.
                    clientChilkat.Ssl = true;
                    clientChilkat.Port = iPortNoSource;
                    bool blConnected = clientChilkat.Connect(strDomainName);
                    // blLoggedIn starts as true, so a failed Connect alone is enough to take the
                    // error branch without a login attempt.
                    bool blLoggedIn = true;
                    if (blConnected == true)
                    {
                        // Login is attempted only after a successful Connect, with the form's
                        // source user name and password.
                        blLoggedIn = clientChilkat.Login(strMailUserName, strMailPassword);
                    }
                    // Either failure, a refused connection or a rejected login, shows a message,
                    // disconnects and ends the method. No destination folder is created unless a
                    // logged-in source session exists.
                    if ((blConnected != true) || (blLoggedIn != true))
                    {
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show("Unable to connect. Check your internet connection.", strMessageBoxCaption, buttons, MessageBoxIcon.Error);
                        try
                        {
                            // Disconnect is wrapped in its own try because the session may be half
                            // open; its failure must not mask the return.
                            clientChilkat.Disconnect();
                        }
                        catch
                        {
                        }
                        return;
                    }
                }
                catch
                {
                    // An exception while connecting or logging in takes a separate path: a
                    // top-most message box, a best-effort disconnect and a return.
                    string strMessage = "Problem encountered while converting. Please try again or Contact Support.";
                    TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                    try
                    {
                        clientChilkat.Disconnect();
                    }
                    catch
                    {
                    }
                    return;
                }
                FileStream fsMBox = null;
                // The root PST folder and root output path are kept aside because folder
                // preparation descends by overwriting folderInfo_Write and folderPath. Each
                // selected folder starts again from these copies.
                FolderInfo folderInfoRoot = folderInfo_Write;
                string strRootFolderPath = folderPath;
                // strUserNameConnection remembers the last target account that was switched to.
                // The account log lines are written only when that account changes between
                // folders, not once per folder.
                string strUserNameConnection = string.Empty;
                // ListSelectedPath gives the path that shapes the destination, and
                // ListSelectedTags at the same index names the source mailbox to read. The two
                // lists must stay parallel. An index beyond ListSelectedTags throws inside the
                // per-folder try, so that folder copies nothing.
                for (int iNo = 0; iNo < ListSelectedPath.Count; iNo++)
                {
                    // blStop is set by the Abort, Cancel and No answers of the prompts below.
                    // Checking it here stops the run between folders; the message loop checks it
                    // between messages.
                    if (blStop == true)
                        break;
                    // The converted counter restarts at zero for each folder, matching iCount,
                    // which is also local to each folder.
                    MessageStatusConverted(0);
                    // A fresh, empty ExchangeFolderInfo is made per folder. Only the Exchange
                    // preparation for iSavingType 11 and 23 replaces it, and its Uri is where
                    // those types append messages.
                    ExchangeFolderInfo folderInfoTarget = new ExchangeFolderInfo();
                    string strUserName = string.Empty;
                    // An empty path skips both preparation and copying for this entry.
                    if (ListSelectedPath[iNo].Length > 0)
                    {
                        // Account switching happens only when the PST checkbox is visible and
                        // checked and iSavingType is 11 or 23.
                        if ((checkBoxPST.Checked == true) && (checkBoxPST.Visible == true) && ((iSavingType == 11) || (iSavingType == 23)))
                        {
                            try
                            {
                                // strUserName is filled only when exactly one source account is
                                // selected. With several, it stays empty, nothing matches in the
                                // search below, and strClientName stays empty.
                                if (strAccountsSelected.Count == 1)
                                    strUserName = strAccountsSelected[0];
                            }
                            catch (Exception)
                            {
                            }
                            string strClientName = string.Empty;
                            // The inner test repeats the outer one, so it is always true when
                            // reached.
                            if ((checkBoxPST.Checked == true) && (checkBoxPST.Visible == true) && ((iSavingType == 11) || (iSavingType == 23)))
                            {
                                try
                                {
                                    // The loop finds the first selected source account that
                                    // strUserName begins with, ignoring case. It then takes the
                                    // target account at the same index of
                                    // strTargetAccountsSelected. With one account selected,
                                    // strUserName equals strAccountsSelected[0], which matches
                                    // itself at position 0. strClientName therefore becomes
                                    // strTargetAccountsSelected[0].
                                    for (int iListCount = 0; iListCount < strAccountsSelected.Count; iListCount++)
                                    {
                                        try
                                        {
                                            // IndexOf with start 0 and count strUserName.Length
                                            // returns 0 only when the account name starts
                                            // strUserName, e.g. "sales" inside "sales" or
                                            // "salesteam". A shorter target list throws here, and
                                            // the empty catch skips that index.
                                            if (strUserName.IndexOf(strAccountsSelected[iListCount], 0, strUserName.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                strClientName = strTargetAccountsSelected[iListCount];
                                                break;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // A target of "..." means no account was mapped for this
                                    // source, so the whole selected folder is skipped. The
                                    // continue applies to the outer folder loop, not to the
                                    // account search.
                                    if (strClientName != "...")
                                    {
                                        try
                                        {
                                            // The impersonation is addressed by SMTP address,
                                            // using the mapped target name as is.
                                            ItemChoice itImpersonationType = ItemChoice.SmtpAddress;
                                            try
                                            {
                                                // A failed impersonation is ignored. An exception
                                                // from GetMailboxInfo reaches the catch below and
                                                // skips this folder, messages included.
                                                Client.ImpersonateUser(itImpersonationType, strClientName);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            // mailboxInfo is stored on the form. Its RootUri
                                            // becomes the parent of new Exchange folders when
                                            // checkBoxPMailbox is checked.
                                            this.mailboxInfo = Client.GetMailboxInfo(strClientName);
                                            string strNewUsernameConnection = strClientName;
                                            if (strNewUsernameConnection != strUserNameConnection)
                                            {
                                                // Nothing is logged for an empty account name, but
                                                // strUserNameConnection is still updated. The next
                                                // non-empty, different name is then logged.
                                                if (strNewUsernameConnection.Length > 0)
                                                {
                                                    try
                                                    {
                                                        string strLogInContent = string.Empty;
                                                        // Two log lines are written: the source user name,
                                                        // then the target account under a label chosen by
                                                        // iSavingType.
                                                        strLogInContent = "Source User Name" + " : " + strUserName;
                                                        WriteLog(strLogInContent);
                                                        // Only the label differs: type 11 logs the account
                                                        // under "Office 365", and type 23, the other type
                                                        // that reaches here, logs it under "Exchange".
                                                        if (iSavingType == 11)
                                                            strLogInContent = "Office 365" + " User Name" + " : " + strNewUsernameConnection;
                                                        else
                                                            strLogInContent = "Exchange" + " User Name" + " : " + strNewUsernameConnection;

                                                        WriteLog(strLogInContent);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                strUserNameConnection = strNewUsernameConnection;
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            // Any failure while switching accounts or reading
                                            // mailbox information skips this folder entirely.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // The "..." marker skips the folder in the same way as an
                                        // exception.
                                        continue;
                                    }

                                }
                                catch
                                {
                                }
                            }
                        }

                        try
                        {
                            // The selected entry carries a trailing " (...)" suffix, cut at its
                            // last occurrence: "Root\Inbox (12)" becomes "Root\Inbox". Without any
                            // " (", LastIndexOf returns -1 and Substring throws. The catch then
                            // keeps the name unchanged, and the same idiom handles every segment
                            // below.
                            string strFolder = ListSelectedPath[iNo];
                            try
                            {
                                strFolder = strFolder.Substring(0, strFolder.LastIndexOf(" ("));

                            }
                            catch
                            {
                            }
                            // With both options checked, only sent folders are processed. The
                            // lowered name must end with "sent items" or "sent", so "Root\Sent
                            // Items" continues and "Root\Inbox" is skipped without reading its
                            // messages.
                            if ((checkBoxSelectiveFolders.Checked == true) && (checkBoxExportSentFolder.Checked == true))
                            {
                                if ((!(strFolder.ToLower().EndsWith("sent items"))) && (!(strFolder.ToLower().EndsWith("sent"))))
                                {
                                    continue;
                                }
                            }
                            // Reset to the roots because every branch below descends by
                            // reassigning these two values. Without the reset, each folder would
                            // be built beneath the previous one.
                            folderInfo_Write = folderInfoRoot;
                            folderPath = strRootFolderPath;
                            // strCurrentFolder now holds the suffix-free path. It loses its first
                            // segment below, then feeds the Exchange path and names the Notes
                            // folder that documents are filed into.
                            strCurrentFolder = strFolder;

                            // A separate copy is cleaned for the progress display, so the path
                            // used for the destination keeps any inner " (...)" text until its own
                            // segment handling.
                            string strDisplayCurrentFolder = strCurrentFolder;

                            try
                            {
                                // Removes every " (...)" group from the display name, not only the
                                // last one. For example, "Inbox (12)\Work (3)" becomes
                                // "Inbox\Work". If a " (" has no closing ")", the rest of the name
                                // is kept as it is.
                                while (true)
                                {
                                    int iOpenIndex = strDisplayCurrentFolder.IndexOf(" (", 0);
                                    if (iOpenIndex == -1)
                                    {
                                        break;
                                    }
                                    int iCloseIndex = strDisplayCurrentFolder.IndexOf(')', iOpenIndex);
                                    if (iCloseIndex != -1)
                                        strDisplayCurrentFolder = strDisplayCurrentFolder.Remove(iOpenIndex, iCloseIndex - iOpenIndex + 1);
                                    else
                                        break;
                                }
                            }
                            catch
                            {
                            }

                            // Long display names keep only their last 40 characters, behind "...".
                            // A 50-character name loses its first 10 and is shown with 43
                            // characters.
                            if (strDisplayCurrentFolder.Length > 40)
                            {
                                strDisplayCurrentFolder = strDisplayCurrentFolder.Remove(0, strDisplayCurrentFolder.Length - 40);
                                strDisplayCurrentFolder = "..." + strDisplayCurrentFolder;
                            }
                            // CurrentFolderName is set before any destination work, so the display
                            // updates even when preparation later fails.
                            CurrentFolderName = strDisplayCurrentFolder;
                            // The first segment is dropped from both strPath and strCurrentFolder:
                            // "Account\Inbox\Work" becomes "Inbox\Work". An entry without any
                            // backslash is skipped entirely, messages included, because the
                            // continue leaves this folder.
                            string strPath = strFolder;
                            int iIndex = strPath.IndexOf('\\');
                            if (iIndex != -1)
                                strPath = strPath.Remove(0, iIndex + 1);
                            else
                                continue;
                            iIndex = strCurrentFolder.IndexOf('\\');
                            if (iIndex != -1)
                                strCurrentFolder = strCurrentFolder.Remove(0, iIndex + 1);
                            else
                                continue;

                            // Starting at 1 lets each walking loop run at least once. Every pass
                            // sets iMailFolderIndex to the next backslash, and the pass that finds
                            // none handles the last segment and breaks.
                            int iMailFolderIndex = 1;
                            // PST output: each segment becomes a child of folderInfo_Write, or
                            // reuses a child of that name. folderInfo_Write ends on the folder for
                            // the last segment, which is where the messages of this selection are
                            // added.
                            if (iSavingType == 0)
                            {
                                #region PST Creation
                                while (iMailFolderIndex != -1)
                                {
                                    // An intermediate segment is the text before the next
                                    // backslash, e.g. "Inbox" from "Inbox\Work".
                                    iMailFolderIndex = strPath.IndexOf('\\');
                                    if (iMailFolderIndex != -1)
                                    {
                                        string strFolderTemp = strPath.Substring(0, iMailFolderIndex);
                                        try
                                        {
                                            // Each segment loses its own " (...)" count, so "Inbox
                                            // (3)" names the PST folder "Inbox".
                                            strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));

                                        }
                                        catch
                                        {
                                        }
                                        string strRenameFolderName = string.Empty;
                                        // ReturnLanguageText receives the segment by ref and
                                        // returns a translated name or an empty string.
                                        // strFolderNameCheck is taken before the translation
                                        // replaces strFolderTemp. The folder kind is therefore
                                        // judged from the source name, while the folder is created
                                        // under the translated one.
                                        if (checkBoxLanguage.Checked == true)
                                            strRenameFolderName = ReturnLanguageText(ref strFolderTemp);
                                        string strFolderNameCheck = strFolderTemp;
                                        if (strRenameFolderName.Length > 0)
                                            strFolderTemp = strRenameFolderName;
                                        // An existing child is reused, so sibling selections such
                                        // as "Inbox\A" and "Inbox\B" share one Inbox. Running
                                        // again against the same PST does not duplicate folders.
                                        FolderInfo folderInfo = folderInfo_Write.GetSubFolder(strFolderTemp, true);
                                        if (folderInfo == null)
                                        {
                                            // The folder kind comes from the end of the lowered
                                            // source name, tested in order: notes, tasks, inbox,
                                            // deleted items, drafts, sent items or sent, outbox,
                                            // calendar, contacts. Anything else becomes a plain
                                            // folder. Because only the ending is tested, "Old
                                            // Tasks" becomes a task folder.
                                            if (strFolderNameCheck.ToLower().EndsWith("notes"))
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.StickyNote");
                                            else if (strFolderNameCheck.ToLower().EndsWith("tasks"))
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Task");
                                            else if (strFolderNameCheck.ToLower().EndsWith("inbox"))
                                            {
                                                // A predefined Inbox is created only directly under
                                                // the PST root. If that throws, or the parent is not
                                                // the root, an ordinary folder with class IPF.Inbox
                                                // is added instead.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderTemp, StandardIpmFolder.Inbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("deleted items"))
                                            {
                                                // At the root, a failed CreatePredefinedFolder for
                                                // Deleted Items falls back to the existing
                                                // predefined folder rather than adding a new one, so
                                                // its messages join that folder.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderTemp, StandardIpmFolder.DeletedItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = objPersStorage.GetPredefinedFolder(StandardIpmFolder.DeletedItems);
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("drafts"))
                                            {
                                                // Drafts follows the Inbox rule: predefined only
                                                // under the root; otherwise, or on failure, an
                                                // IPF.Inbox folder with the segment's name.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderTemp, StandardIpmFolder.Drafts);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                            }
                                            else if ((strFolderNameCheck.ToLower().EndsWith("sent items")) || (strFolderNameCheck.ToLower().EndsWith("sent")))
                                            {
                                                // Both "sent items" and a bare "sent" ending lead
                                                // here, so "Sent" and "Sent Items" both map to the
                                                // predefined Sent Items folder when they sit under
                                                // the root.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderTemp, StandardIpmFolder.SentItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");

                                            }
                                            else if ((strFolderNameCheck.ToLower().EndsWith("outbox")))
                                            {
                                                // Outbox follows the same rule: predefined only
                                                // under the root, otherwise an IPF.Inbox folder.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strFolderTemp, StandardIpmFolder.Outbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Inbox");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("calendar"))
                                            {
                                                // Calendar and contacts folders get their item
                                                // classes wherever they sit in the hierarchy, not
                                                // only under the root.
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Appointment");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("contacts"))
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp, "IPF.Contact");
                                            }
                                            else
                                            {
                                                // Names that match no rule are added without an
                                                // explicit container class.
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strFolderTemp);
                                            }
                                        }
                                        else
                                        {
                                            // Reusing the found child makes folderInfo_Write
                                            // descend without creating anything.
                                            folderInfo_Write = folderInfo;
                                        }
                                        // The handled segment and its backslash are dropped:
                                        // "Inbox\Work" becomes "Work" for the next pass.
                                        strPath = strPath.Remove(0, iMailFolderIndex + 1);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Last segment: the same suffix removal, translation
                                            // and kind rules apply to the whole remaining text,
                                            // after which the loop ends.
                                            strPath = strPath.Substring(0, strPath.LastIndexOf(" ("));
                                        }
                                        catch
                                        {
                                        }
                                        string strRenameFolderName = string.Empty;
                                        if (checkBoxLanguage.Checked == true)
                                            strRenameFolderName = ReturnLanguageText(ref strPath);
                                        string strFolderNameCheck = strPath;
                                        if (strRenameFolderName.Length > 0)
                                            strPath = strRenameFolderName;
                                        // The lookup uses the translated name when one exists, so
                                        // a folder created earlier under that name is found again.
                                        FolderInfo folderInfo = folderInfo_Write.GetSubFolder(strPath, true);
                                        if (folderInfo == null)
                                        {
                                            if (strFolderNameCheck.ToLower().EndsWith("notes"))
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.StickyNote");
                                            else if (strFolderNameCheck.ToLower().EndsWith("tasks"))
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Task");
                                            else if (strFolderNameCheck.ToLower().EndsWith("inbox"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strPath, StandardIpmFolder.Inbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("deleted items"))
                                            {
                                                // At the root, Deleted Items again falls back to the
                                                // existing predefined folder when creation throws.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strPath, StandardIpmFolder.DeletedItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = objPersStorage.GetPredefinedFolder(StandardIpmFolder.DeletedItems);
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("drafts"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strPath, StandardIpmFolder.Drafts);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                            }
                                            else if ((strFolderNameCheck.ToLower().EndsWith("sent items")) || (strFolderNameCheck.ToLower().EndsWith("sent")))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strPath, StandardIpmFolder.SentItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");

                                            }
                                            else if ((strFolderNameCheck.ToLower().EndsWith("outbox")))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strPath, StandardIpmFolder.Outbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Inbox");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("calendar"))
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Appointment");
                                            }
                                            else if (strFolderNameCheck.ToLower().EndsWith("contacts"))
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strPath, "IPF.Contact");
                                            }
                                            else
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strPath);
                                            }

                                        }
                                        else
                                        {
                                            folderInfo_Write = folderInfo;
                                        }

                                        // The walk ends with folderInfo_Write pointing at the
                                        // folder that receives this selection's messages.
                                        break;
                                    }
                                }
                                #endregion
                            }
                            else if (iSavingType == 13)
                            {
                                #region IMAP Folder Creation
                                // mboxList holds a server listing used to test whether a mailbox
                                // already exists before creating it.
                                Chilkat.Mailboxes mboxList = null;
                                bool blAppend = false;
                                // For this target kind the hierarchy is flattened. Only the last
                                // segment is kept and joined to folderPath with "_". Punctuation
                                // is replaced and the result is cut to 20 characters.
                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                                {
                                    try
                                    {
                                        // The loop skips to the last segment: "Inbox\Work Items
                                        // (4)" becomes "Work Items (4)", and the next step cuts
                                        // its suffix to "Work Items".
                                        while (iMailFolderIndex != -1)
                                        {
                                            iMailFolderIndex = strPath.IndexOf('\\');
                                            if (iMailFolderIndex == -1)
                                            {
                                                break;
                                            }
                                            strPath = strPath.Remove(0, iMailFolderIndex + 1);
                                        }
                                        try
                                        {
                                            strPath = strPath.Substring(0, strPath.LastIndexOf(" ("));
                                        }
                                        catch
                                        {
                                        }
                                        strPath = strPath.Trim();
                                        // Under a flat hierarchy, dots separate levels, so dots
                                        // inside a segment are changed to "_".
                                        if (blFlatFolderHierarchy == true)
                                            strPath = strPath.Replace('.', '_');
                                        string strRenameFolderName = string.Empty;
                                        if (checkBoxLanguage.Checked == true)
                                            strRenameFolderName = ReturnLanguageText(ref strPath);
                                        if (strRenameFolderName.Length > 0)
                                            strPath = strRenameFolderName;

                                        // Example: folderPath "Backup" and segment "Work Items"
                                        // give "Backup_Work Items", which the replacements below
                                        // turn into "Backup_Work_Items". An empty folderPath takes
                                        // the segment alone.
                                        if (folderPath.Length == 0)
                                            folderPath = strPath;
                                        else
                                            folderPath = folderPath + "_" + strPath;
                                        // Slash, hyphen, space, dot, @, ?, ^, <, > and = each
                                        // become "_"; other characters are left as they are.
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
                                        // Names longer than 20 characters are cut:
                                        // "Backup_Project_Archive" (22 characters) becomes
                                        // "Backup_Project_Archi".
                                        if (folderPath.Length > 20)
                                            folderPath = folderPath.Remove(20, folderPath.Length - 20);
                                        folderPath = folderPath.Trim();
                                        // The mailbox is created by the active client: Chilkat
                                        // when checkBoxChilkatSave is checked, Aspose for
                                        // iWritingMethod 0, and MailBee otherwise. Only the
                                        // MailBee path checks for an existing folder first. Any
                                        // error is swallowed, and messages still target
                                        // folderPath.
                                        if (checkBoxChilkatSave.Checked)
                                            clientImapTargetChilkat.CreateMailbox(folderPath);
                                        else if (iWritingMethod == 0)
                                            clientImapTarget.CreateFolder(folderPath);
                                        else
                                        {
                                            // DownloadFolders is called with folderPath as its
                                            // name pattern, and an empty result is taken to mean
                                            // the folder is missing.
                                            MailBee.ImapMail.FolderCollection folderCollection = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                            if (folderCollection.Count == 0)
                                                clientImapTargetX.CreateFolder(folderPath);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                }
                                else if (checkBoxChilkatSave.Checked)
                                {
                                    // Chilkat target: each segment is looked up on the server and
                                    // created only when no listed mailbox matches. folderPath
                                    // descends one level per segment.
                                    while (iMailFolderIndex != -1)
                                    {
                                        iMailFolderIndex = strPath.IndexOf('\\');
                                        if (iMailFolderIndex != -1)
                                        {
                                            string strFolderTemp = strPath.Substring(0, iMailFolderIndex);
                                            // Everything from the first '!' onward is removed from
                                            // the segment, so "Work!2" becomes "Work".
                                            int iTempIndex = strFolderTemp.IndexOf('!', 0);
                                            if (iTempIndex != -1)
                                                strFolderTemp = strFolderTemp.Remove(iTempIndex, strFolderTemp.Length - iTempIndex);
                                            try
                                            {
                                                strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            // Trimming comes after the suffix cut, so trailing
                                            // spaces left before " (" do not reach the mailbox
                                            // name.
                                            strFolderTemp = strFolderTemp.Trim();
                                            if (blFlatFolderHierarchy == true)
                                                strFolderTemp = strFolderTemp.Replace('.', '_');
                                            string strRenameFolderName = string.Empty;
                                            if (checkBoxLanguage.Checked == true)
                                                strRenameFolderName = ReturnLanguageText(ref strFolderTemp);
                                            if (strRenameFolderName.Length > 0)
                                                strFolderTemp = strRenameFolderName;
                                            // The level separator depends on settings: none for
                                            // the first level, "." for a flat hierarchy, "\" for
                                            // the IBM target, and "/" otherwise. Example:
                                            // folderPath "Backup" and segment "Work" give
                                            // "Backup/Work", or "Backup.Work" when flat.
                                            string subFolderNameTemp = string.Empty;
                                            if (folderPath.Length == 0)
                                                subFolderNameTemp = strFolderTemp;
                                            else
                                            {
                                                if (blFlatFolderHierarchy == true)
                                                    subFolderNameTemp = "." + strFolderTemp;
                                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                    subFolderNameTemp = "\\" + strFolderTemp;
                                                else
                                                    subFolderNameTemp = "/" + strFolderTemp;
                                            }
                                            try
                                            {
                                                // ListMailboxes with "*" returns the mailboxes under
                                                // the candidate name. Each listed name is split on
                                                // the server's separator and rejoined with "." when
                                                // flat or "/" otherwise, then compared with the
                                                // candidate, ignoring case. Example: separator "."
                                                // and listing "Backup.Work" rejoin to "Backup/Work",
                                                // which matches.
                                                mboxList = clientImapTargetChilkat.ListMailboxes(folderPath + subFolderNameTemp, "*");
                                                bool blExists = false;
                                                if (mboxList.Count > 0)
                                                {
                                                    try
                                                    {
                                                        char[] chArray;
                                                        // SeparatorChar is a string, turned into a char
                                                        // array so Split can use every character in it.
                                                        chArray = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                        for (int index = 0; index < mboxList.Count; index++)
                                                        {
                                                            try
                                                            {
                                                                string[] arrayFolders;

                                                                arrayFolders = mboxList.GetName(index).Split(chArray);

                                                                string strListedName;
                                                                strListedName = arrayFolders[0];
                                                                for (int iSegment = 1; iSegment < arrayFolders.Length; iSegment++)
                                                                    if (blFlatFolderHierarchy == true)
                                                                        strListedName = strListedName + "." + arrayFolders[iSegment];
                                                                    else
                                                                        strListedName = strListedName + "/" + arrayFolders[iSegment];

                                                                // A full-name match, ignoring case, marks the
                                                                // mailbox as existing and stops the scan.
                                                                if (String.Compare(strListedName, folderPath + subFolderNameTemp, true) == 0)
                                                                {
                                                                    blExists = true;
                                                                    break;
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }

                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                                // If the candidate is not found, it is created. When
                                                // the server refuses, a fallback name is tried under
                                                // the parent: parent + "INBOX." + segment when flat,
                                                // or parent + "_" + segment otherwise. Example:
                                                // parent "Backup/Inbox" and segment "Work" give
                                                // "Backup/Inbox_Work".
                                                if (blExists == false)
                                                {
                                                    // The parent path is saved before descending,
                                                    // because the fallback is built from it rather than
                                                    // from the refused name.
                                                    string strParentPath = folderPath;
                                                    folderPath = folderPath + subFolderNameTemp;
                                                    try
                                                    {
                                                        folderPath = folderPath.Trim();
                                                        if (clientImapTargetChilkat.CreateMailbox(folderPath) == false)
                                                        {
                                                            try
                                                            {
                                                                // folderPath keeps the fallback name whether or not
                                                                // creation succeeds, so deeper levels and the
                                                                // appends use it.
                                                                folderPath = strParentPath;
                                                                if (blFlatFolderHierarchy == true)
                                                                    folderPath = folderPath + "INBOX." + strFolderTemp;
                                                                else
                                                                    folderPath = folderPath + "_" + strFolderTemp;
                                                                folderPath = folderPath.Trim();
                                                                // The fallback name gets the same listing test
                                                                // before it is created.
                                                                mboxList = clientImapTargetChilkat.ListMailboxes(folderPath, "*");
                                                                blExists = false;
                                                                if (mboxList.Count > 0)
                                                                {
                                                                    try
                                                                    {
                                                                        char[] chArray;
                                                                        chArray = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                                        for (int index = 0; index < mboxList.Count; index++)
                                                                        {
                                                                            try
                                                                            {
                                                                                string[] arrayFolders;

                                                                                arrayFolders = mboxList.GetName(index).Split(chArray);

                                                                                string strListedName;
                                                                                strListedName = arrayFolders[0];
                                                                                for (int iSegment = 1; iSegment < arrayFolders.Length; iSegment++)
                                                                                    if (blFlatFolderHierarchy == true)
                                                                                        strListedName = strListedName + "." + arrayFolders[iSegment];
                                                                                    else
                                                                                        strListedName = strListedName + "/" + arrayFolders[iSegment];

                                                                                if (String.Compare(strListedName, folderPath, true) == 0)
                                                                                {
                                                                                    blExists = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                            catch
                                                                            {
                                                                            }
                                                                        }

                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }

                                                                // The fallback mailbox is created only when the
                                                                // listing shows no match.
                                                                if (blExists == false)
                                                                    blAppend = clientImapTargetChilkat.CreateMailbox(folderPath);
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
                                                    folderPath = folderPath + subFolderNameTemp;
                                            }
                                            catch
                                            {
                                                // If listing throws, folderPath still descends, so
                                                // later levels and appends keep the intended name.
                                                folderPath = folderPath + subFolderNameTemp;
                                            }
                                            // The handled segment is dropped for the next pass.
                                            strPath = strPath.Remove(0, iMailFolderIndex + 1);
                                        }
                                        else
                                        {
                                            // Last segment on the Chilkat target: it gets the same
                                            // '!' cut, suffix removal, trim, dot replacement and
                                            // translation as the intermediate levels.
                                            int iTempIndex = strPath.IndexOf('!', 0);
                                            if (iTempIndex != -1)
                                                strPath = strPath.Remove(iTempIndex, strPath.Length - iTempIndex);

                                            try
                                            {
                                                strPath = strPath.Substring(0, strPath.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strPath = strPath.Trim();
                                            if (blFlatFolderHierarchy == true)
                                                strPath = strPath.Replace('.', '_');
                                            string strRenameFolderName = string.Empty;
                                            if (checkBoxLanguage.Checked == true)
                                                strRenameFolderName = ReturnLanguageText(ref strPath);
                                            if (strRenameFolderName.Length > 0)
                                                strPath = strRenameFolderName;

                                            // The separator rule is the same as for intermediate
                                            // levels, so a one-segment path with an empty
                                            // folderPath creates the bare name.
                                            string subFolderNameTemp = string.Empty;
                                            if (folderPath.Length == 0)
                                                subFolderNameTemp = strPath;
                                            else
                                            {
                                                if (blFlatFolderHierarchy == true)
                                                    subFolderNameTemp = "." + strPath;
                                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                    subFolderNameTemp = "\\" + strPath;
                                                else
                                                    subFolderNameTemp = "/" + strPath;
                                            }
                                            try
                                            {
                                                // The full path of the last level gets the same
                                                // existence test.
                                                mboxList = clientImapTargetChilkat.ListMailboxes(folderPath + subFolderNameTemp, "*");
                                                bool blExists = false;
                                                if (mboxList.Count > 0)
                                                {
                                                    try
                                                    {
                                                        char[] chArray;
                                                        chArray = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                        for (int index = 0; index < mboxList.Count; index++)
                                                        {
                                                            try
                                                            {
                                                                string[] arrayFolders;

                                                                arrayFolders = mboxList.GetName(index).Split(chArray);

                                                                string strListedName;
                                                                strListedName = arrayFolders[0];
                                                                for (int iSegment = 1; iSegment < arrayFolders.Length; iSegment++)
                                                                    if (blFlatFolderHierarchy == true)
                                                                        strListedName = strListedName + "." + arrayFolders[iSegment];
                                                                    else
                                                                        strListedName = strListedName + "/" + arrayFolders[iSegment];

                                                                if (String.Compare(strListedName, folderPath + subFolderNameTemp, true) == 0)
                                                                {
                                                                    blExists = true;
                                                                    break;
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }

                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                                if (blExists == false)
                                                {
                                                    string strParentPath = folderPath;
                                                    folderPath = folderPath + subFolderNameTemp;
                                                    try
                                                    {
                                                        folderPath = folderPath.Trim();
                                                        if (clientImapTargetChilkat.CreateMailbox(folderPath) == false)
                                                        {
                                                            try
                                                            {
                                                                // The fallback for the last level is built the same
                                                                // way as for intermediate levels.
                                                                folderPath = strParentPath;
                                                                if (blFlatFolderHierarchy == true)
                                                                    folderPath = folderPath + "INBOX." + strPath;
                                                                else
                                                                    folderPath = folderPath + "_" + strPath;
                                                                folderPath = folderPath.Trim();
                                                                mboxList = clientImapTargetChilkat.ListMailboxes(folderPath, "*");
                                                                blExists = false;
                                                                if (mboxList.Count > 0)
                                                                {
                                                                    try
                                                                    {
                                                                        char[] chArray;
                                                                        chArray = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                                        for (int index = 0; index < mboxList.Count; index++)
                                                                        {
                                                                            try
                                                                            {
                                                                                string[] arrayFolders;

                                                                                arrayFolders = mboxList.GetName(index).Split(chArray);

                                                                                string strListedName;
                                                                                strListedName = arrayFolders[0];
                                                                                for (int iSegment = 1; iSegment < arrayFolders.Length; iSegment++)
                                                                                    if (blFlatFolderHierarchy == true)
                                                                                        strListedName = strListedName + "." + arrayFolders[iSegment];
                                                                                    else
                                                                                        strListedName = strListedName + "/" + arrayFolders[iSegment];

                                                                                if (String.Compare(strListedName, folderPath, true) == 0)
                                                                                {
                                                                                    blExists = true;
                                                                                    break;
                                                                                }
                                                                            }
                                                                            catch
                                                                            {
                                                                            }
                                                                        }

                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }

                                                                // If the fallback name is already listed, no further
                                                                // creation is tried and folderPath stays on it.
                                                                if (blExists == false)
                                                                {
                                                                    // If even the fallback name cannot be created, the
                                                                    // session is reopened and one more attempt is made.
                                                                    // Slashes are flattened to "_", and the name is
                                                                    // placed directly under strRootFolderPath.
                                                                    bool blCreated = clientImapTargetChilkat.CreateMailbox(folderPath);
                                                                    if (blCreated == false)
                                                                    {
                                                                        try
                                                                        {
                                                                            // The target session is dropped and reopened with
                                                                            // strHostTarget and the target credentials before
                                                                            // the last attempt; failures are ignored.
                                                                            clientImapTargetChilkat.Disconnect();
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                        try
                                                                        {
                                                                            bool blConnected = clientImapTargetChilkat.Connect(strHostTarget);
                                                                            if (blConnected == true)
                                                                                clientImapTargetChilkat.Login(strMailUserNameTarget, strMailPasswordTarget);
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                        // The last attempt flattens slashes and re-roots the
                                                                        // name. With root "Backup" and folderPath
                                                                        // "Backup/Inbox_Work", "/" becomes "_" and removing
                                                                        // "Backup" leaves "_Inbox_Work". Dropping the first
                                                                        // character gives "Inbox_Work", and the result is
                                                                        // "Backup/Inbox_Work".
                                                                        folderPath = folderPath.Replace("/", "_");
                                                                        folderPath = folderPath.Replace(strRootFolderPath, "");
                                                                        folderPath = folderPath.Remove(0, 1);
                                                                        folderPath = strRootFolderPath + "/" + folderPath;
                                                                        blCreated = clientImapTargetChilkat.CreateMailbox(folderPath);
                                                                    }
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
                                                    folderPath = folderPath + subFolderNameTemp;
                                                // The last level ends the walk whether the mailbox
                                                // existed, was created or failed. folderPath now
                                                // names the mailbox messages are appended to.
                                                break;
                                            }
                                            catch
                                            {
                                                folderPath = folderPath + subFolderNameTemp;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                    // For the MailBee writer, a disconnected client is replaced by
                                    // a new one, connected to strHostTarget and iPortNoTarget and
                                    // logged in, before any folder is checked. Failures are
                                    // ignored and surface later as folder or upload errors.
                                    if (iWritingMethod == 1)
                                    {
                                        try
                                        {
                                            if (clientImapTargetX.IsConnected == false)
                                            {
                                                try
                                                {
                                                    clientImapTargetX = new MailBee.ImapMail.Imap();

                                                    bool requestConnect = clientImapTargetX.Connect(strHostTarget, iPortNoTarget);
                                                    if (requestConnect == true)
                                                        clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // Aspose or MailBee target: the same per-segment walk, testing
                                    // existence through the client in use instead of a Chilkat
                                    // listing.
                                    while (iMailFolderIndex != -1)
                                    {
                                        iMailFolderIndex = strPath.IndexOf('\\');
                                        if (iMailFolderIndex != -1)
                                        {
                                            string strFolderTemp = strPath.Substring(0, iMailFolderIndex);
                                            // The '!' cut, suffix removal, trim, dot replacement
                                            // and translation match the Chilkat walk, so both
                                            // writers produce the same names.
                                            int iTempIndex = strFolderTemp.IndexOf('!', 0);
                                            if (iTempIndex != -1)
                                                strFolderTemp = strFolderTemp.Remove(iTempIndex, strFolderTemp.Length - iTempIndex);
                                            try
                                            {
                                                strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strFolderTemp = strFolderTemp.Trim();
                                            if (blFlatFolderHierarchy == true)
                                                strFolderTemp = strFolderTemp.Replace('.', '_');
                                            string strRenameFolderName = string.Empty;
                                            if (checkBoxLanguage.Checked == true)
                                                strRenameFolderName = ReturnLanguageText(ref strFolderTemp);
                                            if (strRenameFolderName.Length > 0)
                                                strFolderTemp = strRenameFolderName;

                                            string subFolderNameTemp = string.Empty;
                                            if (folderPath.Length == 0)
                                                subFolderNameTemp = strFolderTemp;
                                            else
                                            {
                                                if (blFlatFolderHierarchy == true)
                                                    subFolderNameTemp = "." + strFolderTemp;
                                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                    subFolderNameTemp = "\\" + strFolderTemp;
                                                else
                                                    subFolderNameTemp = "/" + strFolderTemp;
                                            }
                                            try
                                            {
                                                if (iWritingMethod == 0)
                                                {
                                                    // Aspose path: ExistFolder decides. A missing folder
                                                    // is created, and folderPath descends in both cases.
                                                    if (clientImapTarget.ExistFolder(folderPath + subFolderNameTemp) == false)
                                                    {
                                                        folderPath = folderPath + subFolderNameTemp;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTarget.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception exCreateFolder)
                                                        {
                                                            // When default cloud folders are enabled and the
                                                            // error text names an "INBOX." prefix,
                                                            // blFlatFolderHierarchy is switched on for the rest
                                                            // of this method. The name is retried with the
                                                            // prefix, so "Work" becomes "INBOX.Work". Later
                                                            // segments then use "." separators and have their
                                                            // own dots replaced. This match is case-sensitive.
                                                            if ((checkBoxCloudDefaultFoldersSave.Checked == true) && (exCreateFolder.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1))
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                if (clientImapTarget.ExistFolder(folderPath) == false)
                                                                    clientImapTarget.CreateFolder(folderPath);
                                                            }
                                                        }

                                                    }
                                                    else
                                                        folderPath = folderPath + subFolderNameTemp;
                                                }
                                                else
                                                {
                                                    // MailBee path: DownloadFolders with the candidate
                                                    // as its pattern serves as the existence test, and
                                                    // an empty result means the folder is missing.
                                                    MailBee.ImapMail.FolderCollection folderCollection = clientImapTargetX.DownloadFolders(false, null, folderPath + subFolderNameTemp);
                                                    if (folderCollection.Count == 0)
                                                    {
                                                        folderPath = folderPath + subFolderNameTemp;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTargetX.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception exCreateFolder)
                                                        {
                                                            // Same INBOX-prefix retry as the Aspose path, using
                                                            // DownloadFolders for the existence test.
                                                            if ((checkBoxCloudDefaultFoldersSave.Checked == true) && (exCreateFolder.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1))
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                folderCollection = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                if (folderCollection.Count == 0)
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                            }
                                                            // The three error checks are independent and run in
                                                            // order, so one failure can trigger more than one
                                                            // rename. A server that refuses subfolders gets its
                                                            // path flattened: "Backup/Work" becomes
                                                            // "Backup_Work". This check ignores case.
                                                            if (exCreateFolder.Message.IndexOf("allow no subfolder", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                            {
                                                                folderPath = folderPath.Replace("/", "_");
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            // A name refused for invalid characters is retried
                                                            // with each "+" replaced by "_", e.g. "C++ Notes"
                                                            // becomes "C__ Notes".
                                                            if (exCreateFolder.Message.IndexOf("Folder name contained invalid characters or is only spaces", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                            {
                                                                folderPath = folderPath.Replace("+", "_");
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }

                                                        }

                                                    }
                                                    else
                                                        folderPath = folderPath + subFolderNameTemp;
                                                }

                                            }
                                            catch
                                            {
                                                // On any error folderPath still descends, so
                                                // messages keep targeting the intended path.
                                                folderPath = folderPath + subFolderNameTemp;
                                            }
                                            strPath = strPath.Remove(0, iMailFolderIndex + 1);
                                        }
                                        else
                                        {
                                            // Last segment for the Aspose or MailBee target. It is
                                            // handled like the intermediate levels, and then the
                                            // walk ends.
                                            int iTempIndex = strPath.IndexOf('!', 0);
                                            if (iTempIndex != -1)
                                                strPath = strPath.Remove(iTempIndex, strPath.Length - iTempIndex);

                                            try
                                            {
                                                strPath = strPath.Substring(0, strPath.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strPath = strPath.Trim();
                                            if (blFlatFolderHierarchy == true)
                                                strPath = strPath.Replace('.', '_');
                                            string strRenameFolderName = string.Empty;
                                            if (checkBoxLanguage.Checked == true)
                                                strRenameFolderName = ReturnLanguageText(ref strPath);
                                            if (strRenameFolderName.Length > 0)
                                                strPath = strRenameFolderName;

                                            string subFolderNameTemp = string.Empty;
                                            if (folderPath.Length == 0)
                                                subFolderNameTemp = strPath;
                                            else
                                            {
                                                if (blFlatFolderHierarchy == true)
                                                    subFolderNameTemp = "." + strPath;
                                                else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                    subFolderNameTemp = "\\" + strPath;
                                                else
                                                    subFolderNameTemp = "/" + strPath;
                                            }
                                            try
                                            {
                                                if (iWritingMethod == 0)
                                                {
                                                    // The last level is created only when ExistFolder
                                                    // reports it missing; an existing one is simply
                                                    // entered.
                                                    if (clientImapTarget.ExistFolder(folderPath + subFolderNameTemp) == false)
                                                    {
                                                        folderPath = folderPath + subFolderNameTemp;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTarget.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception exCreateFolder)
                                                        {
                                                            if ((checkBoxCloudDefaultFoldersSave.Checked == true) && (exCreateFolder.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1))
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                if (clientImapTarget.ExistFolder(folderPath) == false)
                                                                    clientImapTarget.CreateFolder(folderPath);
                                                            }
                                                        }

                                                    }
                                                    else
                                                        folderPath = folderPath + subFolderNameTemp;
                                                }
                                                else
                                                {
                                                    // The same existence test and error retries apply to
                                                    // the last level on the MailBee path.
                                                    MailBee.ImapMail.FolderCollection folderCollection = clientImapTargetX.DownloadFolders(false, null, folderPath + subFolderNameTemp);
                                                    if (folderCollection.Count == 0)
                                                    {
                                                        folderPath = folderPath + subFolderNameTemp;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTargetX.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception exCreateFolder)
                                                        {
                                                            if ((checkBoxCloudDefaultFoldersSave.Checked == true) && (exCreateFolder.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1))
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                folderCollection = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                if (folderCollection.Count == 0)
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                            }
                                                            if (exCreateFolder.Message.IndexOf("allow no subfolder", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                            {
                                                                folderPath = folderPath.Replace("/", "_");
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            if (exCreateFolder.Message.IndexOf("Folder name contained invalid characters or is only spaces", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                            {
                                                                folderPath = folderPath.Replace("+", "_");
                                                                try
                                                                {
                                                                    folderPath = folderPath.Trim();
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }

                                                        }

                                                    }
                                                    else
                                                        folderPath = folderPath + subFolderNameTemp;
                                                }
                                                // The walk ends after the last segment, on success
                                                // or on an exception.
                                                break;
                                            }
                                            catch
                                            {
                                                folderPath = folderPath + subFolderNameTemp;
                                                break;
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // Exchange output: a "/" path is built from the source path, then
                                // found or created through Client, and the result is stored in
                                // folderInfoTarget for the appends.
                                if ((iSavingType == 11) || (iSavingType == 23))
                                {
                                    try
                                    {
                                        string strExchangePath = string.Empty;
                                        // Everything after the last "IPM_SUBTREE" and its
                                        // separator is kept. The marker has 11 characters, so
                                        // iStart + 12 skips it plus one more character.
                                        // "IPM_SUBTREE\Inbox\Work" gives "Inbox\Work", and paths
                                        // without the marker are used whole.
                                        int iStart = strCurrentFolder.LastIndexOf("IPM_SUBTREE");
                                        if (iStart != -1)
                                            strExchangePath = strCurrentFolder.Substring(iStart + 12);
                                        else
                                            strExchangePath = strCurrentFolder;
                                        try
                                        {
                                            // Each " (...)" group is removed, with a trim after
                                            // every removal, so "Inbox (3)\Work (1)" becomes
                                            // "Inbox\Work".
                                            while (true)
                                            {
                                                int iOpenIndex = strExchangePath.IndexOf(" (", 0);
                                                if (iOpenIndex == -1)
                                                {
                                                    break;
                                                }
                                                int iCloseIndex = strExchangePath.IndexOf(')', iOpenIndex);
                                                if (iCloseIndex != -1)
                                                {
                                                    strExchangePath = strExchangePath.Remove(iOpenIndex, iCloseIndex - iOpenIndex + 1);
                                                    strExchangePath = strExchangePath.Trim();
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        // With translation on, each backslash-separated segment
                                        // goes through ReturnLanguageText and the path is rebuilt
                                        // with backslashes. An empty rebuilt path leaves the
                                        // untranslated one in place.
                                        if (checkBoxLanguage.Checked == true)
                                        {
                                            string strRemainingFolders = strExchangePath;
                                            string strMappedPath = string.Empty;
                                            int iFolderStart = 1;
                                            while (iFolderStart != -1)
                                            {
                                                iFolderStart = strRemainingFolders.IndexOf('\\');
                                                if (iFolderStart != -1)
                                                {
                                                    string strFolderSegment = strRemainingFolders.Substring(0, iFolderStart);
                                                    string strRenameFolderName = string.Empty;
                                                    if (checkBoxLanguage.Checked == true)
                                                        strRenameFolderName = ReturnLanguageText(ref strFolderSegment);
                                                    if (strRenameFolderName.Length > 0)
                                                        strFolderSegment = strRenameFolderName;
                                                    if (strMappedPath.Length == 0)
                                                        strMappedPath += strFolderSegment;
                                                    else
                                                        strMappedPath += '\\' + strFolderSegment;
                                                    // The handled segment and its backslash are dropped.
                                                    // The pass that finds no backslash translates the
                                                    // remainder and ends the loop.
                                                    strRemainingFolders = strRemainingFolders.Remove(0, iFolderStart + 1);
                                                }
                                                else
                                                {
                                                    string strFolderSegment = strRemainingFolders;
                                                    string strRenameFolderName = string.Empty;
                                                    if (checkBoxLanguage.Checked == true)
                                                        strRenameFolderName = ReturnLanguageText(ref strFolderSegment);
                                                    if (strRenameFolderName.Length > 0)
                                                        strFolderSegment = strRenameFolderName;
                                                    if (strMappedPath.Length == 0)
                                                        strMappedPath += strFolderSegment;
                                                    else
                                                        strMappedPath += '\\' + strFolderSegment;
                                                }
                                            }

                                            if (strMappedPath.Length > 0)
                                                strExchangePath = strMappedPath;
                                        }
                                        // Backslashes become "/", and strOffice365Path, when set,
                                        // is put in front. "Archive" and "Inbox\Work" give
                                        // "Archive/Inbox/Work".
                                        string strSlashPath = strExchangePath.Replace("\\", "/");
                                        string strTargetFolderPath = string.Empty;
                                        if (strOffice365Path.Length > 0)
                                            strTargetFolderPath = strOffice365Path + "/" + strSlashPath;
                                        else
                                            strTargetFolderPath = strSlashPath;

                                        strTargetFolderPath = strTargetFolderPath.Trim();
                                        ExchangeFolderInfo folderInfo = null;
                                        try
                                        {
                                            // A failed lookup is treated as "not found", so the
                                            // folder is created.
                                            folderInfo = Client.GetFolderInfo(strTargetFolderPath);
                                        }
                                        catch
                                        {
                                        }
                                        string strParentFolder = string.Empty;
                                        // New folders go under mailboxInfo.RootUri when
                                        // checkBoxPMailbox is checked. Otherwise they go under the
                                        // literal parent name "archivemsgfolderroot".
                                        if (checkBoxPMailbox.Checked == true)
                                            strParentFolder = mailboxInfo.RootUri;
                                        else
                                            strParentFolder = "archivemsgfolderroot";

                                        // If anything here throws, folderInfoTarget keeps the
                                        // empty object made for this folder, and the appends then
                                        // use its Uri.
                                        if (folderInfo == null)
                                            folderInfoTarget = Client.CreateFolder(strParentFolder, strTargetFolderPath);
                                        else
                                            folderInfoTarget = folderInfo;

                                    }
                                    catch (Exception)
                                    {
                                    }


                                }
                                else if (iSavingType == 12)
                                {
                                    #region MBOX File Creation
                                    // Any writer left from the previous folder is disposed first,
                                    // so each folder writes to its own file.
                                    try
                                    {
                                        if (fsMBox != null)
                                        {
                                            fsMBox.Close();
                                            fsMBox = null;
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
                                    // Each level gets a mail file named after the segment, plus a
                                    // sibling directory with ".sbd" for its children. For
                                    // "Inbox\Work" under Out, the result is Out\Inbox and
                                    // Out\Inbox.sbd, then Out\Inbox.sbd\Work and
                                    // Out\Inbox.sbd\Work.sbd. Messages go to Out\Inbox.sbd\Work.
                                    while (iMailFolderIndex != -1)
                                    {
                                        iMailFolderIndex = strPath.IndexOf('\\');
                                        if (iMailFolderIndex != -1)
                                        {
                                            string strFolderTemp = strPath.Substring(0, iMailFolderIndex);
                                            try
                                            {
                                                strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strFolderTemp = strFolderTemp.Trim();
                                            // The test asks for a directory at the mail file's own
                                            // path. When none exists, the ".sbd" directory is
                                            // created and folderPath descends into it. Otherwise
                                            // folderPath descends into the plain name.
                                            if (!Directory.Exists(folderPath + '\\' + strFolderTemp))
                                            {
                                                string strMailFile = folderPath + '\\' + strFolderTemp;
                                                folderPath = folderPath + '\\' + strFolderTemp + ".sbd";
                                                Directory.CreateDirectory(folderPath);
                                                // strMboxFilePath is a field and is left holding
                                                // the path of the last mbox file opened.
                                                strMboxFilePath = strMailFile;
                                                if (!System.IO.File.Exists(strMboxFilePath))
                                                {
                                                    if (mboxrdStorageWriter != null)
                                                    {
                                                        mboxrdStorageWriter.Dispose();
                                                        mboxrdStorageWriter = null;
                                                    }
                                                    // At most one writer is open: the previous one is
                                                    // disposed before a new mail file is started. The
                                                    // next level replaces it again.
                                                    mboxrdStorageWriter = new MboxrdStorageWriter(strMboxFilePath, false);
                                                }
                                            }
                                            else
                                                folderPath = folderPath + '\\' + strFolderTemp;
                                            strPath = strPath.Remove(0, iMailFolderIndex + 1);
                                        }
                                        else
                                        {
                                            // Last level: the segment loses its count suffix and
                                            // surrounding spaces before naming its mail file.
                                            string strFolderTemp = strPath;
                                            try
                                            {
                                                strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strFolderTemp = strFolderTemp.Trim();
                                            // The last level always gets its mail file and .sbd
                                            // directory, and its writer becomes the one the saves
                                            // below write to. An empty mail file, left by a
                                            // subfolder exported before it, is opened again.
                                            string strMailFile = folderPath + '\\' + strFolderTemp;
                                            folderPath = folderPath + '\\' + strFolderTemp + ".sbd";
                                            Directory.CreateDirectory(folderPath);
                                            strMboxFilePath = strMailFile;
                                            if (!System.IO.File.Exists(strMboxFilePath) || new FileInfo(strMboxFilePath).Length == 0)
                                            {
                                                if (mboxrdStorageWriter != null)
                                                {
                                                    mboxrdStorageWriter.Dispose();
                                                    mboxrdStorageWriter = null;
                                                }
                                                mboxrdStorageWriter = new MboxrdStorageWriter(strMboxFilePath, false);
                                            }

                                            break;
                                        }
                                    }
                                    #endregion
                                }
                                else if (iSavingType == 24)
                                {
                                    // Address export needs only the root folder. All selected
                                    // folders share one AllItems.csv there, because folderPath is
                                    // not descended.
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);
                                }
                                else if ((iSavingType == 25) && (checkBoxExtractAttachmentPath.Checked == false))
                                {
                                    // Attachment extraction without per-folder paths also writes
                                    // into the root. With checkBoxExtractAttachmentPath checked,
                                    // it falls through to the directory walk below instead.
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);
                                }
                                else if (iSavingType == 27)
                                {
                                }
                                else
                                {
                                    // For type 26 the directory tree is built under
                                    // "Local\com.microsoft.__Messages" inside the root.
                                    if (iSavingType == 26)
                                    {
                                        folderPath = folderPath + '\\' + "Local\\com.microsoft.__Messages";
                                        if (!Directory.Exists(folderPath))
                                            Directory.CreateDirectory(folderPath);
                                    }
                                    #region File Creation
                                    // File outputs: one directory per segment, with its count
                                    // suffix removed, reused when present. folderPath ends on the
                                    // last one, so "Inbox (3)\Work (2)" under Out gives
                                    // Out\Inbox\Work.
                                    while (iMailFolderIndex != -1)
                                    {
                                        iMailFolderIndex = strPath.IndexOf('\\');
                                        if (iMailFolderIndex != -1)
                                        {
                                            string strFolderTemp = strPath.Substring(0, iMailFolderIndex);
                                            try
                                            {
                                                strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strFolderTemp = strFolderTemp.Trim();
                                            if (!Directory.Exists(folderPath + '\\' + strFolderTemp))
                                            {
                                                folderPath = folderPath + '\\' + strFolderTemp;
                                                Directory.CreateDirectory(folderPath);
                                            }
                                            else
                                                folderPath = folderPath + '\\' + strFolderTemp;
                                            strPath = strPath.Remove(0, iMailFolderIndex + 1);
                                        }
                                        else
                                        {
                                            string strFolderTemp = strPath;
                                            try
                                            {
                                                strFolderTemp = strFolderTemp.Substring(0, strFolderTemp.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            strFolderTemp = strFolderTemp.Trim();
                                            // The last directory is created if missing and entered
                                            // either way before the walk ends.
                                            if (!Directory.Exists(folderPath + '\\' + strFolderTemp))
                                            {
                                                folderPath = folderPath + '\\' + strFolderTemp;
                                                Directory.CreateDirectory(folderPath);
                                                break;
                                            }
                                            else
                                            {
                                                folderPath = folderPath + '\\' + strFolderTemp;
                                                break;
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        catch
                        {
                        }

                        // Type 4 keeps one mbox file per directory, named after that directory:
                        // folderPath "Out\Inbox\Work" gives "Out\Inbox\Work\Work.mbox". A new
                        // writer is opened only when the file does not exist yet. This step sits
                        // outside the preparation try, so it runs even when preparation failed.
                        if (iSavingType == 4)
                        {
                            #region Mbox File Path
                            string strTempMailBox = string.Empty;
                            int iTempIndex = folderPath.LastIndexOf('\\');
                            if (iTempIndex != -1)
                                strTempMailBox = folderPath.Substring(iTempIndex + 1);
                            string strMailSavePath = folderPath + "\\" + strTempMailBox + ".mbox";
                            if (!System.IO.File.Exists(strMailSavePath))
                            {
                                if (mboxrdStorageWriter != null)
                                {
                                    mboxrdStorageWriter.Dispose();
                                    mboxrdStorageWriter = null;
                                }
                                mboxrdStorageWriter = new MboxrdStorageWriter(strMailSavePath, false);
                            }

                            #endregion
                        }

                        try
                        {
                            bool blErrorOccured = false;
                            // The source mailbox name comes from ListSelectedTags with its last "
                            // (...)" removed. A tag without " (" leaves strFolderName empty, and
                            // the whole message loop is skipped.
                            string strActualFolder = ListSelectedTags[iNo];
                            string strFolderName = string.Empty;
                            try
                            {
                                strFolderName = strActualFolder.Substring(0, strActualFolder.LastIndexOf(" ("));
                            }
                            catch
                            {
                            }
                            // iMaxAttachmentCount counts saved attachments for type 25. iCount
                            // counts converted messages and numbers the output files. iSavedCount
                            // counts written items, which for type 25 means one per attachment
                            // that passed the filter.
                            int iMaxAttachmentCount = 0;
                            int iCount = 0;
                            int iSavedCount = 0;
                            if (strFolderName.Length > 0)
                            {
                                try
                                {
                                    string strLogInContent = "Folder Path : " + strFolderName;
                                    WriteLog(strLogInContent);
                                }
                                catch
                                {
                                }
                                // A failed select asks whether to retry, and Retry simply selects
                                // again without reconnecting. Any other answer sets blStop, and
                                // the message loop below then ends at its first check.
                                while (clientChilkat.SelectMailbox(strFolderName) == false)
                                {
                                    if (MessageBox.Show("Internet Connection lost. You want to resume backup.", strMessageBoxCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) != DialogResult.Retry)
                                    {
                                        this.blStop = true;
                                        break;
                                    }
                                }
                                // Peek mode lets messages be fetched without changing their Seen
                                // flag on the source.
                                clientChilkat.PeekMode = true;
                                int iMailCount = 0;
                                string strErrMailNumber = string.Empty;
                                string strErrMailIdentity = string.Empty;
                                // Messages are fetched by sequence number from 1 to NumMessages,
                                // and NumMessages is read again on each pass.
                                for (int i = 1; i <= clientChilkat.NumMessages; i++)
                                {
                                    if (blStop == true)
                                        break;
                                    // Demo runs are capped: attachment extraction stops after 20
                                    // saved attachments, and every other type after 25 converted
                                    // messages. The same caps are tested again after each fetch.
                                    if ((iSavingType == 25) && (blDemo == true))
                                    {
                                        if (iMaxAttachmentCount >= 20)
                                            break;
                                    }
                                    else if ((blDemo == true) && (iCount >= 25))
                                    {
                                        break;
                                    }

                                    Chilkat.Email eml = null;
                                    // The false argument requests the message by sequence number
                                    // rather than UID.
                                    eml = clientChilkat.FetchSingle(i, false);

                                    if (eml == null)
                                    {
                                        // A null fetch skips the message without counting it in
                                        // iMailCount or in the progress display.
                                        continue;
                                    }

                                    try
                                    {
                                        if (blStop == true)
                                            break;

                                        if (((blDemo == true) && (iSavingType == 25) && (iMaxAttachmentCount >= 20)))
                                        {
                                            break;
                                        }
                                        if ((blDemo == true) && (iSavingType != 25) && (iCount >= 25))
                                        {
                                            break;
                                        }

                                        // iMailCount counts fetched messages for the progress
                                        // display and the error log.
                                        iMailCount++;
                                        MessageStatus(iMailCount);

                                        try
                                        {
                                            // strErrMailNumber and strErrMailIdentity keep the
                                            // number and the subject, sender and date of the
                                            // latest message whose details were read. They are
                                            // written out if a later step fails.
                                            strErrMailNumber = iMailCount.ToString();
                                            strErrMailIdentity = eml.Subject + "_" + eml.From
                                                + "_" + eml.EmailDate.ToString();
                                        }
                                        catch
                                        {
                                        }
                                        bool blExport = true;
                                        // With checkBoxBackup checked, CheckMessageSave decides
                                        // whether the message is exported; otherwise this step
                                        // lets it through.
                                        if (checkBoxBackup.Checked == true)
                                            blExport = CheckMessageSave(eml);

                                        // The fetched message is staged as strTemporaryPath +
                                        // iCount + ".eml", e.g. "...7.eml" when iCount is 7.
                                        // iCount grows only on conversion, so skipped messages
                                        // reuse the name, and the file is deleted at the end of
                                        // each message.
                                        string strInitialFileToSave = strTemporaryPath;
                                        strInitialFileToSave = (strInitialFileToSave + iCount + ".eml");
                                        try
                                        {
                                            if (blExport == true)
                                            {
                                                bool blSaved = false;
                                                blSaved = eml.SaveEml(strInitialFileToSave);
                                                // For Gmail and G Suite targets, a staged file of 25
                                                // MiB (26,214,400 bytes) or more is not exported.
                                                // The size is checked only when SaveEml succeeded.
                                                if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite))
                                                {
                                                    if (blSaved == true)
                                                    {
                                                        FileInfo infoEml = new FileInfo(strInitialFileToSave);
                                                        if (infoEml.Length < (25 * 1024 * 1024))
                                                            blExport = true;
                                                        else
                                                            blExport = false;
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        if (blExport == true)
                                        {
                                            try
                                            {
                                                if (checkBoxUnreadMails.Checked == true)
                                                {
                                                    // With checkBoxUnreadMails checked, a message whose
                                                    // Seen flag reads 1 is skipped.
                                                    int iSeenFlag = clientChilkat.GetMailFlag(eml, "Seen");
                                                    if (iSeenFlag == 1)
                                                        blExport = false;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        if (blExport == true)
                                        {
                                            // Conversion needs the staged file. If SaveEml failed,
                                            // the message is passed over without error and without
                                            // counting.
                                            if (System.IO.File.Exists(strInitialFileToSave))
                                            {
                                                Aspose.Email.MailMessage message = Aspose.Email.MailMessage.Load(strInitialFileToSave);
                                                // When selective export excludes bodies, the text
                                                // body, HTML body, attachments and linked resources
                                                // are all removed, so only headers are written. Each
                                                // removal has its own try, so one failure does not
                                                // stop the others.
                                                if ((checkBoxSelectiveFolders.Checked == true) && (checkBoxExcludeEmailBody.Checked == true))
                                                {
                                                    try
                                                    {
                                                        message.Body = "";
                                                        message.HtmlBody = "";
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (message.Attachments != null)
                                                        {
                                                            if (message.Attachments.Count > 0)
                                                                message.Attachments.Clear();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    try
                                                    {
                                                        if (message.LinkedResources != null)
                                                        {
                                                            if (message.LinkedResources.Count > 0)
                                                                message.LinkedResources.Clear();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                // The MAPI form is built for every type. PST adds it
                                                // directly, and the other types use it for names,
                                                // delivery dates, CSV rows and the Notes fields.
                                                Aspose.Email.Mapi.MapiMessage mapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message);
                                                // iCount grows before saving, so the first file of a
                                                // folder is numbered 1. Attachment extraction
                                                // reports saved attachments instead of messages.
                                                iCount++;
                                                if (iSavingType == 25)
                                                    MessageStatusConverted(iMaxAttachmentCount);
                                                else
                                                    MessageStatusConverted(iCount);

                                                if (iSavingType == 0)
                                                {
                                                    #region PST Save
                                                    // The message is added to the folder where
                                                    // preparation ended. If preparation threw partway,
                                                    // that may be a parent folder or the root.
                                                    folderInfo_Write.AddMessage(mapiMessage);
                                                    iSavedCount++;
                                                    #endregion
                                                }
                                                else if (iSavingType == 1)
                                                {
                                                    #region MSG Save
                                                    // Per-message files are named by GetSavingName. An
                                                    // existing file gets "_" + iCount before the
                                                    // extension, so "Report.msg" becomes "Report_12.msg"
                                                    // for message 12.
                                                    string strMailFileName = string.Empty;
                                                    string strMailFile = string.Empty;
                                                    strMailFileName = GetSavingName(mapiMessage, message, iCount, strTreePath);
                                                    strMailFile = folderPath + "\\" + strMailFileName + ".msg";
                                                    if (System.IO.File.Exists(strMailFile))
                                                    {
                                                        strMailFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".msg";
                                                    }
                                                    // The chosen name is probed by creating the file. If
                                                    // a file now exists, it is deleted and the name
                                                    // kept. If creation failed, e.g. for a name the file
                                                    // system refuses, the file falls back to iCount
                                                    // alone, "12.msg".
                                                    try
                                                    {
                                                        using (System.IO.FileStream fs = System.IO.File.Create(strMailFile))
                                                        {
                                                            System.IO.File.Create(strMailFile).Close();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (System.IO.File.Exists(strMailFile))
                                                        System.IO.File.Delete(strMailFile);
                                                    else
                                                        strMailFile = folderPath + "\\" + iCount.ToString() + ".msg";
                                                    // Saved as Unicode MSG, keeping the message's own
                                                    // dates.
                                                    Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                    msgSaveOptions.PreserveOriginalDates = true;
                                                    message.Save(strMailFile, msgSaveOptions);
                                                    iSavedCount++;
                                                    #endregion
                                                }
                                                else if (iSavingType == 3)
                                                {
                                                    // Type 3 writes MHT when the target combo index is
                                                    // 7, and HTML otherwise.
                                                    if (iCurrentComboBoxSavingTypeIndex == 7)
                                                    {
                                                        #region MHT Save
                                                        string strMailFileName = string.Empty;
                                                        string strMailFile = string.Empty;
                                                        strMailFileName = GetSavingName(mapiMessage, message, iCount, strTreePath);
                                                        // MHT naming, the collision suffix and the probe
                                                        // with its numeric fallback follow the MSG rules.
                                                        strMailFile = folderPath + "\\" + strMailFileName + ".mht";
                                                        if (System.IO.File.Exists(strMailFile))
                                                        {
                                                            strMailFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".mht";
                                                        }
                                                        try
                                                        {
                                                            using (System.IO.FileStream fs = System.IO.File.Create(strMailFile))
                                                            {
                                                                System.IO.File.Create(strMailFile).Close();
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (System.IO.File.Exists(strMailFile))
                                                            System.IO.File.Delete(strMailFile);
                                                        else
                                                            strMailFile = folderPath + "\\" + iCount.ToString() + ".mht";
                                                        // MHT is saved straight from the loaded message with
                                                        // the default MHTML options.
                                                        message.Save(strMailFile, Aspose.Email.SaveOptions.DefaultMhtml);
                                                        iSavedCount++;
                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        #region HTML Save
                                                        string strMailFileName = string.Empty;
                                                        string strMailFile = string.Empty;
                                                        // HTML: the message is saved as a temporary "Msg" +
                                                        // iCount + ".msg" in the output folder and reloaded.
                                                        // The reloaded message is saved as HTML, and the
                                                        // temporary MSG is deleted. The HTML file is then
                                                        // rewritten with a header block in front of its own
                                                        // content.
                                                        string strTempMsgFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".msg";

                                                        Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                        msgSaveOptions.PreserveOriginalDates = true;
                                                        message.Save(strTempMsgFile, msgSaveOptions);
                                                        try
                                                        {
                                                            // The reloaded copy, not the loaded message,
                                                            // supplies the HTML content, the header fields and
                                                            // the attachment list.
                                                            Aspose.Email.MailMessage messageReloaded = Aspose.Email.MailMessage.Load(strTempMsgFile);
                                                            strMailFileName = GetSavingName(mapiMessage, message, iCount, strTreePath);
                                                            strMailFile = folderPath + "\\" + strMailFileName + ".html";
                                                            if (System.IO.File.Exists(strMailFile))
                                                            {
                                                                strMailFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".html";
                                                            }
                                                            try
                                                            {
                                                                using (System.IO.FileStream fs = System.IO.File.Create(strMailFile))
                                                                {
                                                                    System.IO.File.Create(strMailFile).Close();
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            if (System.IO.File.Exists(strMailFile))
                                                                System.IO.File.Delete(strMailFile);
                                                            else
                                                                strMailFile = folderPath + "\\" + iCount.ToString() + ".html";
                                                            string strFilePath = strMailFile;
                                                            messageReloaded.Save(strFilePath, Aspose.Email.SaveOptions.DefaultHtml);
                                                            if (System.IO.File.Exists(strTempMsgFile))
                                                                System.IO.File.Delete(strTempMsgFile);
                                                            // The HTML just written is read back as bytes so it
                                                            // can be embedded after the header block.
                                                            byte[] byteInitial = System.IO.File.ReadAllBytes(strFilePath);

                                                            Aspose.Email.Mapi.MapiMessage mapiMessageReloaded = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageReloaded, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                            string strAttachmentNames = string.Empty;
                                                            // Attachment names are only listed, not saved, for
                                                            // the header. The first non-null of long name,
                                                            // display name and file name is used, and every
                                                            // listed name ends with ";".
                                                            foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageReloaded.Attachments)
                                                            {
                                                                string strFileName = string.Empty;
                                                                if (mapiAttachment.LongFileName != null)
                                                                    strFileName = mapiAttachment.LongFileName;
                                                                else if (mapiAttachment.DisplayName != null)
                                                                    strFileName = mapiAttachment.DisplayName;
                                                                else if (mapiAttachment.FileName != null)
                                                                    strFileName = mapiAttachment.FileName;
                                                                if (strFileName.Length > 0)
                                                                {
                                                                    strAttachmentNames += strFileName;
                                                                    strAttachmentNames += ";";
                                                                }
                                                            }
                                                            string strHtmlContent = string.Empty;
                                                            string strCharset = string.Empty;
                                                            try
                                                            {
                                                                // The charset written into the meta tag is always
                                                                // utf-8, matching the UTF-8 decoding and encoding
                                                                // below.
                                                                strCharset = "utf-8";
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            strHtmlContent = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=" + strCharset + "\"></head><body>";
                                                            try
                                                            {
                                                                // A missing date (the default DateTime) shows the
                                                                // delivery date instead.
                                                                if (messageReloaded.Date.ToString().Length > 0)
                                                                {
                                                                    if (messageReloaded.Date != DateTime.MinValue)
                                                                        strHtmlContent = strHtmlContent + "<b>Date : " + messageReloaded.Date.ToString() + "</b><br />";
                                                                    else
                                                                        strHtmlContent = strHtmlContent + "<b>Date : " + mapiMessage.DeliveryTime.Date.ToString() + "</b><br />";
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                // Each header line has its own try, so a missing or
                                                                // failing field is simply left out. From, To, Cc,
                                                                // Bcc, Subject and the attachment list are
                                                                // HTML-encoded; the date is not.
                                                                if (messageReloaded.From.ToString().Length > 0)
                                                                    strHtmlContent = strHtmlContent + "<b>From : " + System.Net.WebUtility.HtmlEncode(messageReloaded.From.ToString()) + "</b><br />";
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                if (messageReloaded.To.ToString().Length > 0)
                                                                    strHtmlContent = strHtmlContent + "<b>To : " + System.Net.WebUtility.HtmlEncode(messageReloaded.To.ToString()) + "</b><br />";
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                // Cc and Bcc are written only when their collections
                                                                // hold at least one address.
                                                                if (messageReloaded.CC.Count > 0)
                                                                    strHtmlContent = strHtmlContent + "<b>Cc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.CC.ToString()) + "</b><br />";
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                if (messageReloaded.Bcc.Count > 0)
                                                                    strHtmlContent = strHtmlContent + "<b>BCc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Bcc.ToString()) + "</b><br />";
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            try
                                                            {
                                                                if (messageReloaded.Subject.ToString().Length > 0)
                                                                    strHtmlContent = strHtmlContent + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Subject.ToString()) + "</b><br />";
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            if (strAttachmentNames.Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(strAttachmentNames.ToString()) + "</b><br />";
                                                            strHtmlContent += "\r\n";
                                                            // The saved HTML is decoded as UTF-8, placed after
                                                            // the header block inside a new body, and the file
                                                            // is overwritten with the combined text.
                                                            strHtmlContent += System.Text.Encoding.UTF8.GetString(byteInitial);
                                                            strHtmlContent += "</body></html>";

                                                            System.IO.File.WriteAllBytes(strFilePath, System.Text.Encoding.UTF8.GetBytes(strHtmlContent));
                                                            // The message is counted only when the whole HTML
                                                            // step succeeds. Any failure leaves it uncounted,
                                                            // with no log entry.
                                                            iSavedCount++;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        #endregion
                                                    }
                                                }
                                                else if (iSavingType == 2)
                                                {
                                                    #region EML Save
                                                    // EML uses the same naming, collision suffix and
                                                    // probe as MSG.
                                                    string strMailFileName = string.Empty;
                                                    string strMailFile = string.Empty;
                                                    strMailFileName = GetSavingName(mapiMessage, message, iCount, strTreePath);
                                                    strMailFile = folderPath + "\\" + strMailFileName + ".eml";
                                                    if (System.IO.File.Exists(strMailFile))
                                                    {
                                                        strMailFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".eml";
                                                    }
                                                    try
                                                    {
                                                        using (System.IO.FileStream fs = System.IO.File.Create(strMailFile))
                                                        {
                                                            System.IO.File.Create(strMailFile).Close();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (System.IO.File.Exists(strMailFile))
                                                        System.IO.File.Delete(strMailFile);
                                                    else
                                                        strMailFile = folderPath + "\\" + iCount.ToString() + ".eml";

                                                    // When the target combo index is 3, the extension
                                                    // becomes ".emlx" by appending "x".
                                                    if (iCurrentComboBoxSavingTypeIndex == 3)
                                                        strMailFile = strMailFile + "x";
                                                    message.Save(strMailFile, Aspose.Email.SaveOptions.DefaultEml);
                                                    iSavedCount++;
                                                    #endregion
                                                }
                                                else if (iSavingType == 4)
                                                {
                                                    // Writes go to the mbox writer opened for this
                                                    // folder's directory.
                                                    mboxrdStorageWriter.WriteMessage(message);
                                                    iSavedCount++;
                                                }
                                                else if (iSavingType == 5)
                                                {
                                                    #region PDF Save
                                                    // PDF: like the HTML path, the message passes
                                                    // through a temporary MSG and then a temporary "Msg"
                                                    // + iCount + ".html" in the output folder, which
                                                    // gets the header block. That HTML is converted to
                                                    // PDF, and the attachments are embedded in the
                                                    // result.
                                                    string strMailFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".msg";

                                                    Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                    msgSaveOptions.PreserveOriginalDates = true;
                                                    message.Save(strMailFile, msgSaveOptions);
                                                    try
                                                    {
                                                        Aspose.Email.MailMessage messageReloaded = Aspose.Email.MailMessage.Load(strMailFile);
                                                        try
                                                        {
                                                            // The reloaded body is set to UTF-8 before the HTML
                                                            // is written, to match the utf-8 meta tag added
                                                            // below.
                                                            messageReloaded.BodyEncoding = System.Text.Encoding.UTF8;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        string strTempHtmlFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".html";
                                                        messageReloaded.Save(strTempHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
                                                        if (System.IO.File.Exists(strMailFile))
                                                            System.IO.File.Delete(strMailFile);

                                                        byte[] byteInitial = System.IO.File.ReadAllBytes(strTempHtmlFile);

                                                        Aspose.Email.Mapi.MapiMessage mapiMessageReloaded = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageReloaded, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                        string strAttachmentNames = string.Empty;
                                                        foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageReloaded.Attachments)
                                                        {
                                                            string strFileName = string.Empty;
                                                            if (mapiAttachment.LongFileName != null)
                                                                strFileName = mapiAttachment.LongFileName;
                                                            else if (mapiAttachment.DisplayName != null)
                                                                strFileName = mapiAttachment.DisplayName;
                                                            else if (mapiAttachment.FileName != null)
                                                                strFileName = mapiAttachment.FileName;
                                                            if (strFileName.Length > 0)
                                                            {
                                                                strAttachmentNames += strFileName;
                                                                strAttachmentNames += ";";
                                                            }
                                                        }
                                                        string strHtmlContent = string.Empty;
                                                        string strCharset = string.Empty;
                                                        try
                                                        {
                                                            strCharset = "utf-8";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        strHtmlContent = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=" + strCharset + "\"></head><body>";
                                                        try
                                                        {
                                                            if (messageReloaded.Date.ToString().Length > 0)
                                                            {
                                                                if (messageReloaded.Date != DateTime.MinValue)
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + messageReloaded.Date.ToString() + "</b><br />";
                                                                else
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + mapiMessage.DeliveryTime.Date.ToString() + "</b><br />";
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.From.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>From : " + System.Net.WebUtility.HtmlEncode(messageReloaded.From.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.To.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>To : " + System.Net.WebUtility.HtmlEncode(messageReloaded.To.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.CC.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Cc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.CC.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Bcc.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>BCc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Bcc.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Subject.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Subject.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (strAttachmentNames.Length > 0)
                                                            strHtmlContent = strHtmlContent + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(strAttachmentNames.ToString()) + "</b><br />";
                                                        strHtmlContent += "\r\n";
                                                        strHtmlContent += System.Text.Encoding.UTF8.GetString(byteInitial);
                                                        strHtmlContent += "</body></html>";
                                                        System.IO.File.WriteAllBytes(strTempHtmlFile, System.Text.Encoding.UTF8.GetBytes(strHtmlContent));

                                                        string strMailFileName = string.Empty;
                                                        string strPdfFile = string.Empty;
                                                        // The PDF name uses the reloaded message, with the
                                                        // same collision suffix and probe as the other
                                                        // per-message files.
                                                        strMailFileName = GetSavingName(mapiMessage, messageReloaded, iCount, strTreePath);
                                                        strPdfFile = folderPath + "\\" + strMailFileName + ".pdf";
                                                        if (System.IO.File.Exists(strPdfFile))
                                                        {
                                                            strPdfFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".pdf";
                                                        }
                                                        try
                                                        {
                                                            using (System.IO.FileStream fs = System.IO.File.Create(strPdfFile))
                                                            {
                                                                System.IO.File.Create(strPdfFile).Close();
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (System.IO.File.Exists(strPdfFile))
                                                            System.IO.File.Delete(strPdfFile);
                                                        else
                                                            strPdfFile = folderPath + "\\" + iCount.ToString() + ".pdf";

                                                        // Without attachments, the HTML is rendered straight
                                                        // to the final name. With attachments, it is
                                                        // rendered to "temp.pdf" first, because the final
                                                        // file is the stamped copy made below.
                                                        string strRenderedPdfFile = strPdfFile;

                                                        if (mapiMessageReloaded.Attachments.Count > 0)
                                                            strRenderedPdfFile = folderPath + "\\" + "temp" + ".pdf";

                                                        var htmlConverter = new HtmlToPdfConverter();
                                                        try
                                                        {
                                                            // A failed render is caught; the check below then
                                                            // retries from copies in strTemporaryPath.
                                                            htmlConverter.GeneratePdfFromFile(strTempHtmlFile, null, strRenderedPdfFile);
                                                        }
                                                        catch
                                                        {

                                                        }
                                                        // Second attempt: the HTML is copied to
                                                        // strTemporaryPath as temp.html, rendered to
                                                        // temp.pdf there, and copied over the rendered name.
                                                        // This attempt has no catch of its own, so an
                                                        // exception skips the rest of the message through
                                                        // the outer catch.
                                                        if (!File.Exists(strRenderedPdfFile))
                                                        {
                                                            string strTempHtmlRemFile = strTemporaryPath;
                                                            string strTempPdfRemFile = strTemporaryPath;
                                                            strTempPdfRemFile = strTempPdfRemFile + "temp" + ".pdf";
                                                            strTempHtmlRemFile = strTempHtmlRemFile + "temp" + ".html";
                                                            if (File.Exists(strTempHtmlFile))
                                                                File.Copy(strTempHtmlFile, strTempHtmlRemFile, true);
                                                            htmlConverter.GeneratePdfFromFile(strTempHtmlRemFile, null, strTempPdfRemFile);
                                                            if (File.Exists(strTempPdfRemFile))
                                                                File.Copy(strTempPdfRemFile, strRenderedPdfFile, true);
                                                            File.Delete(strTempHtmlRemFile);
                                                            File.Delete(strTempPdfRemFile);
                                                        }

                                                        // The stamper reads the rendered PDF and writes
                                                        // "temp1.pdf". Attachments and, for demo runs, page
                                                        // text are added to that copy.
                                                        string strStampedPdfFile = folderPath + "\\" + "temp1" + ".pdf";
                                                        iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(strRenderedPdfFile);
                                                        FileStream stamperFileStream = new FileStream(strStampedPdfFile, FileMode.Create);
                                                        iTextSharp.text.pdf.PdfStamper pdfStamper = new iTextSharp.text.pdf.PdfStamper(reader, stamperFileStream);
                                                        iTextSharp.text.pdf.PdfWriter writer = pdfStamper.Writer;
                                                        foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageReloaded.Attachments)
                                                        {
                                                            string strFname = string.Empty;
                                                            if (mapiAttachment.LongFileName != null)
                                                                strFname = mapiAttachment.LongFileName;
                                                            else if (mapiAttachment.DisplayName != null)
                                                                strFname = mapiAttachment.DisplayName;
                                                            else if (mapiAttachment.FileName != null)
                                                                strFname = mapiAttachment.FileName;
                                                            // Each attachment is saved into the output folder
                                                            // under its leaf name, embedded as a file attachment
                                                            // of the PDF, then deleted. An attachment that fails
                                                            // is skipped.
                                                            strFname = GetAttachmentLeafName(strFname);
                                                            try
                                                            {
                                                                if (strFname != null)
                                                                {
                                                                    mapiAttachment.Save(folderPath + "\\" + strFname);
                                                                    string strAttachmentPath = folderPath + "\\" + strFname;
                                                                    var fileSpec = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(writer, strAttachmentPath, strAttachmentPath, null);
                                                                    writer.AddFileAttachment(strAttachmentPath, fileSpec);
                                                                    if (System.IO.File.Exists(strAttachmentPath))
                                                                        System.IO.File.Delete(strAttachmentPath);
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                        // In demo mode every page gets large blue text at
                                                        // 40% opacity, centred and rotated 45 degrees, drawn
                                                        // under the page content.
                                                        if (blDemo)
                                                        {
                                                            for (int iPage = 1; iPage <= reader.NumberOfPages; iPage++)
                                                            {
                                                                iTextSharp.text.Rectangle r = reader.GetPageSizeWithRotation(iPage);
                                                                iTextSharp.text.pdf.PdfContentByte cb = pdfStamper.GetUnderContent(iPage);
                                                                cb.SetFontAndSize(iTextSharp.text.pdf.BaseFont.CreateFont("Helvetica-Bold", iTextSharp.text.pdf.BaseFont.CP1252, false), 25);
                                                                iTextSharp.text.pdf.PdfGState gState = new iTextSharp.text.pdf.PdfGState();
                                                                gState.FillOpacity = 0.4f;
                                                                cb.SetGState(gState);
                                                                cb.SetColorFill(iTextSharp.text.BaseColor.Blue);
                                                                cb.BeginText();
                                                                cb.ShowTextAligned(iTextSharp.text.Element.ALIGN_CENTER, "Order Licensed Version to Remove Watermark", r.Width / 2.0f, r.Height / 2.0f, 45);
                                                                cb.EndText();
                                                            }
                                                        }
                                                        // The stamper is closed before the reader, and the
                                                        // stamped file is complete only after this.
                                                        pdfStamper.Close();

                                                        reader.Close();

                                                        // With attachments, the stamped file is copied to
                                                        // the final name and the temporary render removed.
                                                        // Without attachments, the stamped copy is deleted
                                                        // and the directly rendered file stays.
                                                        if ((File.Exists(strStampedPdfFile)) && (mapiMessageReloaded.Attachments.Count > 0))
                                                        {
                                                            if (File.Exists(strRenderedPdfFile))
                                                                File.Delete(strRenderedPdfFile);
                                                            File.Copy(strStampedPdfFile, strPdfFile);
                                                            File.Delete(strStampedPdfFile);
                                                        }
                                                        else if (File.Exists(strStampedPdfFile))
                                                            File.Delete(strStampedPdfFile);

                                                        // The temporary HTML is removed, and the message
                                                        // counted, only after all PDF steps succeed.
                                                        if (File.Exists(strTempHtmlFile))
                                                            System.IO.File.Delete(strTempHtmlFile);
                                                        iSavedCount++;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 7)
                                                {
                                                    #region RTF Save
                                                    // RTF: a temporary MSG left from an earlier message
                                                    // number is removed first. The body encoding is set
                                                    // to UTF-8, and the message goes through the same
                                                    // MSG and HTML round trip.
                                                    string strMailFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".msg";
                                                    if (System.IO.File.Exists(strMailFile))
                                                        System.IO.File.Delete(strMailFile);
                                                    try
                                                    {
                                                        message.BodyEncoding = System.Text.Encoding.UTF8;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                    msgSaveOptions.PreserveOriginalDates = true;
                                                    message.Save(strMailFile, msgSaveOptions);
                                                    try
                                                    {
                                                        Aspose.Email.MailMessage messageReloaded = Aspose.Email.MailMessage.Load(strMailFile);
                                                        try
                                                        {
                                                            messageReloaded.BodyEncoding = System.Text.Encoding.UTF8;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        string strTempHtmlFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".html";
                                                        messageReloaded.Save(strTempHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
                                                        if (System.IO.File.Exists(strMailFile))
                                                            System.IO.File.Delete(strMailFile);

                                                        byte[] byteInitial = System.IO.File.ReadAllBytes(strTempHtmlFile);

                                                        Aspose.Email.Mapi.MapiMessage mapiMessageReloaded = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageReloaded, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                        string strAttachmentNames = string.Empty;
                                                        foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageReloaded.Attachments)
                                                        {
                                                            string strFileName = string.Empty;
                                                            if (mapiAttachment.LongFileName != null)
                                                                strFileName = mapiAttachment.LongFileName;
                                                            else if (mapiAttachment.DisplayName != null)
                                                                strFileName = mapiAttachment.DisplayName;
                                                            else if (mapiAttachment.FileName != null)
                                                                strFileName = mapiAttachment.FileName;
                                                            // Here attachments are kept, in an "Attachment"
                                                            // subfolder of the output folder. A name already
                                                            // taken gets iCount and "_" in front, so "a.pdf"
                                                            // becomes "5_a.pdf" for message 5. The header lists
                                                            // the names actually used.
                                                            strFileName = GetAttachmentLeafName(strFileName);

                                                            string strAttachmentFolder = folderPath + "\\" + "Attachment";
                                                            if (!Directory.Exists(strAttachmentFolder))
                                                                Directory.CreateDirectory(strAttachmentFolder);
                                                            string strFilePath = strAttachmentFolder + "\\" + strFileName;
                                                            if (System.IO.File.Exists(strFilePath))
                                                            {
                                                                string strNumberedName = iCount.ToString() + "_" + strFileName;
                                                                strFileName = strNumberedName;
                                                                strFilePath = strAttachmentFolder + "\\" + strFileName;
                                                            }
                                                            mapiAttachment.Save(strFilePath);
                                                            if (strFileName.Length > 0)
                                                            {
                                                                strAttachmentNames += strFileName;
                                                                strAttachmentNames += ";";
                                                            }
                                                        }
                                                        string strHtmlContent = string.Empty;
                                                        string strCharset = string.Empty;
                                                        try
                                                        {
                                                            strCharset = "utf-8";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        strHtmlContent = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=" + strCharset + "\"></head><body>";
                                                        try
                                                        {
                                                            if (messageReloaded.Date.ToString().Length > 0)
                                                            {
                                                                if (messageReloaded.Date != DateTime.MinValue)
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + messageReloaded.Date.ToString() + "</b><br />";
                                                                else
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + mapiMessage.DeliveryTime.Date.ToString() + "</b><br />";
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.From.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>From : " + System.Net.WebUtility.HtmlEncode(messageReloaded.From.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.To.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>To : " + System.Net.WebUtility.HtmlEncode(messageReloaded.To.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.CC.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Cc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.CC.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Bcc.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>BCc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Bcc.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Subject.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Subject.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (strAttachmentNames.Length > 0)
                                                            strHtmlContent = strHtmlContent + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(strAttachmentNames.ToString()) + "</b><br />";
                                                        strHtmlContent += "\r\n";
                                                        strHtmlContent += System.Text.Encoding.UTF8.GetString(byteInitial);
                                                        strHtmlContent += "</body></html>";
                                                        // The combined HTML is also written back to the
                                                        // temporary file, which is what Aspose.Words loads.
                                                        messageReloaded.HtmlBody = strHtmlContent;
                                                        System.IO.File.WriteAllBytes(strTempHtmlFile, System.Text.Encoding.UTF8.GetBytes(strHtmlContent));

                                                        string strMailFileName = string.Empty;
                                                        string strRtfFile = string.Empty;
                                                        strMailFileName = GetSavingName(mapiMessage, messageReloaded, iCount, strTreePath);
                                                        strRtfFile = folderPath + "\\" + strMailFileName + ".rtf";
                                                        if (System.IO.File.Exists(strRtfFile))
                                                        {
                                                            strRtfFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".rtf";
                                                        }
                                                        try
                                                        {
                                                            using (System.IO.FileStream fs = System.IO.File.Create(strRtfFile))
                                                            {
                                                                System.IO.File.Create(strRtfFile).Close();
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (System.IO.File.Exists(strRtfFile))
                                                            System.IO.File.Delete(strRtfFile);
                                                        else
                                                            strRtfFile = folderPath + "\\" + iCount.ToString() + ".rtf";
                                                        Aspose.Words.Document doc = null;

                                                        // Aspose.Words opens the combined HTML and writes it
                                                        // as RTF, and the temporary HTML is then deleted.
                                                        doc = new Aspose.Words.Document(strTempHtmlFile);
                                                        doc.Save(strRtfFile, Aspose.Words.SaveFormat.Rtf);

                                                        if (System.IO.File.Exists(strTempHtmlFile))
                                                            System.IO.File.Delete(strTempHtmlFile);
                                                        iSavedCount++;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 8)
                                                {
                                                    #region DOC Save
                                                    // DOC repeats the RTF steps: UTF-8 body, MSG and
                                                    // HTML round trip, attachments saved to the
                                                    // "Attachment" subfolder, and the header block.
                                                    string strMailFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".msg";
                                                    if (System.IO.File.Exists(strMailFile))
                                                        System.IO.File.Delete(strMailFile);
                                                    try
                                                    {
                                                        message.BodyEncoding = System.Text.Encoding.UTF8;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                    msgSaveOptions.PreserveOriginalDates = true;
                                                    message.Save(strMailFile, msgSaveOptions);
                                                    try
                                                    {
                                                        Aspose.Email.MailMessage messageReloaded = Aspose.Email.MailMessage.Load(strMailFile);
                                                        try
                                                        {
                                                            messageReloaded.BodyEncoding = System.Text.Encoding.UTF8;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        string strTempHtmlFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".html";
                                                        messageReloaded.Save(strTempHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
                                                        if (System.IO.File.Exists(strMailFile))
                                                            System.IO.File.Delete(strMailFile);

                                                        byte[] byteInitial = System.IO.File.ReadAllBytes(strTempHtmlFile);

                                                        Aspose.Email.Mapi.MapiMessage mapiMessageReloaded = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageReloaded, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                        string strAttachmentNames = string.Empty;
                                                        foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageReloaded.Attachments)
                                                        {
                                                            string strFileName = string.Empty;
                                                            if (mapiAttachment.LongFileName != null)
                                                                strFileName = mapiAttachment.LongFileName;
                                                            else if (mapiAttachment.DisplayName != null)
                                                                strFileName = mapiAttachment.DisplayName;
                                                            else if (mapiAttachment.FileName != null)
                                                                strFileName = mapiAttachment.FileName;
                                                            strFileName = GetAttachmentLeafName(strFileName);

                                                            string strAttachmentFolder = folderPath + "\\" + "Attachment";
                                                            if (!Directory.Exists(strAttachmentFolder))
                                                                Directory.CreateDirectory(strAttachmentFolder);
                                                            string strFilePath = strAttachmentFolder + "\\" + strFileName;
                                                            if (System.IO.File.Exists(strFilePath))
                                                            {
                                                                string strNumberedName = iCount.ToString() + "_" + strFileName;
                                                                strFileName = strNumberedName;
                                                                strFilePath = strAttachmentFolder + "\\" + strFileName;
                                                            }
                                                            mapiAttachment.Save(strFilePath);
                                                            if (strFileName.Length > 0)
                                                            {
                                                                strAttachmentNames += strFileName;
                                                                strAttachmentNames += ";";
                                                            }
                                                        }
                                                        string strHtmlContent = string.Empty;
                                                        string strCharset = string.Empty;
                                                        try
                                                        {
                                                            strCharset = "utf-8";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        strHtmlContent = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=" + strCharset + "\"></head><body>";
                                                        try
                                                        {
                                                            if (messageReloaded.Date.ToString().Length > 0)
                                                            {
                                                                if (messageReloaded.Date != DateTime.MinValue)
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + messageReloaded.Date.ToString() + "</b><br />";
                                                                else
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + mapiMessage.DeliveryTime.Date.ToString() + "</b><br />";
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.From.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>From : " + System.Net.WebUtility.HtmlEncode(messageReloaded.From.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.To.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>To : " + System.Net.WebUtility.HtmlEncode(messageReloaded.To.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.CC.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Cc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.CC.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Bcc.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>BCc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Bcc.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Subject.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Subject.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (strAttachmentNames.Length > 0)
                                                            strHtmlContent = strHtmlContent + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(strAttachmentNames.ToString()) + "</b><br />";
                                                        strHtmlContent += "\r\n";
                                                        strHtmlContent += System.Text.Encoding.UTF8.GetString(byteInitial);
                                                        strHtmlContent += "</body></html>";
                                                        messageReloaded.HtmlBody = strHtmlContent;
                                                        System.IO.File.WriteAllBytes(strTempHtmlFile, System.Text.Encoding.UTF8.GetBytes(strHtmlContent));

                                                        string strMailFileName = string.Empty;
                                                        string strDocFile = string.Empty;
                                                        strMailFileName = GetSavingName(mapiMessage, messageReloaded, iCount, strTreePath);
                                                        strDocFile = folderPath + "\\" + strMailFileName + ".doc";
                                                        if (System.IO.File.Exists(strDocFile))
                                                        {
                                                            strDocFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".doc";
                                                        }
                                                        try
                                                        {
                                                            using (System.IO.FileStream fs = System.IO.File.Create(strDocFile))
                                                            {
                                                                System.IO.File.Create(strDocFile).Close();
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (System.IO.File.Exists(strDocFile))
                                                            System.IO.File.Delete(strDocFile);
                                                        else
                                                            strDocFile = folderPath + "\\" + iCount.ToString() + ".doc";
                                                        Aspose.Words.Document doc = null;

                                                        doc = new Aspose.Words.Document(strTempHtmlFile);
                                                        // Same as RTF, but saved with SaveFormat.Doc.
                                                        doc.Save(strDocFile, Aspose.Words.SaveFormat.Doc);

                                                        if (System.IO.File.Exists(strTempHtmlFile))
                                                            System.IO.File.Delete(strTempHtmlFile);
                                                        iSavedCount++;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 6)
                                                {
                                                    #region XPS Save
                                                    // XPS repeats the RTF steps up to the combined HTML.
                                                    // Here HtmlBody on the reloaded message matters,
                                                    // because MailPrinter prints the message itself
                                                    // rather than the temporary file.
                                                    string strMailFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".msg";
                                                    if (System.IO.File.Exists(strMailFile))
                                                        System.IO.File.Delete(strMailFile);
                                                    try
                                                    {
                                                        message.BodyEncoding = System.Text.Encoding.UTF8;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                    msgSaveOptions.PreserveOriginalDates = true;
                                                    message.Save(strMailFile, msgSaveOptions);
                                                    try
                                                    {
                                                        Aspose.Email.MailMessage messageReloaded = Aspose.Email.MailMessage.Load(strMailFile);
                                                        try
                                                        {
                                                            messageReloaded.BodyEncoding = System.Text.Encoding.UTF8;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        string strTempHtmlFile = folderPath + "\\" + "Msg" + iCount.ToString() + ".html";
                                                        messageReloaded.Save(strTempHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
                                                        if (System.IO.File.Exists(strMailFile))
                                                            System.IO.File.Delete(strMailFile);

                                                        byte[] byteInitial = System.IO.File.ReadAllBytes(strTempHtmlFile);

                                                        Aspose.Email.Mapi.MapiMessage mapiMessageReloaded = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageReloaded, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                        string strAttachmentNames = string.Empty;
                                                        foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageReloaded.Attachments)
                                                        {
                                                            string strFileName = string.Empty;
                                                            if (mapiAttachment.LongFileName != null)
                                                                strFileName = mapiAttachment.LongFileName;
                                                            else if (mapiAttachment.DisplayName != null)
                                                                strFileName = mapiAttachment.DisplayName;
                                                            else if (mapiAttachment.FileName != null)
                                                                strFileName = mapiAttachment.FileName;
                                                            strFileName = GetAttachmentLeafName(strFileName);

                                                            string strAttachmentFolder = folderPath + "\\" + "Attachment";
                                                            if (!Directory.Exists(strAttachmentFolder))
                                                                Directory.CreateDirectory(strAttachmentFolder);
                                                            string strFilePath = strAttachmentFolder + "\\" + strFileName;
                                                            if (System.IO.File.Exists(strFilePath))
                                                            {
                                                                string strNumberedName = iCount.ToString() + "_" + strFileName;
                                                                strFileName = strNumberedName;
                                                                strFilePath = strAttachmentFolder + "\\" + strFileName;
                                                            }
                                                            mapiAttachment.Save(strFilePath);
                                                            if (strFileName.Length > 0)
                                                            {
                                                                strAttachmentNames += strFileName;
                                                                strAttachmentNames += ";";
                                                            }
                                                        }
                                                        string strHtmlContent = string.Empty;
                                                        string strCharset = string.Empty;
                                                        try
                                                        {
                                                            strCharset = "utf-8";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        strHtmlContent = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=" + strCharset + "\"></head><body>";
                                                        try
                                                        {
                                                            if (messageReloaded.Date.ToString().Length > 0)
                                                            {
                                                                if (messageReloaded.Date != DateTime.MinValue)
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + messageReloaded.Date.ToString() + "</b><br />";
                                                                else
                                                                    strHtmlContent = strHtmlContent + "<b>Date : " + mapiMessage.DeliveryTime.Date.ToString() + "</b><br />";
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.From.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>From : " + System.Net.WebUtility.HtmlEncode(messageReloaded.From.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.To.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>To : " + System.Net.WebUtility.HtmlEncode(messageReloaded.To.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.CC.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Cc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.CC.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Bcc.Count > 0)
                                                                strHtmlContent = strHtmlContent + "<b>BCc : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Bcc.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (messageReloaded.Subject.ToString().Length > 0)
                                                                strHtmlContent = strHtmlContent + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageReloaded.Subject.ToString()) + "</b><br />";
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (strAttachmentNames.Length > 0)
                                                            strHtmlContent = strHtmlContent + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(strAttachmentNames.ToString()) + "</b><br />";
                                                        strHtmlContent += "\r\n";
                                                        strHtmlContent += System.Text.Encoding.UTF8.GetString(byteInitial);
                                                        strHtmlContent += "</body></html>";
                                                        // The header block becomes the body that MailPrinter
                                                        // renders.
                                                        messageReloaded.HtmlBody = strHtmlContent;
                                                        System.IO.File.WriteAllBytes(strTempHtmlFile, System.Text.Encoding.UTF8.GetBytes(strHtmlContent));

                                                        string strMailFileName = string.Empty;
                                                        string strXpsFile = string.Empty;
                                                        strMailFileName = GetSavingName(mapiMessage, messageReloaded, iCount, strTreePath);
                                                        strXpsFile = folderPath + "\\" + strMailFileName + ".xps";
                                                        if (System.IO.File.Exists(strXpsFile))
                                                        {
                                                            strXpsFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".xps";
                                                        }
                                                        try
                                                        {
                                                            using (System.IO.FileStream fs = System.IO.File.Create(strXpsFile))
                                                            {
                                                                System.IO.File.Create(strXpsFile).Close();
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (System.IO.File.Exists(strXpsFile))
                                                            System.IO.File.Delete(strXpsFile);
                                                        else
                                                            strXpsFile = folderPath + "\\" + iCount.ToString() + ".xps";
                                                        Aspose.Email.Printing.MailPrinter printer = new Aspose.Email.Printing.MailPrinter();
                                                        printer.FormattingFlags = Aspose.Email.Printing.MessageFormattingFlags.None;
                                                        // The message is printed with no extra formatting
                                                        // flags, and the temporary HTML is cleaned up
                                                        // afterwards.
                                                        printer.Print(messageReloaded, strXpsFile, Aspose.Email.Printing.PrintFormat.Xps);


                                                        if (System.IO.File.Exists(strTempHtmlFile))
                                                            System.IO.File.Delete(strTempHtmlFile);
                                                        iSavedCount++;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 9)
                                                {
                                                    #region EML(Maximum) Save
                                                    // EML is saved from the MAPI form instead of the
                                                    // loaded message, with the same naming, collision
                                                    // suffix and probe as the other per-message files.
                                                    string strMailFileName = string.Empty;
                                                    string strMailFile = string.Empty;
                                                    strMailFileName = GetSavingName(mapiMessage, message, iCount, strTreePath);
                                                    strMailFile = folderPath + "\\" + strMailFileName + ".eml";
                                                    if (System.IO.File.Exists(strMailFile))
                                                    {
                                                        strMailFile = folderPath + "\\" + strMailFileName + "_" + iCount.ToString() + ".eml";
                                                    }
                                                    try
                                                    {
                                                        using (System.IO.FileStream fs = System.IO.File.Create(strMailFile))
                                                        {
                                                            System.IO.File.Create(strMailFile).Close();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (System.IO.File.Exists(strMailFile))
                                                        System.IO.File.Delete(strMailFile);
                                                    else
                                                        strMailFile = folderPath + "\\" + iCount.ToString() + ".eml";
                                                    mapiMessage.Save(strMailFile, Aspose.Email.SaveOptions.DefaultEml);
                                                    iSavedCount++;
                                                    try
                                                    {
                                                        // The file's last-write time is set to the message
                                                        // date, or to the MAPI delivery date when the
                                                        // message has none. A failure leaves the time of
                                                        // writing.
                                                        DateTime dtMessageDate = message.Date;
                                                        if (dtMessageDate != DateTime.MinValue)
                                                            System.IO.File.SetLastWriteTime(strMailFile, dtMessageDate);
                                                        else
                                                        {
                                                            System.IO.File.SetLastWriteTime(strMailFile, mapiMessage.DeliveryTime.Date);
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 10)
                                                {
                                                    #region PN Save
                                                    // Notes output: the message is round-tripped through
                                                    // a temporary MSG in strTemporaryPath and saved as
                                                    // HTML there. The Notes document is built only when
                                                    // that HTML file exists.
                                                    string strTempFolder = strTemporaryPath;
                                                    string strMailFile = strTempFolder + "\\" + "Msg" + iCount.ToString() + ".msg";

                                                    Aspose.Email.MsgSaveOptions msgSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                                    msgSaveOptions.PreserveOriginalDates = true;
                                                    message.Save(strMailFile, msgSaveOptions);

                                                    try
                                                    {
                                                        Aspose.Email.MailMessage messageReloaded = Aspose.Email.MailMessage.Load(strMailFile);
                                                        string strTempHtmlFile = strTempFolder + "Msg" + iCount.ToString() + ".html";
                                                        messageReloaded.Save(strTempHtmlFile, Aspose.Email.SaveOptions.DefaultHtml);
                                                        if (System.IO.File.Exists(strTempHtmlFile))
                                                        {
                                                            try
                                                            {
                                                                // Linked resources are saved into a "PDS" folder
                                                                // under strTemporaryPath, named by their
                                                                // content-type name, and collected for embedding.
                                                                ArrayList lstSavedFiles = null;
                                                                var linkedResources = message.LinkedResources;
                                                                lstSavedFiles = new ArrayList();
                                                                string strInitialPath = strTemporaryPath + "PDS\\";
                                                                if (!Directory.Exists(strInitialPath))
                                                                    Directory.CreateDirectory(strInitialPath);

                                                                foreach (var attachment in linkedResources)
                                                                {
                                                                    try
                                                                    {
                                                                        string strLinkedFile = strInitialPath + GetAttachmentLeafName(attachment.ContentType.Name);
                                                                        attachment.Save(strLinkedFile);
                                                                        lstSavedFiles.Add(strLinkedFile);
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }


                                                                // A new document is created in m_Mail, and its Body
                                                                // is written as a text/html MIME entity. The content
                                                                // is the MAPI HTML body or, when that is empty, the
                                                                // HTML file read as UTF-8.
                                                                NotesDocument doc = m_Mail.CreateDocument();
                                                                NotesStream stream = m_Nsfsession.CreateStream();
                                                                if (mapiMessage.BodyHtml.Length == 0)
                                                                {
                                                                    byte[] file_content = System.IO.File.ReadAllBytes(strTempHtmlFile);
                                                                    string strHtmlBody = System.Text.Encoding.UTF8.GetString(file_content);
                                                                    stream.WriteText(strHtmlBody, EOL_TYPE.EOL_NONE);
                                                                }
                                                                else
                                                                    stream.WriteText(mapiMessage.BodyHtml, EOL_TYPE.EOL_NONE);
                                                                Domino.NotesMIMEEntity mime_root = doc.CreateMIMEEntity("Body");
                                                                mime_root.SetContentFromText(stream, "text/html;charset=UTF-8", MIME_ENCODING.ENC_IDENTITY_8BIT);
                                                                // Form is set to "Memo". Each subject, address and
                                                                // sender item is set in its own try, so one failing
                                                                // field does not stop the document.
                                                                doc.ReplaceItemValue("Form", "Memo");
                                                                try
                                                                {
                                                                    doc.ReplaceItemValue("Subject", mapiMessage.Subject);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    doc.ReplaceItemValue("SendTo", mapiMessage.DisplayTo);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    doc.ReplaceItemValue("CopyTo", mapiMessage.DisplayCc);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    doc.ReplaceItemValue("BlindCopyTo", mapiMessage.DisplayBcc);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    doc.ReplaceItemValue("From", messageReloaded.From.ToString());
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                try
                                                                {
                                                                    // Missing dates (the default DateTime) fall back to
                                                                    // the delivery date for PostedDate.
                                                                    if (message.Date != DateTime.MinValue)
                                                                        doc.ReplaceItemValue("PostedDate", message.Date);
                                                                    else
                                                                        doc.ReplaceItemValue("PostedDate", mapiMessage.DeliveryTime.Date);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                // Linked resources and then regular attachments are
                                                                // embedded into a rich text item named "Attachment".
                                                                // The list is cleared between the two, so it ends
                                                                // holding only the regular attachment files to
                                                                // delete.
                                                                var rtItem = doc.CreateRichTextItem("Attachment");
                                                                foreach (string strSavedFile in lstSavedFiles)
                                                                {
                                                                    try
                                                                    {
                                                                        rtItem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", strSavedFile, "Attachment");
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                lstSavedFiles.Clear();
                                                                foreach (Aspose.Email.Attachment attachment in message.Attachments)
                                                                {
                                                                    try
                                                                    {
                                                                        string attachment_filename = strInitialPath + GetAttachmentLeafName(attachment.Name);
                                                                        attachment.Save(attachment_filename);
                                                                        lstSavedFiles.Add(attachment_filename);
                                                                        rtItem.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", attachment_filename, "Attachment");
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                // After saving, the document is filed under
                                                                // strCurrentFolder, the source path without its
                                                                // first segment, still using backslashes.
                                                                doc.Save(true, true, false);
                                                                doc.PutInFolder(strCurrentFolder, true);
                                                                foreach (string strSavedFile in lstSavedFiles)
                                                                {
                                                                    try
                                                                    {
                                                                        File.Delete(strSavedFile);
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                // The PDS directory is removed with everything in
                                                                // it, which also clears the linked-resource files.
                                                                try
                                                                {
                                                                    string strDirectory = strTemporaryPath + "PDS";
                                                                    System.IO.Directory.Delete(strDirectory, true);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            System.IO.File.Delete(strTempHtmlFile);
                                                            System.IO.File.Delete(strMailFile);

                                                            // The message is counted whenever the temporary HTML
                                                            // existed, because failures while building the Notes
                                                            // document are caught inside.
                                                            iSavedCount++;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 11)
                                                {
                                                    #region Office365 Save
                                                    bool blFolder = true;
                                                    try
                                                    {
                                                        if (blFolder == true)
                                                        {
                                                            // The message is appended to folderInfoTarget's Uri
                                                            // and then marked read. A failed read flag keeps the
                                                            // count, while a failed append leaves the message
                                                            // uncounted.
                                                            string strMessageUri = Client.AppendMessage(folderInfoTarget.Uri, message);
                                                            iSavedCount++;
                                                            try
                                                            {
                                                                Client.SetReadFlag(strMessageUri, true);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 12)
                                                {
                                                    #region MBOX Save
                                                    // Writes go to the writer set up for the last level
                                                    // during MBOX preparation.
                                                    mboxrdStorageWriter.WriteMessage(message);
                                                    iSavedCount++;
                                                    #endregion
                                                }
                                                else if (iSavingType == 13)
                                                {
                                                    #region IMAP Save
                                                    // IMAP through Chilkat: the message is staged as
                                                    // "Msg" + iCount + ".eml" in strTemporaryPath and
                                                    // appended to folderPath. For Gmail and G Suite,
                                                    // only files under 25 MiB are uploaded.
                                                    if (checkBoxChilkatSave.Checked == true)
                                                    {
                                                        bool blUpload = false;
                                                        string strTempEmlFile = string.Empty;
                                                        try
                                                        {
                                                            strTempEmlFile = strTemporaryPath;
                                                            strTempEmlFile = (strTempEmlFile + "Msg" + iCount.ToString() + ".eml");
                                                            message.Save(strTempEmlFile, Aspose.Email.SaveOptions.DefaultEml);
                                                            if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite))
                                                            {
                                                                FileInfo infoEml = new FileInfo(strTempEmlFile);
                                                                if (infoEml.Length < (25 * 1024 * 1024))
                                                                    blUpload = true;
                                                            }
                                                            else
                                                                blUpload = true;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        while (true)
                                                        {
                                                            bool blAppended = true;
                                                            try
                                                            {
                                                                if (blUpload == true)
                                                                {
                                                                    Chilkat.Email email = new Chilkat.Email();
                                                                    // The staged EML is loaded into a Chilkat email, and
                                                                    // the append happens only when loading succeeds.
                                                                    bool blLoaded = email.LoadEml(strTempEmlFile);
                                                                    if (blLoaded == true)
                                                                        blAppended = clientImapTargetChilkat.AppendMail(folderPath, email);
                                                                }
                                                                // blAppended starts as true, so a message that failed the
                                                                // size check or failed to load counts as saved and
                                                                // leaves the loop.
                                                                if (blAppended == true)
                                                                {
                                                                    iSavedCount++;
                                                                    System.IO.File.Delete(strTempEmlFile);
                                                                    break;
                                                                }
                                                            }
                                                            catch
                                                            {
                                                                blAppended = false;
                                                            }
                                                            // A failed append asks Abort, Retry or Ignore. Abort
                                                            // sets blStop, and Retry reconnects with the target
                                                            // credentials and loops to append again. Ignore
                                                            // deletes the staged file and moves on without
                                                            // counting.
                                                            if (blAppended == false)
                                                            {
                                                                string strMessage = "Problem encountered while saving, Connection lost. Try Again ?";
                                                                MessageBoxButtons buttons = MessageBoxButtons.AbortRetryIgnore;
                                                                DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption, buttons);

                                                                if (result == DialogResult.Abort)
                                                                {
                                                                    blStop = true;
                                                                    break;
                                                                }
                                                                else if (result == DialogResult.Retry)
                                                                {
                                                                    try
                                                                    {
                                                                        clientImapTargetChilkat.Disconnect();
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    try
                                                                    {
                                                                        bool blConnected = clientImapTargetChilkat.Connect(strHostTarget);
                                                                        if (blConnected == true)
                                                                            clientImapTargetChilkat.Login(strMailUserNameTarget, strMailPasswordTarget);
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    System.IO.File.Delete(strTempEmlFile);
                                                                    break;
                                                                }
                                                            }

                                                        }
                                                    }
                                                    else if (iWritingMethod == 0)
                                                    {
                                                        // Aspose target: for Gmail and G Suite the size
                                                        // check saves and deletes a temporary EML, and other
                                                        // targets upload unconditionally.
                                                        bool blUpload = false;
                                                        try
                                                        {
                                                            if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite))
                                                            {
                                                                string strTempEmlFile = strTemporaryPath;
                                                                strTempEmlFile = (strTempEmlFile + "Msg" + iCount.ToString() + ".eml");
                                                                message.Save(strTempEmlFile, Aspose.Email.SaveOptions.DefaultEml);
                                                                FileInfo infoEml = new FileInfo(strTempEmlFile);
                                                                if (infoEml.Length < (25 * 1024 * 1024))
                                                                    blUpload = true;
                                                                System.IO.File.Delete(strTempEmlFile);
                                                            }
                                                            else
                                                                blUpload = true;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        while (true)
                                                        {
                                                            try
                                                            {
                                                                if (blUpload == true)
                                                                {
                                                                    // A message over the size limit leaves the loop
                                                                    // without being uploaded or counted.
                                                                    clientImapTarget.AppendMessage(folderPath, message);
                                                                    iSavedCount++;
                                                                }
                                                                break;
                                                            }
                                                            catch
                                                            {
                                                                // An exception offers Abort, Retry or Ignore. Retry
                                                                // disposes the client, builds a new one with
                                                                // SecurityOptions.Auto, selects folderPath and tries
                                                                // again.
                                                                string strMessage = "Problem encountered while saving, Connection lost. Try Again ?";
                                                                MessageBoxButtons buttons = MessageBoxButtons.AbortRetryIgnore;
                                                                DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption, buttons);
                                                                if (result == DialogResult.Abort)
                                                                {
                                                                    blStop = true;
                                                                    break;
                                                                }
                                                                else if (result == DialogResult.Retry)
                                                                {
                                                                    try
                                                                    {
                                                                        clientImapTarget.Dispose();
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    try
                                                                    {
                                                                        clientImapTarget = new Aspose.Email.Clients.Imap.ImapClient(strHostTarget, iPortNoTarget, strMailUserNameTarget, strMailPasswordTarget);
                                                                        clientImapTarget.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    try
                                                                    {
                                                                        clientImapTarget.SelectFolder(folderPath);
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // MailBee target: the same size rule as the Aspose
                                                        // path.
                                                        bool blUpload = false;
                                                        try
                                                        {
                                                            if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite))
                                                            {
                                                                string strTempEmlFile = strTemporaryPath;
                                                                strTempEmlFile = (strTempEmlFile + "Msg" + iCount.ToString() + ".eml");
                                                                message.Save(strTempEmlFile, Aspose.Email.SaveOptions.DefaultEml);
                                                                FileInfo infoEml = new FileInfo(strTempEmlFile);
                                                                if (infoEml.Length < (25 * 1024 * 1024))
                                                                    blUpload = true;
                                                                System.IO.File.Delete(strTempEmlFile);
                                                            }
                                                            else
                                                                blUpload = true;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        while (true)
                                                        {
                                                            bool blUploaded = true;
                                                            try
                                                            {
                                                                if (blUpload == true)
                                                                {
                                                                    // The upload reads the staged file fetched from the
                                                                    // source, not the loaded Aspose message. It sets the
                                                                    // Seen flag and the message's own date on the server
                                                                    // copy.
                                                                    MailBee.Mime.MailMessage mimeMessage = new MailBee.Mime.MailMessage();
                                                                    if (mimeMessage.LoadMessage(strInitialFileToSave))
                                                                        blUploaded = clientImapTargetX.UploadMessage(mimeMessage, folderPath, MailBee.ImapMail.MessageFlagSet.SystemFlagsToString(MailBee.ImapMail.SystemMessageFlags.Seen), mimeMessage.Date);
                                                                }
                                                                if (blUploaded == true)
                                                                {
                                                                    iSavedCount++;
                                                                    break;
                                                                }
                                                            }
                                                            catch (Exception exUpload)
                                                            {
                                                                blUploaded = false;
                                                                // A timeout reconnects if needed and leaves the loop
                                                                // with no prompt and no count, so the message is not
                                                                // retried.
                                                                if (exUpload.Message.IndexOf("connection has timed out", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                                {

                                                                    try
                                                                    {
                                                                        if (clientImapTargetX.IsConnected == false)
                                                                        {
                                                                            clientImapTargetX = new MailBee.ImapMail.Imap();
                                                                            var requestConnect = clientImapTargetX.Connect(strHostTarget, iPortNoTarget);
                                                                            if (requestConnect == true)
                                                                            {
                                                                                if (clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget))
                                                                                    clientImapTargetX.SelectFolder(folderPath);
                                                                            }
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    break;
                                                                }
                                                            }
                                                            // Any other failure, or a false result, asks Abort,
                                                            // Retry or Ignore. Retry always rebuilds the client
                                                            // and selects folderPath. Ignore reconnects only if
                                                            // the client is disconnected, then moves to the next
                                                            // message.
                                                            if (blUploaded == false)
                                                            {
                                                                string strMessage = "Problem encountered while saving, Connection lost. Try Again ?";
                                                                MessageBoxButtons buttons = MessageBoxButtons.AbortRetryIgnore;
                                                                DialogResult result = TopMostMessageBox.Show(strMessage, strMessageBoxCaption, buttons);

                                                                if (result == DialogResult.Abort)
                                                                {
                                                                    blStop = true;
                                                                    break;
                                                                }
                                                                else if (result == DialogResult.Retry)
                                                                {
                                                                    try
                                                                    {
                                                                        clientImapTargetX.Disconnect();
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    try
                                                                    {
                                                                        clientImapTargetX = new MailBee.ImapMail.Imap();
                                                                        var requestConnect = clientImapTargetX.Connect(strHostTarget, iPortNoTarget);
                                                                        if (requestConnect == true)
                                                                        {
                                                                            if (clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget))
                                                                                clientImapTargetX.SelectFolder(folderPath);
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    try
                                                                    {
                                                                        if (clientImapTargetX.IsConnected == false)
                                                                        {

                                                                            try
                                                                            {
                                                                                clientImapTargetX = new MailBee.ImapMail.Imap();
                                                                                var requestConnect = clientImapTargetX.Connect(strHostTarget, iPortNoTarget);
                                                                                if (requestConnect == true)
                                                                                {
                                                                                    if (clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget))
                                                                                        clientImapTargetX.SelectFolder(folderPath);
                                                                                }
                                                                            }
                                                                            catch
                                                                            {
                                                                            }
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                    break;
                                                                }

                                                            }


                                                        }
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 19)
                                                {
                                                    #region CSV Save
                                                    // CSV: one AllItems.csv per output folder, created
                                                    // with a quoted header row. Each message adds a CRLF
                                                    // followed by the row from GetEmailCSVString, so the
                                                    // file does not end with a line break.
                                                    try
                                                    {
                                                        string strCsvFile = string.Empty;
                                                        strCsvFile = folderPath + "\\" + "AllItems" + ".csv";
                                                        if (!System.IO.File.Exists(strCsvFile))
                                                        {
                                                            string strMailCSVField = "\"Date\",\"Subject\",\"Body\",\"From:\",\"To:\",\"CC:\",\"Attachments:\",\"Attachments Path:\"";
                                                            System.IO.File.WriteAllText(strCsvFile, strMailCSVField, Encoding.UTF8);
                                                        }

                                                        string strFileContent = string.Empty;
                                                        strFileContent = GetEmailCSVString(mapiMessage, message, folderPath);

                                                        System.IO.File.AppendAllText(strCsvFile, "\r\n");
                                                        System.IO.File.AppendAllText(strCsvFile, strFileContent);
                                                        iSavedCount++;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 23)
                                                {
                                                    #region HostGator Save
                                                    bool blFolder = true;
                                                    try
                                                    {
                                                        if (blFolder == true)
                                                        {
                                                            string strMessageUri = Client.AppendMessage(folderInfoTarget.Uri, message);
                                                            iSavedCount++;
                                                            try
                                                            {
                                                                Client.SetReadFlag(strMessageUri, true);
                                                            }
                                                            catch
                                                            {
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 24)
                                                {
                                                    #region Only Address
                                                    try
                                                    {
                                                        string strCsvFile = string.Empty;
                                                        // Address list: AllItems.csv starts with "Email
                                                        // Address" and a CRLF. The returned text is appended
                                                        // with nothing between rows, so any line breaks
                                                        // between rows have to come from
                                                        // GetEmailAddressCSVString.
                                                        strCsvFile = folderPath + "\\" + "AllItems" + ".csv";
                                                        if (!System.IO.File.Exists(strCsvFile))
                                                        {
                                                            string strMailCSVField = "Email Address";
                                                            System.IO.File.WriteAllText(strCsvFile, strMailCSVField, Encoding.UTF8);
                                                            System.IO.File.AppendAllText(strCsvFile, "\r\n");
                                                        }

                                                        string strFileContent = string.Empty;
                                                        strFileContent = GetEmailAddressCSVString(mapiMessage, message, folderPath);

                                                        System.IO.File.AppendAllText(strCsvFile, strFileContent);
                                                        iSavedCount++;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 25)
                                                {
                                                    #region All Attachment Extraction
                                                    // Each MAPI attachment is tested against the
                                                    // extension filter, saved under a free name in
                                                    // folderPath, and counted.
                                                    foreach (var attachment in mapiMessage.Attachments)
                                                    {
                                                        try
                                                        {
                                                            bool blExtract = true;
                                                            bool blEmbeddedMessage = false;
                                                            // Embedded messages count as ".msg", both for the
                                                            // filter and for the saved name.
                                                            if (attachment.MimeTag == "message/rfc822")
                                                                blEmbeddedMessage = true;

                                                            // The filter applies only when both attachment
                                                            // checkboxes are checked; otherwise every attachment
                                                            // is extracted.
                                                            if (checkBoxExportAttachments.Checked == true)
                                                            {
                                                                if (checkBoxExtractAttachmentExtension.Checked == true)
                                                                {
                                                                    string strAttachmentName = string.Empty;
                                                                    if (attachment.LongFileName != null)
                                                                        strAttachmentName = attachment.LongFileName;
                                                                    else if (attachment.DisplayName != null)
                                                                        strAttachmentName = attachment.DisplayName;
                                                                    else if (attachment.FileName != null)
                                                                        strAttachmentName = attachment.FileName;


                                                                    // A null Extension makes ToLower throw. The
                                                                    // extension is then taken from the last dot of the
                                                                    // name, e.g. ".pdf", or left empty when there is no
                                                                    // dot.
                                                                    string strExtension = attachment.Extension;
                                                                    try
                                                                    {
                                                                        strExtension = strExtension.ToLower();
                                                                    }
                                                                    catch
                                                                    {
                                                                        strExtension = string.Empty;
                                                                        int iDotIndex = strAttachmentName.ToString().LastIndexOf('.');
                                                                        if (iDotIndex != -1)
                                                                            strExtension = strAttachmentName.ToString().Substring(iDotIndex);
                                                                    }
                                                                    if (blEmbeddedMessage == true)
                                                                        strExtension = ".msg";
                                                                    // The filter is a plain substring test on
                                                                    // textBoxExtractAttachments. "*.*" anywhere accepts
                                                                    // everything; otherwise "*" + extension must appear.
                                                                    // With "*.pdf;*.docx", ".pdf" matches, and so does
                                                                    // ".doc", since "*.doc" occurs inside "*.docx".
                                                                    strExtension = "*" + strExtension;
                                                                    string strExtensionFilter = textBoxExtractAttachments.Text;
                                                                    if (strExtensionFilter.IndexOf("*.*", 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                                        blExtract = true;
                                                                    else if (strExtensionFilter.IndexOf(strExtension, 0, StringComparison.OrdinalIgnoreCase) == -1)
                                                                        blExtract = false;
                                                                }
                                                            }

                                                            if (blExtract == true)
                                                            {
                                                                string strAttachmentName = string.Empty;
                                                                if (attachment.LongFileName != null)
                                                                    strAttachmentName = attachment.LongFileName;
                                                                else if (attachment.DisplayName != null)
                                                                    strAttachmentName = attachment.DisplayName;
                                                                else if (attachment.FileName != null)
                                                                    strAttachmentName = attachment.FileName;

                                                                if (blEmbeddedMessage == true)
                                                                    strAttachmentName += ".msg";
                                                                strAttachmentName = GetAttachmentLeafName(strAttachmentName);
                                                                string strPathName = folderPath;
                                                                if (!Directory.Exists(strPathName))
                                                                    Directory.CreateDirectory(strPathName);
                                                                try
                                                                {
                                                                    string strSavingPath = strPathName + "\\" + strAttachmentName;
                                                                    // A taken name gets a numeric prefix, tried from
                                                                    // "1-" through "1999-". If all are taken, the
                                                                    // attachment is not saved.
                                                                    if (System.IO.File.Exists(strSavingPath))
                                                                    {
                                                                        for (int iSuffix = 1; iSuffix < 2000; iSuffix++)
                                                                        {
                                                                            strSavingPath = strPathName + "\\" + iSuffix.ToString() + "-" + strAttachmentName;
                                                                            if (!System.IO.File.Exists(strSavingPath))
                                                                                break;
                                                                        }
                                                                    }
                                                                    if (!System.IO.File.Exists(strSavingPath))
                                                                    {
                                                                        attachment.Save(strSavingPath);
                                                                        // Only a saved attachment raises
                                                                        // iMaxAttachmentCount. In demo mode the 20th one
                                                                        // ends this message's attachments.
                                                                        iMaxAttachmentCount++;
                                                                        if ((blDemo == true) && (iMaxAttachmentCount >= 20))
                                                                            break;
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                // iSavedCount rises for every attachment that passed
                                                                // the filter, saved or not.
                                                                iSavedCount++;
                                                            }

                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    #endregion
                                                }
                                                else if (iSavingType == 26)
                                                {
                                                    #region Mail Sig Save
                                                    // The XML name is "message_0000" followed by
                                                    // iSavedCount without padding: 0 gives
                                                    // message_00000.xml and 12 gives message_000012.xml.
                                                    string strXmlFile = folderPath + "\\" + "message_0000" + iSavedCount.ToString() + ".xml";
                                                    CreateXMLFile(message, mapiMessage, strXmlFile, folderPath);
                                                    iSavedCount++;
                                                    #endregion
                                                }

                                            }
                                        }
                                        // The staged .eml is removed after every message, exported
                                        // or not.
                                        try
                                        {
                                            System.IO.File.Delete(strInitialFileToSave);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    catch
                                    {
                                        // Any exception while handling a message logs its fetch
                                        // number and the last identity read, then leaves the
                                        // message loop. The rest of this folder is not resumed
                                        // after reconnecting, and the run moves to the next
                                        // selected folder.
                                        try
                                        {
                                            string strLogMail = "Mail not converted number : " + iMailCount.ToString();
                                            WriteLog(strLogMail);
                                            if (strErrMailIdentity.Length > 0)
                                            {
                                                strLogMail = "Previous Mail converted number(Mail Subject_From_Date): " + strErrMailNumber + "(" + strErrMailIdentity + ")";
                                                WriteLog(strLogMail);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        blErrorOccured = true;
                                        break;
                                    }
                                }
                                if (blErrorOccured == true)
                                {
                                    // After an error the source session waits five seconds, is
                                    // disconnected, and is reconnected before moving on.
                                    System.Threading.Thread.Sleep(5 * 1000);
                                    try
                                    {
                                        clientChilkat.Disconnect();
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // Each pass tries two connect-and-login rounds. After the
                                        // first failure the user can stop the whole run (No).
                                        // After the second, Cancel ends only the retry, and blStop
                                        // is then set because blErrorOccured is still true.
                                        while (true)
                                        {
                                            // Each round uses the original host and source
                                            // credentials. A successful login clears
                                            // blErrorOccured and ends the retry.
                                            bool blLoggedIn = true;
                                            bool blConnected = clientChilkat.Connect(strDomainName);
                                            if (blConnected == true)
                                            {
                                                blLoggedIn = clientChilkat.Login(strMailUserName, strMailPassword);
                                                if (blLoggedIn == true)
                                                {
                                                    blErrorOccured = false;
                                                    break;
                                                }
                                            }

                                            if ((blConnected != true) || (blLoggedIn != true))
                                            {
                                                if (MessageBox.Show("Problem encountered while backup, Connection lost. Resume backup ?"
                                                    , strMessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                                {
                                                    this.blStop = true;
                                                    break;
                                                }
                                            }

                                            blLoggedIn = true;
                                            blConnected = clientChilkat.Connect(strDomainName);
                                            if (blConnected == true)
                                            {
                                                blLoggedIn = clientChilkat.Login(strMailUserName, strMailPassword);
                                                if (blLoggedIn == true)
                                                {
                                                    blErrorOccured = false;
                                                    break;
                                                }
                                            }

                                            if ((blConnected != true) || (blLoggedIn != true))
                                            {
                                                if (MessageBox.Show("Internet Connection lost. You want to resume backup.", strMessageBoxCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) != DialogResult.Retry)
                                                {
                                                    break;
                                                }
                                            }

                                        }
                                        if (blErrorOccured == true)
                                            this.blStop = true;
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        // The mailbox is selected again once reconnected, although
                                        // the message loop for it has already ended.
                                        clientChilkat.SelectMailbox(strFolderName);
                                    }
                                    catch
                                    {
                                    }

                                }
                            }
                            // The folder's result is logged: the attachment count for attachment
                            // extraction, otherwise saved items against NumMessages.
                            try
                            {
                                string strLogMail = string.Empty;
                                if (iSavingType == 25)
                                {
                                    strLogMail = "Attachments deleted" + " : " + iMaxAttachmentCount.ToString();
                                    WriteLog(strLogMail);
                                }
                                else
                                {
                                    strLogMail = "Items deleted" + " : " + iSavedCount.ToString() + "/" + clientChilkat.NumMessages.ToString();
                                    WriteLog(strLogMail);
                                }
                            }
                            catch
                            {
                            }
                            // Per-folder cleanup of the mbox writers: type 4 disposes its writer,
                            // and type 12 disposes it and clears the field.
                            if (iSavingType == 4)
                            {
                                if (mboxrdStorageWriter != null)
                                    mboxrdStorageWriter.Dispose();
                            }
                            else if (iSavingType == 12)
                            {
                                if (mboxrdStorageWriter != null)
                                {
                                    try
                                    {
                                        if (fsMBox != null)
                                        {
                                            fsMBox.Close();
                                            fsMBox = null;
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
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                // The source session is closed once, after all folders.
                try
                {
                    clientChilkat.Disconnect();
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reduces an attachment name to a single file name. Characters from
        /// Path.GetInvalidPathChars become '_', and then only the part after the last directory
        /// separator is kept. Null and empty names come back unchanged.
        /// </summary>
        private static string GetAttachmentLeafName(string strName)
        {
            if (string.IsNullOrEmpty(strName))
                return strName;
            foreach (char ch in Path.GetInvalidPathChars())
                strName = strName.Replace(ch, '_');
            // Example: "docs\report|v2.pdf" becomes "docs\report_v2.pdf" and then "report_v2.pdf".
            return Path.GetFileName(strName);
        }
        #endregion
    }
}
