using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Mapi;
using System.Collections.Generic;
using Aspose.Email.Calendar;
using Chilkat;
using MailBee.ImapMail;
using MailBee.Mime;
using System.Threading.Tasks;
using Aspose.Email.Clients;
using System.Linq;
using System.Collections;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Security;
using System.Security.Authentication;
using Aspose.Email.Clients.Imap;

namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns nothing, and every exception ends in one of its try/catch blocks, so results and
        /// problems surface only through WriteLog, message boxes and the status calls.
        /// folderInfo_Write and folderPath are the starting PST folder and starting target path.
        /// Each selected folder restarts from them, or from a newly created per-user PST root, and
        /// then descends level by level. The three IMAP clients are used only by the type 13
        /// branches, where CreateIMAPConnection may replace them through ref.
        /// </summary>
        public void ReadFolderStructure_Office365(int iSavingType, MboxrdStorageReader objMStorageReader, Aspose.Email.Storage.Pst.FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder, ImapClient clientImapTarget, Chilkat.Imap clientImapTargetChilkat, MailBee.ImapMail.Imap clientImapTargetX)
        {
            try
            {
                string strbackUpPath = string.Empty;
                bool blContactsandCalendarsSaved = false;
                string strsubFolders = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                // Name of the account whose per-user PST is currently open. While consecutive
                // entries belong to the same account, that PST is reused instead of being created
                // again.
                string strTargetMailAccounts = string.Empty;
                // Both progress figures start from zero before any connection is made; the
                // converted figure is reset again at the start of every folder.
                MessageStatus(0);
                MessageStatusConverted(0);

                // The EWS connection that every source read, append and delete goes through. It is
                // rebuilt in place after item failures and passed by ref to the token refresh
                // helpers, so later folders use whatever instance is current at that point.
                IEWSClient clientSource;

                string strSelectedName = string.Empty;

                // Logging is wrapped in its own empty try/catch here and throughout the method, so
                // a failing WriteLog never interrupts the run.
                try
                {
                    strSelectedName = "Selected Source : " + strMailUserName;
                    WriteLog(strSelectedName);
                }
                catch
                {
                }

                try
                {
                    // List choices 41, 75 and 90 connect with the Exchange URI plus user name,
                    // password and domain. All other choices use the Office 365 URI, and prefer
                    // the credentialsSource object when it is set over the plain user name and
                    // password.
                    if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                        clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                    else if (credentialsSource != null)
                        clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                    else
                        clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                }
                catch
                {
                    // If no client can be created, the method returns before touching any folder
                    // or target. The same support message is shown when a later reconnect fails
                    // twice.
                    string strmessage = "Problem in deletion. Please try again or Contact Support.";
                    Wizard.TopMostMessageBox.Show(strmessage, strMessageBoxCaption);
                    return;
                }
                FileStream FS = null;
                // Starting points kept aside. The per-folder code moves folderInfo_Write and
                // folderPath down into subfolders, and both are restored from these copies before
                // each selected entry.
                Aspose.Email.Storage.Pst.FolderInfo folderInfo_Root = folderInfo_Write;
                string folderPath_Base = folderPath;
                // Last target account set up for types 11, 23 and 13. Work needed once per account
                // (logging, IMAP login, folder creation) runs again only when the mapped target
                // differs from this value.
                string strLastTargetUserName = string.Empty;

                // ListSelectedPath and ListSelectedTags are parallel lists. The path is a
                // backslash-separated folder name whose levels may carry a " (...)" suffix, and
                // the tag at the same index is that folder's EWS URI. Entries are handled strictly
                // in order. The open PST, mboxrdStorageWriter, blFlatFolderHierarchy and the
                // target credentials carry over from one entry to the next.
                for (int iPosition = 0; iPosition < ListSelectedPath.Count; iPosition++)
                {
                    // In admin mode with PST output (type 0) each mailbox gets its own PST. The
                    // account is the first path level, so "user1\Inbox (5)" yields "user1"; a path
                    // without a backslash is taken whole. Empty entries are skipped before any
                    // other work.
                    if (blOffice365Admin && checkBoxPST.Checked && iSavingType == 0)
                    {
                        string strUserNameOnly = ListSelectedPath[iPosition];
                        if (strUserNameOnly == "")
                            continue;
                        if (strUserNameOnly.IndexOf('\\') != -1)
                        {
                            int iBackslashPos = strUserNameOnly.IndexOf('\\');
                            strUserNameOnly = strUserNameOnly.Substring(0, iBackslashPos);
                        }
                        // A new PST is made only when the account changes from the one recorded in
                        // strTargetMailAccounts. The previous PersonalStorage is disposed first,
                        // and an error while disposing is ignored so that creation still goes
                        // ahead.
                        if (strUserNameOnly.IndexOf('\\') == -1 && strUserNameOnly != strTargetMailAccounts)
                        {
                            try
                            {
                                try
                                {
                                    if (objPersStorage != null)
                                        objPersStorage.Dispose();
                                }
                                catch
                                {
                                }
                                string strPstPath = txtPath.Text.Substring(0, txtPath.Text.Length - 4);
                                int iLastPos = strPstPath.LastIndexOf('\\');
                                string strPstFolder = strPstPath.Substring(0, iLastPos);
                                string strPstName = strPstPath.Substring(iLastPos + 1);
                                strPstPath = strPstFolder + "\\" + strUserNameOnly + "-" + strPstName + ".pst";
                                objPersStorage = Aspose.Email.Storage.Pst.PersonalStorage.Create(strPstPath.Trim(), Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                string strDisplayName = strUserNameOnly + "-" + strPstName;
                                objPersStorage.Store.ChangeDisplayName(strDisplayName);
                                // The working folder and the reset point both move to the new
                                // store's root, so the per-folder reset further down lands in this
                                // account's PST. strTargetMailAccounts records the account only
                                // after creation has succeeded.
                                folderInfo_Write = objPersStorage.RootFolder;
                                folderInfo_Root = folderInfo_Write;
                                strTargetMailAccounts = strUserNameOnly;
                            }
                            catch
                            {
                            }
                        }
                    }
                    // blStop is tested once per selected entry. The retry dialogs below set it
                    // when the user answers No or when a second reconnect fails, and the break
                    // then ends the run for all remaining entries.
                    if (blStop)
                        break;
                    // Both displayed counts start again per folder: this call resets the converted
                    // figure, and the item loop's local counters start from zero for each folder.
                    MessageStatusConverted(0);
                    ExchangeMessageInfoCollection exchMessages = null;
                    // messagesPage holds the current page and its NextPage link, while
                    // exchMessages is the batch the item loops walk. After a reconnect the batch
                    // may be a one-item page or an empty collection.
                    ExchangeMessagePageInfo messagesPage = null;


                    string strSourceFolderUri = string.Empty;

                    // Kind flags for the current folder. They are set from the first listed item
                    // and decide which item loop runs and, for types 0 and 11/23, which folder
                    // class or parent is used.
                    bool blCalendar = false;

                    bool blContacts = false;
                    bool blTasks = false;
                    // Size of the first page only. Later pages are requested through each page's
                    // NextPage, and after a reconnect the folder is listed again with a page size
                    // of one.
                    int iPageSize = 30;

                    // Target folder for types 11 and 23. It starts as an empty object and is
                    // replaced by the folder found or created on the Client connection.
                    ExchangeFolderInfo folderInfo_EWS = new ExchangeFolderInfo();

                    string strOffice365UserName = string.Empty;

                    // Everything for a folder, from account switching and target set-up to the
                    // item loop and the closing log, sits inside this test, so an empty path does
                    // nothing.
                    if (ListSelectedPath[iPosition].Length > 0)
                    {
                        try
                        {
                            // Account switching runs when impersonation is on, or for PST-checked
                            // EWS targets (types 11 and 23). Without impersonation the source
                            // account is simply the first entry of strAccountsSelected and is not
                            // read from the path.
                            if (checkBoxOffice365Impersonation.Checked || (checkBoxPST.Checked && checkBoxPST.Visible && (iSavingType == 11 || iSavingType == 23)))
                            {
                                if (checkBoxOffice365Impersonation.Checked)
                                {
                                    try
                                    {
                                        // With impersonation the source account is the first path
                                        // level, e.g. "user1" from "user1\Inbox (5)". clientSource
                                        // then acts for that mailbox by its primary SMTP address.
                                        strOffice365UserName = ListSelectedPath[iPosition];
                                        int ipos = strOffice365UserName.IndexOf('\\');
                                        if (ipos != -1)
                                            strOffice365UserName = ListSelectedPath[iPosition].Substring(0, ipos);

                                        clientSource.ImpersonateUser(ItemChoice.PrimarySmtpAddress, strOffice365UserName);
                                    }
                                    catch (Exception E)
                                    {
                                        // There is one retry only. A message containing "401"
                                        // rebuilds the client through
                                        // RefreshOffice365SourceOnlyClient, and any other error
                                        // waits five seconds first. If the second ImpersonateUser
                                        // also throws, the exception leaves the preparation block
                                        // to its outer catch. The target set-up and the first page
                                        // listing are then skipped, and the folder ends without
                                        // reading items.
                                        if (E.Message.IndexOf("The request failed with HTTP status 401", 0) != -1 || E.Message.IndexOf("401", 0) != -1)
                                            RefreshOffice365SourceOnlyClient(ref clientSource);
                                        else
                                            System.Threading.Thread.Sleep(5000);
                                        clientSource.ImpersonateUser(ItemChoice.PrimarySmtpAddress, strOffice365UserName);
                                    }
                                }
                                else
                                    strOffice365UserName = strAccountsSelected[0];
                                string strTargetUserName = string.Empty;
                                // For types 11 and 23 the source account is mapped to a target
                                // account through the parallel lists strAccountsSelected and
                                // strTargetAccountsSelected.
                                if (checkBoxPST.Checked && checkBoxPST.Visible && (iSavingType == 11 || iSavingType == 23))
                                {
                                    try
                                    {
                                        for (int iAccount = 0; iAccount < strAccountsSelected.Count; iAccount++)
                                        {
                                            try
                                            {
                                                // Prefix test: IndexOf with OrdinalIgnoreCase
                                                // returns 0 only when the source name starts with
                                                // the listed account. The first match wins, so with
                                                // "user1" listed before "user10", source "user10" is
                                                // mapped to user1's target. When nothing matches,
                                                // strTargetUserName stays empty.
                                                if (strOffice365UserName.IndexOf(strAccountsSelected[iAccount], 0, strOffice365UserName.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    strTargetUserName = strTargetAccountsSelected[iAccount];
                                                    break;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        // A target of "..." skips the whole entry: continue here
                                        // moves the outer loop on to the next selected folder.
                                        if (strTargetUserName != "...")
                                        {
                                            try
                                            {
                                                try
                                                {
                                                    // Client is the connection on which target folders
                                                    // are later created. A failure to impersonate on it
                                                    // is ignored, but a GetMailboxInfo failure goes to
                                                    // the catch below, which skips this folder.
                                                    // mailboxInfo is a shared field, and the EWS folder
                                                    // creation further down takes its standard-folder
                                                    // URIs from it.
                                                    Client.ImpersonateUser(ItemChoice.PrimarySmtpAddress, strTargetUserName);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                ExchangeMailboxInfo mailboxInfoNew;
                                                mailboxInfoNew = Client.GetMailboxInfo(strTargetUserName);
                                                mailboxInfo = mailboxInfoNew;

                                                // Source and target names are logged once per change
                                                // of target account, not once per folder. The log
                                                // calls the target "Office 365" for type 11 and
                                                // "Exchange" for type 23.
                                                if (strTargetUserName != strLastTargetUserName)
                                                {
                                                    if (strTargetUserName.Length > 0)
                                                    {
                                                        try
                                                        {
                                                            string strLogInfo = "Source User Name" + " : " + strOffice365UserName;
                                                            WriteLog(strLogInfo);
                                                            if (iSavingType == 11)
                                                                strLogInfo = "Office 365 User Name" + " : " + strTargetUserName;
                                                            else
                                                                strLogInfo = "Exchange User Name" + " : " + strTargetUserName;
                                                            WriteLog(strLogInfo);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                    // This is recorded even when logging was skipped for
                                                    // an empty name, so a run of folders for the same
                                                    // target logs only once.
                                                    strLastTargetUserName = strTargetUserName;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // Any failure while switching the target mailbox
                                                // skips only this folder; the next entry tries the
                                                // same account again, because strLastTargetUserName
                                                // is updated only after success.
                                                continue;
                                            }
                                        }
                                        else
                                            continue;
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible && iSavingType == 13)
                                {
                                    // Batch IMAP target (type 13). This branch is reached only
                                    // with impersonation on: without it the outer test requires
                                    // type 11 or 23, and the branch above is taken instead. The
                                    // account mapping is the same prefix match, and a "..." target
                                    // skips the folder here too.
                                    try
                                    {
                                        for (int iAccount = 0; iAccount < strAccountsSelected.Count; iAccount++)
                                        {
                                            try
                                            {
                                                if (strOffice365UserName.IndexOf(strAccountsSelected[iAccount], 0, strOffice365UserName.Length, StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    strTargetUserName = strTargetAccountsSelected[iAccount];
                                                    break;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        if (strTargetUserName != "...")
                                        {
                                            try
                                            {
                                                // Connection and folder set-up for a target account
                                                // run only when the account differs from the last
                                                // one that was set up successfully.
                                                if (strTargetUserName != strLastTargetUserName)
                                                {
                                                    if (strTargetUserName.Length > 0)
                                                    {
                                                        try
                                                        {
                                                            // Only the source name is logged before the
                                                            // connection attempt; the target account is logged
                                                            // after the login has succeeded.
                                                            string strLogInfo = "Source User Name" + " : " + strOffice365UserName;
                                                            WriteLog(strLogInfo);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            // The mapped account must appear in
                                                            // strBatchEmailIDTargets, and its password is taken
                                                            // from strBatchPasswordsTargets at the same index.
                                                            // Both go into the strMailUserNameTarget and
                                                            // strMailPasswordTarget fields, which the reconnect
                                                            // code for Chilkat and MailBee later reuses. An
                                                            // account without an entry skips the folder.
                                                            bool blFoundTargetCredentials = false;
                                                            for (int i = 0; i < strBatchEmailIDTargets.Count; i++)
                                                            {

                                                                if (strTargetUserName == strBatchEmailIDTargets[i])
                                                                {
                                                                    blFoundTargetCredentials = true;
                                                                    strMailUserNameTarget = strBatchEmailIDTargets[i];
                                                                    strMailPasswordTarget = strBatchPasswordsTargets[i];
                                                                    break;
                                                                }
                                                            }
                                                            if (!blFoundTargetCredentials)
                                                            {
                                                                continue;
                                                            }

                                                            // CreateIMAPConnection gets the three clients by ref
                                                            // and may replace them. A false result is logged
                                                            // with the target name, and the folder is skipped.
                                                            if (!CreateIMAPConnection(ref clientImapTargetChilkat, ref clientImapTarget, ref clientImapTargetX))
                                                            {
                                                                try
                                                                {
                                                                    string strLogIncomplete = "Some Error encountered while checking User name && Password " + strTargetUserName + " Email Account.";
                                                                    WriteLog(strLogIncomplete);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                                continue;
                                                            }
                                                            try
                                                            {
                                                                string strLogInfo = "Target Email Account" + " : " + strMailUserNameTarget;
                                                                WriteLog(strLogInfo);
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            // CreateIMAPFolders runs with the new connections
                                                            // once per newly connected account, before any
                                                            // folder path of that account is built below.
                                                            CreateIMAPFolders(clientImapTargetChilkat, clientImapTarget, clientImapTargetX);
                                                        }
                                                        catch (Exception E)
                                                        {
                                                            // An exception during the switch is shown in a
                                                            // warning box that waits for the user's OK, and
                                                            // continue then skips only this folder.
                                                            MessageBoxButtons button = MessageBoxButtons.OK;
                                                            string strError = "Some Error encountered while checking User name && Password " + strTargetUserName + " user." + "\r\n" + E.Message + ".";
                                                            MessageBox.Show(strError, strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                                            continue;
                                                        }
                                                    }
                                                    // strLastTargetUserName is updated only after setup
                                                    // succeeds. If setup fails, the next folder of the
                                                    // same account tries the connection again.
                                                    strLastTargetUserName = strTargetUserName;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                            continue;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // Per-folder reset: the PST cursor and the target path return to their
                            // starting values, so every entry builds its target from the same
                            // base, whatever the previous entry descended into.
                            string strSourceFolderPath = ListSelectedPath[iPosition];
                            folderInfo_Write = folderInfo_Root;
                            folderPath = folderPath_Base;
                            strCurrentFolder = strSourceFolderPath;
                            // Label for the progress display: every " (...)" group is cut out, so
                            // "Inbox (12)\Old (3)" becomes "Inbox\Old". The loop stops when no "
                            // (" is left, or when a " (" has no later ")".
                            string strFolderDisplayName = strCurrentFolder;
                            try
                            {
                                while (true)
                                {
                                    int startIndex = strFolderDisplayName.IndexOf(" (", 0);
                                    if (startIndex == -1)
                                        break;
                                    int endIndex = strFolderDisplayName.IndexOf(')', startIndex);
                                    if (endIndex != -1)
                                        strFolderDisplayName = strFolderDisplayName.Remove(startIndex, endIndex - startIndex + 1);
                                    else
                                        break;
                                }
                            }
                            catch
                            {
                            }
                            // Long labels keep only their last 40 characters behind "...". A
                            // 50-character name loses its first 10 characters and is shown as 43
                            // characters.
                            if (strFolderDisplayName.Length > 40)
                            {
                                strFolderDisplayName = strFolderDisplayName.Remove(0, strFolderDisplayName.Length - 40);
                                strFolderDisplayName = "..." + strFolderDisplayName;
                            }
                            CurrentFolderName = strFolderDisplayName;
                            MessageStatus(-3);

                            // With both selective-folder options set, only folders whose name ends
                            // with "sent items" or "sent" (ignoring case) go on. The name is the
                            // path up to its last " (". A path without one makes Substring throw,
                            // and the whole path is tested instead. Example: "user1\Sent Items
                            // (40)" is kept, and "user1\Inbox (5)" is skipped.
                            if (checkBoxSelectiveFolders.Checked && checkBoxExportSentFolder.Checked)
                            {
                                string strSourceFolderName = string.Empty;
                                try
                                {
                                    strSourceFolderName = strSourceFolderPath.Substring(0, strSourceFolderPath.LastIndexOf(" ("));
                                }
                                catch
                                {
                                    strSourceFolderName = strSourceFolderPath;
                                }
                                if (!strSourceFolderName.ToLower().EndsWith("sent items") && !strSourceFolderName.ToLower().EndsWith("sent"))
                                    continue;
                            }

                            // The folder's EWS URI comes from ListSelectedTags at the same
                            // position. All later listing, deleting and appending for this folder
                            // uses it.
                            strSourceFolderUri = ListSelectedTags[iPosition];
                            // Quick mode removes the whole source folder with one DeleteFolder
                            // call, logs its cleaned path and moves on without listing items. An
                            // empty URI skips the entry. If DeleteFolder throws, one item is
                            // listed: an empty folder is skipped, and otherwise the folder falls
                            // through to the item-by-item handling below.
                            if (checkBoxQuickMode.Checked)
                            {
                                if (blStop)
                                    break;
                                try
                                {
                                    if (strSourceFolderUri.Length == 0)
                                        continue;
                                    clientSource.DeleteFolder(strSourceFolderUri, true);
                                    strCurrentFolder = ListSelectedPath[iPosition];
                                    try
                                    {
                                        while (true)
                                        {
                                            // The log shows the path without its " (...)" groups,
                                            // e.g. "user1\Inbox (5)" is logged as "user1\Inbox".
                                            int iStartIndex = strCurrentFolder.IndexOf(" (");
                                            if (iStartIndex != -1)
                                            {
                                                int iEnd = strCurrentFolder.IndexOf(')');
                                                if (iEnd != -1)
                                                {
                                                    strCurrentFolder = strCurrentFolder.Remove(iStartIndex, iEnd + 1 - iStartIndex);
                                                    continue;
                                                }
                                                else
                                                    break;
                                            }
                                            else
                                                break;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // A folder removed in quick mode logs only its path; the
                                    // per-folder item summary at the end is not written for it.
                                    string strLogInfo = "Folder Path : " + strCurrentFolder;
                                    WriteLog(strLogInfo);
                                    continue;
                                }
                                catch (Exception)
                                {
                                    messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, 1);
                                    if (messagesPage.Items.Count == 0)
                                        continue;
                                }
                            }

                            // First page of up to 30 items. The item loops work on exchMessages
                            // and ask messagesPage for the next page.
                            messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, iPageSize);
                            exchMessages = messagesPage.Items;

                            // The kind of the folder is judged from its first item only. A URI
                            // found in uriCalendarList, uriContactsList or uriTaskList, or a
                            // matching MessageInfoType, marks the whole folder. In an empty folder
                            // exchMessages[0] throws and the exception is caught, so the folder is
                            // handled as a mail folder.
                            blCalendar = false;
                            blContacts = false;
                            blTasks = false;
                            try
                            {
                                int iCalendarPos = Array.IndexOf(uriCalendarList, exchMessages[0].UniqueUri);
                                if (iCalendarPos > -1)
                                    blCalendar = true;
                                if (exchMessages[0].MessageInfoType == MessageInfoType.Appointment)
                                    blCalendar = true;
                            }
                            catch
                            {
                            }

                            try
                            {
                                int iContactPos = Array.IndexOf(uriContactsList, exchMessages[0].UniqueUri);
                                if (iContactPos > -1)
                                    blContacts = true;

                                if (exchMessages[0].MessageInfoType == MessageInfoType.Contact)
                                    blContacts = true;
                            }
                            catch
                            {
                            }

                            try
                            {
                                int iTaskPos = Array.IndexOf(uriTaskList, exchMessages[0].UniqueUri);
                                if (iTaskPos > -1)
                                    blTasks = true;

                                if (exchMessages[0].MessageInfoType == MessageInfoType.Task)
                                    blTasks = true;
                            }
                            catch
                            {
                            }

                            string[] strFolderParts = { strCurrentFolder };
                            string strFolderName = string.Concat(strFolderParts);
                            string strOffice365FolderPath = strSourceFolderPath;

                            // The first path level (the mailbox) is dropped for per-user PSTs,
                            // whenever admin mode is off, and with impersonation plus
                            // default-folder mapping. Because && binds tighter than ||, the first
                            // three tests form one group. Example: "user1\Inbox (5)" becomes
                            // "Inbox (5)". A path with no backslash is only the mailbox itself,
                            // and continue skips it.
                            if (blOffice365Admin && checkBoxPST.Checked && iSavingType == 0 || (blOffice365Admin == false || (checkBoxOffice365Impersonation.Checked && checkBoxCloudDefaultFoldersSave.Checked)))
                            {
                                int iTokenIndex = strOffice365FolderPath.IndexOf('\\');
                                if (iTokenIndex != -1)
                                    strOffice365FolderPath = strOffice365FolderPath.Remove(0, iTokenIndex + 1);
                                else
                                    continue;
                                // strCurrentFolder loses the same first level. The EWS target path
                                // for types 11 and 23 is built from it later.
                                iTokenIndex = strCurrentFolder.IndexOf('\\');
                                if (iTokenIndex != -1)
                                    strCurrentFolder = strCurrentFolder.Remove(0, iTokenIndex + 1);
                                else
                                    continue;
                            }

                            // iIndex starts at 1 so that each level-walking loop below runs at
                            // least once. Every loop takes the text before the next backslash as
                            // one level and ends once IndexOf returns -1.
                            int iIndex = 1;
                            // PST target (type 0): each level is found or created under
                            // folderInfo_Write, which then moves down to it. Example: "Inbox
                            // (5)\Projects (2)" first finds or creates "Inbox" under the current
                            // folder, then "Projects" under that Inbox.
                            if (iSavingType == 0)
                                while (iIndex != -1)
                                {
                                    iIndex = strOffice365FolderPath.IndexOf('\\');
                                    if (iIndex != -1)
                                    {
                                        string str = strOffice365FolderPath.Substring(0, iIndex);
                                        try
                                        {
                                            // Only the last " (" is cut, so "Mail (old) (7)" keeps
                                            // "Mail (old)". A level without " (" makes Substring
                                            // throw, and the name stays as it is.
                                            str = str.Substring(0, str.LastIndexOf(" ("));
                                        }
                                        catch
                                        {
                                        }
                                        string strLocalizedName = string.Empty;
                                        if (checkBoxLanguage.Checked)
                                            strLocalizedName = ReturnLanguageText(ref str);
                                        // strActualName keeps the untranslated name for the kind
                                        // tests below. str becomes the localized name that the PST
                                        // folder is given, whenever ReturnLanguageText returns
                                        // one.
                                        string strActualName = str;
                                        if (strLocalizedName.Length > 0)
                                            str = strLocalizedName;
                                        // An existing subfolder with that name is reused, so
                                        // entries that share parent levels are merged under one
                                        // PST folder rather than duplicated.
                                        Aspose.Email.Storage.Pst.FolderInfo folderInfo_Check = folderInfo_Write.GetSubFolder(str, true);
                                        if (folderInfo_Check == null)
                                        {
                                            // The container class follows the untranslated name's
                                            // ending, tested in this order: notes, tasks (or a
                                            // task folder), inbox, deleted items, drafts, sent
                                            // items or sent, outbox, calendar, contacts. The
                                            // folder-wide flags also apply to parent levels
                                            // created on the way, so in a task folder's path a new
                                            // "Inbox" level becomes IPF.Task. Calendar and
                                            // contacts classes are not given to a level named
                                            // exactly "Office365".
                                            if (strActualName.ToLower().EndsWith("notes"))
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.StickyNote");
                                            else if (strActualName.ToLower().EndsWith("tasks") || blTasks)
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Task");
                                            else if (strActualName.ToLower().EndsWith("inbox"))
                                            {
                                                // At the PST root the standard folders are made with
                                                // CreatePredefinedFolder. If that throws, an
                                                // ordinary subfolder with class "IPF.Inbox" is added
                                                // instead. Below the root these names get an
                                                // ordinary "IPF.Inbox" subfolder.
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(str, Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("deleted items"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(str, Aspose.Email.Storage.Pst.StandardIpmFolder.DeletedItems);
                                                    }
                                                    catch
                                                    {
                                                        // For deleted items the fallback fetches the store's
                                                        // existing predefined folder instead of adding
                                                        // another one.
                                                        folderInfo_Write = objPersStorage.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.DeletedItems);
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("drafts"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(str, Aspose.Email.Storage.Pst.StandardIpmFolder.Drafts);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("sent items") || strActualName.ToLower().EndsWith("sent"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(str, Aspose.Email.Storage.Pst.StandardIpmFolder.SentItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("outbox"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(str, Aspose.Email.Storage.Pst.StandardIpmFolder.Outbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                                    }
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Inbox");
                                            }
                                            else if ((strActualName.ToLower().EndsWith("calendar") || blCalendar) && str != "Office365")
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Appointment");
                                            else if ((strActualName.ToLower().EndsWith("contacts") || blContacts) && str != "Office365")
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(str, "IPF.Contact");
                                            else
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(str);
                                        }
                                        else
                                            folderInfo_Write = folderInfo_Check;
                                        // The handled level and its backslash are removed, so
                                        // "Inbox (5)\Projects (2)" leaves "Projects (2)" for the
                                        // next pass.
                                        strOffice365FolderPath = strOffice365FolderPath.Remove(0, iIndex + 1);
                                    }
                                    else
                                    {
                                        // Last level: the same suffix cut, translation and reuse
                                        // of an existing folder as above, and every path through
                                        // this block ends the loop with break.
                                        try
                                        {
                                            strOffice365FolderPath = strOffice365FolderPath.Substring(0, strOffice365FolderPath.LastIndexOf(" ("));
                                        }
                                        catch
                                        {
                                        }
                                        string strLocalizedName = string.Empty;
                                        if (checkBoxLanguage.Checked)
                                            strLocalizedName = ReturnLanguageText(ref strOffice365FolderPath);
                                        string strActualName = strOffice365FolderPath;
                                        if (strLocalizedName.Length > 0)
                                            strOffice365FolderPath = strLocalizedName;
                                        Aspose.Email.Storage.Pst.FolderInfo folderInfo_Check = folderInfo_Write.GetSubFolder(strOffice365FolderPath, true);
                                        if (folderInfo_Check == null)
                                        {
                                            // The class tests match those of the intermediate
                                            // levels, except that calendar and contacts have no
                                            // "Office365" exclusion here.
                                            if (strActualName.ToLower().EndsWith("notes"))
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.StickyNote");
                                                break;
                                            }
                                            else if (strActualName.ToLower().EndsWith("tasks") || blTasks)
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Task");
                                                break;
                                            }
                                            else if (strActualName.ToLower().EndsWith("inbox"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strOffice365FolderPath, Aspose.Email.Storage.Pst.StandardIpmFolder.Inbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                                    }
                                                    break;
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("deleted items"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strOffice365FolderPath, Aspose.Email.Storage.Pst.StandardIpmFolder.DeletedItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = objPersStorage.GetPredefinedFolder(Aspose.Email.Storage.Pst.StandardIpmFolder.DeletedItems);
                                                    }
                                                    break;
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("drafts"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strOffice365FolderPath, Aspose.Email.Storage.Pst.StandardIpmFolder.Drafts);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                                    }
                                                    break;
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("sent items") || strActualName.ToLower().EndsWith("sent"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strOffice365FolderPath, Aspose.Email.Storage.Pst.StandardIpmFolder.SentItems);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                                    }
                                                    break;
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("outbox"))
                                            {
                                                if (folderInfo_Write == objPersStorage.RootFolder)
                                                {
                                                    try
                                                    {
                                                        folderInfo_Write = objPersStorage.CreatePredefinedFolder(strOffice365FolderPath, Aspose.Email.Storage.Pst.StandardIpmFolder.Outbox);
                                                    }
                                                    catch
                                                    {
                                                        folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                                    }
                                                    break;
                                                }
                                                else
                                                    folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Inbox");
                                            }
                                            else if (strActualName.ToLower().EndsWith("calendar") || blCalendar)
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Appointment");
                                                break;
                                            }
                                            else if (strActualName.ToLower().EndsWith("contacts") || blContacts)
                                            {
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath, "IPF.Contact");
                                                break;
                                            }
                                            else
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(strOffice365FolderPath);
                                            break;
                                        }
                                        else
                                            folderInfo_Write = folderInfo_Check;
                                        break;
                                    }
                                }
                            else if (iSavingType == 13 && !blContacts && !blCalendar && !blTasks)
                            {
                                // Rediffmail target: the hierarchy is flattened into one mailbox
                                // named after the last level only, joined to folderPath with "_".
                                // The loop below throws away the intermediate levels.
                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                                {
                                    try
                                    {
                                        while (iIndex != -1)
                                        {
                                            iIndex = strOffice365FolderPath.IndexOf('\\');
                                            if (iIndex == -1)
                                                break;
                                            else
                                                strOffice365FolderPath = strOffice365FolderPath.Remove(0, iIndex + 1);
                                        }

                                        try
                                        {
                                            strOffice365FolderPath = strOffice365FolderPath.Substring(0, strOffice365FolderPath.LastIndexOf(" ("));
                                        }
                                        catch
                                        {
                                        }
                                        strOffice365FolderPath = strOffice365FolderPath.Trim();
                                        // In flat mode "." separates levels on the server, so dots
                                        // inside a name become "_".
                                        if (blFlatFolderHierarchy)
                                            strOffice365FolderPath = strOffice365FolderPath.Replace('.', '_');
                                        string strLocalizedName = string.Empty;
                                        if (checkBoxLanguage.Checked)
                                            strLocalizedName = ReturnLanguageText(ref strOffice365FolderPath);
                                        if (strLocalizedName.Length > 0)
                                            strOffice365FolderPath = strLocalizedName;
                                        string strNextLevel = string.Empty;
                                        // The listed characters (/, -, space, ., @, ?, ^, <, >, =)
                                        // become "_", and the result is cut to 20 characters.
                                        // Example: base "Backup" and last level "Old Mail Archive
                                        // Copy" give "Backup_Old_Mail_Archive_Copy", which is cut
                                        // to "Backup_Old_Mail_Arch".
                                        if (folderPath.Length == 0)
                                            folderPath = strOffice365FolderPath;
                                        else folderPath = folderPath + '_' + strOffice365FolderPath;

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
                                        if (folderPath.Length > 20)
                                            folderPath = folderPath.Remove(20, folderPath.Length - 20);

                                        folderPath = folderPath.Trim();

                                        // The mailbox is created through the client in use:
                                        // Chilkat when checkBoxChilkatSave is set, ImapClient for
                                        // writing method 0, or MailBee otherwise, after
                                        // DownloadFolders finds no folder of that name. Any error
                                        // is swallowed.
                                        if (checkBoxChilkatSave.Checked)
                                            clientImapTargetChilkat.CreateMailbox(folderPath);
                                        else if (iWritingMethod == 0)
                                            clientImapTarget.CreateFolder(folderPath);
                                        else
                                        {
                                            MailBee.ImapMail.FolderCollection folderColl = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                            if (folderColl.Count == 0)
                                                clientImapTargetX.CreateFolder(folderPath);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                else if (checkBoxChilkatSave.Checked)
                                    while (iIndex != -1)
                                    {
                                        // Chilkat target: levels are created one at a time, each
                                        // nested under the previous one. folderPath moves down a
                                        // level whether the mailbox was found, created or failed.
                                        iIndex = strOffice365FolderPath.IndexOf('\\');
                                        if (iIndex != -1)
                                        {
                                            string str = strOffice365FolderPath.Substring(0, iIndex);
                                            // Text from the first "!" onward is dropped before the
                                            // " (" suffix is cut, so "Archive!2 (4)" becomes
                                            // "Archive".
                                            int iExclamationPos = str.IndexOf('!', 0);
                                            if (iExclamationPos != -1)
                                                str = str.Remove(iExclamationPos, str.Length - iExclamationPos);
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            // With default-folder mapping on a Gmail or G Suite
                                            // target, sent folders are redirected to "[Gmail]/Sent
                                            // Mail". "Sent Mail" is tested before "Sent Items" and
                                            // plain "Sent", so "Sent Mail" turns into
                                            // "[Gmail]/Sent Mail" and not "[Gmail]/Sent Mail
                                            // Mail".
                                            if (checkBoxCloudDefaultFoldersSave.Checked)
                                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                    if (str.IndexOf("Sent Mail", 0) != -1)
                                                        str = str.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent Items", 0) != -1)
                                                        str = str.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent", 0) != -1)
                                                        str = str.Replace("Sent", "[Gmail]/Sent Mail");
                                            if (blFlatFolderHierarchy)
                                                str = str.Replace('.', '_');
                                            string strLocalizedName = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLocalizedName = ReturnLanguageText(ref str);
                                            if (strLocalizedName.Length > 0)
                                                str = strLocalizedName;

                                            string strNextLevel = string.Empty;

                                            // Separator between levels: none for the first level,
                                            // "." in flat mode, a backslash for
                                            // OutputSaveType.IBM, and "/" otherwise. Example:
                                            // folderPath "Backup" and level "Inbox" give
                                            // "Backup/Inbox", or "Backup.Inbox" in flat mode.
                                            if (folderPath.Length == 0)
                                                strNextLevel = str;
                                            else
                                            if (blFlatFolderHierarchy)
                                                strNextLevel = "." + str;
                                            else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                strNextLevel = "\\" + str;
                                            else
                                                strNextLevel = "/" + str;
                                            try
                                            {
                                                // Existence check: ListMailboxes returns the names
                                                // under the planned path. Each name is split on the
                                                // server's separator character, rejoined with "." or
                                                // "/", and compared, ignoring case, with the parent
                                                // path plus "/" plus the level. Any match counts as
                                                // existing.
                                                Chilkat.Mailboxes folderColl = clientImapTargetChilkat.ListMailboxes(folderPath + strNextLevel, "*");
                                                bool blFolderExists = false;
                                                if (folderColl.Count > 0)
                                                {
                                                    try
                                                    {
                                                        char[] chSeparators = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                        for (int iMailbox = 0; iMailbox < folderColl.Count; iMailbox++)
                                                        {
                                                            try
                                                            {
                                                                string[] strMailboxParts = folderColl.GetName(iMailbox).Split(chSeparators);
                                                                string strMailboxPath = strMailboxParts[0];
                                                                for (int iPart = 1; iPart < strMailboxParts.Length; iPart++)
                                                                    if (blFlatFolderHierarchy)
                                                                        strMailboxPath = strMailboxPath + "." + strMailboxParts[iPart];
                                                                    else
                                                                        strMailboxPath = strMailboxPath + "/" + strMailboxParts[iPart];
                                                                if (string.Compare(strMailboxPath, folderPath + "/" + str, true) == 0)
                                                                {
                                                                    blFolderExists = true;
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
                                                // A missing mailbox is created at the planned path.
                                                // If CreateMailbox returns false, a second name is
                                                // built from the parent path ("INBOX." in flat mode,
                                                // "_" otherwise), checked the same way and created
                                                // if absent. folderPath then holds whichever name
                                                // was tried last.
                                                if (!blFolderExists)
                                                {
                                                    string strParentPath = folderPath;
                                                    folderPath = folderPath + strNextLevel;
                                                    try
                                                    {
                                                        folderPath = folderPath.Trim();
                                                        if (!clientImapTargetChilkat.CreateMailbox(folderPath))
                                                        {
                                                            try
                                                            {
                                                                folderPath = strParentPath;
                                                                if (blFlatFolderHierarchy)
                                                                    folderPath = folderPath + "INBOX." + str;
                                                                else
                                                                    folderPath = folderPath + '_' + str;
                                                                folderPath = folderPath.Trim();
                                                                folderColl = clientImapTargetChilkat.ListMailboxes(folderPath, "*");
                                                                blFolderExists = false;
                                                                if (folderColl.Count > 0)
                                                                {
                                                                    try
                                                                    {
                                                                        char[] chSeparators = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                                        for (int iMailbox = 0; iMailbox < folderColl.Count; iMailbox++)
                                                                        {
                                                                            try
                                                                            {
                                                                                string[] strMailboxParts = folderColl.GetName(iMailbox).Split(chSeparators);
                                                                                string strMailboxPath = strMailboxParts[0];
                                                                                for (int iPart = 1; iPart < strMailboxParts.Length; iPart++)
                                                                                    if (blFlatFolderHierarchy)
                                                                                        strMailboxPath = strMailboxPath + "." + strMailboxParts[iPart];
                                                                                    else
                                                                                        strMailboxPath = strMailboxPath + "/" + strMailboxParts[iPart];
                                                                                if (string.Compare(strMailboxPath, folderPath, true) == 0)
                                                                                {
                                                                                    blFolderExists = true;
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
                                                                if (!blFolderExists)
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
                                                    folderPath = folderPath + strNextLevel;
                                            }
                                            catch
                                            {
                                                // When the mailbox already exists, or when listing
                                                // throws, folderPath still moves down one level, so
                                                // deeper levels nest under the intended name.
                                                folderPath = folderPath + strNextLevel;
                                            }
                                            // The handled level is removed from the remaining
                                            // source path before the next pass.
                                            strOffice365FolderPath = strOffice365FolderPath.Remove(0, iIndex + 1);
                                        }
                                        else
                                        {
                                            // Last level: the same cleanup, Gmail mapping,
                                            // translation and existence check as for intermediate
                                            // levels. Here the whole planned path is compared, and
                                            // a third attempt follows if both creates fail.
                                            int iExclamationPos = strOffice365FolderPath.IndexOf('!', 0);
                                            if (iExclamationPos != -1)
                                                strOffice365FolderPath = strOffice365FolderPath.Remove(iExclamationPos, strOffice365FolderPath.Length - iExclamationPos);
                                            string str = strOffice365FolderPath;
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            if (checkBoxCloudDefaultFoldersSave.Checked)
                                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                    if (str.IndexOf("Sent Mail", 0) != -1)
                                                        str = str.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent Items", 0) != -1)
                                                        str = str.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent", 0) != -1)
                                                        str = str.Replace("Sent", "[Gmail]/Sent Mail");
                                            if (blFlatFolderHierarchy)
                                                str = str.Replace('.', '_');
                                            string strLocalizedName = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLocalizedName = ReturnLanguageText(ref str);
                                            if (strLocalizedName.Length > 0)
                                                str = strLocalizedName;

                                            string strNextLevel = string.Empty;

                                            if (folderPath.Length == 0)
                                                strNextLevel = str;
                                            else
                                            if (blFlatFolderHierarchy)
                                                strNextLevel = "." + str;
                                            else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                strNextLevel = "\\" + str;
                                            else
                                                strNextLevel = "/" + str;
                                            try
                                            {
                                                Chilkat.Mailboxes folderColl = clientImapTargetChilkat.ListMailboxes(folderPath + strNextLevel, "*");
                                                bool blFolderExists = false;
                                                if (folderColl.Count > 0)
                                                {
                                                    try
                                                    {
                                                        char[] chSeparators = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                        for (int iMailbox = 0; iMailbox < folderColl.Count; iMailbox++)
                                                        {
                                                            try
                                                            {
                                                                string[] strMailboxParts = folderColl.GetName(iMailbox).Split(chSeparators);
                                                                string strMailboxPath = strMailboxParts[0];
                                                                for (int iPart = 1; iPart < strMailboxParts.Length; iPart++)
                                                                    if (blFlatFolderHierarchy)
                                                                        strMailboxPath = strMailboxPath + "." + strMailboxParts[iPart];
                                                                    else
                                                                        strMailboxPath = strMailboxPath + "/" + strMailboxParts[iPart];
                                                                string[] strPlannedPathParts = { folderPath + strNextLevel };
                                                                if (string.Compare(strMailboxPath, string.Concat(strPlannedPathParts), true) == 0)
                                                                {
                                                                    blFolderExists = true;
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
                                                if (!blFolderExists)
                                                {
                                                    string strParentPath = folderPath;
                                                    folderPath = folderPath + strNextLevel;
                                                    try
                                                    {
                                                        folderPath = folderPath.Trim();
                                                        if (!clientImapTargetChilkat.CreateMailbox(folderPath))
                                                        {
                                                            try
                                                            {
                                                                folderPath = strParentPath;
                                                                if (blFlatFolderHierarchy)
                                                                    folderPath = folderPath + "INBOX." + str;
                                                                else
                                                                    folderPath = folderPath + '_' + str;
                                                                folderPath = folderPath.Trim();
                                                                folderColl = clientImapTargetChilkat.ListMailboxes(folderPath, "*");
                                                                blFolderExists = false;
                                                                if (folderColl.Count > 0)
                                                                {
                                                                    try
                                                                    {
                                                                        char[] chSeparators = clientImapTargetChilkat.SeparatorChar.ToCharArray();
                                                                        for (int iMailbox = 0; iMailbox < folderColl.Count; iMailbox++)
                                                                        {
                                                                            try
                                                                            {
                                                                                string[] strMailboxParts = folderColl.GetName(iMailbox).Split(chSeparators);
                                                                                string strMailboxPath = strMailboxParts[0];
                                                                                for (int iPart = 1; iPart < strMailboxParts.Length; iPart++)
                                                                                    if (blFlatFolderHierarchy)
                                                                                        strMailboxPath = strMailboxPath + "." + strMailboxParts[iPart];
                                                                                    else
                                                                                        strMailboxPath = strMailboxPath + "/" + strMailboxParts[iPart];
                                                                                if (string.Compare(strMailboxPath, folderPath, true) == 0)
                                                                                {
                                                                                    blFolderExists = true;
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
                                                                if (!blFolderExists)
                                                                    if (!clientImapTargetChilkat.CreateMailbox(folderPath))
                                                                    {
                                                                        // Third attempt: the Chilkat session is dropped and
                                                                        // logged in again with strHostTarget and the stored
                                                                        // target credentials, and the path is then flattened
                                                                        // under the base. Example: base "Backup" and
                                                                        // "Backup/Inbox/Projects_Old" become
                                                                        // "Backup_Inbox_Projects_Old". Removing the base and
                                                                        // the first character leaves "Inbox_Projects_Old",
                                                                        // and the final name is "Backup/Inbox_Projects_Old".
                                                                        try
                                                                        {
                                                                            clientImapTargetChilkat.Disconnect();
                                                                        }
                                                                        catch
                                                                        {
                                                                        }
                                                                        try
                                                                        {

                                                                            if (clientImapTargetChilkat.Connect(strHostTarget))
                                                                                clientImapTargetChilkat.Login(strMailUserNameTarget, strMailPasswordTarget);
                                                                        }
                                                                        catch
                                                                        {
                                                                        }

                                                                        folderPath = folderPath.Replace("/", "_");
                                                                        folderPath = folderPath.Replace(folderPath_Base, "");
                                                                        folderPath = folderPath.Remove(0, 1);
                                                                        folderPath = folderPath_Base + "/" + folderPath;
                                                                        bool blCreated = clientImapTargetChilkat.CreateMailbox(folderPath);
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
                                                    folderPath = folderPath + strNextLevel;
                                            }
                                            catch
                                            {
                                                folderPath = folderPath + strNextLevel;
                                            }
                                            // The last level has been handled, so the walk ends
                                            // here.
                                            break;
                                        }
                                    }
                                else
                                {
                                    // ImapClient or MailBee target. For MailBee a dropped
                                    // connection is replaced, before any folder is touched, by a
                                    // new client logged in with strHostTarget, iPortNoTarget and
                                    // the stored target credentials.
                                    if (iWritingMethod == 1)
                                        try
                                        {
                                            if (!clientImapTargetX.IsConnected)
                                            {
                                                try
                                                {
                                                    clientImapTargetX = new MailBee.ImapMail.Imap();
                                                    if (clientImapTargetX.Connect(strHostTarget, iPortNoTarget))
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
                                    while (iIndex != -1)
                                    {
                                        iIndex = strOffice365FolderPath.IndexOf('\\');
                                        if (iIndex != -1)
                                        {
                                            string str = strOffice365FolderPath.Substring(0, iIndex);
                                            int iExclamationPos = str.IndexOf('!', 0);
                                            if (iExclamationPos != -1)
                                                str = str.Remove(iExclamationPos, str.Length - iExclamationPos);
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            // Same Gmail sent-folder mapping, flat-mode dot
                                            // replacement and translation as in the Chilkat walk,
                                            // followed by the same choice of separator.
                                            if (checkBoxCloudDefaultFoldersSave.Checked)
                                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                    if (str.IndexOf("Sent Mail", 0) != -1)
                                                        str = str.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent Items", 0) != -1)
                                                        str = str.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent", 0) != -1)
                                                        str = str.Replace("Sent", "[Gmail]/Sent Mail");
                                            if (blFlatFolderHierarchy)
                                                str = str.Replace('.', '_');
                                            string strLocalizedName = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLocalizedName = ReturnLanguageText(ref str);
                                            if (strLocalizedName.Length > 0)
                                                str = strLocalizedName;

                                            string strNextLevel = string.Empty;

                                            if (folderPath.Length == 0)
                                                strNextLevel = str;
                                            else
                                            if (blFlatFolderHierarchy)
                                                strNextLevel = "." + str;
                                            else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                strNextLevel = "\\" + str;
                                            else
                                                strNextLevel = "/" + str;
                                            try
                                            {
                                                // ImapClient path: a level is created only when
                                                // ExistFolder reports it missing, and folderPath
                                                // moves down one level in every case.
                                                if (iWritingMethod == 0)
                                                {
                                                    if (!clientImapTarget.ExistFolder(folderPath + strNextLevel))
                                                    {
                                                        folderPath = folderPath + strNextLevel;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTarget.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception E)
                                                        {
                                                            // A server that asks for an "INBOX." prefix switches
                                                            // the run to flat mode. blFlatFolderHierarchy is a
                                                            // field, so it stays set for all later levels and
                                                            // folders, which then join with ".". The current
                                                            // name is retried once with the prefix, so "Inbox"
                                                            // becomes "INBOX.Inbox".
                                                            if (checkBoxCloudDefaultFoldersSave.Checked && E.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                if (!clientImapTarget.ExistFolder(folderPath))
                                                                    clientImapTarget.CreateFolder(folderPath);
                                                            }
                                                        }
                                                    }
                                                    else
                                                        folderPath = folderPath + strNextLevel;
                                                }
                                                else
                                                {

                                                    // MailBee path: a DownloadFolders call filtered on
                                                    // the planned name that returns no folders means the
                                                    // folder is missing.
                                                    MailBee.ImapMail.FolderCollection folderColl = clientImapTargetX.DownloadFolders(false, null, folderPath + strNextLevel);
                                                    if (folderColl.Count == 0)
                                                    {
                                                        folderPath = folderPath + strNextLevel;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTargetX.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception E)
                                                        {
                                                            if (checkBoxCloudDefaultFoldersSave.Checked && E.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                // For MailBee the prefixed name is checked again
                                                                // with DownloadFolders before it is created.
                                                                folderColl = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                if (folderColl.Count == 0)
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                            }
                                                            // Two more server messages get one retry each.
                                                            // "allow no subfolder" turns every "/" in the path
                                                            // into "_", and "invalid characters" turns "+" into
                                                            // "_". These tests run after the INBOX test, so one
                                                            // error message can lead to more than one retry.
                                                            if (E.Message.IndexOf("allow no subfolder", 0, StringComparison.OrdinalIgnoreCase) != -1)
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
                                                            if (E.Message.IndexOf("Folder name contained invalid characters or is only spaces", 0, StringComparison.OrdinalIgnoreCase) != -1)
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
                                                        folderPath = folderPath + strNextLevel;
                                                }
                                            }
                                            catch
                                            {
                                                // Any failure still moves folderPath down one level,
                                                // so the following levels keep their place in the
                                                // path.
                                                folderPath = folderPath + strNextLevel;
                                            }
                                            strOffice365FolderPath = strOffice365FolderPath.Remove(0, iIndex + 1);
                                        }
                                        else
                                        {
                                            // Last level: the same cleanup and creation as the
                                            // intermediate levels, and only the way the loop ends
                                            // differs.
                                            int iExclamationPos = strOffice365FolderPath.IndexOf('!', 0);
                                            if (iExclamationPos != -1)
                                                strOffice365FolderPath = strOffice365FolderPath.Remove(iExclamationPos, strOffice365FolderPath.Length - iExclamationPos);
                                            string str = strOffice365FolderPath;
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            if (checkBoxCloudDefaultFoldersSave.Checked)
                                                if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail || iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                                                    if (str.IndexOf("Sent Mail", 0) != -1)
                                                        str = str.Replace("Sent Mail", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent Items", 0) != -1)
                                                        str = str.Replace("Sent Items", "[Gmail]/Sent Mail");
                                                    else if (str.IndexOf("Sent", 0) != -1)
                                                        str = str.Replace("Sent", "[Gmail]/Sent Mail");
                                            if (blFlatFolderHierarchy)
                                                str = str.Replace('.', '_');
                                            string strLocalizedName = string.Empty;
                                            if (checkBoxLanguage.Checked)
                                                strLocalizedName = ReturnLanguageText(ref str);
                                            if (strLocalizedName.Length > 0)
                                                str = strLocalizedName;

                                            string strNextLevel = string.Empty;

                                            if (folderPath.Length == 0)
                                                strNextLevel = str;
                                            else
                                            if (blFlatFolderHierarchy)
                                                strNextLevel = "." + str;
                                            else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                                                strNextLevel = "\\" + str;
                                            else
                                                strNextLevel = "/" + str;
                                            try
                                            {
                                                if (iWritingMethod == 0)
                                                {
                                                    if (!clientImapTarget.ExistFolder(folderPath + strNextLevel))
                                                    {
                                                        folderPath = folderPath + strNextLevel;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTarget.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception E)
                                                        {
                                                            if (checkBoxCloudDefaultFoldersSave.Checked && E.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                if (!clientImapTarget.ExistFolder(folderPath))
                                                                    clientImapTarget.CreateFolder(folderPath);
                                                            }

                                                        }
                                                    }
                                                    else
                                                        folderPath = folderPath + strNextLevel;
                                                }
                                                else
                                                {

                                                    MailBee.ImapMail.FolderCollection folderColl = clientImapTargetX.DownloadFolders(false, null, folderPath + strNextLevel);
                                                    if (folderColl.Count == 0)
                                                    {
                                                        folderPath = folderPath + strNextLevel;
                                                        try
                                                        {
                                                            folderPath = folderPath.Trim();
                                                            clientImapTargetX.CreateFolder(folderPath);
                                                        }
                                                        catch (Exception E)
                                                        {
                                                            if (checkBoxCloudDefaultFoldersSave.Checked && E.Message.IndexOf("Mailbox name should probably be prefixed with: INBOX.", 0) != -1)
                                                            {
                                                                blFlatFolderHierarchy = true;
                                                                folderPath = "INBOX." + folderPath;
                                                                folderColl = clientImapTargetX.DownloadFolders(false, null, folderPath);
                                                                if (folderColl.Count == 0)
                                                                    clientImapTargetX.CreateFolder(folderPath);
                                                            }
                                                            if (E.Message.IndexOf("allow no subfolder", 0, StringComparison.OrdinalIgnoreCase) != -1)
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
                                                            if (E.Message.IndexOf("Folder name contained invalid characters or is only spaces", 0, StringComparison.OrdinalIgnoreCase) != -1)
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
                                                        folderPath = folderPath + strNextLevel;
                                                }
                                                // At the last level iIndex is -1, so continue
                                                // re-tests the while condition and leaves the loop,
                                                // as break would.
                                                continue;
                                            }
                                            catch
                                            {
                                                folderPath = folderPath + strNextLevel;
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {

                                // Every saving type not handled above reaches this chain. That
                                // includes type 13 for task, calendar and contact folders, which
                                // falls through to the plain directory tree at the end.
                                if (iSavingType == 11 || iSavingType == 23)
                                {
                                    try
                                    {
                                        string strTargetFolderPath = string.Empty;
                                        // Only the text after the last "IPM_SUBTREE" and its
                                        // separator is kept: 11 characters for the marker plus
                                        // one. Example: "Top\IPM_SUBTREE\Inbox\Old" gives
                                        // "Inbox\Old".
                                        int iSubtreePos = strCurrentFolder.LastIndexOf("IPM_SUBTREE");
                                        if (iSubtreePos != -1)
                                            strTargetFolderPath = strCurrentFolder.Substring(iSubtreePos + 12);
                                        else
                                            strTargetFolderPath = strCurrentFolder;
                                        string strRemainingPath = strTargetFolderPath;
                                        string strCleanedPath = string.Empty;
                                        iIndex = 1;
                                        // Each level is cut at its first "!" and its last " (",
                                        // and the levels are joined again with backslashes, so
                                        // "Inbox (5)\Old!1 (2)" gives "Inbox\Old". If anything
                                        // else throws, the uncleaned path is used whole.
                                        while (iIndex != -1)
                                        {
                                            try
                                            {
                                                iIndex = strRemainingPath.IndexOf('\\');
                                                if (iIndex != -1)
                                                {
                                                    string str = strRemainingPath.Substring(0, iIndex);
                                                    int iExclamationPos = str.IndexOf('!', 0);
                                                    if (iExclamationPos != -1)
                                                        str = str.Remove(iExclamationPos, str.Length - iExclamationPos);
                                                    try
                                                    {
                                                        str = str.Substring(0, str.LastIndexOf(" ("));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (strCleanedPath.Length > 0)
                                                        strCleanedPath = strCleanedPath + "\\";
                                                    strCleanedPath = strCleanedPath + str;
                                                    strRemainingPath = strRemainingPath.Remove(0, iIndex + 1);
                                                }
                                                else
                                                {
                                                    int iExclamationPos = strRemainingPath.IndexOf('!', 0);
                                                    if (iExclamationPos != -1)
                                                        strRemainingPath = strRemainingPath.Remove(iExclamationPos, strRemainingPath.Length - iExclamationPos);
                                                    string str = strRemainingPath;
                                                    try
                                                    {
                                                        str = str.Substring(0, str.LastIndexOf(" ("));
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (strCleanedPath.Length > 0)
                                                        strCleanedPath = strCleanedPath + "\\";
                                                    strCleanedPath = strCleanedPath + str;
                                                }
                                            }
                                            catch
                                            {
                                                strCleanedPath = strTargetFolderPath;
                                                break;
                                            }
                                        }
                                        strTargetFolderPath = strCleanedPath;

                                        // With translation on, every level goes through
                                        // ReturnLanguageText, and a non-empty result replaces it.
                                        // The translated path is used only when it is not empty.
                                        if (checkBoxLanguage.Checked)
                                        {
                                            string strUntranslatedPath = strTargetFolderPath;
                                            string strTranslatedPath = string.Empty;
                                            iIndex = 1;
                                            while (iIndex != -1)
                                            {
                                                iIndex = strUntranslatedPath.IndexOf('\\');
                                                if (iIndex != -1)
                                                {
                                                    string str = strUntranslatedPath.Substring(0, iIndex);
                                                    string strLocalizedName = string.Empty;
                                                    if (checkBoxLanguage.Checked)
                                                        strLocalizedName = ReturnLanguageText(ref str);
                                                    if (strLocalizedName.Length > 0)
                                                        str = strLocalizedName;
                                                    if (strTranslatedPath.Length == 0)
                                                        strTranslatedPath = strTranslatedPath + str;
                                                    else strTranslatedPath = strTranslatedPath + '\\' + str;
                                                    strUntranslatedPath = strUntranslatedPath.Remove(0, iIndex + 1);
                                                }
                                                else
                                                {
                                                    string str = strUntranslatedPath;
                                                    string strLocalizedName = string.Empty;
                                                    if (checkBoxLanguage.Checked)
                                                        strLocalizedName = ReturnLanguageText(ref str);
                                                    if (strLocalizedName.Length > 0)
                                                        str = strLocalizedName;
                                                    if (strTranslatedPath.Length == 0)
                                                        strTranslatedPath = strTranslatedPath + str;
                                                    else strTranslatedPath = strTranslatedPath + '\\' + str;
                                                }
                                            }
                                            if (strTranslatedPath.Length > 0)
                                                strTargetFolderPath = strTranslatedPath;
                                        }

                                        // EWS target path: strOffice365Path, when set, is put in
                                        // front with "/", and the levels use forward slashes.
                                        // Prefix "Backup" and "Inbox\Old" give "Backup/Inbox/Old".
                                        string strRelativePath = strTargetFolderPath.Replace("\\", "/");
                                        string strOffice365PathUser = string.Empty;
                                        if (strOffice365Path.Length > 0)
                                            strOffice365PathUser = strOffice365Path + "/" + strRelativePath;
                                        else
                                            strOffice365PathUser = strRelativePath;

                                        strOffice365PathUser = strOffice365PathUser.Trim();
                                        // Default-folder mapping for types 11 and 23. The path is
                                        // placed relative to the target mailbox's own standard
                                        // folders, whose URIs come from mailboxInfo, instead of
                                        // under strOffice365Path.
                                        if (checkBoxCloudDefaultFoldersSave.Checked)
                                        {
                                            if (iSavingType == 11 || iSavingType == 23)
                                            {
                                                try
                                                {
                                                    // The path starts here from the cleaned and
                                                    // translated folder path without the prefix.
                                                    // strOriginalPath keeps this form for the tests that
                                                    // map onto a standard folder itself.
                                                    strOffice365PathUser = strTargetFolderPath.Replace("/", "\\");
                                                    strTargetFolderPath = strOffice365PathUser;
                                                    string strDeletedItemsName = "deleted items";
                                                    string strInboxName = "inbox";
                                                    string strOutboxName = "outbox";
                                                    string strDraftsName = "drafts";
                                                    string strSentItemsName = "sent items";
                                                    string strOriginalPath = strOffice365PathUser;
                                                    string strCalendarName = "calendar";
                                                    string strContactsName = "contacts";
                                                    // ReturnLanguageSpecificFolders may replace the
                                                    // seven English names with localized ones, so that
                                                    // both forms are recognised below.
                                                    if (checkBoxLanguage.Checked)
                                                        ReturnLanguageSpecificFolders(ref strDeletedItemsName, ref strInboxName, ref strOutboxName, ref strDraftsName, ref strSentItemsName, ref strCalendarName, ref strContactsName);
                                                    try
                                                    {

                                                        // A path ending in a standard name maps onto that
                                                        // standard folder and nothing is created. Otherwise,
                                                        // a path containing a standard name followed by a
                                                        // backslash is created under that standard folder
                                                        // with the prefix removed, so "Inbox\Projects\Old"
                                                        // becomes "Projects/Old" under InboxUri.
                                                        // FolderExists fills folderInfo_EWS, and
                                                        // CreateFolder runs only when it is still null.
                                                        if (strOriginalPath.ToLower().EndsWith("notes"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.NotesUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("tasks"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.TasksUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("inbox"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.InboxUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("deleted items"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.DeletedItemsUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("drafts"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.DraftsUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("sent items") || strOriginalPath.ToLower().EndsWith("sent"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.SentItemsUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("outbox"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.OutboxUri);
                                                        else if (strOriginalPath.ToLower().EndsWith("journal"))
                                                            folderInfo_EWS = Client.GetFolderInfo(mailboxInfo.JournalUri);
                                                        else if (strOffice365PathUser.IndexOf("notes\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Notes\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.NotesUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.NotesUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("tasks\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Tasks\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.TasksUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.TasksUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("inbox\\", StringComparison.OrdinalIgnoreCase) != -1 || strOffice365PathUser.IndexOf(strInboxName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            // For inbox, deleted items, drafts and sent items
                                                            // the localized prefix is removed first and then the
                                                            // English one, so both forms are stripped.
                                                            if (strOffice365PathUser.IndexOf(strInboxName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                                strOffice365PathUser = strOffice365PathUser.Replace(strInboxName + "\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Inbox\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.InboxUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.InboxUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("deleted items\\", StringComparison.OrdinalIgnoreCase) != -1 || strOffice365PathUser.IndexOf(strDeletedItemsName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            if (strOffice365PathUser.IndexOf(strDeletedItemsName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                                strOffice365PathUser = strOffice365PathUser.Replace(strDeletedItemsName + "\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Deleted Items\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.DeletedItemsUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.DeletedItemsUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("drafts\\", StringComparison.OrdinalIgnoreCase) != -1 || strOffice365PathUser.IndexOf(strDraftsName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            if (strOffice365PathUser.IndexOf(strDraftsName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                                strOffice365PathUser = strOffice365PathUser.Replace(strDraftsName + "\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Drafts\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.DraftsUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.DraftsUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("sent items\\", StringComparison.OrdinalIgnoreCase) != -1 || strOffice365PathUser.IndexOf("sent\\", StringComparison.OrdinalIgnoreCase) != -1 || strOffice365PathUser.IndexOf(strSentItemsName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            if (strOffice365PathUser.IndexOf(strSentItemsName + "\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                                strOffice365PathUser = strOffice365PathUser.Replace(strSentItemsName + "\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Sent Items\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.SentItemsUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.SentItemsUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("outbox\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Outbox\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.OutboxUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.OutboxUri, strOffice365PathUser);
                                                        }
                                                        else if (strOffice365PathUser.IndexOf("journal\\", StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            strOffice365PathUser = strOffice365PathUser.Replace("Journal\\", "");
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            Client.FolderExists(mailboxInfo.JournalUri, strOffice365PathUser, out folderInfo_EWS);
                                                            if (folderInfo_EWS == null)
                                                                folderInfo_EWS = Client.CreateFolder(mailboxInfo.JournalUri, strOffice365PathUser);
                                                        }
                                                        else
                                                        {
                                                            // Paths without a standard prefix go under the
                                                            // mailbox root. If that throws, the raw source path,
                                                            // suffixes included, is tried under the root
                                                            // instead.
                                                            strOffice365PathUser = strOffice365PathUser.Replace("\\", "/");
                                                            try
                                                            {
                                                                Client.FolderExists(mailboxInfo.RootUri, strOffice365PathUser, out folderInfo_EWS);
                                                                if (folderInfo_EWS == null)
                                                                    folderInfo_EWS = Client.CreateFolder(mailboxInfo.RootUri, strOffice365PathUser);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                Client.FolderExists(mailboxInfo.RootUri, strSourceFolderPath, out folderInfo_EWS);
                                                                if (folderInfo_EWS == null)
                                                                    folderInfo_EWS = Client.CreateFolder(mailboxInfo.RootUri, strSourceFolderPath);
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else
                                        if (blContacts)
                                        {
                                            // Contact folders are created under ContactsUri with
                                            // the contact folder type. UseSlashAsFolderSeparator
                                            // is switched off for this one call and back on
                                            // afterwards, so later Client calls run with it on
                                            // again.
                                            strRelativePath = strTargetFolderPath.Replace("\\", "/");
                                            strOffice365PathUser = strOffice365Path + "/" + strRelativePath;
                                            Client.UseSlashAsFolderSeparator = false;
                                            folderInfo_EWS = Client.CreateFolder(mailboxInfo.ContactsUri, strOffice365PathUser, ExchangeFolderType.Contact);
                                            Client.UseSlashAsFolderSeparator = true;
                                        }
                                        else if (blCalendar)
                                        {
                                            // Calendar folders get the same treatment under
                                            // CalendarUri with the appointment folder type.
                                            strRelativePath = strTargetFolderPath.Replace("\\", "/");
                                            strOffice365PathUser = strOffice365Path + "/" + strRelativePath;
                                            Client.UseSlashAsFolderSeparator = false;
                                            folderInfo_EWS = Client.CreateFolder(mailboxInfo.CalendarUri, strOffice365PathUser, ExchangeFolderType.Appointment);
                                            Client.UseSlashAsFolderSeparator = true;
                                        }
                                        else
                                        {
                                            // Mail folders: an existing folder at the path is
                                            // reused. Otherwise one is created under the mailbox
                                            // root when checkBoxPMailbox is set, or else under
                                            // "archivemsgfolderroot", the EWS distinguished folder
                                            // name for the archive root.
                                            ExchangeFolderInfo folderInfo_Check = null;
                                            try
                                            {
                                                folderInfo_Check = Client.GetFolderInfo(strOffice365PathUser);
                                            }
                                            catch
                                            {
                                            }

                                            string strParentFolderUri = string.Empty;
                                            if (checkBoxPMailbox.Checked)
                                                strParentFolderUri = mailboxInfo.RootUri;
                                            else
                                                strParentFolderUri = "archivemsgfolderroot";

                                            if (folderInfo_Check == null)
                                                folderInfo_EWS = Client.CreateFolder(strParentFolderUri, strOffice365PathUser);
                                            else
                                                folderInfo_EWS = folderInfo_Check;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (iSavingType == 12)
                                {
                                    // Type 12: any writer left from the previous folder is closed
                                    // before the new path is walked.
                                    try
                                    {
                                        if (FS != null)
                                        {
                                            FS.Close();
                                            FS = null;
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
                                    // Each new level becomes a file path "name" plus a directory
                                    // "name.sbd" for its children, and a writer is opened when the
                                    // file does not exist yet. Base "C:\Out" and "Inbox (5)\Old
                                    // (2)" give writer "C:\Out\Inbox" with directory
                                    // "C:\Out\Inbox.sbd", then "C:\Out\Inbox.sbd\Old" with
                                    // "Old.sbd". If a directory with the plain name already
                                    // exists, the walk descends into it without ".sbd" and opens
                                    // no writer.
                                    while (iIndex != -1)
                                    {
                                        iIndex = strOffice365FolderPath.IndexOf('\\');
                                        if (iIndex != -1)
                                        {
                                            string str = strOffice365FolderPath.Substring(0, iIndex);
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            if (!Directory.Exists(folderPath + '\\' + str))
                                            {
                                                string strMboxFile = folderPath + "\\" + str;
                                                folderPath = folderPath + '\\' + str + ".sbd";
                                                Directory.CreateDirectory(folderPath);
                                                // strMboxFilePath is a shared field. After the walk
                                                // it always names the last level's file, because the
                                                // last level sets it unconditionally.
                                                strMboxFilePath = strMboxFile;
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
                                                folderPath = folderPath + '\\' + str;
                                            strOffice365FolderPath = strOffice365FolderPath.Remove(0, iIndex + 1);
                                        }
                                        else
                                        {
                                            string str = strOffice365FolderPath;
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            // The last level has no existence test:
                                            // CreateDirectory also succeeds when the directory is
                                            // already there, and the writer is still opened only
                                            // for a new file.
                                            string strMboxFile = folderPath + "\\" + str;
                                            folderPath = folderPath + '\\' + str + ".sbd";
                                            Directory.CreateDirectory(folderPath);
                                            strMboxFilePath = strMboxFile;
                                            if (!File.Exists(strMboxFilePath))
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
                                }
                                else
                    if (iSavingType == 24)
                                {
                                    // Types 24 and 25 (type 25 only without the attachment-path
                                    // option) need just the base directory.
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);
                                }
                                else
                    if (iSavingType == 25 && !checkBoxExtractAttachmentPath.Checked)
                                {
                                    if (!Directory.Exists(folderPath))
                                        Directory.CreateDirectory(folderPath);
                                }
                                else
                    if (!(iSavingType == 27))
                                {
                                    if (iSavingType == 26 && !blOffice365Admin)
                                    {
                                        // For type 26 the message store sits under
                                        // "Local\com.microsoft.__Messages". Outside admin mode
                                        // that is directly under the base. In admin mode it is
                                        // under the first, per-mailbox level (iLevel == 1).
                                        folderPath = folderPath + '\\' + "Local\\com.microsoft.__Messages";
                                        if (!Directory.Exists(folderPath))
                                            Directory.CreateDirectory(folderPath);
                                    }
                                    // All other types except 27 get a directory tree that mirrors
                                    // the folder path; type 27 prepares no target at all.
                                    try
                                    {
                                        // Characters that Windows does not allow in file names (:
                                        // * ? | ") become "_" before the path is split into
                                        // directories.
                                        strOffice365FolderPath = strOffice365FolderPath.Replace(':', '_');
                                        strOffice365FolderPath = strOffice365FolderPath.Replace('*', '_');
                                        strOffice365FolderPath = strOffice365FolderPath.Replace('?', '_');
                                        strOffice365FolderPath = strOffice365FolderPath.Replace('|', '_');
                                        strOffice365FolderPath = strOffice365FolderPath.Replace('"', '_');
                                    }
                                    catch
                                    {
                                    }
                                    int iLevel = 0;
                                    while (iIndex != -1)
                                    {
                                        iIndex = strOffice365FolderPath.IndexOf('\\');
                                        if (iIndex != -1)
                                        {
                                            // Each level becomes one directory, created when
                                            // missing and reused otherwise. Base "C:\Out" and
                                            // "Inbox (5)\Old (2)" end as "C:\Out\Inbox\Old".
                                            iLevel = iLevel + 1;
                                            string str = strOffice365FolderPath.Substring(0, iIndex);
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            if (!Directory.Exists(folderPath + '\\' + str))
                                            {
                                                folderPath = folderPath + '\\' + str;
                                                Directory.CreateDirectory(folderPath);
                                            }
                                            else
                                                folderPath = folderPath + '\\' + str;
                                            strOffice365FolderPath = strOffice365FolderPath.Remove(0, iIndex + 1);
                                            if (iSavingType == 26 && blOffice365Admin && iLevel == 1)
                                            {
                                                folderPath = folderPath + '\\' + "Local\\com.microsoft.__Messages";
                                                if (!Directory.Exists(folderPath))
                                                    Directory.CreateDirectory(folderPath);
                                            }
                                        }
                                        else
                                        {
                                            iLevel = iLevel + 1;
                                            string str = strOffice365FolderPath;
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            str = str.Trim();
                                            if (!Directory.Exists(folderPath + '\\' + str))
                                            {
                                                folderPath = folderPath + '\\' + str;
                                                Directory.CreateDirectory(folderPath);
                                                break;
                                            }
                                            else
                                            {
                                                folderPath = folderPath + '\\' + str;
                                                break;

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        // Type 4 writes one mbox file per folder, named after the folder's own
                        // directory and placed inside it: "C:\Out\Inbox" gives
                        // "C:\Out\Inbox\Inbox.mbox". For an existing file no new writer is opened.
                        if (iSavingType == 4)
                        {
                            string strMboxShortFileName = string.Empty;
                            int iLastSlashPos = folderPath.LastIndexOf('\\');
                            if (iLastSlashPos != -1)
                                strMboxShortFileName = folderPath.Substring(iLastSlashPos + 1);
                            string strMboxFile = folderPath + '\\' + strMboxShortFileName + ".mbox";
                            if (!File.Exists(strMboxFile))
                            {
                                if (mboxrdStorageWriter != null)
                                {
                                    mboxrdStorageWriter.Dispose();
                                    mboxrdStorageWriter = null;
                                }
                                mboxrdStorageWriter = new MboxrdStorageWriter(strMboxFile, false);
                            }
                        }

                        try
                        {

                            // The folder path is logged before its items are read. For the three
                            // Exchange list choices only the " (...)" groups are cut; otherwise
                            // each level is cleaned as for the EWS target path, cut at "!" and at
                            // the last " (".
                            if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                            {
                                string strSelectedFolder = ListSelectedPath[iPosition];
                                try
                                {
                                    while (true)
                                    {
                                        int iIndex = strSelectedFolder.IndexOf(" (");
                                        if (iIndex != -1)
                                        {
                                            int iEnd = strSelectedFolder.IndexOf(')');
                                            if (iEnd != -1)
                                            {
                                                strSelectedFolder = strSelectedFolder.Remove(iIndex, iEnd + 1 - iIndex);
                                                continue;
                                            }
                                            else
                                                break;
                                        }
                                        else
                                            break;
                                    }
                                }
                                catch
                                {
                                }
                                string strLogInfo = "Folder Path : " + strSelectedFolder;
                                WriteLog(strLogInfo);
                            }
                            else
                            {
                                string strSelectedPath = ListSelectedPath[iPosition];
                                string strRemainingPath = strSelectedPath;
                                string strCleanedPath = string.Empty;
                                int iIndex = 1;
                                while (iIndex != -1)
                                {
                                    try
                                    {
                                        iIndex = strRemainingPath.IndexOf('\\');
                                        if (iIndex != -1)
                                        {
                                            string str = strRemainingPath.Substring(0, iIndex);
                                            int iExclamationPos = str.IndexOf('!', 0);
                                            if (iExclamationPos != -1)
                                                str = str.Remove(iExclamationPos, str.Length - iExclamationPos);
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            if (strCleanedPath.Length > 0)
                                                strCleanedPath = strCleanedPath + "\\";
                                            strCleanedPath = strCleanedPath + str;
                                            strRemainingPath = strRemainingPath.Remove(0, iIndex + 1);
                                        }
                                        else
                                        {
                                            int iExclamationPos = strRemainingPath.IndexOf('!', 0);
                                            if (iExclamationPos != -1)
                                                strRemainingPath = strRemainingPath.Remove(iExclamationPos, strRemainingPath.Length - iExclamationPos);
                                            string str = strRemainingPath;
                                            try
                                            {
                                                str = str.Substring(0, str.LastIndexOf(" ("));
                                            }
                                            catch
                                            {
                                            }
                                            if (strCleanedPath.Length > 0)
                                                strCleanedPath = strCleanedPath + "\\";
                                            strCleanedPath = strCleanedPath + str;
                                        }
                                    }
                                    catch
                                    {
                                        strCleanedPath = strSelectedPath;
                                        break;
                                    }
                                }
                                strSelectedPath = strCleanedPath;
                                string strLogInfo = "Folder Path : " + strSelectedPath;
                                WriteLog(strLogInfo);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // Set when an item fails in the calendar, contact or mail loop. The
                            // page loop then rebuilds clientSource and lists the folder again
                            // before going on.
                            bool blInnerBreak = false;

                            // iFoundMails is the counter used for the attachment log and demo
                            // limit (type 25). iScannedItems counts items scanned, iCounterBackup
                            // counts items that passed the filters, and iDeletedItems counts
                            // permanent deletions.
                            int iFoundMails = 0;
                            int iDeletedItems = 0;

                            int iScannedItems = 0;
                            int iCounterBackup = 0;
                            // One pass per page. The loop ends on blStop, on the demo caps, on a
                            // last page with no NextPage, or when the user declines to reconnect.
                            // Task, calendar and contact folders return to the top with continue
                            // after each page.
                            while (true)
                            {
                                // Reset on each pass, so a failure can only log details of items
                                // reached on the current page.
                                string strLastItemNumber = string.Empty;
                                string strLastItemDetails = string.Empty;

                                // Types 24 and 25 do nothing with task, calendar or contact
                                // folders and leave them at once.
                                if (blStop || ((iSavingType == 24 || iSavingType == 25) && (blTasks || blCalendar || blContacts)))
                                {
                                    break;
                                }

                                // Demo runs stop after 20 found mails for type 25, or after 25
                                // passing items for every other type. The item loops check the
                                // same caps, so a page can also be cut short.
                                if (iSavingType == 25 && blDemo)
                                {
                                    if (iFoundMails >= 20)
                                        break;
                                }
                                else if (blDemo && iCounterBackup >= 25)
                                {
                                    break;
                                }


                                // Task folders are processed page by page; the page loop is left
                                // after the last page.
                                if (blTasks)
                                {

                                    // Each task is scanned. With checkBoxBackup the full task is
                                    // fetched and must pass CheckTaskSave, and a failed or empty
                                    // fetch skips the item. Without checkBoxBackup mapiTask stays
                                    // null, so the attachment filters cannot read its list and
                                    // reject the task.
                                    foreach (ExchangeMessageInfo msgInfo in exchMessages)
                                    {
                                        try
                                        {
                                            Aspose.Email.Mapi.MapiTask mapiTask = null;

                                            if (blStop)
                                            {
                                                break;
                                            }

                                            if (blDemo && iCounterBackup >= 25)
                                            {
                                                break;
                                            }

                                            iScannedItems = iScannedItems + 1;
                                            MessageStatus(iScannedItems);

                                            bool blProceed = true;
                                            if (checkBoxBackup.Checked)
                                            {
                                                try
                                                {
                                                    string[] strTaskUris = { msgInfo.UniqueUri };
                                                    IEnumerable<string> ids = strTaskUris;
                                                    IList<Aspose.Email.Mapi.MapiTask> mapiTasks = clientSource.FetchMapiTasks(ids);
                                                    mapiTask = mapiTasks[0];
                                                    if (mapiTask == null)
                                                    {
                                                        continue;
                                                    }
                                                }
                                                catch
                                                {
                                                    continue;
                                                }
                                                blProceed = CheckTaskSave(mapiTask);

                                            }
                                            if (blProceed)
                                            {
                                                try
                                                {
                                                    if (checkBoxUnreadMails.Checked)
                                                    {
                                                        bool blRead = true;
                                                        try
                                                        {
                                                            blRead = msgInfo.IsRead;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (blRead)
                                                            blProceed = false;
                                                    }
                                                    else if (checkBoxAttachmentsSize.Checked || checkBoxAttachments.Checked)
                                                    {
                                                        // With the attachment filters on, an item goes on only
                                                        // when its attachment list can be read and is not empty.
                                                        try
                                                        {
                                                            if (mapiTask.Attachments == null)
                                                                blProceed = false;
                                                        }
                                                        catch
                                                        {
                                                            blProceed = false;
                                                        }
                                                        try
                                                        {
                                                            if (mapiTask.Attachments.Count == 0)
                                                                blProceed = false;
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
                                            if (blProceed)
                                            {
                                                // A passing task raises the converted count, and
                                                // with type 27 it is permanently deleted from the
                                                // source. A failure here is swallowed per item and,
                                                // unlike the other kinds, does not start a
                                                // reconnect.
                                                iCounterBackup = iCounterBackup + 1;
                                                MessageStatusConverted(iCounterBackup);
                                                if (iSavingType == 27)
                                                {
                                                    clientSource.DeleteItem(msgInfo.UniqueUri, DeletionOptions.DeletePermanently);
                                                    iDeletedItems = iDeletedItems + 1;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // After the last page the task folder is done; otherwise the
                                    // next page is fetched and the loop starts over.
                                    if (messagesPage.NextPage == null)
                                        break;
                                    // An error while fetching the next task page is not caught
                                    // inside the loop. It ends the folder through the outer catch,
                                    // skipping the per-folder summary.
                                    messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                    exchMessages = messagesPage.Items;
                                    continue;
                                }
                                else
                                    if (blCalendar)
                                {
                                    List<string> lstCalendarFiles = new List<string>();
                                    try
                                    {
                                        // For type 9, a folder path starting with
                                        // strZimbraCalendarPath plus "\ZIMBRA" loses that marker
                                        // level, and the directory is created. Example:
                                        // "C:\Cal\ZIMBRA\Calendar" becomes "C:\Cal\Calendar".
                                        if (iSavingType == 9)
                                        {
                                            string strZimbraPath = strZimbraCalendarPath;
                                            if (folderPath.IndexOf(strZimbraPath + "\\" + "ZIMBRA") == 0)
                                            {
                                                string str = folderPath.Replace(strZimbraPath + "\\" + "ZIMBRA", "");
                                                folderPath = strZimbraPath + str;
                                                if (!Directory.Exists(folderPath))
                                                    Directory.CreateDirectory(folderPath);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        foreach (ExchangeMessageInfo itemInfo in exchMessages)
                                        {
                                            try
                                            {
                                                Appointment appointment = null;

                                                if (blStop)
                                                {
                                                    break;
                                                }

                                                if (blDemo && iCounterBackup >= 25)
                                                {
                                                    break;
                                                }

                                                // An appointment counts as scanned before its fetch
                                                // and filters, so an item that fails is included in
                                                // the count the resume uses.
                                                iScannedItems = iScannedItems + 1;
                                                MessageStatus(iScannedItems);

                                                bool blProceed = true;
                                                // With checkBoxBackup the appointment is fetched and
                                                // turned into a MapiCalendar, through a MailMessage
                                                // that carries it as an alternate view, so that
                                                // CheckCalendarSave can judge it. A failed or null
                                                // fetch skips the item. Without checkBoxBackup
                                                // appointment stays null, and the attachment filters
                                                // reject the item.
                                                if (checkBoxBackup.Checked)
                                                {
                                                    try
                                                    {
                                                        appointment = clientSource.FetchAppointment(itemInfo.UniqueUri);
                                                        if (appointment == null)
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                    catch
                                                    {
                                                        continue;
                                                    }
                                                    Aspose.Email.MailMessage message = new Aspose.Email.MailMessage();
                                                    message.AddAlternateView(appointment.RequestApointment());
                                                    try
                                                    {
                                                        message.BodyEncoding = System.Text.Encoding.UTF8;
                                                        message.SubjectEncoding = System.Text.Encoding.UTF8;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    Aspose.Email.Mapi.MapiMessage mapiCalendarMsg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(message, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                    Aspose.Email.Mapi.MapiCalendar mapiCalendar = (Aspose.Email.Mapi.MapiCalendar)mapiCalendarMsg.ToMapiMessageItem();
                                                    blProceed = CheckCalendarSave(mapiCalendar);
                                                }
                                                if (blProceed)
                                                {
                                                    try
                                                    {
                                                        // The unread filter drops read items. When it is
                                                        // set, it replaces the attachment filters, which are
                                                        // then not applied.
                                                        if (checkBoxUnreadMails.Checked)
                                                        {
                                                            bool blRead = true;
                                                            try
                                                            {
                                                                blRead = itemInfo.IsRead;
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            if (blRead)
                                                                blProceed = false;
                                                        }
                                                        else if (checkBoxAttachmentsSize.Checked || checkBoxAttachments.Checked)
                                                        {
                                                            try
                                                            {
                                                                if (appointment.Attachments == null)
                                                                    blProceed = false;
                                                            }
                                                            catch
                                                            {
                                                                blProceed = false;
                                                            }
                                                            try
                                                            {
                                                                if (appointment.Attachments.Count == 0)
                                                                    blProceed = false;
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
                                                if (blProceed)
                                                {
                                                    iCounterBackup = iCounterBackup + 1;
                                                    MessageStatusConverted(iCounterBackup);
                                                    if (iSavingType == 27)
                                                    {
                                                        clientSource.DeleteItem(itemInfo.UniqueUri, DeletionOptions.DeletePermanently);
                                                        iDeletedItems = iDeletedItems + 1;
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // Any exception on an appointment, including one
                                                // from DeleteItem, ends the batch and marks the
                                                // folder for a reconnect.
                                                blInnerBreak = true;
                                                break;
                                            }
                                        }
                                        // Reconnect: wait five seconds, drop the client and build
                                        // a new one with the same choice of URI and credentials as
                                        // at the start. If that fails, a Yes/No dialog asks
                                        // whether to retry. No sets blStop and leaves the page
                                        // loop, and the outer loop then ends. Yes tries once more,
                                        // and a second failure shows the support message and stops
                                        // the run.
                                        if (blInnerBreak)
                                        {
                                            Thread.Sleep(5000);
                                            try
                                            {
                                                clientSource.Dispose();
                                            }
                                            catch
                                            {
                                            }
                                            bool blEWSRetry = true;
                                            try
                                            {
                                                if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                                                    clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                                                else if (credentialsSource != null)
                                                    clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                                                else
                                                    clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                                                blEWSRetry = false;
                                            }
                                            catch
                                            {
                                            }
                                            if (blEWSRetry)
                                            {
                                                string strMessage = "Problem encountered or connection lost during deletion. Try Again ?";
                                                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                                DialogResult result = MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                                                if (result == System.Windows.Forms.DialogResult.No)
                                                {
                                                    blStop = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    blEWSRetry = true;
                                                    try
                                                    {
                                                        if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                                                            clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                                                        else if (credentialsSource != null)
                                                            clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                                                        else
                                                            clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                                                        blEWSRetry = false;
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    if (blEWSRetry)
                                                    {
                                                        strMessage = "Problem in deletion. Please try again or Contact Support.";
                                                        Wizard.TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                                                        blStop = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            try
                                            {
                                                // The listing is reopened one item per page, and one
                                                // next-page call is made per item already handled and
                                                // still listed (handled minus deleted). For example,
                                                // with 7 handled and 5 deleted there are 2 calls, and
                                                // the item of the 3rd page becomes the current batch.
                                                // If the folder runs out first, the batch is empty.
                                                int iResumePageSize = 1;
                                                int iSkippedPages = 0;
                                                messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, iResumePageSize);
                                                while (true)
                                                {
                                                    if (messagesPage.NextPage == null)
                                                    {
                                                        // The last item listed is where to go on, unless it was handled already.
                                                        blInnerBreak = false;
                                                        exchMessages = iSkippedPages >= iScannedItems - iDeletedItems ? messagesPage.Items : new ExchangeMessageInfoCollection();
                                                        break;
                                                    }
                                                    else
                                                    if (iSkippedPages >= iScannedItems - iDeletedItems)
                                                    {
                                                        blInnerBreak = false;
                                                        exchMessages = messagesPage.Items;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        iSkippedPages = iSkippedPages + 1;
                                                        messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // Normal paging: keep the offset and fetch the next
                                            // page. On an error containing "401" the token is
                                            // refreshed and the same offset is requested again. On
                                            // any other error the offset moves on by one item and
                                            // the request is repeated once.
                                            if (messagesPage.NextPage != null)
                                            {
                                                int iPageOffset = messagesPage.NextPage.PageOffset;
                                                try
                                                {
                                                    messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                    exchMessages = messagesPage.Items;
                                                }
                                                catch (Exception E)
                                                {
                                                    if (E.Message.IndexOf("The request failed with HTTP status 401", 0) != -1 || E.Message.IndexOf("401", 0) != -1)
                                                    {
                                                        RefreshOffice365SourceToken(ref clientSource, strOffice365UserName);
                                                        messagesPage.NextPage.PageOffset = iPageOffset;
                                                        messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                        exchMessages = messagesPage.Items;
                                                    }
                                                    else
                                                    {
                                                        messagesPage.NextPage.PageOffset = messagesPage.NextPage.PageOffset + 1;
                                                        messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                        exchMessages = messagesPage.Items;
                                                    }

                                                }
                                            }
                                            else
                                                break;
                                        }
                                        if (lstCalendarFiles.Count > 0)
                                        {
                                            for (int iPosCalendar = 0; iPosCalendar < lstCalendarFiles.Count; iPosCalendar++)
                                            {
                                                try
                                                {
                                                    string strCalendarFile = lstCalendarFiles[iPosCalendar];
                                                    File.AppendAllText(strCalendarFile, "END:VCALENDAR");
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                                else
                                        if (blContacts)
                                {


                                    // Contacts are not fetched: the unread and attachment filters
                                    // read the listing entry itself. Any exception on a contact,
                                    // including one from DeleteItem, marks the folder for a
                                    // reconnect.
                                    foreach (ExchangeMessageInfo contactInfo in exchMessages)
                                    {
                                        try
                                        {
                                            if (blStop)
                                            {
                                                break;
                                            }
                                            if (blDemo && iCounterBackup >= 25)
                                            {
                                                break;
                                            }
                                            iScannedItems = iScannedItems + 1;
                                            MessageStatus(iScannedItems);

                                            bool blProceed = true;

                                            if (blProceed)
                                            {
                                                try
                                                {
                                                    if (checkBoxUnreadMails.Checked)
                                                    {
                                                        bool blRead = true;
                                                        try
                                                        {
                                                            blRead = contactInfo.IsRead;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        if (blRead)
                                                            blProceed = false;
                                                    }
                                                    else if (checkBoxAttachmentsSize.Checked || checkBoxAttachments.Checked)
                                                    {
                                                        try
                                                        {
                                                            if (contactInfo.Attachments == null)
                                                                blProceed = false;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                        try
                                                        {
                                                            if (contactInfo.Attachments.Count == 0)
                                                                blProceed = false;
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

                                            if (blProceed)
                                            {
                                                iCounterBackup = iCounterBackup + 1;
                                                MessageStatusConverted(iCounterBackup);
                                                if (iSavingType == 27)
                                                {
                                                    clientSource.DeleteItem(contactInfo.UniqueUri, DeletionOptions.DeletePermanently);
                                                    iDeletedItems = iDeletedItems + 1;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            blInnerBreak = true;
                                            break;
                                        }
                                    }
                                    // Same reconnect sequence and dialogs as for appointments.
                                    if (blInnerBreak)
                                    {
                                        Thread.Sleep(5000);
                                        try
                                        {
                                            clientSource.Dispose();
                                        }
                                        catch
                                        {
                                        }
                                        bool blEWSRetry = true;
                                        try
                                        {
                                            if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                                                clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                                            else if (credentialsSource != null)
                                                clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                                            else
                                                clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                                            blEWSRetry = false;
                                        }
                                        catch
                                        {
                                        }
                                        if (blEWSRetry)
                                        {
                                            string strMessage = "Problem encountered or connection lost during deletion. Try Again ?";
                                            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                            DialogResult result = MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                                            if (result == System.Windows.Forms.DialogResult.No)
                                            {
                                                blStop = true;
                                                break;
                                            }
                                            else
                                            {
                                                blEWSRetry = true;
                                                try
                                                {
                                                    if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                                                        clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                                                    else if (credentialsSource != null)
                                                        clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                                                    else
                                                        clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                                                    blEWSRetry = false;
                                                }
                                                catch
                                                {
                                                }
                                                if (blEWSRetry)
                                                {
                                                    strMessage = "Problem in deletion. Please try again or Contact Support.";
                                                    Wizard.TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                                                    blStop = true;
                                                    break;
                                                }
                                            }
                                        }

                                        try
                                        {
                                            // Resume after a contact failure works as for
                                            // appointments. Example: 4 scanned and 4 deleted means
                                            // no skipping, so the first listed item becomes the
                                            // next batch. 6 scanned and 2 deleted means four
                                            // next-page calls before the batch is taken.
                                            int iResumePageSize = 1;
                                            int iSkippedPages = 0;
                                            messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, iResumePageSize);
                                            while (true)
                                            {
                                                if (messagesPage.NextPage == null)
                                                {
                                                    // The last item listed is where to go on, unless it was handled already.
                                                    blInnerBreak = false;
                                                    exchMessages = iSkippedPages >= iScannedItems - iDeletedItems ? messagesPage.Items : new ExchangeMessageInfoCollection();
                                                    break;
                                                }
                                                else
                                                if (iSkippedPages >= iScannedItems - iDeletedItems)
                                                {
                                                    blInnerBreak = false;
                                                    exchMessages = messagesPage.Items;
                                                    break;
                                                }
                                                else
                                                {
                                                    iSkippedPages = iSkippedPages + 1;
                                                    messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        if (messagesPage.NextPage != null)
                                        {
                                            int iPageOffset = messagesPage.NextPage.PageOffset;
                                            try
                                            {
                                                messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                exchMessages = messagesPage.Items;
                                            }
                                            catch (Exception E)
                                            {
                                                if (E.Message.IndexOf("The request failed with HTTP status 401", 0) != -1 || E.Message.IndexOf("401", 0) != -1)
                                                {
                                                    RefreshOffice365SourceToken(ref clientSource, strOffice365UserName);
                                                    messagesPage.NextPage.PageOffset = iPageOffset;
                                                    messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                    exchMessages = messagesPage.Items;
                                                }
                                                else
                                                {
                                                    messagesPage.NextPage.PageOffset = messagesPage.NextPage.PageOffset + 1;
                                                    messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                    exchMessages = messagesPage.Items;
                                                }

                                            }
                                        }
                                        else
                                            break;
                                    }
                                    // continue returns to the top of the page loop, where blStop
                                    // and the demo caps are checked before the next batch.
                                    continue;
                                }

                                bool blEWSTryAgain = false;
                                // Mail items: each is scanned, pre-filtered from its listing
                                // entry, fetched and converted to MAPI, filtered again and
                                // counted. With type 27 it is then deleted or replaced by a copy
                                // without attachments.
                                foreach (var itemInfo in exchMessages)
                                {
                                    blEWSTryAgain = false;
                                    try
                                    {
                                        if (blStop)
                                        {
                                            break;
                                        }
                                        if (blDemo && iSavingType == 25 && iFoundMails >= 20)
                                            break;
                                        if (blDemo && iSavingType != 25 && iCounterBackup >= 25)
                                        {
                                            break;
                                        }
                                        // Counted as scanned before the fetch, so a failing item
                                        // is part of what the resume skips. Example: items 1 and 2
                                        // deleted and item 3 failing give 3 scanned and 2 deleted.
                                        // The resume skips one listed item, the failed one, and
                                        // goes on with item 4.
                                        iScannedItems = iScannedItems + 1;
                                        MessageStatus(iScannedItems);
                                        try
                                        {
                                            // The item's number and "Subject_From_Date" are kept
                                            // so that a failure can be logged next to the last
                                            // item reached.
                                            strLastItemNumber = iScannedItems.ToString();
                                            strLastItemDetails = itemInfo.Subject + "_" + itemInfo.From + "_" + itemInfo.Date.ToString();
                                        }
                                        catch
                                        {
                                        }
                                        Aspose.Email.MailMessage item = null;
                                        bool blProceed = true;
                                        bool blAttachmentsRemoved = false;
                                        try
                                        {
                                            // With either attachment filter on, items whose
                                            // listing shows no attachments are dropped before any
                                            // fetch. An exception while reading the list drops the
                                            // item too.
                                            if (checkBoxAttachments.Checked || checkBoxAttachmentsSize.Checked)
                                                if (itemInfo.Attachments != null && itemInfo.Attachments.Count > 0)
                                                    blProceed = true;
                                                else
                                                    blProceed = false;
                                        }
                                        catch
                                        {
                                            blProceed = false;
                                        }

                                        // With checkBoxBackup, CheckMessageSave judges the listing
                                        // entry alone, before the message itself is fetched.
                                        if (checkBoxBackup.Checked)
                                        {
                                            if (blProceed)
                                                blProceed = CheckMessageSave(null, null, itemInfo);
                                        }

                                        // blRead defaults to true, so an item whose IsRead cannot
                                        // be read is treated as read, and the unread filter drops
                                        // it.
                                        bool blRead = true;
                                        Aspose.Email.Mapi.MapiMessage mapiMessageNew = null;
                                        List<string> lstAttachments = new List<string>();
                                        List<Aspose.Email.Mapi.MapiAttachment> lstAttachmentsMapiRemove = new List<Aspose.Email.Mapi.MapiAttachment>();
                                        if (blProceed)
                                        {
                                            try
                                            {
                                                // The read state comes from the listing. For an
                                                // unread item the read flag is cleared on the MAPI
                                                // copy, so the copy has the same state as the
                                                // original.
                                                blRead = itemInfo.IsRead;
                                            }
                                            catch
                                            {
                                            }
                                            try
                                            {
                                                // A failed or null fetch skips the item: it has been
                                                // scanned but is neither counted nor deleted.
                                                item = clientSource.FetchMessage(itemInfo.UniqueUri);
                                                if (item == null)
                                                {
                                                    continue;
                                                }
                                            }
                                            catch
                                            {
                                                continue;
                                            }

                                            try
                                            {
                                                item.BodyEncoding = System.Text.Encoding.UTF8;
                                            }
                                            catch
                                            {
                                            }
                                            try
                                            {
                                                mapiMessageNew = Aspose.Email.Mapi.MapiMessage.FromMailMessage(item, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                if (!blRead)
                                                    mapiMessageNew.SetMessageFlags(mapiMessageNew.Flags & ~(MapiMessageFlags.MSGFLAG_READ));
                                            }
                                            catch
                                            {
                                            }
                                            // Filter order: the unread filter wins over both
                                            // attachment filters, and the size filter wins over
                                            // the remove-all filter.
                                            if (checkBoxUnreadMails.Checked)
                                            {
                                                if (blRead)
                                                    blProceed = false;
                                            }
                                            else if (checkBoxAttachmentsSize.Checked)
                                            {
                                                try
                                                {
                                                    // The size filter checks attachments again on the
                                                    // converted message. If conversion failed,
                                                    // mapiMessageNew is null and the resulting exception
                                                    // rejects the item.
                                                    if (mapiMessageNew.Attachments != null && mapiMessageNew.Attachments.Count > 0)
                                                        blProceed = true;
                                                    else
                                                        blProceed = false;
                                                }
                                                catch
                                                {
                                                    blProceed = false;
                                                }
                                                if (blProceed)
                                                {
                                                    // An item passes only when at least one attachment
                                                    // is larger than the limit; attachments at or below
                                                    // the limit stay on the copy.
                                                    blProceed = false;
                                                    // The box holds megabytes, read as a 16-bit number
                                                    // and turned into bytes: 5 gives 5 * 1024 * 1024 =
                                                    // 5,242,880. Text that is not a number makes
                                                    // Convert.ToInt16 throw, and the outer catch handles
                                                    // the item as failed. From 2048 upward the product
                                                    // no longer fits in an int.
                                                    int iMaxAttachmentSize = Convert.ToInt16(textBoxAttachmentSize.Text);
                                                    iMaxAttachmentSize = iMaxAttachmentSize * 1024 * 1024;
                                                    try
                                                    {
                                                        // Every attachment larger than iMaxAttachmentSize is collected
                                                        // and removed, and removing any sets blAttachmentsRemoved.
                                                        foreach (Aspose.Email.Mapi.MapiAttachment mapiAttachment in mapiMessageNew.Attachments)
                                                        {
                                                            if (mapiAttachment.BinaryData.Length <= iMaxAttachmentSize)
                                                                continue;
                                                            lstAttachments.Add(mapiAttachment.LongFileName);
                                                            lstAttachmentsMapiRemove.Add(mapiAttachment);
                                                            blProceed = true;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                    // Removal runs in a second loop, not inside the
                                                    // foreach, so the attachment collection is not
                                                    // changed while it is being enumerated.
                                                    for (int iAttachment = 0; iAttachment < lstAttachmentsMapiRemove.Count; iAttachment++)
                                                    {
                                                        blAttachmentsRemoved = true;
                                                        try
                                                        {
                                                            mapiMessageNew.Attachments.Remove(lstAttachmentsMapiRemove[iAttachment]);
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }
                                                }

                                            }
                                            else if (checkBoxAttachments.Checked)
                                            {
                                                try
                                                {
                                                    // The remove-all filter keeps only items that had
                                                    // attachments and clears all of them from the MAPI
                                                    // copy. The source item changes only if type 27
                                                    // replaces it below.
                                                    if (mapiMessageNew.Attachments != null && mapiMessageNew.Attachments.Count > 0)
                                                    {
                                                        blAttachmentsRemoved = true;
                                                        mapiMessageNew.Attachments.Clear();
                                                    }
                                                    else
                                                        blProceed = false;
                                                }
                                                catch
                                                {
                                                    blProceed = false;
                                                }
                                            }
                                        }
                                        if (blProceed)
                                        {
                                            // For type 25 the status shows iFoundMails instead of
                                            // iCounterBackup.
                                            iCounterBackup = iCounterBackup + 1;
                                            if (iSavingType == 25)
                                                MessageStatusConverted(iFoundMails);
                                            else
                                                MessageStatusConverted(iCounterBackup);
                                            if (iSavingType == 27)
                                            {

                                                // To strip attachments, the copy without attachments
                                                // is appended to the same folder first. Then the
                                                // original is permanently deleted and the copy is
                                                // given the original read state. If the append fails,
                                                // the original stays, and the item is not counted.
                                                if (blAttachmentsRemoved)
                                                {
                                                    // The MAPI copy without attachments is turned back
                                                    // into a MailMessage with ConvertAsTnef off and
                                                    // appended to the same folder. The URI returned by
                                                    // AppendMessage is the one whose read flag is set
                                                    // afterwards.
                                                    Aspose.Email.MailMessage mailMessageNew = mapiMessageNew.ToMailMessage(new Aspose.Email.Mapi.MailConversionOptions() { ConvertAsTnef = false });
                                                    string strAppendedUri = clientSource.AppendMessage(strSourceFolderUri, mailMessageNew);
                                                    clientSource.DeleteItem(itemInfo.UniqueUri, DeletionOptions.DeletePermanently);
                                                    try
                                                    {
                                                        clientSource.SetReadFlag(strAppendedUri, blRead);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    // With no attachment changes, type 27 simply deletes
                                                    // the item permanently. Both paths add one to
                                                    // iDeletedItems.
                                                    clientSource.DeleteItem(itemInfo.UniqueUri, DeletionOptions.DeletePermanently);
                                                }
                                                iDeletedItems = iDeletedItems + 1;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // The failing item's number is logged, together with the
                                        // details kept for the last item reached. For list choice
                                        // 5 a "401" error refreshes the token and the loop goes on
                                        // with the next item, and other errors are passed over.
                                        // Only a failing refresh ends the page there. For every
                                        // other list choice any error ends the page and marks the
                                        // folder for a reconnect.
                                        try
                                        {
                                            string strLogInfoNext = "Mail not deleted number : " + iScannedItems.ToString();
                                            WriteLog(strLogInfoNext);
                                            if (strLastItemDetails.Length > 0)
                                            {
                                                string[] strLogParts = { "Previous Mail deleted number(Mail Subject_From_Date): ", strLastItemNumber.ToString(), "(", strLastItemDetails, ")" };
                                                strLogInfoNext = string.Concat(strLogParts);
                                                WriteLog(strLogInfoNext);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        if (iListViewSelectedIndex == 5)
                                        {
                                            try
                                            {
                                                if (e.Message.IndexOf("The request failed with HTTP status 401", 0) != -1 || e.Message.IndexOf("401", 0) != -1)
                                                    RefreshOffice365SourceToken(ref clientSource, strOffice365UserName);
                                            }
                                            catch
                                            {
                                                blInnerBreak = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            blInnerBreak = true;
                                            break;
                                        }
                                    }
                                }


                                // Same reconnect sequence as for appointments and contacts, with
                                // "backup" in the dialog texts.
                                if (blInnerBreak)
                                {
                                    if (!blEWSTryAgain)
                                        Thread.Sleep(5000);
                                    try
                                    {
                                        clientSource.Dispose();
                                    }
                                    catch
                                    {
                                    }
                                    bool blEWSRetry = true;
                                    try
                                    {
                                        if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                                            clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                                        else if (iListViewSelectedIndex == 5 && blEWSTryAgain != false)
                                            RefreshOffice365SourceToken(ref clientSource, strOffice365UserName);
                                        else if (credentialsSource != null)
                                            clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                                        else
                                            clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                                        blEWSRetry = false;
                                    }
                                    catch
                                    {
                                    }
                                    if (blEWSRetry)
                                    {
                                        string strMessage = "Problem encountered or connection lost during backup. Try Again ?";
                                        MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                                        DialogResult result = MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                                        if (result == System.Windows.Forms.DialogResult.No)
                                        {
                                            blStop = true;
                                            break;
                                        }
                                        else
                                        {
                                            blEWSRetry = true;
                                            try
                                            {
                                                if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                                                    clientSource = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
                                                else if (credentialsSource != null)
                                                    clientSource = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
                                                else
                                                    clientSource = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);
                                                blEWSRetry = false;
                                            }
                                            catch
                                            {
                                            }
                                            if (blEWSRetry)
                                            {
                                                strMessage = "Problem in backup. Please try again or Contact Support.";
                                                Wizard.TopMostMessageBox.Show(strMessage, strMessageBoxCaption);
                                                blStop = true;
                                                break;
                                            }
                                        }
                                    }

                                    // The resume works as for appointments: one item per page,
                                    // skipping the items already handled that are still listed.
                                    // Items deleted from the folder are no longer listed.
                                    try
                                    {
                                        int iResumePageSize = 1;
                                        int iSkippedPages = 0;
                                        messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, iResumePageSize);
                                        while (true)
                                        {
                                            if (messagesPage.NextPage == null)
                                            {
                                                // The last item listed is where to go on, unless it was handled already.
                                                blInnerBreak = false;
                                                exchMessages = iSkippedPages >= iScannedItems - iDeletedItems ? messagesPage.Items : new ExchangeMessageInfoCollection();
                                                break;
                                            }
                                            else
                                            if (iSkippedPages >= iScannedItems - iDeletedItems)
                                            {
                                                blInnerBreak = false;
                                                exchMessages = messagesPage.Items;
                                                break;
                                            }
                                            else
                                            {
                                                iSkippedPages = iSkippedPages + 1;
                                                messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    continue;
                                }
                                else
                                {
                                    // Paging as for appointments: a 401 refreshes the token and
                                    // retries the same offset, and other errors move one item on.
                                    // Without a next page the folder is done.
                                    if (messagesPage.NextPage != null)
                                    {
                                        int iPageOffset = messagesPage.NextPage.PageOffset;
                                        try
                                        {
                                            messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                            exchMessages = messagesPage.Items;
                                        }
                                        catch (Exception e)
                                        {
                                            if (e.Message.IndexOf("The request failed with HTTP status 401", 0) != -1 || e.Message.IndexOf("401", 0) != -1)
                                            {
                                                RefreshOffice365SourceToken(ref clientSource, strOffice365UserName);
                                                messagesPage.NextPage.PageOffset = iPageOffset;
                                                messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                exchMessages = messagesPage.Items;
                                            }
                                            else
                                            {
                                                messagesPage.NextPage.PageOffset = messagesPage.NextPage.PageOffset + 1;
                                                messagesPage = clientSource.ListMessagesByPage(strSourceFolderUri, messagesPage.NextPage);
                                                exchMessages = messagesPage.Items;
                                            }

                                        }
                                    }
                                    else
                                        break;
                                }
                            }
                            try
                            {
                                // Per-folder summary. Type 25 logs iFoundMails as attachments
                                // deleted, and other types log iDeletedItems, which is raised only
                                // for type 27.
                                if (iSavingType == 25)
                                {
                                    string strLogInfoNext = "Attachments deleted" + " : " + iFoundMails;
                                    WriteLog(strLogInfoNext);
                                }
                                else
                                {
                                    string strLogInfoNext = "Items deleted" + " : " + iDeletedItems.ToString();
                                    WriteLog(strLogInfoNext);
                                }
                            }
                            catch
                            {
                            }
                            // Writers are closed after each folder. Type 4 disposes its writer but
                            // leaves the field set, and type 12 disposes and clears
                            // mboxrdStorageWriter.
                            if (iSavingType == 4)//Mbox
                            {
                                if (mboxrdStorageWriter != null)
                                    mboxrdStorageWriter.Dispose();
                            }
                            else
                                if (iSavingType == 12)
                            {
                                if (FS != null)
                                {
                                    FS.Close();
                                    FS = null;
                                }
                                if (mboxrdStorageWriter != null)
                                {
                                    mboxrdStorageWriter.Dispose();
                                    mboxrdStorageWriter = null;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                try
                {
                    // The source connection is released once the selected entries are done, also
                    // after a stop. Errors while disposing are ignored.
                    clientSource.Dispose();
                }
                catch
                {
                }
                if (blContactsandCalendarsSaved)
                {
                    string strLogInfoNext = "Destination path (Calendars & Contacts): " + strbackUpPath;
                    WriteLog(strLogInfoNext);
                }
            }
            catch
            {
            }
        }
    }
}
