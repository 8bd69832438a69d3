/*
 * Turns Aspose.Email messages into CSV text and saves their attachments. GetEmailCSVString builds
 * eight quoted fields for one message (delivery time, subject, body, sender, first To, Cc,
 * attachment names, saved-attachments folder), each followed by a comma. It also writes
 * attachments into an Attachments folder under the given path and logs failed saves through
 * WriteLog. GetEmailAddressCSVString, gated by the form's check boxes, gathers sender, To, CC, Bcc
 * and body addresses, the last through ExtractEmails, one per CRLF line. Its duplicate check both
 * reads and extends the strEmailAddressExtracted field.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Aspose.Email;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

using Aspose.Email.Mapi;
using System.Security.Principal;
using System.Security.AccessControl;

namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Appends strLog as one line to SavingLog.txt in strInstallationPath and creates the file
        /// on first use. The empty catch silently drops the line on a missing folder, a locked file
        /// or any other I/O error, so logging cannot interrupt the save that called it.
        /// </summary>
        private void WriteLog(string strLog)
        {
            try
            {
                System.IO.StreamWriter sw;
                FileStream fs = null;
                FileInfo fi;
                string strLogFileName = strInstallationPath + "\\SavingLog.txt";

                fi = new System.IO.FileInfo(strLogFileName);
                // A new file starts empty and FileMode.Append positions the stream at the end, so
                // in both branches the write below adds to earlier entries rather than overwriting
                // them.
                if (fi.Exists == false)
                    fs = fi.Create();
                else
                    fs = new FileStream(strLogFileName, FileMode.Append);

                sw = new System.IO.StreamWriter(fs);
                sw.WriteLine(strLog);
                // Closing the writer also closes the underlying FileStream, which releases the
                // file for the next call.
                sw.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the CSV fields for one message. Each of the eight sections appends exactly one
        /// quoted field: its try block appends only as its last statement, and its catch appends an
        /// empty quoted field instead. A failing value therefore never shifts a later column. Every
        /// field ends with a comma, including the last one, so the returned text ends in a comma.
        /// </summary>
        private string GetEmailCSVString(Aspose.Email.Mapi.MapiMessage mapiMessageItem, Aspose.Email.MailMessage mailMessage, string strFolderPath)
        {
            string strEmailCSVString = String.Empty;
            try
            {
                char chQuote = '"';
                char chComma = ',';

                try
                {

                    DateTime dtDeliveryTime = mapiMessageItem.DeliveryTime;
                    // DateTime.ToString() with no format uses the current culture, so the text in
                    // this column depends on the machine's regional settings; the surrounding
                    // quotes keep any comma in it inside the field.
                    strEmailCSVString = strEmailCSVString + chQuote + dtDeliveryTime.ToString() + chQuote + chComma;
                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }


                // A null subject becomes empty through the ?? operator. Double quotes are removed
                // rather than escaped, so they cannot close the quoted field early.
                try { strEmailCSVString = strEmailCSVString + chQuote + (mapiMessageItem.Subject ?? String.Empty).Replace("\"", "") + chQuote + chComma; }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }

                try
                {
                    // A null Body throws at the Replace below and lands in the catch, which yields
                    // an empty field.
                    string strBody = mapiMessageItem.Body;
                    strBody = strBody.Replace("\"", ""); // Replace Quote to Null string
                    // Remove(32500) drops everything from index 32500 onwards, so a
                    // 40000-character body keeps only characters 0 to 32499.
                    if (strBody.Length > 32500)
                        strBody = strBody.Remove(32500);

                    strEmailCSVString = strEmailCSVString + chQuote + strBody + chQuote + chComma;
                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }



                try
                {
                    string strSender = mapiMessageItem.SenderEmailAddress;
                    strSender = strSender.Replace("\"", ""); // Replace Quote to Null string
                    strSender = strSender.Replace(",", ";");
                    strEmailCSVString = strEmailCSVString + chQuote + strSender + chQuote + chComma;
                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }


                try
                {
                    string strTo = String.Empty;
                    try
                    {
                        // Only the first recipient of the parsed MailMessage is used. If reading
                        // it throws, for example when mailMessage is null, the MAPI DisplayTo text
                        // is used instead with the same cleanup.
                        strTo = mailMessage.To[0].ToString();
                    }
                    catch
                    {
                        strTo = mapiMessageItem.DisplayTo;
                    }
                    strTo = strTo.Replace("\"", ""); // Replace Quote to Null string
                    strTo = strTo.Replace(",", ";");
                    strEmailCSVString = strEmailCSVString + chQuote + strTo + chQuote + chComma;
                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }



                try
                {
                    // Cc is taken only from the MAPI display string and gets the same quote
                    // removal and comma-to-semicolon change as To.
                    string strCc = mapiMessageItem.DisplayCc;
                    strCc = strCc.Replace("\"", ""); // Replace Quote to Null string
                    strCc = strCc.Replace(",", ";");
                    strEmailCSVString = strEmailCSVString + chQuote + strCc + chQuote + chComma;
                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }




                try
                {
                    // Names are joined with a trailing semicolon, so two attachments give
                    // "a.pdf;b.png;" and a message without attachments gives an empty field.
                    string strAttachmentNames = String.Empty;
                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in mapiMessageItem.Attachments)
                    {
                        string fileName = String.Empty;
                        // The name is taken from LongFileName, then DisplayName, then FileName. If
                        // all three are null, the name stays empty and the length check keeps it
                        // out of the list.
                        if (attachment.LongFileName != null) fileName = attachment.LongFileName;
                        else if (attachment.DisplayName != null) fileName = attachment.DisplayName;
                        else if (attachment.FileName != null) fileName = attachment.FileName;

                        if (fileName.Length > 0)
                        {
                            strAttachmentNames = strAttachmentNames + fileName;
                            strAttachmentNames = strAttachmentNames + ";";
                        }
                    }
                    strEmailCSVString = strEmailCSVString + chQuote + strAttachmentNames + chQuote + chComma;
                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }


                // Attachment
                try
                {
                    // Walks the attachments a second time, now saving each one to disk. The name
                    // is chosen with the same priority as for the names column above.
                    string strSavedFolder = String.Empty;
                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in mapiMessageItem.Attachments)
                    {
                        string fileName = String.Empty;
                        if (attachment.LongFileName != null) fileName = attachment.LongFileName;
                        else if (attachment.DisplayName != null) fileName = attachment.DisplayName;
                        else if (attachment.FileName != null) fileName = attachment.FileName;
                        try
                        {
                            // Save to Destination
                            if (fileName != null)
                            {
                                // The Attachments folder is created only once a named attachment
                                // is met, and every message writes into the same folder, so an
                                // attachment with the same name as an earlier one is saved as
                                // "1-name", "2-name" and so on.
                                string strAttachmentsFolder = strFolderPath + "\\" + "Attachments";
                                // Directory.CreateDirectory also creates any missing parent
                                // folders of strFolderPath.
                                if (!Directory.Exists(strAttachmentsFolder))
                                    Directory.CreateDirectory(strAttachmentsFolder);

                                // Path.GetFileName drops any directory part of the stored name, so
                                // a name such as "docs\\a.txt" is written as Attachments\\a.txt.
                                string strAttachmentFile = Path.GetFullPath(Path.Combine(strAttachmentsFolder, Path.GetFileName(fileName)));
                                // Each candidate path is tested with File.Exists, and the counter
                                // grows until a free name is found.
                                for (int iSuffix = 1; File.Exists(strAttachmentFile); iSuffix++)
                                    strAttachmentFile = Path.GetFullPath(Path.Combine(strAttachmentsFolder, iSuffix.ToString() + "-" + Path.GetFileName(fileName)));
                                // TrimEnd removes any trailing backslash, so the folder text can
                                // equal Path.GetDirectoryName output, which never ends with one.
                                string strAttachmentDir = Path.GetFullPath(strAttachmentsFolder).TrimEnd('\\');
                                // The file is saved only when its resolved path lies directly
                                // inside the Attachments folder. A name of ".." resolves to the
                                // folder's parent. An empty name resolves to the folder itself,
                                // whose directory is again the parent. Both fail this test and are
                                // skipped without a log line.
                                if (String.Equals(Path.GetDirectoryName(strAttachmentFile), strAttachmentDir, StringComparison.OrdinalIgnoreCase))
                                {
                                    attachment.Save(strAttachmentFile);
                                    // strSavedFolder is set only after a successful save, so the column
                                    // stays empty when a message has no attachments or none could
                                    // be saved; a failed save is logged by the inner catch and
                                    // the loop moves on to the next attachment.
                                    strSavedFolder = strAttachmentsFolder;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures go to SavingLog.txt with the attachment name and exception
                            // message. The CSV row records only the folder, not which files
                            // failed.
                            WriteLog("Attachment not saved : " + fileName + " : " + ex.Message);
                        }
                    }
                    // The column holds the Attachments folder path once at least one attachment
                    // has been saved, never the individual file names.
                    strEmailCSVString = strEmailCSVString + chQuote + strSavedFolder + chQuote + chComma;

                }
                catch { strEmailCSVString = strEmailCSVString + chQuote + chQuote + chComma; }

            }
            catch 
            { }
            // Returns whatever was built so far; the outer catch keeps any unexpected error from
            // reaching the caller.
            return strEmailCSVString;
        }

        public List<string> ExtractEmails(string textToScrape)
        {
            // Matching is case-insensitive, and the top-level domain must be 2 or more letters.
            Regex emailScraper = new Regex(@"[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}", RegexOptions.IgnoreCase);

            Match emailMatch = emailScraper.Match(textToScrape);
            List<string> emailList = new List<string>();

            while (emailMatch.Success)
            {
                if (!emailList.Contains(emailMatch.Value))
                    emailList.Add(emailMatch.Value);

                // NextMatch resumes after the end of the current match, so the returned matches
                // never overlap.
                emailMatch = emailMatch.NextMatch();
            }
            return emailList;

        }

        /// <summary>
        /// Returns the new addresses found in one message as CRLF-terminated lines. The sources are
        /// read in a fixed order (sender, To, CC, Bcc, body), each only when its check box is set
        /// and each in its own try, so a failure in one source leaves the others intact. Entries
        /// added to strEmailAddressExtracted stay there after the call returns, so later calls skip
        /// those addresses as well.
        /// </summary>
        private string GetEmailAddressCSVString(Aspose.Email.Mapi.MapiMessage mapiMessageItem, Aspose.Email.MailMessage mailMessage, string strFolderPath)
        {
            string strEmailCSVString = String.Empty;
            try
            {
                // When this box is unchecked, nothing is read, the shared list is left unchanged
                // and an empty string is returned.
                if (checkBoxExportEmailAddress.Checked == true)
                {
                    string crlf = "\r\n";


                    // From 
                    try
                    {
                        if (checkBoxExtractEmailFrom.Checked == true)
                        {
                            // The sender comes from the MAPI message, while To, CC and Bcc below
                            // come from the parsed MailMessage.
                            string strEmailAddress = mapiMessageItem.SenderEmailAddress;
                            strEmailAddress = strEmailAddress.Replace("\"", ""); // Replace Quote to Null string
                            if (strEmailAddress.Length > 0)
                            {
                                string strDisplayName = String.Empty;

                                // Extract Display Name
                                int nPos = strEmailAddress.IndexOf(' ');
                                if (nPos != -1)
                                {
                                    strDisplayName = strEmailAddress.Substring(0, nPos);
                                    // Extract Pure Email Address Only
                                    string strExtractDisplayNameFromEmailAddress = " <" + strDisplayName + ">";
                                    if (strEmailAddress.IndexOf(strExtractDisplayNameFromEmailAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                        strEmailAddress = strEmailAddress.Replace(strExtractDisplayNameFromEmailAddress, "");
                                }

                                bool bDuplicated = false;
                                for (int i = 0; i < strEmailAddressExtracted.Count; i++)
                                {
                                    string strExtracted = strEmailAddressExtracted[i].ToString();
                                    if (String.Equals(strExtracted, strEmailAddress, StringComparison.OrdinalIgnoreCase))
                                    {
                                        bDuplicated = true;
                                        break;
                                    }
                                    else
                                    {
                                        // strDisplayName is non-empty only when the address held a
                                        // space; then a stored entry equal to that first word is
                                        // also treated as a duplicate.
                                        if (strDisplayName.Length > 0)
                                        {
                                            if (String.Equals(strExtracted, strDisplayName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                bDuplicated = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (bDuplicated == false)
                                {
                                    // The cleaned string is what gets stored, so later candidates
                                    // are compared against this form rather than the raw input.
                                    strEmailAddressExtracted.Add(strEmailAddress);
                                    // Each address is followed by CRLF, which gives one address
                                    // per line, including a line break after the last one.
                                    strEmailCSVString = strEmailCSVString + strEmailAddress + crlf.ToString();
                                }
                            }
                        }

                    }
                    catch { }


                    // To
                    try
                    {
                        if (checkBoxExtractEmailTo.Checked == true)
                        {

                            string strDisplayEmailAddress = String.Empty;
                            // Each To entry has its own try, so an entry that throws is skipped
                            // while the rest are still read. A null mailMessage throws at To.Count
                            // and skips the whole To section.
                            for (int i = 0; i < mailMessage.To.Count; i++)
                            {
                                try
                                {
                                    // The entry's ToString() output is taken as is. The same
                                    // first-word cleanup as for the sender then trims it.
                                    strDisplayEmailAddress = mailMessage.To[i].ToString();
                                    strDisplayEmailAddress = strDisplayEmailAddress.Replace("\"", ""); // Replace Quote to Null string
                                    if (strDisplayEmailAddress.Length > 0)
                                    {
                                        string strDisplayName = String.Empty;

                                        // Extract Display Name
                                        int nPos = strDisplayEmailAddress.IndexOf(' ');
                                        if (nPos != -1)
                                        {
                                            strDisplayName = strDisplayEmailAddress.Substring(0, nPos);
                                            // Extract Pure Email Address Only
                                            string strExtractDisplayNameFromEmailAddress = " <" + strDisplayName + ">";
                                            if (strDisplayEmailAddress.IndexOf(strExtractDisplayNameFromEmailAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                strDisplayEmailAddress = strDisplayEmailAddress.Replace(strExtractDisplayNameFromEmailAddress, "");
                                        }

                                        bool bDuplicated = false;
                                        // Candidates are checked against everything stored so far,
                                        // including this message's sender and earlier To entries.
                                        for (int j = 0; j < strEmailAddressExtracted.Count; j++)
                                        {
                                            string strExtracted = strEmailAddressExtracted[j].ToString();
                                            if (String.Equals(strExtracted, strDisplayEmailAddress, StringComparison.OrdinalIgnoreCase))
                                            {
                                                bDuplicated = true;
                                                break;
                                            }
                                            else
                                            {
                                                if (strDisplayName.Length > 0)
                                                {
                                                    if (String.Equals(strExtracted, strDisplayName, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        bDuplicated = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (bDuplicated == false)
                                        {
                                            strEmailAddressExtracted.Add(strDisplayEmailAddress);
                                            strEmailCSVString = strEmailCSVString + strDisplayEmailAddress + crlf.ToString();
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }

                    // CC
                    try
                    {
                        if (checkBoxExtractEmailCC.Checked == true)
                        {
                            string strDisplayEmailAddress = String.Empty;
                            // CC entries go through the same cleanup and duplicate check as To, so
                            // an address already taken from the sender or To is not written again.
                            for (int i = 0; i < mailMessage.CC.Count; i++)
                            {
                                try
                                {
                                    strDisplayEmailAddress = mailMessage.CC[i].ToString();
                                    strDisplayEmailAddress = strDisplayEmailAddress.Replace("\"", ""); // Replace Quote to Null string
                                    if (strDisplayEmailAddress.Length > 0)
                                    {
                                        string strDisplayName = String.Empty;

                                        // Extract Display Name
                                        int nPos = strDisplayEmailAddress.IndexOf(' ');
                                        if (nPos != -1)
                                        {
                                            strDisplayName = strDisplayEmailAddress.Substring(0, nPos);
                                            // Extract Pure Email Address Only
                                            string strExtractDisplayNameFromEmailAddress = " <" + strDisplayName + ">";
                                            if (strDisplayEmailAddress.IndexOf(strExtractDisplayNameFromEmailAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                strDisplayEmailAddress = strDisplayEmailAddress.Replace(strExtractDisplayNameFromEmailAddress, "");
                                        }

                                        bool bDuplicated = false;
                                        for (int j = 0; j < strEmailAddressExtracted.Count; j++)
                                        {
                                            string strExtracted = strEmailAddressExtracted[j].ToString();
                                            if (String.Equals(strExtracted, strDisplayEmailAddress, StringComparison.OrdinalIgnoreCase))
                                            {
                                                bDuplicated = true;
                                                break;
                                            }
                                            else
                                            {
                                                if (strDisplayName.Length > 0)
                                                {
                                                    if (String.Equals(strExtracted, strDisplayName, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        bDuplicated = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (bDuplicated == false)
                                        {
                                            strEmailAddressExtracted.Add(strDisplayEmailAddress);
                                            strEmailCSVString = strEmailCSVString + strDisplayEmailAddress + crlf.ToString();
                                        }
                                    }
                                }
                                catch { }
                            }
                        }

                    }
                    catch { }


                    // BCC
                    try
                    {
                        if (checkBoxExtractEmailBCC.Checked == true)
                        {
                            string strDisplayEmailAddress = String.Empty;
                            // Bcc follows the same steps. An empty Bcc collection simply skips the
                            // loop and adds nothing.
                            for (int i = 0; i < mailMessage.Bcc.Count; i++)
                            {
                                try
                                {
                                    strDisplayEmailAddress = mailMessage.Bcc[i].ToString();
                                    strDisplayEmailAddress = strDisplayEmailAddress.Replace("\"", ""); // Replace Quote to Null string
                                    if (strDisplayEmailAddress.Length > 0)
                                    {
                                        string strDisplayName = String.Empty;

                                        // Extract Display Name
                                        int nPos = strDisplayEmailAddress.IndexOf(' ');
                                        if (nPos != -1)
                                        {
                                            strDisplayName = strDisplayEmailAddress.Substring(0, nPos);
                                            // Extract Pure Email Address Only
                                            string strExtractDisplayNameFromEmailAddress = " <" + strDisplayName + ">";
                                            if (strDisplayEmailAddress.IndexOf(strExtractDisplayNameFromEmailAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                strDisplayEmailAddress = strDisplayEmailAddress.Replace(strExtractDisplayNameFromEmailAddress, "");
                                        }

                                        bool bDuplicated = false;
                                        for (int j = 0; j < strEmailAddressExtracted.Count; j++)
                                        {
                                            string strExtracted = strEmailAddressExtracted[j].ToString();
                                            if (String.Equals(strExtracted, strDisplayEmailAddress, StringComparison.OrdinalIgnoreCase))
                                            {
                                                bDuplicated = true;
                                                break;
                                            }
                                            else
                                            {
                                                if (strDisplayName.Length > 0)
                                                {
                                                    if (String.Equals(strExtracted, strDisplayName, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        bDuplicated = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (bDuplicated == false)
                                        {
                                            strEmailAddressExtracted.Add(strDisplayEmailAddress);
                                            strEmailCSVString = strEmailCSVString + strDisplayEmailAddress + crlf.ToString();
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }




                    // Email in Body
                    try
                    {
                        // Body addresses are checked last, so they are appended after every header
                        // address of the same message.
                        if (checkBoxExtractEmailBody.Checked == true)
                        {
                            // A null Body throws at Replace and is caught by the enclosing catch,
                            // so the body source then adds nothing.
                            string strBody = mapiMessageItem.Body;
                            strBody = strBody.Replace("\"", ""); // Replace Quote to Null string
                            try
                            {
                                // ExtractEmails has already dropped exact repeats within this
                                // body. The loop below still compares each match against the
                                // stored addresses without regard to case.
                                List<string> emailLists = ExtractEmails(strBody);
                                for (int i = 0; i < emailLists.Count; i++)
                                {
                                    try
                                    {
                                        string strDisplayEmailAddress = emailLists[i].ToString();
                                        strDisplayEmailAddress = strDisplayEmailAddress.Replace("\"", ""); // Replace Quote to Null string
                                        if (strDisplayEmailAddress.Length > 0)
                                        {
                                            string strDisplayName = String.Empty;

                                            // Extract Display Name
                                            int nPos = strDisplayEmailAddress.IndexOf(' ');
                                            if (nPos != -1)
                                            {
                                                strDisplayName = strDisplayEmailAddress.Substring(0, nPos);
                                                // Extract Pure Email Address Only
                                                string strExtractDisplayNameFromEmailAddress = " <" + strDisplayName + ">";
                                                if (strDisplayEmailAddress.IndexOf(strExtractDisplayNameFromEmailAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                    strDisplayEmailAddress = strDisplayEmailAddress.Replace(strExtractDisplayNameFromEmailAddress, "");
                                            }

                                            bool bDuplicated = false;
                                            for (int j = 0; j < strEmailAddressExtracted.Count; j++)
                                            {
                                                string strExtracted = strEmailAddressExtracted[j].ToString();
                                                if (String.Equals(strExtracted, strDisplayEmailAddress, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    bDuplicated = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    if (strDisplayName.Length > 0)
                                                    {
                                                        if (String.Equals(strExtracted, strDisplayName, StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            bDuplicated = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (bDuplicated == false)
                                            {
                                                strEmailAddressExtracted.Add(strDisplayEmailAddress);
                                                strEmailCSVString = strEmailCSVString + strDisplayEmailAddress + crlf.ToString();
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch { }


                }
            }
            catch {  }
            // An empty string results when the export box is unchecked, when every source is
            // disabled, or when every address found was already stored.
            return strEmailCSVString;
        }
    }
}
