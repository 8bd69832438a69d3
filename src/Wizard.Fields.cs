/*
 * Declares the state that the parts of the Wizard form share. This includes the product flags
 * fixed for this build, the demo, stop, pause and success switches, and the indices of the chosen
 * saving type, file naming, language and writing method. It also holds two Thread fields, the
 * folder tree's root and last inserted node, and the chosen paths and tags. For Exchange and
 * Office 365 it keeps the OAuth credential, the MSAL client, the source and target admin mailbox
 * lists, the mailbox and root folder info, and the calendar, contact and task URI lists. The open
 * PST, MBOX, Chilkat IMAP and Domino objects are kept here too. The nested delegate types give
 * fixed signatures for methods taking a count, a message, a path or tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using Microsoft.Identity.Client;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        // Product flags of this build: the IMAP product line under the Calromex brand.
        private bool blIMAPProduct = true;
        private bool blCalromexProduct = true;
        private bool blBelrotiaProduct = false;
        private bool blRTProduct = false;
        private bool blDalvoVelProduct = false;
        private bool blObmeRixProduct = false;
        private bool blLanvoTroProduct = false;

        private bool blDemo = true;
        private bool blActivateClicked = false;
        private bool blStop = false;
        private bool blStopButton = false;
        /// <summary>
        /// volatile means each read sees the latest write made on another thread, without a lock.
        /// This flag is the only one declared that way.
        /// </summary>
        private volatile bool blPauseWorker = false;
        private bool blSuccess = false;
        private bool blSuccessAuth = false;
        private bool blOffice365Admin = false;
        private bool blFlatFolderHierarchy = false;

        private int iCurrentComboBoxSavingTypeIndex = 0;
        private int iCurrentComboBoxFileNamingIndex = 0;
        private int iLanguageComboSelected = 0;
        private int iWritingMethod = 0;
        private int iAutoSwitchingGodaddy = 0;

        private Thread thread = null;
        private Thread connect = null;

        private TreeNode RootNode = null;
        private TreeNode treeNodeInserted = null;

        private string CurrentFolderName = String.Empty;
        private string strOffice365Path = String.Empty;
        private string strSourceDirectory = String.Empty;
        private List<string> ListSelectedPath = new List<string>();
        private List<string> ListSelectedTags = new List<string>();

        private OAuthNetworkCredential credentialsSource = null;
        private IPublicClientApplication publicClientAppBkpSource = null;
        private ExchangeMailbox[] MailboxesAdmin = null;
        private ExchangeMailbox[] MailboxesTargetAdmin = null;
        private ExchangeMailboxInfo mailboxInfo = null;
        private ExchangeFolderInfo RootFolder = null;
        private string[] uriCalendarList = null;
        private string[] uriContactsList = null;
        private string[] uriTaskList = null;
        private PersonalStorage objPersStorage = null;
        private MboxrdStorageWriter mboxrdStorageWriter = null;
        private Chilkat.Imap clientImapChilkat = null;
        private Domino.NotesSession m_Nsfsession = null;
        private Domino.NotesDatabase m_Mail = null;
        private Domino.NotesDatabase m_Contact = null;

        delegate void _MessageStatus(int Total);
        delegate void _MessageStatusConnect(int Total);
        delegate void _MessageStatusUsers(int Total);
        delegate void _MessageStatusConverted(int Total);
        delegate void _MessageStatusConvertedException(string strMessage);
        delegate void _MessageStatusZimbra(int Total);
        delegate void _ResetAll();
        delegate void _ResetAllConnect();
        delegate void _ResetAllTree();
        delegate void _UpdatePath(string strPath);
        delegate void _AfterGmailOption();
        delegate void _AfterOffice365Option();
        delegate void _AfterExchangeServerOption();
        delegate void _AfterIMAPOption();
        delegate void _AddTreeNode(TreeNode parentNode, string strSource, int iImageIndex, int iSelectedImageIndex);
        delegate void _RenameTreeNode(TreeNode treeNode, string strNodeText, string strFullPath);
    }
}
