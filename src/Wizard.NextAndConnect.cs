/*
 * Checks the wizard's login page and then tries a chain of mail-server logins until one succeeds.
 * The Next click validates proxy and login input, locks the login controls, and stores the trimmed
 * username and password in the shared fields strMailUserName and strMailPassword. It then starts
 * ConnectMail on the thread held in connect. The two connect methods read those fields, along with
 * iListViewSelectedIndex, iPortNoSource and the proxy settings, and try a fixed sequence of host
 * and username variants through MailBee POP3 or IMAP. A successful attempt rewrites
 * strMailUserName and strSourceIMAP to the form that worked and calls ResetAllConnect; a chain
 * that ends with an error reports ConnectingIMAPError and returns false.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Runs when Next is pressed. Missing proxy or login input makes it show a message and
        /// return with nothing locked. Otherwise it disables the login controls and starts
        /// ConnectMail on a new thread, so the network work does not run inside the click handler.
        /// Batch and normal mode take the same steps with three differences: batch mode first
        /// copies the first batch credentials into the text boxes, normal mode lets entry 5 go
        /// without a password, and only normal mode updates the auto-switching counter.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Proxy address and port are required only when the proxy box is ticked. Only
            // emptiness is checked here, not whether the port text is numeric.
            if (checkBoxProxy.Checked)
            {
                if (textBoxProxyAddress.Text == string.Empty || textBoxProxyPortNo.Text == string.Empty)
                {
                    string strMessage = "Please Enter Proxy Address & Proxy Port No.";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // Batch mode only loads the first batch entry into the form. If either array is empty
            // or null, the outer catch asks for correct login details.
            if (checkBoxBatchMode.Checked)
            {
                try
                {
                    textBoxEmailId.Text = strBatchEmailID[0];
                    textBoxPassword.Text = strBatchPasswords[0];
                    // An empty first batch entry gets the same message that the outer catch shows
                    // when the batch arrays cannot be read at all.
                    if (textBoxEmailId.Text == string.Empty || textBoxPassword.Text == string.Empty)
                    {
                        string strMessage = "Please Enter Correct Login Details to go to Next Step !";
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                        return;
                    }
                    try
                    {
                        // Entry 34 is stopped while its host box still holds the placeholder value
                        // named in the message. The user is told to change it and the help page is
                        // opened with Process.Start. No control is disabled on this path, so the
                        // user can edit the host and press Next again.
                        if (iListViewSelectedIndex == 34 && textBoxIMAPSource.Text == "gator####.hostgator.com")
                        {
                            MessageBoxButtons buttons = MessageBoxButtons.OK;
                            MessageBox.Show("Please check your IMAP Server Name & change it from gator####.hostgator.com to your server name.\r\nPlease check respective help by clicking [?] option.", strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                            Process.Start(new ProcessStartInfo("https://www.vendor-help.example/delete-all-email-messages/help/hostgator.html"));
                        }
                        else
                        {
                            // From here the login controls are locked. In this method only the
                            // empty-port return and the catch below unlock them. Clearing
                            // treeViewMail first means no nodes from an earlier Next remain when
                            // the new thread starts.
                            treeViewMail.Nodes.Clear();
                            buttonNext.Enabled = false;
                            textBoxEmailId.Enabled = false;
                            textBoxPassword.Enabled = false;
                            buttonPrevious.Enabled = false;
                            checkBoxOffice365Impersonation.Enabled = false;
                            // Only entries 15 and 16 read a port from the box. For every other
                            // entry iPortNoSource keeps whatever value it already holds.
                            if (iListViewSelectedIndex == 16 || iListViewSelectedIndex == 15)
                            {
                                // An empty port unlocks the same four controls the catch unlocks
                                // and returns without creating or starting the thread.
                                if (textBoxPortNoSource.Text == string.Empty)
                                {
                                    string strMessage = "Please Enter IMAP Port No. to go to Next Step !";
                                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                                    MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                                    buttonNext.Enabled = true;
                                    textBoxEmailId.Enabled = true;
                                    textBoxPassword.Enabled = true;
                                    checkBoxOffice365Impersonation.Enabled = true;
                                    return;
                                }
                                // Entries 15 and 16 need an explicit port. Text that is not
                                // numeric throws here. The catch below then re-enables the
                                // login inputs.
                                iPortNoSource = Convert.ToInt32(textBoxPortNoSource.Text);
                            }
                            // The credentials are stored trimmed, so spaces typed around them
                            // never reach Login. The email and password boxes keep their untrimmed
                            // text; only the host box is written back.
                            strMailUserName = textBoxEmailId.Text.Trim();
                            strMailPassword = textBoxPassword.Text.Trim();
                            try
                            {
                                // Writes the trimmed host back into textBoxIMAPSource, because the
                                // connect methods read the host from the box rather than from a
                                // field. For example " imap.example.com " becomes
                                // "imap.example.com". An empty box is left untouched.
                                string strHost = textBoxIMAPSource.Text;
                                if (strHost.Length > 0)
                                {
                                    strHost = textBoxIMAPSource.Text.Trim();
                                    textBoxIMAPSource.Text = strHost;
                                }
                            }
                            catch
                            {
                            }
                            // Creating the Thread does not run ConnectMail. That happens only at
                            // Start below, after the credential fields and the host box hold their
                            // final values.
                            connect = new Thread(ConnectMail);
                            strMailUserName = textBoxEmailId.Text.Trim();
                            strMailPassword = textBoxPassword.Text.Trim();
                            try
                            {
                                string strHost = textBoxIMAPSource.Text;
                                if (strHost.Length > 0)
                                {
                                    strHost = textBoxIMAPSource.Text.Trim();
                                    textBoxIMAPSource.Text = strHost;
                                }
                            }
                            catch
                            {
                            }
                            // Start returns at once. The click handler finishes while ConnectMail
                            // runs on the new thread using the fields set above.
                            connect.Start();
                        }
                    }
                    catch
                    {
                        // Any exception in the block above ends up here and unlocks the login
                        // controls without a message. Examples are a FormatException from a
                        // non-numeric port or Process.Start failing to open the help page.
                        buttonNext.Enabled = true;
                        textBoxEmailId.Enabled = true;
                        textBoxPassword.Enabled = true;
                        checkBoxOffice365Impersonation.Enabled = true;
                    }
                }
                catch
                {
                    MessageBox.Show("Please Enter Correct Login Details to go to Next Step !", strMessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                // Entry 5 is accepted with an email and no password. Every other entry needs both,
                // which the next check enforces.
                if (iListViewSelectedIndex == 5 && textBoxEmailId.Text == string.Empty)
                {
                    string strMessage = "Please Enter Correct Login Details to go to Next Step !";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                }
                else
                {
                    if (iListViewSelectedIndex != 5 && (textBoxEmailId.Text == string.Empty || textBoxPassword.Text == string.Empty))
                    {
                        string strMessage = "Please Enter Correct Login Details to go to Next Step !";
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        try
                        {
                            // Same placeholder guard as in batch mode: nothing is locked, and the
                            // help page opens instead of a connection starting.
                            if (iListViewSelectedIndex == 34 && textBoxIMAPSource.Text == "gator####.hostgator.com")
                            {
                                MessageBoxButtons buttons = MessageBoxButtons.OK;
                                MessageBox.Show("Please check your IMAP Server Name & change it from gator####.hostgator.com to your server name.\r\nPlease check respective help by clicking [?] option.", strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                                Process.Start(new ProcessStartInfo("https://www.vendor-help.example/delete-all-email-messages/help/hostgator.html"));
                            }
                            else
                            {
                                // Locks the same controls as batch mode. The empty-port return and
                                // the catch below are the only places in this method that unlock
                                // them again.
                                treeViewMail.Nodes.Clear();
                                buttonNext.Enabled = false;
                                textBoxEmailId.Enabled = false;
                                textBoxPassword.Enabled = false;
                                buttonPrevious.Enabled = false;
                                checkBoxOffice365Impersonation.Enabled = false;
                                if (iListViewSelectedIndex == 16 || iListViewSelectedIndex == 15)
                                {
                                    if (textBoxPortNoSource.Text == string.Empty)
                                    {
                                        string strMessage = "Please Enter IMAP Port No. to go to Next Step !";
                                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                                        MessageBox.Show(strMessage, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
                                        buttonNext.Enabled = true;
                                        textBoxEmailId.Enabled = true;
                                        textBoxPassword.Enabled = true;
                                        checkBoxOffice365Impersonation.Enabled = true;
                                        return;
                                    }
                                    // Convert.ToInt32 throws FormatException for non-numeric text
                                    // and OverflowException for values outside the int range, for
                                    // example "99999999999". Both go to the catch below.
                                    iPortNoSource = Convert.ToInt32(textBoxPortNoSource.Text);
                                }
                                // Only in normal mode, with blIMAPProduct set and
                                // ProductRegistryValue equal to the compared string, does the
                                // counter go up by one. It does so on every Next that gets this
                                // far, including repeated clicks after a failed connection.
                                if (blIMAPProduct && ProductRegistryValue == "GodaddyBkpWizard")
                                {
                                    iAutoSwitchingGodaddy++;
                                }
                                // Unlike batch mode, the host box is trimmed only once here: after
                                // the thread object is created and before it starts.
                                connect = new Thread(ConnectMail);
                                strMailUserName = textBoxEmailId.Text.Trim();
                                strMailPassword = textBoxPassword.Text.Trim();
                                try
                                {
                                    string strHost = textBoxIMAPSource.Text;
                                    if (strHost.Length > 0)
                                    {
                                        strHost = textBoxIMAPSource.Text.Trim();
                                        textBoxIMAPSource.Text = strHost;
                                    }
                                }
                                catch
                                {
                                }
                                // ConnectMail starts with the credentials and trimmed host stored
                                // just above; the handler then returns with the login controls
                                // still locked.
                                connect.Start();
                            }
                        }
                        catch
                        {
                            // Reached by the same exceptions as in batch mode, such as a bad port
                            // number. It unlocks the login inputs silently so the user can correct
                            // them.
                            buttonNext.Enabled = true;
                            textBoxEmailId.Enabled = true;
                            textBoxPassword.Enabled = true;
                            checkBoxOffice365Impersonation.Enabled = true;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Tries up to three POP3 logins against the host in textBoxIMAPSource on port
        /// iPortNoSource. It returns false only when the last attempt tried ends with isError set.
        /// When iReadingMethod is not 1 it returns true without connecting. A login counts only if
        /// the inbox holds at least one message. Each attempt builds a fresh Pop3 object with the
        /// same proxy settings and starts from strMailUserName. On success strMailUserName is
        /// replaced by the username form that worked.
        /// </summary>
        private bool ConnectMailUsingOtherMethodsUsingPOP3()
        {
            if (iReadingMethod == 1)
            {
                // The library key is set before any Pop3 object is created in this method.
                MailBee.Global.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
                MailBee.Pop3Mail.Pop3 pop;
                bool isError = false;
                try
                {
                    // Every attempt passes ConnectingMailServer to MessageStatusConnect before it
                    // connects, so this status is reported again on each retry.
                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                    string strUserName = strMailUserName;
                    pop = new MailBee.Pop3Mail.Pop3();
                    // With the proxy box ticked, the connection goes through an HTTP proxy. A
                    // non-numeric strProxyPortNo makes Convert.ToInt32 throw inside the try, which
                    // sets isError. Every later attempt converts the same text, so each of them
                    // fails in the same way.
                    if (checkBoxProxy.Checked)
                    {
                        pop.Proxy.Name = strProxyAddress;
                        pop.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                        pop.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                    }
                    if (pop.Connect(textBoxIMAPSource.Text, iPortNoSource))
                    {
                        bool blLoggedIn;
                        // The contains check lowercases and trims the name, but Login receives
                        // strUserName itself. A name that lacks strEmailEnding is sent as name
                        // plus strEmailEnding, and that combined form is what is saved on success.
                        if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                        {
                            blLoggedIn = pop.Login(strUserName, strMailPassword);
                        }
                        else
                        {
                            blLoggedIn = pop.Login(strUserName + strEmailEnding, strMailPassword);
                            strUserName += strEmailEnding;
                        }
                        if (blLoggedIn)
                        {
                            // Zero messages in the inbox sets isError even though the credentials
                            // were accepted, so the fallback attempts still run for an empty
                            // mailbox.
                            if (pop.InboxMessageCount > 0)
                            {
                                strMailUserName = strUserName;
                                strSourceIMAP = textBoxIMAPSource.Text;
                                // On success the working username and host go into the shared
                                // fields before ResetAllConnect is called and ConnectSuccessfully
                                // is reported.
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            else
                            {
                                isError = true;
                            }
                        }
                        else
                        {
                            isError = true;
                        }
                        // Disconnect runs after Login has returned, whether true or false. An
                        // exception from Login or InboxMessageCount skips it and goes straight to
                        // the catch.
                        pop.Disconnect();
                    }
                }
                catch (Exception)
                {
                    isError = true;
                }
                // The second attempt starts again from strMailUserName, which stays unchanged
                // unless an attempt succeeded. isError is cleared first, so only this attempt's
                // outcome decides whether the third runs.
                if (isError)
                {
                    isError = false;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string strUserName = strMailUserName;
                        if (iListViewSelectedIndex != 15 && iListViewSelectedIndex != 16 && iListViewSelectedIndex != 80 && iListViewSelectedIndex != 81 && iListViewSelectedIndex != 82)
                        {
                            if (iListViewSelectedIndex == 85)
                            {
                                try
                                {
                                    int iAtPos = strUserName.IndexOf('@');
                                    if (iAtPos != -1)
                                    {
                                        strUserName = strUserName.Substring(0, iAtPos);
                                    }
                                    strUserName += "@bigpond.com";
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                int iAtPos = strUserName.IndexOf('@');
                                if (iAtPos != -1)
                                {
                                    strUserName = strUserName.Substring(0, iAtPos);
                                }
                            }
                            catch
                            {
                            }
                        }
                        pop = new MailBee.Pop3Mail.Pop3();
                        if (checkBoxProxy.Checked)
                        {
                            pop.Proxy.Name = strProxyAddress;
                            pop.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                            pop.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                        }
                        // This attempt sends the reshaped name as it is, with no strEmailEnding
                        // check, and again needs a non-empty inbox to count as success.
                        if (pop.Connect(textBoxIMAPSource.Text, iPortNoSource))
                        {
                            if (pop.Login(strUserName, strMailPassword))
                            {
                                if (pop.InboxMessageCount > 0)
                                {
                                    strMailUserName = strUserName;
                                    strSourceIMAP = textBoxIMAPSource.Text;
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                else
                                {
                                    isError = true;
                                }
                            }
                            else
                            {
                                isError = true;
                            }
                            pop.Disconnect();
                        }
                    }
                    catch (Exception)
                    {
                        isError = true;
                    }
                }
                // A third attempt runs only for entry 85, and only after the reshaped second
                // attempt also failed. It takes the local part of strMailUserName again and
                // appends a second fixed suffix instead of the first.
                if (isError && iListViewSelectedIndex == 85)
                {
                    isError = false;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string strUserName = strMailUserName;
                        if (iListViewSelectedIndex == 85)
                        {
                            try
                            {
                                int iAtPos = strUserName.IndexOf('@');
                                if (iAtPos != -1)
                                {
                                    strUserName = strUserName.Substring(0, iAtPos);
                                }
                                strUserName += "@bigpond.net.au";
                            }
                            catch
                            {
                            }
                        }
                        // Builds another fresh Pop3 object for this attempt, so nothing from the
                        // earlier connections carries over except the shared fields.
                        pop = new MailBee.Pop3Mail.Pop3();
                        if (checkBoxProxy.Checked)
                        {
                            pop.Proxy.Name = strProxyAddress;
                            pop.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                            pop.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                        }
                        if (pop.Connect(textBoxIMAPSource.Text, iPortNoSource))
                        {
                            if (pop.Login(strUserName, strMailPassword))
                            {
                                if (pop.InboxMessageCount > 0)
                                {
                                    strMailUserName = strUserName;
                                    strSourceIMAP = textBoxIMAPSource.Text;
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                else
                                {
                                    isError = true;
                                }
                            }
                            else
                            {
                                isError = true;
                            }
                            pop.Disconnect();
                        }
                    }
                    catch (Exception)
                    {
                        isError = true;
                    }
                }
                // isError here reflects only the last attempt that ran, because each fallback
                // cleared it before trying.
                if (isError)
                {
                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                    return false;
                }
            }
            // Also reached when iReadingMethod is not 1, so the caller gets true without any
            // connection having been tried.
            return true;
        }

        /// <summary>
        /// Picks an IMAP login chain by iListViewSelectedIndex. Entries 7, 8 and 40 each try three
        /// fixed hosts in order; a listed group of entries derives the host from the email domain;
        /// every other entry uses textBoxIMAPSource. The method returns false when
        /// checkBoxOffice365Impersonation is ticked or when the chosen chain ends with an error,
        /// and true otherwise, including when iReadingMethod is not 1. Any successful attempt
        /// selects the Inbox, saves the working username and host in strMailUserName and
        /// strSourceIMAP, and calls ResetAllConnect.
        /// </summary>
        private bool ConnectMailUsingOtherMethods()
        {
            // Returns false before any network call and without reporting ConnectingIMAPError. The
            // caller gets the same return value as for a failed login chain.
            if (checkBoxOffice365Impersonation.Checked)
            {
                return false;
            }
            if (iReadingMethod == 1)
            {
                MailBee.Global.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
                MailBee.ImapMail.Imap imap;
                bool isError = false;
                // Entry 7 ignores the host box and tries three fixed hosts, each on iPortNoSource.
                // The first host gets the name with strEmailEnding added when missing; the other
                // two get strMailUserName unchanged.
                if (iListViewSelectedIndex == 7)
                {
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string strUserName = strMailUserName;
                        imap = new MailBee.ImapMail.Imap();
                        if (checkBoxProxy.Checked)
                        {
                            imap.Proxy.Name = strProxyAddress;
                            imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                            imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                        }
                        // The host is a literal, so on success strSourceIMAP is set to that
                        // literal rather than to the text in the host box.
                        if (imap.Connect("imap.secureserver.net", iPortNoSource))
                        {
                            bool blLoggedIn;
                            if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                            {
                                blLoggedIn = imap.Login(strUserName, strMailPassword);
                            }
                            else
                            {
                                blLoggedIn = imap.Login(strUserName + strEmailEnding, strMailPassword);
                                strUserName += strEmailEnding;
                            }
                            if (blLoggedIn)
                            {
                                // The attempt counts only after SelectFolder also returns. If it
                                // throws, the catch sets isError and the next host is tried.
                                imap.SelectFolder("Inbox");
                                strMailUserName = strUserName;
                                strSourceIMAP = "imap.secureserver.net";
                                ResetAllConnect();
                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                            }
                            else
                            {
                                isError = true;
                            }
                            imap.Disconnect();
                        }
                    }
                    catch (Exception)
                    {
                        isError = true;
                    }
                    // Each fallback clears isError first, so only the latest host's result decides
                    // whether the next one is tried.
                    if (isError)
                    {
                        isError = false;
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            string strUserName = strMailUserName;
                            imap = new MailBee.ImapMail.Imap();
                            if (checkBoxProxy.Checked)
                            {
                                imap.Proxy.Name = strProxyAddress;
                                imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                            }
                            // Second fixed host for entry 7. The login name is not extended with
                            // strEmailEnding here.
                            if (imap.Connect("imap.europe.secureserver.net", iPortNoSource))
                            {
                                if (imap.Login(strUserName, strMailPassword))
                                {
                                    imap.SelectFolder("Inbox");
                                    strMailUserName = strUserName;
                                    strSourceIMAP = "imap.europe.secureserver.net";
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                else
                                {
                                    isError = true;
                                }
                                imap.Disconnect();
                            }
                        }
                        catch
                        {
                            isError = true;
                        }
                    }
                    if (isError)
                    {
                        isError = false;
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            string strUserName = strMailUserName;
                            imap = new MailBee.ImapMail.Imap();
                            if (checkBoxProxy.Checked)
                            {
                                imap.Proxy.Name = strProxyAddress;
                                imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                            }
                            // Third and last fixed host for entry 7. It uses the same unchanged
                            // username and port as the second.
                            if (imap.Connect("imap.asia.secureserver.net", iPortNoSource))
                            {
                                if (imap.Login(strUserName, strMailPassword))
                                {
                                    imap.SelectFolder("Inbox");
                                    strMailUserName = strUserName;
                                    strSourceIMAP = "imap.asia.secureserver.net";
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                else
                                {
                                    isError = true;
                                }
                                imap.Disconnect();
                            }
                        }
                        catch
                        {
                            isError = true;
                        }
                    }
                    // All three hosts for entry 7 ended with an error, so ConnectingIMAPError is
                    // reported and the method returns false.
                    if (isError)
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                        return false;
                    }
                }
                else
                {
                    // Entry 8 follows the same three-host pattern with a different set of fixed
                    // hosts. Only the first host gets strEmailEnding appended when it is missing.
                    if (iListViewSelectedIndex == 8)
                    {
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            string strUserName = strMailUserName;
                            imap = new MailBee.ImapMail.Imap();
                            if (checkBoxProxy.Checked)
                            {
                                imap.Proxy.Name = strProxyAddress;
                                imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                            }
                            if (imap.Connect("imap.mail.us-east-1.awsapps.com", iPortNoSource))
                            {
                                bool blLoggedIn;
                                if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                {
                                    blLoggedIn = imap.Login(strUserName, strMailPassword);
                                }
                                else
                                {
                                    blLoggedIn = imap.Login(strUserName + strEmailEnding, strMailPassword);
                                    strUserName += strEmailEnding;
                                }
                                if (blLoggedIn)
                                {
                                    imap.SelectFolder("Inbox");
                                    strMailUserName = strUserName;
                                    strSourceIMAP = "imap.mail.us-east-1.awsapps.com";
                                    ResetAllConnect();
                                    MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                }
                                else
                                {
                                    isError = true;
                                }
                                imap.Disconnect();
                            }
                        }
                        catch (Exception)
                        {
                            isError = true;
                        }
                        // Fallback to the second fixed host for entry 8, tried only after the
                        // first attempt set isError.
                        if (isError)
                        {
                            isError = false;
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string strUserName = strMailUserName;
                                imap = new MailBee.ImapMail.Imap();
                                if (checkBoxProxy.Checked)
                                {
                                    imap.Proxy.Name = strProxyAddress;
                                    imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                    imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                }
                                if (imap.Connect("imap.mail.us-west-2.awsapps.com", iPortNoSource))
                                {
                                    if (imap.Login(strUserName, strMailPassword))
                                    {
                                        imap.SelectFolder("Inbox");
                                        strMailUserName = strUserName;
                                        strSourceIMAP = "imap.mail.us-west-2.awsapps.com";
                                        ResetAllConnect();
                                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                    }
                                    else
                                    {
                                        isError = true;
                                    }
                                    imap.Disconnect();
                                }
                            }
                            catch
                            {
                                isError = true;
                            }
                        }
                        // Third fixed host for entry 8, tried only after the second also failed.
                        if (isError)
                        {
                            isError = false;
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string strUserName = strMailUserName;
                                imap = new MailBee.ImapMail.Imap();
                                if (checkBoxProxy.Checked)
                                {
                                    imap.Proxy.Name = strProxyAddress;
                                    imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                    imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                }
                                if (imap.Connect("imap.mail.eu-west-1.awsapps.com", iPortNoSource))
                                {
                                    if (imap.Login(strUserName, strMailPassword))
                                    {
                                        imap.SelectFolder("Inbox");
                                        strMailUserName = strUserName;
                                        strSourceIMAP = "imap.mail.eu-west-1.awsapps.com";
                                        ResetAllConnect();
                                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                    }
                                    else
                                    {
                                        isError = true;
                                    }
                                    imap.Disconnect();
                                }
                            }
                            catch
                            {
                                isError = true;
                            }
                        }
                        // All three hosts for entry 8 failed, so the method reports the error and
                        // returns false.
                        if (isError)
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                            return false;
                        }
                    }
                    else
                    {
                        // Entry 40 tries another set of three fixed hosts in order, with the same
                        // username rules as entries 7 and 8.
                        if (iListViewSelectedIndex == 40)
                        {
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string strUserName = strMailUserName;
                                imap = new MailBee.ImapMail.Imap();
                                if (checkBoxProxy.Checked)
                                {
                                    imap.Proxy.Name = strProxyAddress;
                                    imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                    imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                }
                                if (imap.Connect("imap.notes.na.collabserv.com", iPortNoSource))
                                {
                                    bool blLoggedIn;
                                    if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                    {
                                        blLoggedIn = imap.Login(strUserName, strMailPassword);
                                    }
                                    else
                                    {
                                        blLoggedIn = imap.Login(strUserName + strEmailEnding, strMailPassword);
                                        strUserName += strEmailEnding;
                                    }
                                    if (blLoggedIn)
                                    {
                                        imap.SelectFolder("Inbox");
                                        strMailUserName = strUserName;
                                        strSourceIMAP = "imap.notes.na.collabserv.com";
                                        ResetAllConnect();
                                        MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                    }
                                    else
                                    {
                                        isError = true;
                                    }
                                    imap.Disconnect();
                                }
                            }
                            catch (Exception)
                            {
                                isError = true;
                            }
                            // Second fixed host for entry 40, with strMailUserName sent unchanged.
                            if (isError)
                            {
                                isError = false;
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string strUserName = strMailUserName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect("imap.notes.ap.collabserv.com", iPortNoSource))
                                    {
                                        if (imap.Login(strUserName, strMailPassword))
                                        {
                                            imap.SelectFolder("Inbox");
                                            strMailUserName = strUserName;
                                            strSourceIMAP = "imap.notes.ap.collabserv.com";
                                            ResetAllConnect();
                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                        }
                                        else
                                        {
                                            isError = true;
                                        }
                                        imap.Disconnect();
                                    }
                                }
                                catch
                                {
                                    isError = true;
                                }
                            }
                            // Third fixed host for entry 40, reached only after the second one
                            // also set isError.
                            if (isError)
                            {
                                isError = false;
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string strUserName = strMailUserName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect("imap.notes.ce.collabserv.com", iPortNoSource))
                                    {
                                        if (imap.Login(strUserName, strMailPassword))
                                        {
                                            imap.SelectFolder("Inbox");
                                            strMailUserName = strUserName;
                                            strSourceIMAP = "imap.notes.ce.collabserv.com";
                                            ResetAllConnect();
                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                        }
                                        else
                                        {
                                            isError = true;
                                        }
                                        imap.Disconnect();
                                    }
                                }
                                catch
                                {
                                    isError = true;
                                }
                            }
                            // All three hosts for entry 40 failed, so the error is reported and
                            // false is returned.
                            if (isError)
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                return false;
                            }
                        }
                        else
                        {
                            // These fourteen entries take the server from the part of the email
                            // after '@' instead of the host box. The method tries "mail." plus the
                            // domain first, then the bare domain, and for entries 83 and 84 the
                            // bare domain again on two fixed ports.
                            if (iListViewSelectedIndex == 33 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 35 || iListViewSelectedIndex == 36 || iListViewSelectedIndex == 37 || iListViewSelectedIndex == 71 || iListViewSelectedIndex == 73 || iListViewSelectedIndex == 76 || iListViewSelectedIndex == 77 || iListViewSelectedIndex == 79 || iListViewSelectedIndex == 83 || iListViewSelectedIndex == 84 || iListViewSelectedIndex == 89 || iListViewSelectedIndex == 11)
                            {
                                // strDomain keeps the bare domain for the port loop further down. If
                                // the address has no '@', strDomain stays the full username and
                                // strLoginName keeps its previous value.
                                string strDomain = strMailUserName;
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string mailAddress = strMailUserName;
                                    int iAtPos = mailAddress.IndexOf('@');
                                    if (iAtPos != -1)
                                    {
                                        strLoginName = mailAddress.Substring(iAtPos + 1);
                                        strDomain = strLoginName;
                                    }
                                    strLoginName = "mail." + strLoginName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    // The first attempt connects to mail.<domain> and logs in with
                                    // the full address, adding strEmailEnding when the address
                                    // does not contain it.
                                    if (imap.Connect(strLoginName, iPortNoSource))
                                    {
                                        bool blLoggedIn;
                                        if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                        {
                                            blLoggedIn = imap.Login(mailAddress, strMailPassword);
                                        }
                                        else
                                        {
                                            blLoggedIn = imap.Login(mailAddress + strEmailEnding, strMailPassword);
                                            mailAddress += strEmailEnding;
                                        }
                                        if (blLoggedIn)
                                        {
                                            imap.SelectFolder("Inbox");
                                            // On success the full address, possibly extended,
                                            // replaces strMailUserName, and the mail.<domain> host
                                            // becomes strSourceIMAP.
                                            strMailUserName = mailAddress;
                                            strSourceIMAP = strLoginName;
                                            ResetAllConnect();
                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                        }
                                        else
                                        {
                                            isError = true;
                                        }
                                        imap.Disconnect();
                                    }
                                }
                                catch (Exception)
                                {
                                    isError = true;
                                }
                                // The second attempt, tried only if the first set isError, logs in
                                // with strMailUserName unchanged.
                                if (isError)
                                {
                                    isError = false;
                                    try
                                    {
                                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                        string strUserName = strMailUserName;
                                        imap = new MailBee.ImapMail.Imap();
                                        if (checkBoxProxy.Checked)
                                        {
                                            imap.Proxy.Name = strProxyAddress;
                                            imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                            imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                        }
                                        // Removes the leading "mail." added above, so that the
                                        // second attempt connects to the bare domain.
                                        strLoginName = strLoginName.Substring("mail.".Length);
                                        // For "mail.example.com" the host tried here is
                                        // "example.com". On success that bare host becomes
                                        // strSourceIMAP.
                                        if (imap.Connect(strLoginName, iPortNoSource))
                                        {
                                            if (imap.Login(strUserName, strMailPassword))
                                            {
                                                imap.SelectFolder("Inbox");
                                                strMailUserName = strUserName;
                                                strSourceIMAP = strLoginName;
                                                ResetAllConnect();
                                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                            }
                                            else
                                            {
                                                isError = true;
                                            }
                                            imap.Disconnect();
                                        }
                                    }
                                    catch
                                    {
                                        isError = true;
                                    }
                                }
                                // Entries 83 and 84 get two more tries against strDomain: port 143
                                // first, then 993. Each port is written into iPortNoSource, so
                                // that field keeps the last port tried after the method returns.
                                if (iListViewSelectedIndex == 83 || iListViewSelectedIndex == 84)
                                {
                                    if (isError)
                                    {
                                        // Each pass runs its attempt only while isError is set. A
                                        // successful login breaks out of the loop, so port 993 is
                                        // tried only after the attempt on 143 set isError.
                                        for (int i = 0; i < 2; i++)
                                        {
                                            if (i == 0)
                                            {
                                                iPortNoSource = 143;
                                            }
                                            else
                                            {
                                                iPortNoSource = 993;
                                            }
                                            if (isError)
                                            {
                                                isError = false;
                                                try
                                                {
                                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                                    string strUserName = strMailUserName;
                                                    imap = new MailBee.ImapMail.Imap();
                                                    if (checkBoxProxy.Checked)
                                                    {
                                                        imap.Proxy.Name = strProxyAddress;
                                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                                    }
                                                    strLoginName = strDomain;
                                                    if (imap.Connect(strLoginName, iPortNoSource))
                                                    {
                                                        if (imap.Login(strUserName, strMailPassword))
                                                        {
                                                            imap.SelectFolder("Inbox");
                                                            strMailUserName = strUserName;
                                                            strSourceIMAP = strLoginName;
                                                            ResetAllConnect();
                                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                                            break;
                                                        }
                                                        // A failed login sets isError again before
                                                        // disconnecting. That is what lets the next pass try
                                                        // the other port.
                                                        isError = true;
                                                        imap.Disconnect();
                                                    }
                                                }
                                                catch
                                                {
                                                    isError = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                // For entries other than 83 and 84, isError here reflects the
                                // bare-domain attempt. For those two it reflects the last port
                                // tried.
                                if (isError)
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    return false;
                                }
                            }
                            else
                            {
                                // Every remaining entry uses the host from textBoxIMAPSource with
                                // up to three attempts that mirror the POP3 method. The difference
                                // is that success depends on Login and SelectFolder rather than on
                                // a message count.
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string strUserName = strMailUserName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect(textBoxIMAPSource.Text, iPortNoSource))
                                    {
                                        bool blLoggedIn;
                                        if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                        {
                                            blLoggedIn = imap.Login(strUserName, strMailPassword);
                                        }
                                        else
                                        {
                                            blLoggedIn = imap.Login(strUserName + strEmailEnding, strMailPassword);
                                            strUserName += strEmailEnding;
                                        }
                                        if (blLoggedIn)
                                        {
                                            imap.SelectFolder("Inbox");
                                            strMailUserName = strUserName;
                                            strSourceIMAP = textBoxIMAPSource.Text;
                                            ResetAllConnect();
                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                        }
                                        else
                                        {
                                            isError = true;
                                        }
                                        imap.Disconnect();
                                    }
                                }
                                catch (Exception)
                                {
                                    isError = true;
                                }
                                if (isError)
                                {
                                    isError = false;
                                    try
                                    {
                                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                        string strUserName = strMailUserName;
                                        // Same reshaping as in the POP3 method. Entries 15, 16,
                                        // 80, 81 and 82 keep only the part before '@'; entry 85
                                        // swaps the domain for a fixed suffix; other entries retry
                                        // the name unchanged.
                                        if (iListViewSelectedIndex != 15 && iListViewSelectedIndex != 16 && iListViewSelectedIndex != 80 && iListViewSelectedIndex != 81 && iListViewSelectedIndex != 82)
                                        {
                                            if (iListViewSelectedIndex == 85)
                                            {
                                                try
                                                {
                                                    int iAtPos = strUserName.IndexOf('@');
                                                    if (iAtPos != -1)
                                                    {
                                                        strUserName = strUserName.Substring(0, iAtPos);
                                                    }
                                                    strUserName += "@bigpond.com";
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                int iAtPos = strUserName.IndexOf('@');
                                                if (iAtPos != -1)
                                                {
                                                    strUserName = strUserName.Substring(0, iAtPos);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        imap = new MailBee.ImapMail.Imap();
                                        if (checkBoxProxy.Checked)
                                        {
                                            imap.Proxy.Name = strProxyAddress;
                                            imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                            imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                        }
                                        // The second attempt uses the same host box text and port
                                        // as the first. Only the username form differs.
                                        if (imap.Connect(textBoxIMAPSource.Text, iPortNoSource))
                                        {
                                            if (imap.Login(strUserName, strMailPassword))
                                            {
                                                imap.SelectFolder("Inbox");
                                                strMailUserName = strUserName;
                                                strSourceIMAP = textBoxIMAPSource.Text;
                                                ResetAllConnect();
                                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                            }
                                            else
                                            {
                                                isError = true;
                                            }
                                            imap.Disconnect();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        isError = true;
                                    }
                                }
                                // Third attempt for entry 85 only: the local part is combined with
                                // the second fixed suffix and tried against the same host.
                                if (isError && iListViewSelectedIndex == 85)
                                {
                                    isError = false;
                                    try
                                    {
                                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                        string strUserName = strMailUserName;
                                        if (iListViewSelectedIndex == 85)
                                        {
                                            try
                                            {
                                                int iAtPos = strUserName.IndexOf('@');
                                                if (iAtPos != -1)
                                                {
                                                    strUserName = strUserName.Substring(0, iAtPos);
                                                }
                                                strUserName += "@bigpond.net.au";
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        imap = new MailBee.ImapMail.Imap();
                                        if (checkBoxProxy.Checked)
                                        {
                                            imap.Proxy.Name = strProxyAddress;
                                            imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                            imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                        }
                                        if (imap.Connect(textBoxIMAPSource.Text, iPortNoSource))
                                        {
                                            if (imap.Login(strUserName, strMailPassword))
                                            {
                                                imap.SelectFolder("Inbox");
                                                strMailUserName = strUserName;
                                                strSourceIMAP = textBoxIMAPSource.Text;
                                                ResetAllConnect();
                                                MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                            }
                                            else
                                            {
                                                isError = true;
                                            }
                                            imap.Disconnect();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        isError = true;
                                    }
                                }
                                // As in the other chains, only the last attempt that ran decides
                                // whether the error is reported.
                                if (isError)
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            // Reached after any successful chain, and also when iReadingMethod is not 1, in which
            // case no IMAP connection was made.
            return true;
        }

        /// <summary>
        /// The body is empty, so calling this method changes no state and makes no connection.
        /// </summary>
        private void AutoConnectMailRackSpace()
        {
        }
    }
}
