/*
 * Sets the wizard's saving step to its default state, builds output file names for individual
 * messages, and opens product web or mail links. CheckProductMacrosSaving resets the saving
 * controls, picks a timestamped default destination under the Desktop, and chooses or trims the
 * saving options from product flags. GetSavingName makes a file name from a message's subject,
 * sender and date, using the pattern index that the naming combo state holds in
 * iCurrentComboBoxFileNamingIndex. The link handlers try the product flags in a fixed order, and
 * the first flag that is set decides what gets opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using MailBee;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Permissions;
using Domino;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Called to put the saving page back to its defaults, and it returns true on every path.
        /// The naming and saving-type indexes are reset together with their combo boxes, so
        /// GetSavingName and the saving code start from pattern 0. The naming combo and its label
        /// are hidden and disabled.
        /// </summary>
        private bool CheckProductMacrosSaving()
        {
            comboBoxLanguage.SelectedIndex = 0;
            iCurrentComboBoxFileNamingIndex = 0;
            iCurrentComboBoxFileNamingIndex = 0;
            comboBoxFileNaming.SelectedIndex = 0;
            comboBoxSavingType.SelectedIndex = 0;
            iCurrentComboBoxSavingTypeIndex = 0;
            comboBoxFileNaming.Visible = false;
            labelFileNaming.Visible = false;
            comboBoxFileNaming.Enabled = false;
            labelFileNaming.Enabled = false;
            panelBackupSettings.Visible = false;
            objectListViewSavingOptions.SelectedIndex = 0;
            // The language combo can only be edited while its checkbox is ticked, so it mirrors
            // that checkbox's state on each reset.
            if (checkBoxLanguage.Checked)
                comboBoxLanguage.Enabled = true;
            else
                comboBoxLanguage.Enabled = false;
            // The default destination starts at the user's Desktop, and the save dialog opens in
            // the same folder.
            txtPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            saveFileDialogDestination.InitialDirectory = txtPath.Text;
            TypePST = "Single";
            if (checkBoxBatchMode.Checked)
            {
                // The timestamp uses dashes and no colons so that it can be part of a Windows file
                // name, for example "07-09-2024 03-15". The hh part is the hour on a 12-hour
                // clock.
                string strDateTime = System.DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                string strFileName;
                if(blIMAPProduct)
                    strFileName = strProductDest+"_"+ strDateTime;
                else
                    strFileName = "EmailRaserWizard" + "_" + strDateTime;
                // In batch mode the name is appended with no extension, so txtPath names a
                // folder-style target rather than a single .pst file.
                saveFileDialogDestination.FileName = strFileName;
                txtPath.Text = txtPath.Text + @"\" + strFileName;
            }
            else if(blOffice365Admin)
            {
                string strDateTime = System.DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                // Office 365 admin exports are named by the timestamp alone and get a .pst
                // extension in txtPath. The dialog's FileName gets neither a prefix nor an
                // extension.
                saveFileDialogDestination.FileName = strDateTime;
                txtPath.Text = txtPath.Text + @"\" + strDateTime + ".pst";
            }
            else
            {
                string strDateTime = System.DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                string strFileName;
                if (blIMAPProduct)
                    strFileName = strProductDest + "_" + strDateTime;
                else
                    strFileName = "EmailRaserWizard" + "_" + strDateTime;
                saveFileDialogDestination.FileName = strFileName;
                // The single-file default is the product or fixed prefix, an underscore and the
                // timestamp, ending in .pst.
                txtPath.Text = txtPath.Text + @"\" + strFileName + ".pst";
            }
            // Two IMAP product variants each fix one saving option, at index 22 or 23. They hide
            // the saving-type controls so that the user can't change it.
            if(blIMAPProduct && ProductRegistryValue == "EmailAddExtWizard")
            {
                objectListViewSavingOptions.SelectedIndex = 22;
                iCurrentComboBoxSavingTypeIndex = 22;
                labelSavingOption.Visible = false;
                comboBoxSavingType.Visible = false;
                System.EventArgs args = new EventArgs();
                // Calling the list's click handler runs the same code a user's click would run for
                // the forced selection.
                objectListViewSavingOptions_Click(this.objectListViewSavingOptions, args);
            }
            else if(blIMAPProduct && ProductRegistryValue == "EmailAttExtDownload")
            {
                objectListViewSavingOptions.SelectedIndex = 23;
                iCurrentComboBoxSavingTypeIndex = 23;
                labelSavingOption.Visible = false;
                comboBoxSavingType.Visible = false;
                System.EventArgs args = new EventArgs();
                objectListViewSavingOptions_Click(this.objectListViewSavingOptions, args);
            }
            else if(!blProfessionalEd)
            {
                // Each Remove shifts the next item down into index 24, so these eight calls drop
                // items 24 through 31. The list must hold at least 32 items at this point. They
                // are dropped only for non-professional editions that aren't one of the two fixed
                // IMAP variants.
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                objectListViewSavingOptions.Items[24].Remove();
                checkBoxOffice365Impersonation.Visible = false;
            }
            // Attachment defaults: attachments are exported, and extraction is limited to the
            // extract path. Extension filtering is off, and its text box stays disabled until the
            // checkbox is ticked.
            checkBoxExportAttachments.Checked = true;
            checkBoxExtractAttachmentExtension.Checked = false;
            textBoxExtractAttachments.Enabled = false;
            checkBoxExtractAttachmentPath.Checked = true;
            return true;
        }

        /// <summary>
        /// Builds a file name with no extension from the naming pattern chosen by
        /// iCurrentComboBoxFileNamingIndex. Each part is read inside its own try block, so a null
        /// subject, sender or date leaves only that part empty and the name is still built. An
        /// index outside 0 to 9 returns an empty string.
        /// </summary>
        private string GetSavingName(MapiMessage mapiMessage, Aspose.Email.MailMessage mailMessage, int iFileNo, string Filename)
        {
            string strFileName = string.Empty, strSubject = string.Empty, strFrom = string.Empty, strHour = string.Empty, strMinute = string.Empty, strSecond = string.Empty, strDay = string.Empty, strMonth = string.Empty, strYear = string.Empty;
            try
            {
                if (mailMessage.Subject.ToString().Length > 0)
                {
                    strSubject = mailMessage.Subject.ToString();
                    strSubject = strSubject.Trim();
                    // Characters not allowed in Windows file names, and also tabs and line breaks,
                    // each become an underscore. For example, "Re: Why?" becomes "Re_ Why_".
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('"', '_');
                    strSubject = strSubject.Replace(@"\", "_");
                    strSubject = strSubject.Replace(@"/", "_");
                    strSubject = strSubject.Replace(@"	", "_"); //tab 
                    strSubject = strSubject.Replace("\n", "_");//newline
                    strSubject = strSubject.Replace("\r", "_");//carriage
                }
            }
            catch
            {
                ;
            }
            try
            {
                if (mailMessage.From.ToString().Length > 0)
                {
                    // The sender string goes through the same character replacement as the
                    // subject, except that carriage returns are left in place.
                    strFrom = mailMessage.From.ToString();
                    strFrom = strFrom.Trim();
                    strFrom = strFrom.Replace(':', '_');
                    strFrom = strFrom.Replace('*', '_');
                    strFrom = strFrom.Replace('?', '_');
                    strFrom = strFrom.Replace('>', '_');
                    strFrom = strFrom.Replace('<', '_');
                    strFrom = strFrom.Replace('|', '_');
                    strFrom = strFrom.Replace('"', '_');
                    strFrom = strFrom.Replace(@"\", "_");
                    strFrom = strFrom.Replace(@"/", "_");
                    strFrom = strFrom.Replace(@"	", "_"); //tab 
                    strFrom = strFrom.Replace("\n", "_");//newline
                }
            }
            catch
            {
                ;
            }
            try
            {
                // A missing date (the default DateTime) falls back to the MAPI delivery time.
                if (mailMessage.Date != DateTime.MinValue)
                {
                    // Date parts are not zero-padded, so day 7 and month 9 give "7" and "9". Names
                    // therefore sort by text, not by date order.
                    strDay = mailMessage.Date.Day.ToString();
                    strMonth = mailMessage.Date.Month.ToString();
                    strYear = mailMessage.Date.Year.ToString();
                    strHour = mailMessage.Date.Hour.ToString();
                    strMinute = mailMessage.Date.Minute.ToString();
                    strSecond = mailMessage.Date.Second.ToString();
                }
                else
                {
                    strDay = mapiMessage.DeliveryTime.Date.Day.ToString();
                    strMonth = mapiMessage.DeliveryTime.Date.Month.ToString();
                    strYear = mapiMessage.DeliveryTime.Date.Year.ToString();
                    strHour = mapiMessage.DeliveryTime.Hour.ToString();
                    strMinute = mapiMessage.DeliveryTime.Minute.ToString();
                    strSecond = mapiMessage.DeliveryTime.Second.ToString();
                }
            }
            catch
            {
                ;
            }
            // Pattern 0 gives the subject followed by day-month-year. Given a subject "Hi" and day
            // 7, month 9 and year Y, the result is "Hi_7-9-Y".
            if (iCurrentComboBoxFileNamingIndex == 0)
                strFileName = strSubject + "_" + strDay + "-" + strMonth + "-" + strYear;
            else if (iCurrentComboBoxFileNamingIndex == 1)
                strFileName = strFrom + "_" + strSubject + "_" + strYear + "-" + strMonth + "-" + strDay;
            else if (iCurrentComboBoxFileNamingIndex == 2)
                strFileName = strFrom + "_" + strSubject + "_" + strDay + "-" + strMonth + "-" + strYear;
            else if (iCurrentComboBoxFileNamingIndex == 3)
                strFileName = strDay + "-" + strMonth + "-" + strYear + "_" + strFrom + "_" + strSubject;
            else if (iCurrentComboBoxFileNamingIndex == 4)
                strFileName = strYear + "-" + strMonth + "-" + strDay + " " + strHour + "_" + strMinute + "_" + strSecond + "_" + strFrom + "_" + strSubject;
            else if (iCurrentComboBoxFileNamingIndex == 5)
                strFileName = strYear + "-" + strMonth + "-" + strDay + "-" + strHour + strMinute;
            else if (iCurrentComboBoxFileNamingIndex == 6)
                strFileName = strFrom + "_" + strYear + "-" + strMonth + "-" + strDay + "-" + strHour + strMinute;
            else if (iCurrentComboBoxFileNamingIndex == 7)
                strFileName = strMonth + "-" + strDay + "-" + strYear + "_" + strSubject + "_" + strFrom;
            else if (iCurrentComboBoxFileNamingIndex == 8)
                strFileName = strYear + "-" + strMonth + "-" + strDay + "_" + strFrom + "_" + strSubject;
            else if (iCurrentComboBoxFileNamingIndex == 9)
                strFileName = iFileNo.ToString();
            // Pattern 5 joins the hour and minute with no separator, so 9:05 gives "95" and 10:30
            // gives "1030". Pattern 9 ignores the message and uses the running file number passed
            // in.
            return strFileName;
        }

        private void Mail_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the product's web page through the shell, which uses the system's default handler
        /// for the URL. IMAP products use the link held in strProductBuyNowLink. The other flags
        /// are checked in order, and when none is set the final page is opened.
        /// </summary>
        private void linkLabelAboutWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (blIMAPProduct)
            {
                System.Diagnostics.Process.Start(strProductBuyNowLink);
            }
            else if(blCalromexProduct)
            {
                System.Diagnostics.Process.Start("https://www.brand-a.example/email/backup.html");
            }
            else if (blBelrotiaProduct)
            {
                System.Diagnostics.Process.Start("http://www.brand-b.example/email/backup/");
            }
            else if (blRTProduct)
            {
                System.Diagnostics.Process.Start("https://www.brand-c.example/email/backup/");
            }
            else if (blDalvoVelProduct)
            {
                System.Diagnostics.Process.Start("https://www.brand-d.example/email-backup-wizard.html");
            }
            else
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("https://www.brand-f.example/delete-all-email-messages/"));
            }
        }

        /// <summary>
        /// This link opens the same purchase pages, in the same order, as linkLabelAboutWebsite.
        /// </summary>
        private void linkLabelBuy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (blIMAPProduct)
            {
                System.Diagnostics.Process.Start(strProductBuyNowLink);
            }
            else if (blCalromexProduct)
            {
                System.Diagnostics.Process.Start("https://www.brand-a.example/email/backup.html");
            }
            else if (blBelrotiaProduct)
            {
                System.Diagnostics.Process.Start("http://www.brand-b.example/email/backup/");
            }
            else if (blRTProduct)
            {
                System.Diagnostics.Process.Start("https://www.brand-c.example/email/backup/");
            }
            else if (blDalvoVelProduct)
            {
                System.Diagnostics.Process.Start("https://www.brand-d.example/email-backup-wizard.html");
            }
            else
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("https://www.brand-f.example/delete-all-email-messages/"));
            }
        }

        /// <summary>
        /// Opens a new message in the default mail client, addressed to the support address of the
        /// first product flag that is set. No IMAP branch exists, so IMAP products fall through to
        /// whichever later flag is set, or to the final address.
        /// </summary>
        private void linkLabelSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (blCalromexProduct)
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-a.example"));
            }
            else if (blBelrotiaProduct)
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-b.example"));
            }
            else if (blRTProduct)
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-c.example"));
            }
            else if (blDalvoVelProduct)
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-d.example"));
            }
            else if(blObmeRixProduct)
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-e.example"));
            }
            else if (blLanvoTroProduct)
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-f.example"));
            }
            else
            {
                System.Diagnostics.Process.Start(
                new ProcessStartInfo("mailto:support@brand-f.example"));
            }
        }
        private void backgroundSavingWorker_RunWorkerCompleted(System.Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }
    }
}
