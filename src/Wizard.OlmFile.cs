/*
 * Packs a folder tree into an uncompressed ZIP archive that uses Zip64 records, and fills an XML
 * message template with one message's attachments, body, addresses, subject and times.
 * CreateOLMFile lists the folder's entries once and walks that list twice: the first pass writes
 * each local header and the file bytes and records where each header starts, and the second pass
 * writes the central directory from those recorded offsets. The Zip64 end record, its locator and
 * the classic end record then close the file. CreateXMLFile copies the template, edits it as one
 * string element by element, saves attachments through GetAttachmentPath, and writes the result
 * back over the copy.
 */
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
        /// <summary>
        /// Writes every file and folder beneath strFolderPath into a new archive at strOLMPath,
        /// storing file bytes without compression. strFolderPath must not end in a separator,
        /// because each entry name is cut from the full path at its length plus one. A failure
        /// while opening the folder or output, or during the first pass, propagates to the caller;
        /// in the second pass a failing entry is skipped.
        /// </summary>
        private void CreateOLMFile(string strFolderPath, string strOLMPath)
        {
            
            try
            {
                // Holds the file offset of each local header in the order the entries are written;
                // the central directory reads it back by index.
                List<long> lstHeaderOffsets = new List<long>();
                // Entries are listed once, recursively and with folders included, and both passes
                // walk this same array, so the n-th central record is matched by index to the n-th
                // recorded local header offset.
                string[] fileSystemEntries = Directory.GetFileSystemEntries(strFolderPath, "*", SearchOption.AllDirectories);
                FileStream fileStream = File.Create(strOLMPath);
                // Local header prefix: the signature bytes, version needed 45 (the Zip64 level),
                // general-purpose flag 0x0800 so readers treat names as UTF-8, and compression
                // method 0, meaning stored. Every multi-byte field in this archive is written
                // lowest byte first.
                byte[] localHeaderStart = new byte[]
                {
                    80, 75, 3, 4, 45, 0, 0, 8, 0, 0
                };

                int iEntryCount = 0;

                foreach (string path in fileSystemEntries)
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(path);
                        // The entry name is the path relative to strFolderPath with forward
                        // slashes; for example folder C:\out and path C:\out\Inbox\m.xml give
                        // Inbox/m.xml.
                        string strEntryName = path.Remove(0, strFolderPath.Length + 1);
                        strEntryName = strEntryName.Replace("\\", "/");
                        bool blDirectory = false;
                        if (fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            blDirectory = true;
                        }
                        // A trailing slash is how ZIP readers tell a folder entry from an empty
                        // file, so Inbox becomes Inbox/.
                        if (blDirectory)
                        {
                            strEntryName += "/";
                        }
                        iEntryCount++;
                        // The position is taken before any header byte is written, so it is the
                        // exact offset the central record must point back to.
                        long position = fileStream.Position;
                        lstHeaderOffsets.Add(position);
                        fileStream.Write(localHeaderStart, 0, 10);
                        try
                        {
                            // Every entry gets the same fixed DOS time and date bytes; the file's
                            // own times are not read.
                            byte[] modifiedTimeDate = new byte[]
                            {
                                35,
                                62,
                                167,
                                76
                            };
                            fileStream.Write(modifiedTimeDate, 0, 4);
                        }
                        catch (Exception ex)
                        {
                            // A failed timestamp write is only shown to the user and the entry
                            // goes on.
                            MessageBox.Show(ex.Message);
                        }
                        int iFileSize = 0;
                        try
                        {
                            if (!fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                byte[] fileBytes = File.ReadAllBytes(path);
                                // The checksum over the whole file content goes into the CRC
                                // field, lowest byte first.
                                uint crc = Crc32.CountCrc(fileBytes);
                                byte[] crcBytes = new byte[]
                                {
                                    (byte)(crc & 0xFFu),
                                    (byte)((crc >> 8) & 0xFFu),
                                    (byte)((crc >> 16) & 0xFFu),
                                    (byte)((crc >> 24) & 0xFFu)
                                };
                                fileStream.Write(crcBytes, 0, 4);
                                iFileSize = fileBytes.Length;
                                string strFileText = Encoding.UTF8.GetString(fileBytes);
                            }
                            else
                            {
                                // Folders carry no data, so their CRC and both sizes are zero.
                                byte[] zeroCrc = new byte[4];
                                fileStream.Write(zeroCrc, 0, 4);
                            }
                        }
                        catch
                        {
                        }
                        // 0xFFFFFFFF in both the compressed and the uncompressed 32-bit size
                        // fields tells readers that the real sizes are in the Zip64 extra field
                        // written after the name.
                        byte[] zip64SizeMarkers = new byte[]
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
                        fileStream.Write(zip64SizeMarkers, 0, 8);
                        // The name length is the UTF-8 byte count, not the character count, split
                        // into low and high bytes; é.txt has five characters but counts six.
                        short nameLength = (short)Encoding.UTF8.GetByteCount(strEntryName);
                        byte nameLengthLow = (byte)(nameLength & 0xFF);
                        fileStream.WriteByte(nameLengthLow);
                        byte nameLengthHigh = (byte)((nameLength >> 8) & 0xFF);
                        fileStream.WriteByte(nameLengthHigh);
                        // Extra field length 20 is the 4-byte Zip64 block header plus two 8-byte
                        // sizes.
                        byte[] extraFieldLength = new byte[]
                        {
                            20,
                            0
                        };
                        fileStream.Write(extraFieldLength, 0, 2);
                        byte[] nameBytes = Encoding.UTF8.GetBytes(strEntryName);
                        // The name bytes follow directly, then the extra field, matching the two
                        // lengths just written.
                        fileStream.Write(nameBytes, 0, nameBytes.Length);
                        // Zip64 extra block header: ID 1 and a data size of 16 bytes.
                        byte[] zip64ExtraHeader = new byte[]
                        {
                            1,
                            0,
                            16,
                            0
                        };


                        fileStream.Write(zip64ExtraHeader, 0, 4);
                        // Each 8-byte size is the four bytes of the int byte count followed by
                        // four zero bytes, uncompressed size first and compressed size second;
                        // they are equal because data is stored.
                        byte[] sizeBytes = new byte[4]
                        {
                            (byte)(iFileSize & 0xFF),
                            (byte)((iFileSize >> 8) & 0xFF),
                            (byte)((iFileSize >> 16) & 0xFF),
                            (byte)((iFileSize >> 24) & 0xFF)
                        };
                        fileStream.Write(sizeBytes, 0, 4);
                        byte[] zeroBytes = new byte[4];
                        fileStream.Write(zeroBytes, 0, 4);
                        fileStream.Write(sizeBytes, 0, 4);
                        fileStream.Write(zeroBytes, 0, 4);
                        // File bytes follow the header unchanged and the next header starts right
                        // after them: a file named a.txt with 100 bytes at offset 0 takes 30 fixed
                        // header bytes, 5 name bytes, 20 extra bytes and 100 data bytes, so the
                        // next entry is recorded at 155.
                        if (!fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            byte[] fileContent = File.ReadAllBytes(path);
                            fileStream.Write(fileContent, 0, fileContent.Length);
                        }
                    }
                    catch
                    {
                        // An entry whose local header is already written cannot be skipped
                        // without corrupting the archive, so the failure ends the archive.
                        throw;
                    }
                }
                // The central directory begins where the last entry's data ends; this offset goes
                // into the Zip64 end record.
                long centralDirectoryStart = fileStream.Position;
                // Central header prefix: signature, version made by 45, version needed 10, flag
                // 0x0800 for UTF-8 names and method 0 for stored.
                byte[] centralHeaderStart = new byte[]
                {
                    80, 75, 1, 2, 45, 0, 10, 0, 0, 8,
                    0, 0
                };

                // iEntryIndex walks lstHeaderOffsets in step with the entries and advances only
                // after a record's offset has been written.
                int iEntryIndex = 0;
                iEntryCount = 0;
                foreach (string path in fileSystemEntries)
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(path);
                        // Name, folder slash, timestamp, CRC and sizes are computed exactly as in
                        // the first pass, so both records of one entry carry the same values.
                        string strEntryName = path.Remove(0, strFolderPath.Length + 1);
                        strEntryName = strEntryName.Replace("\\", "/");
                        bool blDirectory = false;
                        if (fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            blDirectory = true;
                        }
                        if (blDirectory)
                        {
                            strEntryName += "/";
                        }
                        iEntryCount++;
                        fileStream.Write(centralHeaderStart, 0, 12);
                        try
                        {
                            byte[] modifiedTimeDate = new byte[4]
                            {
                                35,
                                62,
                                167,
                                76
                            };
                            fileStream.Write(modifiedTimeDate, 0, 4);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        int iFileSize = 0;
                        try
                        {
                            if (!fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                byte[] fileBytes = File.ReadAllBytes(path);
                                uint crc = Crc32.CountCrc(fileBytes);
                                byte[] crcBytes = new byte[]
                                {
                                    (byte)(crc & 0xFFu),
                                    (byte)((crc >> 8) & 0xFFu),
                                    (byte)((crc >> 16) & 0xFFu),
                                    (byte)((crc >> 24) & 0xFFu)
                                };
                                fileStream.Write(crcBytes, 0, 4);
                                iFileSize = fileBytes.Length;
                                string strFileText = Encoding.UTF8.GetString(fileBytes);
                            }
                            else
                            {
                                byte[] zeroCrc = new byte[4];
                                fileStream.Write(zeroCrc, 0, 4);
                            }
                        }
                        catch
                        {
                        }
                        byte[] zip64SizeMarkers = new byte[8]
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
                        fileStream.Write(zip64SizeMarkers, 0, 8);
                        short nameLength = (short)Encoding.UTF8.GetByteCount(strEntryName);
                        byte nameLengthLow = (byte)(nameLength & 0xFF);
                        fileStream.WriteByte(nameLengthLow);
                        byte nameLengthHigh = (byte)((nameLength >> 8) & 0xFF);
                        fileStream.WriteByte(nameLengthHigh);
                        // Extra field length 28 is the 4-byte block header plus uncompressed size,
                        // compressed size and local header offset, 8 bytes each.
                        byte[] extraFieldLength = new byte[]
                        {
                            28,
                            0
                        };
                        fileStream.Write(extraFieldLength, 0, 2);
                        // Eight zero bytes fill the comment length, the starting disk number, the
                        // internal attributes and the low two bytes of the external attributes.
                        byte[] zeroFields = new byte[8];
                        fileStream.Write(zeroFields, 0, 8);
                        // The first two bytes complete the external attributes with one fixed
                        // value for files and folders alike; the four 0xFF bytes fill the 32-bit
                        // local header offset so readers take it from the Zip64 field.
                        byte[] attributesAndOffsetMarker = new byte[6]
                        {
                            237,
                            65,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue,
                            byte.MaxValue
                        };
                        fileStream.Write(attributesAndOffsetMarker, 0, 6);
                        byte[] nameBytes = Encoding.UTF8.GetBytes(strEntryName);
                        fileStream.Write(nameBytes, 0, nameBytes.Length);
                        // Zip64 extra block with 24 data bytes: the two sizes, then the 8-byte
                        // offset below.
                        byte[] zip64ExtraHeader = new byte[]
                        {
                            1,
                            0,
                            24,
                            0

                        };
                        fileStream.Write(zip64ExtraHeader, 0, 4);
                        byte[] sizeBytes = new byte[4]
                        {
                            (byte)(iFileSize & 0xFFL),
                            (byte)((iFileSize >> 8) & 0xFF),
                            (byte)((iFileSize >> 16) & 0xFF),
                            (byte)((iFileSize >> 24) & 0xFF)
                        };
                        fileStream.Write(sizeBytes, 0, 4);
                        byte[] zeroBytes = new byte[4];
                        fileStream.Write(zeroBytes, 0, 4);
                        fileStream.Write(sizeBytes, 0, 4);
                        fileStream.Write(zeroBytes, 0, 4);
                        // The offset recorded in the first pass for this entry, written over all
                        // eight bytes lowest first.
                        byte[] offsetBytes = new byte[8]
                        {
                            (byte)(lstHeaderOffsets[iEntryIndex] & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 8) & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 16) & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 24) & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 32) & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 40) & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 48) & 0xFF),
                            (byte)((lstHeaderOffsets[iEntryIndex] >> 56) & 0xFF)
                        };
                        fileStream.Write(offsetBytes, 0, 8);
                        iEntryIndex++;
                    }
                    catch
                    {
                    }
                }
                // The Zip64 end record is written right here, so this position is both the end of
                // the central directory and the offset the locator below points to.
                long centralDirectoryEnd = fileStream.Position;
                // Zip64 end record prefix: signature, record size 44 as an 8-byte value, version
                // made by 45 and version needed 10. The 44 counts what follows the size field: 2+2
                // for versions, 4+4 for disk numbers, and four 8-byte values for entries on this
                // disk, total entries, directory size and directory offset.
                byte[] zip64EndRecordStart = new byte[]
                {
                    80, 75, 6, 6, 44, 0, 0, 0, 0, 0,
                    0, 0, 45, 0, 10, 0
                };



                try
                {
                    fileStream.Write(zip64EndRecordStart, 0, zip64EndRecordStart.Length);
                }
                catch
                {
                }
                // Both disk numbers are zero for a single-file archive.
                byte[] zeros = new byte[8];
                fileStream.Write(zeros, 0, 8);
                // The entry count is the number of local headers written, encoded as an 8-byte
                // value from four count bytes and four zeros, once for this disk and once for the
                // total.
                byte[] entryCountBytes = new byte[4]
                {
                    (byte)(lstHeaderOffsets.Count & 0xFF),
                    (byte)((lstHeaderOffsets.Count >> 8) & 0xFF),
                    (byte)((lstHeaderOffsets.Count >> 16) & 0xFF),
                    (byte)((lstHeaderOffsets.Count >> 24) & 0xFF)
                };
                fileStream.Write(entryCountBytes, 0, 4);
                fileStream.Write(zeros, 0, 4);
                fileStream.Write(entryCountBytes, 0, 4);
                fileStream.Write(zeros, 0, 4);
                // The directory size is the byte span of the central records; each is 46 fixed
                // bytes plus the name plus 28 extra bytes, so a single entry named a.txt gives
                // 46+5+28 = 79.
                byte[] centralDirectorySizeBytes = new byte[8]
                {
                    (byte)((centralDirectoryEnd - centralDirectoryStart) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 8) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 16) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 24) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 32) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 40) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 48) & 0xFF),
                    (byte)(((centralDirectoryEnd - centralDirectoryStart) >> 56) & 0xFF)
                };
                fileStream.Write(centralDirectorySizeBytes, 0, 8);
                // Offset of the first central record from the start of the file.
                byte[] directoryOffsetBytes = new byte[8]
                {
                    (byte)(centralDirectoryStart & 0xFF),
                    (byte)((centralDirectoryStart >> 8) & 0xFF),
                    (byte)((centralDirectoryStart >> 16) & 0xFF),
                    (byte)((centralDirectoryStart >> 24) & 0xFF),
                    (byte)((centralDirectoryStart >> 32) & 0xFF),
                    (byte)((centralDirectoryStart >> 40) & 0xFF),
                    (byte)((centralDirectoryStart >> 48) & 0xFF),
                    (byte)((centralDirectoryStart >> 56) & 0xFF)
                };
                fileStream.Write(directoryOffsetBytes, 0, 8);
                // Zip64 end locator: signature, zero for the disk holding the Zip64 end record,
                // that record's 8-byte offset, and the total disk count.
                byte[] zip64LocatorSignature = new byte[4]
                {
                    80,
                    75,
                    6,
                    7
                };

                try
                {
                    fileStream.Write(zip64LocatorSignature, 0, zip64LocatorSignature.Length);
                }
                catch
                {
                }
                fileStream.Write(zeros, 0, 4);
                // The offset buffer is reused, now holding centralDirectoryEnd, the start of the
                // Zip64 end record.
                directoryOffsetBytes[7] = (byte)((centralDirectoryEnd >> 56) & 0xFF);
                directoryOffsetBytes[6] = (byte)((centralDirectoryEnd >> 48) & 0xFF);
                directoryOffsetBytes[5] = (byte)((centralDirectoryEnd >> 40) & 0xFF);
                directoryOffsetBytes[4] = (byte)((centralDirectoryEnd >> 32) & 0xFF);
                directoryOffsetBytes[3] = (byte)((centralDirectoryEnd >> 24) & 0xFF);
                directoryOffsetBytes[2] = (byte)((centralDirectoryEnd >> 16) & 0xFF);
                directoryOffsetBytes[1] = (byte)((centralDirectoryEnd >> 8) & 0xFF);
                directoryOffsetBytes[0] = (byte)(centralDirectoryEnd & 0xFF);
                fileStream.Write(directoryOffsetBytes, 0, 8);
                // Total number of disks is 1, as a 4-byte value.
                fileStream.WriteByte(1);
                fileStream.Write(zeros, 0, 3);
                // Classic end of central directory record, which readers find first by scanning
                // back from the end of the file.
                byte[] endRecordSignature = new byte[4]
                {
                    80,
                    75,
                    5,
                    6
                };



                try
                {
                    fileStream.Write(endRecordSignature, 0, endRecordSignature.Length);
                }
                catch
                {
                }
                // Sixteen 0xFF bytes set the two disk numbers, the two 2-byte entry counts, the
                // 4-byte directory size and the 4-byte directory offset to their maximum values,
                // which send readers to the Zip64 records; the last two zeros give an empty
                // archive comment.
                byte[] endRecordFields = new byte[18]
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

                try
                {
                    fileStream.Write(endRecordFields, 0, endRecordFields.Length);
                }
                catch
                {
                }
                // Closing flushes buffered bytes to disk; the archive is complete only after this
                // point.
                fileStream.Close();
            }
            catch
            {
                // The caller must know the archive is missing or incomplete.
                throw;
            }
        }
        /// <summary>
        /// Joins an attachment name onto the attachment folder and throws for any name whose
        /// resolved path leaves that folder, such as one containing ..\ segments.
        /// </summary>
        private static string GetAttachmentPath(string strFolder, string strName)
        {
            string strPath = strFolder + "\\" + strName;
            // The folder's full path gets exactly one trailing separator, so a sibling such as
            // att2 cannot pass as a child of att just by sharing the prefix.
            string strBase = Path.GetFullPath(strFolder).TrimEnd('\\', '/') + "\\";
            // Example: folder C:\out\att with name ..\x.txt resolves to C:\out\x.txt, which lacks
            // the prefix C:\out\att\ and throws; name a.pdf resolves to C:\out\att\a.pdf and
            // passes. Case is ignored, as in Windows paths.
            if (!Path.GetFullPath(strPath).StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Attachment name points outside the attachment folder.");
            }
            // The joined path is returned as built, not in its resolved form.
            return strPath;
        }
        /// <summary>
        /// Builds one message's XML file at strXMLPath from the template and saves its attachments
        /// under strFolderPath. Each field is edited in its own try block, so a field whose edit
        /// throws does not stop the fields after it.
        /// </summary>
        private void CreateXMLFile(MailMessage mailMessage, Aspose.Email.Mapi.MapiMessage mapiMessage, string strXMLPath, string strFolderPath)
        {
            try
            {
                // The template comes from the installation folder and is copied over any existing
                // file at strXMLPath before editing.
                string strTemplatePath = strInstallationPath + "\\" + "messsage.dat";
                File.Copy(strTemplatePath, strXMLPath, true);
                // The copy is read as UTF-8, and all edits below work on this one string, written
                // back once at the end.
                byte[] bytes = File.ReadAllBytes(strXMLPath);
                string strXml = Encoding.UTF8.GetString(bytes);
                try
                {
                    string strAttachmentList = string.Empty;
                    // Saved attachments go into this fixed subfolder of the message folder.
                    string strAttachmentFolder = strFolderPath + "\\" + "com.microsoft.__Attachments";
                    // The folder and the list's opening tag are made only when the message has at
                    // least one attachment of either kind; the same test closes and inserts the
                    // list further down.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        if (!Directory.Exists(strAttachmentFolder))
                        {
                            Directory.CreateDirectory(strAttachmentFolder);
                        }
                        try
                        {
                            strAttachmentList = "<OPFMessageCopyAttachmentList" + " xml:space=\"preserve\">";
                        }
                        catch
                        {
                        }
                    }
                    MapiAttachmentCollection attachments = mapiMessage.Attachments;
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        MapiAttachment mapiAttachment = attachments[i];
                        // A MAPI attachment is saved only when the HTML body is non-null and
                        // contains its display name as text; other MAPI attachments are not saved
                        // by this loop.
                        if (mapiMessage.BodyHtml != null && mapiAttachment.DisplayName != null && mapiMessage.BodyHtml.Contains(mapiAttachment.DisplayName))
                        {
                            try
                            {
                                string strContentId = string.Empty;
                                try
                                {
                                    // The content ID is taken from the narrow property tag if
                                    // present, else from the wide one; a failure leaves it empty.
                                    if (mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                    {
                                        strContentId = (mapiAttachment.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) ? mapiAttachment.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() : mapiAttachment.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString());
                                    }
                                }
                                catch
                                {
                                }
                                string strAttachmentName = string.Empty;
                                // The file name falls back from LongFileName to DisplayName to
                                // FileName, and stays empty if all three are null.
                                if (mapiAttachment.LongFileName != null)
                                {
                                    strAttachmentName = mapiAttachment.LongFileName;
                                }
                                else if (mapiAttachment.DisplayName != null)
                                {
                                    strAttachmentName = mapiAttachment.DisplayName;
                                }
                                else if (mapiAttachment.FileName != null)
                                {
                                    strAttachmentName = mapiAttachment.FileName;
                                }
                                // A name that resolves outside the folder throws here, and the
                                // catch below drops only this attachment.
                                string strAttachmentPath = GetAttachmentPath(strAttachmentFolder, strAttachmentName);
                                mapiAttachment.Save(strAttachmentPath);
                                // The element is built only if the save produced a file, and its
                                // size is read from that file on disk.
                                if (File.Exists(strAttachmentPath))
                                {
                                    long length = new FileInfo(strAttachmentPath).Length;
                                    string strAttachmentXml = "<messageAttachment xml:space=\"preserve\"" + " ";
                                    string strExtension = string.Empty;
                                    // The extension comes from the attachment when set, else from
                                    // the text after the last dot in the name, so report.v2.pdf
                                    // gives pdf and a name without a dot gives an empty value.
                                    if (mapiAttachment.Extension != null)
                                    {
                                        strExtension = mapiAttachment.Extension;
                                    }
                                    else
                                    {
                                        int iDotIndex = strAttachmentName.LastIndexOf(".");
                                        if (iDotIndex != -1)
                                        {
                                            strExtension = strAttachmentName.Substring(iDotIndex + 1);
                                        }
                                    }
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentContentExtension=" + "\"" + System.Security.SecurityElement.Escape(strExtension) + "\"" + " ";
                                    // Format D writes the plain decimal byte count with no group
                                    // separators.
                                    string strFileSize = length.ToString("D");
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentContentFileSize=" + "\"" + strFileSize + "\"" + " ";
                                    // The content ID attribute is added only when one was found.
                                    if (strContentId.Length > 0)
                                    {
                                        strAttachmentXml = strAttachmentXml + "OPFAttachmentContentID=" + "\"" + System.Security.SecurityElement.Escape(strContentId) + "\"" + " ";
                                    }

                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentContentType=" + "\"" + mapiAttachment.MimeTag.ToString() + "\"" + " ";
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentName=" + "\"" + System.Security.SecurityElement.Escape(strAttachmentName) + "\"" + " ";
                                    // The URL is the saved path with the text in txtPath plus one
                                    // separator cut off the front and slashes turned forward, so
                                    // C:\out with C:\out\Inbox\com.microsoft.__Attachments\a.pdf
                                    // gives Inbox/com.microsoft.__Attachments/a.pdf; the saved
                                    // path must start with that text.
                                    string strAttachmentUrl = strAttachmentPath.Remove(0, txtPath.Text.ToString().Length + 1);
                                    strAttachmentUrl = strAttachmentUrl.Replace("\\", "/");
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentURL=" + "\"" + System.Security.SecurityElement.Escape(strAttachmentUrl) + "\"" + "></messageAttachment>";
                                    strAttachmentList += strAttachmentXml;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Every MailMessage attachment is saved, with no body test, using its Name for
                    // both the file and the element.
                    using (IEnumerator<Aspose.Email.Attachment> enumerator = mailMessage.Attachments.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Aspose.Email.Attachment current = enumerator.Current;
                            try
                            {
                                // Saving goes through the same folder check, so a Name with ..\
                                // segments is skipped by the catch below.
                                string strAttachmentPath = GetAttachmentPath(strAttachmentFolder, current.Name);
                                current.Save(strAttachmentPath);
                                if (File.Exists(strAttachmentPath))
                                {
                                    long length = new FileInfo(strAttachmentPath).Length;
                                    string strAttachmentXml = "<messageAttachment xml:space=\"preserve\"" + " ";
                                    string strExtension = string.Empty;
                                    // The extension is the text after the last dot in Name, or
                                    // empty when there is no dot.
                                    int iDotIndex = current.Name.LastIndexOf(".");
                                    if (iDotIndex != -1)
                                    {
                                        strExtension = current.Name.Substring(iDotIndex + 1);
                                    }
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentContentExtension=" + "\"" + System.Security.SecurityElement.Escape(strExtension) + "\"" + " ";
                                    string strFileSize = length.ToString("D");
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentContentFileSize=" + "\"" + strFileSize + "\"" + " ";
                                    // The content type is the attachment's media type, such as
                                    // application/pdf.
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentContentType=" + "\"" + current.ContentType.MediaType.ToString() + "\"" + " ";
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentName=" + "\"" + System.Security.SecurityElement.Escape(current.Name) + "\"" + " ";
                                    string strAttachmentUrl = strAttachmentPath.Remove(0, txtPath.Text.ToString().Length + 1);
                                    strAttachmentUrl = strAttachmentUrl.Replace("\\", "/");
                                    strAttachmentXml = strAttachmentXml + "OPFAttachmentURL=" + "\"" + System.Security.SecurityElement.Escape(strAttachmentUrl) + "\"" + "></messageAttachment>";
                                    strAttachmentList += strAttachmentXml;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // The list is closed and placed just before the first plain body tag, so it
                    // sits ahead of the body element. If that tag is absent, Insert gets -1 and
                    // throws, and the enclosing catch drops the whole list while the saved files
                    // stay on disk.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        strAttachmentList = strAttachmentList + "</OPFMessageCopyAttachmentList>";
                        string strStartTag = "<OPFMessageCopyBody";
                        int startIndex = strXml.IndexOf(strStartTag, 0);
                        strXml = strXml.Insert(startIndex, strAttachmentList);
                    }
                }
                catch
                {
                }
                try
                {
                    string strStartTag = string.Empty;
                    string strEndTag = string.Empty;
                    // HTML messages fill the HTML body element; every other body type fills the
                    // plain body element.
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        strStartTag = "<OPFMessageCopyHTMLBody";
                        strEndTag = "</OPFMessageCopyHTMLBody>";
                    }
                    else
                    {
                        strStartTag = "<OPFMessageCopyBody";
                        strEndTag = "</OPFMessageCopyBody>";
                    }
                    // The element is found by its opening tag and the first closing tag after it,
                    // then cut out whole. If the opening tag is absent, IndexOf with start -1
                    // throws before anything is removed, so the template text stays for this
                    // field; the same holds for each field edit below.
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    string strElement = string.Empty;
                    string strBody = string.Empty;
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        strBody = mapiMessage.BodyHtml;
                    }
                    else
                    {
                        strBody = mapiMessage.Body;
                    }
                    // Ampersands are escaped first so the entities made by the next two lines are
                    // not escaped again; a<b & c becomes a&lt;b &amp; c. Quotes need no escaping
                    // because the text is element content.
                    strBody = strBody.Replace("&", "&amp;");
                    strBody = strBody.Replace("<", "&lt;");
                    strBody = strBody.Replace(">", "&gt;");
                    // The new element goes in where the old one began, with xml:space="preserve"
                    // so readers that honour it keep the body's spaces and line breaks.
                    strElement = strStartTag + " xml:space=\"preserve\">" + strBody + strEndTag;
                    strXml = strXml.Insert(startIndex, strElement);
                }
                catch
                {
                }
                // The CC list is built only when there are CC addresses and is added as a new
                // element rather than replacing one from the template.
                try
                {
                    string strCcAddresses = string.Empty;
                    if (mailMessage.CC.Count > 0)
                    {
                        strCcAddresses = strCcAddresses + "<OPFMessageCopyCCAddresses xml:space=\"preserve\">";
                    }

                    for (int j = 0; j < mailMessage.CC.Count; j++)
                    {
                        string strName = mailMessage.CC[j].DisplayName;
                        string strAddress = mailMessage.CC[j].Address;
                        // Each address becomes an emailAddress element with its escaped address
                        // and display name and type 0.
                        strCcAddresses = strCcAddresses + "<emailAddress xml:space=\"preserve\" ";
                        strCcAddresses = strCcAddresses + "OPFContactEmailAddressAddress=" + "\"" + System.Security.SecurityElement.Escape(strAddress) + "\"" + " ";
                        strCcAddresses = strCcAddresses + "OPFContactEmailAddressName=" + "\"" + System.Security.SecurityElement.Escape(strName) + "\"" + " ";
                        strCcAddresses += "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    if (mailMessage.CC.Count > 0)
                    {
                        strCcAddresses += "</OPFMessageCopyCCAddresses>";
                    }
                    // It goes in before the To element, which the To step below rebuilds at the
                    // same position, so CC stays ahead of it.
                    if (mailMessage.CC.Count > 0 && strCcAddresses.Length > 0)
                    {
                        string strStartTag = "<OPFMessageCopyToAddresses";
                        int startIndex = strXml.IndexOf(strStartTag, 0);
                        strXml = strXml.Insert(startIndex, strCcAddresses);
                    }
                }
                catch
                {
                }
                // The From element is rebuilt in place from every From address; with none it is
                // left present but empty.
                try
                {
                    string strStartTag = "<OPFMessageCopyFromAddresses";
                    string strEndTag = "</OPFMessageCopyFromAddresses>";
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    string strFromAddresses = "<OPFMessageCopyFromAddresses xml:space=\"preserve\">";
                    for (int k = 0; k < mailMessage.From.Count; k++)
                    {
                        string strName = mailMessage.From[k].DisplayName;
                        string strAddress = mailMessage.From[k].Address;
                        strFromAddresses = strFromAddresses + "<emailAddress xml:space=\"preserve\" ";
                        strFromAddresses = strFromAddresses + "OPFContactEmailAddressAddress=" + "\"" + System.Security.SecurityElement.Escape(strAddress) + "\"" + " ";
                        strFromAddresses = strFromAddresses + "OPFContactEmailAddressName=" + "\"" + System.Security.SecurityElement.Escape(strName) + "\"" + " ";
                        strFromAddresses += "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    strFromAddresses += "</OPFMessageCopyFromAddresses>";
                    strXml = strXml.Insert(startIndex, strFromAddresses);
                }
                catch
                {
                }
                // The To element is rebuilt the same way from every To address.
                try
                {
                    string strStartTag = "<OPFMessageCopyToAddresses";
                    string strEndTag = "</OPFMessageCopyToAddresses>";
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    string strToAddresses = "<OPFMessageCopyToAddresses xml:space=\"preserve\">";
                    for (int l = 0; l < mailMessage.To.Count; l++)
                    {
                        string strName = mailMessage.To[l].DisplayName;
                        string strAddress = mailMessage.To[l].Address;
                        strToAddresses = strToAddresses + "<emailAddress xml:space=\"preserve\" ";
                        strToAddresses = strToAddresses + "OPFContactEmailAddressAddress=" + "\"" + System.Security.SecurityElement.Escape(strAddress) + "\"" + " ";
                        strToAddresses = strToAddresses + "OPFContactEmailAddressName=" + "\"" + System.Security.SecurityElement.Escape(strName) + "\"" + " ";
                        strToAddresses += "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    strToAddresses += "</OPFMessageCopyToAddresses>";
                    strXml = strXml.Insert(startIndex, strToAddresses);
                }
                catch
                {
                }
                // The subject comes from the MAPI message and is escaped, while the addresses
                // above come from the MailMessage.
                try
                {
                    string strStartTag = "<OPFMessageCopySubject";
                    string strEndTag = "</OPFMessageCopySubject>";
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    string strElement = strStartTag + " xml:space=\"preserve\">" + System.Security.SecurityElement.Escape(mapiMessage.Subject) + strEndTag;
                    strXml = strXml.Insert(startIndex, strElement);
                }
                catch
                {
                }
                // ModDate, ReceivedTime and SentTime are all set from DeliveryTime.
                try
                {
                    string strStartTag = "<OPFMessageCopyModDate";
                    string strEndTag = "</OPFMessageCopyModDate>";
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    // The invariant culture keeps the digits and the Gregorian calendar
                    // independent of the user's locale; the pattern gives year-month-day, a
                    // literal T and 24-hour time, with no fraction or zone.
                    string strDate = mapiMessage.DeliveryTime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string strElement = strStartTag + " xml:space=\"preserve\">" + strDate + strEndTag;
                    strXml = strXml.Insert(startIndex, strElement);
                }
                catch
                {
                }
                // Received time repeats the delivery time value.
                try
                {
                    string strStartTag = "<OPFMessageCopyReceivedTime";
                    string strEndTag = "</OPFMessageCopyReceivedTime>";
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    string strDate = mapiMessage.DeliveryTime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string strElement = strStartTag + " xml:space=\"preserve\">" + strDate + strEndTag;
                    strXml = strXml.Insert(startIndex, strElement);
                }
                catch
                {
                }
                // Sent time uses the same delivery time value.
                try
                {
                    string strStartTag = "<OPFMessageCopySentTime";
                    string strEndTag = "</OPFMessageCopySentTime>";
                    int startIndex = strXml.IndexOf(strStartTag, 0);
                    int endIndex = strXml.IndexOf(strEndTag, startIndex);
                    endIndex += strEndTag.Length;
                    strXml = strXml.Remove(startIndex, endIndex - startIndex);
                    string strDate = mapiMessage.DeliveryTime.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                    string strElement = strStartTag + " xml:space=\"preserve\">" + strDate + strEndTag;
                    strXml = strXml.Insert(startIndex, strElement);
                }
                catch
                {
                }
                // The HTML flag is set to 1 only for HTML bodies; otherwise the template's value
                // stays.
                if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                {
                    try
                    {
                        string strStartTag = "<OPFMessageGetHasHTML";
                        string strEndTag = "</OPFMessageGetHasHTML>";
                        int startIndex = strXml.IndexOf(strStartTag, 0);
                        int endIndex = strXml.IndexOf(strEndTag, startIndex);
                        endIndex += strEndTag.Length;
                        strXml = strXml.Remove(startIndex, endIndex - startIndex);
                        string strElement = strStartTag + " xml:space=\"preserve\">1" + strEndTag;
                        strXml = strXml.Insert(startIndex, strElement);
                    }
                    catch
                    {
                    }
                }
                // The edited string replaces the template copy as UTF-8. Any failure in copying,
                // reading or writing lands in the outer catch, which returns without raising, so
                // callers get no sign that the file was not written.
                File.WriteAllBytes(strXMLPath, Encoding.UTF8.GetBytes(strXml));
            }
            catch
            {
            }
        }
    }
}
