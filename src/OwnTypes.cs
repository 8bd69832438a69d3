using System;

namespace QuadeRio
{
    /// <summary>
    /// One row of the source list and of the saving-option list: the text shown in column 0
    /// ("Name") and the text the rows are grouped by in column 1 ("Group").
    /// </summary>
    public class Source
    {
        public Source(string name, string group)
        {
            Name = name;
            Group = group;
        }

        public Source(Source source)
            : this(source.Name, source.Group)
        {
        }

        public string Name { get; set; }

        public string Group { get; set; }
    }

    public class FolderInfoClass
    {
    }

    /// <summary>
    /// The status values passed to MessageStatusConnect.
    /// </summary>
    public static class ConnectStatusType
    {
        public const int ConnectingMailServer = 0;
        public const int ConnectSuccessfully = 1;
        public const int ConnectingIMAPError = -1;
    }

    /// <summary>
    /// Positions of the cloud targets in the saving-option list.
    /// </summary>
    public enum OutputSaveType
    {
        Gmail = 18,
        Yahoo = 20,
        Rediffmail = 21,
        Microsoft365 = 24,
        G_Suite = 27,
        IBM = 28,
        Amazon_WorkMail = 29,
        IceWarp = 30,
        SmarterMail = 31
    }

    /// <summary>
    /// The CRC-32 (polynomial 0xEDB88320) that the ZIP headers of the OLM file carry.
    /// </summary>
    public static class Crc32
    {
        private static readonly uint[] crcTable = CreateTable();

        private static uint[] CreateTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint value = i;
                for (int bit = 0; bit < 8; bit++)
                    value = (value & 1) != 0 ? 0xEDB88320u ^ (value >> 1) : value >> 1;
                table[i] = value;
            }
            return table;
        }

        public static uint CountCrc(byte[] data)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }
    }
}

namespace OutlookStorage
{
}

namespace NotesFunction
{
}

namespace MailBeeSol
{
}
