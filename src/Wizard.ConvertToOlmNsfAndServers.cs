/*
 * Runs the last step of the wizard for several kinds of target: an archive file for Outlook for
 * Mac, a Notes mail database, IMAP mail services, and Exchange or Microsoft 365 mailboxes reached
 * through an EWS client. Each Convert method prepares its target from form fields such as txtPath,
 * the user names, host, port and checkboxes, then calls ReadFolderStructure with a numeric
 * selector and the prepared path or client. Afterwards it builds a result text from blStop, writes
 * it through WriteLog, calls ResetAll, shows the text, adds a trial notice when blDemo is set, and
 * opens SavingLog.txt from strInstallationPath in Explorer. For IMAP targets, checkBoxChilkatSave
 * and iWritingMethod choose one of three client libraries, and the same choice decides how that
 * client is later closed. Errors in the main flow end in a message box followed by ResetAll, while
 * errors in cleanup and logging are ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net.Mime;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Smtp;
using Aspose.Email.Mapi;
using Aspose.Email.Clients;
using Aspose.Email.Mime;
using Aspose.Email.Imap;
using MailBee.ImapMail;
using MailBee.Mime;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService.Data;
using Domino;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Chilkat;
using Aspose.Email;
using Aspose.Email.Charset;
using Aspose.Email.AutoDiscover;
using NReco.PdfGenerator;
using iTextSharp.text.pdf;
using iTextSharp.text.xml.xmp;
using iTextSharp.text;
namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Converts Zimbra Files to OLM
        /// </summary>
        private void ConvertToOLM()
        {
          
            // Builds one or more .olm archives from folders on disk. ReadFolderStructure runs over
            // the whole txtPath tree before any archive is written. Any exception that reaches the
            // final handler, including those rethrown by the inner blocks, shows its message and
            // resets the form, so a failed run shows no completion text and opens no folder.
            try
            {
                // The first argument is a selector that ReadFolderStructure receives unchanged.
                // Here it gets the source path typed in txtPath, and the remaining path, string
                // and client slots are empty or null.
                ReadFolderStructure(26, null, null, txtPath.Text, "", "", null, null, null);
                // strPath keeps the path as typed, for the log line below. strSourcePath cannot be
                // used for that because it is overwritten, first with each subfolder and then with
                // that subfolder's Local path.
                string strPath = txtPath.Text;
                string strSourcePath ;
                try
                {
                    strSourcePath = txtPath.Text.ToString();
                    // In admin or batch mode, each direct subfolder of txtPath is a separate
                    // source and gets its own archive inside it. Otherwise one archive is written
                    // straight into txtPath.
                    if ((blOffice365Admin) || (checkBoxBatchMode.Checked))
                    {
                        // TopDirectoryOnly returns only direct children, so deeper folders are
                        // handled as part of their parent subfolder. If txtPath has no subfolders,
                        // the loop does nothing and the run still reports success further down.
                        string[] subdirectoryEntries = Directory.GetDirectories(strSourcePath, "*.*", System.IO.SearchOption.TopDirectoryOnly);
                        for (int iCurrentSubdirectory = 0; iCurrentSubdirectory < subdirectoryEntries.Length; iCurrentSubdirectory++)
                        {
                            // The output path is reset to empty for every pass, so a value from
                            // the previous subfolder cannot carry over.
                            string strOutputPath = string.Empty;
                            // Taking the source from the array on every pass also undoes the
                            // "\Local" suffix that the cleanup step appended to strSourcePath on
                            // the previous pass.
                            strSourcePath = subdirectoryEntries[iCurrentSubdirectory];
                            // MessageStatusZimbra is called with -1 when each subfolder starts. It
                            // is called with -2 just before that subfolder's Local folder is
                            // deleted.
                            MessageStatusZimbra(-1);
                            try
                            {
                                // The time stamp gives day-month-year and then hours-minutes, all
                                // joined by hyphens, so the file name contains no colon, which
                                // Windows file names cannot hold. The stamp is taken again for
                                // every subfolder, so archives from one run can carry different
                                // minutes.
                                string filename = "Outlook for Mac Archive_" + DateTime.Now.ToString("dd-MM-yyyy hh-mm") + ".olm";
                                // The archive is written inside the folder it was built from. For
                                // a source "D:\Data\UserA" the result is "D:\Data\UserA\Outlook
                                // for Mac Archive_<stamp>.olm".
                                strOutputPath = strSourcePath + "\\" + filename;

                                // A failure for one subfolder ends the run before its working
                                // folder is deleted, and is shown by the outer handler.
                                CreateOLMFile(strSourcePath, strOutputPath);
                            }
                            catch { throw; }

                            // Once the archive is written, the subfolder's Local folder is removed
                            // recursively. A delete error, for example when there is no Local
                            // folder, is ignored so that the loop continues with the next
                            // subfolder.
                            try
                            {
                                strSourcePath = strSourcePath + "\\" + "Local";
                                MessageStatusZimbra(-2);
                                Directory.Delete(strSourcePath, true);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Single-source path: exactly one archive is written into txtPath. If
                        // CreateOLMFile throws, the cleanup and logging below are skipped and the
                        // exception goes to the outer handler.
                        try
                        {
                            string filename = "Outlook for Mac Archive_" + DateTime.Now.ToString("dd-MM-yyyy hh-mm") + ".olm";
                            string strOutputPath = txtPath.Text.ToString() + "\\" + filename;

                            // The source folder is txtPath itself, the same folder that
                            // ReadFolderStructure was given at the start.
                            CreateOLMFile(txtPath.Text.ToString(), strOutputPath);
                        }
                        catch { throw; }

                        // This is the same cleanup as in batch mode, for txtPath\Local. A failed
                        // delete is ignored and does not change the reported status.
                        try
                        {
                            strSourcePath = txtPath.Text.ToString() + "\\" + "Local";
                            MessageStatusZimbra(-2);
                            Directory.Delete(strSourcePath, true);
                        }
                        catch { }
                        // Only the single-source path logs the destination line, and it writes its
                        // status here. Batch mode writes just the status, once, after all
                        // subfolders are done.
                        try
                        {
                            string strLog = "Destination path : " + strPath;
                            WriteLog(strLog);
                            if (blStop == true)
                                WriteLog("Status : Conversion aborted");
                            else
                                WriteLog("Status : Conversion completed successfully");
                        }
                        catch { }
                    }

                }
                // A failed listing or archive is shown by the outer handler, not as success.
                catch { throw; }
                // blStop is read only after all the work, so a stop requested part way through
                // turns the text into "aborted" even though the archives already written stay on
                // disk.
                string strConvertTo;
                if (blStop == true)
                    strConvertTo = "Conversion aborted.";
                else
                    strConvertTo = "Conversion completed successfully.";
                string strDestinationPath;
                // Both branches report txtPath as the destination. Only the batch branch writes
                // the status to the log here, because the single-source branch has already logged
                // it above, so each mode logs its status exactly once.
                if ((blOffice365Admin) || (checkBoxBatchMode.Checked))
                {
                    strConvertTo += " Please check destination folder " + txtPath.Text.ToString();
                    strDestinationPath = txtPath.Text.ToString();
                    #region Writing log in text file
                    try
                    {
                        if (blStop == true)
                            WriteLog("Status : Conversion aborted");
                        else
                            WriteLog("Status : Conversion completed successfully");
                    }
                    catch { }
                    #endregion
                }
                else
                {
                    strConvertTo += " Please check destination folder " + txtPath.Text.ToString();
                    strDestinationPath = txtPath.Text.ToString();
                }
                // ResetAll runs before the result box is shown, so the form is already back in its
                // starting state while the user reads the result.
                ResetAll();
                #region Showing messagebox
                TopMostMessageBox.Show(strConvertTo, strMessageBoxCaption);
                #endregion

                #region Try Version warning
                // The trial notice is shown only when blDemo is set, and only after the result
                // box. blIMAPProduct decides whether the notice starts with ProductNameText or
                // with a fixed product name.
                if (blDemo == true)
                {
                    string strTryVersionMessage;
                    if (blIMAPProduct == true)
                        strTryVersionMessage = ProductNameText + " Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    else
                        strTryVersionMessage = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    TopMostMessageBox.Show(strTryVersionMessage, strMessageBoxCaption);
                }
                #endregion
                // Given a file path, Explorer.exe opens that file with its associated program. The
                // File.Exists check means nothing is opened when no log file has been written yet.
                string strLogFile = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(strLogFile))
                    Process.Start("Explorer.exe", strLogFile);
                // Given a folder, Explorer opens a window on it. strDestinationPath is txtPath in
                // both modes, so this shows where the archives were written.
                if (Directory.Exists(strDestinationPath))
                    Process.Start("Explorer.exe", strDestinationPath);
            }
            catch (Exception ex)
            {
                // This handler receives everything rethrown by the inner catch blocks as well as
                // errors from ReadFolderStructure. ResetAll comes after the message so that the
                // form can be used again.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Converts Zimbra Files to NSF
        /// </summary>
        private void ConvertToNSF()
        {
            // Creates one Notes mail database from the mail template that matches the installed
            // Notes release, then fills it through ReadFolderStructure. A failure to start Notes,
            // or to create the database, ends the method early with its own message and a reset.
            // Any later failure goes to the generic handler at the end.
            try
            {
                string strMailPath = string.Empty;
                string strMailTemplate = string.Empty;
                // strActualVersion is shared state. Clearing it first means that a failed Notes
                // start cannot leave behind the version from an earlier run.
                strActualVersion = string.Empty;
                try
                {
                    MessageStatus(-1);

                    // The Notes session object is created here and kept in the shared field
                    // m_Nsfsession. Any failure while creating or initializing it falls into the
                    // catch below, which reports Notes as missing.
                    m_Nsfsession = new NotesSessionClass();
                    m_Nsfsession.Initialize("");
                    string strNotesVersion = m_Nsfsession.NotesVersion;
                    // Removing the "Release " prefix leaves the text starting with the version
                    // digits, so the next step can take the first three characters.
                    strNotesVersion = strNotesVersion.Replace("Release ", "");
                    // For a version text "A.B..." the first three characters are "A.B". A text
                    // shorter than three characters throws here and is reported by the same "not
                    // found" message.
                    strActualVersion = strNotesVersion.Substring(0, 3);
                    if (strActualVersion.Length > 0)
                    {
                        // The dot is removed, giving "AB". Then every '0' is removed, so a version
                        // whose text begins "A.0" leaves only "A", and the template name built
                        // from it is "mailA.ntf".
                        strActualVersion = strActualVersion.Replace(".", "");
                        strActualVersion = strActualVersion.Replace("0", "");
                    }

                }
                catch
                {
                    string strErrorLotusNotes = "Lotus notes not found installed or found missing. Kindly contact support.";
                    TopMostMessageBox.Show(strErrorLotusNotes, strMessageBoxCaption, MessageBoxButtons.OK);
                    ResetAll();
                    return;
                }
                // The template handle is declared outside the try blocks so that it can be
                // released together with the other Notes objects after the folder walk.
                NotesDatabase templateDatabase = null;
                try
                {
                    // Both shared database fields are cleared before anything is created. In batch
                    // mode nothing is created here, so m_Mail stays null and no database from an
                    // earlier run is reused.
                    m_Contact = null;
                    m_Mail = null;
                    // Only in single mode is the database created here, at the file path typed in
                    // txtPath.
                    if (checkBoxBatchMode.Checked == false)
                    {
                        strMailPath = txtPath.Text;
                        // The template file name comes from the parsed version. If no template
                        // with that name exists, the calls below fail and the catch ends the run.
                        strMailTemplate = "mail" + strActualVersion + ".ntf";
                        // An empty server name means the template is looked up on the local Notes
                        // client rather than on a server.
                        templateDatabase = m_Nsfsession.GetDatabase("", strMailTemplate, true);
                        // The new database is created locally at strMailPath from the template's
                        // design. The third argument asks it to inherit later design changes from
                        // that template.
                        m_Mail = templateDatabase.CreateFromTemplate("", strMailPath, true);
                        // The ACL entry "Default" covers every user who is not listed by name, so
                        // those users get reader access to the new database.
                        m_Mail.GrantAccess("Default", ACLLEVEL.ACLLEVEL_READER);
                    }
                }
                catch 
                {
                    // Any failure while creating the database ends the run here, before
                    // ReadFolderStructure, with its own message and a reset.
                    string strErrorNsfCreate = "Unable to create Lotus Notes Mail Nsf. Kindly contact support.";
                    TopMostMessageBox.Show(strErrorNsfCreate, strMessageBoxCaption, MessageBoxButtons.OK);
                    ResetAll();
                    return;
                }
                // The folder walk starts only after the database exists in single mode. It is
                // given selector 10 and the path from txtPath.
                ReadFolderStructure(10, null, null, txtPath.Text, "", "", null, null, null);
                try
                {
                    // Setting these fields to null only drops this form's references. The COM
                    // objects behind them are released when the runtime finalizes their wrappers.
                    m_Contact = null;
                    m_Mail = null;
                    templateDatabase = null;
                    m_Nsfsession = null;
                }
                catch { }
                string strConvertTo;
                if (blStop == true)
                    strConvertTo = "Conversion aborted.";
                else
                    strConvertTo = "Conversion completed successfully.";
                // The trimmed txtPath is what the result text reports as the destination. In
                // single mode that is the database file path.
                string strTargetPath = txtPath.Text.Trim();
                strConvertTo += " Please check destination folder " + strTargetPath;
                #region Writing log in text file
                try
                {
                    // The log records the trimmed path and then the status, in that order, which
                    // matches what the other Convert methods write.
                    string strLog = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strLog);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                #endregion
                // In single mode, txtPath names the database file, so the folder to open is
                // everything up to and including the last backslash. In batch mode it is txtPath
                // itself.
                string strDestinationPath = string.Empty;
                if (checkBoxBatchMode.Checked == false)
                {
                    // Example: "C:\Out\mail.nsf" has its last backslash at index 6, and Remove(7)
                    // keeps "C:\Out\". A path with no backslash leaves this empty, and the
                    // Directory.Exists check below then opens no folder.
                    int iLastBackslash = txtPath.Text.LastIndexOf('\\');
                    if (iLastBackslash != -1)
                    {
                        strDestinationPath = txtPath.Text.Substring(0);
                        strDestinationPath = strDestinationPath.Remove(iLastBackslash + 1);
                    }
                }
                else strDestinationPath = txtPath.Text;
                // The form is reset before any dialog appears, in the same order that ConvertToOLM
                // uses.
                ResetAll();
                #region Showing messagebox
                TopMostMessageBox.Show(strConvertTo, strMessageBoxCaption);
                #endregion

                #region Try Version warning
                // The trial notice uses the same rule as in ConvertToOLM: it appears only when
                // blDemo is set, and blIMAPProduct chooses the name at its start.
                if (blDemo == true)
                {
                    string strTryVersionMessage;
                    if (blIMAPProduct == true)
                        strTryVersionMessage = ProductNameText + " Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    else
                        strTryVersionMessage = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    TopMostMessageBox.Show(strTryVersionMessage, strMessageBoxCaption);
                }
                #endregion

                #region Opening Outpath directory
                // The log file is opened first, then the folder that holds the new database, and
                // each only if it exists.
                string strLogFile = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(strLogFile))
                    Process.Start("Explorer.exe", strLogFile);
                if (Directory.Exists(strDestinationPath))
                    Process.Start("Explorer.exe", strDestinationPath);
                #endregion
            }
            catch (Exception ex)
            {
                // Reached by failures in the folder walk or in the result handling. The early-exit
                // catch blocks above show their own messages and never get here.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Creates IMAP connection with target (through Chilkat, Aspose or MailBee)
        /// </summary>
        /// <returns>Returns status of creating IMAP connection</returns>
        private bool CreateIMAPConnection(ref Chilkat.Imap clientImapTargetCK, ref ImapClient clientImapTargetAsp, ref MailBee.ImapMail.Imap clientImapTargetX)
        {

            #region Disconnecting Connection
            // Replaces the target IMAP client of the library in use and hands it back through the
            // matching ref parameter. The result is true unless a failure is caught on a path that
            // returns false. Any client already in that slot is closed first.
            try
            {
                // Only the client of the active library is closed, and the other ref parameters
                // are left as they are. Closing a client that was never created throws, and that
                // error is ignored by the surrounding catch.
                if (checkBoxChilkatSave.Checked == true)
                {
                    try
                    {
                        clientImapTargetCK.Disconnect();
                    }
                    catch { }
                }
                else
                {
                    if (iWritingMethod == 0)
                        clientImapTargetAsp.Dispose();
                    else
                        clientImapTargetX.Disconnect();
                }

            }
            catch { }
            #endregion
            try
            {
                #region Chilkat
                // The Chilkat path makes a fresh client, unlocks the component, connects over SSL,
                // logs in, and then prepares the top folder.
                if (checkBoxChilkatSave.Checked == true)
                {
                    try
                    {
                        // If creating or unlocking the component throws, an error box is shown and
                        // false is returned before any connection is tried.
                        clientImapTargetCK = new Chilkat.Imap();
                        bool success;
                        success = clientImapTargetCK.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                    }
                    catch
                    {
                        MessageBoxButtons btn = MessageBoxButtons.OK;
                        MessageBox.Show("Error initializing. Please contact support.", strMessageBoxCaption, btn, MessageBoxIcon.Error);
                        return false;
                    }
                    // The Chilkat client always uses SSL, on the port held in iPortNoTarget. The
                    // Aspose path uses SecurityOptions.Auto instead, and the MailBee path passes
                    // only host and port.
                    clientImapTargetCK.Ssl = true;
                    clientImapTargetCK.Port = iPortNoTarget;

                    // Connect and Login report failure through their return values rather than by
                    // throwing, and each failure returns false at once.
                    bool bTargetSuccess = clientImapTargetCK.Connect(strHostTarget);
                    bool bFolderCreated = true;

                    if (bTargetSuccess != true)
                    {
                        return false;
                    }
                    //  Authenticate by sending the IMAP LOGIN command.
                    bTargetSuccess = clientImapTargetCK.Login(strMailUserNameTarget, strMailPasswordTarget);
                    if (bTargetSuccess != true)
                    {
                        return false;
                    }
                    // The top folder is prepared only when neither the source nor the target batch
                    // checkbox is ticked. In either batch mode the connection is still made and
                    // true is returned, but no folder is touched.
                    if (checkBoxBatchMode.Checked == false && checkBoxBatchModeTarget.Checked == false)
                    {
                        // The folder name starts as txtPath. When default folders are off, the
                        // source user name is then added as one more level.
                        string strTargetFolderName = txtPath.Text.ToString();
                      
                        string strMailbox = string.Empty;
                        try
                        {
                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                            {
                                // Example with txtPath "Zimbra" and user "a.b@host": in flat mode
                                // the name becomes "Zimbra.a_b@host", and otherwise it becomes
                                // "Zimbra/a.b@host". A dot joins the levels in flat mode, so dots
                                // in the user name are replaced to keep it as a single level.
                                strMailbox = strMailUserName;
                                if (blFlatFolderHierarchy)
                                {
                                    strMailbox = strMailbox.Replace('.', '_');
                                    strTargetFolderName = strTargetFolderName + "." + strMailbox;
                                }
                                else
                                    strTargetFolderName = strTargetFolderName + "/" + strMailUserName;

                            }
                           

                            // For these three services no folder is created. Without default
                            // folders the name goes back to plain txtPath, without the user level.
                            // With default folders the name is still plain txtPath at this point,
                            // because the user level was skipped.
                            if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail))
                            {
                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                    strTargetFolderName = txtPath.Text.ToString();
                                else
                                {
                                    try
                                    {
                                        // In default-folder mode, an old folder named after
                                        // txtPath is deleted. A failed delete, for example when
                                        // the folder does not exist, is ignored, and the name is
                                        // then cleared.
                                        clientImapTargetCK.DeleteMailbox(strTargetFolderName);
                                    }
                                    catch { }
                                    strTargetFolderName = string.Empty;
                                }
                            }
                            else
                            {
                                // The other services get the folder created with the user level
                                // included. CreateMailbox reports failure through its return
                                // value, which is kept in bFolderCreated.
                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                    bFolderCreated = clientImapTargetCK.CreateMailbox(strTargetFolderName);
                                else
                                {
                                    try
                                    {
                                        // This is the same default-folder cleanup as for the three
                                        // services above: delete the folder named txtPath, ignore
                                        // any error, and clear the name.
                                        clientImapTargetCK.DeleteMailbox(strTargetFolderName);
                                    }
                                    catch { }
                                    strTargetFolderName = string.Empty;
                                }
                            }
                        }
                        catch { return false; }
                    }
                }
                #endregion
                #region Aspose
                else
                {
                    // Non-Chilkat path: iWritingMethod 0 selects the Aspose client, and any other
                    // value selects the MailBee client. Both build the folder name with the same
                    // rules as the Chilkat path.
                    string strTargetFolderName = txtPath.Text.ToString();
                    string strMailbox = string.Empty;
                    if (iWritingMethod == 0)
                    {
                        // Host, port and the target credentials are all given to the constructor.
                        // No separate connect or login call is made here.
                        clientImapTargetAsp = new ImapClient(strHostTarget, iPortNoTarget, strMailUserNameTarget, strMailPasswordTarget);
                        // The timeout is 400000 milliseconds, which is 400 seconds, for each
                        // operation this client performs.
                        clientImapTargetAsp.Timeout = 400000;
                        // Auto lets the library choose the SSL/TLS mode for the port instead of
                        // forcing one.
                        clientImapTargetAsp.SecurityOptions = SecurityOptions.Auto;
                        if (checkBoxBatchMode.Checked == false && checkBoxBatchModeTarget.Checked == false)
                        {
                            // In the Aspose path every folder error is caught right here, so the
                            // method still returns true after a failed create or check. The
                            // Chilkat and MailBee paths return false for the same kind of failure.
                            try
                            {
                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                {
                                    strMailbox = strMailUserName;
                                    if (blFlatFolderHierarchy)
                                    {
                                        strMailbox = strMailbox.Replace('.', '_');
                                        strTargetFolderName = strTargetFolderName + "." + strMailbox;
                                    }
                                    else
                                        strTargetFolderName = strTargetFolderName + "/" + strMailUserName;
                                }
                               

                                // These are the same three services that skip folder creation on
                                // the Chilkat path, and they are handled with the same rule.
                                if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM) || (iCurrentComboBoxSavingTypeIndex==(int)OutputSaveType.SmarterMail))
                                {
                                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                        strTargetFolderName = txtPath.Text.ToString();
                                    else
                                    {
                                        try
                                        {
                                            clientImapTargetAsp.DeleteFolder(strTargetFolderName);
                                        }
                                        catch { }
                                        strTargetFolderName = string.Empty;
                                    }
                                }
                                else
                                {
                                    
                                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                    {
                                        // The folder is created only if the existence check does
                                        // not find it, so running again into the same folder
                                        // reuses it instead of asking the server to create it a
                                        // second time.
                                        if (!clientImapTargetAsp.ExistFolder(strTargetFolderName))
                                        clientImapTargetAsp.CreateFolder(strTargetFolderName);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // In default-folder mode the delete targets the folder
                                            // named after txtPath, as in the other two paths, and
                                            // any error is ignored.
                                            clientImapTargetAsp.DeleteFolder(strTargetFolderName);
                                        }
                                        catch { }
                                        strTargetFolderName = string.Empty;
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        try
                        {
                            // A new MailBee client replaces whatever the ref parameter held.
                            // Folder setup runs only when both Connect and Login return true.
                            clientImapTargetX = new MailBee.ImapMail.Imap();
                            if (clientImapTargetX.Connect(strHostTarget, iPortNoTarget))
                            {
                                if (clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget))
                                {
                                    if (checkBoxBatchMode.Checked == false && checkBoxBatchModeTarget.Checked == false)
                                    {
                                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                        {
                                            strMailbox = strMailUserName;
                                            if (blFlatFolderHierarchy)
                                            {
                                                strMailbox = strMailbox.Replace('.', '_');
                                                strTargetFolderName = strTargetFolderName + "." + strMailbox;
                                            }
                                            else
                                                strTargetFolderName = strTargetFolderName + "/" + strMailUserName;
                                        }
                                        
                                        // The MailBee path applies the same three-service rule: no
                                        // folder is created, and the name falls back to txtPath or
                                        // is cleared.
                                        if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)||(iCurrentComboBoxSavingTypeIndex==(int)OutputSaveType.IBM)|| (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail))
                                        {
                                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                strTargetFolderName = txtPath.Text.ToString();
                                            else
                                            {
                                                try
                                                {
                                                    clientImapTargetX.DeleteFolder(strTargetFolderName);
                                                }
                                                catch { }
                                                strTargetFolderName = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            {
                                                // The listing uses the target name as its filter. A
                                                // count of zero is taken to mean that the folder is
                                                // not there yet, and only then is it created.
                                                FolderCollection matchingFolders = clientImapTargetX.DownloadFolders(false, null, strTargetFolderName);
                                                if (matchingFolders.Count == 0)
                                                    clientImapTargetX.CreateFolder(strTargetFolderName);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    clientImapTargetX.DeleteFolder(strTargetFolderName);
                                                }
                                                catch { }
                                                strTargetFolderName = string.Empty;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        catch { return false; }
                    }
                }
                #endregion


            }
            catch (Exception)
            {
                // Catches anything thrown outside the inner try blocks, including errors from
                // constructing the Aspose client, and reports them as false.
                return false;
            }
            // The computed folder name stays local to this method. Only the client objects go back
            // to the caller, through the ref parameters.
            return true;

        }

        /// <summary>
        /// Creates IMAP folders at target 
        /// </summary>
        private bool CreateIMAPFolders(Chilkat.Imap clientImapTargetChilkat , ImapClient clientImapTarget, MailBee.ImapMail.Imap clientImapTargetX)
        {
            // Works on a client that is already connected. It makes, or in default-folder mode
            // removes, the folder named exactly txtPath, with no user level added. The library
            // branch follows the same rules as CreateIMAPConnection. False comes back only when an
            // exception escapes the inner catch blocks.
            try
            {
                string strTargetFolderName = txtPath.Text.ToString();
                if (checkBoxChilkatSave.Checked == true)//CK
                {
                    // CreateMailbox signals failure through its return value, which is not checked
                    // here, so a folder that could not be created still gives true.
                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                        clientImapTargetChilkat.CreateMailbox(strTargetFolderName);
                    else
                    {
                        try
                        {
                            clientImapTargetChilkat.DeleteMailbox(strTargetFolderName);
                        }
                        catch { }
                        // Clearing the name has effect only inside this method, and nothing after
                        // it reads the value.
                        strTargetFolderName = string.Empty;
                    }
                }
                else//Aspose
                {
                    // iWritingMethod 0 means the Aspose client here as well. Any other value is
                    // treated as MailBee, and that client must already be connected.
                    if (iWritingMethod == 0)
                    {
                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                        {
                            // The existence check comes before the create, so a folder left from
                            // an earlier run is reused rather than created again.
                            if (!clientImapTarget.ExistFolder(strTargetFolderName))
                                clientImapTarget.CreateFolder(strTargetFolderName);
                        }
                        else
                        {
                            try
                            {
                                clientImapTarget.DeleteFolder(strTargetFolderName);
                            }
                            catch { }
                            strTargetFolderName = string.Empty;
                        }
                    }
                    else//X
                    {
                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                        {
                            // An empty result from the filtered listing means that the folder
                            // named txtPath is absent, and only then is it created.
                            FolderCollection matchingFolders = clientImapTargetX.DownloadFolders(false, null, strTargetFolderName);
                            if (matchingFolders.Count == 0)
                                clientImapTargetX.CreateFolder(strTargetFolderName);
                        }
                        else
                        {
                            try
                            {
                                clientImapTargetX.DeleteFolder(strTargetFolderName);
                            }
                            catch { }
                            strTargetFolderName = string.Empty;
                        }

                    }
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Converts Zimbra Files to Gmail
        /// </summary>
        private void ConvertToGmail()
        {
            // Uploads to an IMAP mail service through the chosen library. It connects, prepares
            // the top folder, runs the folder walk with the live client, and closes the client. It
            // then writes the log and shows a result text that depends on the service. Errors from
            // setup or from the walk are shown, followed by a reset, and the method returns
            // without writing log lines.
            try
            {
                try
                {
                    
                    // The Chilkat path keeps its client local to this method instead of using
                    // CreateIMAPConnection. It repeats the same unlock, SSL, connect and login
                    // steps.
                    if (checkBoxChilkatSave.Checked == true)
                    {
                        Chilkat.Imap clientImapTargetCK = null;
                        try
                        {

                            clientImapTargetCK = new Chilkat.Imap();
                            bool success;
                            success = clientImapTargetCK.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                        }
                        catch
                        {
                            MessageBoxButtons btn = MessageBoxButtons.OK;
                            MessageBox.Show("Error initializing. Please contact support.", strMessageBoxCaption, btn, MessageBoxIcon.Error);
                            // Returning here skips the log, the result text and the reset that
                            // follow. The user sees only the error box.
                            return;
                        }
                        clientImapTargetCK.Ssl = true;
                        clientImapTargetCK.Port = iPortNoTarget;

                        // Login is tried only when Connect succeeded. The folder walk and the
                        // disconnect below run only when both calls succeeded.
                        bool bTargetSuccess = clientImapTargetCK.Connect(strHostTarget);
                        bool bFolderCreated = true;

                        //  Authenticate by sending the IMAP LOGIN command.
                        if (bTargetSuccess == true)
                            bTargetSuccess = clientImapTargetCK.Login(strMailUserNameTarget, strMailPasswordTarget);
                        if (bTargetSuccess == true)
                        {
                            string strTargetFolderName = txtPath.Text.ToString();
                            // When neither batch box is ticked, the name is built and the folder
                            // prepared as in CreateIMAPConnection.
                            if (checkBoxBatchMode.Checked == false && checkBoxBatchModeTarget.Checked == false)
                            {
                                string strMailbox = string.Empty;
                                try
                                {
                                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                    {
                                        strMailbox = strMailUserName;
                                        if (blFlatFolderHierarchy == true)
                                        {
                                            strMailbox = strMailbox.Replace('.', '_');
                                            strTargetFolderName = strTargetFolderName + "." + strMailbox;
                                        }
                                        else
                                            strTargetFolderName = strTargetFolderName + "/" + strMailUserName;

                                    }


                                    if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail))
                                    {
                                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            strTargetFolderName = txtPath.Text.ToString();
                                        else
                                        {
                                            try
                                            {
                                                clientImapTargetCK.DeleteMailbox(strTargetFolderName);
                                            }
                                            catch { }
                                            strTargetFolderName = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            bFolderCreated = clientImapTargetCK.CreateMailbox(strTargetFolderName);
                                        else
                                        {
                                            try
                                            {
                                                clientImapTargetCK.DeleteMailbox(strTargetFolderName);
                                            }
                                            catch { }
                                            strTargetFolderName = string.Empty;
                                        }
                                    }
                                }
                                catch { }
                            }
                            else if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible == true)
                            {
                                // With target batch mode ticked and its checkbox on screen, the
                                // folder named txtPath is deleted before the walk. Any error is
                                // ignored, and the name stays txtPath.
                                try
                                {
                                    clientImapTargetCK.DeleteMailbox(strTargetFolderName);
                                }
                                catch { }
                            }
                            // The walk receives selector 13, the prepared folder name, and the
                            // logged-in Chilkat client. The Aspose and MailBee slots are null.
                            ReadFolderStructure(13, null, null, strTargetFolderName, "", "", null, clientImapTargetCK, null);
                            try
                            {
                                // The connection is closed after the walk, whether the walk
                                // finished or was stopped. Any error while closing is ignored.
                                clientImapTargetCK.Disconnect();
                            }
                            catch { }
                        }
                    }
                    #region Aspose
                    else
                    {
                        // In this path the folder name and both clients are declared outside the
                        // library branches, because the walk call after them needs all three.
                        string strTargetFolderName = txtPath.Text.ToString();
                        string strMailbox = string.Empty;
                        ImapClient clientImapTargetAsp = null;//For Aspose

                        // A MailBee client object exists in both modes, so the MailBee argument
                        // passed to the walk is never null. In MailBee mode it is replaced by a
                        // fresh instance before connecting.
                        MailBee.ImapMail.Imap clientImapTargetX = new MailBee.ImapMail.Imap();//For MailBee

                        if (iWritingMethod == 0)
                        {

                            // The Aspose client is set up with a 400-second timeout and automatic
                            // security, as in CreateIMAPConnection.
                            clientImapTargetAsp = new ImapClient(strHostTarget, iPortNoTarget, strMailUserNameTarget, strMailPasswordTarget);
                            clientImapTargetAsp.Timeout = 400000;
                            clientImapTargetAsp.SecurityOptions = SecurityOptions.Auto;
                            // Building the name and preparing the folder follow the single-mode
                            // rules. Errors in this block are ignored, so the walk still runs.
                            if (checkBoxBatchMode.Checked == false && checkBoxBatchModeTarget.Checked == false)
                            {
                                try
                                {
                                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                    {
                                        strMailbox = strMailUserName;
                                        if (blFlatFolderHierarchy)
                                        {
                                            strMailbox = strMailbox.Replace('.', '_');
                                            strTargetFolderName = strTargetFolderName + "." + strMailbox;
                                        }
                                        else
                                            strTargetFolderName = strTargetFolderName + "/" + strMailUserName;
                                    }
                                  
                                    // For the three services that skip folder creation, the name
                                    // falls back to txtPath, or is cleared in default-folder mode
                                    // after a delete attempt.
                                    if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail))
                                    {
                                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            strTargetFolderName = txtPath.Text.ToString();
                                        else
                                        {
                                            try
                                            {
                                                clientImapTargetAsp.DeleteFolder(strTargetFolderName);
                                            }
                                            catch { }
                                            strTargetFolderName = string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        // The folder is created only when the existence check does
                                        // not find it, so an earlier run's folder is reused.
                                        if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                        {
                                            if (!clientImapTargetAsp.ExistFolder(strTargetFolderName))
                                                clientImapTargetAsp.CreateFolder(strTargetFolderName);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                clientImapTargetAsp.DeleteFolder(strTargetFolderName);
                                            }
                                            catch { }
                                            
                                                strTargetFolderName = string.Empty;
                                        }
                                    }
                                }
                                catch { }
                            }
                            else if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible == true)
                            {
                                try
                                {
                                    // In target batch mode the folder named txtPath is removed
                                    // before the walk, and only when that checkbox is visible.
                                    clientImapTargetAsp.DeleteFolder(strTargetFolderName);
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            try
                            {
                                clientImapTargetX = new MailBee.ImapMail.Imap();

                                // Folder setup runs only after Connect and then Login both return
                                // true. Any exception in this block is ignored, and the walk below
                                // still runs.
                                if (clientImapTargetX.Connect(strHostTarget, iPortNoTarget))
                                {
                                    if (clientImapTargetX.Login(strMailUserNameTarget, strMailPasswordTarget))
                                    {
                                        if (checkBoxBatchMode.Checked == false && checkBoxBatchModeTarget.Checked == false)
                                        {
                                            if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                            {
                                                strMailbox = strMailUserName;
                                                if (blFlatFolderHierarchy)
                                                {
                                                    strMailbox = strMailbox.Replace('.', '_');
                                                    strTargetFolderName = strTargetFolderName + "." + strMailbox;
                                                }
                                                else
                                                    strTargetFolderName = strTargetFolderName + "/" + strMailUserName;
                                            }
                                            

                                            if ((iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM) || (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail))
                                            {
                                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                    strTargetFolderName = txtPath.Text.ToString();
                                                else
                                                {
                                                    try
                                                    {
                                                        clientImapTargetX.DeleteFolder(strTargetFolderName);
                                                    }
                                                    catch { }
                                                    strTargetFolderName = string.Empty;
                                                }
                                            }
                                            else
                                            {
                                                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                                                {
                                                    // A filtered listing with zero entries leads to
                                                    // creating the folder. Otherwise the existing folder
                                                    // is used as it is.
                                                    FolderCollection matchingFolders = clientImapTargetX.DownloadFolders(false, null, strTargetFolderName);
                                                    if (matchingFolders.Count == 0)
                                                        clientImapTargetX.CreateFolder(strTargetFolderName);
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        clientImapTargetX.DeleteFolder(strTargetFolderName);
                                                    }
                                                    catch { }
                                                    strTargetFolderName = string.Empty;
                                                }
                                            }
                                        }
                                        else if (checkBoxBatchModeTarget.Checked && checkBoxBatchModeTarget.Visible == true)
                                        {
                                            try
                                            {
                                                // This is the same target-batch cleanup as in the
                                                // other two paths: delete the folder named txtPath
                                                // and ignore any error.
                                                clientImapTargetX.DeleteFolder(strTargetFolderName);
                                            }
                                            catch { }

                                        }
                                    }

                                }
                            }
                            catch { }
                        }
                        // Both library clients are passed along with the prepared name. Only the
                        // one matching iWritingMethod has been set up, and the Chilkat slot is
                        // null.
                        ReadFolderStructure(13, null, null, strTargetFolderName, "", "", clientImapTargetAsp, null, clientImapTargetX);
                        try
                        {
                            // The client is closed the way its library expects: Dispose for Aspose
                            // and Disconnect for MailBee. Any error is ignored.
                            if (iWritingMethod == 0)
                                clientImapTargetAsp.Dispose();
                            else
                                clientImapTargetX.Disconnect();
                        }
                        catch { }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Errors from client setup or from the walk end the method here. No log lines
                    // are written and no result text is shown.
                    MessageBox.Show(ex.Message);
                    ResetAll();
                    return;
                }
             
                string strConvertTo;
                if (blStop == true)
                    strConvertTo = "Conversion aborted.";
                else
                    strConvertTo = "Conversion completed successfully.";
                // The trimmed txtPath is the folder name that the result text tells the user to
                // look for.
                string strTargetPath = txtPath.Text.Trim();
                try
                {
                    string strLog;
                    // In default-folder mode the destination log line carries no path, because
                    // messages go to the account's own folders rather than under txtPath.
                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                        strLog = "Destination path : " + txtPath.Text.Trim();
                    else
                        strLog = "Destination path :";
                    WriteLog(strLog);
                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                // The extra sentence depends on the chosen saving type. Any type not listed here
                // gets only the base "completed" or "aborted" sentence.
                if (checkBoxCloudDefaultFoldersSave.Checked)
                {
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail)
                        strConvertTo += " Please login to your Gmail account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                        strConvertTo += " Please login to your G Suite account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                        strConvertTo += " Please login to your Yahoo account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                        strConvertTo += " Please login to your Rediffmail account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                        strConvertTo += " Please login to your IBM Verse account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                        strConvertTo += " Please login to your Amazon WorkMail account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                        strConvertTo += " Please login to your IceWarp account & check converted messages in default folder";
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        strConvertTo += " Please login to your Account & check converted messages in default folder";
                }
                else
                {
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Gmail)
                        strConvertTo += " Please login to your Gmail account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.G_Suite)
                        strConvertTo += " Please login to your G Suite account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Yahoo)
                        strConvertTo += " Please login to your Yahoo account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Rediffmail)
                        strConvertTo += " Please login to your Rediffmail account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IBM)
                        strConvertTo += " Please login to your IBM Verse account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Amazon_WorkMail)
                        strConvertTo += " Please login to your Amazon WorkMail account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.IceWarp)
                        strConvertTo += " Please login to your IceWarp account & check for converted folder " + strTargetPath;
                    else if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.SmarterMail)
                        strConvertTo += " Please login to your Account & check for converted folder " + strTargetPath;
                }
                // The form is reset before the log is opened and before the result box appears.
                ResetAll();

                #region Opening Log file
                // Here the log is opened before the result box, unlike the file targets. No
                // destination folder is opened, because the target is a remote account.
                string strLogFile = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(strLogFile))
                    Process.Start("Explorer.exe", strLogFile);
                #endregion

                #region Showing messagebox
                TopMostMessageBox.Show(strConvertTo, strMessageBoxCaption);
                #endregion

                #region Try Version warning
                // The trial notice follows the result box and is shown only when blDemo is set.
                // blIMAPProduct selects the name it starts with.
                if (blDemo == true)
                {
                    string strTryVersionMessage;
                    if (blIMAPProduct == true)
                        strTryVersionMessage = ProductNameText + " Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    else
                        strTryVersionMessage = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    
                    TopMostMessageBox.Show(strTryVersionMessage, strMessageBoxCaption);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Catches failures in building the result text or in opening the log, which the
                // earlier handler does not cover, and resets the form.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Zimbra Files to Microsoft365
        /// </summary>
        private void ConvertToOffice365()
        {
            // Uploads to Microsoft 365 or Outlook.com through the EWS client in the Client
            // property. In single mode it first creates a top folder and stores its path and
            // folder object in shared fields. It then runs the walk with selector 11, logs the
            // result, and shows a text for the chosen service.
            try
            {
                // Batch mode skips the top-folder setup entirely, so strOffice365Path and
                // RootFolder keep whatever values they had before this call.
                if (checkBoxBatchMode.Checked == false)
                {
                    string strPath;
                    // Example with txtPath "Zimbra" and user "a@host": the path is
                    // "Zimbra/a@host". In default-folder mode it is empty.
                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                        strPath = txtPath.Text.ToString() + "/" + strMailUserName;
                    else
                        strPath = string.Empty;
                    // The path is stored in the shared field strOffice365Path even when it is
                    // empty.
                    strOffice365Path = strPath;
                    IEWSClient client = Client;

                    string strRootUri;
                    // The primary-mailbox box selects the mailbox root URI from mailboxInfo.
                    // Otherwise the archive root is used, and concatenating it with "" turns the
                    // enum value into its name, "ArchiveMsgFolderRoot".
                    if (checkBoxPMailbox.Checked)
                        strRootUri = mailboxInfo.RootUri;
                    else
                        strRootUri = WellKnownFolderType.ArchiveMsgFolderRoot + "";
                    // The folder is created under the chosen root and kept in the RootFolder
                    // field. In default-folder mode no folder is created here.
                    if (checkBoxCloudDefaultFoldersSave.Checked == false)
                        RootFolder = client.CreateFolder(strRootUri, strPath);
                }

                // The walk gets selector 11 and no path, so it works from the shared fields set
                // above.
                ReadFolderStructure(11, null, null, "", "", "", null, null, null);

                string strConvertTo;
                if (blStop == true)
                    strConvertTo = "Conversion aborted.";
                else
                    strConvertTo = "Conversion completed successfully.";
                #region Writing log in text file
                try
                {
                    string strLog;
                    // The trimmed txtPath is logged as the destination even in default-folder
                    // mode, unlike the IMAP targets, which log no path in that mode.
                    strLog = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strLog);
                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                #endregion
                string strDestinationPath = txtPath.Text.Trim();
                // The saving type Microsoft365 gets the Office 365 wording. Every other saving
                // type that reaches this method gets the Outlook.com wording.
                if (checkBoxCloudDefaultFoldersSave.Checked)
                {
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365)
                        strConvertTo += " Please login to your Office 365 account & check converted messages in default folder";
                    else
                        strConvertTo += " Please login to your Outlook.com account & check converted messages in default folder";
                }
                else
                {
                    if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365)
                        strConvertTo += " Please login to your Office 365 account & check for converted folder " + strDestinationPath;
                    else
                        strConvertTo += " Please login to your Outlook.com account & check for converted folder " + strDestinationPath;
                }
                // The form is reset before the result box, as in the other Convert methods.
                ResetAll();
                #region Showing messagebox
                TopMostMessageBox.Show(strConvertTo, strMessageBoxCaption);
                #endregion

                #region Try Version warning
                // Same trial rule as the other targets: the notice is shown only when blDemo is
                // set, and blIMAPProduct chooses the name at its start.
                if (blDemo == true)
                {
                    string strTryVersionMessage;
                    if (blIMAPProduct == true)
                        strTryVersionMessage = ProductNameText + " Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    else
                        strTryVersionMessage = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    TopMostMessageBox.Show(strTryVersionMessage, strMessageBoxCaption);
                }
                #endregion
                // Only the log is opened, because the destination is a remote mailbox and there is
                // no local folder to show.
                string strLogFile = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(strLogFile))
                    Process.Start("Explorer.exe", strLogFile);
            }
            catch (Exception ex)
            {
                // Errors from folder creation on the server, from the walk, or from the result
                // steps all end here with a message and a reset.
                MessageBox.Show(ex.Message);
                ResetAll();
            }

        }

        /// <summary>
        /// Converts Zimbra Files to Exchange Server
        /// </summary>
        private void ConvertToExchangeServer()
        {
            // Same flow as ConvertToOffice365, but for Exchange Server. There is no batch check,
            // so the top-folder setup runs every time unless default folders are chosen.
            try
            {
                // The folder path is txtPath joined to the source user name with "/". In
                // default-folder mode it is left empty.
                string strPath;
                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                    strPath = txtPath.Text.ToString() + "/" + strMailUserName;
                else
                    strPath = string.Empty;
                // The path is stored in the shared field strOffice365Path, the same field the
                // Microsoft 365 target uses.
                strOffice365Path = strPath;
                IEWSClient client = Client;

                string strRootUri;
                // The root choice works as for Microsoft 365: the mailbox root URI when the
                // primary-mailbox box is ticked, and otherwise the archive root turned into its
                // name.
                if (checkBoxPMailbox.Checked)
                    strRootUri = mailboxInfo.RootUri;
                else
                    strRootUri = WellKnownFolderType.ArchiveMsgFolderRoot + "";
                // If creating the folder fails, the walk below is skipped and the error goes
                // straight to the handler at the end.
                if (checkBoxCloudDefaultFoldersSave.Checked == false)
                    RootFolder = client.CreateFolder(strRootUri, strPath);

                // The walk gets selector 23 and no path. The root folder it may need is in
                // RootFolder.
                ReadFolderStructure(23, null, null, "", "", "", null, null, null);

                string strConvertTo;
                if (blStop == true)
                    strConvertTo = "Conversion aborted.";
                else
                    strConvertTo = "Conversion completed successfully.";
                #region Writing log in text file
                try
                {
                    string strLog;
                    // The trimmed txtPath is always logged as the destination, whichever folder
                    // mode is set.
                    strLog = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strLog);
                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                #endregion
                string strDestinationPath = txtPath.Text.Trim();
                // Only the folder mode changes the extra sentence, because this method serves a
                // single kind of target.
                if (checkBoxCloudDefaultFoldersSave.Checked)
                    strConvertTo += " Please login to your Exchange Server & check converted messages in default folder";
                else
                    strConvertTo += " Please login to your Exchange Server & check for converted folder " + strDestinationPath;
                // The form is reset before the result box and the trial notice are shown.
                ResetAll();
                #region Showing messagebox
                TopMostMessageBox.Show(strConvertTo, strMessageBoxCaption);
                #endregion

                #region Try Version warning
                // The trial notice appears only when blDemo is set, after the result box.
                if (blDemo == true)
                {
                    string strTryVersionMessage;
                    if (blIMAPProduct == true)
                        strTryVersionMessage = ProductNameText + " Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    else
                        strTryVersionMessage = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition." + "\r\n" + "Purchase Licensed edition for converting all data.";
                    TopMostMessageBox.Show(strTryVersionMessage, strMessageBoxCaption);
                }
                #endregion

                // The log file is opened in Explorer if it exists. No folder is opened for a
                // server target.
                string strLogFile = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(strLogFile))
                    Process.Start("Explorer.exe", strLogFile);
            }
            catch (Exception ex)
            {
                // Catches failures from root-folder creation, the walk, or the result steps, shows
                // the message and resets the form.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }
    }
}
