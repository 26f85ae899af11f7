/*
 * Reads a recorded session file front to back. After checking the header (start marker, a version
 * not newer than supported, zero attributes, no capabilities), it reads packets, each made of a
 * type byte, a 3 to 6 byte time code, a 1 to 4 byte length and the data. It counts packets and
 * bytes per type and, according to a ParseType bit mask, keeps system metadata, event metadata,
 * missing-data totals and idle gaps between Thinwire packets. Run, ParseIdlePeriod and
 * QueryRecordPolicyResultEvent each reopen the file through InitializeFileReader, which resets the
 * statistics. Each then reads until an EndOfStreamException falls exactly on a packet boundary,
 * closes the reader and sets m_Complete, after which the properties expose the results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SmAudBase;
using SmAudCommon;

namespace SmAudCommon
{
	public class RecordedSessionFileInterpreter
	{
		// Member Variables
		private string																				m_Filename;
        /// <summary>
        /// Opened only when reading the primary file's size throws.
        /// </summary>
        private string                                                              m_FilenameAlt;
		private BinaryReader																m_Reader;
		private bool																				m_Complete;

		private long																				m_FileSize;

		private long																				m_TotalPacketCount;
		/// <summary>
		/// Sum of the 32-bit counts from 4-byte MissingData packets.
		/// </summary>
		private long																				m_MissingDataByteCount;

		private byte																				m_FileMajorVersion;
		private byte																				m_FileMinorVersion;

		/// <summary>
		/// For each metadata kind, a later packet of the same kind replaces an earlier one.
		/// </summary>
		private StartMetadata																m_StartMetadata;
		private LoginMetadata																m_LoginMetadata;
		private EndMetadata																	m_EndMetadata;

        private SRGraphicsInfoMetadata                                              m_SRGraphicsInfoMd;

		private List<EventMetadata>													m_EventMetadataList  ;

		private Dictionary<RecordedSessionFileConstants.PacketType, long> m_PacketCount;
		private Dictionary<RecordedSessionFileConstants.PacketType, long> m_PacketByteCount;

        /// <summary>
        /// Gaps between Thinwire time codes larger than m_IdleInterval; ParseIdlePeriod sets the
        /// interval from seconds multiplied by 1000, and the default is 5000.
        /// </summary>
        private List<IdlePeriod> m_IdlePeriods = new List<IdlePeriod>();
        private double m_IdleInterval = 5000;
        /// <summary>
        /// Time code of the previous Thinwire packet; a value of 0 or less means no packet has been
        /// seen yet.
        /// </summary>
        private double m_LastTimeCode;

        /// <summary>
        /// Each value is a separate bit, so several can be OR-ed into one mask and tested with
        /// &amp;.
        /// </summary>
        private enum ParseType {
            SystemMetaData = 0x1,
            MissingData = 0x10,
            EventMetaData = 0x100,
            IdlePeriods = 0x1000
        }
        /// <summary>
        /// Set once an event whose third dotted type part is the EventOnlyRecord name is read;
        /// QueryRecordPolicyResultEvent stops on it.
        /// </summary>
        public bool bEventOnlyRecord{ get; set; }

		/// <summary>
		/// Validates whether the fileMarker array is of the correct header file format
		/// </summary>
		/// <exception cref="RecordedSessionFileInterpreterException">if file not valid format</exception>
		public static void ValidateFileStartMarker(byte[] fileMarker)
		{
			// A mismatching marker that begins with bytes 1 and 0 is reported as an unsupported
			// version rather than as not a recording.
			if (false == ArrayHelper.IsEqualByteArrays(fileMarker, RecordedSessionFileConstants.FileStartMarker))
			{
                if (fileMarker.Length >= 2 
                    && fileMarker[0] == 1 
                    && fileMarker[1] == 0)
                {
                    throw
                        new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.UnsupportedFileVersion);
                }
				throw
					new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.NotRecordingFile);
			}
		}

        ///<summary>
        ///update idle periods between input performance packets
        ///</summary>
        private double UpdateIdlePeriods(double startTimeCode, double endTimeCode)
        {
            // The comparison is strict: with an interval of 5000, codes 1000 then 7000 add the
            // period (1000, 7000), while codes 1000 then 6000 add nothing. The end code is
            // returned either way, so the caller always advances its last time code.
            if (endTimeCode - startTimeCode > m_IdleInterval)
            {
                m_IdlePeriods.Add(new IdlePeriod(startTimeCode, endTimeCode));
            }
            return endTimeCode;
        }
        ///<summary>
        ///return list of idle periods
        ///<summary>
        public List<IdlePeriod> GetIdlePeriods()
        {
            // Returns the live list, which the next InitializeFileReader clears.
            return m_IdlePeriods;
        }
        public double GetLastTimeCode()
        {
            return m_LastTimeCode;
        }
        ///<summary>
        /// validate completed file marker
        ///<summary>
        public static void ValidateCompletedFileMarker(byte[] fileMarker)
        {
            if (false == ArrayHelper.IsEqualByteArrays(fileMarker, RecordedSessionFileConstants.CompletedFileMarker))
            {
                throw new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.IncompleteFile);
            }
        }


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="filename"></param>
		public RecordedSessionFileInterpreter(string filename)
		{
			m_Filename		= filename;
            m_FilenameAlt   = null;
			// Initialize must run before any parse method, since InitializeFileReader clears the
			// dictionaries it creates.
			Initialize();
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename"></param>
        public RecordedSessionFileInterpreter(string filename, string filenameAlt)
        {
            m_Filename = filename;
            m_FilenameAlt = filenameAlt;
            Initialize();
        }

		/// <summary>
		/// Parses the recorded session file
		/// </summary>
		public void Run()
		{
			Run(false);
		}

        /// <summary>
        /// Scans with only the IdlePeriods bit set, so metadata packets are skipped and the event
        /// list is not filled. InitializeFileReader has just cleared the list, so the Count check
        /// passes whenever the list exists.
        /// </summary>
        public void ParseIdlePeriod(double idleIntervalInSeconds)
        {
            if (InitializeFileReader() == null)
                return;

            m_IdleInterval = idleIntervalInSeconds * 1000;
            if((m_IdlePeriods != null) && (m_IdlePeriods.Count == 0))
            {
                try
                {
                    while(true)
                    {
                        // The loop ends only by an exception: an EndOfStreamException at a packet
                        // boundary ends it normally, and any other exception propagates after the
                        // finally block closes the reader, leaving m_Complete false.
                        ReadRecordedSessionFilePacket((int) ParseType.IdlePeriods);
                    }
                }
                catch(EndOfStreamException _e)
                {
                    Trace.WriteLine(_e.Message);
                }
                finally
                {
                    if (m_Reader != null)
                    {
                        m_Reader.Close();
                        m_Reader = null;
                    }
                }
                m_Complete = true;
            }
        }
 
        private void ReadRecordedSessionFilePacket(int parseType)
        {
            // Get packet type
            RecordedSessionFileConstants.PacketType packetType = (RecordedSessionFileConstants.PacketType)m_Reader.ReadByte();

            // Update packet statistics
            IncrementPacketCount(packetType);

            // Digital signature packet type has an empty packet data
            if (packetType == RecordedSessionFileConstants.PacketType.DigitalSignature)
            {
                // Everything from after the type byte to the end of the file is counted as this
                // packet's size, and moving to the end makes the next type-byte read hit end of
                // file.
                long currentPos = m_Reader.BaseStream.Position;
                m_Reader.BaseStream.Seek(0, SeekOrigin.End);
                m_PacketByteCount[packetType] = m_FileSize - currentPos;
                return;
            }
            try
            {
                // Time code - its first byte holds the length of its variable encoding
                byte timeCodeByte = m_Reader.ReadByte();
                // timeCodeLength counts the bytes after the first one: the top two bits give 0 to
                // 3, plus 2, so the time code is 3 to 6 bytes in total; a first byte of 0x81 gives
                // 2 + 2 = 4 more bytes.
                int timeCodeLength = GetEncodedLength(timeCodeByte) + 2;
                if (packetType == RecordedSessionFileConstants.PacketType.Thinwire)
                {
                    // The low six bits of the first byte are the most significant, and the
                    // remaining bytes follow big-endian: 0x01 then 0x02, 0x03 gives 0x010203 =
                    // 66051.
                    long timecode = timeCodeByte & 0x3F;
                    for (int ii=0; ii < timeCodeLength; ++ii)
                    {
                        timeCodeByte = m_Reader.ReadByte();
                        timecode = timecode << 8;
                        timecode |= timeCodeByte;
                    }
                    if ((parseType & Convert.ToInt32(ParseType.IdlePeriods)) > 0)
                    {
                        // The first Thinwire packet only seeds m_LastTimeCode; each later one
                        // records any long gap and becomes the new last code.
                        m_LastTimeCode = (m_LastTimeCode <= 0) ? timecode : UpdateIdlePeriods(m_LastTimeCode, timecode);
                    }
                }
                else
                {
                    // Other packet types skip the remaining time-code bytes without decoding them,
                    // since the first byte has already been read.
                    m_Reader.BaseStream.Seek(timeCodeLength, SeekOrigin.Current);
                }
                // Get length
                byte firstByte = m_Reader.ReadByte();
                int encodedLength = GetEncodedLength(firstByte);

                // Same scheme as the time code, without the +2: the top two bits count the extra
                // bytes (0 to 3) and the low six bits are the most significant, so 0x41 0x20 gives
                // (0x01 << 8) | 0x20 = 288, at most 30 bits.
                uint length = (uint)(firstByte & 0x3F) << (8 * encodedLength);
                for (int i = encodedLength - 1; i >= 0; i--)
                {
                    byte encodedByte = m_Reader.ReadByte();
                    length |= (uint)encodedByte << (8 * i);
                }

                // Update packet statistics
                long currentLength;
                // The byte statistics add the declared data length only, not the type, time-code
                // or length bytes.
                if (m_PacketByteCount.TryGetValue(packetType, out currentLength))
                {
                    m_PacketByteCount[packetType] = currentLength + length;
                }
                else
                {
                    m_PacketByteCount.Add(packetType, length);
                }

                // Read the data
                bool seek = true;
                // A parser that consumes the data clears seek; otherwise the data is skipped.
                // ReadSRGraphicsMetadataPacket reads nothing, so its packets are skipped through
                // seek staying true.
                switch (packetType)
                {
                    case RecordedSessionFileConstants.PacketType.SystemMetadata:
                        if ((parseType & Convert.ToInt32(ParseType.SystemMetaData)) > 0)
                        {
                            ReadSystemMetadataPacket((int)length);
                            seek = false;
                        }
                        break;
                    case RecordedSessionFileConstants.PacketType.EventMetadata:
                        if ((parseType & Convert.ToInt32(ParseType.EventMetaData)) > 0)
                        {
                            ReadEventMetadataPacket((int)length);
                            seek = false;
                        }
                        break;
                    case RecordedSessionFileConstants.PacketType.SRGraphicsMetadata:
                        ReadSRGraphicsMetadataPacket((int)length);
                        break;
                    case RecordedSessionFileConstants.PacketType.MissingData:
                        if ((parseType & Convert.ToInt32(ParseType.MissingData)) > 0)
                        {
                            ReadMissingDataPacket((int)length);
                            // ReadMissingDataPacket consumes the data only when the length is 4;
                            // for any other length, seek skips the data.
                            seek = (length != sizeof(UInt32));
                        }
                        break;
                    default:
                        seek = true ;
                        break;
                }
                // Seek to the next packet
                if (seek)
                {
                    m_Reader.BaseStream.Seek(length, SeekOrigin.Current);
                }
            }
            catch (EndOfStreamException _e)
            {
                // End of file inside a packet, after its type byte, means the file was cut off
                // mid-packet and is reported as IncompleteFile.
                Trace.WriteLine(_e.Message);
                throw
                    new RecordedSessionFileInterpreterException(
                    RecordedSessionFileInterpreterException.ErrorCodes.IncompleteFile);
                    
            }
        }

        /// <summary>
        /// Resets the counters and idle periods, but not the metadata fields or the event list. It
        /// then resolves the file, checks its extension, opens it and reads the header, leaving the
        /// reader positioned at the first packet. On any failure the stream is closed, m_Reader
        /// stays null and the exception propagates.
        /// </summary>
        private BinaryReader InitializeFileReader()
        {
            m_Reader = null;
            m_Complete = false;
            m_TotalPacketCount = 0;
            m_MissingDataByteCount = 0;
            m_PacketCount.Clear();
            m_PacketByteCount.Clear();
            m_IdlePeriods.Clear();
            FileStream fStream = null;
            try
            {
                string     sFilename = string.Empty;
                try
                {
                    // FileInfo.Length throws when the file does not exist; the alternate path is
                    // then tried if one was given, otherwise the original exception is rethrown.
                    var fileInfo = new FileInfo(m_Filename);
                    m_FileSize = fileInfo.Length;
                    sFilename = m_Filename;
                }
                catch
                {
                    if (!string.IsNullOrEmpty(m_FilenameAlt))
                    {
                        var alternateFileInfo = new FileInfo(m_FilenameAlt);
                        m_FileSize = alternateFileInfo.Length;
                        sFilename = m_FilenameAlt;
                    }
                    else
                        throw;
                }
                // The extension checks use ordinal equality, so ".ICL" is rejected as
                // NotRecordingFile.
                var sFileExtention = Path.GetExtension(sFilename);
                if (sFileExtention == ".icle")
                    throw new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.CannotProcessEncryptedRecording);
                if (sFileExtention == ".iclk")
                    throw new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.CannotProcessRecordingKeyFile);
                if (sFileExtention != ".icl" && sFileExtention != ".tmp")
                    throw new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.NotRecordingFile);

                // The sharing flags let other processes keep writing, reading or deleting the file
                // while it is parsed; the stream uses a 64 KB buffer and a sequential-scan hint.
                fStream = new FileStream(sFilename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, 65536, FileOptions.SequentialScan);
                m_Reader = new BinaryReader(fStream);

                ReadRecordedSessionFileHeader();
            }
            catch (Exception _e)
            {
                m_Reader = null;
                if (null != fStream)
                {
                    fStream.Close() ;
                }
                throw _e;
            }
            return m_Reader;
        }
		/// <summary>
		/// Parses the recorded session file - option to terminate after login metadata is parsed
		/// </summary>
		/// <param name="stopAtLoginMetadata">whether to stop reading after login metadata read</param>
		public void Run(bool stopAtLoginMetadata)
		{
            if (InitializeFileReader() == null)
                return;
			// Parse the file
			try
			{
                if (stopAtLoginMetadata)
                {
                    // Parses only system metadata and stops as soon as login metadata is set; if
                    // the file has none, the loop ends at end of file.
                    while (m_LoginMetadata == null)
                    {
                        ReadRecordedSessionFilePacket(Convert.ToInt32(ParseType.SystemMetaData));
                    }
                }
                else
                {
                    int parseType =
                        Convert.ToInt32(ParseType.SystemMetaData)
                        | Convert.ToInt32(ParseType.MissingData)
                        | Convert.ToInt32(ParseType.EventMetaData)
                        | Convert.ToInt32(ParseType.IdlePeriods);
                    // The event list is cleared only on a full parse; the stop-at-login path
                    // leaves earlier events in place.
                    m_EventMetadataList.Clear();
                    while (true)
                    {
                        ReadRecordedSessionFilePacket(parseType);
                    }
                }
			}
            catch (EndOfStreamException _e)
            {
                Trace.WriteLine(_e.Message);
            }
            finally
            {
                if (m_Reader != null)
                {
                    m_Reader.Close();
                    m_Reader = null;
                }
            }

			// Reached only after an EndOfStreamException at a packet boundary; any other exception
			// leaves m_Complete false.
			m_Complete = true;
		}

		/// <summary>
		/// Parses the recorded session file for recordPolicyResult event
		/// </summary>
		public void QueryRecordPolicyResultEvent()
		{
            if (InitializeFileReader() == null)
                return;
			// Parse the file
			try
			{
                // If an earlier parse already set the flag, no packets are read.
                if (bEventOnlyRecord == false)
                {
                    // Same mask as a full Run but without idle-period tracking.
                    var parseType = Convert.ToInt32(ParseType.SystemMetaData | ParseType.MissingData | ParseType.EventMetaData);
                    m_EventMetadataList.Clear();
                    // The flag is checked after every packet, so parsing stops right after the
                    // packet that marks an event-only recording.
                    while (bEventOnlyRecord == false)
                    {
                        ReadRecordedSessionFilePacket(parseType);
                    }
                }
			}
            catch (EndOfStreamException _e)
            {
                Trace.WriteLine(_e.Message);
            }
            finally
            {
                if (m_Reader != null)
                {
                    m_Reader.Close();
                    m_Reader = null;
                }
            }

			m_Complete = true;
		}

		/// <summary>
		/// Accessor for the file guid
		/// </summary>
		public Guid FileGuid
		{
			get
			{
				// Derived from the primary filename even when the alternate file was opened: the
				// extension is dropped, an "i_" prefix is required and the rest is parsed as a
				// Guid. A missing prefix or unparsable text returns Guid.Empty.
				Guid g = Guid.Empty;
				var recordedSessionFileNameWithoutExt = Path.GetFileNameWithoutExtension(m_Filename);
                var prefix = "i_";
                if (recordedSessionFileNameWithoutExt.StartsWith(prefix))
                {
                    var recordedSessionFileName = recordedSessionFileNameWithoutExt.Remove(0, prefix.Length);
                    try
                    {
                        
                        g = new Guid(recordedSessionFileName);
                    }
                    catch {}
                }
				return g;
			}
		}


		/// <summary>
		/// Accessor for file size
		/// </summary>
		public long FileSize
		{
			get
			{
				return m_FileSize;
			}
		}

		/// <summary>
		/// Accessor for the file position if reader still reading else file size
		/// </summary>
		public long FilePosition
		{
			get
			{
				long filePosition;
				// Reports the file size once complete, the live stream position while reading, and
				// 0 before a parse or after a failed one.
				if (m_Complete)
				{
					filePosition = m_FileSize;
				}
				else if (m_Reader != null)
				{
					filePosition = m_Reader.BaseStream.Position;
				}
				else
				{
					filePosition = 0;
				}
				return filePosition;
			}
		}


		/// <summary>
		/// Accessor to determine if at the end of file
		/// </summary>
		public bool IsComplete
		{
			get
			{
				return m_Complete;
			}
		}


		/// <summary>
		/// Accessor for percent file read so far
		/// </summary>
		public int PercentComplete
		{
			get
			{
				long percentComplete = 0;
				if (m_FileSize > 0)
				{
					// Multiplying before dividing keeps precision in integer math: position 2500
					// of 10000 gives 25.
					percentComplete = (FilePosition * 100) / m_FileSize;
				}
				return Convert.ToInt32(percentComplete);
			}
		}

		/// <summary>
		/// Accessor for major file version
		/// </summary>
		public byte FileMajorVersion
		{
			get { return m_FileMajorVersion; }
		}

		/// <summary>
		/// Accessor for minor file version
		/// </summary>
		public byte FileMinorVersion
		{
			get { return m_FileMinorVersion; }
		}


		/// <summary>
		/// Accessor for counting the usable/unusual part of the recorded file
		/// </summary>
		public long MissingDataByteCount
		{
			get { return m_MissingDataByteCount; }
		}

		/// <summary>
		/// Accessor for total packet count in the recorded file
		/// </summary>
		public long TotalPacketCount
		{
			get { return m_TotalPacketCount; }
		}

		/// <summary>
		/// Accessor for recorded file packet count for packet type
		/// </summary>
		/// <param name="packetType">packet type</param>
		/// <returns></returns>
		public long GetPacketCount(RecordedSessionFileConstants.PacketType packetType)
		{
			long packetCount;
			// A type never seen returns 0.
			if (!m_PacketCount.TryGetValue(packetType, out packetCount))
			{
				packetCount = 0;
			}
			return packetCount;
		}

		/// <summary>
		/// Accessor for recorded file packet byte count for packet type
		/// </summary>
		/// <param name="packetType">packet type</param>
		public long GetPacketByteCount(RecordedSessionFileConstants.PacketType packetType)
		{
			long packetByteCount;
			// Bytes are the declared data lengths summed by ReadRecordedSessionFilePacket, plus
			// the tail size for DigitalSignature.
			if (!m_PacketByteCount.TryGetValue(packetType, out packetByteCount))
			{
				packetByteCount = 0;
			}
			return packetByteCount;
		}

		public StartMetadata StartMetadata { get { return m_StartMetadata; } }
		public LoginMetadata LoginMetadata { get { return m_LoginMetadata; } }
		public EndMetadata EndMetadata { get { return m_EndMetadata; } }
		public List<EventMetadata> EventMetadataList { get { return m_EventMetadataList; } }

		/// <summary>
		/// Initializes data variables
		/// </summary>
		private void Initialize()
		{
            // Also resets bEventOnlyRecord, which otherwise is only ever set to true.
            m_EventMetadataList = new List<EventMetadata>();
			m_PacketCount = new Dictionary<RecordedSessionFileConstants.PacketType, long>();
			m_PacketByteCount = new Dictionary<RecordedSessionFileConstants.PacketType, long>();
            bEventOnlyRecord = false;
		}


		

		/// <summary>
		/// Reads the recording file header
		/// </summary>
		private void ReadRecordedSessionFileHeader()
		{
			// The order matters because each step reads the next bytes of the header.
			ReadRecordedSessionFileStartMarker();
			ReadRecordedSessionFileVersion();
			ReadRecordedSessionFileAttributes();
			ReadRecordedSessionFileCapabilities();
		}

		/// <summary>
		/// Reads the recording file start marker
		/// </summary>
		private void ReadRecordedSessionFileStartMarker()
		{
            ValidateFileStartMarker(m_Reader.ReadBytes(RecordedSessionFileConstants.FileStartMarker.Length));
		}

       

		/// <summary>
		/// Reads the recording file version
		/// </summary>
		private void ReadRecordedSessionFileVersion()
		{
			m_FileMajorVersion = m_Reader.ReadByte();
			m_FileMinorVersion = m_Reader.ReadByte();

			// Discard all versions for beta - any change to file format results in version change
            bool bSupportedVersion = true;
            // A newer major version, or the same major with a newer minor, is rejected; an older
            // major is accepted whatever its minor.
            if (m_FileMajorVersion > RecordedSessionFileConstants.FileMajorVersion)
            {
                bSupportedVersion = false;
            }
            else if ( m_FileMajorVersion == RecordedSessionFileConstants.FileMajorVersion)
            {
 	            if (m_FileMinorVersion > RecordedSessionFileConstants.FileMinorVersion)
                {
                    bSupportedVersion = false;
                }
            }
            else
            {
                bSupportedVersion = true;
            }
           
            if (!bSupportedVersion)
            {
                throw
                    new RecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException.ErrorCodes.UnsupportedFileVersion);
            }
		}

		/// <summary>
		/// Reads the recording file attributes
		/// </summary>
		private void ReadRecordedSessionFileAttributes()
		{
			byte firstAttributeByte = m_Reader.ReadByte();
			byte secondAttributeByte = m_Reader.ReadByte();
			// No attributes defined - first two bytes should be zero.
			if (firstAttributeByte != 0 || secondAttributeByte != 0)
			{
				throw
					new RecordedSessionFileInterpreterException(
					RecordedSessionFileInterpreterException.ErrorCodes.InvalidHeader);
			}
		}


		/// <summary>
		/// Reads the recording file capabilities
		/// </summary>
		private void ReadRecordedSessionFileCapabilities()
		{
			// Each capability is a non-zero byte, a length byte and that many bytes, and the list
			// ends with a zero byte; entries are skipped, but any entry at all makes the header
			// invalid.
			int terminatorCount = 0;
			while (true)
			{
				byte capabilityTerminator = m_Reader.ReadByte();
				if (capabilityTerminator == 0)
				{
					break;
				}
				byte capabilityLength = m_Reader.ReadByte();
				m_Reader.BaseStream.Seek(capabilityLength, SeekOrigin.Current);
				terminatorCount++;
			}
			// No capabilities defined - should have no terminators.
			if (terminatorCount != 0)
			{
				throw
					new RecordedSessionFileInterpreterException(
					RecordedSessionFileInterpreterException.ErrorCodes.InvalidHeader);
			}
		}

		/// <summary>
		/// Update packet stats for given packet type
		/// </summary>
		/// <param name="packetType">packet type</param>
		private void IncrementPacketCount(RecordedSessionFileConstants.PacketType packetType)
		{
			// Counts every packet read, including those whose data is skipped.
			m_TotalPacketCount++;
			long currentPacketCount;
			if (m_PacketCount.TryGetValue(packetType, out currentPacketCount))
			{
				m_PacketCount[packetType] = currentPacketCount + 1;
			}
			else
			{
				m_PacketCount.Add(packetType, 1);
			}
		}

		/// <summary>
		/// Reads the system metadata packet into a system metadata structure and uses the exposed properties
		/// for handling
		/// </summary>
		/// <param name="packetLength">number of bytes in the system metadata packet</param>
		private void ReadSystemMetadataPacket(int packetLength)
		{
			byte[] metadata = m_Reader.ReadBytes(packetLength);
			// A short read means the file ends inside the packet.
			if (metadata.Length == packetLength)
			{
				// System metadata is SOAP-encoded; an unrecognized Metadata subclass is ignored.
				Metadata packet = Metadata.Deserialize(metadata, 0, packetLength, false);
				if (packet is StartMetadata)
				{
					m_StartMetadata = packet as StartMetadata;
				}
                else if (packet is LoginMetadata)
				{
					m_LoginMetadata = packet as LoginMetadata;
				}
				else if (packet is EndMetadata)
				{
					m_EndMetadata = packet as EndMetadata;
				}
                else if (packet is SRGraphicsInfoMetadata)
                {
                    m_SRGraphicsInfoMd = packet as SRGraphicsInfoMetadata;
                }
			}
			else
			{
				throw
					new RecordedSessionFileInterpreterException(
					RecordedSessionFileInterpreterException.ErrorCodes.IncompleteFile);
			}
		}

		/// <summary>
		/// Reads the event event metadata packet into an event metadata structure and uses the exposed
		/// properties for handling
		/// </summary>
		/// <param name="packetLength">number of bytes in the event metadata packet</param>
		private void ReadEventMetadataPacket(int packetLength)
		{
			byte[] metadata = m_Reader.ReadBytes(packetLength);
			if (metadata.Length == packetLength)
			{
				// Event metadata is binary-encoded; records the binder maps to EventMetadata_19_6
				// are not EventMetadata and are not added to the list.
				Metadata packet = Metadata.Deserialize(metadata, 0, packetLength, true);
				if (packet is EventMetadata)
				{
					EventMetadata eventMetadata = packet as EventMetadata;
					m_EventMetadataList.Add(eventMetadata);
                    // is Event Only Recording 
                    if (eventMetadata.type.Split('.')[2] == EventTypeConstants.eventType3Dic[EventType.EventOnlyRecord])
                    {
                        bEventOnlyRecord = true;
                    }
				}
			}
			else
			{
				throw
					new RecordedSessionFileInterpreterException(
					RecordedSessionFileInterpreterException.ErrorCodes.IncompleteFile);
			}
		}

        /// <summary>
        /// Reads nothing, so the caller's seek skips the packet data.
        /// </summary>
        private void ReadSRGraphicsMetadataPacket(int packetLength)
        {
        }

		/// <summary>
		/// Reads the missing data packet into a metadata structure and uses the exposed properties
		/// for handling
		/// </summary>
		/// <param name="packetLength">number of bytes in the missing data packet</param>
		private void ReadMissingDataPacket(int packetLength)
		{
			// Only 4-byte packets are decoded; for any other length nothing is read here.
			if (packetLength == sizeof(UInt32))
			{
				byte[] buffer = m_Reader.ReadBytes(packetLength);
				if (buffer.Length == packetLength)
				{
					// Big-endian: bytes 00 00 01 00 give 256.
					UInt32 missingDataByteCount = (UInt32)(buffer[0] << 24 & 0xFF000000) |
																				(UInt32)(buffer[1] << 16 & 0x00FF0000) |
																				(UInt32)(buffer[2] << 8 & 0x0000FF00) |
																				(UInt32)(buffer[3] & 0x000000FF);

					m_MissingDataByteCount += missingDataByteCount;
				}
				else
				{
					throw
						new RecordedSessionFileInterpreterException(
						RecordedSessionFileInterpreterException.ErrorCodes.IncompleteFile);
				}
			}
		}

		/// <summary>
		/// Gets the encoded length from the first encoded byte (max 4 bytes per spec)
		/// </summary>
		/// <param name="firstByte">first encoded byte</param>
		/// <returns>length of this element (value valid 0-3)</returns>
		private static int GetEncodedLength(byte firstByte)
		{
			// Yields the top two bits, 0 to 3: 0xC0 gives 3 and 0x3F gives 0.
			return (firstByte & 0xC0) >> 6;
		}
	}
}
