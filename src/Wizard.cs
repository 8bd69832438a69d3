/*
 * Builds and starts the main wizard window of a mail backup and conversion tool. The constructor
 * finds the install folder from a registry subkey and loads the source and saving-format icons
 * from it. It fills two ObjectListView lists whose rows find their icons by position, and sets
 * branding texts from product flags. It also hides three tab pages and disables others by the
 * batch and proxy check boxes. Wizard_Load then prepares a fresh temporary folder, runs the
 * product and licence checks and adds a TLS certificate callback, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;


using BrightIdeasSoftware;
using Microsoft.Win32;


using System.Net;
using System.Net.Security;
using System.Security.Authentication;


using Aspose.Email.Mapi;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Pst;
using Aspose.Email;

using System.Net.Sockets;

using Aspose.Words.Saving;
using Aspose.Words;


using AE = Aspose.Email;


using NReco.PdfGenerator;


namespace QuadeRio
{
    public partial class Wizard : Form
    {
        private bool blOnlineActivation = true;

        /// <summary>
        /// Set in Wizard_Load to a per-launch folder under the system temp path; it ends with a
        /// backslash, so callers can append a file name directly.
        /// </summary>
        private string strTemporaryPath = String.Empty;

        /// <summary>
        /// Used by the constructor to pick the registry key name and to choose which source list
        /// and icons are shown when blIMAPProduct is set.
        /// </summary>
        private string ProductRegistryValue = "ADOFF365BKP";
        private string ProductNameText = "Calromex Office 365 Backup";
        /// <summary>
        /// Row index preselected in the source list for IMAP product builds; it counts rows in the
        /// list's displayed order after sorting, not the order of strSourceNames.
        /// </summary>
        private int iProductSourceNo = 5;
        private string strProductDest = "Calromex";
        private string strProductExeName = "advikoffice365bkp";
        private string strProductBuyNowLink = "https://www.adviksoft.example/office365/backup.html";

        private string strVersionNo = "4.0";

        private int iReadingMethod = 1;

        private string strAppID = String.Empty;
        private List<String> Accounts = new List<String>();

        private List<String> UserName = new List<String>();

        private string strProxyAddress = String.Empty;
        private string strProxyPortNo = String.Empty;

        private string strBkpDateTime = String.Empty;
        private List<string> strAccountsSelected = new List<string>();
        private List<string> strTargetAccountsSelected = new List<string>();

        private List<string> strBatchEmailID = new List<string>();
        private List<string> strBatchPasswords = new List<string>();

        private List<string> strBatchEmailIDTargets = new List<string>();
        private List<string> strBatchPasswordsTargets = new List<string>();

        private string strDomainName = String.Empty;
        private string strLoginName = String.Empty;

        private int iListViewSelectedIndex = -1;

        private List<string> strEmailAddressExtracted = new List<string>();

        private string strActualVersion = string.Empty;

        private string strEmailEnding = String.Empty;

        private string strParentFolder = String.Empty;

        private string strSourceIMAP = String.Empty;
        /// <summary>
        /// 993 is the standard port for IMAP over implicit TLS.
        /// </summary>
        private int iPortNoSource = 993;

        /// <summary>
        /// Exchange Web Services endpoint for the hosted service.
        /// </summary>
        private string strOffice365URIName = "https://outlook.office365.com/EWS/Exchange.asmx";
        private string strExchangeURIName = String.Empty;
        private string strExchangeDomainName = String.Empty;
        private string strMailUserName = String.Empty;
        private string strMailPassword = String.Empty;

        private string strHostTarget = String.Empty;
        /// <summary>
        /// 993 is the standard IMAP over TLS port, used here as the default for the target side.
        /// </summary>
        private int iPortNoTarget = 993;

        private string strMailUserNameTarget = String.Empty;
        private string strMailPasswordTarget = String.Empty;
        /// <summary>
        /// Read from the registry in the constructor; every icon path is built on it, so an empty
        /// value makes those paths start at "\Files\".
        /// </summary>
        private string strInstallationPath = String.Empty;

        private string strRootFolderDisplayName = String.Empty;

        private string strRootFolder = String.Empty;
        string GPSTName = String.Empty;
        List<FolderInfoClass> lstFolderInfo = new List<FolderInfoClass>();
        List<MapiTask> Tasks_MapiTasks = new List<MapiTask>();

        string strMboxFilePath = String.Empty;


        public ArrayList srcMboxFiles = new ArrayList();
        private string strThunderbirdMailFolder = String.Empty;
        private string strZimbraDirPath = String.Empty;
        private string strZimbraCalendarPath = String.Empty;
        private string strZipDirPath = String.Empty;
        private string strNsfContactFileName = String.Empty;
        private string strBkpSourceDir = String.Empty;


        private string TypePST = String.Empty;

        private bool blEnterpriseEd = true;

        private bool blProfessionalEd = true;
        private string strLastFolderSave = String.Empty;

        private string strApplicationTitle = String.Empty;

        /// <summary>
        /// Holds the registry subkey name derived in the constructor from the key name bytes.
        /// </summary>
        private string strKeyPath = String.Empty;

        private string strMessageBoxCaption = String.Empty;

        private int iScreenNo = 1;

        private string strAttachment = String.Empty;

        private string strTreeFolderClicked = String.Empty;


        private List<String> strIMAPFolders = new List<string>();

        private int iTreeImageSelected = -1;

        private List<string> lstMail = new List<string>();

        private List<int> SrNumber = new List<int>();
        private List<MapiAttachment> attachmentList = new List<MapiAttachment>();

        /// <summary>
        /// Order matters: strInstallationPath must be known before the icons load, and
        /// InitializeComponent must run before any control is touched.
        /// </summary>
        public Wizard()
        {
            // The key name depends on the product flag: ProductRegistryValue for IMAP products, a
            // fixed name otherwise.
            string strKeyName = String.Empty;
            if (blIMAPProduct)
                strKeyName = ProductRegistryValue;
            else
                strKeyName = "EmailRsrWizard";

            byte[] keyNameBytes = Encoding.UTF8.GetBytes(strKeyName);
            // The subkey name is made by passing the UTF-8 bytes of the key name and the number 10
            // to GetBytes, then decoding the result back as UTF-8.
            byte[] keyPathBytes = GetBytes(keyNameBytes, 10);
            strKeyPath = Encoding.UTF8.GetString(keyPathBytes);
            try
            {
                // The subkey is opened under HKEY_CLASSES_ROOT read-only; a missing key gives null
                // and leaves the install path empty.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(strKeyPath);
                if (regKey != null)
                {
                    try
                    {
                        // Only a non-null, non-empty FilePath value replaces the install path; any
                        // exception while reading it is swallowed.
                        object filePath = regKey.GetValue("FilePath");
                        if (filePath != null && filePath.ToString() != "")
                            strInstallationPath = filePath.ToString();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            // One product title keeps its files in a "Cloud" subfolder of the installed path.
            if (blIMAPProduct && ProductNameText == "zMigrator - Hosted Mailbox Migration")
                strInstallationPath += "\\Cloud";

            InitializeComponent();

            try
            {
                // The order of these file names must match the order of the source names built
                // below, because each row's icon is found by its position in lstSources.
                List<string> lstSourceImages = new List<string>();
                if (blIMAPProduct && ProductRegistryValue == "WebmailBkpWizard")
                {
                    lstSourceImages.Add("roundcube.png");
                    lstSourceImages.Add("horde.png");
                    lstSourceImages.Add("squirrelmail.png");
                }
                else if (blIMAPProduct && ProductRegistryValue == "GodaddyBkpWizard")
                {
                    lstSourceImages.Add("godaddy.ico");
                    lstSourceImages.Add("office-365.ico");
                    lstSourceImages.Add("ExchangeServer.png");
                }
                else if (blIMAPProduct && ProductRegistryValue == "RackspaceBkpWizard")
                {
                    lstSourceImages.Add("rackspace.ico");
                    lstSourceImages.Add("office-365.ico");
                    lstSourceImages.Add("ExchangeServer.png");
                }
                else
                {
                    // 86 icon names, one per entry in strSourceNames and in the same order;
                    // repeated names give several sources the same picture.
                    lstSourceImages.AddRange(new string[] {
                        "gmail.ico", "g-suite.ico", "rediffmail.ico", "yahoo.ico", "yahoo-sb.ico",
                        "office-365.ico", "outlook.ico", "godaddy.ico", "workmail.ico", "rackspace.ico",
                        "email.ico", "email1.ico", "email2.ico", "aol.ico", "yandex.ico",
                        "mdaemon.ico", "email3.ico", "mail-com.ico", "mail.ru.ico", "icloud.ico",
                        "sapo.ico", "qq.com.ico", "bol.ico", "naver.ico", "yeah.ico",
                        "mail2world.ico", "if_126_1207863.ico", "163.ico", "usa.ico", "post.ico",
                        "email4.ico", "asia.ico", "europe.ico", "bluehost.ico", "hostgator.ico",
                        "dreamhost.ico", "siteground.ico", "hostmonster.ico", "o2pl.ico", "zoho.ico",
                        "IBMVerse.png", "ExchangeServer.png", "verizon.ico", "verizon.ico", "aim-email.ico",
                        "at&t.ico", "shaw.png", "telus.png", "cox.png", "centurylink.png",
                        "charter.png", "rogers.png", "windstream.png", "videotron.png", "1&1.png",
                        "fastweb.png", "lycos-icon.png", "kpn.png", "libero.png", "email2.ico",
                        "email2.ico", "swisscom.png", "t-online.png", "telenet.png", "tiscali.png",
                        "virgin.png", "wanadoo.png", "btinternet.png", "btopenworld.png", "btopenworld.png",
                        "fastmail.ico", "icewarp-cloud.png", "Web.de.png", "zimbra.ico", "outlook.ico",
                        "ExchangeServer.png", "roundcube.png", "squirrelmail.png", "mweb.png", "horde.png",
                        "email3.ico", "email3.ico", "ftp.png", "axigen.png", "mail-icon.jpg",
                        "Telstra.png", "email1.ico", "email1.ico", "email1.ico", "email1.ico",
                        "email1.ico" });
                }
                try
                {
                    imageListSource.TransparentColor = Color.Transparent;
                    for (int i = 0; i < lstSourceImages.Count; i++)
                    {
                        try
                        {
                            // Each icon loads from the "Files\VW" folder under the install path. A
                            // file that fails to load is skipped without leaving a gap, so later
                            // icons move up one slot against their sources.
                            Image imgSource = Image.FromFile(strInstallationPath + "\\Files\\VW\\" + lstSourceImages[i]);
                            imageListSource.Images.Add(imgSource);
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
            catch
            {
            }

            try
            {
                // 32 icons matching the 31 saving names plus the extra IMAP entry, in order; the
                // last one pairs with IMAP.
                List<string> lstSavingImages = new List<string>(new string[] {
                    "Pst.ico", "Msg.ico", "Eml.ico", "Eml.ico", "Mbox.ico",
                    "Pdf.ico", "Html.ico", "Mht.ico", "Xps.ico", "Rtf.ico",
                    "Doc.ico", "windows-live-mail.ico", "Csv.png", "lotus-notes.ico", "zimbra.ico",
                    "thunderbird.ico", "zip.png", "Microsoft-Outlook-Mac.ico", "gmail.ico", "outlook.ico",
                    "yahoo.ico", "rediffmail.ico", "Eml.ico", "Mail-with-Attachment.ico", "office-365.ico",
                    "ExchangeServer.png", "ExchangeServer.png", "g-suite.ico", "IBMVerse.png", "workmail.ico",
                    "icewarp-cloud.png", "email3.ico" });
                try
                {
                    imageListSaving.TransparentColor = Color.Transparent;
                    for (int i = 0; i < lstSavingImages.Count; i++)
                    {
                        try
                        {
                            // Saving icons come from "Files\SV"; as with the source icons, a
                            // failed load is skipped and the following icons move up one slot.
                            Image imgSaving = Image.FromFile(strInstallationPath + "\\Files\\SV\\" + lstSavingImages[i]);
                            imageListSaving.Images.Add(imgSaving);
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
            catch
            {
            }

            // Adds the CSV, vCard and select columns to the grid in that order.
            dataGridView.Columns.AddRange(new DataGridViewColumn[] { csvColumn, vcardColumn, selectColumn });

            // These three pages are taken out of the tab control, so every later numeric TabPages
            // index counts only the pages that remain.
            tabControlMsg.TabPages.Remove(tabExchangeUsers);
            tabControlMsg.TabPages.Remove(emailbatchTab);
            tabControlMsg.TabPages.Remove(ProxyTab);

            // Each of these four chains takes the first product flag that is true; when none is
            // set, the final else branch supplies the text.
            if (blCalromexProduct)
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  CalromexSoft";
            else if (blBelrotiaProduct)
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  BELROTIA Software";
            else if (blRTProduct)
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  SyriRa Inc";
            else if (blDalvoVelProduct)
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  DalvoVel Software";
            else if (blObmeRixProduct)
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  Obmerix Software";
            else if (blLanvoTroProduct)
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  LanvoTro Software";
            else
                labelCopyright.Text = "Copyright (C) 2014 - 2023,  LanvoTro Software";

            if (blCalromexProduct)
                linkLabelAboutWebsite.Text = "http://www.adviksoft.example/";
            else if (blBelrotiaProduct)
                linkLabelAboutWebsite.Text = "http://www.zooksoftware.example/";
            else if (blRTProduct)
                linkLabelAboutWebsite.Text = "http://www.syrira.example/";
            else if (blDalvoVelProduct)
                linkLabelAboutWebsite.Text = "http://www.dalvovelsoft.example/";
            else if (blObmeRixProduct)
                linkLabelAboutWebsite.Text = "https://www.obmerix.example/";
            else if (blLanvoTroProduct)
                linkLabelAboutWebsite.Text = "https://www.lanvotro.example/";
            else
                linkLabelAboutWebsite.Text = "https://www.lanvotro.example/delete-all-email-messages/";

            if (blCalromexProduct)
                linkLabelSupport.Text = "support@adviksoft.example";
            else if (blBelrotiaProduct)
                linkLabelSupport.Text = "support@zooksoftware.example";
            else if (blRTProduct)
                linkLabelSupport.Text = "support@syrira.example";
            else if (blDalvoVelProduct)
                linkLabelSupport.Text = "support@dalvovelsoft.example";
            else if (blObmeRixProduct)
                linkLabelSupport.Text = "support@obmerix.example";
            else if (blLanvoTroProduct)
                linkLabelSupport.Text = "support@lanvotro.example";
            else
                linkLabelSupport.Text = "support@lanvotro.example";

            if (blCalromexProduct)
                linkLabelBuy.Text = "http://www.adviksoft.example/";
            else if (blBelrotiaProduct)
                linkLabelBuy.Text = "http://www.zooksoftware.example/";
            else if (blRTProduct)
                linkLabelBuy.Text = "http://www.syrira.example/";
            else if (blDalvoVelProduct)
                linkLabelBuy.Text = "http://www.dalvovelsoft.example/";
            else if (blObmeRixProduct)
                linkLabelBuy.Text = "https://www.obmerix.example/";
            else if (blLanvoTroProduct)
                linkLabelBuy.Text = "https://www.lanvotro.example/";
            else
                linkLabelBuy.Text = "https://www.lanvotro.example/delete-all-email-messages/";

            // The three IMAP builds named below get a three-entry list; every other build gets the
            // full 86-entry list.
            List<Source> lstSources = new List<Source>();
            if (blIMAPProduct && ProductRegistryValue == "WebmailBkpWizard")
            {
                lstSources.Add(new Source("Roundcube Webmail", "  Cloud Backup"));
                lstSources.Add(new Source("Horde Webmail", "  Cloud Backup"));
                lstSources.Add(new Source("SquirrelMail Webmail", "  Cloud Backup"));
            }
            else if (blIMAPProduct && ProductRegistryValue == "GodaddyBkpWizard")
            {
                lstSources.Add(new Source("GoDaddy EMAIL", "  Cloud Backup"));
                lstSources.Add(new Source("GoDaddy Office 365", "  Cloud Backup"));
                lstSources.Add(new Source("GoDaddy Exchange Server", "  Cloud Backup"));
            }
            else if (blIMAPProduct && ProductRegistryValue == "RackspaceBkpWizard")
            {
                lstSources.Add(new Source("Rackspace EMAIL", "  Cloud Backup"));
                lstSources.Add(new Source("Rackspace Office 365", "  Cloud Backup"));
                lstSources.Add(new Source("Rackspace Exchange Server", "  Cloud Backup"));
            }
            else
            {
                string[] strSourceNames = new string[] {
                    "Gmail", "Google Workspace", "Rediffmail", "Yahoo Mail", "Yahoo Small Business Mail",
                    "Office 365", "Outlook.com", "GoDaddy", "Amazon Workmail", "Rackspace",
                    "GMX", "EarthLink", "Comcast", "AOL", "Yandex",
                    "MDaemon Cloud", "IMAP Server", "Mail.com", "Mail.ru", "iCloud",
                    "Sapo", "QQ.com", "BOL", "NAVER", "Yeah",
                    "Mail2World", "126", "163", "USA.com", "Post.com",
                    "Email.com", "Asia.com", "Europe.com", "BlueHost", "HostGator",
                    "DreamHost", "SiteGround", "HostMonster", "O2PL.com", "Zoho Mail",
                    "IBM Verse", "Exchange Server", "Verizon Mail (AOL Users)", "Verizon Mail (Yahoo Users)", "AIM",
                    "AT&T", "Shaw Mail", "Telus Mail", "Cox Mail", "Centurylink",
                    "Charter Mail", "Rogers", "Windstream", "Videotron", "1&1 Mail",
                    "Fastweb Mail", "Lycos Mail", "KPN Mail", "Libero Mail", "Sky Mail",
                    "Stofa Mail", "Swisscom Bluewin", "T-Online Mail", "Telenet", "Tiscali",
                    "Virgina Media", "Wanadoo Mail", "BT Mail (btinternet)", "Talk21 Mail", "BTOpenWorld Mail",
                    "FastMail", "IceWarp Cloud", "Web.de", "Zimbra Cloud", "Hotmail",
                    "Hosted Exchange Server", "Roundcube Webmail", "SquirrelMail Webmail", "MWEB Webmail", "Horde Webmail",
                    "Webmail", "ISP (Internet Service Provider)", "FTP Email Accounts", "Axigen", "SmarterMail",
                    "Telstra", "Aruba", "Arcor", "NameCheap", "Network Solutions",
                    "Kerio Hosted Email" };
                foreach (string strSourceName in strSourceNames)
                    lstSources.Add(new Source(strSourceName, "  Cloud Backup"));
            }

            // The getter returns the position of the row's source in lstSources, so each row
            // keeps its own icon however often, and in whatever order, the list asks.
            sourceColumn.ImageGetter = delegate (object row)
            {
                // Rows are matched by Name rather than by reference, so the separate objects
                // handed to the list view still find their entry; a name not in the list gives -1.
                return lstSources.FindIndex(source => source.Name == ((Source)row).Name);
            };

            // The list view gets its own Source objects built from each entry, while the image
            // getters keep searching lstSources.
            List<Source> lstSourceObjects = new List<Source>();
            foreach (Source source in lstSources)
                lstSourceObjects.Add(new Source(source));
            objectListViewSource.View = View.Details;
            objectListViewSource.SetObjects(lstSourceObjects);

            // && binds tighter than ||, so sorting and grouping run for non-IMAP builds and for
            // IMAP builds other than the three short-list ones.
            if (!blIMAPProduct || ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard")
            {
                objectListViewSource.Sort();
                // Groups the rows by the value of the second column, ascending.
                objectListViewSource.BuildGroups(objectListViewSource.GetColumn(1), System.Windows.Forms.SortOrder.Ascending);
            }

            // IMAP builds outside the listed registry values skip the source choice: the list and
            // tree are hidden, the IMAP picture is shown, and the row at iProductSourceNo is
            // selected.
            if (blIMAPProduct && ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard" && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard" && ProductRegistryValue != "EmailAttExtDownload")
            {
                objectListViewSource.Visible = false;
                treeViewMail.Visible = false;
                pictureBoxIMAP.Visible = true;
                objectListViewSource.SelectedIndex = iProductSourceNo;
                ColumnClickEventArgs columnClickArgs = new ColumnClickEventArgs(iProductSourceNo);
                // Calls the click handler directly as if the user had clicked the preselected row,
                // so the screen it opens is set up without user input.
                objectListViewSource_Click(objectListViewSource, columnClickArgs);
            }

            List<Source> lstSavingOptions = new List<Source>();
            string[] strSavingNames = new string[] {
                "PST", "MSG", "EML", "EMLX", "MBOX",
                "PDF", "HTML", "MHT", "XPS", "RTF",
                "DOC", "Windows Live Mail", "CSV", "Lotus Notes", "Zimbra",
                "Thunderbird", "Zip", "OLM", "Gmail", "Outlook.com",
                "Yahoo", "Rediffmail", "Extract Email Address", "Extract Email Attachments", "Office 365",
                "Exchange Server", "Hosted Exchange Server", "G Suite", "IBM Verse", "Amazon WorkMail",
                "IceWarp" };
            foreach (string strSavingName in strSavingNames)
                lstSavingOptions.Add(new Source(strSavingName, " "));
            // IMAP is added after the loop with a different second-column value, so it groups
            // apart from the other saving options.
            lstSavingOptions.Add(new Source("IMAP", "  "));

            SavingOptionColumn.ImageGetter = delegate (object row)
            {
                // Same positional lookup as the source column: the saving option's index in
                // lstSavingOptions is its icon index in imageListSaving.
                return lstSavingOptions.FindIndex(option => option.Name == ((Source)row).Name);
            };

            List<Source> lstSavingObjects = new List<Source>();
            foreach (Source savingOption in lstSavingOptions)
                lstSavingObjects.Add(new Source(savingOption));
            objectListViewSavingOptions.View = View.Details;
            objectListViewSavingOptions.SetObjects(lstSavingObjects);

            // The tab control's position and height and the website link's position are set here,
            // after the designer layout has run.
            tabControlMsg.Location = new Point(0, 110);
            tabControlMsg.Height = 535;
            linkLabelWebsite.Location = new Point(1200, 24);

            // The root node, named after the machine, must exist before AddDesktop inserts the
            // Desktop node at its first position.
            RootNode = new TreeNode(Environment.MachineName, 0, 0);

            // These indexes count pages after the three removals above; batch mode disables pages
            // 2 and 3, otherwise pages 1 and 2 are disabled.
            if (checkBoxBatchMode.Checked)
            {
                tabControlMsg.TabPages[2].Enabled = false;
                tabControlMsg.TabPages[3].Enabled = false;
            }
            else
            {
                tabControlMsg.TabPages[1].Enabled = false;
                tabControlMsg.TabPages[2].Enabled = false;
            }

            // With the proxy option checked, the disabled pair moves one index higher: 3 and 4 in
            // batch mode, 2 and 3 otherwise.
            if (checkBoxProxy.Checked)
            {
                if (checkBoxBatchMode.Checked)
                {
                    tabControlMsg.TabPages[3].Enabled = false;
                    tabControlMsg.TabPages[4].Enabled = false;
                }
                else
                {
                    tabControlMsg.TabPages[2].Enabled = false;
                    tabControlMsg.TabPages[3].Enabled = false;
                }
            }
        }

        /// <summary>
        /// Jumps to the last tab page, so the About page has to stay last in the tab control.
        /// </summary>
        private void mItemAboutUs_Click(object sender, EventArgs e)
        {
            int iCount = tabControlMsg.TabCount;
            tabControlMsg.SelectedIndex = iCount - 1;
        }

        /// <summary>
        /// Builds the Desktop node with the whole folder tree beneath it and inserts it ahead of
        /// every other child of RootNode.
        /// </summary>
        private void AddDesktop()
        {
            TreeNode DesktopNode;
            DirectoryInfo diRoot = new DirectoryInfo(Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
            DesktopNode = new TreeNode("Desktop", 7, 7);
            // The Tag keeps the node's full path; AddNode builds each child's path from its
            // parent's Tag.
            DesktopNode.Tag = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

            // An access error while listing any folder here or in AddNode is not caught and
            // propagates to the caller.
            IEnumerable<DirectoryInfo> dis = diRoot.EnumerateDirectories();
            foreach (DirectoryInfo di in dis)
            {
                AddNode(di, DesktopNode);
            }
            RootNode.Nodes.Insert(0, DesktopNode);
        }

        /// <summary>
        /// Recursively adds a node for Dir under Node, reading the whole subtree at once; each
        /// child's Tag is the parent's Tag plus a backslash and the folder name.
        /// </summary>
        private void AddNode(DirectoryInfo Dir, TreeNode Node)
        {
            // The subfolders are read before the node is created, so a folder that cannot be
            // listed adds no node at all.
            var dirs = Dir.GetDirectories();
            TreeNode tNode = new TreeNode(Dir.Name, 2, 2);
            tNode.Tag = Node.Tag + "\\" + Dir.Name;
            Node.Nodes.Add(tNode);

            if (dirs.Length > 0)
            {
                foreach (var e in dirs)
                    AddNode(e, tNode);
            }
        }


        /// <summary>
        /// Adds a process-wide ServicePointManager callback that accepts a server certificate only
        /// when sslPolicyErrors is None. Each call adds one more delegate because it uses +=.
        /// </summary>
        public static void BypassCertificateError()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback += ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
        }

        /// <summary>
        /// Runs once the form loads: first the temporary folder, then the product checks, the
        /// licence read and the certificate callback, in that order.
        /// </summary>
        private void Wizard_Load(object sender, EventArgs e)
        {
            strTemporaryPath = Path.GetTempPath();
            try
            {
                DateTime dt = DateTime.Now;
                // The stamp is day-month-year and 12-hour hour-minute with no AM/PM marker, so two
                // launches in the same minute, or twelve hours apart on the same day, produce the
                // same folder name.
                String currentdtTm = dt.ToString("dd-MM-yyyy hh-mm");
                strTemporaryPath += "PDS_WizardTemp" + "_" + currentdtTm;
                try
                {
                    if (!System.IO.Directory.Exists(strTemporaryPath))
                    {
                        System.IO.Directory.CreateDirectory(strTemporaryPath);
                    }
                    else
                    {
                        // A folder already at that name is deleted with all its contents and
                        // recreated, so each launch starts with an empty folder.
                        Directory.Delete(strTemporaryPath, true);
                        System.IO.Directory.CreateDirectory(strTemporaryPath);
                    }
                }
                catch
                {

                }
                // The trailing backslash is appended even if creating the folder failed, since
                // that failure is swallowed above.
                strTemporaryPath += "\\";
            }
            catch
            {

            }

            // Called only after strTemporaryPath is final, so anything these methods write under
            // it goes into the new folder.
            CheckProductMacros();
            CheckProductMacrosSaving();


            ReadEncodedLicenceRead();


            BypassCertificateError();


        }
    }
}
