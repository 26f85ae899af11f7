using System;

namespace SmAudCommon
{
	/// <summary>
	/// Helper class used to facilitate the variable length length encoding and time encoding.
	///
	/// Length encoding has 4 variants because the longest packets are the packets that contain
	/// the AudioOut compressed data.  The length of an AudioOut packet needs to be encoded up to:
	/// - a packet with 1 table (< 15ms before something bad happens)
	///      2604 bytes compressed -> 3883 bytes uncompressed + 16 (size of the packet header) = 3899
	/// - a packet with 6 tables (quality of sound starts to drop precipitously, though only a static noise)
	///      86 * 3883 = 333938 bytes compressed -> 331204 bytes uncompressed + 16 = 333954 bytes
	/// - a packet with 20 tables (the maximum the TmSp800 allows between packets)
	///      511 * 3883 = 1984213 bytes compressed -> 1983004 bytes uncompressed + 16 = 1983020 bytes
	///
	/// 2 bits = 1 byte encoding  -> up to 63 (2^6 - 1) bytes
	/// 2 bits = 2 byte encoding  -> up to 16383 (2^14 - 1) bytes
	/// 2 bits = 3 byte encoding  -> up to 4194303 (2^22 - 1) bytes
	/// 2 bits = 4 byte encoding  -> up to 1073741823 (2^30 - 1) bytes
	///
	/// If I ever get to the point where the largest packet is bigger than 2^30 - 1, then
	/// the length encoding/decoding will need to be changed.
	///
	/// Time encoding has basically the same constraints as the length encoding.
	/// Time encoding has 4 variants, but since the time encoding range needs to be different
	/// than the length encoding, the length of the encoding needs to be different.
	///
	/// 2 bits = 3 byte encoding  -> up to 4194303 (2^22 - 1) ticks
	/// 2 bits = 4 byte encoding  -> up to 1073741823 (2^30 - 1) ticks
	/// 2 bits = 5 byte encoding  -> up to 274877906943 (2^38 - 1) ticks
	/// 2 bits = 6 byte encoding  -> up to 70368744177663 (2^46 - 1) ticks
	/// </summary>
	public class RecordedSessionFileEncoding
	{
		/// <summary>
		/// Number of bits in a byte.
		/// </summary>
		private const int BitsPerByte = 8;

		/// <summary>
		/// Different sized fixed-encodings of a time value.
		/// </summary>
		private static int[] TimeEncodingLengths = new [] { 3, 4, 5, 6 };

		/// <summary>
		/// Different sized variable-encodings of length values.
		/// </summary>
		private static int[] LengthEncodingLength = new [] { 1, 2, 3, 4 };

		/// <summary>
		/// The 1st byte of a variable-encoded time field value contains 2 bits that indicate
		/// the length of the variable-encoded time field.  This array contains all of the possible
		/// values of those 2 bits after they are masked into the high 2 bits of the 1st byte.
		/// </summary>
		private static byte[] EncodedTimeLengthEncoding = new byte[] { 0x00, 0x40, 0x80, 0xC0 };

		/// <summary>
		/// This member converts 4 bytes from a byte array to a 32-bit unsigned integer.
		/// </summary>
		/// <param name="buffer">Byte array containing the byte data to convert to an integer.</param>
		/// <param name="offset">Position within the byte array to interpret as an int.</param>
    [CLSCompliant(false)]
		public static uint ExtractUInt32(byte[] buffer, int offset)
		{
			return (((((uint)buffer[offset]) << 24) & 0xFF000000)
				  | ((((uint)buffer[offset + 1]) << 16) & 0xFF0000)
				  | ((((uint)buffer[offset + 2]) << 8) & 0xFF00)
                  | ((uint)buffer[offset + 3] & 0xFF));
		}

