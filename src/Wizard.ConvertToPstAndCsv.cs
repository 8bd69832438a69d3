/*
 * Finishes a conversion run and turns exported items into CSV. ConvertOSTPST picks one of three
 * modes from the Office 365 flag and two checkboxes, and hands the destination to
 * ReadFolderStructure. It then disposes the shared objPersStorage before any read error is
 * rethrown, and after that reports the result. Two language helpers switch on
 * iLanguageComboSelected, values 1 to 8, to map special folder names between English and a
 * localized form; they do nothing for any other value. The CSV helpers keep a fixed column order
 * by writing empty fields where data is missing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using OutlookStorage;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;
using MailBeeSol;
using Chilkat;
using NotesFunction;


using System.Xml.Linq;
namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs a conversion and its wrap-up, in a fixed order: ReadFolderStructure fills the
        /// output, the store is disposed, any read error is rethrown, and only then are the log
        /// lines written, the result shown and the destination opened in Explorer. Any exception
        /// that reaches the outer catch, including a rethrown read error, shows its message and
        /// calls ResetAll instead, so neither the summary messages nor the Explorer windows appear.
        /// </summary>
        private void ConvertOSTPST()
        {
            try
            {
                // A null value here means the read returned normally.
                Exception exConvert = null;
                try
                {
                    if (blOffice365Admin && checkBoxPST.Checked) //if Product is Office 365 and checkbox Described my option checked
                    {
                        // A null root folder is passed, so no single store is created in this
                        // branch; batch mode below uses the same arguments.
                        ReadFolderStructure(0, null, null, "", "", "", null, null, null); // For PST on selected folders. 
                    }

                    else if (!(checkBoxBatchMode.Checked)) //check batch mode checkbox is not checked, batch mode required multiple PST
                    {
                        // Creates the one output store at the trimmed path from txtPath, in the
                        // Unicode PST format rather than the older ANSI one. The store is kept in
                        // the shared field objPersStorage so that the disposal step below can
                        // reach it whatever happens during the read.
                        objPersStorage = PersonalStorage.Create(txtPath.Text.Trim(), FileFormatVersion.Unicode); //create single PST
                        // The display name comes from the save dialog's FileName, which holds the
                        // full chosen path, while the file location comes from txtPath.
                        objPersStorage.Store.ChangeDisplayName(saveFileDialogDestination.FileName); //changed the display name of PST
                        // Passing RootFolder makes the read add folders and items under this
                        // single store; the other arguments are the same starting values used in
                        // the other two branches.
                        ReadFolderStructure(0, null, objPersStorage.RootFolder, "", "", "", null, null, null); //call read function to add items
                    }
                    else
                    {
                        // In batch mode txtPath is treated as a folder rather than a file, as the
                        // path handling further down shows.
                        ReadFolderStructure(0, null, null, "", "", "", null, null, null); //read function in batch mode
                    }
                }
                catch (Exception ex)
                {
                    // Kept until the storage is disposed, then shown by the outer handler.
                    exConvert = ex;
                }

                try
                {
                    // Disposal runs whether or not the read threw, which is why the read has its
                    // own try. objPersStorage is disposed whenever it is non-null, whichever
                    // branch ran. A failure while disposing is swallowed, so it cannot replace the
                    // read error or stop the summary.
                    if (objPersStorage != null) objPersStorage.Dispose(); //if PST class is created dispose to move data to file system
                }
                catch
                {
                }
                // Rethrowing here sends the read error to the outer catch, which shows its message
                // and resets; everything from here to the Explorer launches is skipped.
                if (exConvert != null) throw exConvert;

                // A failed conversion is thrown above, so the text chosen here depends only on
                // blStop.
                string strStatusMsg;
                if (blStop) strStatusMsg = "Conversion aborted."; //if user aborted process
                else strStatusMsg = "Conversion completed successfully."; // if process ended without default
                string strResPath = txtPath.Text.Trim();
                //save in the case of multiple PST, by default the folder path is directory not a file 
                //so only folder name is displayed
                if (!(checkBoxBatchMode.Checked) && !(blOffice365Admin && checkBoxPST.Checked)) //conditions for selecting filepath
                {
                    // Cuts the file name off and keeps the trailing backslash. Example: txtPath
                    // "C:\Out\mail.pst" gives intPos 6, and Remove(7) leaves "C:\Out\". With no
                    // backslash intPos is -1, and the trimmed full text is kept.
                    int intPos = txtPath.Text.LastIndexOf('\\');
                    if (intPos != -1)
                    {
                        strResPath = txtPath.Text.Substring(0);
                        strResPath = strResPath.Remove(intPos + 1);
                    }
                }

                // Example result: "Conversion completed successfully. Please check destination
                // folder C:\Out\".
                strStatusMsg = strStatusMsg + " Please check destination folder " + strResPath;

                string strLogLine;

                // Logging is best effort: a WriteLog failure is swallowed, so the result message,
                // the reset and the Explorer windows still follow.
                try
                {
                    strLogLine = "Destination path : " + strResPath;

                    WriteLog(strLogLine);

                    // Uses the same blStop test as the message text above, so the log line and the
                    // message box agree.
                    if (blStop)
                    {
                        WriteLog("Status : Conversion aborted");
                        
                    }
                    else
                    {
                        WriteLog("Status : Conversion completed successfully");
                        
                    }

                }
                catch
                {
                }
                // Folder to open in Explorer afterwards. It stays empty unless a branch below sets
                // it, and an empty path fails the Directory.Exists check, so nothing is opened.
                string strExplorerPath = string.Empty;
                // Only the batch checkbox is tested here. Without batch mode the parent folder of
                // txtPath is used; for example "C:\Out\mail.pst" becomes "C:\Out\".
                if(!(checkBoxBatchMode.Checked)) //if user not selected batch mode
                {
                    int intPos = txtPath.Text.LastIndexOf('\\');
                    if(intPos!=-1) //get folder path
                    {
                        strExplorerPath = txtPath.Text.Substring(0);
                        strExplorerPath = strExplorerPath.Remove(intPos + 1);
                    }
                }
                else
                {
                    // In batch mode the text is used as entered, without trimming, as the folder
                    // to open.
                    strExplorerPath = txtPath.Text; //else the user give path of batch mode
                }
                // The status text and both paths are already built from the form at this point, so
                // they are unaffected by whatever ResetAll clears. The message boxes below run
                // after the reset.
                ResetAll();// clear objects and variables
                TopMostMessageBox.Show(strStatusMsg, strMessageBoxCaption);
                // In trial mode a second message follows the summary. blIMAPProduct decides
                // whether the product name comes from ProductNameText or from the fixed text.
                if (blDemo)
                {
                    if (blIMAPProduct) strStatusMsg = ProductNameText + " Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";//if user opted for demo mode
                    else strStatusMsg = "LanvoTro EmailRaser Wizard Software will convert 25 messages in trial edition.\r\nPurchase Licensed edition for converting all data.";
                    TopMostMessageBox.Show(strStatusMsg, strMessageBoxCaption);
                }

                // The two Explorer launches are independent: the log opens if it exists and the
                // folder opens if it exists, so either, both or neither window may appear.
                string strLogFile = strInstallationPath + "\\SavingLog.txt";
                //if log file exist in installation path then the log file will opened. Explorer.exe will open log file.
                if (System.IO.File.Exists(strLogFile)) System.Diagnostics.Process.Start("Explorer.exe", strLogFile);
                
                //the file will be converted to destination path and destination path will open
                if (System.IO.Directory.Exists(strExplorerPath)) System.Diagnostics.Process.Start("Explorer.exe", strExplorerPath);
            }
            catch (Exception er)
            {
                // Reached by any error above, including the rethrown read error. Only the
                // exception message is shown, and ResetAll then clears state as on the success
                // path.
                MessageBox.Show(er.Message);
                ResetAll();
            }
        }

        /// <summary>
        /// Overwrites the caller's special folder names with the names used for the selected
        /// language. A variable changes only if the branch for that language assigns it; otherwise
        /// it keeps the value the caller passed in. For any selection outside 1 to 8 all seven keep
        /// their values, so the caller's values act as defaults.
        /// </summary>
        private void ReturnLanguageSpecificFolders(ref string strDeletedItems, ref string strInbox, ref string strOutbox, ref string strDrafts, ref string strSentItems, ref string strCalendarItems, ref string strContactItems)
        {
            if (iLanguageComboSelected == 1) //Dutch special folders
            {
                strDeletedItems = "Verwijderde items";
                strInbox = "Postvak IN";
                strOutbox = "Postvak UIT";
                strDrafts = "Concepten";
                strSentItems = "Verzonden items";
                strCalendarItems = "Agenda";
                strContactItems = "Contactpersonen";
            }
            else if (iLanguageComboSelected == 2) //French special folders
            {
                strDeletedItems = "Éléments supprimés";
                strInbox = "Boîte de réception";
                strOutbox = "Boîte d'envoi";
                strDrafts = "Brouillons";
                strCalendarItems = "Calendrier";
                strContactItems = "Contacts";
            }
            else if (iLanguageComboSelected == 3) //German special folders
            {
                strDeletedItems = "Gelöschte Elemente";
                strInbox = "Posteingang";
                strOutbox = "Postausgang";
                strDrafts = "Entwürfe";
                strCalendarItems = "Kalender";
                strContactItems = "Kontakte";
            }
            else if (iLanguageComboSelected == 4) //Spanish special folders
            {
                strDeletedItems = "Elementos eliminados";
                strInbox = "Bandeja de entrada";
                strOutbox = "Bandeja de salida";
                strDrafts = "Borrador";
                strCalendarItems = "Calendario";
                strContactItems = "Contactos";
            }
            else if (iLanguageComboSelected == 5) //Swedish special folders
            {
                strDeletedItems = "Papperskorg";
                strInbox = "Inkorg";
                strOutbox = "Utkorg";
                strDrafts = "Utkast";
                strCalendarItems = "Kalender";
                strContactItems = "Kontakter";
            }
            else if (iLanguageComboSelected == 6) //Norwegian special folders
            {
                strDeletedItems = "Slettede Elementer";
                strInbox = "Innboks";
                strOutbox = "Utboks";
                strDrafts = "Kladd";
                strCalendarItems = "Kalender";
                strContactItems = "Kontakter";
            }
            else if (iLanguageComboSelected == 7) //Italian special folders
            {
                strDeletedItems = "Cestino";
                strInbox = "Posta in Arrivo";
                strOutbox = "Posta in Uscita";
                strDrafts = "Bozze";
                strCalendarItems = "Calendario";
                strContactItems = "Contatti";
            }
            else if (iLanguageComboSelected == 8) //Finnish special folders
            {
                strDeletedItems = "Poistetut";
                strInbox = "Saapuneet";
                strOutbox = "Lähtevät";
                strDrafts = "Luonnokset";
                strCalendarItems = "Kalenteri";
                strContactItems = "Yhteystiedot";
            }
        }

        /// <summary>
        /// Turns a folder name into an English key and returns the matching name in the selected
        /// language, in two steps. First, if strText ends with a localized name, the whole ref
        /// string is replaced by the lower-case English key. Second, the now English text is
        /// matched by lower-cased suffix, and the localized name is returned. Returns an empty
        /// string when nothing matches or the selection is outside 1 to 8. strText must be non-null
        /// whenever a language is selected.
        /// </summary>
        private string ReturnLanguageText(ref string strText)
        {
            // Stays empty unless a second-step suffix matches, so an empty result marks a name
            // that is not one of the listed special folders.
            string strLocalizedName = string.Empty;
            if (iLanguageComboSelected == 1) //Dutch special folders
            {
                // The first step is case-sensitive and replaces the entire text, not just the
                // suffix. Example: "Postvak IN" becomes "inbox" and the method returns "Postvak
                // IN"; "Concepten" becomes "drafts".
                if((strText.EndsWith("Verwijderde items"))) strText = "deleted items";
                else if((strText.EndsWith("Postvak IN"))) strText = "inbox";
                else if((strText.EndsWith("Postvak UIT"))) strText = "outbox";
                else if((strText.EndsWith("Concepten"))) strText = "drafts";
                else if((strText.EndsWith("Verzonden items"))) strText = "sent items";
                else if((strText.EndsWith("Contactpersonen"))) strText = "contacts";
                else if((strText.EndsWith("Agenda"))) strText = "calendar";
                else if((strText.EndsWith("Taken"))) strText = "tasks";
                else if((strText.EndsWith("Notities"))) strText = "notes";
                // The second step lower-cases before comparing, so English input in any case
                // matches without the first step. Example: "Sent" is left unchanged by the first
                // step, "sent" matches the shorter test of the sent branch, and "Verzonden items"
                // is returned. Tests run in order and the first match wins.
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Verwijderde items";
                else if ((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Postvak IN";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Postvak UIT";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Concepten";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Verzonden items";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Contactpersonen";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Agenda";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Taken";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Notities";
            }
            else if (iLanguageComboSelected == 2) //French special folders
            {
                // French shares "Contacts" and "Notes" with English, so an English "Contacts" also
                // matches the first step, is rewritten to "contacts" and returns "Contacts".
                if((strText.EndsWith("Éléments supprimés"))) strText = "deleted items";
                else if((strText.EndsWith("Boîte de réception"))) strText = "inbox";
                else if((strText.EndsWith("Boîte d'envoi"))) strText = "outbox";
                else if((strText.EndsWith("Brouillons"))) strText = "drafts";
                else if((strText.EndsWith("Éléments envoyés"))) strText = "sent items";
                else if((strText.EndsWith("Contacts"))) strText = "contacts";
                else if((strText.EndsWith("Calendrier"))) strText = "calendar";
                else if((strText.EndsWith("Tâches"))) strText = "tasks";
                else if((strText.EndsWith("Notes"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Éléments supprimés";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Boîte de réception";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Boîte d'envoi";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Brouillons";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Éléments envoyés";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Contacts";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Calendrier";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Tâches";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Notes";
            }
            else if (iLanguageComboSelected == 3) //German special folders
            {
                // Example: "Gesendete Elemente" becomes "sent items" in the first step, and the
                // second step returns the same German name. An English "Calendar" skips the first
                // step and returns "Kalender".
                if((strText.EndsWith("Gelöschte Elemente"))) strText = "deleted items";
                else if((strText.EndsWith("Posteingang"))) strText = "inbox";
                else if((strText.EndsWith("Postausgang"))) strText = "outbox";
                else if((strText.EndsWith("Entwürfe"))) strText = "drafts";
                else if((strText.EndsWith("Gesendete Elemente"))) strText = "sent items";
                else if((strText.EndsWith("Kontakte"))) strText = "contacts";
                else if((strText.EndsWith("Kalender"))) strText = "calendar";
                else if((strText.EndsWith("Aufgaben"))) strText = "tasks";
                else if((strText.EndsWith("Notizen"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Gelöschte Elemente";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Posteingang";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Postausgang";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Entwürfe";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Gesendete Elemente";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Kontakte";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Kalender";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Aufgaben";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Notizen";
            }
            else if (iLanguageComboSelected == 4) //Spanish special folders
            {
                // Example: "Bandeja de salida" fails the "Bandeja de entrada" test, is rewritten
                // to "outbox" and returns "Bandeja de salida"; "Tareas" becomes "tasks".
                if((strText.EndsWith("Elementos eliminados"))) strText = "deleted items";
                else if((strText.EndsWith("Bandeja de entrada"))) strText = "inbox";
                else if((strText.EndsWith("Bandeja de salida"))) strText = "outbox";
                else if((strText.EndsWith("Borrador"))) strText = "drafts";
                else if((strText.EndsWith("Elementos enviados"))) strText = "sent items";
                else if((strText.EndsWith("Contactos"))) strText = "contacts";
                else if((strText.EndsWith("Calendario"))) strText = "calendar";
                else if((strText.EndsWith("Tareas"))) strText = "tasks";
                else if((strText.EndsWith("Notas"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Elementos eliminados";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Bandeja de entrada";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Bandeja de salida";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Borrador";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Elementos enviados";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Contactos";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Calendario";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Tareas";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Notas";
            }
            else if (iLanguageComboSelected == 5) //Swedish special folders
            {
                // Example: "Skickat" becomes "sent items" and the method returns "Skickat";
                // "Kalender" is matched by the calendar test here just as in the German branch.
                if((strText.EndsWith("Papperskorg"))) strText = "deleted items";
                else if((strText.EndsWith("Inkorg"))) strText = "inbox";
                else if((strText.EndsWith("Utkorg"))) strText = "outbox";
                else if((strText.EndsWith("Utkast"))) strText = "drafts";
                else if((strText.EndsWith("Skickat"))) strText = "sent items";
                else if((strText.EndsWith("Kontakter"))) strText = "contacts";
                else if((strText.EndsWith("Kalender"))) strText = "calendar";
                else if((strText.EndsWith("Uppgifter"))) strText = "tasks";
                else if((strText.EndsWith("Anteckningar"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Papperskorg";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Inkorg";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Utkorg";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Utkast";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Skickat";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Kontakter";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Kalender";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Uppgifter";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Anteckningar";
            }
            else if (iLanguageComboSelected == 6) //Norwegian special folders
            {
                // Example: "Slettede Elementer" becomes "deleted items" and the method returns the
                // same name. An English "Deleted Items" lower-cases to "deleted items" and gives
                // the same result.
                if((strText.EndsWith("Slettede Elementer"))) strText = "deleted items";
                else if((strText.EndsWith("Innboks"))) strText = "inbox";
                else if((strText.EndsWith("Utboks"))) strText = "outbox";
                else if((strText.EndsWith("Kladd"))) strText = "drafts";
                else if((strText.EndsWith("Sendte Elementer"))) strText = "sent items";
                else if((strText.EndsWith("Kontakter"))) strText = "contacts";
                else if((strText.EndsWith("Kalender"))) strText = "calendar";
                else if((strText.EndsWith("Oppgaver"))) strText = "tasks";
                else if((strText.EndsWith("Notater"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Slettede Elementer";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Innboks";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Utboks";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Kladd";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Sendte Elementer";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Kontakter";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Kalender";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Oppgaver";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Notater";
            }
            else if (iLanguageComboSelected == 7) //Italian special folders
            {
                // Example: "Posta in Arrivo" becomes "inbox" and the method returns "Posta in
                // Arrivo". The notes test comes last in each step, so the longer names are tried
                // before the short suffix "Note".
                if((strText.EndsWith("Cestino"))) strText = "deleted items";
                else if((strText.EndsWith("Posta in Arrivo"))) strText = "inbox";
                else if((strText.EndsWith("Posta in Uscita"))) strText = "outbox";
                else if((strText.EndsWith("Bozze"))) strText = "drafts";
                else if((strText.EndsWith("Posta inviata"))) strText = "sent items";
                else if((strText.EndsWith("Contatti"))) strText = "contacts";
                else if((strText.EndsWith("Calendario"))) strText = "calendar";
                else if((strText.EndsWith("Attività"))) strText = "tasks";
                else if((strText.EndsWith("Note"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Cestino";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Posta in Arrivo";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Posta in Uscita";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Bozze";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Posta inviata";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Contatti";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Calendario";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Attività";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Note";
            }
            else if (iLanguageComboSelected == 8) //Finnish special folders
            {
                // Example: "Luonnokset" becomes "drafts" and returns "Luonnokset"; "Lähtevät"
                // becomes "outbox" and returns "Lähtevät".
                if((strText.EndsWith("Poistetut"))) strText = "deleted items";
                else if((strText.EndsWith("Saapuneet"))) strText = "inbox";
                else if((strText.EndsWith("Lähtevät"))) strText = "outbox";
                else if((strText.EndsWith("Luonnokset"))) strText = "drafts";
                else if((strText.EndsWith("Lähetetyt"))) strText = "sent items";
                else if((strText.EndsWith("Yhteystiedot"))) strText = "contacts";
                else if((strText.EndsWith("Kalenteri"))) strText = "calendar";
                else if((strText.EndsWith("Tehtävät"))) strText = "tasks";
                else if((strText.EndsWith("Huomautuksia"))) strText = "notes";
                if((strText.ToLower().EndsWith("deleted items"))) strLocalizedName = "Poistetut";
                else if((strText.ToLower().EndsWith("inbox"))) strLocalizedName = "Saapuneet";
                else if((strText.ToLower().EndsWith("outbox"))) strLocalizedName = "Lähtevät";
                else if((strText.ToLower().EndsWith("drafts"))) strLocalizedName = "Luonnokset";
                else if((strText.ToLower().EndsWith("sent items") || strText.ToLower().EndsWith("sent"))) strLocalizedName = "Lähetetyt";
                else if((strText.ToLower().EndsWith("contacts"))) strLocalizedName = "Yhteystiedot";
                else if((strText.ToLower().EndsWith("calendar"))) strLocalizedName = "Kalenteri";
                else if((strText.ToLower().EndsWith("tasks"))) strLocalizedName = "Tehtävät";
                else if((strText.ToLower().EndsWith("notes"))) strLocalizedName = "Huomautuksia";
            }
            // Callers that need the English key read it back from strText, which the first step
            // may have replaced; the return value carries only the localized name.
            return strLocalizedName;
        }



         #region Return CSV
        //Function to return in CSV format
        private string GetCSVString(MapiContact mapiContact)
        {
            // Builds one comma-separated row for a contact in a fixed column order. Fields are
            // read in groups, each inside its own try. When the first read in a group throws, for
            // example because NameInfo or an address is null, the catch writes one empty quoted
            // field for each value the group would have written, so later columns keep their
            // positions. When every group completes or fails at its first line, the row holds 78
            // fields, each followed by a comma, the last one included.
            string strCSVString = string.Empty;
            try
            {
                // Quote and comma used for every filled field. Columns with no source are written
                // as a bare comma with no quotes.
                char chValueEnclose = '"';
                char chValueSeperator = ',';

                try
                {
                    // Values are wrapped in double quotes, with each quote inside doubled, so that
                    // commas, quotes and line breaks inside a value do not split the field. A null
                    // property is concatenated as an empty string, giving "".
                    strCSVString = strCSVString + chValueEnclose + mapiContact.NameInfo.DisplayNamePrefix?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.NameInfo.GivenName?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.NameInfo.MiddleName?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.NameInfo.Surname?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.NameInfo.Generation?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    // Five empty quoted fields, one for each name part read in the try above.
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                try
                {
                    // Company, department and title all come from ProfessionalInfo, so a null
                    // ProfessionalInfo sends all three to the catch.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.ProfessionalInfo.CompanyName?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.ProfessionalInfo.DepartmentName?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.ProfessionalInfo.Title?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                try
                {
                    // The work street comes first, and the rest of the work address follows after
                    // two bare columns. A null WorkAddress makes both tries fall to their catches,
                    // writing one empty field and then four.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.WorkAddress.Street?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // Two unfilled columns between the work street and the work city, so the city
                // lands at a fixed position.
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    // Work city, state or province, postal code and country, in that order; the
                    // catch writes four empty fields to match.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.WorkAddress.City?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.WorkAddress.PostalCode?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.WorkAddress.Country?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                try
                {
                    // The home address repeats the work layout: street, two unfilled columns, then
                    // city, state or province, postal code and country.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.HomeAddress.Street?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.HomeAddress.City?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.HomeAddress.PostalCode?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PhysicalAddresses.HomeAddress.Country?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // Eight unfilled columns after the home address, so the business fax becomes field
                // 31 when the earlier groups are complete.
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    // Fax and business telephone share one try; the catch writes two empty fields,
                    // one for each value.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.ElectronicAddresses.BusinessFax.FaxNumber?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + mapiContact.Telephones.BusinessTelephoneNumber?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // Five unfilled columns; the home telephone becomes field 38.
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    strCSVString = strCSVString + chValueEnclose + mapiContact.Telephones.HomeTelephoneNumber?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // Two unfilled columns; the mobile number becomes field 41.
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    strCSVString = strCSVString + chValueEnclose + mapiContact.Telephones.MobileTelephoneNumber?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // Seven unfilled columns before the fields that do not depend on the contact.
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;


                // Fields 49 to 57 hold fixed values that do not depend on the contact: an empty
                // quoted field, the literal "0-0-00" at positions 50 and 53, and bare commas
                // elsewhere.
                strCSVString = strCSVString + chValueEnclose + "" + chValueEnclose + chValueSeperator;
                strCSVString = strCSVString + chValueEnclose + "0-0-00" + chValueEnclose + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueEnclose + "0-0-00" + chValueEnclose + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    // The Email1 address becomes field 58. If ElectronicAddresses or Email1 is
                    // null, the catch writes an empty field.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.ElectronicAddresses.Email1.EmailAddress?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // The literal SMTP is written whether or not an address was found. It is followed
                // by an empty quoted field and six unfilled columns.
                strCSVString = strCSVString + chValueEnclose + "SMTP" + chValueEnclose + chValueSeperator;
                strCSVString = strCSVString + chValueEnclose + "" + chValueEnclose + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    // Gender is appended through its string form without quote doubling, unlike
                    // the text fields. A null PersonalInfo makes the catch write an empty field
                    // instead.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PersonalInfo.Gender + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }

                // Ten unfilled columns, so the notes become field 78, the last one.
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;
                strCSVString = strCSVString + chValueSeperator;

                try
                {
                    // Notes can hold line breaks. Quoting keeps them inside one field, so a reader
                    // that follows CSV quoting sees one record that spans several lines.
                    strCSVString = strCSVString + chValueEnclose + mapiContact.PersonalInfo.Notes?.Replace("\"", "\"\"") + chValueEnclose + chValueSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chValueEnclose + chValueEnclose + chValueSeperator;
                }
            }
            catch
            {
            }
            // The outer catch covers only failures outside the grouped reads; in that case the
            // fields built so far are returned, otherwise the full row is.
            return strCSVString;
        }
        /// <summary>
        /// Builds a 12-field CSV row for an appointment: subject, start, end, all-day flag,
        /// reminder ON or OFF, reminder file parameter, two unfilled columns, billing, first
        /// category, location and mileage. Each value has its own try that writes exactly one field
        /// whether the read succeeds or throws, so the column count does not depend on which
        /// properties are missing.
        /// </summary>
        private string GetCalendarCSVString(MapiCalendar mapiCalendar)
        {
            string strCSVString = string.Empty;
            try
            {
                // Same quote-and-comma scheme as the contact row; the quote is named an escape
                // here, but it encloses each value.
                char chrCSVEscape = '"';
                char chrCSVSeperator = ',';
                try
                {
                    strCSVString = strCSVString + chrCSVEscape + mapiCalendar.Subject?.Replace("\"", "\"\"") + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    // Dates are concatenated using DateTime's default string form, which follows
                    // the current culture, so the text of fields 2 and 3 depends on the machine's
                    // regional settings. Convert.ToDateTime on a value that is already a DateTime
                    // returns the same value.
                    DateTime dtStartDate = Convert.ToDateTime(mapiCalendar.StartDate);
                    strCSVString = strCSVString + chrCSVEscape + dtStartDate + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    DateTime dtEndDate = Convert.ToDateTime(mapiCalendar.EndDate);
                    strCSVString = strCSVString + chrCSVEscape + dtEndDate + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    bool blAllDay = mapiCalendar.IsAllDay;
                    // A bool concatenates as True or False.
                    strCSVString = strCSVString + chrCSVEscape + blAllDay + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    // The reminder flag is written as ON or OFF rather than True or False.
                    if (mapiCalendar.ReminderSet) strCSVString = strCSVString + chrCSVEscape + "ON" + chrCSVEscape + chrCSVSeperator;
                    else strCSVString = strCSVString + chrCSVEscape + "OFF" + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    // The reminder file parameter is escaped like the other text fields, and a
                    // null value gives an empty quoted field.
                    string strReminderTime = mapiCalendar.ReminderFileParameter;
                    strCSVString = strCSVString + chrCSVEscape + strReminderTime?.Replace("\"", "\"\"") + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                // Fields 7 and 8 are left unfilled as bare commas.
                strCSVString = strCSVString + chrCSVSeperator;
                strCSVString = strCSVString + chrCSVSeperator;
                try
                {
                    string strBilling = mapiCalendar.Billing;
                    strCSVString = strCSVString + chrCSVEscape + strBilling?.Replace("\"", "\"\"") + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    string[] strCategory = mapiCalendar.Categories;
                    // Only the first category is exported. A null array or an empty one throws,
                    // and the catch writes an empty field. Example: categories {"Work","Travel"}
                    // give "Work".
                    strCSVString = strCSVString + chrCSVEscape + strCategory[0]?.Replace("\"", "\"\"") + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    string strLocation = mapiCalendar.Location;
                    strCSVString = strCSVString + chrCSVEscape + strLocation?.Replace("\"", "\"\"") + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
                try
                {
                    string strMileage = mapiCalendar.Mileage;
                    strCSVString = strCSVString + chrCSVEscape + strMileage?.Replace("\"", "\"\"") + chrCSVEscape + chrCSVSeperator;
                }
                catch
                {
                    strCSVString = strCSVString + chrCSVEscape + chrCSVEscape + chrCSVSeperator;
                }
            }
            catch
            {
            }
            // The row ends with a comma after the mileage field, like every other field.
            return strCSVString;
        }

        #endregion

    }
}
