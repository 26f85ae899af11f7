/*
 * Serializable carriers for a chunk of log data, holding its file position, a MoreFlag
 * continuation marker, an int array and a byte array. DataMessageExt adds a session id, a context
 * session guid and a server name, and can be built from a DataMessage by copying its fields while
 * stamping its own version.
 */
using System;
namespace SmAudCommon
{
    [Serializable]
    public sealed class DataMessage
    {
        /// <summary>
        /// Each class stamps its own version constant in its constructor, so the two layouts carry
        /// different version values.
        /// </summary>
        const int CurrentVersion = 257;

        public DataMessage()
        {
            version = CurrentVersion;
            filePosition = 0;
            moreFlag = MoreFlag.MoreMessages; 
        }
        public int          version;
        public Guid         guid;
        public long         filePosition;
        public MoreFlag     moreFlag;
        public int[]        metaData;       // metadata
        public byte[]       logData;        // log data
    }

    [Serializable]
    public class DataMessageExt
    {
        const int CurrentVersion = 258;

        public DataMessageExt()
        {
            version = CurrentVersion;
            filePosition = 0;
            moreFlag = MoreFlag.MoreMessages;
            ctxSessionGuid = System.Guid.Empty;
        }
        /// <summary>
        /// Array.ConvertAll with an identity lambda yields new arrays, so later changes to the
        /// source message's arrays do not reach this copy; null arrays stay null, CpsSessionId
        /// stays 0 and ServerName stays empty.
        /// </summary>
        public DataMessageExt (DataMessage dataMesage)
        {
            version = CurrentVersion;
            filePosition = dataMesage.filePosition;
            moreFlag = dataMesage.moreFlag;
            guid = dataMesage.guid;
            ctxSessionGuid = System.Guid.Empty;

            if (dataMesage.metaData != null)
            {
                metaData = Array.ConvertAll(dataMesage.metaData, a => a);
            }
            if (dataMesage.logData != null)
            {
                logData = Array.ConvertAll(dataMesage.logData, a => a);
            }
        }

        public int          version;
        public Guid         guid;
        public int          CpsSessionId;
        public long         filePosition;
        public MoreFlag     moreFlag;

        public int[]        metaData;       // metadata
        public byte[]       logData;        // log data

        public Guid         ctxSessionGuid;
        public String       ServerName = string.Empty;

    }
}