		/// <summary>
		/// This member converts 8 bytes from a byte array to a 64-bit Int64.
		/// </summary>
		public static long ExtractInt64(byte[] buffer, int offset)
		{
			return (((((long)buffer[offset]) << 56) & unchecked((long)0xFF00000000000000))
				  | ((((long)buffer[offset + 1]) << 48) & 0xFF000000000000L)
				  | ((((long)buffer[offset + 2]) << 40) & 0xFF0000000000L)
                  | ((((long)buffer[offset + 3]) << 32) & 0xFF00000000L)
				  | ((((long)buffer[offset + 4]) << 24) & 0xFF000000L)
				  | ((((long)buffer[offset + 5]) << 16) & 0xFF0000L)
				  | ((((long)buffer[offset + 6]) << 8) & 0xFF00L)
				  | ((long)buffer[offset + 7] & 0xFF));
		}

		/// <summary>
		/// This member converts a length value to its variable-length encoding.
		/// The number of bytes in the conversion is determined by the number - if more
		/// bytes are needed, the length will be extended.
		/// If the length is too big, NULL is returned.
		/// </summary>
		/// <param name="length">Value to convert to the encoded byte array.</param>
    [CLSCompliant(false)]
		public static byte[] GetEncodedLength(uint length)
		{
			byte[] encodedLength = null;
			if (length < 64)
			{
				encodedLength = new byte[1];
				encodedLength[0] = (byte)length;
			}
			else if (length < 16384)
			{
				encodedLength = new byte[2];
				encodedLength[0] = (byte)((length >> 8) | 0x40);
				encodedLength[1] = (byte)length;
			}
			else if (length < 4194304)
			{
				encodedLength = new byte[3];
				encodedLength[0] = (byte)((length >> 16) | 0x80);
				encodedLength[1] = (byte)(length >> 8);
				encodedLength[2] = (byte)length;
			}
			else if (length < 1073741824)
			{
				encodedLength = new byte[4];
				encodedLength[0] = (byte)((length >> 24) | 0xC0);
				encodedLength[1] = (byte)(length >> 16);
				encodedLength[2] = (byte)(length >> 8);
				encodedLength[3] = (byte)length;
			}

			return encodedLength;
		}

		/// <summary>
		/// This member converts a message time value to its variable-encoded timecode.
		/// The number of bytes in the conversion is determined by the number - if more
		/// bytes are needed, the length will be extended.
		/// If the time is too big, NULL is returned.
		/// </summary>
		/// <param name="timeValue">Value to convert to the encoded byte array.</param>
		public static byte[] GetEncodedTimeCode(long timeValue)
		{
			byte[] encodedTimeCode;
			if (timeValue < 4194304)
			{
				encodedTimeCode = new byte[3];
			}
			else if (timeValue < 1073741824)
			{
				encodedTimeCode = new byte[4];
			}
			else if (timeValue < 274877906944)
			{
				encodedTimeCode = new byte[5];
			}
			else if (timeValue < 70368744177664)
			{
				encodedTimeCode = new byte[6];
			}
			else
			{
                encodedTimeCode = null;
            }

			if (encodedTimeCode != null)
			{
				int length = encodedTimeCode.Length;
				encodedTimeCode[0] |= EncodedTimeLengthEncoding[length - TimeEncodingLengths[0]];

				int index = 0;
				if (length == 6)
					encodedTimeCode[index++] |= (byte)(timeValue >> 40);

				if (length >= 5)
					encodedTimeCode[index++] |= (byte)(timeValue >> 32);

				if (length >= 4)
					encodedTimeCode[index++] |= (byte)(timeValue >> 24);

				if (length >= 3)
					encodedTimeCode[index++] |= (byte)(timeValue >> 16);

				encodedTimeCode[index++] |= (byte)(timeValue >> 8);
				encodedTimeCode[index++] |= (byte)timeValue;
			}

			return encodedTimeCode;
        }

