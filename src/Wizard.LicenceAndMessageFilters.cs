/*
 * Works out the licence state and filters mail items against the user's criteria.
 * CheckProductMacros builds a registry key path with GetBytes and reads that key. It sets the
 * shared flags blDemo, blProfessionalEd and blEnterpriseEd, may run an external activation tool,
 * and then sets the window title, captions and the visibility of toolbar and batch-mode controls.
 * The CheckMessageSave overloads, CheckTaskSave and CheckCalendarSave read the form's filter
 * checkboxes, pickers and text boxes. Each returns true only when every enabled filter that
 * applies to the item matches. The remaining handlers switch tabs, open a web page and reset the
 * stop button from any thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Globalization;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using BrightIdeasSoftware;
using MailBee;
using MailBee.Mime;
using MailBee.ImapMail;
using MailBee.Pop3Mail;
using MailBee.SmtpMail;
using Microsoft.Identity.Client;
using Microsoft.Win32.SafeHandles;
using Chilkat;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Calendar;
using Aspose.Email.Storage;
using System.IO.Compression;
namespace QuadeRio
{
	public partial class Wizard : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts in trial mode with both edition flags set to true. A missing key, a missing
		/// activation key or any registry error therefore leaves trial mode with the full feature
		/// flags. Every exception is swallowed and the only return statement returns true, so
		/// callers cannot use the result to detect failure.
		/// </summary>
		bool CheckProductMacros()
		{
			try
			{
				string strEmailAddress = string.Empty;
				string strActivationKey = string.Empty;
                
				// Trial defaults. They are cleared only once a non-empty ActivationKey value is
				// found.
				blDemo = true;
				blProfessionalEd = true;
				blEnterpriseEd = true;

				string strProductRegistryValue = string.Empty;
				// Chooses which stored name is transformed into the registry path. IMAP builds use
				// ProductRegistryValue; the others use a fixed name.
				if (blIMAPProduct)
					strProductRegistryValue = ProductRegistryValue;
				else
					strProductRegistryValue = "EmailRsrWizard";

				byte[] productKey = System.Text.Encoding.UTF8.GetBytes(strProductRegistryValue);
				// GetBytes with the same value undoes itself, so the name kept in code in
				// transformed form becomes the real key path here.
				byte[] encryptedKey = GetBytes(productKey, 10);
				strKeyPath = System.Text.Encoding.UTF8.GetString(encryptedKey);

				try
				{

					// Single-argument OpenSubKey opens the key read-only and returns null when the
					// key does not exist. A null key skips all the reading below and keeps the
					// trial flags.
					RegistryKey localRegistryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(strKeyPath);

					if (localRegistryKey != null)
					{
						object objRegKey;

						//File Path
						try
						{
							// Each value is read in its own try block, so one unreadable value
							// does not stop the others. An empty value leaves the earlier field
							// value in place.
							objRegKey = localRegistryKey.GetValue("FilePath");
							if (objRegKey != null)
							{
								if (objRegKey.ToString() != "")
								{
									strInstallationPath = objRegKey.ToString();
								}
							}
						}
						catch{}


						//Register Email Address
						try
						{
							objRegKey = localRegistryKey.GetValue("EmailAdd");
							if (objRegKey != null)
							{
								if (objRegKey.ToString() != "")
								{
									strEmailAddress = objRegKey.ToString();
								}
							}
						}
						catch{}
						//Register Activation Key
						try
						{
							objRegKey = localRegistryKey.GetValue("ActivationKey");
							if (objRegKey != null)
							{
								if (objRegKey.ToString() != "")
								{
									strActivationKey = objRegKey.ToString();
								}
							}
						}
						catch{}

						// This read is outside any inner try. An exception here falls through to
						// the outer catch while the trial flags are still set.
						objRegKey = localRegistryKey.GetValue("ActivationKey");
						if (objRegKey != null)
						{
							if (objRegKey.ToString() != "")
							{
								// A non-empty activation key clears all three flags. If no edition
								// value follows, the result is a Standard licence: ActivationKey
								// present with "UHJk" missing gives the title suffix "(Standard
								// License)".
								blDemo = false;
								blProfessionalEd = false;
								blEnterpriseEd = false;

								objRegKey = localRegistryKey.GetValue("UHJk");
								if (objRegKey != null)
								{
									if (objRegKey.ToString() != "")
									{
										string editionValue = string.Empty;
										editionValue = objRegKey.ToString();
										// Edition mapping: "5" stays Standard, "6" sets only the
										// professional flag (Corporate), and "7" sets both flags
										// (Enterprise). Any other value leaves Standard.
										if (editionValue == "5")
										{
											blProfessionalEd = false;
										}
										else if (editionValue == "6")
										{
											blProfessionalEd = true;
										}
										else if (editionValue == "7")
										{
											blProfessionalEd = true;
											blEnterpriseEd = true;
										}

										// The online check runs only when the edition value is
										// present and non-empty. It can return the flags to trial
										// but never raises the edition.
										if(blOnlineActivation)
										{
											try
											{
												// The tool is looked for in the folder read from
												// FilePath. If FilePath was missing or empty,
												// strInstallationPath keeps whatever value it had
												// before.
												string strToolPath = strInstallationPath + "\\" + "WinSrvClient.exe";
												System.Diagnostics.Process P1 = new System.Diagnostics.Process();
												P1.StartInfo.FileName = strToolPath;
												// The first argument is "1" when the user pressed
												// Activate and "2" otherwise. The email address, key
												// and a trailing "#" follow, separated by spaces.
												if (blActivateClicked)
													P1.StartInfo.Arguments = "1"+ " " + strEmailAddress +" "+ strActivationKey +" "+ "#";
												else
													P1.StartInfo.Arguments = "2" + " " + strEmailAddress+" " + strActivationKey + " " + "#";
												P1.Start();
												// Blocks the calling thread until the tool exits,
												// because its exit code decides the flags. ExitCode
												// is only valid once the process has ended.
												P1.WaitForExit();

												int iExitCode = P1.ExitCode;
												if (blActivateClicked)
												{
													// Exit codes 0 and 6 count as success. Any other
													// code returns to trial, and only codes 1 to 4 show
													// a specific message; other codes fall back
													// silently.
													switch (iExitCode)
													{
														case 0:
														case 6:											
															System.Windows.Forms.MessageBox.Show(this, "Product Activated successfully.", strMessageBoxCaption, MessageBoxButtons.OK,
																MessageBoxIcon.Information);
															break;

														default:
															blDemo = true;
															blProfessionalEd = true;
															blEnterpriseEd = true;
														
															if(iExitCode == 1)
																System.Windows.Forms.MessageBox.Show(this, "Activation Failed. Kindly contact support.", strMessageBoxCaption, MessageBoxButtons.OK,
																	MessageBoxIcon.Information);
															else if(iExitCode == 2)
																System.Windows.Forms.MessageBox.Show(this, "Activation key is invalid. Kindly contact support.", strMessageBoxCaption, MessageBoxButtons.OK,
																	MessageBoxIcon.Information);
															else if (iExitCode == 3)
																System.Windows.Forms.MessageBox.Show(this, "Activation key is expired. Kindly contact support.", strMessageBoxCaption, MessageBoxButtons.OK,
																	MessageBoxIcon.Information);
															else if (iExitCode == 4)
																System.Windows.Forms.MessageBox.Show(this, "Activation key is already registered. Kindly contact support.", strMessageBoxCaption, MessageBoxButtons.OK,
																	MessageBoxIcon.Information);

															break;
													}
												}
												else
												{
													// In the non-interactive case, any non-zero exit
													// code returns to trial without telling the user.
													if (iExitCode != 0)
													{
														blDemo = true;
														blProfessionalEd = true;
														blEnterpriseEd = true;
													}
												}
											}
											catch
											{
												// A failure to start or wait for the tool, such as a
												// missing executable, also returns to trial and
												// shows a general message.
												blDemo = true;
												blProfessionalEd = true;
												blEnterpriseEd = true;
												System.Windows.Forms.MessageBox.Show(this, "Activation Issue. Kindly contact support.", strMessageBoxCaption, MessageBoxButtons.OK,
													MessageBoxIcon.Information);
											}
										}
									}
								}
							}
						}
					}
				}
				catch(Exception )
				{
				}
    
				// The caption and title depend on the flags settled above. Enterprise needs both
				// edition flags; Corporate needs only the professional flag.
				if(blIMAPProduct)
				{
					// One specific product name gets a fixed version number and a Cloud subfolder
					// of the installation path. Every other IMAP build uses strVersionNo.
					if (ProductNameText == "zMigrator - Hosted Mailbox Migration")
					{
						if (blDemo)
						{
							strMessageBoxCaption = ProductNameText;
							strApplicationTitle = ProductNameText + " v9.6 (Trial)";
						}
						else
						{
							strMessageBoxCaption = ProductNameText;

							if (blProfessionalEd && blEnterpriseEd)
								strApplicationTitle = ProductNameText + " v9.6 (Enterprise License)";
							else if (blProfessionalEd)
								strApplicationTitle = ProductNameText + " v9.6 (Corporate License)";
							else
								strApplicationTitle = ProductNameText + " v9.6 (Standard License)";

							// Licensed copies can no longer activate or upgrade from the toolbar.
							tBarButtonActivate.Enabled = false;
							tBarButtonUpgrade.Enabled = false;
						}

						// Appended only after the activation tool has run, so the tool itself is
						// still looked up in the base folder.
						strInstallationPath = strInstallationPath + "\\Cloud";

						label14.Text = "Version : 9.6";
					}
					else
					{
						if (blDemo)
						{
							strMessageBoxCaption = ProductNameText; 
							strApplicationTitle = ProductNameText + " v" + strVersionNo + " (Trial)";
						}
						else
						{
							strMessageBoxCaption = ProductNameText;
							if (blProfessionalEd && blEnterpriseEd)
								strApplicationTitle = ProductNameText + " v" + strVersionNo + " (Enterprise License)";
							else if (blProfessionalEd)
								strApplicationTitle = ProductNameText + " v" + strVersionNo + " (Corporate License)";
							else
								strApplicationTitle = ProductNameText + " v" + strVersionNo + " (Standard License)";

							tBarButtonActivate.Enabled = false;
							tBarButtonUpgrade.Enabled = false;
						}

						label14.Text = "Version : " + strVersionNo;
					}					

                    label15.Text = ProductNameText;
                   
                    // Batch mode is offered only when both edition flags are true, which includes
                    // trial mode. When iListViewSelectedIndex is 5 or 6, the controls keep
                    // whatever visibility they already had.
                    if (blProfessionalEd && blEnterpriseEd)
					{
						if (iListViewSelectedIndex != 5 && iListViewSelectedIndex != 6)
						{
							checkBoxBatchMode.Visible = true;
							labelBatchMode.Visible = true;
						}
					}
					else
					{
						checkBoxBatchMode.Visible = false;
						labelBatchMode.Visible = false;
					}

					// For the POP3 build, the source group is relabelled and the port is preset to
					// 995, the standard port for POP3 over SSL.
					if (ProductRegistryValue == "POP3BkpWizard")
					{
						groupBoxSourceIMAP.Text = "POP3 Details";
						labelIMAPSource.Text = "POP3 Host :";
						labelPortNoSource.Text = "POP3 Port No :";
						textBoxPortNoSource.Text = "995";
						iPortNoSource = 995;
					}
				}
				else
				{
					// Non-IMAP builds use a fixed product title and version instead of
					// ProductNameText and strVersionNo.
					if (blDemo)
					{
						strMessageBoxCaption = "LanvoTro EmailRaser Wizard"; 
						strApplicationTitle = "LanvoTro EmailRaser Wizard v7.4" + " (Trial)";
					}
					else
					{
						strMessageBoxCaption = "LanvoTro EmailRaser Wizard";
						if (blProfessionalEd && blEnterpriseEd)
							strApplicationTitle = "LanvoTro EmailRaser Wizard v7.4" + " (Enterprise License)";
						else if (blProfessionalEd)
							strApplicationTitle = "LanvoTro EmailRaser Wizard v7.4" + " (Corporate License)";
						else
							strApplicationTitle = "LanvoTro EmailRaser Wizard v7.4" + " (Standard License)";

						tBarButtonActivate.Enabled = false;
						tBarButtonUpgrade.Enabled = false;
					}
				}
                // Set last, so the title reflects any return to trial made by the activation tool.
                this.Text = strApplicationTitle;
			}
			catch 
			{

			}
			return true;
		}
		 
		/// <summary>
		/// Returns a new array of the same length with every byte XORed with iValue; an empty input
		/// gives an empty output. Applying it twice with the same value restores the input: 65 XOR
		/// 10 is 75, and 75 XOR 10 is 65 again. For iValue from 0 to 255 every result fits in a
		/// byte, so Convert.ToByte does not throw.
		/// </summary>
		public byte[] GetBytes(byte[] szData, int iValue)
		{
			byte[] szDecryptedData = new byte[szData.Length];
			for(int i = 0; i < szData.Length; i++)
			{
				szDecryptedData[i] = Convert.ToByte(szData[i] ^ iValue);
			}
			return szDecryptedData;
		}
				
		/// <summary>
		/// Toggles between two tab pages: pages 1 and 2 while batch mode is checked, otherwise
		/// pages 0 and 1. If any other page is selected, it moves to the higher page of the pair.
		/// </summary>
		private void labelAttachments_Click(object sender, System.EventArgs e)
		{
			if(checkBoxBatchMode.Checked == true)
			{
				if(tabControlMsg.SelectedTab == tabControlMsg.TabPages[2])
					tabControlMsg.SelectedTab = tabControlMsg.TabPages[1];
				else
					tabControlMsg.SelectedTab = tabControlMsg.TabPages[2];
			}
			else
			{
				if(tabControlMsg.SelectedTab == tabControlMsg.TabPages[1])
					tabControlMsg.SelectedTab = tabControlMsg.TabPages[0];
				else
					tabControlMsg.SelectedTab = tabControlMsg.TabPages[1];
			}
		}

		private void lblSaveAttachments_Click(object sender, System.EventArgs e)
		{
	
		}

		private void lblSaveAttachments_Click(object sender, MouseEventArgs e)
		{

		}

		/// <summary>
		/// Opens the page for the first product flag that is set, checked in this fixed order. IMAP
		/// builds use strProductBuyNowLink, and when no flag is set a default page opens.
		/// Process.Start with a web address relies on the shell opening it in the default browser.
		/// </summary>
		private void linkLabelWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
            if (blIMAPProduct)
                System.Diagnostics.Process.Start(strProductBuyNowLink);
            else if(blCalromexProduct)
				System.Diagnostics.Process.Start("https://www.adviksoft.example/email/backup.html");
			else if(blBelrotiaProduct)
				System.Diagnostics.Process.Start("http://www.zooksoftware.example/email/backup/");
			else if(blRTProduct)
				System.Diagnostics.Process.Start("https://www.syrira.example/email/backup/");
			else if(blDalvoVelProduct)
				System.Diagnostics.Process.Start("https://www.dalvovelsoft.example/email-backup-wizard.html");
			else
				System.Diagnostics.Process.Start("https://www.lanvotro.example/delete-all-email-messages/");
		}

		/// <summary>
		/// Safe to call from worker threads: when the tree's handle belongs to another thread, it
		/// calls itself again through Invoke on the form, so the flag and the button are changed
		/// only on the UI thread. It resets only the stop state and leaves the tree unchanged.
		/// Exceptions, for example from a disposed form, are ignored.
		/// </summary>
		private void ResetAllTree()
		{
			try
			{
				if(treeViewMail.InvokeRequired)
				{
					_ResetAllTree d = new _ResetAllTree(ResetAllTree);
					this.Invoke(d, new object[]{});
				}
				else
				{
					blStopButton = false;
					StopButton.Visible = false;
				}
			}
			catch
			{}
		}


        /// <summary>
        /// Tests the Aspose task, appointment or message in that order, so only the first non-null
        /// argument is filtered; all three null returns false. Each enabled filter adds one to
        /// iCheckProperties and each match adds one to iResultProperties. The item passes only when
        /// every counted filter matched.
        /// </summary>
        bool CheckMessageSave(Aspose.Email.Calendar.Task objImapTaskInfo, Appointment objImapAppointmentInfo, ExchangeMessageInfo objImapMessageInfo)
        {
            // With no filter box checked, every item is kept.
            if (checkBoxSubject.Checked == false && checkBoxFrom.Checked == false && checkBoxTo.Checked == false && checkBoxDate.Checked == false && checkBoxEmailSize.Checked == false && checkBoxEmailMonths.Checked == false && checkBoxSocialNotification.Checked == false)
                return true;

            // Converts megabytes to bytes; for example, 5 becomes 5 * 1024 * 1024 = 5242880.
            int iEmailSizeLimit = (int)numericUpDownEmailSize.Value * 1024 * 1024;

            if (objImapTaskInfo != null)
            {
				// Tasks can be filtered only by subject, date and age. The From, To, size and
				// social filters are ignored for them even when checked, so a task with only those
				// boxes checked is kept.
				if (checkBoxSubject.Checked == false && checkBoxDate.Checked == false && checkBoxEmailMonths.Checked == false)
					return true;

				string strMsgSubject = objImapTaskInfo.Subject;
				System.DateTime dtMsgDate = objImapTaskInfo.StartDate;

                int iCheckProperties = 0;
                int iResultProperties = 0;

                try
				{
					// A null subject throws after the count has been raised. The catch then leaves
					// a counted filter without a match, and the item fails.
					if(checkBoxSubject.Checked)
                    {
                        iCheckProperties++;
                        if (strMsgSubject.Length > 0)
                        {
                            strMsgSubject.Trim();

                            // Characters that are unsafe in file names become underscores before
                            // matching, but the search text is left as typed. An underscore in the
                            // search text therefore also matches any of these characters in the
                            // subject.
                            strMsgSubject = strMsgSubject.Replace(':', '_');
                            strMsgSubject = strMsgSubject.Replace('*', '_');
                            strMsgSubject = strMsgSubject.Replace('?', '_');
                            strMsgSubject = strMsgSubject.Replace('>', '_');
                            strMsgSubject = strMsgSubject.Replace('<', '_');
                            strMsgSubject = strMsgSubject.Replace('|', '_');
                            strMsgSubject = strMsgSubject.Replace('\"', '_');
                            strMsgSubject = strMsgSubject.Replace('\\', '_');
                            strMsgSubject = strMsgSubject.Replace('/', '_');
                            strMsgSubject = strMsgSubject.Replace('\t', '_');
                            strMsgSubject = strMsgSubject.Replace('\n', '_');
                            strMsgSubject = strMsgSubject.Replace('\r', '_');
                        }

                        string strSubjectText = textBoxSubject.Text.ToString();

                        if (strMsgSubject.Length > 0 && strSubjectText.Length > 0)
                        {
                            // Case-insensitive substring match. An empty subject or empty search
                            // text never matches, which rejects the item.
                            if(strMsgSubject.ToLower().IndexOf(strSubjectText.ToLower(), 0) != -1)
                                iResultProperties++;
                        }
                    }
				}
				catch
				{
				}

                try
                {
                    if (checkBoxDate.Checked)
                    {
                        iCheckProperties++;

                        System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
                        System.DateTime dtseldateto = dateTimePickerTo.Value;
                        // Only calendar days are compared, so both end days are included. A range
                        // of 1 March to 31 March keeps a message dated 31 March at 23:59.
                        System.DateTime dtFromDay = new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
                        System.DateTime dtMsgDay = new System.DateTime(dtMsgDate.Year, dtMsgDate.Month, dtMsgDate.Day);
                        int iCompare = System.DateTime.Compare(dtMsgDay, dtFromDay);
                        if (iCompare >= 0)
                        {
                            System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
                            iCompare = System.DateTime.Compare(dtMsgDay, dtToDay);
                            if (iCompare <= 0)
                                iResultProperties++;
                        }
                    }
                }
                catch
                {
                }

                // The age test passes only when the GetMonthsBetween result is strictly greater
                // than this value, so a value of 6 needs 7 or more.
                int iMonths = (int)numericUpDownEmailOlder.Value;
                if (checkBoxEmailMonths.Checked)
                {
                    try
                    {
                        iCheckProperties++;
                       
                        System.DateTime dtNow = System.DateTime.Now;                     
                       
                        int months = GetMonthsBetween(dtMsgDate, dtNow);

                        if (months > iMonths)
                            iResultProperties++;
                    }
                    catch
                    {
                        
                    }
                }

                // For example, with subject and date enabled and only the subject matching, the
                // counts are 2 and 1, so the item falls through to the final false.
                if (iCheckProperties == 0)
                    return true;
                else if (iResultProperties > 0 && iCheckProperties == iResultProperties)
                {
                    return true;
                }
            }
            else if (objImapAppointmentInfo != null)
            {
                // Appointments use the same three filters as tasks, taking the subject from
                // Summary and the date from StartDate.
                if (checkBoxSubject.Checked == false && checkBoxDate.Checked == false && checkBoxEmailMonths.Checked == false)
                    return true;

                string strMsgSubject = objImapAppointmentInfo.Summary;
                System.DateTime dtMsgDate = objImapAppointmentInfo.StartDate;

                int iCheckProperties = 0;
                int iResultProperties = 0;

                try
                {
                    if (checkBoxSubject.Checked)
                    {
                        iCheckProperties++;
                        if (strMsgSubject.Length > 0)
                        {
                            strMsgSubject.Trim();

                            strMsgSubject = strMsgSubject.Replace(':', '_');
                            strMsgSubject = strMsgSubject.Replace('*', '_');
                            strMsgSubject = strMsgSubject.Replace('?', '_');
                            strMsgSubject = strMsgSubject.Replace('>', '_');
                            strMsgSubject = strMsgSubject.Replace('<', '_');
                            strMsgSubject = strMsgSubject.Replace('|', '_');
                            strMsgSubject = strMsgSubject.Replace('\"', '_');
                            strMsgSubject = strMsgSubject.Replace('\\', '_');
                            strMsgSubject = strMsgSubject.Replace('/', '_');
                            strMsgSubject = strMsgSubject.Replace('\t', '_');
                            strMsgSubject = strMsgSubject.Replace('\n', '_');
                            strMsgSubject = strMsgSubject.Replace('\r', '_');
                        }

                        string strSubjectText = textBoxSubject.Text.ToString();

                        if (strMsgSubject.Length > 0 && strSubjectText.Length > 0)
                        {
                            if (strMsgSubject.ToLower().IndexOf(strSubjectText.ToLower(), 0) != -1)
                                iResultProperties++;
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    if (checkBoxDate.Checked)
                    {
                        iCheckProperties++;

                        System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
                        System.DateTime dtseldateto = dateTimePickerTo.Value;
                        System.DateTime dtFromDay = new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
                        System.DateTime dtMsgDay = new System.DateTime(dtMsgDate.Year, dtMsgDate.Month, dtMsgDate.Day);
                        int iCompare = System.DateTime.Compare(dtMsgDay, dtFromDay);
                        if (iCompare >= 0)
                        {
                            System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
                            iCompare = System.DateTime.Compare(dtMsgDay, dtToDay);
                            if (iCompare <= 0)
                                iResultProperties++;
                        }
                    }
                }
                catch
                {
                }

                // Same age rule as for tasks: the month count must be strictly greater than the
                // picker value.
                int iMonths = (int)numericUpDownEmailOlder.Value;
                if (checkBoxEmailMonths.Checked)
                {
                    try
                    {
                        iCheckProperties++;
                      
                        System.DateTime dtNow = System.DateTime.Now;                        
                       
                        int months = GetMonthsBetween(dtMsgDate, dtNow);

                        if (months > iMonths)
                            iResultProperties++;
                    }
                    catch
                    {
                       
                    }
                }

                if (iCheckProperties == 0)
                    return true;
                else if (iResultProperties > 0 && iCheckProperties == iResultProperties)
                {
                    return true;
                }
            }
            else if (objImapMessageInfo != null)
            {
                // Messages support every filter. Sender and recipient lists are each joined into
                // one string with a semicolon after every entry, so one substring search covers
                // all addresses.
                string strMsgSubject = objImapMessageInfo.Subject;

                string strMsgFrom = string.Empty;
                try
                {
                    for (int i = 0; i < objImapMessageInfo.From.Count; i++)
                    {
                        strMsgFrom += objImapMessageInfo.From[i].ToString();
                        strMsgFrom += ";";
                    }
                }
                catch
                {
                }

                string strMsgTo = string.Empty;
                try
                {
                    for (int i = 0; i < objImapMessageInfo.To.Count; i++)
                    {
                        strMsgTo += objImapMessageInfo.To[i].ToString();
                        strMsgTo += ";";
                    }
                }
                catch
                {
                }
                // InternalDate feeds both the date-range check and the age check.
                System.DateTime dtMsgDate = objImapMessageInfo.InternalDate;

                int iCheckProperties = 0;
                int iResultProperties = 0;

                try
				{
					if(checkBoxSubject.Checked)
					{
                        iCheckProperties++;
						if(strMsgSubject.Length > 0)
						{
							strMsgSubject.Trim();

							strMsgSubject = strMsgSubject.Replace(':', '_');
							strMsgSubject = strMsgSubject.Replace('*', '_');
							strMsgSubject = strMsgSubject.Replace('?', '_');
							strMsgSubject = strMsgSubject.Replace('>', '_');
							strMsgSubject = strMsgSubject.Replace('<', '_');
							strMsgSubject = strMsgSubject.Replace('|', '_');
							strMsgSubject = strMsgSubject.Replace('\"', '_');
							strMsgSubject = strMsgSubject.Replace('\\', '_');
							strMsgSubject = strMsgSubject.Replace('/', '_');
							strMsgSubject = strMsgSubject.Replace('\t', '_');
							strMsgSubject = strMsgSubject.Replace('\n', '_');
							strMsgSubject = strMsgSubject.Replace('\r', '_');
						}

						string strSubjectText = textBoxSubject.Text.ToString();

						if(strMsgSubject.Length > 0 && strSubjectText.Length > 0)
						{
                            if( strMsgSubject.ToLower().IndexOf(strSubjectText.ToLower(), 0) != -1 ) 
                                    iResultProperties++;
						}
					}
				}
				catch
				{
				}

				try
				{
					if(checkBoxFrom.Checked)
					{
                        iCheckProperties++;
						if(strMsgFrom.Length > 0)
						{
							strMsgFrom.Trim();

							// The From string is changed in place. When the From filter is on, the
							// social filter below searches this already sanitized text.
							strMsgFrom = strMsgFrom.Replace(':', '_');
							strMsgFrom = strMsgFrom.Replace('*', '_');
							strMsgFrom = strMsgFrom.Replace('?', '_');
							strMsgFrom = strMsgFrom.Replace('>', '_');
							strMsgFrom = strMsgFrom.Replace('<', '_');
							strMsgFrom = strMsgFrom.Replace('|', '_');
							strMsgFrom = strMsgFrom.Replace('\"', '_');
							strMsgFrom = strMsgFrom.Replace('\\', '_');
							strMsgFrom = strMsgFrom.Replace('/', '_');
							strMsgFrom = strMsgFrom.Replace('\t', '_');
							strMsgFrom = strMsgFrom.Replace('\n', '_');
						}

						string strEmailFrom = textBoxFrom.Text.ToString();

						if(strMsgFrom.Length > 0 && strEmailFrom.Length > 0 )
						{
                            if( strMsgFrom.ToLower().IndexOf(strEmailFrom.ToLower(), 0) != -1 ) 
                                iResultProperties++;
						}
					}
				}
				catch
				{
				}

				try
				{
					if(checkBoxTo.Checked)
					{
                        iCheckProperties++;
						if(strMsgTo.Length > 0)
						{
							strMsgTo.Trim();

							strMsgTo = strMsgTo.Replace(':', '_');
							strMsgTo = strMsgTo.Replace('*', '_');
							strMsgTo = strMsgTo.Replace('?', '_');
							strMsgTo = strMsgTo.Replace('>', '_');
							strMsgTo = strMsgTo.Replace('<', '_');
							strMsgTo = strMsgTo.Replace('|', '_');
							strMsgTo = strMsgTo.Replace('\"', '_');
							strMsgTo = strMsgTo.Replace('\\', '_');
							strMsgTo = strMsgTo.Replace('/', '_');
							strMsgTo = strMsgTo.Replace('\t', '_');
							strMsgTo = strMsgTo.Replace('\n', '_');
						}
						
						string strEmailTo = textBoxTo.Text.ToString();

						if(strMsgTo.Length > 0 && strEmailTo.Length > 0 )
						{
                            // As with From, the recipient text is matched as a case-insensitive
                            // substring, so part of an address is enough.
                            if( strMsgTo.ToLower().IndexOf(strEmailTo.ToLower(), 0) != -1 ) 
                                iResultProperties++;
						}
					}
				}
				catch
				{
				}

				try
				{
					if(checkBoxDate.Checked)
					{
                        iCheckProperties++;

						System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
						System.DateTime dtseldateto   = dateTimePickerTo.Value;
						System.DateTime dtFromDay= new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
						System.DateTime dtMsgDay = new System.DateTime(dtMsgDate.Year, dtMsgDate.Month, dtMsgDate.Day); 
						int iCompare = System.DateTime.Compare(dtMsgDay, dtFromDay);
						if(iCompare >= 0)
						{
							System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
							iCompare = System.DateTime.Compare(dtMsgDay, dtToDay);
							if(iCompare <= 0)
                                iResultProperties++;
						}
					}
				}
				catch
				{
				}

                int iEmailSize;
                if (checkBoxEmailSize.Checked)
                {
                    try
                    {
                        iCheckProperties++;

                        // Unlike the other checks, a failure while reading the size rejects the
                        // item immediately.
                        iEmailSize = (int)objImapMessageInfo.Size;
                        if (iEmailSize > iEmailSizeLimit)
                            iResultProperties++;
                    }
                    catch
                    {
                        return false;
                    }
                }

                int iMonths = (int)numericUpDownEmailOlder.Value;
                if (checkBoxEmailMonths.Checked)
                {
                    try
                    {
                        iCheckProperties++;
                       
                        System.DateTime dtNow = System.DateTime.Now;                      
                       
                        int months = GetMonthsBetween(dtMsgDate, dtNow);

                        if (months > iMonths)
                            iResultProperties++;
                    }
                    catch
                    {
                        
                    }
                }
				
				// Counts as one filter however many list entries there are.
				if(checkBoxSocialNotification.Checked)
                {
                    try 
                    {
                        iCheckProperties++;

                        // Matches when any listed entry appears in the sender text, ignoring case,
                        // and counts at most once. An empty list leaves the filter unmatched, so
                        // the item is rejected.
                        for (int i = 0; i < listBoxSocial.Items.Count; i++)
                        {
                            string listValue = listBoxSocial.Items[i].ToString();
                            if (strMsgFrom.IndexOf(listValue, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                iResultProperties++;
                                break;
                            }
                        }
                    }
                    catch
                    {
                        
                    }
                }

                if (iCheckProperties == 0)
                    return true;
                else if (iResultProperties > 0 && iCheckProperties == iResultProperties)
                {
                    return true;
                }
            }
			// Reached when not every enabled filter matched, or when no item was given.
			return false;
		}

        /// <summary>
        /// Applies the same rules to a Chilkat email. There is no task or appointment case and no
        /// early exit when every box is clear; with nothing checked, the counts stay zero and the
        /// method returns true.
        /// </summary>
        private bool CheckMessageSave( Chilkat.Email objImapMessageInfo )
		{
		
			string strMsgSubject = objImapMessageInfo.Subject;

			string strMsgFrom = string.Empty;
			try
			{		 
                    // The sender text is the display name and address joined by a comma, so the
                    // From filter can match either one.
                    strMsgFrom = objImapMessageInfo.FromName + ", " + objImapMessageInfo.FromAddress;
			}
			catch
			{

			}

			string strMsgTo = string.Empty;
			try
			{
				// Each recipient adds "name, address;" to the text, in NumTo order.
				for(int i=0;i < objImapMessageInfo.NumTo;i++)
				{
                    string emailName = objImapMessageInfo.GetToName(i);
                    string emailAddress = objImapMessageInfo.GetToAddr(i);
                    strMsgTo = strMsgTo + emailName + ", " + emailAddress;
                    strMsgTo += ";";
                }
			}
			catch
			{

			}

			// EmailDate feeds both the date-range check and the age check.
			System.DateTime dtMsgDate = objImapMessageInfo.EmailDate;

			int iCheckProperties = 0;
			int iResultProperties = 0;

			try
			{
				if(checkBoxSubject.Checked)
				{
                    iCheckProperties++;
					if(strMsgSubject.Length > 0)
					{
						strMsgSubject.Trim();

						strMsgSubject = strMsgSubject.Replace(':', '_');
						strMsgSubject = strMsgSubject.Replace('*', '_');
						strMsgSubject = strMsgSubject.Replace('?', '_');
						strMsgSubject = strMsgSubject.Replace('>', '_');
						strMsgSubject = strMsgSubject.Replace('<', '_');
						strMsgSubject = strMsgSubject.Replace('|', '_');
						strMsgSubject = strMsgSubject.Replace('\"', '_');
						strMsgSubject = strMsgSubject.Replace('\\', '_');
						strMsgSubject = strMsgSubject.Replace('/', '_');
						strMsgSubject = strMsgSubject.Replace('\t', '_');
						strMsgSubject = strMsgSubject.Replace('\n', '_');
						strMsgSubject = strMsgSubject.Replace('\r', '_');
					}

					string strSubjectText = textBoxSubject.Text.ToString();

					if(strMsgSubject.Length > 0 && strSubjectText.Length > 0)
					{
                        if( strMsgSubject.ToLower().IndexOf(strSubjectText.ToLower(), 0) != -1 ) 
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

			try
			{
				if(checkBoxFrom.Checked)
				{
                    iCheckProperties++;
					if(strMsgFrom.Length > 0)
					{
						strMsgFrom.Trim();

						strMsgFrom = strMsgFrom.Replace(':', '_');
						strMsgFrom = strMsgFrom.Replace('*', '_');
						strMsgFrom = strMsgFrom.Replace('?', '_');
						strMsgFrom = strMsgFrom.Replace('>', '_');
						strMsgFrom = strMsgFrom.Replace('<', '_');
						strMsgFrom = strMsgFrom.Replace('|', '_');
						strMsgFrom = strMsgFrom.Replace('\"', '_');
						strMsgFrom = strMsgFrom.Replace('\\', '_');
						strMsgFrom = strMsgFrom.Replace('/', '_');
						strMsgFrom = strMsgFrom.Replace('\t', '_');
						strMsgFrom = strMsgFrom.Replace('\n', '_');
					}

					string strEmailFrom = textBoxFrom.Text.ToString();

					if(strMsgFrom.Length > 0 && strEmailFrom.Length > 0 )
					{
                        if( strMsgFrom.ToLower().IndexOf(strEmailFrom.ToLower(), 0) != -1 ) 
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

			try
			{
				if(checkBoxTo.Checked)
				{
                    iCheckProperties++;
					if(strMsgTo.Length > 0)
					{
						strMsgTo.Trim();

						strMsgTo = strMsgTo.Replace(':', '_');
						strMsgTo = strMsgTo.Replace('*', '_');
						strMsgTo = strMsgTo.Replace('?', '_');
						strMsgTo = strMsgTo.Replace('>', '_');
						strMsgTo = strMsgTo.Replace('<', '_');
						strMsgTo = strMsgTo.Replace('|', '_');
						strMsgTo = strMsgTo.Replace('\"', '_');
						strMsgTo = strMsgTo.Replace('\\', '_');
						strMsgTo = strMsgTo.Replace('/', '_');
						strMsgTo = strMsgTo.Replace('\t', '_');
						strMsgTo = strMsgTo.Replace('\n', '_');
					}
						
					string strEmailTo = textBoxTo.Text.ToString();

					if(strMsgTo.Length > 0 && strEmailTo.Length > 0 )
					{
                        if( strMsgTo.ToLower().IndexOf(strEmailTo.ToLower(), 0) != -1 ) 
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

			try
			{
				if(checkBoxDate.Checked)
				{
                    iCheckProperties++;

					System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
					System.DateTime dtseldateto   = dateTimePickerTo.Value;
					// Day-only inclusive comparison, the same as in the Aspose overload.
					System.DateTime dtFromDay= new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
					System.DateTime dtMsgDay = new System.DateTime(dtMsgDate.Year, dtMsgDate.Month, dtMsgDate.Day); 
					int iCompare = System.DateTime.Compare(dtMsgDay, dtFromDay);
					if(iCompare >= 0)
					{
						System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
						iCompare = System.DateTime.Compare(dtMsgDay, dtToDay);
						if(iCompare <= 0)
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}
		
			// Converted from megabytes to bytes, the same as in the Aspose overload; only messages
			// strictly larger than this pass.
			int iEmailSizeLimit = (int)numericUpDownEmailSize.Value * 1024 * 1024;
			int iEmailSize;
			if(checkBoxEmailSize.Checked)
			{
				try
				{
                    iCheckProperties++;

                    iEmailSize = objImapMessageInfo.Size;
                    if (iEmailSize > iEmailSizeLimit)
                        iResultProperties++;
				}
				catch
				{
					// A failure while reading the size rejects the message at once.
					return false;
				}
			}
    
			int iMonths = (int)numericUpDownEmailOlder.Value;
			if(checkBoxEmailMonths.Checked)
			{
				try
				{
                    iCheckProperties++;

                    System.DateTime dtNow = System.DateTime.Now;                    

                    int months = GetMonthsBetween(dtMsgDate, dtNow);

                    if (months > iMonths)
                        iResultProperties++;
				}
				catch
				{
				}
			}
			
			if(checkBoxSocialNotification.Checked)
			{
				try 
				{
                    iCheckProperties++;

					for(int i = 0; i < listBoxSocial.Items.Count; i++)
					{
						string listValue = listBoxSocial.Items[i].ToString();
						// strMsgFrom may already have been sanitized by the From check above,
						// which replaces characters such as '<' and '>' with underscores.
						if(strMsgFrom.IndexOf(listValue, 0, StringComparison.OrdinalIgnoreCase) != -1)
						{
                            iResultProperties++;
							break;
						}
					}
				}
				catch
				{
				}
			}

            if (iCheckProperties == 0)
                return true;
            else if (iResultProperties > 0 && iCheckProperties == iResultProperties)
            {
                return true;
            }

			return false;
		}

		/// <summary>
		/// Filters a MAPI task by date range only. With the date filter on, two checks are counted,
		/// so both StartDate and DueDate must lie within the chosen days. A task starting 28
		/// February and due 5 March fails a range of 1 to 31 March.
		/// </summary>
		bool CheckTaskSave(MapiTask mapiTask)
		{
			System.DateTime dtStart = mapiTask.StartDate;
			System.DateTime dtDue = mapiTask.DueDate;

			int iCheckProperties = 0;
			int iResultProperties = 0;

			try
			{
				if(checkBoxDate.Checked)
				{
                    iCheckProperties++;

					System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
					System.DateTime dtseldateto   = dateTimePickerTo.Value;
					System.DateTime dtFromDay= new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
					System.DateTime dtTaskDay = new System.DateTime(dtStart.Year, dtStart.Month, dtStart.Day); 
					int iCompare = System.DateTime.Compare(dtTaskDay, dtFromDay);
					if(iCompare >= 0)
					{
						System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
						iCompare = System.DateTime.Compare(dtTaskDay, dtToDay);
						if(iCompare <= 0)
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

			// The same inclusive day test, applied to the due date.
			try
			{
				if(checkBoxDate.Checked)
				{
                    iCheckProperties++;

					System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
					System.DateTime dtseldateto   = dateTimePickerTo.Value;
					System.DateTime dtFromDay= new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
					System.DateTime dtTaskDay = new System.DateTime(dtDue.Year, dtDue.Month, dtDue.Day); 
					int iCompare = System.DateTime.Compare(dtTaskDay, dtFromDay);
					if(iCompare >= 0)
					{
						System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
						iCompare = System.DateTime.Compare(dtTaskDay, dtToDay);
						if(iCompare <= 0)
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

            // With the date filter off, both counts stay zero and every task is kept.
            if (iCheckProperties == 0)
                return true;
            else if (iResultProperties > 0 && iCheckProperties == iResultProperties)
            {
                return true;
            }

			return false;
		}

		/// <summary>
		/// Calendar items follow the task rule, except that StartDate and EndDate must both lie
		/// within the chosen days.
		/// </summary>
		bool CheckCalendarSave(MapiCalendar mapiCalendar)
		{
			System.DateTime dtStart = mapiCalendar.StartDate;
			System.DateTime dtEnd = mapiCalendar.EndDate;

			int iCheckProperties = 0;
			int iResultProperties = 0;

			try
			{
				if(checkBoxDate.Checked)
				{
                    iCheckProperties++;

					System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
					System.DateTime dtseldateto   = dateTimePickerTo.Value;
					System.DateTime dtFromDay= new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
					System.DateTime dtCalendarDay = new System.DateTime(dtStart.Year, dtStart.Month, dtStart.Day); 
					int iCompare = System.DateTime.Compare(dtCalendarDay, dtFromDay);
					if(iCompare >= 0)
					{
						System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
						iCompare = System.DateTime.Compare(dtCalendarDay, dtToDay);
						if(iCompare <= 0)
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

			// The second check uses the end date, so an item that starts inside the range but ends
			// after it is rejected.
			try
			{
				if(checkBoxDate.Checked)
				{
                    iCheckProperties++;

					System.DateTime dtseldatefrom = dateTimePickerFrom.Value;
					System.DateTime dtseldateto   = dateTimePickerTo.Value;
					System.DateTime dtFromDay= new System.DateTime(dtseldatefrom.Year, dtseldatefrom.Month, dtseldatefrom.Day);
					System.DateTime dtCalendarDay = new System.DateTime(dtEnd.Year, dtEnd.Month, dtEnd.Day); 
					int iCompare = System.DateTime.Compare(dtCalendarDay, dtFromDay);
					if(iCompare >= 0)
					{
						System.DateTime dtToDay = new System.DateTime(dtseldateto.Year, dtseldateto.Month, dtseldateto.Day);
						iCompare = System.DateTime.Compare(dtCalendarDay, dtToDay);
						if(iCompare <= 0)
                            iResultProperties++;
					}
				}
			}
			catch
			{
			}

            // Either both date checks matched or, with the date filter off, nothing was counted;
            // every other case returns false.
            if (iCheckProperties == 0)
                return true;
            else if (iResultProperties > 0 && iCheckProperties == iResultProperties)
            {
                return true;
            }

            return false;
		}
    }
}
