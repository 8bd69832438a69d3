/*
 * Turns integer status codes from background work into changes on the wizard form, re-running each
 * call on the UI thread through Invoke when it arrives from another thread. MessageStatusConnect
 * reacts to the sign-in result: it builds strAccountsSelected, unlocks the next tab pages and
 * starts backgroundSourceWorker. MessageStatusUsers later fills the source-to-target mapping grid
 * from that same list. The other status methods only set progress bar and label text. Shared form
 * state, above all checkBoxBatchMode and checkBoxProxy, shifts every tab index by one per checked
 * box. The file also loads library licenses and handles resize, exit, export and tree drawing.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using QuadeRio;

using System.Security.Policy;
using System.Drawing.Text;

namespace QuadeRio
{
	public partial class Wizard : Form
	{
		/// <summary>
		/// Status callback for the sign-in step, marshalled to the UI thread. iStatus 0 means
		/// connecting, 1 means login succeeded, -1 means the credentials failed and -2 means a
		/// retry is in progress.
		/// </summary>
		private void MessageStatusConnect(int iStatus)
		{
			try
			{
				// From a worker thread the same call is re-posted to the UI thread with Invoke,
				// which blocks until that run ends; only the else branch touches controls.
				if (ProgressText.InvokeRequired)
				{
					//Using Multithreader to show the message
					_MessageStatusConnect dCallBack = new _MessageStatusConnect(MessageStatusConnect);
					object[] oParam = { iStatus };
					this.Invoke(dCallBack, oParam);
				}
				else
				{
					if (iStatus == 0)
					{
						ProgressText.Visible = true;
						ProgressText.Text = "Connecting. Please wait...";
					}
					else
					{
						if (iStatus == 1)
						{
							// For this one product value, an iAutoSwitchingGodaddy setting of 1
							// moves the source list to its second entry after login.
							if ((blIMAPProduct) && ProductRegistryValue == "GodaddyBkpWizard")
							{
								if (iAutoSwitchingGodaddy == 1)
									objectListViewSource.SelectedIndex = 1;
							}

							buttonNext.Enabled = true;
							textBoxEmailId.Enabled = true;
							textBoxPassword.Enabled = true;
							buttonPrevious.Enabled = true;
							checkBoxOffice365Impersonation.Enabled = true;

							// blSuccessAuth is set here and checked again further down, so on this
							// path the tab-unlock and worker-start block always runs.
							blSuccessAuth = true;
							ProgressText.Text = "Login successfull...";

							blSuccess = true;

							// The list is cleared on every successful login so accounts from an
							// earlier sign-in are not carried into this run.
							strAccountsSelected.Clear();
							// Source index 5 with impersonation checked opens a mailbox picker
							// over MailboxesAdmin. Only iButtonPressed 2 takes the picked
							// accounts; any other result returns with the inputs re-enabled and no
							// tab change, so the user stays on the sign-in step.
							if ((iListViewSelectedIndex == 5) && checkBoxOffice365Impersonation.Checked)
							{
								SearchMails searchMail = new SearchMails(MailboxesAdmin, iListViewSelectedIndex, false);
								// The property sets are wrapped so that an error there still lets
								// the dialog open.
								try
								{
									searchMail.strMessageBoxCaption = strMessageBoxCaption;
									searchMail.iListViewSelectedIndex = iListViewSelectedIndex;
								}
								catch
								{
								}

								searchMail.ShowDialog();
								if (searchMail.iButtonPressed == 2)
								{
									strAccountsSelected = searchMail.strAccountsSelected;
									blOffice365Admin = true;
								}
								else
								{
									return;
								}
							}

							else if (((iListViewSelectedIndex == 41) || (iListViewSelectedIndex == 75) || (iListViewSelectedIndex == 90)) && (checkBoxOffice365Impersonation.Checked))
							{
								SearchMails searchMail = new SearchMails(MailboxesAdmin, iListViewSelectedIndex, false);
								try
								{
									searchMail.strMessageBoxCaption = strMessageBoxCaption;
									searchMail.iListViewSelectedIndex = iListViewSelectedIndex;
								}
								catch
								{
								}

								searchMail.ShowDialog();
								if (searchMail.iButtonPressed == 2)
								{
									strAccountsSelected = searchMail.strAccountsSelected;
									blOffice365Admin = true;
								}
								else
								{
									return;
								}
							}
							else
							{
								blOffice365Admin = false;
								// Without impersonation, single-account mode uses the signed-in
								// name as its only account; in batch mode the list stays empty at
								// this point.
								if (checkBoxBatchMode.Checked == false)
									strAccountsSelected.Add(strMailUserName);
							}

							// The selected tab is 1, plus one in batch mode and one more with a
							// proxy. Batch plus proxy, for example, gives 1 + 1 + 1 = 3.
							if (checkBoxBatchMode.Checked)
								tabControlMsg.SelectedIndex = 2;
							else
								tabControlMsg.SelectedIndex = 1;

							if (checkBoxProxy.Checked)
							{
								if (checkBoxBatchMode.Checked)
									tabControlMsg.SelectedIndex = 3;
								else
									tabControlMsg.SelectedIndex = 2;
							}
							// For IMAP products outside this list of product values the folder
							// tree replaces the IMAP picture; every other case hides the source
							// list instead.
							if ((blIMAPProduct) && ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard"
								 && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator"  && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard"
								 && ProductRegistryValue != "EmailAttExtDownload")
							{
								pictureBoxIMAP.Visible = false;
								treeViewMail.Visible = true;
							}
							else
							{
								objectListViewSource.Visible = false;
							}

							tBarButtonExport.Enabled = false;
							toolStripButtonSource.Enabled = true;
							if (blSuccessAuth)
							{
								// targetPage is the tab just selected and tabPage is the one after
								// it. Both are enabled before the worker starts, so the user can
								// move forward once loading ends.
								TabPage targetPage;
								if (checkBoxBatchMode.Checked)
									targetPage = tabControlMsg.TabPages[2];
								else
									targetPage = tabControlMsg.TabPages[1];

								if (checkBoxProxy.Checked)
								{
									if (checkBoxBatchMode.Checked)
										targetPage = tabControlMsg.TabPages[3];
									else
										targetPage = tabControlMsg.TabPages[2];
								}
								targetPage.Enabled = true;

								TabPage tabPage;
								if (checkBoxBatchMode.Checked)
									tabPage = tabControlMsg.TabPages[3];
								else
									tabPage = tabControlMsg.TabPages[2];

								if (checkBoxProxy.Checked)
								{
									if (checkBoxBatchMode.Checked)
										tabPage = tabControlMsg.TabPages[4];
									else
										tabPage = tabControlMsg.TabPages[3];
								}
								tabPage.Enabled = true;

								// Option controls are locked while backgroundSourceWorker reads
								// the source. RunWorkerAsync throws if the worker is still busy,
								// and the outer catch swallows that.
								groupBoxProgressFolders.Visible = true;
								treeViewMail.Nodes.Clear();

								StopButton.Visible = true;
								buttonNext.Enabled = false;
								comboBoxFileNaming.Visible = false;
								labelFileNaming.Visible = false;
								comboBoxFileNaming.Enabled = false;
								labelFileNaming.Enabled = false;
								comboBoxSavingType.Enabled = false;

								checkBoxBackup.Enabled = false;
								checkBoxQuickMode.Enabled = false;

								checkBoxSelectiveFolders.Enabled = false;
								checkBoxExportSentFolder.Enabled = false;
								checkBoxExcludeEmailBody.Enabled = false;
								checkBoxDate.Enabled = false;
								checkBoxFrom.Enabled = false;

								checkBoxSubject.Enabled = false;
								checkBoxTo.Enabled = false;
								dateTimePickerFrom.Enabled = false;
								dateTimePickerTo.Enabled = false;
								textBoxFrom.Enabled = false;

								textBoxSubject.Enabled = false;
								textBoxTo.Enabled = false;
								backgroundSourceWorker.RunWorkerAsync();

							}
						}
						else if (iStatus == -1)
						{
							// A credential failure re-enables the inputs so the user can correct
							// them and try again.
							buttonNext.Enabled = true;
							textBoxEmailId.Enabled = true;
							textBoxPassword.Enabled = true;
							buttonPrevious.Enabled = true;
							checkBoxOffice365Impersonation.Enabled = true;

							ProgressText.Visible = true;
							ProgressText.Text = "Unable to connect. Enter proper credentials.";
						}
						else if (iStatus == -2)
						{
							ProgressText.Visible = true;
							ProgressText.Text = "Re-trying connection. Please wait...";
						}
					}
				}
			}
			catch
			{
			}

		}

		/// <summary>
		/// Drives the target-mapping step. Total 0 resets the grid, menu and captions; 1 fills the
		/// grid and opens the mapping tab; -1 shows a failure text. Any positive value is also
		/// written to the progress bar first.
		/// </summary>
		private void MessageStatusUsers(int Total)
		{
			try
			{
				if (treeViewMail.InvokeRequired == false)
				{
					currentProgressBar.Visible = true;
					MailsConvertedCount.Visible = true;

					// A Value outside the bar's Minimum..Maximum throws. The outer catch takes it,
					// so the text update below is skipped as well.
					if (Total > 0)
						currentProgressBar.Value = Total;

					//Update the Status
					try
					{
						if (Total == 0)
						{
							MailsConvertedCount.Visible = true;
							MailsConvertedCount.Text = "Connecting...please wait...";
							buttonNextTab.Enabled = false;
							dataGridView.Rows.Clear();
							strTargetAccountsSelected.Clear();
							contextMenuStrip.Items.Clear();
							tabExchangeUsers.Text = "Exchange Admin Users";
							this.propertiesGroupBox.Text = " Exchange Admin Users Impersonation ";
							// The Microsoft365 saving type and types 25 and 26 keep the admin-user
							// captions. Every other type retitles the tab and group box for
							// mapping target accounts.
							if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365)
								dataGridView.Columns[1].HeaderText = "Office 365 Users";
							else if (iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26)
								dataGridView.Columns[1].HeaderText = "Exchange Users";
							else
                            {
								tabExchangeUsers.Text = "Map Target Email Accounts";
								dataGridView.Columns[1].HeaderText = "Target Email Accounts";
								propertiesGroupBox.Text = " Map Source & Target Email Accounts ";
							}
						}
						else if (Total == 1)
						{
							// These three saving types build their targets from
							// MailboxesTargetAdmin; all other types use strBatchEmailIDTargets in
							// the else branch.
							if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365 || iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26)
							{
								List<string> strDisplayName = new List<string>();
								List<string> strMailBoxes = new List<string>();

								// With 100 or more target mailboxes a picker narrows the choice.
								// Each accepted pair becomes "DisplayName (mailbox)"; name A with
								// mailbox m gives "A (m)".
								if ((MailboxesTargetAdmin != null) && (MailboxesTargetAdmin.Length >= 100))
								{
									SearchMails searchMail = new SearchMails(MailboxesTargetAdmin, iCurrentComboBoxSavingTypeIndex, true);
									try
									{
										searchMail.strMessageBoxCaption = strMessageBoxCaption;
										searchMail.iListViewSelectedIndex = iCurrentComboBoxSavingTypeIndex;
									}
									catch
									{
									}
									
									searchMail.ShowDialog();
									if (searchMail.iButtonPressed == 2)
									{
										strDisplayName = searchMail.strUserName;
										strMailBoxes = searchMail.strAccountsSelected;
										// The loop runs on the display-name count. A name with no
										// matching mailbox index throws, and only that entry is
										// dropped.
										for (int i = 0; i < strDisplayName.Count; i++)
										{
											try
											{
												string strMailBox = strMailBoxes[i];
												string strDispName = strDisplayName[i];
												string strAccountValue = strDispName + " (" + strMailBox + ")";
												strTargetAccountsSelected.Add(strAccountValue);
											}
											catch
											{
											}
										}
									}
								}
								// Runs when the picker was skipped, cancelled or returned nothing:
								// every target mailbox then becomes an entry.
								if ((strTargetAccountsSelected.Count == 0) && (MailboxesTargetAdmin != null))
								{
									// This runs only when MailboxesTargetAdmin is non-null; with no
									// array the tab is shown with no targets to pick.
									for (int iIndex = 0; iIndex < MailboxesTargetAdmin.Length; iIndex++)
									{
										try
										{
											// The first address is used, except when it starts
											// with "SPO" (any case) and a second address exists.
											// Only the text before the first comma is kept.
											string strAccountValue = MailboxesTargetAdmin[iIndex].EmailAddresses[0].Address;
											if ((strAccountValue.IndexOf("SPO", 0, StringComparison.OrdinalIgnoreCase) == 0) && (MailboxesTargetAdmin[iIndex].EmailAddresses.Count > 1))
												strAccountValue = MailboxesTargetAdmin[iIndex].EmailAddresses[1].Address;

											string[] strSplitedArray;
											ListViewItem listItem = new ListViewItem();

											strSplitedArray = strAccountValue.Split(new Char[] { ',' });
											string strWord = MailboxesTargetAdmin[iIndex].DisplayName + " (" + strSplitedArray[0] + ")";
											strTargetAccountsSelected.Add(strWord);
										}
										catch
										{
										}
									}
								}
								// The tab is removed and re-inserted so it always sits right after
								// the settings tab: index 4 in batch mode, 3 otherwise, one more
								// with a proxy.
								tabControlMsg.TabPages.Remove(tabExchangeUsers);
								if (checkBoxBatchMode.Checked)
									tabControlMsg.TabPages.Insert(checkBoxProxy.Checked ? 5 : 4, tabExchangeUsers);
								else
									tabControlMsg.TabPages.Insert(checkBoxProxy.Checked ? 4 : 3, tabExchangeUsers);

								// The progress indicators are hidden because loading is over once
								// the mapping tab opens.
								MailsConvertedCount.Visible = false;
								MailsConvertedCount.Text = "";
								currentProgressBar.Visible = false;

								if (checkBoxBatchMode.Checked)
									tabControlMsg.SelectedIndex = checkBoxProxy.Checked ? 5 : 4;
								else
									tabControlMsg.SelectedIndex = checkBoxProxy.Checked ? 4 : 3;

								buttonNextTab.Enabled = true;

								// Adds one row per source account, with "..." as an unset target
								// and "Select" in the action cell. Row iIndex lines up with list
								// index iIndex only if the grid started empty, as the Total 0 call
								// leaves it.
								for (int iIndex = 0; iIndex < strAccountsSelected.Count; iIndex++)
								{
									try
									{
										dataGridView.Rows.Add();
										dataGridView.Rows[iIndex].Cells[0].Value = strAccountsSelected[iIndex];
										dataGridView.Rows[iIndex].Cells[1].Value = "...";
										dataGridView.Rows[iIndex].Cells[2].Value = "Select";
									}
									catch
									{

									}
								}

								if (iCurrentComboBoxSavingTypeIndex == (int)OutputSaveType.Microsoft365 || iCurrentComboBoxSavingTypeIndex == 25 || iCurrentComboBoxSavingTypeIndex == 26)
								{
									ToolStripMenuItem toolStripMenuItem;
									for (int iIndex = 0; iIndex < strTargetAccountsSelected.Count; iIndex++)
									{
										try
										{
											// Each target account becomes a context-menu entry.
											// Clicking one goes to selectToolStripMenuItem_Click.
											toolStripMenuItem = (ToolStripMenuItem)contextMenuStrip.Items.Add(strTargetAccountsSelected[iIndex]);
											toolStripMenuItem.Click += selectToolStripMenuItem_Click;
										}
										catch
										{

										}
									}
									// Auto-match. A target that contains the source text, first by
									// exact case and then ignoring case, is written into the row.
									// Otherwise the source is cut at its first '.' and tried
									// again. Later matches overwrite earlier ones, so the last
									// matching target wins. Once cut, strRowSource stays short for
									// the remaining targets of that row. For example, "john.smith"
									// does not match "John Smith (js)", but the cut "john" does
									// when case is ignored.
									for (int iIndex = 0; iIndex < strAccountsSelected.Count; iIndex++)
									{
										try
										{
											string strRowSource = strAccountsSelected[iIndex];
											for (int iRowIndex = 0; iRowIndex < strTargetAccountsSelected.Count; iRowIndex++)
											{
												try
												{
													string strRowTarget = strTargetAccountsSelected[iRowIndex];
													if (strRowTarget.Contains(strRowSource))
														dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
													else if (strRowTarget.IndexOf(strRowSource, 0, StringComparison.OrdinalIgnoreCase) != -1)
														dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
													else
													{
														int iCharIndex = strRowSource.IndexOf('.');
														if (iCharIndex != -1)
														{
															strRowSource = strRowSource.Substring(0, iCharIndex);
															if (strRowTarget.Contains(strRowSource))
																dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
															else if (strRowTarget.IndexOf(strRowSource, 0, StringComparison.OrdinalIgnoreCase) != -1)
																dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
														}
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
									}
								}
							}
							else
							{
								// Other saving types build the same tab and grid, but take their
								// targets from the batch list strBatchEmailIDTargets.
								tabControlMsg.TabPages.Remove(tabExchangeUsers);
								if (checkBoxBatchMode.Checked)
									tabControlMsg.TabPages.Insert(checkBoxProxy.Checked ? 5 : 4, tabExchangeUsers);
								else
									tabControlMsg.TabPages.Insert(checkBoxProxy.Checked ? 4 : 3, tabExchangeUsers);

								MailsConvertedCount.Visible = false;
								MailsConvertedCount.Text = "";
								currentProgressBar.Visible = false;

								if (checkBoxBatchMode.Checked)
									tabControlMsg.SelectedIndex = checkBoxProxy.Checked ? 5 : 4;
								else
									tabControlMsg.SelectedIndex = checkBoxProxy.Checked ? 4 : 3;

								buttonNextTab.Enabled = true;

								for (int iIndex = 0; iIndex < strAccountsSelected.Count; iIndex++)
								{
									try
									{
										dataGridView.Rows.Add();
										dataGridView.Rows[iIndex].Cells[0].Value = strAccountsSelected[iIndex];
										dataGridView.Rows[iIndex].Cells[1].Value = "...";
										dataGridView.Rows[iIndex].Cells[2].Value = "Select";
									}
									catch
									{

									}
								}
								ToolStripMenuItem toolStripMenuItem;
								for (int iIndex = 0; iIndex < strBatchEmailIDTargets.Count; iIndex++)
								{
									try
									{
										toolStripMenuItem = (ToolStripMenuItem)contextMenuStrip.Items.Add(strBatchEmailIDTargets[iIndex]);
										toolStripMenuItem.Click += selectToolStripMenuItem_Click;
									}
									catch
									{

									}
								}
								// Same matching rules as the branch above, applied to the batch
								// targets.
								for (int iIndex = 0; iIndex < strAccountsSelected.Count; iIndex++)
								{
									try
									{
										string strRowSource = strAccountsSelected[iIndex];
										for (int iRowIndex = 0; iRowIndex < strBatchEmailIDTargets.Count; iRowIndex++)
										{
											try
											{
												string strRowTarget = strBatchEmailIDTargets[iRowIndex];
												if (strRowTarget.Contains(strRowSource))
													dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
												else if (strRowTarget.IndexOf(strRowSource, 0, StringComparison.OrdinalIgnoreCase) != -1)
													dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
												else
												{
													int iCharIndex = strRowSource.IndexOf('.');
													if (iCharIndex != -1)
													{
														strRowSource = strRowSource.Substring(0, iCharIndex);
														if (strRowTarget.Contains(strRowSource))
															dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
														else if (strRowTarget.IndexOf(strRowSource, 0, StringComparison.OrdinalIgnoreCase) != -1)
															dataGridView.Rows[iIndex].Cells[1].Value = strRowTarget;
													}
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
								}
							}
						}
						else if (Total == -1)
						{
							// Connection failure for the target account list.
							MailsConvertedCount.Visible = true;
							MailsConvertedCount.Text = "Unable to connect. Enter proper credentials.";
						}
					}
					catch
					{
					}
				}
				else
				{
					//Using Multithreader to show the message
					_MessageStatusUsers dCallBack = new _MessageStatusUsers(MessageStatusUsers);
					object[] oParam = { Total };
					this.Invoke(dCallBack, oParam);

				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Reports read progress. -1, 0 and -3 show waiting text; -2 leaves the label as it is; 1
		/// and larger values show "&lt;folder&gt; : N Message(s) Read" using CurrentFolderName. A
		/// worker call reaches the UI thread twice, once from each block; both runs set the same
		/// values.
		/// </summary>
		private void MessageStatus(int Total)
		{
			// A worker waits here while the Stop question is open (blPauseWorker).
			while (blPauseWorker && treeViewMail.InvokeRequired)
				System.Threading.Thread.Sleep(100);

			try
			{
				if (treeViewMail.InvokeRequired == false)
				{
					currentProgressBar.Visible = true;
					MailsConvertedCount.Visible = true;

					// An out-of-range Value is caught by this first try only, so the text block
					// below still runs.
					if (Total > 0)
						currentProgressBar.Value = Total;
				}
				else
				{
					//Using Multithreader to show the message
					_MessageStatus dCallBack = new _MessageStatus(MessageStatus);
					object[] oParam = { Total };
					this.Invoke(dCallBack, oParam);
				}
			}
			catch
			{
			}

			//Update the Status
			try
			{
				if (MailsConvertedCount.InvokeRequired)
				{
					//Using Multithreader to show the message
					_MessageStatus dCallBack = new _MessageStatus(MessageStatus);
					object[] oParam = { Total };
					this.Invoke(dCallBack, oParam);
				}
				else
				{
					if (Total == -1)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Initializing. It will take some time. Please wait...";
					}
					else if (Total == 0)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Loading. Please wait...";
					}
					else if (Total == -3)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = CurrentFolderName + " : " + "Loading. Please wait...";
					}
					else if (Total == 1)
					{
						// Total 1 gives, for example, "Inbox : 1 Message Read", and 7 gives "Inbox
						// : 7 Messages Read" in the last branch.
						MailsConvertedCount.Visible = true;
						string strTotal = string.Empty;
						strTotal = strTotal + CurrentFolderName + " : " + Total.ToString() + " Message Read";
						MailsConvertedCount.Text = strTotal;
					}
					else if (Total == -2)
					{

					}
					else
					{
						MailsConvertedCount.Visible = true;
						string strTotal = string.Empty;
						strTotal = strTotal + CurrentFolderName + " : " + Total.ToString() + " Messages Read";
						MailsConvertedCount.Text = strTotal;
					}
				}
			}
			catch
			{

			}
		}
		/// <summary>
		/// Shows a free-text message in labelMessagesConverted, hiding and then reshowing the label
		/// before the text is set.
		/// </summary>
		private void MessageStatusConvertedException(String strMessage)
		{
			try
			{
				if (labelMessagesConverted.InvokeRequired)
				{
					//Using Multithreader to show the message
					_MessageStatusConvertedException dCallBack = new _MessageStatusConvertedException(MessageStatusConvertedException);
					object[] oParam = { strMessage };
					this.Invoke(dCallBack, oParam);
				}
				else
				{
					labelMessagesConverted.Visible = false;
					labelMessagesConverted.Visible = true;
					labelMessagesConverted.Text = strMessage;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Shows a running count in labelMessagesConverted. 0 hides it; -2 changes nothing; any
		/// other value, negatives included, is shown. Saving type 23 labels it "Attachments
		/// Extracted", every other type "Messages Deleted".
		/// </summary>
		private void MessageStatusConverted(int Total)
		{
			try
			{
				if (labelMessagesConverted.InvokeRequired)
				{
					//Using Multithreader to show the message
					_MessageStatusConverted dCallBack = new _MessageStatusConverted(MessageStatusConverted);
					object[] oParam = { Total };
					this.Invoke(dCallBack, oParam);
				}
				else
				{
					if (Total == 0)
						labelMessagesConverted.Visible = false;
					else if (Total == 1)
					{
						labelMessagesConverted.Visible = true;
						string strTotal;
						if (iCurrentComboBoxSavingTypeIndex == 23)
							strTotal = "Attachments Extracted : " + Total.ToString();
						else
							strTotal = "Messages Deleted : " + Total.ToString();

						labelMessagesConverted.Text = strTotal;
					}
					else if (Total == -2)
					{

					}
					else
					{
						labelMessagesConverted.Visible = true;
						string strTotal;
						if (iCurrentComboBoxSavingTypeIndex == 23)
							strTotal = "Attachments Extracted : " + Total.ToString();
						else
							strTotal = "Messages Deleted : " + Total.ToString();

						labelMessagesConverted.Text = strTotal;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Archive-progress reporter. -1 and -2 show archive-creation or cache-removal text and
		/// hide the bar; 0 shows loading text; 1 and above show a mail count. Positive values also
		/// move the progress bar. As in MessageStatus, a worker call reaches the UI thread once per
		/// block.
		/// </summary>
		private void MessageStatusZimbra(int Total)
		{

			try
			{
				if (treeViewMail.InvokeRequired == false)
				{
					if (Total == -1)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Creating Zimbra Archive. Please wait...";
						currentProgressBar.Visible = false;
					}
					else if (Total == -2)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Removing Zimbra Cache. Please wait...";
						currentProgressBar.Visible = false;
					}
					else
					{
						currentProgressBar.Visible = true;
						MailsConvertedCount.Visible = true;

						if (Total > 0)
							currentProgressBar.Value = Total;
					}
				}
				else
				{
					//Using Multithreader to show the message
					_MessageStatusZimbra dCallBack = new _MessageStatusZimbra(MessageStatusZimbra);
					object[] oParam = { Total };
					this.Invoke(dCallBack, oParam);
				}
			}
			catch
			{
			}

			try
			{
				if (MailsConvertedCount.InvokeRequired)
				{
					//Using Multithreader to show the message
					_MessageStatusZimbra dCallBack = new _MessageStatusZimbra(MessageStatusZimbra);
					object[] oParam = { Total };
					this.Invoke(dCallBack, oParam);
				}
				else
				{
					if (Total == -1)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Creating Zimbra Archive. Please wait...";
						currentProgressBar.Visible = false;
					}
					else if (Total == -2)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Removing Zimbra Cache. Please wait...";
						currentProgressBar.Visible = false;
					}
					else if (Total == 0)
					{
						MailsConvertedCount.Visible = true;
						MailsConvertedCount.Text = "Loading...please wait...";
					}
					else if (Total == 1)
					{

						MailsConvertedCount.Visible = true;
						string strTotal = string.Empty;
						// Total 1 uses fixed singular text; 5 would give "... Files Archived : 5
						// Mails" in the branch below.
						strTotal = string.Concat(strTotal, "Zimbra File Archived : ", " 1 Mail");
						MailsConvertedCount.Text = strTotal;
					}
					else if (Total > 1)
					{
						MailsConvertedCount.Visible = true;
						string strTotal = string.Empty;
						strTotal = strTotal + "Zimbra Files Archived : " + Total.ToString() + " Mails";
						MailsConvertedCount.Text = strTotal;

					}
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Registers the licenses of the mail and document libraries and sets strAppID. Each
		/// library is set in its own try, so a failure in one does not stop the others, and
		/// strAppID is always assigned.
		/// </summary>
		private void ReadEncodedLicenceRead()
		{
			//Read the Licence Value
			try
			{
				string strXmlRead1 = "ASPOSE_EMAIL_LICENSE_BASE64";
				// The Base64 text is decoded to a UTF-8 string, turned back into bytes and handed
				// to the license as a stream. Bad Base64 throws FormatException, which the catch
				// ignores.
				String strXmlConvertByte = Encoding.UTF8.GetString(System.Convert.FromBase64String(strXmlRead1));
				Byte[] ByteArrayInput = Encoding.UTF8.GetBytes(strXmlConvertByte);
				System.IO.MemoryStream mStreamLicence = new System.IO.MemoryStream(ByteArrayInput);
				Aspose.Email.License license = new Aspose.Email.License();
				license.SetLicense(mStreamLicence);
			}
			catch
			{

			}
			//Read MailBee
			try
			{
				MailBee.Global.LicenseKey = "MAILBEE_LICENSE_KEY";
			}
			catch
			{

			}

			//Read the Licence Value
			try
			{
				string strXmlRead1 = "ASPOSE_WORDS_LICENSE_BASE64";
				String strXmlConvertByte = Encoding.UTF8.GetString(System.Convert.FromBase64String(strXmlRead1));
				Byte[] ByteArrayInput = Encoding.UTF8.GetBytes(strXmlConvertByte);
				System.IO.MemoryStream mStreamLicence = new System.IO.MemoryStream(ByteArrayInput);
				Aspose.Words.License license = new Aspose.Words.License();
				license.SetLicense(mStreamLicence);
			}
			catch (Exception)
			{

			}

			strAppID = "YOUR_APP_ID";
		}

		/// <summary>
		/// Any state other than Normal, minimized included, uses the taller 520-pixel tab control
		/// and moves the link to x 1200. Normal re-centres the form and restores height 280 at
		/// position (0, 110).
		/// </summary>
		private void Wizard_Resize(object sender, EventArgs e)
		{
			if (WindowState != System.Windows.Forms.FormWindowState.Normal)
			{
				tabControlMsg.Size = new Size(269, 520);
				linkLabelWebsite.Location = new Point(1200, 24);
			}
			else
			{
				CenterToScreen();
				tabControlMsg.Size = new Size(269, 280);
				tabControlMsg.Location = new Point(0, 110);
				linkLabelWebsite.Location = new Point(650, 24);
			}
		}
		/// <summary>
		/// Designer dispose pattern: managed components are released only when disposing is true,
		/// then the base form cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// While the worker thread is alive, exit is refused. The thread is suspended while the
		/// warning is shown and resumed after it closes. If any of those steps throws, the catch
		/// clears the flag and the exit question is shown instead.
		/// </summary>
		private void mItemExit_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool blThreadRunning = false;
				if (thread != null)
				{
					try
					{
						if (thread.IsAlive)
						{
							thread.Suspend();
							blThreadRunning = true;

							string messageBoxText = "Conversion is in progress. Click on Stop button first if you want to close the software";
							MessageBoxButtons button = MessageBoxButtons.OK;
							MessageBox.Show(messageBoxText, this.strMessageBoxCaption, button, MessageBoxIcon.Warning);
							thread.Resume();

						}
					}
					catch
					{
						blThreadRunning = false;
					}
				}
				if (blThreadRunning == false)
				{
					string messageBoxText = "Do you want to Exit.";
					MessageBoxButtons button = MessageBoxButtons.YesNo;
					DialogResult result;

					result = MessageBox.Show(messageBoxText, this.strMessageBoxCaption, button, MessageBoxIcon.Question);

					if (result == DialogResult.Yes)
					{
						try
						{
							// Removes the temporary folder with its contents, ignoring errors such
							// as a missing folder. The process is then killed, so the form's
							// normal closing events do not run.
							Directory.Delete(strTemporaryPath, true);
						}
						catch
						{

						}
						Process.GetCurrentProcess().Kill();
					}

				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Moves to the same export tab that a successful login selects, using the same batch and
		/// proxy offsets, and applies the same tree or list visibility, without starting the
		/// worker.
		/// </summary>
		private void mItemExport_Click(object sender, System.EventArgs e)
		{
			if (checkBoxBatchMode.Checked)
				tabControlMsg.SelectedIndex = 2;
			else
				tabControlMsg.SelectedIndex = 1;

			if (checkBoxProxy.Checked)
			{
				if (checkBoxBatchMode.Checked)
					tabControlMsg.SelectedIndex = 3;
				else
					tabControlMsg.SelectedIndex = 2;
			}
			if (blIMAPProduct && ProductRegistryValue != "RackspaceBkpWizard" && ProductRegistryValue != "GodaddyBkpWizard"
				 && ProductRegistryValue != "WebmailBkpWizard" && ProductRegistryValue != "MailMigrator" && ProductRegistryValue != "MailConverter" && ProductRegistryValue != "EmailAddExtWizard"
				 && ProductRegistryValue != "EmailAttExtDownload")
			{
				pictureBoxIMAP.Visible = false;
				treeViewMail.Visible = true;
			}
			else
			{
				objectListViewSource.Visible = false;
			}
			tBarButtonExport.Enabled = false;
			toolStripButtonSource.Enabled = true;

		}

		/// <summary>
		/// With owner drawing on, DrawDefault hands every node back to the system to draw in the
		/// standard way.
		/// </summary>
		private void treeViewMail_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			e.DrawDefault = true;
		}
	}
}
