using Aspose.Email;
using Aspose.Email.Mapi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace QuadeRio
{
    public partial class Wizard : Form
    {
        private void CreateOLMFile(string strFolderPath, string strOLMPath)
        {
            
            try
            {
                List<long> list = new List<long>();
                string text = string.Empty;
                string[] fileSystemEntries = Directory.GetFileSystemEntries(strFolderPath, "*", SearchOption.AllDirectories);
                FileStream fileStream = File.Create(strOLMPath);
                byte[] array = new byte[]
                {
                    80, 75, 3, 4, 45, 0, 0, 8, 0, 0
                };

                int value = 0;

                string[] array2 = fileSystemEntries;
                foreach (string path in array2)
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(path);
                        string text2 = string.Empty;
                        string text3 = path;
                        text2 = text3.Remove(0, strFolderPath.Length + 1);
                        text2 = text2.Replace("\\", "/");
                        bool flag = false;
                        if (fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            text2 += "/";
                        }
                        value++;
                        long position = fileStream.Position;
                        list.Add(position);
                        fileStream.Write(array, 0, 10);
                        try
                        {
                            byte[] buffer = new byte[]
                            {
                                35,
                                62,
                                167,
                                76
                            };
                            fileStream.Write(buffer, 0, 4);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        string text4 = string.Empty;
                        int num = 0;
                        try
                        {
                            if (!fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                string path2 = path;
                                byte[] array3 = File.ReadAllBytes(path2);
                                uint value2 = Crc32.CountCrc(array3);
                                byte[] buffer2 = new byte[]
                                {
                                    (byte)(value2 & 0xFFu),
                                    (byte)((value2 >> 8) & 0xFFu),
                                    (byte)((value2 >> 16) & 0xFFu),
                                    (byte)((value2 >> 24) & 0xFFu)
                                };
                                fileStream.Write(buffer2, 0, 4);
                                num = array3.Length;
                                string @string = Encoding.UTF8.GetString(array3);
                            }
                            else
                            {
                                byte[] buffer3 = new byte[4];
                                byte[] array4 = buffer3;
                                fileStream.Write(array4, 0, 4);
                            }
                        }
                        catch
                        {
                        }
                        byte[] buffer4 = new byte[]
                        {
                            255,
                            255,
                            255,
                            255,
                            255,
                            255,
                            255,
                            255
                        };
                        fileStream.Write(buffer4, 0, 8);
                        string text5 = text2;
                        short num2 = (short)Encoding.UTF8.GetByteCount(text5);
                        byte value3 = (byte)(num2 & 0xFF);
                        fileStream.WriteByte(value3);
                        byte value4 = (byte)((num2 >> 8) & 0xFF);
                        fileStream.WriteByte(value4);
                        byte[] buffer5 = new byte[]
                        {
                            20,
                            0
                        };
                        fileStream.Write(buffer5, 0, 2);
                        byte[] bytes = Encoding.UTF8.GetBytes(text5);
                        fileStream.Write(bytes, 0, bytes.Length);
                        byte[] buffer6 = new byte[]
                        {
                            1,
                            0,
                            16,
                            0
                        };


                        fileStream.Write(buffer6, 0, 4);
                        byte[] buffer7 = new byte[4]
                        {
                            (byte)(num & 0xFF),
                            (byte)((num >> 8) & 0xFF),
                            (byte)((num >> 16) & 0xFF),
                            (byte)((num >> 24) & 0xFF)
                        };
                        byte[] array5 = buffer7;
                        fileStream.Write(array5, 0, 4);
                        byte[] buffer8 = new byte[4];
                        byte[] array6 = buffer8;
                        fileStream.Write(array6, 0, 4);
                        fileStream.Write(array5, 0, 4);
                        fileStream.Write(array6, 0, 4);
                        if (!fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            string path3 = path;
                            byte[] buffer9 = File.ReadAllBytes(path3);
                            fileStream.Write(buffer9, 0, buffer9.Length);
                        }
                    }
                    catch
                    {
                        // An entry whose local header is already written cannot be skipped
                        // without corrupting the archive, so the failure ends the archive.
                        throw;
                    }
                }
                long position2 = fileStream.Position;
                byte[] array7 = new byte[]
                {
                    80, 75, 1, 2, 45, 0, 10, 0, 0, 8,
                    0, 0
                };

                int num3 = 0;
                value = 0;
                string[] array8 = fileSystemEntries;
                foreach (string text6 in array8)
                {
                    try
                    {
                        FileInfo fileInfo2 = new FileInfo(text6);
                        string text7 = string.Empty;
                        string text3 = text6;
                        text7 = text3.Remove(0, strFolderPath.Length + 1);
                        text7 = text7.Replace("\\", "/");
                        bool flag = false;
                        if (fileInfo2.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            text7 += "/";
                        }
                        value++;
                        fileStream.Write(array7, 0, 12);
                        try
                        {
                            byte[] buffer10 = new byte[4]
                            {
                                35,
                                62,
                                167,
                                76
                            };
                            fileStream.Write(buffer10, 0, 4);
                        }
                        catch (Exception ex2)
                        {
                            MessageBox.Show(ex2.Message);
                        }
                        string text8 = string.Empty;
                        int num4 = 0;
                        try
                        {
                            if (!fileInfo2.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                string path4 = text6;
                                byte[] array9 = File.ReadAllBytes(path4);
                                uint value5 = Crc32.CountCrc(array9);
                                byte[] buffer11 = new byte[]
                                {
                                    (byte)(value5 & 0xFFu),
                                    (byte)((value5 >> 8) & 0xFFu),
                                    (byte)((value5 >> 16) & 0xFFu),
                                    (byte)((value5 >> 24) & 0xFFu)
                                };
                                fileStream.Write(buffer11, 0, 4);
                                num4 = array9.Length;
                                string @string2 = Encoding.UTF8.GetString(array9);
                            }
                            else
                            {
                                byte[] buffer12 = new byte[4];
                                byte[] array10 = buffer12;
                                fileStream.Write(array10, 0, 4);
                            }
                        }
                        catch
                        {
                        }
                        byte[] buffer13 = new byte[8]
                        {
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue
                        };
                        fileStream.Write(buffer13, 0, 8);
                        string text9 = text7;
                        short num5 = (short)Encoding.UTF8.GetByteCount(text9);
                        byte value6 = (byte)(num5 & 0xFF);
                        fileStream.WriteByte(value6);
                        byte value7 = (byte)((num5 >> 8) & 0xFF);
                        fileStream.WriteByte(value7);
                        byte[] buffer14 = new byte[]
                        {
                            28,
                            0
                        };
                        byte[] buffer15 = buffer14;
                        fileStream.Write(buffer15, 0, 2);
                        byte[] buffer16 = new byte[8];
                        byte[] array11 = buffer16;
                        fileStream.Write(array11, 0, 8);
                        byte[] buffer17 = new byte[6]
                        {
                            237,
                            65,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue
                        };
                        fileStream.Write(buffer17, 0, 6);
                        byte[] bytes2 = Encoding.UTF8.GetBytes(text9);
                        fileStream.Write(bytes2, 0, bytes2.Length);
                        byte[] buffer18 = new byte[]
                        {
                            1,
                            0,
                            24,
                            0

                        };
                        fileStream.Write(buffer18, 0, 4);
                        byte[] buffer19 = new byte[4]
                        {
                            (byte)((long)num4 & 0xFFL),
                            (byte)((num4 >> 8) & 0xFF),
                            (byte)((num4 >> 16) & 0xFF),
                            (byte)((num4 >> 24) & 0xFF)
                        };
                        byte[] array12 = buffer19;
                        fileStream.Write(array12, 0, 4);
                        byte[] buffer20 = new byte[4];
                        byte[] array13 = buffer20;
                        fileStream.Write(array13, 0, 4);
                        fileStream.Write(array12, 0, 4);
                        fileStream.Write(array13, 0, 4);
                        byte[] buffer21 = new byte[8]
                        {
                            (byte)(list[num3] & 0xFF),
                            (byte)((list[num3] >> 8) & 0xFF),
                            (byte)((list[num3] >> 16) & 0xFF),
                            (byte)((list[num3] >> 24) & 0xFF),
                            (byte)((list[num3] >> 32) & 0xFF),
                            (byte)((list[num3] >> 40) & 0xFF),
                            (byte)((list[num3] >> 48) & 0xFF),
                            (byte)((list[num3] >> 56) & 0xFF)
                        };
                        byte[] array14 = buffer21;
                        fileStream.Write(array14, 0, 8);
                        num3++;
                    }
                    catch
                    {
                    }
                }
                long position3 = fileStream.Position;
                byte[] array15 = new byte[]
                {
                    80, 75, 6, 6, 44, 0, 0, 0, 0, 0,
                    0, 0, 45, 0, 10, 0
                };



                try
                {
                    fileStream.Write(array15, 0, array15.Length);
                }
                catch
                {
                }
                byte[] buffer22 = new byte[8];
                byte[] array17 = buffer22;
                fileStream.Write(array17, 0, 8);
                byte[] buffer23 = new byte[4]
                {
                    (byte)(list.Count & 0xFF),
                    (byte)((list.Count >> 8) & 0xFF),
                    (byte)((list.Count >> 16) & 0xFF),
                    (byte)((list.Count >> 24) & 0xFF)
                };
                byte[] array18 = buffer23;
                fileStream.Write(array18, 0, 4);
                fileStream.Write(array17, 0, 4);
                fileStream.Write(array18, 0, 4);
                fileStream.Write(array17, 0, 4);
                byte[] buffer24 = new byte[8]
                {
                    (byte)((position3 - position2) & 0xFF),
                    (byte)(((position3 - position2) >> 8) & 0xFF),
                    (byte)(((position3 - position2) >> 16) & 0xFF),
                    (byte)(((position3 - position2) >> 24) & 0xFF),
                    (byte)(((position3 - position2) >> 32) & 0xFF),
                    (byte)(((position3 - position2) >> 40) & 0xFF),
                    (byte)(((position3 - position2) >> 48) & 0xFF),
                    (byte)(((position3 - position2) >> 56) & 0xFF)
                };
                byte[] array19 = buffer24;
                fileStream.Write(array19, 0, 8);
                byte[] buffer25 = new byte[8]
                {
                    (byte)(position2 & 0xFF),
                    (byte)((position2 >> 8) & 0xFF),
                    (byte)((position2 >> 16) & 0xFF),
                    (byte)((position2 >> 24) & 0xFF),
                    (byte)((position2 >> 32) & 0xFF),
                    (byte)((position2 >> 40) & 0xFF),
                    (byte)((position2 >> 48) & 0xFF),
                    (byte)((position2 >> 56) & 0xFF)
                };
                byte[] array20 = buffer25;
                fileStream.Write(array20, 0, 8);
                byte[] buffer26 = new byte[4]
                {
                    80,
                    75,
                    6,
                    7
                };

                byte[] array21 = buffer26;
                try
                {
                    fileStream.Write(array21, 0, array21.Length);
                }
                catch
                {
                }
                fileStream.Write(array17, 0, 4);
                array20[7] = (byte)((position3 >> 56) & 0xFF);
                array20[6] = (byte)((position3 >> 48) & 0xFF);
                array20[5] = (byte)((position3 >> 40) & 0xFF);
                array20[4] = (byte)((position3 >> 32) & 0xFF);
                array20[3] = (byte)((position3 >> 24) & 0xFF);
                array20[2] = (byte)((position3 >> 16) & 0xFF);
                array20[1] = (byte)((position3 >> 8) & 0xFF);
                array20[0] = (byte)(position3 & 0xFF);
                fileStream.Write(array20, 0, 8);
                fileStream.WriteByte(1);
                fileStream.Write(array17, 0, 3);
                byte[] buffer27 = new byte[4]
                {
                    80,
                    75,
                    5,
                    6
                };

                byte[] array22 = buffer27;


                try
                {
                    fileStream.Write(array22, 0, array22.Length);
                }
                catch
                {
                }
                byte[] buffer28 = new byte[18]
                {
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    0,
                    0
                };

                byte[] array23 = buffer28;
                try
                {
                    fileStream.Write(array23, 0, array23.Length);
                }
                catch
                {
                }
                fileStream.Close();
            }
            catch
            {
                // The caller must know the archive is missing or incomplete.
                throw;
            }
        }
        private static string GetAttachmentPath(string strFolder, string strName)
        {
            string strPath = strFolder + "\\" + strName;
            string strBase = Path.GetFullPath(strFolder).TrimEnd('\\', '/') + "\\";
            if (!Path.GetFullPath(strPath).StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Attachment name points outside the attachment folder.");
            }
            return strPath;
        }
        private void CreateXMLFile(MailMessage mailMessage, Aspose.Email.Mapi.MapiMessage mapiMessage, string strXMLPath, string strFolderPath)
        {
            try
            {
                string text = strInstallationPath + "\\" + "messsage.dat";
                File.Copy(text, strXMLPath, true);
                byte[] bytes = File.ReadAllBytes(strXMLPath);
                string text2 = Encoding.UTF8.GetString(bytes);
                try
                {
                    string text3 = string.Empty;
                    string text4 = strFolderPath + "\\" + "com.microsoft.__Attachments";
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        if (!Directory.Exists(text4))
                        {
                            Directory.CreateDirectory(text4);
                        }
                        try
                        {
                            string text5 = "<OPFMessageCopyAttachmentList";
                            text3 = text5 + " xml:space=\"preserve\">";
                        }
                        catch
                        {
                        }
                    }
                    MapiAttachmentCollection attachments = mapiMessage.Attachments;
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        MapiAttachment mapiAttachment = attachments[i];
                        if (mapiMessage.BodyHtml != null && mapiAttachment.DisplayName != null && mapiMessage.BodyHtml.Contains(mapiAttachment.DisplayName))
                        {
                            try
                            {
                                string text6 = string.Empty;
                                try
                                {
                                    if (mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                    {
                                        text6 = (mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) ? mapiAttachment.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() : mapiAttachment.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString());
                                    }
                                }
                                catch
                                {
                                }
                                string text7 = string.Empty;
                                if (mapiAttachment.LongFileName != null)
                                {
                                    text7 = mapiAttachment.LongFileName;
                                }
                                else if (mapiAttachment.DisplayName != null)
                                {
                                    text7 = mapiAttachment.DisplayName;
                                }
                                else if (mapiAttachment.FileName != null)
                                {
                                    text7 = mapiAttachment.FileName;
                                }
                                string text8 = GetAttachmentPath(text4, text7);
                                mapiAttachment.Save(text8);
                                if (File.Exists(text8))
                                {
                                    long length = new FileInfo(text8).Length;
                                    string text9 = "<messageAttachment xml:space=\"preserve\"" + " ";
                                    string text10 = string.Empty;
                                    if (mapiAttachment.Extension != null)
                                    {
                                        text10 = mapiAttachment.Extension;
                                    }
                                    else
                                    {
                                        int num = text7.LastIndexOf(".");
                                        if (num != -1)
                                        {
                                            text10 = text7.Substring(num + 1);
                                        }
                                    }
                                    string text11 = text9;
                                    text9 = text11 + "OPFAttachmentContentExtension=" + "\"" + System.Security.SecurityElement.Escape(text10) + "\"" + " ";
                                    text11 = "D";
                                    string text12 = length.ToString(text11);
                                    string text13 = text9;
                                    text9 = text13 + "OPFAttachmentContentFileSize=" + "\"" + text12 + "\"" + " ";
                                    if (text6.Length > 0)
                                    {
                                        string text14 = text9;
                                        text9 = text14 + "OPFAttachmentContentID=" + "\"" + System.Security.SecurityElement.Escape(text6) + "\"" + " ";
                                    }

                                    string text15 = text9;
                                    text9 = text15 + "OPFAttachmentContentType=" + "\"" + mapiAttachment.MimeTag.ToString() + "\"" + " ";
                                    string text16 = text9;
                                    text9 = text16 + "OPFAttachmentName=" + "\"" + System.Security.SecurityElement.Escape(text7) + "\"" + " ";
                                    string text17 = string.Empty;
                                    string text18 = text8;
                                    text17 = text18.Remove(0, txtPath.Text.ToString().Length + 1);
                                    text17 = text17.Replace("\\", "/");
                                    string text19 = text9;
                                    text9 = text19 + "OPFAttachmentURL=" + "\"" + System.Security.SecurityElement.Escape(text17) + "\"" + "></messageAttachment>";
                                    text3 += text9;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    using (IEnumerator<Aspose.Email.Attachment> enumerator = mailMessage.Attachments.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Aspose.Email.Attachment current = enumerator.Current;
                            try
                            {
                                string text20 = GetAttachmentPath(text4, current.Name);
                                current.Save(text20);
                                if (File.Exists(text20))
                                {
                                    long length2 = new FileInfo(text20).Length;
                                    string text21 = "<messageAttachment xml:space=\"preserve\"" + " ";
                                    string text22 = string.Empty;
                                    int num2 = current.Name.LastIndexOf(".");
                                    if (num2 != -1)
                                    {
                                        text22 = current.Name.Substring(num2 + 1);
                                    }
                                    string text23 = text21;
                                    text21 = text23 + "OPFAttachmentContentExtension=" + "\"" + System.Security.SecurityElement.Escape(text22) + "\"" + " ";
                                    text23 = "D";
                                    string text24 = length2.ToString(text23);
                                    string text25 = text21;
                                    text21 = text25 + "OPFAttachmentContentFileSize=" + "\"" + text24 + "\"" + " ";
                                    string text26 = text21;
                                    text21 = text26 + "OPFAttachmentContentType=" + "\"" + current.ContentType.MediaType.ToString() + "\"" + " ";
                                    string text27 = text21;
                                    text21 = text27 + "OPFAttachmentName=" + "\"" + System.Security.SecurityElement.Escape(current.Name) + "\"" + " ";
                                    string text28 = string.Empty;
                                    string text29 = text20;
                                    text28 = text29.Remove(0, txtPath.Text.ToString().Length + 1);
                                    text28 = text28.Replace("\\", "/");
                                    string text30 = text21;
                                    text21 = text30 + "OPFAttachmentURL=" + "\"" + System.Security.SecurityElement.Escape(text28) + "\"" + "></messageAttachment>";
                                    text3 += text21;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        string text31 = text3;
                        text3 = text31 + "</OPFMessageCopyAttachmentList>";
                        string value = "<OPFMessageCopyBody";
                        int startIndex = text2.IndexOf(value, 0);
                        text2 = text2.Insert(startIndex, text3);
                    }
                }
                catch
                {
                }
                try
                {
                    string text32 = string.Empty;
                    string text33 = string.Empty;
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        text32 = "<OPFMessageCopyHTMLBody";
                        text33 = "</OPFMessageCopyHTMLBody>";
                    }
                    else
                    {
                        text32 = "<OPFMessageCopyBody";
                        text33 = "</OPFMessageCopyBody>";
                    }
                    int num3 = text2.IndexOf(text32, 0);
                    int num4 = text2.IndexOf(text33, num3);
                    num4 += text33.Length;
                    text2 = text2.Remove(num3, num4 - num3);
                    string text34 = string.Empty;
                    string text35 = string.Empty;
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        text35 = mapiMessage.BodyHtml;
                    }
                    else
                    {
                        text35 = mapiMessage.Body;
                    }
                    text35 = text35.Replace("&", "&amp;");
                    text35 = text35.Replace("<", "&lt;");
                    text35 = text35.Replace(">", "&gt;");
                    text34 = text32 + " xml:space=\"preserve\">" + text35 + text33;
                    text2 = text2.Insert(num3, text34);
                }
                catch
                {
                }
                try
                {
                    string text36 = string.Empty;
                    if (mailMessage.CC.Count > 0)
                    {
                        string text37 = text36;
                        text36 = text37 + "<OPFMessageCopyCCAddresses xml:space=\"preserve\">";
                    }

                    for (int j = 0; j < mailMessage.CC.Count; j++)
                    {
                        string user = mailMessage.CC[j].DisplayName;
                        string address6 = mailMessage.CC[j].Address;
                        string text38 = text36;
                        text36 = text38 + "<emailAddress xml:space=\"preserve\" ";
                        string text39 = text36;
                        text36 = text39 + "OPFContactEmailAddressAddress=" + "\"" + System.Security.SecurityElement.Escape(address6) + "\"" + " ";
                        string text40 = text36;
                        text36 = text40 + "OPFContactEmailAddressName=" + "\"" + System.Security.SecurityElement.Escape(user) + "\"" + " ";
                        text36 += "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    if (mailMessage.CC.Count > 0)
                    {
                        text36 += "</OPFMessageCopyCCAddresses>";
                    }
                    if (mailMessage.CC.Count > 0 && text36.Length > 0)
                    {
                        string value2 = "<OPFMessageCopyToAddresses";
                        int startIndex2 = text2.IndexOf(value2, 0);
                        text2 = text2.Insert(startIndex2, text36);
                    }
                }
                catch
                {
                }
                try
                {
                    string value3 = "<OPFMessageCopyFromAddresses";
                    string value4 = "</OPFMessageCopyFromAddresses>";
                    int num5 = text2.IndexOf(value3, 0);
                    int num6 = text2.IndexOf(value4, num5);
                    num6 += value4.Length;
                    text2 = text2.Remove(num5, num6 - num5);
                    string text41 = string.Empty;
                    text41 = "<OPFMessageCopyFromAddresses xml:space=\"preserve\">";
                    for (int k = 0; k < mailMessage.From.Count; k++)
                    {
                        string user2 = mailMessage.From[k].DisplayName;
                        string address8 = mailMessage.From[k].Address;
                        string text42 = text41;
                        text41 = text42 + "<emailAddress xml:space=\"preserve\" ";
                        string text43 = text41;
                        text41 = text43 + "OPFContactEmailAddressAddress=" + "\"" + System.Security.SecurityElement.Escape(address8) + "\"" + " ";
                        string text44 = text41;
                        text41 = text44 + "OPFContactEmailAddressName=" + "\"" + System.Security.SecurityElement.Escape(user2) + "\"" + " ";
                        text41 += "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    text41 += "</OPFMessageCopyFromAddresses>";
                    text2 = text2.Insert(num5, text41);
                }
                catch
                {
                }
                try
                {
                    string value5 = "<OPFMessageCopyToAddresses";
                    string value6 = "</OPFMessageCopyToAddresses>";
                    int num7 = text2.IndexOf(value5, 0);
                    int num8 = text2.IndexOf(value6, num7);
                    num8 += value6.Length;
                    text2 = text2.Remove(num7, num8 - num7);
                    string text45 = string.Empty;
                    text45 = "<OPFMessageCopyToAddresses xml:space=\"preserve\">";
                    for (int l = 0; l < mailMessage.To.Count; l++)
                    {
                        string user3 = mailMessage.To[l].DisplayName;
                        string address10 = mailMessage.To[l].Address;
                        string text46 = text45;
                        text45 = text46 + "<emailAddress xml:space=\"preserve\" ";
                        string text47 = text45;
                        text45 = text47 + "OPFContactEmailAddressAddress=" + "\"" + System.Security.SecurityElement.Escape(address10) + "\"" + " ";
                        string text48 = text45;
                        text45 = text48 + "OPFContactEmailAddressName=" + "\"" + System.Security.SecurityElement.Escape(user3) + "\"" + " ";
                        text45 += "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    text45 += "</OPFMessageCopyToAddresses>";
                    text2 = text2.Insert(num7, text45);
                }
                catch
                {
                }
                try
                {
                    string value7 = "<OPFMessageCopySubject";
                    string value8 = "</OPFMessageCopySubject>";
                    int num9 = text2.IndexOf(value7, 0);
                    int num10 = text2.IndexOf(value8, num9);
                    num10 += value8.Length;
                    text2 = text2.Remove(num9, num10 - num9);
                    string text49 = string.Empty;
                    text49 = value7 + " xml:space=\"preserve\">" + System.Security.SecurityElement.Escape(mapiMessage.Subject) + value8;
                    text2 = text2.Insert(num9, text49);
                }
                catch
                {
                }
                try
                {
                    string value9 = "<OPFMessageCopyModDate";
                    string value10 = "</OPFMessageCopyModDate>";
                    int num11 = text2.IndexOf(value9, 0);
                    int num12 = text2.IndexOf(value10, num11);
                    num12 += value10.Length;
                    text2 = text2.Remove(num11, num12 - num11);
                    string text50 = mapiMessage.DeliveryTime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string text51 = string.Empty;
                    text51 = value9 + " xml:space=\"preserve\">" + text50 + value10;
                    text2 = text2.Insert(num11, text51);
                }
                catch
                {
                }
                try
                {
                    string value11 = "<OPFMessageCopyReceivedTime";
                    string value12 = "</OPFMessageCopyReceivedTime>";
                    int num13 = text2.IndexOf(value11, 0);
                    int num14 = text2.IndexOf(value12, num13);
                    num14 += value12.Length;
                    text2 = text2.Remove(num13, num14 - num13);
                    string text52 = mapiMessage.DeliveryTime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string text53 = string.Empty;
                    text53 = value11 + " xml:space=\"preserve\">" + text52 + value12;
                    text2 = text2.Insert(num13, text53);
                }
                catch
                {
                }
                try
                {
                    string value13 = "<OPFMessageCopySentTime";
                    string value14 = "</OPFMessageCopySentTime>";
                    int num15 = text2.IndexOf(value13, 0);
                    int num16 = text2.IndexOf(value14, num15);
                    num16 += value14.Length;
                    text2 = text2.Remove(num15, num16 - num15);
                    string text54 = mapiMessage.DeliveryTime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string text55 = string.Empty;
                    text55 = value13 + " xml:space=\"preserve\">" + text54 + value14;
                    text2 = text2.Insert(num15, text55);
                }
                catch
                {
                }
                if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                {
                    try
                    {
                        string value15 = "<OPFMessageGetHasHTML";
                        string value16 = "</OPFMessageGetHasHTML>";
                        int num17 = text2.IndexOf(value15, 0);
                        int num18 = text2.IndexOf(value16, num17);
                        num18 += value16.Length;
                        text2 = text2.Remove(num17, num18 - num17);
                        string text56 = string.Empty;
                        text56 = value15 + " xml:space=\"preserve\">1" + value16;
                        text2 = text2.Insert(num17, text56);
                    }
                    catch
                    {
                    }
                }
                File.WriteAllBytes(strXMLPath, Encoding.UTF8.GetBytes(text2));
            }
            catch
            {
            }
        }
    }
}