        /// <summary>
		/// This method reads the bytes that comprise the message time field from an
		/// SMAUD buffer.  The message time field starts at the given offset.
		/// If the message time field is incomplete, a zeroed 3-byte time field is returned.
		/// </summary>
		/// <param name="buffer">byte array containing packet.</param>
		/// <param name="offset">Location in the packet to start reading the message time field.</param>
		/// <param name="length">Number of bytes in the packet or unread portion of the packet.</param>
		public static byte[] GetMessageTime(byte[] buffer, int offset, int length)
		{
			byte[] messageTime = null;
			if (length >= TimeEncodingLengths[0])
			{
                uint lengthType = (uint)(buffer[offset] >> 6);
                int timeLength = TimeEncodingLengths[lengthType];
                if (timeLength <= length)
				{
					messageTime = new byte[timeLength];
					Buffer.BlockCopy(buffer, offset, messageTime, 0, timeLength);
				}
			}

			if (messageTime == null)
				messageTime = new byte[3];

			return messageTime;
		}

		/// <summary>
		/// This member decodes a variable-length length value from the recorded data.
		/// It also updates the offset of the variable-length value to reference what
		/// has been read (for further decoding of the current packet).
		/// If insufficient bits are available to decode a length, -1.
		/// </summary>
		/// <param name="recordedData">Recorded data containing the packet to decode.</param>
		/// <param name="offset">Position within the recorded data to decode and also the value that contains the updated offset.</param>
		/// <param name="length">Remaining length of recordedData (so overrun does not happen)</param>
		public static int DecodeVariableLengthLength(byte[] recordedData, ref int offset, int length)
		{
			int decodedLength;
			if (length > 0)
			{
				int lengthType = recordedData[offset] >> 6;
				int lengthLength = LengthEncodingLength[lengthType];
				if (lengthLength <= length)
				{
					int lengthShift = BitsPerByte * (lengthLength - 1);
					decodedLength = ((recordedData[offset] & 0x3F) << lengthShift);
					offset++;

					while (lengthShift > 0)
					{
						lengthShift -= BitsPerByte;
						decodedLength |= (recordedData[offset] << lengthShift);
						offset++;
					}
				}
				else
					decodedLength = -1;
			}
			else
				decodedLength = -1;

			return decodedLength;
		}

		/// <summary>
		/// This member decodes a variable-length time code value from the recorded data.
		/// If insufficient bits are available to decode a time code, -1 is returned.
		/// </summary>
		/// <param name="recordedData">recorded data containing the packet to decode.</param>
		/// <param name="offset">Position within the recorded data to decode.</param>
		/// <param name="length">Remaining length of recordedData (so overrun does not happen).</param>
		public static long DecodeVariableLengthTimeCode(byte[] recordedData, int offset, int length)
		{
			long timeCode = 0;
			if (length > 0)
			{
				int lengthType = recordedData[offset] >> 6;
				int lengthLength = TimeEncodingLengths[lengthType];
				if (lengthLength <= length)
				{
					int lengthShift = BitsPerByte * (lengthLength - 1);
					timeCode = ((long)(recordedData[offset] & 0x3F) << lengthShift);
					offset++;

					while (lengthShift > 0)
					{
						lengthShift -= BitsPerByte;
						timeCode |= ((long)recordedData[offset] << lengthShift);
						offset++;
					}
				}
				else
					timeCode = -1;
			}
			else
				timeCode = -1;

			return timeCode;
		}

		/// <summary>
		/// This member determines the length of the variable-length time code from the
		/// recorded data.  If insufficient bits are available to decode a length, 0 is
		/// returned as the timecode length.
		/// </summary>
		/// <param name="buffer">Byte array containing the packet to decode.</param>
		/// <param name="offset">Position within the recorded data to decode.</param>
		/// <param name="length">Remaining length of recordedData (so overrun does not happen).</param>
		public static int GetVariableLengthTimeCodeLength(byte[] buffer, int offset, int length)
		{
			int timeCodeLength;
			if (length > 0)
			{
				const int TypeShift = 6;
				int lengthType = buffer[offset] >> TypeShift;
                timeCodeLength = TimeEncodingLengths[lengthType];
                if (timeCodeLength > length)
					timeCodeLength = 0;
			}
			else
				timeCodeLength = 0;

			return timeCodeLength;
		}
	}
}
