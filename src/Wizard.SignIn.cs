/*
 * Checks a mail account's sign-in, choosing the connection route from iListViewSelectedIndex and
 * from product settings kept in the form's fields. Exchange Web Services routes probe the inbox
 * with an Aspose EWSClient, one of them after an interactive Microsoft identity sign-in. IMAP and
 * POP3 routes probe with Aspose ImapClient or Pop3Client and walk a fixed list of hosts or name
 * variants until one answers; another route uses a Chilkat IMAP client with up to two port passes.
 * Each probe opens a client, makes one call that needs a signed-in session and closes it again,
 * and only the settings that worked are written back to fields. MessageStatusConnect reports
 * progress, ResetAllConnect runs after most outcomes, and ConnectMailUsingOtherMethods can take
 * over most IMAP routes before they start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;

namespace QuadeRio
{

    public partial class Wizard : Form
    {
        #region Method


        /// <summary>
        /// Returns nothing. Results go into fields such as strMailUserName, strSourceIMAP,
        /// strDomainName, strExchangeURIName and strOffice365URIName, and MessageStatusConnect
        /// shows the outcome. The branch is chosen only by the numeric list index, so a new index
        /// value must be added to one of the conditions below or it falls through to the generic
        /// host-from-textbox IMAP route at the end.
        /// </summary>
        async private Task ConnectOFFICE365Imap()
        {
            // Only the EWS branches and the Chilkat branch keep this value of 1. The IMAP and POP3
            // routes that use Aspose clients reset it to 0 after ConnectMailUsingOtherMethods
            // declines.
            iReadingMethod = 1;
            // For these three indices the Exchange server is the one the user typed in
            // textBoxIMAPSource, and the credentials are a user name and password, with an
            // optional domain part.
            if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
            {
                // The current protocol setting is read as an integer. Zero is
                // SecurityProtocolType.SystemDefault, and that setting is left alone; any other
                // value is replaced with TLS 1.2 alone, for the whole process and not only for
                // this call. The old value is not put back later.
                int iSecurityProtocol = (int)ServicePointManager.SecurityProtocol;
                try
                {
                    if (iSecurityProtocol != 0)
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }
                catch { }
                IEWSClient ewsClient;
                try
                {
                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                    // The service URL is always HTTPS. It is built from whatever host text is in
                    // the textbox, with the usual EWS path added, and nothing checks the host text
                    // first.
                    string strExchangeServerURIName = "https://" + textBoxIMAPSource.Text + "/ews/exchange.asmx";
                    int iBackslashIndex = strMailUserName.IndexOf("\\");
                    string temp_UserName;
                    string temp_DomainName = string.Empty;
                    if (iBackslashIndex != -1)
                    {
                        temp_DomainName = strMailUserName.Substring(0, iBackslashIndex);
                        temp_UserName = strMailUserName.Substring(iBackslashIndex + 1);
                    }
                    else
                    {
                        temp_UserName = strMailUserName;
                    }
                    // Creating the client may already contact the server. Any exception from it,
                    // or from the calls below, skips the field updates and goes to the catch
                    // block.
                    ewsClient = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(strExchangeServerURIName, temp_UserName, strMailPassword, temp_DomainName);
                    // The mailbox list is fetched only when impersonation is ticked. A failure
                    // here is swallowed, so MailboxesAdmin keeps whatever value it held before,
                    // and the sign-in check below still decides success.
                    if (checkBoxOffice365Impersonation.Checked)
                    {
                        try { MailboxesAdmin = ewsClient.GetMailboxes(); }
                        catch { }
                    }
                    // Reading the inbox folder info is the real credential test. It needs a
                    // working, signed-in session, and if it throws, none of the fields below are
                    // changed.
                    ewsClient.GetFolderInfo(ewsClient.GetMailboxInfo().InboxUri);
                    ewsClient.Dispose();
                    // These three fields are written only after the probe succeeds. The user name
                    // kept is the part after the backslash, with the domain held on its own in
                    // strExchangeDomainName.
                    strMailUserName = temp_UserName;
                    strExchangeDomainName = temp_DomainName;
                    strExchangeURIName = strExchangeServerURIName;
                    ResetAllConnect();
                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                }
                catch (Exception ew)
                {
                    // The raw exception text is shown first and a general warning after it, so the
                    // user sees two dialogs on this path.
                    MessageBox.Show(ew.Message);
                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                    MessageBoxButtons button = MessageBoxButtons.OK;
                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                    ResetAllConnect();
                }
            }
            else if (iListViewSelectedIndex == 5 || iListViewSelectedIndex == 6 || iListViewSelectedIndex == 74)
            {
                // Index 5 signs in through an interactive OAuth token. Indices 6 and 74 use the
                // typed user name and password against the fixed list of hosted endpoints below.
                IEWSClient ewsClient = null;
                try
                {
                    // The two product values and auto-switching being 1 send the raw status -2
                    // instead of the usual "connecting" status. The same three conditions decide,
                    // in the catch below, whether a failure is passed on to index 7.
                    if (blIMAPProduct && (ProductRegistryValue == "GodaddyBkpWizard" || ProductRegistryValue == "ADRGODADDYBKP") && iAutoSwitchingGodaddy == 1)
                        MessageStatusConnect(-2);
                    else
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                    string temp_strMailUserName = strMailUserName;
                    // The same TLS rule as the first branch applies here. There is no try block
                    // around it, so an exception from the assignment ends up in this branch's
                    // catch.
                    int iSecurityProtocol = (int)ServicePointManager.SecurityProtocol;
                    if (iSecurityProtocol != 0)
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    if (iListViewSelectedIndex == 5)
                    {
                        // This is a public client application with the given app ID and a loopback
                        // redirect URI, using the "common" authority on the public cloud with
                        // authority checking on. AcquireTokenInteractive then opens a sign-in
                        // window for the user.
                        IPublicClientApplication publicClientApp = PublicClientApplicationBuilder.Create(strAppID).WithRedirectUri("http://localhost:80").WithAuthority(AzureCloudInstance.AzurePublic, "common", true).Build();
                        string[] scopes = { "https://outlook.office.com/EWS.AccessAsUser.All" };
                        // The await lets the UI thread stay responsive while the user signs in. A
                        // cancelled or failed sign-in throws, which the catch below treats like a
                        // failed login.
                        AuthenticationResult result = await publicClientApp.AcquireTokenInteractive(scopes).ExecuteAsync();
                        string oAuthToken = result.AccessToken;
                        // Only the access token string is kept, wrapped as an OAuth credential in
                        // credentialsSource. The application object is kept in
                        // publicClientAppBkpSource, so the same instance stays reachable after
                        // this method returns.
                        credentialsSource = new OAuthNetworkCredential(oAuthToken);
                        publicClientAppBkpSource = publicClientApp;
                    }
                    // Endpoints are tried in the order they are added here, so a regional endpoint
                    // is used only when creating a client for every earlier entry throws.
                    List<string> officeURIList = new List<string>();
                    officeURIList.Add("https://outlook.office365.com/EWS/Exchange.asmx");
                    officeURIList.Add("https://outlook.office365.com/EWS/Exchange.asmx");
                    officeURIList.Add("https://outlook.office.de/EWS/Exchange.asmx");
                    officeURIList.Add("https://partner.outlook.cn/EWS/Exchange.asmx");
                    officeURIList.Add("https://outlook-dod.office365.us/EWS/Exchange.asmx");
                    officeURIList.Add("https://outlook.office365.us/EWS/Exchange.asmx");
                    // The loop stops at the first endpoint for which a client can be created, and
                    // records it in strOffice365URIName. If every endpoint throws, ewsClient
                    // stays null, the inbox call below throws, and the outer catch handles it.
                    for (int i = 0; i < officeURIList.Count; i++)
                    {
                        try
                        {
                            // Index 5 uses the OAuth credential taken above; 6 and 74 pass the raw
                            // user name and password.
                            if (iListViewSelectedIndex == 5)
                                ewsClient = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(officeURIList[i], credentialsSource);
                            else
                                ewsClient = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(officeURIList[i], strMailUserName, strMailPassword);
                            strOffice365URIName = officeURIList[i];
                            break;
                        }
                        catch (Exception) { }
                    }
                    // In this branch impersonation mailboxes are fetched only for the OAuth route,
                    // and a failure is ignored just as in the first branch.
                    if (iListViewSelectedIndex == 5)
                    {
                        if (checkBoxOffice365Impersonation.Checked)
                        {
                            try { MailboxesAdmin = ewsClient.GetMailboxes(); }
                            catch { }
                        }
                    }
                    // This inbox lookup decides success for every endpoint choice. If it throws,
                    // strOffice365URIName may already hold the endpoint picked by the loop even
                    // though the sign-in failed.
                    ewsClient.GetFolderInfo(ewsClient.GetMailboxInfo().InboxUri);
                    ewsClient.Dispose();
                    strMailUserName = temp_strMailUserName;
                    ResetAllConnect();
                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                }
                catch (Exception)
                {
                    // Under these product and auto-switching conditions a failure does not show an
                    // error. The index is moved to 7 instead, so the method returns quietly with
                    // the route changed. The index-7 branch below sets 5 and calls ConnectMail
                    // under similar conditions, which is how the two routes hand over to each
                    // other.
                    if (blIMAPProduct)
                        if (ProductRegistryValue == "GodaddyBkpWizard" || ProductRegistryValue == "ADRGODADDYBKP")
                            if (iAutoSwitchingGodaddy == 1)
                            {
                                iListViewSelectedIndex = 7;
                            }
                    // The message and reset run for every failure except the hand-over to index 7
                    // made just above.
                    if (iListViewSelectedIndex != 7)
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                        MessageBoxButtons button = MessageBoxButtons.OK;
                        MessageBox.Show("Error authenticating. Please enter valid email address & its password.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                        ResetAllConnect();
                    }
                }
            }
            else
            {
                if (iListViewSelectedIndex == 7)
                {
                    // If ConnectMailUsingOtherMethods reports that it handled the connection by
                    // returning true, none of the fixed hosts below are tried.
                    if (ConnectMailUsingOtherMethods())
                        return;
                    iReadingMethod = 0;
                    // The client is declared outside the try so each catch can dispose the failed
                    // attempt before it builds the next one.
                    ImapClient client = null;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string temp_strMailUserName = strMailUserName;
                        // The first of three fixed hosts is tried, all with the same port, user
                        // name and password. Each attempt that fails moves on to the next host in
                        // the nested catch.
                        client = new ImapClient("imap.secureserver.net", iPortNoSource, strMailUserName, strMailPassword);
                        // The timeout is in milliseconds, so each host gets 10 seconds. Three
                        // unreachable hosts can hold the UI for about 30 seconds.
                        client.Timeout = 10000;
                        // Convert.ToInt32 throws on a port text that is not a number. That counts
                        // as a failed attempt, and the next host is tried.
                        if (checkBoxProxy.Checked)
                        {
                            SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                            client.Proxy = proxy;
                        }
                        // Reading the inbox needs a live, signed-in session, so it proves the
                        // host, port and credentials together.
                        client.GetFolderInfo("inbox");
                        client.Dispose();
                        // Only the host that answered is stored, so later code that reads
                        // strSourceIMAP connects to the same region.
                        strSourceIMAP = "imap.secureserver.net";
                        ResetAllConnect();
                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                    }
                    catch
                    {
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            // This disposes the client from the attempt that failed before a new
                            // one is built for the next region.
                            client.Dispose();
                            client = new ImapClient("imap.europe.secureserver.net", iPortNoSource, strMailUserName, strMailPassword);
                            client.Timeout = 10000;
                            if (checkBoxProxy.Checked)
                            {
                                SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                client.Proxy = proxy;
                            }
                            client.GetFolderInfo("inbox");
                            client.Dispose();
                            strSourceIMAP = "imap.europe.secureserver.net";
                            ResetAllConnect();
                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                        }
                        catch
                        {
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                client.Dispose();
                                client = new ImapClient("imap.asia.secureserver.net", iPortNoSource, strMailUserName, strMailPassword);
                                client.Timeout = 10000;
                                if (checkBoxProxy.Checked)
                                {
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                client.GetFolderInfo("inbox");
                                client.Dispose();
                                strSourceIMAP = "imap.asia.secureserver.net";
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            catch
                            {
                                // This check tests only one product value, while the index-5
                                // branch above accepts two. The swap to index 5 therefore happens
                                // only for that one value.
                                if (blIMAPProduct && ProductRegistryValue == "GodaddyBkpWizard" && iListViewSelectedIndex == 7)
                                {
                                    if (iAutoSwitchingGodaddy == 1)
                                    {
                                        // The raw status -2 is shown, the same value the index-5
                                        // branch uses when auto-switching.
                                        MessageStatusConnect(-2);
                                        // The index is changed before ConnectMail runs, so the
                                        // retry takes the OAuth EWS route.
                                        iListViewSelectedIndex = 5;
                                        ConnectMail();
                                        // If the index is 7 again after the retry, the EWS route
                                        // failed and handed back under the same conditions, so the
                                        // error status is shown and no further switch happens.
                                        if (iListViewSelectedIndex == 7)
                                            MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    }
                                    else
                                    {
                                        MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                        MessageBoxButtons button = MessageBoxButtons.OK;
                                        MessageBox.Show("Error authenticating. Please enter full email address along with \"@yourdomain.com\" & its password.\r\nMake sure IMAP setting should be \"turn on\".", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                        ResetAllConnect();
                                    }
                                }
                                else
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    MessageBoxButtons button = MessageBoxButtons.OK;
                                    MessageBox.Show("Error authenticating. Please enter full email address along with \"@yourdomain.com\" & its password.\r\nMake sure IMAP setting should be \"turn on\".", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                    ResetAllConnect();

                                }
                                // This return exits after every final failure in this branch,
                                // including the auto-switch retry.
                                return;
                            }
                        }
                    }
                }
                else if (iListViewSelectedIndex == 8)
                {
                    // This branch has the same three-host walk as index 7, but with three fixed
                    // regional hosts of another provider and no auto-switching. Its last failure
                    // always shows the warning.
                    if (ConnectMailUsingOtherMethods())
                        return;
                    iReadingMethod = 0;
                    ImapClient client = null;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string temp_strMailUserName = strMailUserName;
                        // The first regional host is tried with a 10-second timeout. On success
                        // strSourceIMAP records it, just as in the index-7 branch.
                        client = new ImapClient("imap.mail.us-east-1.awsapps.com", iPortNoSource, strMailUserName, strMailPassword);
                        client.Timeout = 10000;
                        if (checkBoxProxy.Checked)
                        {
                            SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                            client.Proxy = proxy;
                        }
                        client.GetFolderInfo("inbox");
                        client.Dispose();
                        strSourceIMAP = "imap.mail.us-east-1.awsapps.com";
                        ResetAllConnect();
                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                    }
                    catch
                    {
                        // The second region is tried only after the first one throws. The failed
                        // client is disposed first.
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            client.Dispose();
                            client = new ImapClient("imap.mail.us-west-2.awsapps.com", iPortNoSource, strMailUserName, strMailPassword);
                            client.Timeout = 10000;
                            if (checkBoxProxy.Checked)
                            {
                                SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                client.Proxy = proxy;
                            }
                            client.GetFolderInfo("inbox");
                            client.Dispose();
                            strSourceIMAP = "imap.mail.us-west-2.awsapps.com";
                            ResetAllConnect();
                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                        }
                        catch
                        {
                            // The third region is the last one, and its failure ends the branch
                            // with a warning and a reset.
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                client.Dispose();
                                client = new ImapClient("imap.mail.eu-west-1.awsapps.com", iPortNoSource, strMailUserName, strMailPassword);
                                client.Timeout = 10000;
                                if (checkBoxProxy.Checked)
                                {
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                client.GetFolderInfo("inbox");
                                client.Dispose();
                                strSourceIMAP = "imap.mail.eu-west-1.awsapps.com";
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            catch
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                MessageBoxButtons button = MessageBoxButtons.OK;
                                MessageBox.Show("Error authenticating. Please enter full email address along with \"@yourdomain.com\" & its password.\r\nMake sure IMAP setting should be \"turn on\".", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                ResetAllConnect();
                                return;
                            }
                        }
                    }
                }
                else if (iListViewSelectedIndex == 19 || iListViewSelectedIndex == 90)
                {
                    try
                    {
                        // Any earlier Chilkat session is closed first. Exceptions are ignored, so
                        // a missing or already closed client does not stop a new one from being
                        // built.
                        clientImapChilkat.Disconnect();
                    }
                    catch { }
                    try
                    {
                        // A fresh Chilkat client replaces the field each time. Later code reads
                        // clientImapChilkat, so the object built here is the one it keeps.
                        clientImapChilkat = new Chilkat.Imap();
                        // UnlockComponent returns false when it fails. The method then stops with
                        // an error dialog and sets no connect status.
                        bool success = clientImapChilkat.UnlockComponent("CHILKAT_UNLOCK_CODE");
                        if (success != true)
                        {
                            MessageBoxButtons btn = MessageBoxButtons.OK;
                            MessageBox.Show("Error initializing. Please contact support.", strMessageBoxCaption, btn, MessageBoxIcon.Error);
                            return;
                        }
                        try
                        {
                            // Index 19 connects to the host typed in textBoxIMAPSource, in one
                            // pass. Every other index that reaches this branch uses the two-pass
                            // search against a fixed host and the derived mail hosts.
                            if (iListViewSelectedIndex == 19)
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string temp_strMailUserName = strMailUserName;
                                // SSL is turned on and the user's port is used; no other port is
                                // tried on this route.
                                clientImapChilkat.Ssl = true;
                                clientImapChilkat.Port = iPortNoSource;

                                int indexOfAT = temp_strMailUserName.IndexOf('@');
                                if (indexOfAT != -1)
                                    strLoginName = temp_strMailUserName.Substring(indexOfAT + 1);
                                else
                                    strLoginName = "myworldclient.com";
                                bool successConnect = clientImapChilkat.Connect(textBoxIMAPSource.Text);
                                // This starts as true so that a failed connection skips the
                                // "!successForLogin" check below and reaches the
                                // connection-failure message instead.
                                bool successForLogin = true;
                                if (successConnect)
                                {
                                    // On this route the login uses the user name exactly as typed,
                                    // with nothing appended.
                                    successForLogin = clientImapChilkat.Login(strMailUserName, strMailPassword);
                                    if (successForLogin)
                                    {
                                        // Listing all mailboxes is done here only as a check after
                                        // the login. The result is not kept.
                                        clientImapChilkat.ListMailboxes("", "*");
                                        clientImapChilkat.Disconnect();
                                        strMailUserName = temp_strMailUserName;
                                        strDomainName = textBoxIMAPSource.Text;
                                        ResetAllConnect();
                                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                    }
                                }
                                // A failed login and a failed connection show the same warning,
                                // disconnect, reset and return. Only the order of the status and
                                // reset calls is the same as in the other branches.
                                if (successConnect)
                                {
                                    if (!successForLogin)
                                    {
                                        MessageBoxButtons button = MessageBoxButtons.OK;
                                        MessageBox.Show("Error authenticating. Please enter valid Apple ID & its password.\r\nApp-specific passwords allow you to sign in to your account securely when you use third-party apps with your Apple ID.\r\nPlease check respective help by clicking [?] option.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                        try
                                        {
                                            clientImapChilkat.Disconnect();
                                        }
                                        catch { }
                                        ResetAllConnect();
                                        MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                        return;
                                    }
                                }
                                else
                                {
                                    MessageBoxButtons button = MessageBoxButtons.OK;
                                    MessageBox.Show("Error authenticating. Please enter valid Apple ID & its password.\r\nApp-specific passwords allow you to sign in to your account securely when you use third-party apps with your Apple ID.\r\nPlease check respective help by clicking [?] option.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                    try
                                    {
                                        clientImapChilkat.Disconnect();
                                    }
                                    catch { }
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    return;
                                }
                            }
                            else
                            {
                                // Pass 0 uses iPortNoSource and pass 1 uses port 143, with SSL
                                // still on. A pass that succeeds breaks out, and a failure on pass
                                // 0 drops through to pass 1.
                                for (int iPass = 0; iPass < 2; iPass++)
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string temp_strMailUserName = strMailUserName;
                                    clientImapChilkat.Ssl = true;
                                    if (iPass == 1)
                                        clientImapChilkat.Port = 143;
                                    else
                                        clientImapChilkat.Port = iPortNoSource;

                                    // The domain is taken again from the user name on each pass.
                                    // temp_strMailUserName is also rebuilt from strMailUserName,
                                    // so a domain appended on pass 0 is not carried into pass 1.
                                    int indexOfAT = temp_strMailUserName.IndexOf('@');
                                    if (indexOfAT != -1)
                                        strLoginName = temp_strMailUserName.Substring(indexOfAT + 1);
                                    else
                                        strLoginName = "myworldclient.com";
                                    // The fixed host is tried first on each pass, and the derived
                                    // mail hosts only if it cannot connect or log in.
                                    bool successConnect = clientImapChilkat.Connect("webmail01.myworldclient.com");
                                    bool successForLogin = true;
                                    if (successConnect)
                                    {
                                        // If the lower-cased, trimmed name already contains
                                        // "@domain", it is sent as is. Otherwise "@" plus
                                        // strLoginName is appended, so "ann" with the default
                                        // domain logs in as "ann@" followed by that domain.
                                        if (strMailUserName.ToLower().Trim().Contains("@" + strLoginName))
                                            successForLogin = clientImapChilkat.Login(strMailUserName, strMailPassword);
                                        else
                                        {
                                            successForLogin = clientImapChilkat.Login(temp_strMailUserName + "@" + strLoginName, strMailPassword);
                                            temp_strMailUserName += "@" + strLoginName;
                                        }
                                        // On success the possibly extended user name and the fixed
                                        // host are stored, and the loop ends.
                                        if (successForLogin)
                                        {
                                            clientImapChilkat.ListMailboxes("", "*");
                                            clientImapChilkat.Disconnect();
                                            strMailUserName = temp_strMailUserName;
                                            strDomainName = ("webmail01.myworldclient.com");
                                            ResetAllConnect();
                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                            break;
                                        }
                                    }
                                    // This fallback first disconnects, then tries "mail." and then
                                    // "imap." in front of the derived domain. strDomainName
                                    // records whichever of the two connected.
                                    if (!successConnect || !successForLogin)
                                    {
                                        try { clientImapChilkat.Disconnect(); } catch { }
                                        // For the domain "example.org" the hosts tried are
                                        // "mail.example.org" and then "imap.example.org", on the
                                        // same port and SSL setting as this pass.
                                        successConnect = clientImapChilkat.Connect("mail." + strLoginName);
                                        if (successConnect)
                                            strDomainName = "mail." + strLoginName;
                                        else
                                        {
                                            successConnect = clientImapChilkat.Connect("imap." + strLoginName);
                                            if (successConnect)
                                                strDomainName = "imap." + strLoginName;
                                        }
                                        // This login builds the name from strMailUserName and not
                                        // from temp_strMailUserName, and it uses the same
                                        // "@domain" test as the first host.
                                        if (successConnect)
                                        {
                                            if (strMailUserName.ToLower().Trim().Contains("@" + strLoginName))
                                                successForLogin = clientImapChilkat.Login(strMailUserName, strMailPassword);
                                            else
                                            {
                                                successForLogin = clientImapChilkat.Login(strMailUserName + "@" + strLoginName, strMailPassword);
                                                temp_strMailUserName = strMailUserName + "@" + strLoginName;
                                            }
                                            // On pass 0 a failed login is not reported here. The
                                            // mailbox listing below runs next, and its result
                                            // decides whether to go on to pass 1.
                                            if (!successForLogin)
                                            {
                                                if (iPass == 1)
                                                {
                                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                                    MessageBoxButtons button = MessageBoxButtons.OK;
                                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure IMAP setting should be \"turn on\".", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                                    ResetAllConnect();
                                                    try
                                                    {
                                                        clientImapChilkat.Disconnect();
                                                    }
                                                    catch
                                                    { }
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                // When pass 1 succeeds, iPortNoSource is changed to
                                                // 143 for good, so later connections use the port
                                                // that worked.
                                                if (iPass == 1)
                                                    iPortNoSource = 143;
                                            }
                                            // Chilkat returns null from ListMailboxes when the
                                            // call fails. That moves the loop on to the next pass
                                            // instead of reporting success.
                                            Chilkat.Mailboxes mailboxList = clientImapChilkat.ListMailboxes("", "*");
                                            if (mailboxList == null)
                                            { continue; }
                                            clientImapChilkat.Disconnect();
                                            // The stored user name may now include the appended
                                            // domain, so later logins use the full form.
                                            strMailUserName = temp_strMailUserName;
                                            ResetAllConnect();
                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                            break;
                                        }
                                        else
                                        {
                                            // A failed connection to both derived hosts is
                                            // reported only on pass 1. On pass 0 the loop moves on
                                            // to try port 143.
                                            if (iPass == 1)
                                            {
                                                MessageBoxButtons button = MessageBoxButtons.OK;
                                                MessageBox.Show("Unable to connect. Check your internet connection. If still problem persists you need to off Windows Firewall.", strMessageBoxCaption, button, MessageBoxIcon.Error);
                                                try
                                                {
                                                    clientImapChilkat.Disconnect();
                                                }
                                                catch
                                                { }
                                                ResetAllConnect();
                                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Exceptions thrown inside the connection logic end up here, and they
                            // get a different message from the unlock failure handled by the outer
                            // catch.
                            MessageBoxButtons btn = MessageBoxButtons.OK;
                            MessageBox.Show("Unable to connect. Contact Support.", strMessageBoxCaption, btn, MessageBoxIcon.Error);
                            try
                            {
                                clientImapChilkat.Disconnect();
                            }
                            catch { }
                            ResetAllConnect();
                            MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                            return;
                        }
                    }
                    catch
                    {
                        // This outer catch covers exceptions from creating or unlocking the
                        // Chilkat client. It returns without changing the connect status.
                        MessageBoxButtons btn = MessageBoxButtons.OK;
                        MessageBox.Show("Error initializing. Please contact support.", strMessageBoxCaption, btn, MessageBoxIcon.Error);
                        return;
                    }
                }
                else if (iListViewSelectedIndex == 33 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 35 || iListViewSelectedIndex == 36 || iListViewSelectedIndex == 37 || iListViewSelectedIndex == 71 || iListViewSelectedIndex == 73 || iListViewSelectedIndex == 76 || iListViewSelectedIndex == 77 || iListViewSelectedIndex == 79 || iListViewSelectedIndex == 83 || iListViewSelectedIndex == 84 || iListViewSelectedIndex == 89 || iListViewSelectedIndex == 11)
                {
                    // These indices share one route. Three host names are built from the address
                    // in turn, each with a 15-second timeout.
                    if (ConnectMailUsingOtherMethods())
                        return;
                    iReadingMethod = 0;
                    ImapClient client = null;
                    // strEmailDomain starts as the whole user name and is replaced by the domain
                    // only when an '@' is present. The third attempt below uses whichever value it
                    // ends up holding.
                    string strEmailDomain = strMailUserName;
                    try
                    {
                        string domain = string.Empty;
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string temp_strMailUserName = strMailUserName;
                        int indexOfAT = temp_strMailUserName.IndexOf('@');
                        if (indexOfAT != -1)
                        {
                            domain = temp_strMailUserName.Substring(indexOfAT + 1);
                            strEmailDomain = domain;
                        }
                        // With no '@' the domain stays empty, so the host becomes just "mail.".
                        domain = "mail." + domain;
                        client = new ImapClient(domain, iPortNoSource, temp_strMailUserName, strMailPassword);
                        // The timeout is 15 seconds, longer than the 10 seconds used by the
                        // fixed-host routes.
                        client.Timeout = 15000;
                        if (checkBoxProxy.Checked)
                        {
                            SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                            client.Proxy = proxy;
                        }
                        client.GetFolderInfo("inbox");
                        client.Dispose();
                        strMailUserName = temp_strMailUserName;
                        strSourceIMAP = domain;
                        ResetAllConnect();
                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                    }
                    catch
                    {
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            client.Dispose();
                            // The second try uses strLoginName as it is currently held, with a
                            // leading "mail." removed from it.
                            strLoginName = strLoginName.StartsWith("mail.") ? strLoginName.Substring("mail.".Length) : strLoginName;
                            // strLoginName is a field, so its value here comes from whatever code
                            // last set it. The cut-down value is also written back to the field.
                            client = new ImapClient(strLoginName, iPortNoSource, strMailUserName, strMailPassword);
                            client.Timeout = 15000;
                            if (checkBoxProxy.Checked)
                            {
                                SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                client.Proxy = proxy;
                            }
                            client.GetFolderInfo("inbox");
                            client.Dispose();
                            strSourceIMAP = strLoginName;
                            ResetAllConnect();
                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                        }
                        catch
                        {
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                client.Dispose();
                                // The third attempt connects straight to the address domain, and
                                // on success stores it in both strLoginName and strSourceIMAP.
                                strLoginName = strEmailDomain;
                                client = new ImapClient(strLoginName, iPortNoSource, strMailUserName, strMailPassword);
                                client.Timeout = 15000;
                                if (checkBoxProxy.Checked)
                                {
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                client.GetFolderInfo("inbox");
                                client.Dispose();
                                strSourceIMAP = strLoginName;
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            catch
                            {
                                // On this branch's final failure ResetAllConnect is not called
                                // before the return, unlike most other branches.
                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                MessageBoxButtons button = MessageBoxButtons.OK;
                                // The message is chosen by index. Index 34 gets an extra hint
                                // about changing the server name, and the other indices reaching
                                // this point get the general IMAP message.
                                if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
                                {
                                    string strResult = "Error authenticating.\r\n\r\nMake sure \"Enable IMAP\" option is selected in Gmail \"Forwarding and POP/IMAP\" Settings.\r\nAnd you are using \"App Password\" for login.\r\n\r\nFor help please visit https://www.helpdesk-one.example/settings/gmail.html";
                                    MessageBox.Show(strResult, strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                }
                                else if (iListViewSelectedIndex == 10)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"checked\", If not please do following steps :\r\n\r\n1. In the E-mail tab, click Settings.\r\n2. Click POP3 & IMAP.\r\n3. Activate the checkbox that says Send and receive emails via external program (Outlook, Thunderbird)..\r\n4. Click Save.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                else if (iListViewSelectedIndex == 34)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\n\nAlso check your IMAP Server Name & change it from gator####.hostgator.com to your server name.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure IMAP settings are enabled.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                else
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure IMAP settings are enabled.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                return;
                            }
                        }
                    }
                }
                else if (iListViewSelectedIndex == 40)
                {
                    // This branch is the same three-host walk over fixed regional hosts of one
                    // provider, and the proxy also changes the security options.
                    if (ConnectMailUsingOtherMethods())
                        return;
                    iReadingMethod = 0;
                    ImapClient client = null;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string temp_strMailUserName = strMailUserName;
                        client = new ImapClient("imap.notes.na.collabserv.com", iPortNoSource, strMailUserName, strMailPassword);
                        client.Timeout = 10000;
                        if (checkBoxProxy.Checked)
                        {
                            // When a proxy is used, the explicit, implicit and automatic SSL flags
                            // are all set together on the client before it connects.
                            client.SecurityOptions = SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit | SecurityOptions.Auto;
                            SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                            client.Proxy = proxy;
                        }
                        client.GetFolderInfo("inbox");
                        client.Dispose();
                        strSourceIMAP = "imap.notes.na.collabserv.com";
                        ResetAllConnect();
                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                    }
                    catch
                    {
                        // The second regional host is tried only after the first one throws, and
                        // it keeps the same proxy handling.
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            client.Dispose();
                            client = new ImapClient("imap.notes.ap.collabserv.com", iPortNoSource, strMailUserName, strMailPassword);
                            client.Timeout = 10000;
                            if (checkBoxProxy.Checked)
                            {
                                client.SecurityOptions = SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit | SecurityOptions.Auto;
                                SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                client.Proxy = proxy;
                            }
                            client.GetFolderInfo("inbox");
                            client.Dispose();
                            strSourceIMAP = "imap.notes.ap.collabserv.com";
                            ResetAllConnect();
                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                        }
                        catch
                        {
                            // The third regional host is the last one, and its failure shows the
                            // warning and resets the connection.
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                client.Dispose();
                                client = new ImapClient("imap.notes.ce.collabserv.com", iPortNoSource, strMailUserName, strMailPassword);
                                client.Timeout = 10000;
                                if (checkBoxProxy.Checked)
                                {
                                    client.SecurityOptions = SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit | SecurityOptions.Auto;
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                client.GetFolderInfo("inbox");
                                client.Dispose();
                                strSourceIMAP = "imap.notes.ce.collabserv.com";
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            catch
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                MessageBoxButtons button = MessageBoxButtons.OK;
                                MessageBox.Show("Error authenticating. Please enter full email address along with \"@yourdomain.com\" & its password.\r\nMake sure IMAP setting should be \"turn on\".", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                ResetAllConnect();
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Every index not matched above ends here. The host always comes from
                    // textBoxIMAPSource, and blIMAPProduct with ProductRegistryValue decides
                    // between POP3 and IMAP.
                    if (blIMAPProduct)
                    {
                        if (ProductRegistryValue == "POP3BkpWizard")
                        {
                            // The POP3 product has its own takeover check. When
                            // ConnectMailUsingOtherMethodsUsingPOP3 returns true it has dealt with
                            // the connection, and no POP3 probe runs.
                            if (ConnectMailUsingOtherMethodsUsingPOP3())
                                return;
                            iReadingMethod = 0;
                            Pop3Client client = null;
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string temp_strMailUserName = strMailUserName;
                                // The first attempt makes sure the name ends with strEmailEnding,
                                // adding it if the trimmed, lower-cased name does not contain it.
                                // The extended name is saved only if this attempt succeeds.
                                if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                    client = new Pop3Client(textBoxIMAPSource.Text, iPortNoSource, temp_strMailUserName, strMailPassword);
                                else
                                {
                                    client = new Pop3Client(textBoxIMAPSource.Text, iPortNoSource, temp_strMailUserName + strEmailEnding, strMailPassword);
                                    temp_strMailUserName += strEmailEnding;
                                }
                                if (checkBoxProxy.Checked)
                                {
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                // Fetching mailbox info over POP3 needs a signed-in session, so it
                                // plays the same role as the inbox lookup on the IMAP routes.
                                client.GetMailboxInfo();
                                client.Dispose();
                                strMailUserName = temp_strMailUserName;
                                strSourceIMAP = textBoxIMAPSource.Text;
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }

                            catch (Exception)
                            {
                                // The second attempt uses the name exactly as typed, without the
                                // added ending. This covers accounts whose login is not the full
                                // address.
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    client.Dispose();
                                    client = new Pop3Client(textBoxIMAPSource.Text, iPortNoSource, strMailUserName, strMailPassword);
                                    if (checkBoxProxy.Checked)
                                    {
                                        // Unlike the first attempt, the retry with a proxy also
                                        // sets all three SSL modes.
                                        client.SecurityOptions = SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit | SecurityOptions.Auto;
                                        SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                        client.Proxy = proxy;
                                    }
                                    client.GetMailboxInfo();
                                    client.Dispose();
                                    strSourceIMAP = textBoxIMAPSource.Text;
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                catch (Exception)
                                {
                                    // After the warning, some indices open a provider help page in
                                    // the default handler, and the method returns without calling
                                    // ResetAllConnect.
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    MessageBoxButtons button = MessageBoxButtons.OK;
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure POP3 settings are enabled.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                    // This index-to-page mapping is repeated in the two IMAP
                                    // fallbacks below. A change to one copy does not reach the
                                    // others.
                                    if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
                                        System.Diagnostics.Process.Start("https://www.helpdesk-one.example/settings/gmail.html");
                                    else if (iListViewSelectedIndex == 3)
                                        System.Diagnostics.Process.Start("https://www.helpdesk-two.example/yahoo/backup/app-password.html");
                                    else if (iListViewSelectedIndex == 10)
                                        System.Diagnostics.Process.Start("https://www.youtube.com/watch?v=VaYsUzhSVHs");
                                    else if (iListViewSelectedIndex == 13)
                                        System.Diagnostics.Process.Start("https://www.helpdesk-three.example/blog/generate-aol-mail-app-password/");
                                    else if (iListViewSelectedIndex == 14)
                                        Process.Start(new ProcessStartInfo("https://www.helpdesk-one.example/blog/yandex-settings-imap-and-app-password/"));
                                    return;
                                }
                            }


                        }
                        else
                        {
                            // This non-POP3 product route works the same way as the POP3 route
                            // above. The IMAP inbox lookup takes the place of the POP3 mailbox
                            // info call.
                            if (ConnectMailUsingOtherMethods())
                                return;
                            iReadingMethod = 0;
                            ImapClient client = null;
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string temp_strMailUserName = strMailUserName;
                                // As on the POP3 route, the first attempt adds strEmailEnding when
                                // it is missing, and the extended name is kept only on success.
                                if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                    client = new ImapClient(textBoxIMAPSource.Text, iPortNoSource, temp_strMailUserName, strMailPassword);
                                else
                                {
                                    client = new ImapClient(textBoxIMAPSource.Text, iPortNoSource, temp_strMailUserName + strEmailEnding, strMailPassword);
                                    temp_strMailUserName += strEmailEnding;
                                }
                                if (checkBoxProxy.Checked)
                                {
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                client.GetFolderInfo("inbox");
                                client.Dispose();
                                strMailUserName = temp_strMailUserName;
                                strSourceIMAP = textBoxIMAPSource.Text;
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }

                            catch (Exception)
                            {
                                // The retry signs in with the name as typed. With a proxy it also
                                // sets all three SSL modes.
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    client.Dispose();
                                    client = new ImapClient(textBoxIMAPSource.Text, iPortNoSource, strMailUserName, strMailPassword);
                                    if (checkBoxProxy.Checked)
                                    {
                                        client.SecurityOptions = SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit | SecurityOptions.Auto;
                                        SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                        client.Proxy = proxy;
                                    }
                                    client.GetFolderInfo("inbox");
                                    client.Dispose();
                                    strSourceIMAP = textBoxIMAPSource.Text;
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                catch (Exception)
                                {
                                    // The dialog text depends on the index. The help page opened
                                    // afterwards uses its own mapping, which for indices 0 and 1
                                    // points to a different page from the one named in the dialog.
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    MessageBoxButtons button = MessageBoxButtons.OK;
                                    if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
                                    {

                                        string strResult = "Error authenticating.\r\n\r\nMake sure \"Enable IMAP\" option is selected in Gmail \"Forwarding and POP/IMAP\" Settings.\r\nAnd you are using \"App Password\" for login.\r\n\r\nFor help please visit https://www.helpdesk-one.example/settings/gmail.html";
                                        MessageBox.Show(strResult, strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                    }
                                    else if (iListViewSelectedIndex == 10)
                                        MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"checked\", If not please do following steps :\r\n\r\n1. In the E-mail tab, click Settings.\r\n2. Click POP3 & IMAP.\r\n3. Activate the checkbox that says Send and receive emails via external program (Outlook, Thunderbird)..\r\n4. Click Save.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                    else
                                        MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure IMAP settings are enabled.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                    if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
                                        System.Diagnostics.Process.Start("https://www.helpdesk-two.example/blog/gmail-settings-for-messages-import/");
                                    else if (iListViewSelectedIndex == 3)
                                        System.Diagnostics.Process.Start("https://www.helpdesk-two.example/yahoo/backup/app-password.html");
                                    else if (iListViewSelectedIndex == 10)
                                        System.Diagnostics.Process.Start("https://www.youtube.com/watch?v=VaYsUzhSVHs");
                                    else if (iListViewSelectedIndex == 13)
                                        System.Diagnostics.Process.Start("https://www.helpdesk-three.example/blog/generate-aol-mail-app-password/");
                                    else if (iListViewSelectedIndex == 14)
                                        Process.Start(new ProcessStartInfo("https://www.helpdesk-one.example/blog/yandex-settings-imap-and-app-password/"));
                                    return;
                                }

                            }
                        }

                    }
                    else
                    {
                        // When the product flag is off, the generic IMAP route runs with the same
                        // two attempts as the product IMAP route above.
                        if (ConnectMailUsingOtherMethods())
                            return;
                        iReadingMethod = 0;
                        ImapClient client = null;
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            string temp_strMailUserName = strMailUserName;
                            // The first attempt adds strEmailEnding to a name that lacks it, and
                            // strMailUserName is updated only after the inbox check passes.
                            if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                client = new ImapClient(textBoxIMAPSource.Text, iPortNoSource, temp_strMailUserName, strMailPassword);
                            else
                            {
                                client = new ImapClient(textBoxIMAPSource.Text, iPortNoSource, temp_strMailUserName + strEmailEnding, strMailPassword);
                                temp_strMailUserName += strEmailEnding;
                            }
                            if (checkBoxProxy.Checked)
                            {
                                SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                client.Proxy = proxy;
                            }
                            client.GetFolderInfo("inbox");
                            client.Dispose();
                            strMailUserName = temp_strMailUserName;
                            strSourceIMAP = textBoxIMAPSource.Text;
                            ResetAllConnect();
                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                        }

                        catch (Exception)
                        {
                            // The fallback attempt keeps the name as typed and, behind a proxy,
                            // sets all three SSL modes before it reads the inbox.
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                client.Dispose();
                                client = new ImapClient(textBoxIMAPSource.Text, iPortNoSource, strMailUserName, strMailPassword);
                                if (checkBoxProxy.Checked)
                                {
                                    client.SecurityOptions = SecurityOptions.SSLExplicit | SecurityOptions.SSLImplicit | SecurityOptions.Auto;
                                    SocksProxy proxy = new SocksProxy(strProxyAddress, Convert.ToInt32(strProxyPortNo));
                                    client.Proxy = proxy;
                                }
                                client.GetFolderInfo("inbox");
                                client.Dispose();
                                strSourceIMAP = textBoxIMAPSource.Text;
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            catch (Exception)
                            {
                                // Failure sets the error status and shows the index-specific
                                // warning. ResetAllConnect is not called on this path.
                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                MessageBoxButtons button = MessageBoxButtons.OK;
                                if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
                                {
                                    string strResult = "Error authenticating.\r\n\r\nMake sure \"Enable IMAP\" option is selected in Gmail \"Forwarding and POP/IMAP\" Settings.\r\nAnd you are using \"App Password\" for login.\r\n\r\nFor help please visit https://www.helpdesk-one.example/settings/gmail.html";
                                    MessageBox.Show(strResult, strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                }
                                else if (iListViewSelectedIndex == 10)
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nMake sure these setting should be \"checked\", If not please do following steps :\r\n\r\n1. In the E-mail tab, click Settings.\r\n2. Click POP3 & IMAP.\r\n3. Activate the checkbox that says Send and receive emails via external program (Outlook, Thunderbird)..\r\n4. Click Save.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                else
                                    MessageBox.Show("Error authenticating. Please enter valid email address & its password.\r\nPlease check respective help by clicking [?] option.\r\n\nMake sure IMAP settings are enabled.", strMessageBoxCaption, button, MessageBoxIcon.Warning);
                                // A help page opens only for the listed indices. Any other index
                                // just gets the dialog.
                                if (iListViewSelectedIndex == 0 || iListViewSelectedIndex == 1)
                                    System.Diagnostics.Process.Start("https://www.helpdesk-two.example/blog/gmail-settings-for-messages-import/");
                                else if (iListViewSelectedIndex == 3)
                                    System.Diagnostics.Process.Start("https://www.helpdesk-two.example/yahoo/backup/app-password.html");
                                else if (iListViewSelectedIndex == 10)
                                    System.Diagnostics.Process.Start("https://www.youtube.com/watch?v=VaYsUzhSVHs");
                                else if (iListViewSelectedIndex == 13)
                                    System.Diagnostics.Process.Start("https://www.helpdesk-three.example/blog/generate-aol-mail-app-password/");
                                else if (iListViewSelectedIndex == 14)
                                    Process.Start(new ProcessStartInfo("https://www.helpdesk-one.example/blog/yandex-settings-imap-and-app-password/"));
                                // This return ends the method after the last fallback fails. On
                                // success the method reaches its end with the status already set
                                // to connected.
                                return;
                            }
                        }

                    }
                }
            }
        }
        #endregion
    }
}
