/*
 * Runs each export, extraction or erase job from the wizard form by passing a per-job code and the
 * destination path in txtPath to ReadFolderStructure, then reporting the outcome. When the walk
 * returns, every run method reads blStop to choose an aborted or completed message, writes status
 * lines through WriteLog (except the Thunderbird-named run), and calls ResetAll. It then shows the
 * result in a topmost box, adds a trial notice when blDemo is set, and opens the log and the
 * destination in Explorer if they exist. The rest handles toolbar and menu clicks, collects
 * checked folders from treeViewMail through recursive CheckedNames, keeps child check boxes in
 * step with their parent, confirms stop and exit, and adds or renames tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using Aspose.Email.Mapi;

namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs the job with code 2 over the path in txtPath, and reports only after
        /// ReadFolderStructure has returned. If the walk or the reporting throws, the catch below
        /// shows the message and still calls ResetAll, so the form is reset on failure as well as
        /// on success.
        /// </summary>
        void ConvertToEML()
        {
            try
            {
                // Every run method here passes the same arguments except the first, which selects
                // the job, with txtPath.Text as the root; the call must finish before blStop is
                // read below.
                ReadFolderStructure(2, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                // The outcome goes into strStatus now, before ResetAll runs, so the message shown
                // afterwards does not depend on anything ResetAll changes.
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                // Trim affects only the text shown and logged; the Explorer step opens the
                // untrimmed text copied into stPath, so a path with a trailing space fails
                // Directory.Exists there.
                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                // The log writes have their own empty catch, so a failing WriteLog cannot skip the
                // reset, the message boxes or opening the folders.
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                // Copied before ResetAll so that the Explorer step opens the path as it was for
                // this run, whatever ResetAll does to the form.
                string stPath = txtPath.Text;
                ResetAll();
                // The outcome box comes first; the trial notice, if any, is shown only after this
                // one is dismissed.
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                // In trial mode a second box states the limit; blIMAPProduct chooses between the
                // wording built from ProductNameText and a fixed product string.
                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                // The log is looked for as SavingLog.txt under strInstallationPath; each target is
                // opened only when it exists, so a missing log or destination is skipped without
                // an error.
                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                // Shows only the exception text, with no caption; any log write or Explorer step
                // after the failing point is skipped, but ResetAll still runs.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Same flow as ConvertToEML with job code 25, plus clearing strEmailAddressExtracted
        /// first; the trial notice is worded for attachments rather than messages.
        /// </summary>
        void ExtractEmailAttachments()
        {
            try
            {
                // Cleared before the walk so that entries from an earlier run do not carry over
                // into this one.
                strEmailAddressExtracted.Clear();

                // ReadFolderStructure receives job code 25 here; everything after it depends only
                // on blStop and the form's fields.
                ReadFolderStructure(25, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Email Attachment Extraction aborted.";
                else
                    strStatus = "Email Attachment Extraction completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                // A failing log write is swallowed here so that the user still gets the outcome
                // box.
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Email Attachment Extraction aborted");
                    else
                        WriteLog("Status : Email Attachment Extraction completed successfully");
                }
                catch { }
                // Taken before ResetAll, like every run method here, for the Explorer step at the
                // end.
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                // The trial wording here names a limit on attachments; it is chosen by
                // blIMAPProduct the same way as in the conversion methods.
                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will extract first 20 Email Attachments in trial edition.\r\nPurchase Licensed edition for extracting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will extract first 20 Email Attachments in trial edition.\r\nPurchase Licensed edition for extracting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Runs job code 27. Unlike the other runs, the status text carries no destination hint and
        /// only the status line is logged, not the destination path.
        /// </summary>
        void EraseEmailMessages()
        {
            try
            {
                // Same call shape as the other runs; only the job code differs.
                ReadFolderStructure(27, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Deleting Email Messages aborted.";
                else
                    strStatus = "Deleting Email Messages completed successfully.";

                // Only one log line is written here; a failure while writing it is ignored.
                try
                {
                    if (blStop == true)
                        WriteLog("Status : Deleting Email Messages erasing aborted");
                    else
                        WriteLog("Status : Deleting Email Messages erasing completed successfully");
                }
                catch { }
                // The destination is still opened in Explorer after an erase run if the path
                // exists.
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                // This trial notice does not depend on blIMAPProduct. It names the Spam, Trash,
                // Deleted Items and Bulk Mail folders, the same names CheckedNames keeps when
                // blDemo is set.
                if (blDemo)
                {
                    strStatus = "Trial version of LanvoTro EmailRaser Wizard will delete only first 25 Email Messages or Attachments from Spam, Trash, Deleted Items or Bulk Mail folder Only." +
                    "\r\n\r\nTo Remove All Email Messages or Attachments, please Order Licensed version.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Same flow as ExtractEmailAttachments with job code 24, including clearing
        /// strEmailAddressExtracted before the walk; the trial text is worded for address
        /// extraction.
        /// </summary>
        void ExtractEmailAddress()
        {
            try
            {
                // Must run before ReadFolderStructure, because the walk for this job starts from
                // the cleared collection.
                strEmailAddressExtracted.Clear();

                ReadFolderStructure(24, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Email Address Extraction aborted.";
                else
                    strStatus = "Email Address Extraction completed successfully.";

                // As in the other runs, the trimmed path is shown while the untrimmed one is
                // opened later.
                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Email Address Extraction aborted");
                    else
                        WriteLog("Status : Email Address Extraction completed successfully");
                }
                catch { }
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                // The trial text is worded for addresses, and ProductNameText is used only when
                // blIMAPProduct is set.
                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will extract Email Address for first 25 messages in trial edition.\r\nPurchase Licensed edition for extracting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will extract Email Address for first 25 messages in trial edition.\r\nPurchase Licensed edition for extracting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 19; reporting, logging, trial notice and Explorer steps
        /// match ConvertToEML word for word.
        /// </summary>
        void ConvertToCSV()
        {
            try
            {
                // Only this code separates the run from the other conversions; the message texts
                // are shared.
                ReadFolderStructure(19, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                // Captured before the reset for the Directory.Exists check and Explorer launch at
                // the end.
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 1, otherwise the same flow as ConvertToEML.
        /// </summary>
        void ConvertToMSG()
        {
            try
            {
                // Blocks until the whole tree under txtPath has been walked for this job.
                ReadFolderStructure(1, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                string stPath = txtPath.Text;
                // Reset comes before any message box, so the form is back in its idle state while
                // the user reads the result.
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 5, reported with the shared conversion wording.
        /// </summary>
        void ConvertToPDF()
        {
            try
            {
                // The walk's result is seen here only through blStop; no return value is used.
                ReadFolderStructure(5, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                // Kept apart from the trimmed text used in strStatus and in the log.
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 6, otherwise identical to ConvertToEML.
        /// </summary>
        void ConvertToXPS()
        {
            try
            {
                // Any exception from the walk skips the reporting below and goes straight to the
                // outer catch.
                ReadFolderStructure(6, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                // Both Explorer calls are independent: the log may open even when the destination
                // folder does not exist, and the other way round.
                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 7, using the shared conversion status and log lines.
        /// </summary>
        void ConvertToRTF()
        {
            try
            {
                // The first argument is the only value that differs from the other conversion
                // methods.
                ReadFolderStructure(7, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                // The trial notice is shown only after the outcome box is closed, and only when
                // blDemo is set.
                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 8, otherwise the same as the other conversion methods.
        /// </summary>
        void ConvertToDOC()
        {
            try
            {
                // blStop is checked only after this call returns, so an early stop is reported as
                // aborted.
                ReadFolderStructure(8, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                // Taken before ResetAll for the Explorer launch at the end.
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 12. It writes nothing through WriteLog, and its status text
        /// asks the user to look in the mail client for a folder named after the path rather than
        /// in a destination folder.
        /// </summary>
        void ConvertToThunderbird()
        {
            try
            {
                // Same call shape as the other runs, with txtPath.Text passed as given.
                ReadFolderStructure(12, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                // The trimmed path is used only in the message; stPath below keeps the untrimmed
                // text for the Explorer step.
                string strPath = txtPath.Text.Trim();

                strStatus = strStatus + " Please open Mozilla Thunderbird & check for converted folder " + strPath;

                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                // The log is still opened if it exists, although this run writes no status lines
                // of its own.
                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 4, reported and logged like ConvertToEML.
        /// </summary>
        void ConvertToMBOX()
        {
            try
            {
                // The job code is the first argument; the remaining arguments are the same as in
                // the other runs.
                ReadFolderStructure(4, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                // Destination and status lines go to the log in this order; any failure while
                // writing them is ignored.
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Conversion run with job code 3, otherwise identical to the other conversion methods.
        /// </summary>
        void ConvertToHTML()
        {
            try
            {
                // Synchronous walk; nothing below runs until it returns or throws.
                ReadFolderStructure(3, null, null, txtPath.Text, "", "", null, null, null);

                string strStatus;
                if (blStop == true)
                    strStatus = "Conversion aborted.";
                else
                    strStatus = "Conversion completed successfully.";

                strStatus = strStatus + " Please check destination folder " + txtPath.Text.Trim();
                try
                {
                    string strDestinationPath;
                    strDestinationPath = "Destination path : " + txtPath.Text.Trim();
                    WriteLog(strDestinationPath);

                    if (blStop == true)
                        WriteLog("Status : Conversion aborted");
                    else
                        WriteLog("Status : Conversion completed successfully");
                }
                catch { }
                // Copied before the reset, as in every run method here.
                string stPath = txtPath.Text;
                ResetAll();
                Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strStatus = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strStatus = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    Wizard.TopMostMessageBox.Show(strStatus, strMessageBoxCaption);
                }

                String stTxtPath = strInstallationPath + "\\SavingLog.txt";
                if (File.Exists(stTxtPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stTxtPath);
                }
                if (Directory.Exists(stPath) == true)
                {
                    System.Diagnostics.Process.Start("Explorer.exe", stPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Cuts the text at its last backslash, e.g. C:\Mail\Inbox gives C:\Mail and C:\ gives C:.
        /// Text with no backslash comes back unchanged, and a null path throws from LastIndexOf.
        /// </summary>
        string ReturnFolderPath(string path)
        {
            int iLastBackslash = path.LastIndexOf(@"\");
            return (iLastBackslash != -1) ? path.Substring(0, iLastBackslash) : path;
        }

        /// <summary>
        /// Opens a web page with the shell, chosen by the first product flag that is set, in a
        /// fixed order. blIMAPProduct uses strProductBuyNowLink, four other flags each have a fixed
        /// page, and a default page applies when none is set; each branch returns, so only one page
        /// opens.
        /// </summary>
        void mItemPGuide_Click(object sender, EventArgs e)
        {
            if (this.blIMAPProduct == true)
            {
                System.Diagnostics.Process.Start(strProductBuyNowLink);
                return;
            }

            if (this.blCalromexProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-two.example/email/backup.html");
                return;
            }

            if (this.blBelrotiaProduct == true)
            {
                System.Diagnostics.Process.Start("http://www.vendor-three.example/email/backup/");
                return;
            }

            if (this.blRTProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-four.example/email/backup/");
                return;
            }

            if (this.blDalvoVelProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-five.example/email-backup-wizard.html");
                return;
            }

            System.Diagnostics.Process.Start("https://www.vendor-one.example/delete-all-email-messages/");
        }

        /// <summary>
        /// Same order of flags and same target pages as mItemPGuide_Click, so a change to one
        /// handler must be mirrored in the other.
        /// </summary>
        void mItemWebsite_Click(object sender, EventArgs e)
        {
            if (this.blIMAPProduct == true)
            {
                System.Diagnostics.Process.Start(strProductBuyNowLink);
                return;
            }

            if (this.blCalromexProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-two.example/email/backup.html");
                return;
            }

            if (this.blBelrotiaProduct == true)
            {
                System.Diagnostics.Process.Start("http://www.vendor-three.example/email/backup/");
                return;
            }

            if (this.blRTProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-four.example/email/backup/");
                return;
            }

            if (this.blDalvoVelProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-five.example/email-backup-wizard.html");
                return;
            }

            System.Diagnostics.Process.Start("https://www.vendor-one.example/delete-all-email-messages/");
        }

        /// <summary>
        /// Same flag order as the two menu handlers, but the page opened when blRTProduct is set
        /// differs from theirs.
        /// </summary>
        private void tBarButton4_Click(object sender, EventArgs e)
        {
            if (this.blIMAPProduct == true)
            {
                System.Diagnostics.Process.Start(strProductBuyNowLink);
                return;
            }

            if (this.blCalromexProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-two.example/email/backup.html");
                return;
            }

            if (this.blBelrotiaProduct == true)
            {
                System.Diagnostics.Process.Start("http://www.vendor-three.example/email/backup/");
                return;
            }

            if (this.blRTProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-four.example/email/backup/buy.html");
                return;
            }

            if (this.blDalvoVelProduct == true)
            {
                System.Diagnostics.Process.Start("https://www.vendor-five.example/email-backup-wizard.html");
                return;
            }

            System.Diagnostics.Process.Start("https://www.vendor-one.example/delete-all-email-messages/");
        }

        /// <summary>
        /// Starts the activation program with strKeyPath as its argument, waits for it to exit,
        /// then calls CheckProductMacros and CheckProductMacrosSaving so that both checks see
        /// whatever the program changed.
        /// </summary>
        private void tBarButton5_Click(object sender, EventArgs e)
        {
            // Any failure to find, start or wait for the program is swallowed, with no message to
            // the user.
            try
            {
                string stEXE = strInstallationPath + "\\" + "Activate.exe";

                // Activate.exe is looked for first relative to the current working directory and
                // then under strInstallationPath; only the first one found is started.
                if (File.Exists("Activate.exe") == true)
                {
                    blActivateClicked = true;
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start("Activate.exe", strKeyPath);
                    // WaitForExit blocks this click handler, and so the form, until the program
                    // closes; the two checks run only after that.
                    p.WaitForExit();
                    CheckProductMacros();
                    CheckProductMacrosSaving();
                }
                else if (File.Exists(stEXE) == true)
                {
                    blActivateClicked = true;
                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(stEXE, strKeyPath);
                    p.WaitForExit();
                    CheckProductMacros();
                    CheckProductMacrosSaving();
                }
            }
            catch { }
        }

        /// <summary>
        /// Walks the tree depth first, in node order, and returns the full paths of checked nodes
        /// with the machine-name segment removed. A checked node whose path equals the machine name
        /// adds an empty string. Tags of the kept nodes are appended to ListSelectedTag, which is
        /// shared by every recursive call.
        /// </summary>
        List<string> CheckedNames(System.Windows.Forms.TreeNodeCollection theNodes, ref List<string> ListSelectedTag)
        {
            List<String> list = new List<String>();
            if (theNodes != null)
            {
                foreach (System.Windows.Forms.TreeNode node in theNodes)
                {
                    if (node.Checked == true)
                    {
                        bool blIAdd = true;
                        // FullPath joins node texts with the tree's PathSeparator, a backslash by
                        // default. For example, PC1\Inbox\Spam becomes Inbox\Spam. Replace removes
                        // every occurrence of this text, not only the leading one.
                        string stEnvMachineName = (System.Environment.MachineName + "\\");
                        if (node.FullPath != System.Environment.MachineName)
                        {
                            string fullPath = node.FullPath.Replace(stEnvMachineName, "");

                            // In trial mode a checked folder is kept only if its path contains
                            // Spam, Trash, Deleted Items or Bulk Mail anywhere, compared
                            // case-sensitively. Each matching name adds the path again, so
                            // Inbox\Trash\Spam is added twice. A node with no match adds no path
                            // and no tag.
                            if (blDemo)
                            {
                                blIAdd = false;
                                int iPositionS;
                                iPositionS = fullPath.LastIndexOf("Spam");
                                if (iPositionS != -1 && fullPath.Length > 0)
                                {
                                    blIAdd = true;
                                    list.Add(fullPath);
                                }

                                iPositionS = fullPath.LastIndexOf("Trash");
                                if (iPositionS != -1 && fullPath.Length > 0)
                                {
                                    blIAdd = true;
                                    list.Add(fullPath);
                                }

                                iPositionS = fullPath.LastIndexOf("Deleted Items");
                                if (iPositionS != -1 && fullPath.Length > 0)
                                {
                                    blIAdd = true;
                                    list.Add(fullPath);
                                }

                                iPositionS = fullPath.LastIndexOf("Bulk Mail");
                                if (iPositionS != -1 && fullPath.Length > 0)
                                {
                                    blIAdd = true;
                                    list.Add(fullPath);
                                }
                            }
                            else
                                list.Add(fullPath);
                        }
                        else
                            list.Add("");
                        // A null Tag makes ToString throw and the catch adds an empty string
                        // instead, so each kept node adds exactly one tag entry. A node skipped in
                        // trial mode adds none.
                        try
                        {
                            if (blIAdd == true)
                                ListSelectedTag.Add(node.Tag.ToString());
                        }
                        catch
                        {
                            ListSelectedTag.Add("");
                        }
                    }
                    // Children are visited whether or not this node is checked, and their paths
                    // are appended after this node's entry.
                    list.AddRange(CheckedNames(node.Nodes, ref ListSelectedTag));
                }
            }
            return list;
        }
        /// <summary>
        /// Moves tabControlMsg to the next page. The index rises by one for each of batch mode and
        /// proxy that is checked: neither gives 1, either one gives 2, and both give 3.
        /// </summary>
        void tBarButtonExport_Click(object sender, EventArgs e)
        {
            if (this.checkBoxBatchMode.Checked == true)
                this.tabControlMsg.SelectedIndex = 2;
            else
                this.tabControlMsg.SelectedIndex = 1;

            if (this.checkBoxProxy.Checked == true)
            {
                if (this.checkBoxBatchMode.Checked == true)
                    this.tabControlMsg.SelectedIndex = 3;
                else
                    this.tabControlMsg.SelectedIndex = 2;
            }

            // Only blIMAPProduct builds whose ProductRegistryValue is not one of the listed values
            // swap pictureBoxIMAP for the mail tree; every other case only hides
            // objectListViewSource.
            if (blIMAPProduct &&
                    ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" &&
                    ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" &&
                    ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
            {
                this.pictureBoxIMAP.Visible = false;
                this.treeViewMail.Visible = true;
            }
            else
                this.objectListViewSource.Visible  = false;

            // Export is switched off and the source button on, so a further click on Export has no
            // effect until its Enabled is set again.
            this.tBarButtonExport.Enabled = false;
            this.toolStripButtonSource.Enabled = true;
        }

        void tBarMenuItemSaveAs_Click(object sender, EventArgs e)
        {
            // Without a selection there is nothing to index, so the handler stops here with a
            // prompt.
            if (listViewAttachments.SelectedItems.Count <= 0)
            {
                MessageBox.Show("Please Select A File To Save!");
                return;
            }
            // Uses the first selected item's position in listViewAttachments as the index into
            // attachmentList, so both lists must hold the attachments in the same order.
            MapiAttachment attachment = attachmentList[listViewAttachments.Items.IndexOf(listViewAttachments.SelectedItems[0])];
            // The filter label and its pattern both come from the extension of FileName.
            saveFileDialog.Filter = Path.GetExtension(attachment.FileName) + "|*" + Path.GetExtension(attachment.FileName);
            // Only the file-name part is offered, so any folder part inside FileName is dropped
            // from the proposal.
            saveFileDialog.FileName = Path.GetFileName(attachment.FileName);

            // The attachment is written only when the user confirms; cancelling saves nothing.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
                attachment.Save(saveFileDialog.FileName);
        }
        /// <summary>
        /// Expands the node and copies its new check state to its direct children. Setting a
        /// child's Checked raises AfterCheck again for that child, so the state spreads down the
        /// whole subtree, one level per event.
        /// </summary>
        void treeViewMail_AfterCheck(object sender, TreeViewEventArgs e)
        {
            e.Node.ExpandAll();
            if (e.Node.Nodes.Count != 0)
            {
                if (e.Node.Checked)
                    CheckAllChildNodes(e.Node);
                else
                    UncheckChildNodes(e.Node);
            }
        }
        /// <summary>
        /// Sets each direct child's Checked to the parent's current value; AfterCheck then carries
        /// the change to deeper levels.
        /// </summary>
        void CheckAllChildNodes(TreeNode parentNode)
        {
            foreach (TreeNode childNode in parentNode.Nodes)
            {
                childNode.Checked = parentNode.Checked;
            }
        }
        /// <summary>
        /// Like CheckAllChildNodes, this copies the parent's current Checked value to each direct
        /// child rather than forcing false.
        /// </summary>
        void UncheckChildNodes(TreeNode parentNode)
        {
            foreach (TreeNode childNode in parentNode.Nodes)
            {
                childNode.Checked = parentNode.Checked;
            }
        }
        /// <summary>
        /// Asks for confirmation only while backgroundSavingWorker exists and is busy; otherwise
        /// the click does nothing. Yes sets blStopButton and No clears it; this handler does not
        /// call CancelAsync on the worker.
        /// </summary>
        void tBarStop_Click(object sender, EventArgs e)
        {
            bool blSavingProcess = false;
            if (backgroundSavingWorker != null)
            {
                if (backgroundSavingWorker.IsBusy == true)
                {
                    blSavingProcess = true;
                }
            }

            if (blSavingProcess == true)
            {
                string strCaption = "Are you sure you want to stop ?";
                MessageBoxButtons msgButtons = MessageBoxButtons.YesNo;
                DialogResult drMessageBoxResult = MessageBox.Show(strCaption, strMessageBoxCaption, msgButtons, MessageBoxIcon.Question);
                if (drMessageBoxResult == DialogResult.Yes)
                {
                    this.blStopButton = true;
                }
                else
                {
                    this.blStopButton = false;
                }
            }
        }

        /// <summary>
        /// While thread is alive, the close is refused with a warning. Otherwise the user confirms,
        /// and Yes deletes strTemporaryPath recursively and ends the process with Kill, so no later
        /// closing or disposal code of the form runs.
        /// </summary>
        void Wizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                bool blStatus = false;
                // A null thread, or an exception from IsAlive, leaves blStatus false, so the exit
                // prompt below is shown.
                if (thread != null)
                {
                    try
                    {
                        if (thread.IsAlive == true)
                        {
                            // The worker waits at its next progress report while the modal
                            // warning is shown (not at an arbitrary point, so it holds no lock),
                            // and goes on when the box closes.
                            blPauseWorker = true;
                            blStatus = true;

                            string strCaption = "Conversion is in progress. Click on Stop button first if you want to close the software";
                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            DialogResult result;

                            result = MessageBox.Show(strCaption, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                            // The flag is cleared as soon as the warning is dismissed, so the run
                            // goes on from where it waited.
                            blPauseWorker = false;
                            // The form stays open; the user has to stop the run and then close
                            // again to reach the exit prompt.
                            e.Cancel = true;
                        }
                    }
                    catch
                    {
                        blStatus = false;
                    }
                }
                if (blStatus == false)
                {
                    string strCaption = "Do you want to Exit.";
                    MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                    DialogResult result;

                    result = MessageBox.Show(strCaption, strMessageBoxCaption, buttons, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            // A failed delete, for instance a missing folder or a file still in
                            // use, is ignored so the exit still goes ahead.
                            Directory.Delete(strTemporaryPath, true);
                        }
                        catch { }
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                    else
                    {
                        // Answering No keeps the form open.
                        e.Cancel = true;
                    }
                }
            }
            catch
            {}
        }
        #region Rename TreeNode
        /// <summary>
        /// Sets the shown text and stores strFullPath in Tag, the value CheckedNames reads for each
        /// kept node. A null treeNode throws inside the try and is ignored, leaving the tree
        /// unchanged.
        /// </summary>
        public void RenameTreeNode(System.Windows.Forms.TreeNode treeNode, string strNodeText, string strFullPath)
        {
            try
            {
                treeNode.Text = strNodeText;
                treeNode.Tag = strFullPath;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Add TreeNode
        /// <summary>
        /// The first node added becomes the root and is selected. Every later node goes under
        /// parentNode, and the tree is then expanded fully, or only at the root for impersonation or
        /// batch mode so that large trees stay collapsed.
        /// </summary>
        public void AddTreeNode(System.Windows.Forms.TreeNode parentNode, string strSource, int iImageIndex, int iSelectedImageIndex)
        {
            // The label is updated for every node added, the root included.
            labelTree.Text = strSource + " Added. Please wait...";
            if (this.treeViewMail.Nodes.Count == 0)
            {
                // Key and text are both strSource; parentNode is not used for this first node even
                // when one is passed.
                treeNodeInserted = treeViewMail.Nodes.Add(strSource, strSource, iImageIndex, iSelectedImageIndex);
                this.treeViewMail.SelectedNode = this.treeViewMail.Nodes[0];
                this.treeViewMail.Focus();
            }
            else
            {
                // parentNode must not be null here, because no catch surrounds this Add.
                // treeNodeInserted is overwritten with the newest node on every call.
                treeNodeInserted = parentNode.Nodes.Add(strSource, strSource, iImageIndex, iSelectedImageIndex);
                // For these four values of iListViewSelectedIndex the impersonation check box
                // decides how far to expand; for any other value the batch-mode check box decides.
                if (this.iListViewSelectedIndex == 5 || this.iListViewSelectedIndex == 41 || this.iListViewSelectedIndex == 75 || this.iListViewSelectedIndex == 90)
                {
                    if (checkBoxOffice365Impersonation.Checked == true)
                    {
                        this.treeViewMail.Nodes[0].Expand();
                    }
                    else
                    {
                        this.treeViewMail.ExpandAll();
                    }
                }
                else
                {
                    if (checkBoxBatchMode.Checked == true)
                    {
                        this.treeViewMail.Nodes[0].Expand();
                    }
                    else
                    {
                        this.treeViewMail.ExpandAll();
                    }
                }
            }
        }
        #endregion
    }
}
