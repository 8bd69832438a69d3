/*
 * Builds the folder tree in treeViewMail from the folder list of a mail server. InsertTreeFiles
 * splits one folder path on a delimiter and walks it one segment at a time. For each segment it
 * reuses a child node whose text matches once the " (count)" suffix is ignored, or else adds a
 * node with an icon chosen from keywords in the name. CheckSubFolder feeds it Exchange or IMAP
 * folders and recurses into subfolders, and the two Fill methods do the same through MailBee POP3
 * or IMAP sessions. Nodes are created on the UI thread through treeViewMail.Invoke, and each new
 * node is read back from the shared field treeNodeInserted; blStopButton cuts folder loops short.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;

namespace QuadeRio
{
    /// <summary>
    /// Inherits from--->Form
    /// </summary>
    public partial class Wizard : Form
    {
        /// <summary>
        /// Insert tree nodes--->TreeView
        /// </summary>
        /// <param name="strFolPath">Folder path--->string</param>
        /// <param name="parentNode">Treenode--->TreeNode</param>
        /// <param name="iCount">Count--->int</param>
        /// <param name="strFullPath">Full path--->string</param>
        /// <param name="strDelimiter">Delimiter--->string</param>
        private void InsertTreeFiles(string strFolPath, ref TreeNode parentNode, ref int iCount, string strFullPath, string strDelimiter)
        {
            // Every exception is swallowed here, so a failure partway through leaves the nodes
            // built so far in place and returns quietly.
            try
            {
                string strFolder = string.Empty;
                // The loop body runs only once per call: any remaining path is handled by the
                // recursive call below, and every other outcome clears blTryAgain.
                bool blTryAgain = true;
                while (blTryAgain)
                {
                    int iIndex = -1;
                    
                    // An explicit delimiter wins; without one the split is on backslash when
                    // iListViewSelectedIndex is 40, and on slash otherwise.
                    if (strDelimiter != null && strDelimiter.Length > 0)
                        iIndex = strFolPath.IndexOf(strDelimiter, 0);
                    else if (iListViewSelectedIndex == 40)
                        iIndex = strFolPath.IndexOf('\\', 0);
                    else
                        iIndex = strFolPath.IndexOf('/', 0);


                    if (iIndex != -1)
                    {
                        blTryAgain = true;
                        // For example "Inbox/Work (3)" split on "/" gives iIndex 5 and strFolder
                        // "Inbox"; only the last segment carries the count suffix.
                        strFolder = strFolPath.Substring(0, iIndex);
                    }
                    else
                    {
                        blTryAgain = false;
                        strFolder = strFolPath;
                    }
                    
                    // A "." segment stops the whole insertion without adding a node.
                    if (strFolder == ".") return;
                    // Icon 6 is the default; the keyword tests are case-insensitive substring
                    // checks, and the first match wins. A "Trash Contacts" folder skips the
                    // contacts and calendar tests because of "trash" and gets 4, while "Inbox
                    // (12)" gets 8.
                    int iImageIndex = 6;

                    if ((strFolder.ToLower().Trim().Contains("address book") || strFolder.ToLower().Trim().Contains("blacklist")
                            || strFolder.ToLower().Trim().Contains("whitelist") || strFolder.ToLower().Trim().Contains("contacts"))
                            && !strFolder.ToLower().Trim().Contains("trash"))
                        iImageIndex = 3;
                    else if (strFolder.ToLower().Trim().Contains("calendar") && !strFolder.ToLower().Trim().Contains("trash"))
                        iImageIndex = 2;
                    else if (strFolder.ToLower().Trim().Contains("deleted items") || strFolder.ToLower().Trim().Contains("trash"))
                        iImageIndex = 4;
                    else if (strFolder.ToLower().Trim().Contains("drafts"))
                        iImageIndex = 5;
                    else if (strFolder.ToLower().Trim().Contains("inbox"))
                        iImageIndex = 8;
                    else if (strFolder.ToLower().Trim().Contains("sent items") || strFolder.ToLower().Trim().Contains("sent"))
                        iImageIndex = 17;
                    else if (strFolder.ToLower().Trim().Contains("notes"))
                        iImageIndex = 13;
                    else if (strFolder.ToLower().Trim().Contains("tasks"))
                        iImageIndex = 18;
                    
                    
                    TreeNode folderNode = null;
                    // At the top level only (iCount 0), a segment containing the bracketed parent
                    // folder name maps onto parentNode itself instead of becoming a child of it.
                    string strParentLabel = "[" + strParentFolder + "]";
                    if (iCount == 0 && strFolder.ToLower().Trim().Contains(strParentLabel.ToLower()))
                        folderNode = parentNode;
                    else
                    {
                        bool blRename = false;
                        int intIndex = -1;
                        
                        // Searches the existing children for a node with the same name, so
                        // repeated runs update nodes rather than duplicating them.
                        for (intIndex = 0; intIndex < parentNode.Nodes.Count; intIndex++)
                        {
                            string strTreeName = parentNode.Nodes[intIndex].Text;
                            try
                            {
                                // Strips the " (n)" suffix; when there is none, LastIndexOf gives
                                // -1, Substring throws, and the catch leaves the text unchanged,
                                // so "Inbox (12)" becomes "Inbox" and "Inbox" stays "Inbox".
                                strTreeName = strTreeName.Substring(0, strTreeName.LastIndexOf(" ("));
                            }
                            catch
                            {
                            }
                            string strCurrentName = strFolder;
                            try
                            {
                                strCurrentName = strCurrentName.Substring(0, strCurrentName.LastIndexOf(" ("));
                            }
                            catch
                            {
                            }
                            // Matching ignores case as well as the count suffix.
                            if (strTreeName.ToLower() == strCurrentName.ToLower())
                            {
                                // The stripped tree name is compared with the unstripped segment,
                                // so a segment that carries a suffix always triggers a rename,
                                // while a middle segment without one leaves the node's text alone.
                                if (string.Compare(strTreeName, strFolder, true) != 0)
                                {
                                    try
                                    {
                                        // Renaming runs on the UI thread, and any failure is
                                        // ignored so the walk still continues into the found node.
                                        treeViewMail.Invoke(new _RenameTreeNode(this.RenameTreeNode), parentNode.Nodes[intIndex], strFolder, strFullPath);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // intIndex keeps the matching position after the break, and the
                                // else branch below uses it to pick up the existing node.
                                blRename = true;
                                break;
                            }
                        }
                        
                        if (!blRename)
                        {
                            // The node is added on the UI thread, and the new node is read back
                            // from treeNodeInserted. That field must be set by AddTreeNode before Invoke
                            // returns.
                            treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), parentNode, strFolder, iImageIndex, iImageIndex);
                            folderNode = treeNodeInserted;
                            // Only the node for the final segment gets the full path as its Tag;
                            // intermediate nodes created along the way get none, and a node that
                            // was found rather than added keeps its old Tag.
                            if (!blTryAgain)
                                folderNode.Tag = strFullPath;
                        }
                        else folderNode = parentNode.Nodes[intIndex];
                    }
                    // Callers hang a folder's subfolders under treeNodeInserted, so it names the node
                    // this segment ended on, whether found or added.
                    treeNodeInserted = folderNode;
                    
                    if (blTryAgain)
                    {
                        // Drops the segment and one delimiter character, so "Inbox/Work (3)"
                        // leaves "Work (3)".
                        strFolder = strFolPath.Remove(0, iIndex + 1);
                        
                        if (strFolder.Length > 0)
                        {
                            // Raising iCount keeps the parent-label match above limited to the
                            // first segment.
                            iCount++;
                            // The rest of the path is inserted beneath the node just found or
                            // added, and this call then ends because the recursion handled
                            // everything after the segment.
                            InsertTreeFiles(strFolder, ref folderNode, ref iCount, strFullPath, strDelimiter);
                            
                            return;
                        }
                        else
                            blTryAgain = false;
                    }
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Check subfolder--->ref ImapClient,IEWSClient,ExchangeFolderInfoCollection
        /// </summary>
        /// <param name="strFolderName">Folder name--->string</param>
        /// <param name="treeNodesRoot">Tree root node--->TreeNode</param>
        /// <param name="clientImap">ImapClient</param>
        /// <param name="clientExchange">IEWSClient for Exchange server</param>
        /// <param name="exchangeFolderInfoCollection">Exchnage folder information collection</param>
        private void CheckSubFolder(string strFolderName, TreeNode treeNodesRoot, ImapClient clientImap, IEWSClient clientExchange, ExchangeFolderInfoCollection exchangeFolderInfoCollection)
        {
            try
            {
                // These list indices take the Exchange branch, where strFolderName is not read;
                // every other index takes the IMAP branch, which does not read
                // exchangeFolderInfoCollection.
                if (iListViewSelectedIndex == 5 || iListViewSelectedIndex == 6 || iListViewSelectedIndex == 41
                    || iListViewSelectedIndex == 74 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)
                {
                    foreach (var exchangeFolderInfo in exchangeFolderInfoCollection)
                    {
                        try
                        {
                            // The stop flag is checked once per folder, so a stop takes effect
                            // between folders, including inside nested recursive calls.
                            if (blStopButton)
                            {
                                break;
                            }
                            int iCount = 0;
                            // The node text is the display name with its total count, and the Tag
                            // becomes the folder Uri. With an empty delimiter, InsertTreeFiles
                            // falls back to splitting on backslash or slash, so a display name
                            // containing one becomes nested nodes.
                            string strFolderNameExchange = exchangeFolderInfo.DisplayName + " (" + exchangeFolderInfo.TotalCount + ")";
                            InsertTreeFiles(strFolderNameExchange, ref treeNodesRoot, ref iCount, exchangeFolderInfo.Uri, "");
                            
                            // Subfolders are listed and inserted depth-first, one server call per
                            // folder; an exception in this step loses only this folder's subtree.
                            ExchangeFolderInfoCollection subFolders = clientExchange.ListSubFolders(exchangeFolderInfo);
                            // Subfolders hang under the folder's node, which InsertTreeFiles
                            // leaves in treeNodeInserted whether it added the node or found an
                            // existing one.
                            CheckSubFolder(string.Empty, treeNodeInserted, clientImap, clientExchange, subFolders);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    ImapFolderInfo imapFolder = null;
                    // Lists the IMAP folders under strFolderName, and each listed folder is then
                    // recursed into by its own name.
                    ImapFolderInfoCollection imapFolderInfoCollection = clientImap.ListFolders(strFolderName, true);
                    foreach (ImapFolderInfo imapFolderInfo in imapFolderInfoCollection)
                    {
                        try
                        {
                            if (blStopButton)
                            {
                                break;
                            }
                            int iCount = 0;
                            imapFolder = null;
                            try
                            {
                                // The folder is fetched separately to read its message count; if
                                // that fails, the node shows a count of 0 and uses the listed
                                // name.
                                imapFolder = clientImap.GetFolderInfo(imapFolderInfo.Name);
                            }
                            catch
                            {
                            }
                            string strFolder = string.Empty;
                            if (imapFolder == null)
                                strFolder = imapFolderInfo.Name + " (" + "0" + ")";
                            else
                                strFolder = imapFolder.Name + " (" + imapFolder.TotalMessageCount + ")";
                            // The Tag keeps the full server name with the count, while the
                            // displayed text has every "INBOX." removed.
                            string strFullPath = strFolder;
                            strFolder = strFolder.Replace("INBOX.", "");
                            // The server's own delimiter splits hierarchical names into nested
                            // nodes under treeNodesRoot. The recursion below passes treeNodesRoot
                            // rather than the new node, so nesting comes from the full names
                            // alone.
                            InsertTreeFiles(strFolder, ref treeNodesRoot, ref iCount, strFullPath, clientImap.Delimiter);
                            
                            CheckSubFolder(imapFolderInfo.Name, treeNodesRoot, clientImap, clientExchange, null);
                            
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Void function for fill using POP3
        /// </summary>
        public void FillTreeUsingOtherMethodsUsingPOP3()
        {
            // Nothing happens unless iReadingMethod is 1.
            if (iReadingMethod == 1)
            {
                try
                {
                    MailBee.Pop3Mail.Pop3 otherPop = new MailBee.Pop3Mail.Pop3();
                    // A non-numeric proxy port makes Convert.ToInt32 throw, and the outer catch
                    // then ends the method with no tree built.
                    if (checkBoxProxy.Checked)
                    {
                        otherPop.Proxy.Name = strProxyAddress;
                        otherPop.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                        otherPop.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                    }
                    // Connect and Login report failure by returning false, in which case the
                    // method adds nothing and shows no message.
                    if (otherPop.Connect(strSourceIMAP, iPortNoSource))
                    {
                        if (otherPop.Login(strMailUserName, strMailPassword))
                        {
                            try
                            {
                                TreeNode targetFolderNode = null;
                                // A top-level node keyed by the machine name is reused if present;
                                // otherwise one is added with image 24 and read back from
                                // treeNodeInserted.
                                if (!treeViewMail.Nodes.ContainsKey(Environment.MachineName))
                                {
                                    treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), null, Environment.MachineName, 24, 24);
                                    targetFolderNode = treeNodeInserted;
                                }
                                else
                                    targetFolderNode = treeViewMail.Nodes[Environment.MachineName];

                                // A node for strParentFolder is added under that root on each run,
                                // with image 0 and Tag strParentFolder.
                                treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), targetFolderNode, strParentFolder, 0, 0);
                                targetFolderNode = treeNodeInserted;
                                targetFolderNode.Tag = strParentFolder;

                                targetFolderNode = treeNodeInserted;
                                targetFolderNode.Tag = strParentFolder;
                                try
                                {
                                    int iCount = 0;
                                    int intMessageCount = 0;
                                    try
                                    {
                                        // If the count cannot be read, the inbox is still listed
                                        // with a count of 0.
                                        intMessageCount = otherPop.InboxMessageCount;
                                    }
                                    catch
                                    {
                                    }
                                    // A POP3 session exposes a single inbox, so the tree gets one
                                    // "Inbox (n)" node under the parent folder node.
                                    string strFolder = "Inbox" + " (" + intMessageCount + ")";
                                    string strFullPath = strFolder;
                                    strFolder = strFolder.Replace("INBOX.", "");
                                    InsertTreeFiles(strFolder, ref targetFolderNode, ref iCount, strFullPath, "");
                                }
                                catch { }
                                // ResetAll runs after the connection closes, but only when batch
                                // mode is off.
                                otherPop.Disconnect();

                                if (!checkBoxBatchMode.Checked)
                                    ResetAll();
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
        }
        
        /// <summary>
        /// Void function for fill using other methods
        /// </summary>
        public void FillTreeUsingOtherMethods()
        {
            // Nothing happens unless iReadingMethod is 1; proxy, connect and login failures end
            // the method the same way as in the POP3 version.
            if (iReadingMethod == 1)
            {
                try
                {
                    MailBee.ImapMail.Imap otherImap = new MailBee.ImapMail.Imap();
                    if (checkBoxProxy.Checked)
                    {
                        otherImap.Proxy.Name = strProxyAddress;
                        otherImap.Proxy.Port = Convert.ToInt32(strProxyPortNo);
                        otherImap.Proxy.Protocol = MailBee.Proxy.ProxyProtocol.Http;
                    }
                    if (otherImap.Connect(strSourceIMAP, iPortNoSource))
                    {
                        if (otherImap.Login(strMailUserName, strMailPassword))
                        {
                            try
                            {
                                TreeNode targetFolderNode = null;
                                if (!treeViewMail.Nodes.ContainsKey(Environment.MachineName))
                                {
                                    treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), null, Environment.MachineName, 24, 24);
                                    targetFolderNode = treeNodeInserted;
                                }
                                else
                                    targetFolderNode = treeViewMail.Nodes[Environment.MachineName];

                                treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), targetFolderNode, strParentFolder, 0, 0);
                                targetFolderNode = treeNodeInserted;
                                targetFolderNode.Tag = strParentFolder;

                                targetFolderNode = treeNodeInserted;
                                targetFolderNode.Tag = strParentFolder;
                                // Fetches the complete folder list in one call and inserts each
                                // folder under the parent folder node built above.
                                MailBee.ImapMail.FolderCollection folderCollection = otherImap.DownloadFolders();

                                foreach (MailBee.ImapMail.Folder folder in folderCollection)
                                {
                                    try
                                    {
                                        if (blStopButton)
                                        {
                                            break;
                                        }
                                        int iCount = 0;
                                        int intMessageCount = 0;
                                        try
                                        {
                                            // Each folder is selected in turn just to read its
                                            // message count, so the session ends with the last
                                            // folder selected; a failed select leaves the count at
                                            // 0.
                                            if (otherImap.SelectFolder(folder.Name))
                                                intMessageCount = otherImap.MessageCount;
                                        }
                                        catch (Exception) { }
                                        string strFolder = folder.Name + " (" + intMessageCount + ")";
                                        string strFullPath = strFolder;
                                        strFolder = strFolder.Replace("INBOX.", "");
                                        // The folder's own delimiter splits hierarchical names
                                        // into nested nodes.
                                        InsertTreeFiles(strFolder, ref targetFolderNode, ref iCount, strFullPath, folder.Delimiter);
                                    }
                                    catch { }
                                }
                                try
                                {
                                    // Disconnect errors are ignored, so ResetAll still runs when
                                    // batch mode is off.
                                    otherImap.Disconnect();
                                }
                                catch { }
                                if (!checkBoxBatchMode.Checked)
                                    ResetAll();
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
        }
    }
}
