/*
 * Decides whether a mail message passes the wizard's export filters, and packs finished output
 * folders into ZIP or gzip-compressed tar archives. CheckMessageSaveUsingPOP3 and CheckMessageSave
 * apply the same filters to a POP3 or IMAP message summary. They use a full MailBee message
 * instead when one is given, and read their settings from the form's check boxes, text boxes, date
 * pickers, numeric fields and social-address list. Every enabled filter must match for a message
 * to pass. GetMonthsBetween supplies the message age in whole months for the age filter.
 * ConvertToZip and ConvertToZIMBRA first call ReadFolderStructure on txtPath, archive either that
 * folder or each of its top-level subfolders, delete each folder once its archive is written, then
 * reset the form, show the outcome and open the log and output folder in Explorer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Net.NetworkInformation;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients;
using Microsoft.Identity.Client;
using Aspose.Email.Storage.Pst;
using MailBee.ImapMail;
using Chilkat;
using MailBee.Mime;
using Aspose.Words;
using NReco.PdfGenerator;


namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Returns true when the message passes every filter enabled on the form, or when no filter
        /// is enabled. Header values come from objMailBeeMessage when it is not null, otherwise
        /// from objPop3MessageInfo. Each enabled filter adds one to intTotalConditions, and one to
        /// intTotalSuccessConditions when it matches; the message passes only if both counts end
        /// equal. A value that cannot be read stays empty, or at the default date, so its filter
        /// still counts but cannot match. A failure while reading the size returns false at once.
        /// </summary>
        bool CheckMessageSaveUsingPOP3(Aspose.Email.Clients.Pop3.Pop3MessageInfo objPop3MessageInfo, MailBee.Mime.MailMessage objMailBeeMessage)
        {

            //Define variable to store any header
            string strSubject = string.Empty;
            // Any exception here, for example when both arguments are null, leaves the subject
            // empty rather than stopping the check.
            try
            {
                //Get Subject of message
                if (objMailBeeMessage != null)
                    strSubject = objMailBeeMessage.Subject;
                else
                    strSubject = objPop3MessageInfo.Subject;
            }
            catch
            {

            }

            //Define variable to store From
            string strFrom = string.Empty;
            //Get From of message
            try
            {
                // MailBee yields a single sender as "DisplayName, Email". The Aspose summary
                // instead lists every From address through ToString, each followed by ';'.
                if (objMailBeeMessage != null)
                    strFrom = objMailBeeMessage.From.DisplayName + ", " + objMailBeeMessage.From.Email;
                else
                {
                    // If reading one summary address throws, the loop stops and the addresses
                    // already appended are kept.
                    try
                    {
                        for (int i = 0; i < objPop3MessageInfo.From.Count; i++)
                        {
                            strFrom += objPop3MessageInfo.From[i].ToString();
                            strFrom += ";";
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


            //Get To of message
            string strTo = string.Empty;
            // Each MailBee recipient adds "DisplayName, Email;", so two recipients give "Name1,
            // addr1;Name2, addr2;". The To filter then searches this single joined string.
            if (objMailBeeMessage != null)
            {
                try
                {
                    for (int i = 0; i < objMailBeeMessage.To.Count; i++)
                    {
                        string displayName = objMailBeeMessage.To[i].DisplayName;
                        string emailAddress = objMailBeeMessage.To[i].Email;
                        strTo = strTo + displayName + ", " + emailAddress;
                        strTo += ";";
                    }
                }
                catch
                {

                }
            }
            else
            {
                // Summary recipients are joined with ToString and ';'. An exception ends the loop
                // but keeps what was already built.
                try
                {
                    for (int i = 0; i < objPop3MessageInfo.To.Count; i++)
                    {
                        strTo += objPop3MessageInfo.To[i].ToString();
                        strTo += ";";
                    }
                }
                catch
                {

                }
            }


            //Define variable to store Date
            DateTime dtMessageDate = new DateTime();
            // If the date cannot be read, dtMessageDate stays at DateTime.MinValue. That value
            // falls before any From day of the date range, and counts as very old for the months
            // filter.
            try
            {
                //Get Date of message
                if (objMailBeeMessage != null)
                    dtMessageDate = objMailBeeMessage.Date;
                else
                    dtMessageDate = objPop3MessageInfo.Date;
            }
            catch
            {

            }

            // intTotalConditions counts the enabled filters and intTotalSuccessConditions counts
            // the matched ones. Each block below adds at most one to each, so the second can never
            // exceed the first.
            int intTotalConditions = 0;
            int intTotalSuccessConditions = 0;

            //Check status of Subject
            try
            {
                if (checkBoxSubject.Checked)
                {
                    intTotalConditions++;
                    // Characters that Windows file names forbid, plus tab, newline and carriage
                    // return, are replaced with '_' before matching. The filter text is not
                    // changed this way, so filter text that contains any of these characters never
                    // matches.
                    if ((strSubject).Length > 0)
                    {
                        (strSubject).Trim();

                        (strSubject) = (strSubject).Replace(':', '_');
                        (strSubject) = (strSubject).Replace('*', '_');
                        (strSubject) = (strSubject).Replace('?', '_');
                        (strSubject) = (strSubject).Replace('>', '_');
                        (strSubject) = (strSubject).Replace('<', '_');
                        (strSubject) = (strSubject).Replace('|', '_');
                        (strSubject) = (strSubject).Replace('"', '_');
                        (strSubject) = (strSubject).Replace('\\', '_');
                        (strSubject) = (strSubject).Replace('/', '_');
                        (strSubject) = (strSubject).Replace('\t', '_');
                        (strSubject) = (strSubject).Replace('\n', '_');
                        (strSubject) = (strSubject).Replace('\r', '_');
                    }
                    string strSubjectFilter = textBoxSubject.Text.ToString();

                    // This is a case-insensitive substring test, with ToLower applied to both
                    // sides. For example, the subject "Re: Invoice 42" becomes "Re_ Invoice 42"
                    // and matches the filter "invoice". An empty subject or an empty filter never
                    // matches, so the message fails while this filter is on.
                    if (((strSubject).Length > 0 && strSubjectFilter.Length > 0) && ((strSubject).ToLower().IndexOf(strSubjectFilter.ToLower(), 0) != -1))
                    {
                        intTotalSuccessConditions = intTotalSuccessConditions + 1;
                    }
                }
            }
            catch
            {
            }

            //Check status of From
            try
            {
                if (checkBoxFrom.Checked)
                {
                    intTotalConditions++;

                    // The same replacement as for the subject, without carriage return. The
                    // reassigned strFrom is also the string that the social-address check below
                    // searches.
                    if ((strFrom).Length > 0)
                    {
                        (strFrom).Trim();

                        (strFrom) = (strFrom).Replace(':', '_');
                        (strFrom) = (strFrom).Replace('*', '_');
                        (strFrom) = (strFrom).Replace('?', '_');
                        (strFrom) = (strFrom).Replace('>', '_');
                        (strFrom) = (strFrom).Replace('<', '_');
                        (strFrom) = (strFrom).Replace('|', '_');
                        (strFrom) = (strFrom).Replace('"', '_');
                        (strFrom) = (strFrom).Replace('\\', '_');
                        (strFrom) = (strFrom).Replace('/', '_');
                        (strFrom) = (strFrom).Replace('\t', '_');
                        (strFrom) = (strFrom).Replace('\n', '_');
                    }
                    string strFromFilter = textBoxFrom.Text.ToString();

                    // Matches when the filter text occurs anywhere in the joined sender string,
                    // ignoring case. Display names and addresses are both searched.
                    if (((strFrom).Length > 0 && strFromFilter.Length > 0) && ((strFrom).ToLower().IndexOf(strFromFilter.ToLower(), 0) != -1))
                    {
                        intTotalSuccessConditions = intTotalSuccessConditions + 1;
                    }
                }
            }
            catch
            {
            }

            //Check status of To
            try
            {
                if (checkBoxTo.Checked)
                {
                    intTotalConditions++;

                    // The To string covers all recipients, so a match on any one recipient
                    // satisfies this filter.
                    if ((strTo).Length > 0)
                    {
                        (strTo).Trim();

                        (strTo) = (strTo).Replace(':', '_');
                        (strTo) = (strTo).Replace('*', '_');
                        (strTo) = (strTo).Replace('?', '_');
                        (strTo) = (strTo).Replace('>', '_');
                        (strTo) = (strTo).Replace('<', '_');
                        (strTo) = (strTo).Replace('|', '_');
                        (strTo) = (strTo).Replace('"', '_');
                        (strTo) = (strTo).Replace('\\', '_');
                        (strTo) = (strTo).Replace('/', '_');
                        (strTo) = (strTo).Replace('\t', '_');
                        (strTo) = (strTo).Replace('\n', '_');
                    }
                    string strToFilter = textBoxTo.Text.ToString();
                    // An empty recipient string or an empty filter leaves this filter counted but
                    // unmatched, which rejects the message.
                    if (((strTo).Length > 0 && strToFilter.Length > 0) && ((strTo).ToLower().IndexOf(strToFilter.ToLower(), 0) != -1))
                    {
                        intTotalSuccessConditions = intTotalSuccessConditions + 1;
                    }
                }
            }
            catch
            {
            }


            try
            {
                // The message day must be on or after the From day and strictly before the To day.
                // For example, with From on day 1 and To on day 10 of a month, messages from days
                // 1 to 9 match and a message from day 10 does not.
                if (checkBoxDate.Checked)
                {
                    intTotalConditions++;

                    DateTime dtFrom = dateTimePickerFrom.Value;
                    DateTime dtTo = dateTimePickerTo.Value;
                    // Rebuilding each value from year, month and day drops the time of day, so
                    // only calendar days are compared.
                    DateTime dtFromDay = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day);
                    DateTime dtMessageDay = new DateTime(dtMessageDate.Year, dtMessageDate.Month, dtMessageDate.Day);
                    int intDateComp = DateTime.Compare(dtMessageDay, dtFromDay);
                    if (intDateComp >= 0)
                    {
                        DateTime dtToDay = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day);
                        intDateComp = DateTime.Compare(dtMessageDay, dtToDay);
                        if (intDateComp < 0)
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;

                    }
                }
            }
            catch
            {
            }

            // The limit is entered in megabytes and converted to bytes: 5 gives 5 * 1024 * 1024 =
            // 5,242,880. A message matches only when it is strictly larger than this.
            int intSizeLimit = (int)numericUpDownEmailSize.Value * 1024 * 1024;
            if (checkBoxEmailSize.Checked)
            {
                try
                {
                    intTotalConditions++;
                    int intMessageSize;
                    // The MailBee size is used when a full message is present; otherwise the
                    // summary's Size is cast to int.
                    if (objMailBeeMessage != null)
                        intMessageSize = objMailBeeMessage.Size;
                    else
                        intMessageSize = (int)objPop3MessageInfo.Size;

                    if (intMessageSize > intSizeLimit)
                        intTotalSuccessConditions = intTotalSuccessConditions + 1;
                }
                catch
                {
                    // Unlike the other filters, a failure here rejects the message immediately and
                    // skips the remaining filters.
                    return false;
                }
            }


            // The age must exceed the limit, so a limit of 6 matches only messages that are at
            // least 7 whole months old.
            int intMonthsLimit = (int)numericUpDownEmailOlder.Value;

            if (checkBoxEmailMonths.Checked)
            {
                try
                {
                    intTotalConditions++;
                    DateTime dtCurrentDate = System.DateTime.Now;
                    // Counts the whole months from the message date to the current local time,
                    // using GetMonthsBetween.
                    int intMonths = GetMonthsBetween(dtMessageDate, dtCurrentDate);

                    if (intMonths > intMonthsLimit)
                        intTotalSuccessConditions = intTotalSuccessConditions + 1;
                }
                catch
                {

                }

            }




            // Passes if any entry of listBoxSocial occurs in the sender string, ignoring case.
            // With an empty list the filter counts but never matches.
            if (checkBoxSocialNotification.Checked)
            {
                try
                {
                    intTotalConditions++;

                    for (int i = 0; i < listBoxSocial.Items.Count; i++)
                    {
                        string strSocialAddress = listBoxSocial.Items[i].ToString();
                        // If the From filter ran, strFrom already has '<', '>', ':' and similar
                        // characters replaced, so list entries that contain them do not match in
                        // that case.
                        if (strFrom.IndexOf(strSocialAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;
                            // Stopping at the first hit keeps this filter's contribution to at
                            // most one match.
                            break;
                        }

                    }
                }
                catch
                {

                }
            }

            // With no filter enabled, every message is saved.
            if (intTotalConditions == 0)
                return true;

            // All enabled filters must match; a single failed filter rejects the message.
            if (intTotalSuccessConditions > 0 && intTotalConditions == intTotalSuccessConditions)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Counts the whole months between two dates, in either order. The calendar month
        /// difference is reduced by one when the later date has not yet reached the earlier date's
        /// day of month or time. For example, day 15 of month M to day 20 of month M+2 gives 2,
        /// while day 20 of M to day 15 of M+2 gives 1.
        /// </summary>
        public static int GetMonthsBetween(DateTime from, DateTime to)
        {
            try
            {
                // Swapping the arguments keeps from as the earlier date, so monthsDiff is never
                // negative.
                if (from > to)
                    return GetMonthsBetween(to, from);

                //Calculate first month
                int monthsDiff = Math.Abs((to.Year * 12 + (to.Month - 1)) - (from.Year * 12 + (from.Month - 1)));

                // AddMonths clamps to the last day of the month. From day 31 to day 30 of the next
                // 30-day month gives monthsDiff 1, and AddMonths lands on that day 30, which is
                // not after to. to.Day 30 is still below 31, however, so the result is 0. The
                // AddMonths test also handles a later time of day on the same day number.
                if (from.AddMonths(monthsDiff) > to || to.Day < from.Day)
                    return monthsDiff - 1;
                else
                    return monthsDiff;
            }
            catch
            {
                // Any exception, such as AddMonths leaving DateTime's range, yields 0 months.
                return 0;
            }
        }

        /// <summary>
        /// The IMAP counterpart of CheckMessageSaveUsingPOP3, with the same filters and the same
        /// scoring. When no MailBee message is given, it reads the summary's InternalDate. The
        /// whole body sits inside a try whose handler returns true, so an exception that escapes
        /// lets the message through. A size read failure still returns false from its own handler.
        /// </summary>
        bool CheckMessageSave(Aspose.Email.Clients.Imap.ImapMessageInfo objImapMessageInfo, MailBee.Mime.MailMessage objMailBeeMessage)
        {
            try
            {
                //Define variable to store any header
                string strSubject = string.Empty;
                try
                {
                    //Get Subject of message
                    if (objMailBeeMessage != null)
                        strSubject = objMailBeeMessage.Subject;
                    else
                        strSubject = objImapMessageInfo.Subject;
                }
                catch
                {

                }

                //Define variable to store From
                string strFrom = string.Empty;
                //Get From of message
                try
                {
                    // The sender string is built as in the POP3 check: "DisplayName, Email" from
                    // MailBee, or every summary address followed by ';'.
                    if (objMailBeeMessage != null)
                        strFrom = objMailBeeMessage.From.DisplayName + ", " + objMailBeeMessage.From.Email;
                    else
                    {
                        try
                        {
                            for (int i = 0; i < objImapMessageInfo.From.Count; i++)
                            {
                                strFrom += objImapMessageInfo.From[i].ToString();
                                strFrom += ";";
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


                //Get To of message
                string strTo = string.Empty;
                // Recipients are joined as "DisplayName, Email;" per MailBee address, or as
                // ToString plus ';' per summary address.
                if (objMailBeeMessage != null)
                {
                    try
                    {
                        for (int i = 0; i < objMailBeeMessage.To.Count; i++)
                        {
                            string displayName = objMailBeeMessage.To[i].DisplayName;
                            string emailAddress = objMailBeeMessage.To[i].Email;
                            strTo = strTo + displayName + ", " + emailAddress;
                            strTo += ";";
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
                        for (int i = 0; i < objImapMessageInfo.To.Count; i++)
                        {
                            strTo += objImapMessageInfo.To[i].ToString();
                            strTo += ";";
                        }
                    }
                    catch
                    {

                    }
                }


                //Define variable to store Date
                DateTime dtMessageDate = new DateTime();
                // Without a MailBee message, the date is the IMAP InternalDate, the time the
                // server stored the message, rather than the Date header.
                try
                {
                    //Get Date of message
                    if (objMailBeeMessage != null)
                        dtMessageDate = objMailBeeMessage.Date;
                    else
                        dtMessageDate = objImapMessageInfo.InternalDate;
                }
                catch
                {

                }

                // The scoring rule matches the POP3 check: every enabled filter must match.
                int intTotalConditions = 0;
                int intTotalSuccessConditions = 0;

                //Check status of Subject
                try
                {
                    if (checkBoxSubject.Checked)
                    {
                        intTotalConditions++;
                        // The same character replacement as in the POP3 subject check, so filter
                        // text containing these characters cannot match.
                        if ((strSubject).Length > 0)
                        {
                            (strSubject).Trim();

                            (strSubject) = (strSubject).Replace(':', '_');
                            (strSubject) = (strSubject).Replace('*', '_');
                            (strSubject) = (strSubject).Replace('?', '_');
                            (strSubject) = (strSubject).Replace('>', '_');
                            (strSubject) = (strSubject).Replace('<', '_');
                            (strSubject) = (strSubject).Replace('|', '_');
                            (strSubject) = (strSubject).Replace('"', '_');
                            (strSubject) = (strSubject).Replace('\\', '_');
                            (strSubject) = (strSubject).Replace('/', '_');
                            (strSubject) = (strSubject).Replace('\t', '_');
                            (strSubject) = (strSubject).Replace('\n', '_');
                            (strSubject) = (strSubject).Replace('\r', '_');
                        }
                        string strSubjectFilter = textBoxSubject.Text.ToString();

                        // A case-insensitive substring match. An empty subject or an empty filter
                        // leaves this filter unmatched.
                        if (((strSubject).Length > 0 && strSubjectFilter.Length > 0) && ((strSubject).ToLower().IndexOf(strSubjectFilter.ToLower(), 0) != -1))
                        {
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;
                        }
                    }
                }
                catch
                {
                }

                //Check status of From
                try
                {
                    if (checkBoxFrom.Checked)
                    {
                        intTotalConditions++;

                        if ((strFrom).Length > 0)
                        {
                            (strFrom).Trim();

                            (strFrom) = (strFrom).Replace(':', '_');
                            (strFrom) = (strFrom).Replace('*', '_');
                            (strFrom) = (strFrom).Replace('?', '_');
                            (strFrom) = (strFrom).Replace('>', '_');
                            (strFrom) = (strFrom).Replace('<', '_');
                            (strFrom) = (strFrom).Replace('|', '_');
                            (strFrom) = (strFrom).Replace('"', '_');
                            (strFrom) = (strFrom).Replace('\\', '_');
                            (strFrom) = (strFrom).Replace('/', '_');
                            (strFrom) = (strFrom).Replace('\t', '_');
                            (strFrom) = (strFrom).Replace('\n', '_');
                        }
                        string strFromFilter = textBoxFrom.Text.ToString();

                        // Matches on any part of the joined sender names and addresses, ignoring
                        // case.
                        if (((strFrom).Length > 0 && strFromFilter.Length > 0) && ((strFrom).ToLower().IndexOf(strFromFilter.ToLower(), 0) != -1))
                        {
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;
                        }
                    }
                }
                catch
                {
                }

                //Check status of To
                try
                {
                    if (checkBoxTo.Checked)
                    {
                        intTotalConditions++;

                        if ((strTo).Length > 0)
                        {
                            (strTo).Trim();

                            (strTo) = (strTo).Replace(':', '_');
                            (strTo) = (strTo).Replace('*', '_');
                            (strTo) = (strTo).Replace('?', '_');
                            (strTo) = (strTo).Replace('>', '_');
                            (strTo) = (strTo).Replace('<', '_');
                            (strTo) = (strTo).Replace('|', '_');
                            (strTo) = (strTo).Replace('"', '_');
                            (strTo) = (strTo).Replace('\\', '_');
                            (strTo) = (strTo).Replace('/', '_');
                            (strTo) = (strTo).Replace('\t', '_');
                            (strTo) = (strTo).Replace('\n', '_');
                        }
                        string strToFilter = textBoxTo.Text.ToString();
                        // A match on any single recipient in the joined string satisfies this
                        // filter.
                        if (((strTo).Length > 0 && strToFilter.Length > 0) && ((strTo).ToLower().IndexOf(strToFilter.ToLower(), 0) != -1))
                        {
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;
                        }
                    }
                }
                catch
                {
                }


                try
                {
                    if (checkBoxDate.Checked)
                    {
                        intTotalConditions++;

                        DateTime dtFrom = dateTimePickerFrom.Value;
                        DateTime dtTo = dateTimePickerTo.Value;
                        DateTime dtFromDay = new DateTime(dtFrom.Year, dtFrom.Month, dtFrom.Day);
                        DateTime dtMessageDay = new DateTime(dtMessageDate.Year, dtMessageDate.Month, dtMessageDate.Day);
                        // The range is inclusive of the From day and exclusive of the To day,
                        // compared on whole days only.
                        int intDateComp = DateTime.Compare(dtMessageDay, dtFromDay);
                        if (intDateComp >= 0)
                        {
                            DateTime dtToDay = new DateTime(dtTo.Year, dtTo.Month, dtTo.Day);
                            intDateComp = DateTime.Compare(dtMessageDay, dtToDay);
                            if (intDateComp < 0)
                                intTotalSuccessConditions = intTotalSuccessConditions + 1;

                        }
                    }
                }
                catch
                {
                }

                // Megabytes are converted to bytes, and the message must be strictly larger than
                // the limit.
                int intSizeLimit = (int)numericUpDownEmailSize.Value * 1024 * 1024;
                if (checkBoxEmailSize.Checked)
                {
                    try
                    {
                        intTotalConditions++;
                        int intMessageSize;
                        if (objMailBeeMessage != null)
                            intMessageSize = objMailBeeMessage.Size;
                        else
                            intMessageSize = (int)objImapMessageInfo.Size;
                        if (intMessageSize > intSizeLimit)
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;
                    }
                    catch
                    {
                        // A size read failure rejects the message here, before the outer handler
                        // could accept it.
                        return false;
                    }
                }


                int intMonthsLimit = (int)numericUpDownEmailOlder.Value;

                if (checkBoxEmailMonths.Checked)
                {
                    try
                    {
                        intTotalConditions++;
                        DateTime dtCurrentDate = System.DateTime.Now;
                        int intMonths = GetMonthsBetween(dtMessageDate, dtCurrentDate);

                        // The message must be strictly more whole months old than the limit.
                        if (intMonths > intMonthsLimit)
                            intTotalSuccessConditions = intTotalSuccessConditions + 1;
                    }
                    catch
                    {

                    }

                }




                if (checkBoxSocialNotification.Checked)
                {
                    try
                    {
                        intTotalConditions++;

                        for (int i = 0; i < listBoxSocial.Items.Count; i++)
                        {
                            string strSocialAddress = listBoxSocial.Items[i].ToString();
                            // strFrom may carry the '_' replacements from the From filter. The
                            // first list entry found ends the loop.
                            if (strFrom.IndexOf(strSocialAddress, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                intTotalSuccessConditions = intTotalSuccessConditions + 1;
                                break;
                            }

                        }
                    }
                    catch
                    {

                    }
                }

                // With no filter enabled, the message is saved.
                if (intTotalConditions == 0)
                    return true;

                if (intTotalSuccessConditions > 0 && intTotalConditions == intTotalSuccessConditions)
                    return true;
                else
                    return false;

            }
            catch
            {
                // Any exception that escaped the inner handlers lets the message be saved.
                return true;
            }
        }

        #region METHODS FOR CONVERSION

        /// <summary>
        /// Archives the exported output as ZIP and reports the result to the user. For an Office
        /// 365 admin with the PST option checked and visible, each top-level subfolder of txtPath
        /// gets its own ZIP beside it; otherwise txtPath itself becomes one ZIP in its parent. A
        /// source folder is deleted only after its archive is written. Failures to list folders or
        /// to write an archive reach the outer handler. Failures to unlock, create or fill an
        /// archive raise nothing, so the run still reports completion.
        /// </summary>
        private void ConvertToZip()
        {
            try
            {

                // The folder tree under txtPath is processed by ReadFolderStructure before any
                // archiving, because archiving deletes the source folders afterwards.
                ReadFolderStructure(9, null, null, txtPath.Text, "", "", null, null, null);
                string strDestinationPath = string.Empty;
                string strSourceDir;
                string strParentDir;

                try
                {
                    strSourceDir = txtPath.Text;
                    strParentDir = txtPath.Text;
                    if (blOffice365Admin && checkBoxPST.Checked && checkBoxPST.Visible)
                    {
                        // Only direct subfolders are listed, so files lying directly in txtPath
                        // are not archived in this branch. A listing failure is rethrown to the
                        // outer handler.
                        string[] subfolders = System.IO.Directory.GetDirectories(strParentDir, "*.*", SearchOption.TopDirectoryOnly);

                        for (int k = 0; k < subfolders.Length; k++)
                        {
                            string strZipOutputFile = string.Empty;
                            strParentDir = subfolders[k];
                            strSourceDir = strParentDir;
                            string strArchiveName = string.Empty;
                            // The subfolder path is split at its last backslash into the parent,
                            // which is txtPath, and the archive name. For example,
                            // "...\Out\User.Name" gives the parent "...\Out" and the name
                            // "User.Name".
                            int index = strSourceDir.LastIndexOf('\\');

                            if (index != -1)
                            {
                                strParentDir = strParentDir.Substring(0, index);
                                strArchiveName = strSourceDir.Substring(index + 1);
                            }

                            // MessageStatusZimbra is called with -1 before each archive and with
                            // -2 after each successful write.
                            MessageStatusZimbra(-1);

                            Chilkat.Zip zip = new Chilkat.Zip();
                            bool success = false;

                            // Each Zip object must be unlocked before use. If unlocking fails,
                            // nothing is written, the folder is kept and no exception is raised.
                            success = zip.UnlockComponent("CHILKAT_ZIP_UNLOCK_CODE");
                            if (success == true)
                            {


                                // Everything from the last dot onward is dropped, so "User.Name"
                                // becomes "User" and the archive path becomes "...\Out\User.zip".
                                int intDotIndex = strArchiveName.LastIndexOf('.');
                                if (intDotIndex != -1)
                                {
                                    strArchiveName = strArchiveName.Remove(intDotIndex, strArchiveName.Length - intDotIndex);
                                }
                                strZipOutputFile = strParentDir + @"\" + strArchiveName + ".zip";
                                // Nothing reaches disk until WriteZipAndClose. AppendFiles with
                                // the "\*" pattern and recurse set to true adds every file under
                                // the folder.
                                success = zip.NewZip(strZipOutputFile);
                                if (success == true)
                                {
                                    // If NewZip or AppendFiles fails, the folder is kept, nothing
                                    // is thrown, and the loop moves on to the next subfolder.
                                    success = zip.AppendFiles(strSourceDir + @"\*", true);
                                    if (success == true)
                                    {
                                        success = zip.WriteZipAndClose();
                                        // A failed write keeps the source folder and is reported
                                        // by the outer handler instead of the success message.
                                        if (success != true)
                                            throw new IOException("The archive " + strZipOutputFile + " could not be written.");
                                        MessageStatusZimbra(-2);

                                        try
                                        {
                                            // The source folder is removed only after the archive
                                            // was written. If the deletion fails, the folder is
                                            // simply left in place.
                                            System.IO.Directory.Delete(strSourceDir, true);
                                        }
                                        catch
                                        {

                                        }

                                    }

                                }
                            }
                            // The logged path is filled in even when the archive was never
                            // written; it is empty only when unlocking failed.
                            strDestinationPath = strZipOutputFile;
                            try
                            {
                                string strLog = "Destination path : " + strDestinationPath;
                                WriteLog(strLog);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // With no backslash in txtPath, strParentDir stays as txtPath and
                        // strArchiveName stays empty, so the output path becomes txtPath followed
                        // by "\.zip".
                        string strArchiveName = string.Empty;
                        int index = strSourceDir.LastIndexOf('\\');

                        if (index != -1)
                        {
                            strParentDir = strParentDir.Substring(0, index);
                            strArchiveName = strSourceDir.Substring(index + 1);
                        }

                        MessageStatusZimbra(-1);

                        Chilkat.Zip zip = new Chilkat.Zip();
                        bool success = false;

                        success = zip.UnlockComponent("CHILKAT_ZIP_UNLOCK_CODE");
                        // As in the per-folder branch, the path is set once the last-dot part is
                        // removed from strArchiveName.
                        string strZipOutputFile = string.Empty;
                        if (success == true)
                        {


                            int intDotIndex = strArchiveName.LastIndexOf('.');
                            if (intDotIndex != -1)
                            {
                                strArchiveName = strArchiveName.Remove(intDotIndex, strArchiveName.Length - intDotIndex);
                            }
                            // For example, a txtPath of "...\Out\Export" gives
                            // "...\Out\Export.zip", written beside the exported folder.
                            strZipOutputFile = strParentDir + @"\" + strArchiveName + ".zip";

                            success = zip.NewZip(strZipOutputFile);
                            if (success == true)
                            {
                                // The whole folder tree is added recursively. Files become part of
                                // the archive only once WriteZipAndClose succeeds.
                                success = zip.AppendFiles(strSourceDir + @"\*", true);
                                if (success == true)
                                {
                                    success = zip.WriteZipAndClose();
                                    if (success != true)
                                        throw new IOException("The archive " + strZipOutputFile + " could not be written.");
                                    MessageStatusZimbra(-2);

                                    try
                                    {
                                        System.IO.Directory.Delete(strSourceDir, true);
                                    }
                                    catch
                                    {

                                    }

                                }

                            }
                        }
                        // An empty strZipOutputFile here means unlocking failed, and the log
                        // records an empty destination.
                        strDestinationPath = strZipOutputFile;
                        try
                        {
                            string strLog = "Destination path : " + strDestinationPath;
                            WriteLog(strLog);
                            // This status line covers only the single-archive branch; the
                            // per-folder branch writes its status after the loop.
                            if (blStop)
                                WriteLog("Status : Conversion " + "aborted");
                            else
                                WriteLog("Status : Conversion " + "completed successfully");

                        }
                        catch
                        {
                        }
                    }

                }

                catch
                {
                    // A failed listing or archive is shown by the outer handler, not as success.
                    throw;
                }


                // A failed listing or archive write is thrown above; otherwise the message
                // depends only on blStop.
                string strMessageBoxText;

                if (blStop)
                    strMessageBoxText = "Conversion aborted.";
                else
                    strMessageBoxText = "Conversion completed successfully.";


                string strFolderPath = string.Empty;

                // The per-folder branch points the user to txtPath, which holds the archives. It
                // writes the final status here because its loop logged only the destination paths.
                if (blOffice365Admin && checkBoxPST.Checked && checkBoxPST.Visible)
                {
                    strMessageBoxText = strMessageBoxText + " Please check destination folder " + txtPath.Text.ToString();
                    strFolderPath = txtPath.Text.ToString();
                    try
                    {
                        if (blStop)
                            WriteLog("Status : Conversion " + "aborted");
                        else
                            WriteLog("Status : Conversion " + "completed successfully");

                    }
                    catch
                    {
                    }
                }
                else
                {
                    strMessageBoxText = strMessageBoxText + " Please check destination folder " + strDestinationPath;

                    // strFolderPath is txtPath cut just after the position of the last backslash
                    // in strZipDirPath. That gives the parent of txtPath when both strings share
                    // that prefix. If strZipDirPath has no backslash, strFolderPath stays empty
                    // and no folder is opened.
                    int intParentIndex = strZipDirPath.LastIndexOf('\\');
                    if (intParentIndex != -1)
                    {
                        strFolderPath = txtPath.Text.Substring(0);
                        strFolderPath = strFolderPath.Remove(intParentIndex + 1);
                    }
                }


                // ResetAll runs before the message boxes, so the form is already reset while the
                // user reads them.
                ResetAll();

                TopMostMessageBox.Show(strMessageBoxText, strMessageBoxCaption);

                // Trial builds show a second notice that only 25 messages are converted. The
                // wording depends on blIMAPProduct.
                if (blDemo)
                {
                    if (blIMAPProduct)
                        strMessageBoxText = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strMessageBoxText = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    TopMostMessageBox.Show(strMessageBoxText, strMessageBoxCaption);

                }
                // The log file and then the output folder are opened in Explorer, each only if it
                // exists on disk.
                string strLogFile = strInstallationPath + @"\" + "SavingLog.txt";
                if (System.IO.File.Exists(@strLogFile))
                    System.Diagnostics.Process.Start("Explorer.exe", @strLogFile);

                if (System.IO.Directory.Exists(strFolderPath))
                    System.Diagnostics.Process.Start("Explorer.exe", @strFolderPath);

            }
            catch (System.Exception ex)
            {
                // Shows only the exception message and resets the form; no status line is written
                // to the log in this case.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }


        /// <summary>
        /// Follows the same flow as ConvertToZip, but each folder becomes a gzip-compressed tar
        /// (.tgz) built with Chilkat.Tar in GNU format. The Explorer folder is derived from
        /// strZimbraDirPath. Only a failed WriteTarGz throws. A failed unlock or AddDirRoot keeps
        /// the folder without raising anything, and the run still reports completion.
        /// </summary>
        private void ConvertToZIMBRA()
        {
            try
            {

                // The folder tree is processed by ReadFolderStructure before any folder is
                // archived and deleted.
                ReadFolderStructure(9, null, null, txtPath.Text, "", "", null, null, null);
                string strDestinationPath = string.Empty;
                string strSourceDir;
                string strParentDir;

                try
                {
                    strSourceDir = txtPath.Text;
                    strParentDir = txtPath.Text;
                    if (blOffice365Admin && checkBoxPST.Checked && checkBoxPST.Visible)
                    {
                        // Only direct subfolders of txtPath are archived. A listing failure is
                        // rethrown to the outer handler.
                        string[] subfolders = System.IO.Directory.GetDirectories(strParentDir, "*.*", SearchOption.TopDirectoryOnly);

                        for (int k = 0; k < subfolders.Length; k++)
                        {
                            string strTarGzOutputFile = string.Empty;
                            strParentDir = subfolders[k];
                            strSourceDir = strParentDir;
                            string strArchiveName = string.Empty;
                            // The parent folder and the archive name are split at the last
                            // backslash, as in ConvertToZip.
                            int index = strSourceDir.LastIndexOf('\\');

                            if (index != -1)
                            {
                                strParentDir = strParentDir.Substring(0, index);
                                strArchiveName = strSourceDir.Substring(index + 1);
                            }

                            MessageStatusZimbra(-1);


                            Chilkat.Tar tar = new Chilkat.Tar();
                            bool success = false;

                            // Each Tar object must be unlocked before use. A failure skips this
                            // folder without an error.
                            success = tar.UnlockComponent("CHILKAT_TAR_UNLOCK_CODE");
                            if (success == true)
                            {
                                // The GNU format is set before the folder tree is queued with
                                // AddDirRoot. WriteTarGz then writes the tar and gzip-compresses
                                // it in one step.
                                tar.WriteFormat = "gnu";
                                success = tar.AddDirRoot(strSourceDir);
                                if (success == true)
                                {
                                    // Text from the last dot onward is dropped and ".tgz" is
                                    // appended, giving an archive beside the folder, for example
                                    // "...\Out\User.tgz" for "User.Name".
                                    int intDotIndex = strArchiveName.LastIndexOf('.');
                                    if (intDotIndex != -1)
                                    {
                                        strArchiveName = strArchiveName.Remove(intDotIndex, strArchiveName.Length - intDotIndex);
                                    }
                                    strTarGzOutputFile = strParentDir + @"\" + strArchiveName + ".tgz";
                                    success = tar.WriteTarGz(@strTarGzOutputFile);
                                    if (success == true)
                                    {
                                        MessageStatusZimbra(-2);

                                        try
                                        {
                                            System.IO.Directory.Delete(strSourceDir, true);
                                        }
                                        catch
                                        {

                                        }

                                    }
                                    else
                                        throw new IOException("The archive " + strTarGzOutputFile + " could not be written.");
                                }
                            }
                            // The logged path is empty if unlocking or adding the folder failed
                            // before the path was set.
                            strDestinationPath = strTarGzOutputFile;
                            try
                            {
                                string strLog = "Destination path : " + strDestinationPath;
                                WriteLog(strLog);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // With no backslash in txtPath, the archive name stays empty and the
                        // output path becomes txtPath followed by "\.tgz".
                        string strArchiveName = string.Empty;
                        int index = strSourceDir.LastIndexOf('\\');

                        if (index != -1)
                        {
                            strParentDir = strParentDir.Substring(0, index);
                            strArchiveName = strSourceDir.Substring(index + 1);
                        }

                        // -1 is sent before archiving and -2 after a successful write, as in the
                        // per-folder branch.
                        MessageStatusZimbra(-1);


                        Chilkat.Tar tar = new Chilkat.Tar();
                        bool success = false;

                        success = tar.UnlockComponent("CHILKAT_TAR_UNLOCK_CODE");
                        if (success == true)
                        {
                            tar.WriteFormat = "gnu";
                            success = tar.AddDirRoot(strSourceDir);
                            if (success == true)
                            {
                                int intDotIndex = strArchiveName.LastIndexOf('.');
                                if (intDotIndex != -1)
                                {
                                    strArchiveName = strArchiveName.Remove(intDotIndex, strArchiveName.Length - intDotIndex);
                                }
                                string strTarGzOutputFile = strParentDir + @"\" + strArchiveName + ".tgz";
                                // The destination is recorded before the write. A failed
                                // WriteTarGz is thrown and shown by the outer handler.
                                strDestinationPath = strTarGzOutputFile;
                                success = tar.WriteTarGz(@strTarGzOutputFile);
                                if (success == true)
                                {
                                    MessageStatusZimbra(-2);

                                    try
                                    {
                                        // The exported folder is removed only after the archive
                                        // was written; a failed delete leaves it in place.
                                        System.IO.Directory.Delete(strSourceDir, true);
                                    }
                                    catch
                                    {

                                    }
                                }
                                else
                                    throw new IOException("The archive " + strTarGzOutputFile + " could not be written.");
                            }
                        }
                        // The logged destination stays empty if unlocking or AddDirRoot failed.
                        try
                        {
                            string strLog = "Destination path : " + strDestinationPath;
                            WriteLog(strLog);
                            if (blStop)
                                WriteLog("Status : Conversion " + "aborted");
                            else
                                WriteLog("Status : Conversion " + "completed successfully");

                        }
                        catch
                        {
                        }
                    }

                }

                catch
                {
                    // A failed listing or archive is shown by the outer handler, not as success.
                    throw;
                }


                string strMessageBoxText;

                if (blStop)
                    strMessageBoxText = "Conversion aborted.";
                else
                    strMessageBoxText = "Conversion completed successfully.";


                string strFolderPath = string.Empty;

                // In the per-folder branch the archives lie in txtPath, so that folder is shown
                // and opened, and the final status is logged here.
                if (blOffice365Admin && checkBoxPST.Checked && checkBoxPST.Visible)
                {
                    strMessageBoxText = strMessageBoxText + " Please check destination folder " + txtPath.Text.ToString();
                    strFolderPath = txtPath.Text.ToString();
                    try
                    {
                        if (blStop)
                            WriteLog("Status : Conversion " + "aborted");
                        else
                            WriteLog("Status : Conversion " + "completed successfully");

                    }
                    catch
                    {
                    }
                }
                else
                {
                    strMessageBoxText = strMessageBoxText + " Please check destination folder " + strDestinationPath;

                    // strFolderPath is txtPath cut just after the last backslash position found in
                    // strZimbraDirPath. If that string has no backslash, no folder is opened.
                    int intParentIndex = strZimbraDirPath.LastIndexOf('\\');
                    if (intParentIndex != -1)
                    {
                        strFolderPath = txtPath.Text.Substring(0);
                        strFolderPath = strFolderPath.Remove(intParentIndex + 1);
                    }
                }


                // The form is reset before the result and trial notices are shown.
                ResetAll();

                TopMostMessageBox.Show(strMessageBoxText, strMessageBoxCaption);

                if (blDemo)
                {
                    if (blIMAPProduct)
                        strMessageBoxText = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    else
                        strMessageBoxText = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";

                    TopMostMessageBox.Show(strMessageBoxText, strMessageBoxCaption);

                }
                // SavingLog.txt in the installation folder and the output folder are opened in
                // Explorer, each only if it exists.
                string strLogFile = strInstallationPath + @"\" + "SavingLog.txt";
                if (System.IO.File.Exists(@strLogFile))
                    System.Diagnostics.Process.Start("Explorer.exe", @strLogFile);

                if (System.IO.Directory.Exists(strFolderPath))
                    System.Diagnostics.Process.Start("Explorer.exe", @strFolderPath);

            }
            catch (System.Exception ex)
            {
                // A listing or write failure ends here: only the exception text is shown, and the
                // form is reset.
                MessageBox.Show(ex.Message);
                ResetAll();
            }
        }
        #endregion
    }
}
