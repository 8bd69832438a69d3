using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace QuadeRio
{
    public partial class Wizard : Form
    {
        /// <summary>
        /// Validates the form and starts ConnectMail on a worker thread, so the UI stays responsive
        /// while the server fallbacks run.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // Proxy details are checked first, because every connection attempt reads
            // strProxyAddress and strProxyPortNo when the box is checked.
            if (checkBoxProxy.Checked)
            {
                if (textBoxProxyAddress.Text == string.Empty || textBoxProxyPortNo.Text == string.Empty)
                {
                    string text = "Please Enter Proxy Address & Proxy Port No.";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(text, strMessageBoxCaption, buttons, MessageBoxIcon.Exclamation);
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
                    if (textBoxEmailId.Text == string.Empty || textBoxPassword.Text == string.Empty)
                    {
                        string text2 = "Please Enter Correct Login Details to go to Next Step !";
                        MessageBoxButtons buttons2 = MessageBoxButtons.OK;
                        MessageBox.Show(text2, strMessageBoxCaption, buttons2, MessageBoxIcon.Exclamation);
                        return;
                    }
                    try
                    {
                        // The host box still holds the placeholder name for entry 34, so the user
                        // is sent to the help page instead of connecting.
                        if (iListViewSelectedIndex == 34 && textBoxIMAPSource.Text == "gator####.hostgator.com")
                        {
                            MessageBoxButtons buttons3 = MessageBoxButtons.OK;
                            MessageBox.Show("Please check your IMAP Server Name & change it from gator####.hostgator.com to your server name.\r\nPlease check respective help by clicking [?] option.", strMessageBoxCaption, buttons3, MessageBoxIcon.Exclamation);
                            Process.Start(new ProcessStartInfo("https://www.vendor-help.example/delete-all-email-messages/help/hostgator.html"));
                        }
                        else
                        {
                            // Inputs are locked before the thread starts, so the worker reads
                            // stable values from the form.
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
                                    string text3 = "Please Enter IMAP Port No. to go to Next Step !";
                                    MessageBoxButtons buttons4 = MessageBoxButtons.OK;
                                    MessageBox.Show(text3, strMessageBoxCaption, buttons4, MessageBoxIcon.Exclamation);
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
                            strMailUserName = textBoxEmailId.Text.Trim();
                            strMailPassword = textBoxPassword.Text.Trim();
                            try
                            {
                                string text4 = textBoxIMAPSource.Text;
                                if (text4.Length > 0)
                                {
                                    text4 = textBoxIMAPSource.Text.Trim();
                                    textBoxIMAPSource.Text = text4;
                                }
                            }
                            catch
                            {
                            }
                            // Username, password and host are trimmed before Start, so the worker
                            // never sees surrounding spaces.
                            connect = new Thread(ConnectMail);
                            strMailUserName = textBoxEmailId.Text.Trim();
                            strMailPassword = textBoxPassword.Text.Trim();
                            try
                            {
                                string text5 = textBoxIMAPSource.Text;
                                if (text5.Length > 0)
                                {
                                    text5 = textBoxIMAPSource.Text.Trim();
                                    textBoxIMAPSource.Text = text5;
                                }
                            }
                            catch
                            {
                            }
                            connect.Start();
                        }
                    }
                    catch
                    {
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
                // Entry 5 needs only an email id, with no password. Every other entry requires
                // both fields.
                if (iListViewSelectedIndex == 5 && textBoxEmailId.Text == string.Empty)
                {
                    string text9 = "Please Enter Correct Login Details to go to Next Step !";
                    MessageBoxButtons buttons9 = MessageBoxButtons.OK;
                    MessageBox.Show(text9, strMessageBoxCaption, buttons9, MessageBoxIcon.Exclamation);
                }
                else
                {
                    if (iListViewSelectedIndex != 5 && (textBoxEmailId.Text == string.Empty || textBoxPassword.Text == string.Empty))
                    {
                        string text10 = "Please Enter Correct Login Details to go to Next Step !";
                        MessageBoxButtons buttons10 = MessageBoxButtons.OK;
                        MessageBox.Show(text10, strMessageBoxCaption, buttons10, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        try
                        {
                            if (iListViewSelectedIndex == 34 && textBoxIMAPSource.Text == "gator####.hostgator.com")
                            {
                                MessageBoxButtons buttons11 = MessageBoxButtons.OK;
                                MessageBox.Show("Please check your IMAP Server Name & change it from gator####.hostgator.com to your server name.\r\nPlease check respective help by clicking [?] option.", strMessageBoxCaption, buttons11, MessageBoxIcon.Exclamation);
                                Process.Start(new ProcessStartInfo("https://www.vendor-help.example/delete-all-email-messages/help/hostgator.html"));
                            }
                            else
                            {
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
                                        string text11 = "Please Enter IMAP Port No. to go to Next Step !";
                                        MessageBoxButtons buttons12 = MessageBoxButtons.OK;
                                        MessageBox.Show(text11, strMessageBoxCaption, buttons12, MessageBoxIcon.Exclamation);
                                        buttonNext.Enabled = true;
                                        textBoxEmailId.Enabled = true;
                                        textBoxPassword.Enabled = true;
                                        checkBoxOffice365Impersonation.Enabled = true;
                                        return;
                                    }
                                    iPortNoSource = Convert.ToInt32(textBoxPortNoSource.Text);
                                }
                                // Counts Next presses for this product. The value is read
                                // elsewhere to decide on automatic host switching.
                                if (blIMAPProduct && ProductRegistryValue == "GodaddyBkpWizard")
                                {
                                    iAutoSwitchingGodaddy++;
                                }
                                connect = new Thread(ConnectMail);
                                strMailUserName = textBoxEmailId.Text.Trim();
                                strMailPassword = textBoxPassword.Text.Trim();
                                try
                                {
                                    string text12 = textBoxIMAPSource.Text;
                                    if (text12.Length > 0)
                                    {
                                        text12 = textBoxIMAPSource.Text.Trim();
                                        textBoxIMAPSource.Text = text12;
                                    }
                                }
                                catch
                                {
                                }
                                connect.Start();
                            }
                        }
                        catch
                        {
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
        /// Tries a POP3 sign-in with up to three username forms, each attempt running only if the
        /// one before it set isError. Returns false only after the last attempt fails. When
        /// iReadingMethod is not 1 it returns true without connecting.
        /// </summary>
        private bool ConnectMailUsingOtherMethodsUsingPOP3()
        {
            if (iReadingMethod == 1)
            {
                MailBee.Global.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
                MailBee.Pop3Mail.Pop3 pop = null;
                bool isError = false;
                try
                {
                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                    string text = strMailUserName;
                    pop = new MailBee.Pop3Mail.Pop3();
                    if (checkBoxProxy.Checked)
                    {
                        pop.Proxy.Name = strProxyAddress;
                        pop.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                        pop.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                    }
                    // For POP3, a login only counts as success if the inbox holds at least one
                    // message. An empty mailbox is treated the same as a rejected login and moves
                    // on to the next form.
                    if (pop.Connect(textBoxIMAPSource.Text, iPortNoSource))
                    {
                        bool flag = false;
                        // The configured suffix is appended only when the entered name does not
                        // already contain it. Example: "jane" becomes "jane" + strEmailEnding. The
                        // suffixed form is what gets saved back to strMailUserName on success.
                        if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                        {
                            flag = pop.Login(text, strMailPassword);
                        }
                        else
                        {
                            flag = pop.Login(text + strEmailEnding, strMailPassword);
                            text += strEmailEnding;
                        }
                        if (flag)
                        {
                            if (pop.InboxMessageCount > 0)
                            {
                                strMailUserName = text;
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
                if (isError)
                {
                    // Cleared before each retry so that isError reflects only the latest attempt.
                    isError = false;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string text2 = strMailUserName;
                        if (iListViewSelectedIndex != 15 && iListViewSelectedIndex != 16 && iListViewSelectedIndex != 80 && iListViewSelectedIndex != 81 && iListViewSelectedIndex != 82)
                        {
                            if (iListViewSelectedIndex == 85)
                            {
                                try
                                {
                                    int num = text2.IndexOf('@');
                                    if (num != -1)
                                    {
                                        text2 = text2.Substring(0, num);
                                    }
                                    text2 += "@bigpond.com";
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
                                int num2 = text2.IndexOf('@');
                                if (num2 != -1)
                                {
                                    text2 = text2.Substring(0, num2);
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
                        if (pop.Connect(textBoxIMAPSource.Text, iPortNoSource))
                        {
                            if (pop.Login(text2, strMailPassword))
                            {
                                if (pop.InboxMessageCount > 0)
                                {
                                    strMailUserName = text2;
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
                // Third attempt, for entry 85 only, with a second fixed domain in place of the
                // typed one.
                if (isError && iListViewSelectedIndex == 85)
                {
                    isError = false;
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string text3 = strMailUserName;
                        if (iListViewSelectedIndex == 85)
                        {
                            try
                            {
                                int num3 = text3.IndexOf('@');
                                if (num3 != -1)
                                {
                                    text3 = text3.Substring(0, num3);
                                }
                                text3 += "@bigpond.net.au";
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
                        if (pop.Connect(textBoxIMAPSource.Text, iPortNoSource))
                        {
                            if (pop.Login(text3, strMailPassword))
                            {
                                if (pop.InboxMessageCount > 0)
                                {
                                    strMailUserName = text3;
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
                // Reached with isError set only when every attempt for this entry failed.
                if (isError)
                {
                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tries IMAP sign-in strategies chosen by the selected list entry. On success it records
        /// the working username and host in strMailUserName and strSourceIMAP. Returns false if
        /// Office 365 impersonation is checked, or once all fallbacks have failed. When
        /// iReadingMethod is not 1 it returns true without connecting.
        /// </summary>
        private bool ConnectMailUsingOtherMethods()
        {
            if (checkBoxOffice365Impersonation.Checked)
            {
                return false;
            }
            if (iReadingMethod == 1)
            {
                MailBee.Global.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
                MailBee.ImapMail.Imap imap = null;
                bool isError = false;
                // Entries 7, 8 and 40 try fixed regional hosts in turn. Only the first host
                // applies the suffix rule. The later hosts log in with strMailUserName as it
                // stands.
                if (iListViewSelectedIndex == 7)
                {
                    try
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                        string text = strMailUserName;
                        imap = new MailBee.ImapMail.Imap();
                        if (checkBoxProxy.Checked)
                        {
                            imap.Proxy.Name = strProxyAddress;
                            imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                            imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                        }
                        if (imap.Connect("imap.secureserver.net", iPortNoSource))
                        {
                            bool flag = false;
                            if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                            {
                                flag = imap.Login(text, strMailPassword);
                            }
                            else
                            {
                                flag = imap.Login(text + strEmailEnding, strMailPassword);
                                text += strEmailEnding;
                            }
                            if (flag)
                            {
                                // Selecting Inbox confirms that the session can actually open the
                                // mailbox. If it throws, the catch below records the attempt as
                                // failed.
                                imap.SelectFolder("Inbox");
                                strMailUserName = text;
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
                    if (isError)
                    {
                        isError = false;
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            string text2 = strMailUserName;
                            imap = new MailBee.ImapMail.Imap();
                            if (checkBoxProxy.Checked)
                            {
                                imap.Proxy.Name = strProxyAddress;
                                imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                            }
                            if (imap.Connect("imap.europe.secureserver.net", iPortNoSource))
                            {
                                if (imap.Login(text2, strMailPassword))
                                {
                                    imap.SelectFolder("Inbox");
                                    strMailUserName = text2;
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
                            string text3 = strMailUserName;
                            imap = new MailBee.ImapMail.Imap();
                            if (checkBoxProxy.Checked)
                            {
                                imap.Proxy.Name = strProxyAddress;
                                imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                            }
                            if (imap.Connect("imap.asia.secureserver.net", iPortNoSource))
                            {
                                if (imap.Login(text3, strMailPassword))
                                {
                                    imap.SelectFolder("Inbox");
                                    strMailUserName = text3;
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
                    if (isError)
                    {
                        MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                        return false;
                    }
                }
                else
                {
                    if (iListViewSelectedIndex == 8)
                    {
                        try
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                            string text4 = strMailUserName;
                            imap = new MailBee.ImapMail.Imap();
                            if (checkBoxProxy.Checked)
                            {
                                imap.Proxy.Name = strProxyAddress;
                                imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                            }
                            if (imap.Connect("imap.mail.us-east-1.awsapps.com", iPortNoSource))
                            {
                                bool flag4 = false;
                                if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                {
                                    flag4 = imap.Login(text4, strMailPassword);
                                }
                                else
                                {
                                    flag4 = imap.Login(text4 + strEmailEnding, strMailPassword);
                                    text4 += strEmailEnding;
                                }
                                if (flag4)
                                {
                                    imap.SelectFolder("Inbox");
                                    strMailUserName = text4;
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
                        if (isError)
                        {
                            isError = false;
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string text5 = strMailUserName;
                                imap = new MailBee.ImapMail.Imap();
                                if (checkBoxProxy.Checked)
                                {
                                    imap.Proxy.Name = strProxyAddress;
                                    imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                    imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                }
                                if (imap.Connect("imap.mail.us-west-2.awsapps.com", iPortNoSource))
                                {
                                    if (imap.Login(text5, strMailPassword))
                                    {
                                        imap.SelectFolder("Inbox");
                                        strMailUserName = text5;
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
                        if (isError)
                        {
                            isError = false;
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string text6 = strMailUserName;
                                imap = new MailBee.ImapMail.Imap();
                                if (checkBoxProxy.Checked)
                                {
                                    imap.Proxy.Name = strProxyAddress;
                                    imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                    imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                }
                                if (imap.Connect("imap.mail.eu-west-1.awsapps.com", iPortNoSource))
                                {
                                    if (imap.Login(text6, strMailPassword))
                                    {
                                        imap.SelectFolder("Inbox");
                                        strMailUserName = text6;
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
                        if (isError)
                        {
                            MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                            return false;
                        }
                    }
                    else
                    {
                        if (iListViewSelectedIndex == 40)
                        {
                            try
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                string text7 = strMailUserName;
                                imap = new MailBee.ImapMail.Imap();
                                if (checkBoxProxy.Checked)
                                {
                                    imap.Proxy.Name = strProxyAddress;
                                    imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                    imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                }
                                if (imap.Connect("imap.notes.na.collabserv.com", iPortNoSource))
                                {
                                    bool flag7 = false;
                                    if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                    {
                                        flag7 = imap.Login(text7, strMailPassword);
                                    }
                                    else
                                    {
                                        flag7 = imap.Login(text7 + strEmailEnding, strMailPassword);
                                        text7 += strEmailEnding;
                                    }
                                    if (flag7)
                                    {
                                        imap.SelectFolder("Inbox");
                                        strMailUserName = text7;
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
                            if (isError)
                            {
                                isError = false;
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string text8 = strMailUserName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect("imap.notes.ap.collabserv.com", iPortNoSource))
                                    {
                                        if (imap.Login(text8, strMailPassword))
                                        {
                                            imap.SelectFolder("Inbox");
                                            strMailUserName = text8;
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
                            if (isError)
                            {
                                isError = false;
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string text9 = strMailUserName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect("imap.notes.ce.collabserv.com", iPortNoSource))
                                    {
                                        if (imap.Login(text9, strMailPassword))
                                        {
                                            imap.SelectFolder("Inbox");
                                            strMailUserName = text9;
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
                            if (isError)
                            {
                                MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                return false;
                            }
                        }
                        else
                        {
                            if (iListViewSelectedIndex == 33 || iListViewSelectedIndex == 34 || iListViewSelectedIndex == 35 || iListViewSelectedIndex == 36 || iListViewSelectedIndex == 37 || iListViewSelectedIndex == 71 || iListViewSelectedIndex == 73 || iListViewSelectedIndex == 76 || iListViewSelectedIndex == 77 || iListViewSelectedIndex == 79 || iListViewSelectedIndex == 83 || iListViewSelectedIndex == 84 || iListViewSelectedIndex == 89 || iListViewSelectedIndex == 11)
                            {
                                // text10 keeps the bare domain for the port loop further down. If
                                // the address has no '@', text10 stays the full username and
                                // strLoginName keeps its previous value.
                                string text10 = strMailUserName;
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string mailAddress = strMailUserName;
                                    int num = mailAddress.IndexOf('@');
                                    if (num != -1)
                                    {
                                        strLoginName = mailAddress.Substring(num + 1);
                                        text10 = strLoginName;
                                    }
                                    strLoginName = "mail." + strLoginName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect(strLoginName, iPortNoSource))
                                    {
                                        bool flag10 = false;
                                        if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                        {
                                            flag10 = imap.Login(mailAddress, strMailPassword);
                                        }
                                        else
                                        {
                                            flag10 = imap.Login(mailAddress + strEmailEnding, strMailPassword);
                                            mailAddress += strEmailEnding;
                                        }
                                        if (flag10)
                                        {
                                            imap.SelectFolder("Inbox");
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
                                if (isError)
                                {
                                    isError = false;
                                    try
                                    {
                                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                        string text11 = strMailUserName;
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
                                        if (imap.Connect(strLoginName, iPortNoSource))
                                        {
                                            if (imap.Login(text11, strMailPassword))
                                            {
                                                imap.SelectFolder("Inbox");
                                                strMailUserName = text11;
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
                                // Entries 83 and 84 get a final pass against the bare domain, on
                                // port 143 and then on 993. The pass stops at the first success.
                                if (iListViewSelectedIndex == 83 || iListViewSelectedIndex == 84)
                                {
                                    if (isError)
                                    {
                                        for (int i = 0; i < 2; i++)
                                        {
                                            if (i == 0)
                                            {
                                                // This overwrites iPortNoSource for the rest of the
                                                // session. The port that last succeeded, or 993
                                                // after a full failure, is what later steps use.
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
                                                    string text12 = strMailUserName;
                                                    imap = new MailBee.ImapMail.Imap();
                                                    if (checkBoxProxy.Checked)
                                                    {
                                                        imap.Proxy.Name = strProxyAddress;
                                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                                    }
                                                    strLoginName = text10;
                                                    if (imap.Connect(strLoginName, iPortNoSource))
                                                    {
                                                        if (imap.Login(text12, strMailPassword))
                                                        {
                                                            imap.SelectFolder("Inbox");
                                                            strMailUserName = text12;
                                                            strSourceIMAP = strLoginName;
                                                            ResetAllConnect();
                                                            MessageStatusConnect(ConnectStatusType.ConnectSuccessfully);
                                                            // Leaving the loop here skips the Disconnect call
                                                            // below.
                                                            break;
                                                        }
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
                                if (isError)
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingIMAPError);
                                    return false;
                                }
                            }
                            else
                            {
                                try
                                {
                                    MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                    string text13 = strMailUserName;
                                    imap = new MailBee.ImapMail.Imap();
                                    if (checkBoxProxy.Checked)
                                    {
                                        imap.Proxy.Name = strProxyAddress;
                                        imap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                                        imap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                                    }
                                    if (imap.Connect(textBoxIMAPSource.Text, iPortNoSource))
                                    {
                                        bool flag13 = false;
                                        if (strMailUserName.ToLower().Trim().Contains(strEmailEnding))
                                        {
                                            flag13 = imap.Login(text13, strMailPassword);
                                        }
                                        else
                                        {
                                            flag13 = imap.Login(text13 + strEmailEnding, strMailPassword);
                                            text13 += strEmailEnding;
                                        }
                                        if (flag13)
                                        {
                                            imap.SelectFolder("Inbox");
                                            strMailUserName = text13;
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
                                        string text14 = strMailUserName;
                                        // Same username rewriting as the POP3 path: local part
                                        // only for entries 15, 16, 80, 81 and 82, a fixed domain
                                        // for 85, unchanged otherwise.
                                        if (iListViewSelectedIndex != 15 && iListViewSelectedIndex != 16 && iListViewSelectedIndex != 80 && iListViewSelectedIndex != 81 && iListViewSelectedIndex != 82)
                                        {
                                            if (iListViewSelectedIndex == 85)
                                            {
                                                try
                                                {
                                                    int num2 = text14.IndexOf('@');
                                                    if (num2 != -1)
                                                    {
                                                        text14 = text14.Substring(0, num2);
                                                    }
                                                    text14 += "@bigpond.com";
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
                                                int num3 = text14.IndexOf('@');
                                                if (num3 != -1)
                                                {
                                                    text14 = text14.Substring(0, num3);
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
                                        if (imap.Connect(textBoxIMAPSource.Text, iPortNoSource))
                                        {
                                            if (imap.Login(text14, strMailPassword))
                                            {
                                                imap.SelectFolder("Inbox");
                                                strMailUserName = text14;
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
                                // Last attempt for entry 85, with the second fixed domain.
                                if (isError && iListViewSelectedIndex == 85)
                                {
                                    isError = false;
                                    try
                                    {
                                        MessageStatusConnect(ConnectStatusType.ConnectingMailServer);
                                        string text15 = strMailUserName;
                                        if (iListViewSelectedIndex == 85)
                                        {
                                            try
                                            {
                                                int num4 = text15.IndexOf('@');
                                                if (num4 != -1)
                                                {
                                                    text15 = text15.Substring(0, num4);
                                                }
                                                text15 += "@bigpond.net.au";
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
                                            if (imap.Login(text15, strMailPassword))
                                            {
                                                imap.SelectFolder("Inbox");
                                                strMailUserName = text15;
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
            return true;
        }

        private void AutoConnectMailRackSpace()
        {
        }
    }
}
