/*
 * Decodes one monitor event from a byte buffer and names its event type. ParseEventPayload reads a
 * header of six two-byte big-endian fields: type code, searchable flag, text offset and length,
 * data offset and length. The offsets are counted from the header's start. EventType turns the
 * code into a name through EventTypeConstants.eventType3Dic, and that name picks how text and data
 * are decoded. Names starting with "App" are read as two-byte units keeping only the low byte as
 * ASCII. All others are read as big-endian UTF-16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SmAudCommon;
using System.Diagnostics;

namespace SmAudCommon
{
    /// <summary>
    /// The u- and o-prefixed fields keep the raw header values after parsing, while type, text,
    /// data and searchable hold the decoded results.
    /// </summary>
    public class MonitorEvent
    {
        public int uEventType;
        public int uSearchable;

        public int oText;
        public int uTextLen;

        public int oData;
        public int uDataLen;

        public EventType type;
        public string text;
        public byte[] data;
        public byte searchable;

        public MonitorEvent()
        {
            uEventType = 0;
            uSearchable = 0;
            oText = 0;
            uTextLen = 0;
            oData = 0;
            uDataLen = 0;
            text = string.Empty;
            searchable = 0;
        }

        /// <summary>
        /// The buffer must hold 12 header bytes at offset, plus text and data at offset+oText and
        /// offset+oData, or array indexing throws IndexOutOfRangeException.
        /// </summary>
        public void ParseEventPayload(byte[] buffer, int offset, bool checkEnabled)
        {
            int index = offset;
            int byte1, byte0;

            // Each field is two bytes, high byte first, so each value falls in 0..65535; bytes
            // 0x01 0x2C give (1 << 8) + 44 = 300.
            byte1 = (buffer[index++] & 0xFF);
            byte0 = buffer[index++];
            uEventType = (byte1 << 8) + byte0;
            byte1 = (buffer[index++] & 0xFF);
            byte0 = buffer[index++];
            uSearchable = (byte1 << 8) + byte0;
            byte1 = (buffer[index++] & 0xFF);
            byte0 = buffer[index++];
            oText = (byte1 << 8) + byte0;
            byte1 = (buffer[index++] & 0xFF);
            byte0 = buffer[index++];
            uTextLen = (byte1 << 8) + byte0;

            byte1 = (buffer[index++] & 0xFF);
            byte0 = buffer[index++];
            oData = (byte1 << 8) + byte0;
            byte1 = (buffer[index++] & 0xFF);
            byte0 = buffer[index++];
            uDataLen = (byte1 << 8) + byte0;

            Trace.WriteLine(string.Format("Event header (1): uEventType {0} uSearchable {1} oText {2}",
                    uEventType, uSearchable, oText));
            Trace.WriteLine(string.Format("Event header (2): uTextLen {0} oData {1} uDataLen {2}",
                    uTextLen, oData, uDataLen));

            // A code missing from the dictionary yields "UnKnown", which does not start with
            // "App", so such events take the UTF-16 branch.
            type = new EventType(uEventType);
            // Any nonzero flag becomes 1, so searchable is only ever 0 or 1.
            searchable = uSearchable == 0 ? (byte)0 : (byte)1;
   
            // Among the dictionary names, this matches AppStart, AppEnd, AppNotResponding and
            // AppUninstalled, but not UnexpectedAppExit.
            if (type.eventType3.StartsWith("App"))
            {
                text = ParseTwoByteAnsiiString(buffer, offset + oText, uTextLen);
                string rawData = ParseTwoByteAnsiiString(buffer, offset + oData, uDataLen);
                // data is re-encoded from the decoded string, so it holds one byte per character,
                // which is uDataLen / 2 bytes.
                data = Encoding.ASCII.GetBytes(rawData);
                Trace.WriteLine("Fetched event from message:" + type.ToString() + "-" + (searchable == 0 ? "False" : "True") + "-" + text
                    + "-" + Encoding.ASCII.GetString(data));
            }
            else
            {
                text = ParseTwoByteUnicodeString(buffer, offset + oText, uTextLen);
                string rawData = ParseTwoByteUnicodeString(buffer, offset + oData, uDataLen);
                // Here data ends up as the big-endian UTF-16 bytes of the decoded string.
                data = Encoding.BigEndianUnicode.GetBytes(rawData);
                Trace.WriteLine("Fetched event from message:" + type.ToString() + "-" + (searchable == 0 ? "False" : "True") + "-" + text
                    + "-" + Encoding.BigEndianUnicode.GetString(data));
            }
        }

        /// <summary>
        /// length counts bytes, and only the second byte of each pair is kept; bytes 00 41 00 42
        /// with length 4 give "AB". With an odd length the last byte is skipped, and the extra slot
        /// in tmpByte is never decoded.
        /// </summary>
        public string ParseTwoByteAnsiiString(byte[] buffer, int offset, int length)
        {
            byte[] tmpByte = new byte[length / 2 + 1];

            for (int i = 0; i < length / 2; i++)
            {
                tmpByte[i] = buffer[offset + i * 2 + 1];
            }

            return (Encoding.ASCII.GetString(tmpByte, 0, length / 2));
        }

        /// <summary>
        /// Copies length bytes from offset and decodes them as big-endian UTF-16; bytes 00 41 00 42
        /// give "AB".
        /// </summary>
        public string ParseTwoByteUnicodeString(byte[] buffer, int offset, int length)
        {
            byte[] tmpByte = new byte[length];

            for (int i = 0; i < length; i++)
            {
                tmpByte[i] = buffer[offset + i];
            }

            return (Encoding.BigEndianUnicode.GetString(tmpByte));
        }
    }

    /// <summary>
    /// The constants for registry through popup events equal the dictionary values for codes 26 to
    /// 39, so they can be compared with EventType.eventType3.
    /// </summary>
    public static class EventTypeConstants
    {
        //Event monitor types
        public const string REG_EVENT = "REG_EVENT";
        public const string REG_EVENT_CREATE_KEY = "RegistryCreate";
        public const string REG_EVENT_DELETE_KEY = "RegistryDelete";
        public const string REG_EVENT_SET_VALUE_KEY = "RegistrySetValue";
        public const string REG_EVENT_DELETE_VALUE_KEY = "RegistryDeleteValue";
        public const string REG_EVENT_RENAME_KEY = "RegistryRename";

        public const string USER_ACCOUNT_MODIFICATION = "UserAccountModification";

        public const string UNEXPECTED_APP_EXIT = "UnexpectedAppExit";
        public const string APP_NOT_RESPONDING = "AppNotResponding";

        public const string NEW_APP_INSTALLED = "NewAppInstalled";
        public const string APP_UNINSTALLED = "AppUninstalled";

        public const string RDP_CONNECTION = "RDPConnection";

        public const string PERFDATA = "PerfData";

        public const string POPUP_WINDOWS = "PopupWindows";

        public static string eventType1 = "Obrotro";
        public static string eventType2 = "EventMonitor";
        /// <summary>
        /// Keyed by the two-byte type code read from the event header.
        /// </summary>
        public static Dictionary<int, string> eventType3Dic = new Dictionary<int, string> 
        { 
            {1, "GenericUSBDriveAttach"}, 
            {2, "CDMUSBDriveAttach"}, 
            {3, "AppStart"}, 
            {4, "AppEnd"}, 
            {5, "FileRename"}, 
            {6, "FileMoveOrDelete"}, 
            {7, "FileDelete"}, 
            {8, "FileCreate"}, 
            {9, "WebBrowsing"}, 
            {10, "TopMost"}, 
            {11, "IdleStart"}, 
            {12, "IdleEnd"}, 
            {13, "Clipboard"}, 
            {14, "EventOnlyRecord"},
                {15, "FILE_EVENT"},
                {16, "FILE_EVENT_H2C_DND"},
                {17, "FILE_EVENT_C2H_DND"},
                {18, "FILE_EVENT_H2C_CNP"},
                {19, "FILE_EVENT_C2H_CNP"},
                {20, "FILE_EVENT_H2C_FT"},
                {21, "FILE_EVENT_C2H_FT"},
                {22, "FILE_COPY_H2C_HOOK"},
                {23, "FILE_COPY_C2H_HOOK"},
                {24, "FILE_MOVE_H2C_HOOK"},
                {25, "FILE_MOVE_C2H_HOOK"},
                {26, "REG_EVENT"},
                {27, "RegistryCreate"},
                {28, "RegistryDelete"},
                {29, "RegistrySetValue"},
                {30, "RegistryDeleteValue"},
                {31, "RegistryRename"},
                {32, "UserAccountModification"},
                {33, "UnexpectedAppExit"},
                {34, "AppNotResponding"},
                {35, "NewAppInstalled"},
                {36, "AppUninstalled"},
                {37, "RDPConnection"},
                {38, "PerfData"},
                {39, "PopupWindows"}
            };
    }

    public class EventType
    {
        // Key of "EventOnlyRecord" in EventTypeConstants.eventType3Dic.
        public const int EventOnlyRecord = 14;
        public bool enabled;
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", eventType1, eventType2, eventType3);
        }

        public string eventType1 = EventTypeConstants.eventType1;
        public string eventType2 = EventTypeConstants.eventType2;
        public string eventType3 = string.Empty;

        /// <summary>
        /// Code 3 resolves to "AppStart", and ToString then joins eventType1, eventType2 and
        /// "AppStart" with dots.
        /// </summary>
        public EventType(int _eventType3)
        {
            eventType3 = "UnKnown";
            if (EventTypeConstants.eventType3Dic.ContainsKey(_eventType3))
            {
                eventType3 = EventTypeConstants.eventType3Dic[_eventType3];
            }
        }
    }
}
