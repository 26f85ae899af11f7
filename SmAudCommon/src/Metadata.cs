/*
 * Turns metadata objects into a memory stream and reads them back from recorded-session chunk
 * bytes. Event and graphics metadata use a BinaryFormatter and all other kinds a SoapFormatter; on
 * reading, the packet type byte picks the formatter, and SAToSRDeserializationBinder resolves
 * every type name, remapping names from other SmAudCommon or SsRecCommon builds onto this assembly
 * and throwing for types outside a fixed set. A chunk is a packet type byte, a 3 to 6 byte time
 * code, a variable-length length field and the data. PurgeInvisableMetaDataFromChunk walks the
 * same layout to cut listed chunks out of a buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Diagnostics;

namespace SmAudCommon
{
    /// <summary>
    /// Maps metadata types serialized by SmAudCommon or SsRecCommon assemblies of other versions
    /// onto the types of this assembly. Event metadata written by versions before 19.9 is mapped
    /// to EventMetadata_19_6. Only types of this assembly and the plain values they hold are resolved.
    /// </summary>
    sealed class SAToSRDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// The version is taken as the text between the first "=" and the next comma, which assumes
        /// "Version=" is the first key in the full assembly name; if that text parses below 19.9,
        /// the type name gets the "_19_6" suffix.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Trace.WriteLine(string.Format("Input typeName: {0} assemblyName: {1}", typeName, assemblyName));
            string assemVerSR = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            Trace.WriteLine(string.Format("assemVerSR: {0}", assemVerSR));
            // A name equal to this assembly's full name passes through unchanged and is only
            // checked against the permitted set.
            if (assemblyName != assemVerSR)
            {
                if (assemblyName.StartsWith("SmAudCommon") 
                    || assemblyName.StartsWith("SsRecCommon"))
                {
                    if (typeName == "SmAudCommon.EventMetadata")
                    {
                        try
                        {
                            Version evtDateBreak = Version.Parse("19.9");
                            int startOffset = assemblyName.IndexOf("=");
                            startOffset++;
                            int versionEndOffset = assemblyName.IndexOf(",", startOffset);
                            if (Version.Parse(assemblyName.Substring(startOffset, 
                                versionEndOffset - startOffset)) < evtDateBreak)
                            {
                               typeName += "_19_6";
                            }
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine(string.Format("parser {0} error, {1}",
                                assemblyName, e.ToString()));
                        }
                    }
                    // Any SmAudCommon or SsRecCommon name, whatever its version, is redirected to
                    // this assembly so Type.GetType finds the local type.
                    assemblyName = assemVerSR;
                }
            }
            Trace.WriteLine(string.Format("Output typeName: {0}, assemblyName: {1}", typeName, assemblyName));
            Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
            // Type.GetType returns null for an unknown name; that case and any type outside the
            // permitted set both throw SerializationException, which aborts the whole Deserialize
            // call.
            if (type == null || !IsPermittedType(type))
            {
                throw new SerializationException(string.Format("Type {0}, {1} is not permitted in metadata", typeName, assemblyName));
            }
            return type;
        }

        /// <summary>
        /// Arrays of any nesting are unwrapped to their element type first, so string[][] is judged
        /// as string.
        /// </summary>
        private static bool IsPermittedType(Type type)
        {
            while (type.IsArray)
            {
                type = type.GetElementType();
            }
            return type.Assembly == typeof(Metadata).Assembly
                || type.IsPrimitive
                || type.IsEnum
                || type == typeof(string)
                || type == typeof(Guid)
                || type == typeof(DateTime)
                || type == typeof(TimeSpan)
                || type == typeof(decimal);
        }
    }

	[Serializable]
	abstract public class Metadata
	{
      public MemoryStream Serialize()
      {
         MemoryStream stream = new MemoryStream();

         // The event metadata are serialized using a binary formatter because they are written into the
         // log file and not inserted into the database (as opposed to non-event metadata)
         IFormatter formatter;
         // GetType is compared exactly, so a subclass of EventMetadata or SRGraphicsMetadata is
         // written with SOAP, not binary.
         if (GetType() == typeof(EventMetadata) || GetType() == typeof(SRGraphicsMetadata))
         {
            formatter = new BinaryFormatter {
                AssemblyFormat = FormatterAssemblyStyle.Simple,
                TypeFormat = FormatterTypeStyle.TypesWhenNeeded
            };
         }
         else
         {
            formatter = new SoapFormatter{AssemblyFormat = FormatterAssemblyStyle.Simple};
         }
         formatter.Serialize(stream, this);
         // Rewound so the caller can read the stream from its first byte.
         stream.Position = 0;
         return stream;
      }

      /// <summary>
      /// Returns null unless the byte at chunkOffset marks event or system metadata; the same byte
      /// then selects binary or SOAP decoding.
      /// </summary>
      public static Metadata DeserializeFromChunk(byte[] recordedData, int chunkOffset)
      {
          if (recordedData[chunkOffset] != (byte)RecordedSessionFileConstants.PacketType.EventMetadata
             && recordedData[chunkOffset] != (byte)RecordedSessionFileConstants.PacketType.SystemMetadata)
          {
              return null;
          }
          bool isEventMetadata = (recordedData[chunkOffset] == (byte)RecordedSessionFileConstants.PacketType.EventMetadata);
          chunkOffset++;

          // skip TimeCode length
          SkipChunkTimeCodeLength(recordedData, ref chunkOffset);

          int recordLengthAvailable = recordedData.Length - chunkOffset;
          // chunkOffset is passed by ref, and its updated value is used below as the start of the
          // data.
          int chunkDataLength = RecordedSessionFileEncoding.DecodeVariableLengthLength(recordedData , ref chunkOffset , recordLengthAvailable);

          Trace.WriteLine(string.Format("DeserializeFromChunk-isEventMetadata: {0}; chunkDataLength: {1}; chunkOffset: {2}",
              isEventMetadata, chunkDataLength, chunkOffset));

          // Read META-DATA.
          return Metadata.Deserialize(recordedData, chunkOffset, chunkDataLength, isEventMetadata);
      }
       
      /// <summary>
      /// For each listed chunk, the end is found from the type byte, time code, length field and
      /// data length; the bytes between removed chunks are then copied into a shorter array.
      /// Offsets must be ascending and non-overlapping for the copies to line up. Example: a
      /// 100-byte buffer with one chunk spanning 10 to 30 yields an 80-byte array holding bytes 0
      /// to 9 followed by bytes 30 to 99.
      /// </summary>
      public static byte[] PurgeInvisableMetaDataFromChunk (byte[] recordedData, List<int> chunkOffsetList)
      {
          int recordStartPosition = 0;
          int fillPosition = 0;
          int DeletedDataLength = 0;
          var invisableInfoList = new List<int[]>();
          foreach (int chunkOffset in chunkOffsetList)
          {
              int[] invisableInfo = new int[2];
              invisableInfo[0] = chunkOffset;

              int offset = chunkOffset;
              offset++;
              // skip TimeCode length
              SkipChunkTimeCodeLength(recordedData, ref offset);

              int recordLengthAvailable = recordedData.Length - offset;
              int chunkDataLength = RecordedSessionFileEncoding.DecodeVariableLengthLength(recordedData, ref offset, recordLengthAvailable);

              int chunkOffsetEnd = offset + chunkDataLength;
              invisableInfo[1] = chunkOffsetEnd;

              invisableInfoList.Add(invisableInfo);
              DeletedDataLength += (chunkOffsetEnd - chunkOffset);
          }

          byte[] newData = new byte[recordedData.Length - DeletedDataLength];
          foreach (int[] _info in invisableInfoList)
          {
              int CopyLength = _info[0] - recordStartPosition;
              // CopyLength is zero when a chunk starts at 0 or right after the previous one, so
              // nothing is copied.
              if (CopyLength > 0)
              {
                  System.Array.Copy(recordedData, recordStartPosition, newData, fillPosition, CopyLength);
                  fillPosition += CopyLength;
              }
              recordStartPosition = _info[1];
          }
          // Copies whatever follows the last removed chunk.
          if (( recordedData.Length - recordStartPosition)>0)
              System.Array.Copy(recordedData, recordStartPosition, newData, fillPosition, recordedData.Length - recordStartPosition);
          return newData;
      }

      public static Metadata Deserialize(Byte[] buffer, int offset, int length, bool isEventMetadata)
      {
         Metadata result = null;
         // A negative length returns null without reading.
         if (length >= 0)
         {
            // The stream covers only the slice, so Position 0 is buffer[offset].
            MemoryStream stream = new MemoryStream(buffer, offset, length);
            stream.Position = 0;
            IFormatter formatter;
            // The choice must match Serialize: binary for event metadata, SOAP for everything
            // else.
            if (isEventMetadata)
            {
                 formatter = new BinaryFormatter();
            }
            else
            {
                 formatter = new SoapFormatter();
            }

            formatter.Binder = new SAToSRDeserializationBinder();
            result = (Metadata) formatter.Deserialize(stream);
         }
         return result;
      }

      /// <summary>
      /// skip chunk timecode length.
      /// </summary>
      private static void SkipChunkTimeCodeLength(byte[] recordedData, ref int offset)
      {
          // The top two bits of the first time-code byte give its total size: 0x45 >> 6 is 1, so 4
          // bytes are skipped. A byte shifted right by 6 is always 0 to 3, so the index is always
          // in range; an offset past the end throws inside the try, which is swallowed, and offset
          // is left unchanged.
          int[] encodedLengths = new int[] { 3, 4, 5, 6 };
          try
          {
              int encodeLenIdx = recordedData[offset] >> 6;
              offset += encodedLengths[encodeLenIdx];
          }
          catch (Exception)
          {
          }
      }

      /// <summary>
      /// Protected, so only subclasses can be instantiated.
      /// </summary>
      protected Metadata()
      {
      }
   }
}
