/*
 * Fills the wizard's mail folder tree for one source, choosing a branch by iListViewSelectedIndex.
 * The branches are Exchange or Office 365/Hotmail through an Aspose EWS client (optionally
 * impersonating each selected account in turn), IMAP through Chilkat, POP3 through Aspose, or IMAP
 * through Aspose for every other index. Each branch connects, adds a root node, then walks the
 * folders: it adds each one with InsertTreeFiles under the current parent and descends with
 * CheckSubFolder. Folder loops check blStopButton before each folder and stop once it is set. The
 * EWS branches also store calendar, contact and task item lists in shared fields; most paths end
 * with ResetAll, and errors are shown in message boxes rather than thrown.
 */
using System;
using System.Windows.Forms;

using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;

using Chilkat;
using Exception = System.Exception;


namespace QuadeRio
{
    public partial class Wizard : System.Windows.Forms.Form
    {
		/// <summary>
		/// Builds the folder tree for the selected source, each node showing a folder name and its
		/// message count. Tree nodes are added through treeViewMail.Invoke(AddTreeNode), and the new node
		/// is read back from treeNodeInserted. That field must be read right after each Add call,
		/// before the next one overwrites it.
		/// </summary>
		public void FillTree()
		{
			// The same EWS code serves all three indices. Impersonation mode is chosen here by the
			// checkbox alone, whereas the Office 365 branch below also requires index 5.
			if (iListViewSelectedIndex == 41 || iListViewSelectedIndex == 75 || iListViewSelectedIndex == 90)	// Exchange Server
			{
				try
				{
					// Impersonation mode: one client, logged in with the admin credentials, is
					// reused for every account in strAccountsSelected. Each account gets its own
					// child node under a machine-name root.
					if (checkBoxOffice365Impersonation.Checked)	// office365 admin
					{
						IEWSClient client = null;
						client = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
						// AddTreeNode with a null parent adds a root node; the two numbers are passed as
						// the image arguments.
						treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
						TreeNode treeNodeAccount = treeNodeInserted;
						// The account loop itself has no blStopButton check. After a stop, each
						// remaining account still gets its node and its mailbox calls, while its
						// folder loops break on their first iteration.
						for (int i = 0; i < strAccountsSelected.Count; i++)
						{
							try
							{
								treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { treeNodeAccount, strAccountsSelected[i], 25, 25 });
								TreeNode treeNodeAccountMail = treeNodeInserted;
								// The Tag carries the account address, the same string that is
								// passed to ImpersonateUser and GetMailboxInfo below.
								treeNodeAccountMail.Tag = strAccountsSelected[i];
								// A failed impersonation is passed on, so the client never reads
								// the previous account's mailbox for this one: the per-account
								// catch below reports it and moves on to the next account.
								try
								{
									client.ImpersonateUser(ItemChoice.SmtpAddress, strAccountsSelected[i]);
								}
								catch (Exception)
								{
									throw;
								}
								// The mailbox info is read for the address after impersonating. If
								// this throws, the per-account catch reports the account and the
								// loop moves on to the next one.
								ExchangeMailboxInfo mailboxInfo = client.GetMailboxInfo(strAccountsSelected[i]);
								// Each item listing has its own empty catch, so a mailbox whose
								// calendar, contacts or tasks cannot be listed still gets its
								// folder tree, and the field keeps whatever it held before. The
								// three fields are shared, so after the loop they hold the lists
								// of the last account whose listing succeeded.
								try
								{
									uriCalendarList = client.ListItems(mailboxInfo.CalendarUri);
								}
								catch
								{
								}
								try
								{
									uriContactsList = client.ListItems(mailboxInfo.ContactsUri);
								}
								catch
								{
								}
								try
								{
									uriTaskList = client.ListItems(mailboxInfo.TasksUri);
								}
								catch
								{
								}
								// Only the root's direct children are listed here; deeper levels
								// come from CheckSubFolder. A failure to read the root skips
								// straight to the archive section.
								string uri = mailboxInfo.RootUri;
								try
								{
									ExchangeFolderInfo folderInfo = client.GetFolderInfo(uri);
									ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo);
									foreach (ExchangeFolderInfo subFolder in subFolders)
									{
										try
										{
											if (blStopButton == true)
												break;
											// position starts at zero for every top-level folder
											// and is passed by reference to InsertTreeFiles.
											int position = 0;
											// Node text is the display name plus the total item
											// count, e.g. DisplayName "Inbox" with TotalCount 42
											// gives "Inbox (42)".
											string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
											InsertTreeFiles(strDisplayName, ref treeNodeAccountMail, ref position, subFolder.Uri, "");

											ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subFolder);
											// CheckSubFolder receives treeNodeInserted as it
											// stands after InsertTreeFiles returns, together with
											// the child folders already listed. The string and
											// IMAP client arguments are empty and null because
											// this is the EWS path. A failure here skips only this
											// folder's children.
											CheckSubFolder(string.Empty, treeNodeInserted, null, client, childFolders);
										}
										catch (Exception)
										{

										}
									}
								}
								catch (Exception)
								{

								}

								#region Archive Folders
								// The archive root is requested by its EWS well-known folder name,
								// not by a URI from the mailbox info. Both lookups run before the
								// "Personal Archive" node is added, so a mailbox whose archive
								// cannot be read gets no archive node at all.
								uri = "archivemsgfolderroot";
								try
								{
									ExchangeFolderInfo folderInfo = client.GetFolderInfo(uri);
									ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo);
									treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { treeNodeAccountMail, "Personal Archive", 6, 6 });
									// From here the local parent points at the archive node, so
									// archive folders nest under it and not beside the mailbox's
									// own folders. The variable is declared per account, so the
									// next account starts again from its own node.
									treeNodeAccountMail = treeNodeInserted;
									treeNodeAccountMail.Tag = "Personal Archive";

									foreach (ExchangeFolderInfo subFolder in subFolders)
									{
										try
										{
											if (blStopButton == true)
												break;
											int position = 0;
											string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
											InsertTreeFiles(strDisplayName, ref treeNodeAccountMail, ref position, subFolder.Uri, "");

											ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subFolder);
											CheckSubFolder(string.Empty, treeNodeInserted, null, client, childFolders);
										}
										catch (Exception)
										{

										}
									}
								}
								catch (Exception)
								{

								}
								#endregion
							}
							catch (Exception ee)
							{
								System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
								// The message names the account and puts the exception text on a
								// second line, followed by a period.
								string strMessage = "Some Error encountered during mail folder enumeration for " + strAccountsSelected[i] + " user." + "\r\n" + ee.Message + ".";
								System.Windows.Forms.MessageBox.Show(strMessage, strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
							}
						}
						// ResetAll runs once, after every account is done. The return skips the
						// single-mailbox code below, and a failing Dispose is ignored.
						ResetAll();
						try
						{
							client.Dispose();
						}
						catch
						{
						}
						return;
					}
					// Single-mailbox mode: the client reads the mailbox of the credentials it
					// logged in with. A failure to create the client or read the mailbox info
					// falls outside the inner try and is reported by the outermost catch.
					IEWSClient clientExchange = EWSClient.GetEWSClient(strExchangeURIName, strMailUserName, strMailPassword, strExchangeDomainName);
					ExchangeMailboxInfo mailboxInfoExchange = clientExchange.GetMailboxInfo();
					try
					{
						treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, "ExchangeServer", 0, 0 });
						TreeNode treeNodeExchangeServer = treeNodeInserted;
						treeNodeExchangeServer.Tag = "ExchangeServer";
						try
						{
							uriCalendarList = clientExchange.ListItems(mailboxInfoExchange.CalendarUri);
						}
						catch
						{
						}
						try
						{
							uriContactsList = clientExchange.ListItems(mailboxInfoExchange.ContactsUri);
						}
						catch
						{
						}
						try
						{
							uriTaskList = clientExchange.ListItems(mailboxInfoExchange.TasksUri);
						}
						catch
						{
						}
						string uri = mailboxInfoExchange.RootUri;
						try
						{
							ExchangeFolderInfo folderInfo = clientExchange.GetFolderInfo(uri);
							ExchangeFolderInfoCollection subFolders = clientExchange.ListSubFolders(folderInfo);
							foreach (ExchangeFolderInfo subFolder in subFolders)
							{
								try
								{
									if (blStopButton == true)
										break;
									int position = 0;
									string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
									InsertTreeFiles(strDisplayName, ref treeNodeExchangeServer, ref position, subFolder.Uri, "");

									ExchangeFolderInfoCollection childFolders = clientExchange.ListSubFolders(subFolder);
									CheckSubFolder(string.Empty, treeNodeInserted, null, clientExchange, childFolders);

								}
								catch (Exception)
								{

								}
							}
						}
						catch (Exception)
						{

						}

						#region Archive Folders
						uri = "archivemsgfolderroot";
						try
						{
							ExchangeFolderInfo folderInfo = clientExchange.GetFolderInfo(uri);
							ExchangeFolderInfoCollection subFolders = clientExchange.ListSubFolders(folderInfo);

							// As in the impersonation path, the parent variable is switched to the
							// archive node, so the archive's folders go one level below the
							// mailbox root.
							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { treeNodeExchangeServer, "Personal Archive", 6, 6 });
							treeNodeExchangeServer = treeNodeInserted;
							treeNodeExchangeServer.Tag = "Personal Archive";

							foreach (ExchangeFolderInfo subFolder in subFolders)
							{
								try
								{
									if (blStopButton == true)
										break;
									int position = 0;
									string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
									InsertTreeFiles(strDisplayName, ref treeNodeExchangeServer, ref position, subFolder.Uri, "");

									ExchangeFolderInfoCollection childFolders = clientExchange.ListSubFolders(subFolder);
									CheckSubFolder(string.Empty, treeNodeInserted, null, clientExchange, childFolders);
								}
								catch (Exception)
								{

								}
							}
						}
						catch (Exception)
						{

						}
						#endregion

						// ResetAll runs on both the success path and the error path; the client is
						// disposed afterwards either way.
						ResetAll();
					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
						System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
						ResetAll();
					}
					try
					{
						clientExchange.Dispose();
					}
					catch
					{
					}
				}
				catch
				{
					// Reached mainly when creating the client or reading the mailbox info throws,
					// since the later steps have their own catches.
					System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
					System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
					ResetAll();
				}
			}
			else if (iListViewSelectedIndex == 5 || iListViewSelectedIndex == 6 || iListViewSelectedIndex == 74) //Office365 or Hotmail
			{
				try
				{
					// Impersonation here needs both index 5 and the checkbox. Indices 6 and 74
					// always take the single-mailbox path below, even when the box is ticked.
					if (iListViewSelectedIndex == 5 && checkBoxOffice365Impersonation.Checked)// office 365 admin
					{
						IEWSClient client = null;

						// Unlike the Exchange branch, the impersonating client is built from
						// credentialsSource rather than from a user name and password.
						client = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);

						treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
						TreeNode treeNodeAccount = treeNodeInserted;
						for (int i = 0; i < strAccountsSelected.Count; i++)
						{
							try
							{
								treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { treeNodeAccount, strAccountsSelected[i], 25, 25 });
								TreeNode treeNodeAccountMail = treeNodeInserted;
								treeNodeAccountMail.Tag = strAccountsSelected[i];
								try
								{
									client.ImpersonateUser(ItemChoice.SmtpAddress, strAccountsSelected[i]);
								}
								catch (Exception)
								{
									throw;
								}
								ExchangeMailboxInfo mailboxInfo = client.GetMailboxInfo(strAccountsSelected[i]);
								try
								{
									uriCalendarList = client.ListItems(mailboxInfo.CalendarUri);
								}
								catch
								{
								}
								try
								{
									uriContactsList = client.ListItems(mailboxInfo.ContactsUri);
								}
								catch
								{
								}
								try
								{
									uriTaskList = client.ListItems(mailboxInfo.TasksUri);
								}
								catch
								{
								}
								string uri = mailboxInfo.RootUri;
								try
								{
									ExchangeFolderInfo folderInfo = client.GetFolderInfo(uri);
									ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo);
									foreach (ExchangeFolderInfo subFolder in subFolders)
									{
										try
										{
											if (blStopButton == true)
												break;
											int position = 0;
											string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
											InsertTreeFiles(strDisplayName, ref treeNodeAccountMail, ref position, subFolder.Uri, "");

											ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subFolder);
											CheckSubFolder(string.Empty, treeNodeInserted, null, client, childFolders);
										}
										catch (Exception)
										{

										}
									}
								}
								catch (Exception)
								{

								}

								#region Archive Folders
								uri = "archivemsgfolderroot";
								try
								{
									ExchangeFolderInfo folderInfo = client.GetFolderInfo(uri);
									ExchangeFolderInfoCollection subFolders = client.ListSubFolders(folderInfo);
									treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { treeNodeAccountMail, "Personal Archive", 6, 6 });
									treeNodeAccountMail = treeNodeInserted;
									treeNodeAccountMail.Tag = "Personal Archive";

									foreach (ExchangeFolderInfo subFolder in subFolders)
									{
										try
										{
											if (blStopButton == true)
												break;
											int position = 0;
											string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
											InsertTreeFiles(strDisplayName, ref treeNodeAccountMail, ref position, subFolder.Uri, "");

											ExchangeFolderInfoCollection childFolders = client.ListSubFolders(subFolder);
											CheckSubFolder(string.Empty, treeNodeInserted, null, client, childFolders);
										}
										catch (Exception)
										{

										}
									}
								}
								catch (Exception)
								{

								}
								#endregion
							}
							catch (Exception ee)
							{
								System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
								string strMessage = "Some Error encountered during mail folder enumeration for " + strAccountsSelected[i] + " user." + "\r\n" + ee.Message + ".";
								System.Windows.Forms.MessageBox.Show(strMessage, strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
							}
						}
						ResetAll();
						try
						{
							client.Dispose();
						}
						catch
						{
						}
						return;
					}
					IEWSClient clientOffice365 = null;

					// credentialsSource takes priority; the user name and password are used only
					// when it is null.
					if (credentialsSource != null)
						clientOffice365 = EWSClient.GetEWSClient(strOffice365URIName, credentialsSource);
					else
						clientOffice365 = EWSClient.GetEWSClient(strOffice365URIName, strMailUserName, strMailPassword);

					ExchangeMailboxInfo mailboxInfoOffice365 = clientOffice365.GetMailboxInfo();

					try
					{
						TreeNode treeNodeofOffice365 = null;

						// Root text and Tag depend on the index: 74 gives "Hotmail", while 5 and 6
						// give "Office365".
						if (iListViewSelectedIndex == 74)
						{
							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, "Hotmail", 0, 0 });
							treeNodeofOffice365 = treeNodeInserted;
							treeNodeofOffice365.Tag = "Hotmail";

						}
						else
						{
							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, "Office365", 0, 0 });
							treeNodeofOffice365 = treeNodeInserted;
							treeNodeofOffice365.Tag = "Office365";
						}
						try
						{
							uriCalendarList = clientOffice365.ListItems(mailboxInfoOffice365.CalendarUri);
						}
						catch
						{
						}
						try
						{
							uriContactsList = clientOffice365.ListItems(mailboxInfoOffice365.ContactsUri);
						}
						catch
						{
						}
						try
						{
							uriTaskList = clientOffice365.ListItems(mailboxInfoOffice365.TasksUri);
						}
						catch
						{
						}
						string uri = mailboxInfoOffice365.RootUri;
						try
						{

							ExchangeFolderInfo folderInfo = clientOffice365.GetFolderInfo(uri);
							ExchangeFolderInfoCollection subFolders = clientOffice365.ListSubFolders(folderInfo);
							foreach (ExchangeFolderInfo subFolder in subFolders)
							{
								try
								{
									if (blStopButton == true)
										break;
									int position = 0;
									string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
									InsertTreeFiles(strDisplayName, ref treeNodeofOffice365, ref position, subFolder.Uri, "");

									ExchangeFolderInfoCollection childFolders = clientOffice365.ListSubFolders(subFolder);
									CheckSubFolder(string.Empty, treeNodeInserted, null, clientOffice365, childFolders);

								}
								catch (Exception)
								{

								}
							}
						}
						catch (Exception)
						{

						}

						#region Archive Folders
						uri = "archivemsgfolderroot";
						try
						{
							ExchangeFolderInfo folderInfo = clientOffice365.GetFolderInfo(uri);
							ExchangeFolderInfoCollection subFolders = clientOffice365.ListSubFolders(folderInfo);

							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { treeNodeofOffice365, "Personal Archive", 6, 6 });
							treeNodeofOffice365 = treeNodeInserted;
							treeNodeofOffice365.Tag = "Personal Archive";

							foreach (ExchangeFolderInfo subFolder in subFolders)
							{
								try
								{
									if (blStopButton == true)
										break;
									int position = 0;
									string strDisplayName = subFolder.DisplayName + " (" + subFolder.TotalCount + ")";
									InsertTreeFiles(strDisplayName, ref treeNodeofOffice365, ref position, subFolder.Uri, "");

									ExchangeFolderInfoCollection childFolders = clientOffice365.ListSubFolders(subFolder);
									CheckSubFolder(string.Empty, treeNodeInserted, null, clientOffice365, childFolders);
								}
								catch (Exception)
								{

								}
							}
						}
						catch (Exception)
						{

						}
						#endregion

						ResetAll();
					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
						System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
						ResetAll();
					}
					try
					{
						clientOffice365.Dispose();
					}
					catch
					{
					}
				}
				catch
				{
					System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
					System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
					ResetAll();
				}
			}
			#region Chilkat IMAP
			else if (iListViewSelectedIndex == 19)
			{
				try
				{
					// The shared Chilkat client is disconnected first, so Connect starts from a
					// closed session even if an earlier call left it connected. A failure there is
					// ignored.
					clientImapChilkat.Disconnect();
				}
				catch
				{
				}
				try
				{
					bool blConnected = clientImapChilkat.Connect(strDomainName);

					// blLoggedIn starts true so that, when Connect fails, the check below fails on
					// blConnected alone without a Login attempt.
					bool blLoggedIn = true;

					if (blConnected == true)
						blLoggedIn = clientImapChilkat.Login(strMailUserName, strMailPassword);

					// A failed connect or login shows a Stop message, disconnects and returns
					// without calling ResetAll.
					if (blConnected != true || blLoggedIn != true)
					{
						System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
						System.Windows.Forms.MessageBox.Show("Unable to connect. Check your internet connection.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Stop);
						try
						{
							clientImapChilkat.Disconnect();
						}
						catch
						{
						}
						return;
					}
					try
					{
						TreeNode InfoNode = null;
						// ContainsKey looks up node keys, not node text. When a machine-name key
						// is already present, that node is reused and no second root is added.
						if (treeViewMail.Nodes.ContainsKey(System.Environment.MachineName) == false)
						{
							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
							InfoNode = treeNodeInserted;
						}
						else
							InfoNode = treeViewMail.Nodes[System.Environment.MachineName];

						// strParentFolder becomes the account node under the machine node, and
						// InfoNode moves to it, so every mailbox node goes beneath this account
						// node.
						treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { InfoNode, strParentFolder, 0, 0 });
						InfoNode = treeNodeInserted;
						InfoNode.Tag = strParentFolder;

						// An empty reference with the * wildcard lists mailboxes at every depth in
						// one call, so this branch needs no CheckSubFolder pass.
						Mailboxes mboxes = clientImapChilkat.ListMailboxes(string.Empty, "*");
						// SeparatorChar is the server's hierarchy delimiter, held as a string;
						// each of its characters is used as a split character.
						char[] sep = clientImapChilkat.SeparatorChar.ToCharArray();
						for (int i = 0; i < mboxes.Count; i++)
						{
							try
							{
								if (blStopButton == true)
									break;

								// The split and rejoin turn the server delimiter into "/": with
								// "." as delimiter, "INBOX.Work.Old" becomes "INBOX/Work/Old". A
								// name with no delimiter stays as it is.
								var nameParts = mboxes.GetName(i).Split(sep);

								string strMailboxName = nameParts[0];
								for (int j = 1; j < nameParts.Length; j++)
									strMailboxName = strMailboxName + "/" + nameParts[j];

								// The rejoined name is the one selected, and a mailbox that cannot
								// be selected gets no node. Selecting first is what makes
								// NumMessages report this mailbox's count.
								if (clientImapChilkat.SelectMailbox(strMailboxName) == true)
								{
									int messageCount = clientImapChilkat.NumMessages;

									string strDetail = strMailboxName + " (" + messageCount + ")";
									
									int position = 0;
									// The same "name (count)" string is passed as both the node
									// text and the path argument, with the server delimiter as the
									// last argument.
									InsertTreeFiles(strDetail, ref InfoNode, ref position, strDetail, clientImapChilkat.SeparatorChar);
								}
							}
							catch
							{
							}
						}

						// In batch mode ResetAll is left out on success, while the error path
						// below still calls it.
						if (checkBoxBatchMode.Checked == false)
							ResetAll();

					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
						System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
						ResetAll();
					}

				}
				catch
				{
				}
			}
			#endregion
			else if (blIMAPProduct == true && ProductRegistryValue == "POP3BkpWizard")
			{
				// A reading method of 1 hands the whole job to FillTreeUsingOtherMethodsUsingPOP3
				// and returns at once.
				if (iReadingMethod == 1)
				{
					FillTreeUsingOtherMethodsUsingPOP3();
					return;
				}

				try
				{
					// POP3 has no folder hierarchy, so this branch adds a single Inbox node that
					// carries the mailbox's message count.
					Pop3Client client = new Pop3Client(strSourceIMAP, iPortNoSource, strMailUserName, strMailPassword);

					if (checkBoxProxy.Checked)
					{
						client.SecurityOptions = SecurityOptions.Auto;
						// SecurityOptions.Auto is set only together with the proxy.
						// Convert.ToInt32 throws on a non-numeric port, which lands in the outer
						// catch and its message box.
						SocksProxy proxy = new SocksProxy(strProxyAddress, System.Convert.ToInt32(strProxyPortNo));
						client.Proxy = proxy;
					}

					try
					{
						TreeNode InfoNode = null;
						if (treeViewMail.Nodes.ContainsKey(System.Environment.MachineName) == false)
						{
							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
							InfoNode = treeNodeInserted;
						}
						else
							InfoNode = treeViewMail.Nodes[System.Environment.MachineName];

						treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { InfoNode, strParentFolder, 0, 0 });
						InfoNode = treeNodeInserted;
						InfoNode.Tag = strParentFolder;
						string strFolder = "[" + strParentFolder + "]";

						try
						{
							int position = 0;
							// If GetMailboxInfo fails, the account node is left with no Inbox
							// child and no message is shown.
							Pop3MailboxInfo info = client.GetMailboxInfo();

							// For example, 17 messages give "Inbox (17)".
							string strDetail = "Inbox" + " (" + info.MessageCount + ")";
							string strDisplayDetail = strDetail;
							strDetail = strDetail.Replace("INBOX.", "");
							InsertTreeFiles(strDetail, ref InfoNode, ref position, strDisplayDetail, "");
						}
						catch (Exception)
						{

						}

						if (checkBoxBatchMode.Checked == false)
							ResetAll();
					}
					catch (Exception)
					{
						System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
						System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
						ResetAll();
					}

					try
					{
						client.Dispose();
					}
					catch
					{
					}
				}
				catch
				{
					System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
					System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
					ResetAll();
				}
			}
			else
			{
				// A reading method of 1 goes to FillTreeUsingOtherMethods and returns; every other
				// value uses the Aspose IMAP client below.
				if (iReadingMethod == 1)
				{
					FillTreeUsingOtherMethods();
					return;
				}

				try
				{
					ImapClient client = new ImapClient(strSourceIMAP, iPortNoSource, strMailUserName, strMailPassword);

					if (checkBoxProxy.Checked)
					{
						client.SecurityOptions = SecurityOptions.Auto;
						SocksProxy proxy = new SocksProxy(strProxyAddress, System.Convert.ToInt32(strProxyPortNo));
						client.Proxy = proxy;
					}

					ImapFolderInfo folderInfo = null;
					try
					{
						TreeNode InfoNode = null;
						if (treeViewMail.Nodes.ContainsKey(System.Environment.MachineName) == false)
						{
							treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { null, System.Environment.MachineName, 24, 24 });
							InfoNode = treeNodeInserted;
						}
						else
							InfoNode = treeViewMail.Nodes[System.Environment.MachineName];

						treeViewMail.Invoke(new _AddTreeNode(AddTreeNode), new object[] { InfoNode, strParentFolder, 0, 0 });
						InfoNode = treeNodeInserted;
						InfoNode.Tag = strParentFolder;

						string strFolder = "[" + strParentFolder + "]";
						// The first pass lists folders under the bracketed parent name, and the
						// second pass below lists folders with no parent argument. Both passes add
						// their nodes under the same account node.
						ImapFolderInfoCollection folders = client.ListFolders(strFolder, true);

						foreach (ImapFolderInfo folder in folders)
						{
							try
							{
								if (blStopButton == true)
									break;

								int position = 0;
								// folderInfo is cleared for each folder, so a failed lookup cannot
								// reuse the previous folder's info.
								folderInfo = null;

								try
								{
									folderInfo = client.GetFolderInfo(folder.Name);
								}
								catch
								{
								}
								string strDetail = string.Empty;
								// When the info lookup fails, the folder still gets a node, named
								// from the list entry with a count of 0.
								if (folderInfo == null)
									strDetail = folder.Name + " (" + 0 + ")";
								else
									strDetail = folderInfo.Name + " (" + folderInfo.TotalMessageCount + ")";

								string strDisplayDetail = strDetail;
								// The "INBOX." prefix is stripped only from the node text, while
								// strDisplayDetail keeps the full string. For example, "INBOX.Sent
								// (12)" is shown as "Sent (12)", and the fourth argument still
								// carries "INBOX.Sent (12)".
								strDetail = strDetail.Replace("INBOX.", "");
								InsertTreeFiles(strDetail, ref InfoNode, ref position, strDisplayDetail, client.Delimiter);
								// Unlike the EWS branches, CheckSubFolder gets the account node
								// InfoNode and the folder's full name, together with the IMAP
								// client and null EWS arguments.
								CheckSubFolder(folder.Name, InfoNode, client, null, null);
							}
							catch
							{
							}
						}

						ImapFolderInfoCollection foldersNoParent = client.ListFolders(true);

						foreach (ImapFolderInfo folder in foldersNoParent)
						{
							try
							{
								if (blStopButton == true)
									break;

								int position = 0;
								folderInfo = null;
								try
								{
									folderInfo = client.GetFolderInfo(folder.Name);
								}
								catch
								{
								}
								string strDetail = string.Empty;
								if (folderInfo == null)
									strDetail = folder.Name + " (" + 0 + ")";
								else
									strDetail = folderInfo.Name + " (" + folderInfo.TotalMessageCount + ")";

								string strDisplayDetail = strDetail;
								strDetail = strDetail.Replace("INBOX.", "");
								InsertTreeFiles(strDetail, ref InfoNode, ref position, strDisplayDetail, client.Delimiter);
								CheckSubFolder(folder.Name, InfoNode, client, null, null);
							}
							catch
							{
							}
						}

						if (checkBoxBatchMode.Checked == false)
							ResetAll();
					}
					catch
					{
						System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
						System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
						ResetAll();
					}

					try
					{
						client.Dispose();
					}
					catch
					{
					}
				}
				catch
				{
					// Reached chiefly when creating the client or setting up the proxy throws.
					System.Windows.Forms.MessageBoxButtons buttons = MessageBoxButtons.OK;
					System.Windows.Forms.MessageBox.Show("Some Error encountered during mail folder enumeration. Try again or contact Support.", strMessageBoxCaption, buttons, System.Windows.Forms.MessageBoxIcon.Warning);
					ResetAll();
				}
			}
		}
    }
}
