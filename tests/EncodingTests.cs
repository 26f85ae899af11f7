/*
 * Checks the byte encodings in RecordedSessionFileEncoding, event payload parsing in MonitorEvent,
 * EventType naming and the cipher helpers of PlaybackProtectionKeyFile. Each encoding test
 * round-trips values on both sides of every size boundary, checks the byte count, and then passes
 * out-of-range or truncated input to check the failure results: null, -1, 0 or a zeroed array.
 * Payload builds the raw event bytes that the MonitorEvent test parses from offset 2.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SmAudCommon;
using Xunit;

namespace Tests
{
	public class EncodingTests
	{
		[Fact]
		public void LengthsEncodeInOneToFourBytes()
		{
			// Each pair straddles a power of two: 63 = 2^6-1 and 64, 16383 = 2^14-1, 4194303 =
			// 2^22-1, and 1073741823 = 2^30-1. One byte holds 6 value bits and each further byte
			// adds 8, so 2^30 = 1073741824 is out of range and the encoder returns null for it.
			uint[] lengths = { 0, 63, 64, 16383, 16384, 4194303, 4194304, 1073741823 };
			int[] sizes = { 1, 1, 2, 2, 3, 3, 4, 4 };
			for (int index = 0; index < lengths.Length; index++)
			{
				byte[] encoded = RecordedSessionFileEncoding.GetEncodedLength(lengths[index]);
				Assert.Equal(sizes[index], encoded.Length);
				int offset = 0;
				// The decoder advances offset by the bytes it consumes. Checking that offset ends
				// equal to the size shows that it reads exactly the encoded bytes and no more.
				Assert.Equal((int)lengths[index], RecordedSessionFileEncoding.DecodeVariableLengthLength(encoded, ref offset, encoded.Length));
				Assert.Equal(sizes[index], offset);
			}
			Assert.Null(RecordedSessionFileEncoding.GetEncodedLength(1073741824));

			int start = 0;
			// A leading byte that cannot be completed within a limit of 1 gives -1. So does a zero
			// limit, even though the array holds a byte, because the limit argument rather than
			// the array length bounds the read.
			Assert.Equal(-1, RecordedSessionFileEncoding.DecodeVariableLengthLength(new byte[] { 0x40 }, ref start, 1));
			Assert.Equal(-1, RecordedSessionFileEncoding.DecodeVariableLengthLength(new byte[] { 0x01 }, ref start, 0));
		}

		[Fact]
		public void TimeCodesEncodeInThreeToSixBytes()
		{
			// Time codes always take at least 3 bytes, even for 0. The boundaries are 2^22-1,
			// 2^30-1, 2^38-1 (274877906943) and 2^46-1 (70368744177663), so 6 bytes carry 46 bits
			// and 2^46 is rejected with null.
			long[] timeCodes = { 0, 4194303, 4194304, 1073741823, 1073741824, 274877906943, 274877906944, 70368744177663 };
			int[] sizes = { 3, 3, 4, 4, 5, 5, 6, 6 };
			for (int index = 0; index < timeCodes.Length; index++)
			{
				byte[] encoded = RecordedSessionFileEncoding.GetEncodedTimeCode(timeCodes[index]);
				// The 0xFF bytes on both sides make the functions honour the start offset of 1.
				// GetVariableLengthTimeCodeLength and GetMessageTime are given everything to the
				// end, trailing 0xFF included, and must still stop at the encoded size.
				byte[] buffer = new byte[] { 0xFF }.Concat(encoded).Concat(new byte[] { 0xFF }).ToArray();
				Assert.Equal(sizes[index], encoded.Length);
				Assert.Equal(timeCodes[index], RecordedSessionFileEncoding.DecodeVariableLengthTimeCode(buffer, 1, encoded.Length));
				Assert.Equal(sizes[index], RecordedSessionFileEncoding.GetVariableLengthTimeCodeLength(buffer, 1, buffer.Length - 1));
				Assert.Equal(encoded, RecordedSessionFileEncoding.GetMessageTime(buffer, 1, buffer.Length - 1));
			}
			Assert.Null(RecordedSessionFileEncoding.GetEncodedTimeCode(70368744177664));

			// These three bytes do not hold a complete time code: decoding gives -1 and the length
			// query gives 0.
			byte[] cut = { 0x40, 0, 0 };
			Assert.Equal(-1, RecordedSessionFileEncoding.DecodeVariableLengthTimeCode(cut, 0, cut.Length));
			Assert.Equal(0, RecordedSessionFileEncoding.GetVariableLengthTimeCodeLength(cut, 0, cut.Length));
			// With only 2 bytes available, GetMessageTime returns three zero bytes rather than a
			// partial copy of the input.
			Assert.Equal(new byte[3], RecordedSessionFileEncoding.GetMessageTime(new byte[] { 0, 1, 2 }, 0, 2));
		}

		[Fact]
		public void IntegersAreReadBigEndian()
		{
			// The leading 0xAA is skipped by offset 1. Reading 0x12 first as the most significant
			// byte proves big-endian order for both widths.
			byte[] buffer = { 0xAA, 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0xF0 };
			Assert.Equal(0x12345678u, RecordedSessionFileEncoding.ExtractUInt32(buffer, 1));
			Assert.Equal(0x123456789ABCDEF0L, RecordedSessionFileEncoding.ExtractInt64(buffer, 1));
		}

		// An event payload: six big-endian 16-bit fields (type, searchable, text offset and
		// length, data offset and length), then the text and data as big-endian UTF-16.
		private static byte[] Payload(int type, int searchable, string text, string data)
		{
			byte[] textBytes = Encoding.BigEndianUnicode.GetBytes(text);
			byte[] dataBytes = Encoding.BigEndianUnicode.GetBytes(data);
			// The text offset of 12 is six 16-bit fields of 2 bytes each, and the data starts
			// right after the text. For "notepad.exe" (11 characters, 22 bytes) the data offset is
			// 34. These offsets count from the first header byte, after the two filler bytes.
			int[] header = { type, searchable, 12, textBytes.Length, 12 + textBytes.Length, dataBytes.Length };
			// Two filler bytes before the header make the parser's start offset of 2 matter. Each
			// field is written high byte first.
			return new byte[] { 0xEE, 0xEE }
				.Concat(header.SelectMany(field => new[] { (byte)(field >> 8), (byte)field }))
				.Concat(textBytes).Concat(dataBytes).ToArray();
		}

		[Fact]
		public void AppEventPayloadsAreTwoByteAnsiAndOthersUnicode()
		{
			MonitorEvent appEvent = new MonitorEvent();
			// Type 3 parses as the app-start type. Its data comes back one byte per character as
			// ASCII, while its text comes back as a string.
			appEvent.ParseEventPayload(Payload(3, 1, "notepad.exe", "C:\\notepad.exe"), 2, false);
			Assert.Equal("Obrotro.EventMonitor.AppStart", appEvent.type.ToString());
			Assert.Equal("notepad.exe", appEvent.text);
			Assert.Equal(Encoding.ASCII.GetBytes("C:\\notepad.exe"), appEvent.data);
			Assert.Equal(1, appEvent.searchable);

			MonitorEvent fileEvent = new MonitorEvent();
			// Type 8 is a file event. The non-ASCII name checks that the data of such events keeps
			// the big-endian UTF-16 bytes unchanged.
			fileEvent.ParseEventPayload(Payload(8, 0, "Grüße.txt", "D:\\Grüße.txt"), 2, false);
			Assert.Equal("Obrotro.EventMonitor.FileCreate", fileEvent.type.ToString());
			Assert.Equal("Grüße.txt", fileEvent.text);
			Assert.Equal(Encoding.BigEndianUnicode.GetBytes("D:\\Grüße.txt"), fileEvent.data);
			Assert.Equal(0, fileEvent.searchable);
		}

		[Fact]
		public void EventTypesAreNamedFromTheirNumber()
		{
			Assert.Equal("Obrotro.EventMonitor.EventOnlyRecord", new EventType(EventType.EventOnlyRecord).ToString());
			// Number 39 still maps to a name, and 40 falls back to the unknown name.
			Assert.Equal("Obrotro.EventMonitor.PopupWindows", new EventType(39).ToString());
			Assert.Equal("Obrotro.EventMonitor.UnKnown", new EventType(40).ToString());
		}

		[Fact]
		public void PlaybackProtectionAlgorithmsAreNamedAndCreated()
		{
			byte[] secret = Encoding.UTF8.GetBytes("playback protection");
			// For every enum value, the name must equal the enum's own name, and the created
			// cipher must round-trip a 19-byte secret in CBC mode with its generated key and IV.
			// Because 19 is not a multiple of the block size, padding is exercised.
			foreach (PlaybackProtectionKeyFile.SymmetricCipherAlgorithm algorithm in
				System.Enum.GetValues(typeof(PlaybackProtectionKeyFile.SymmetricCipherAlgorithm)))
			{
				Assert.Equal(algorithm.ToString(), PlaybackProtectionKeyFile.GetAlgorithmName(algorithm));
				using (SymmetricAlgorithm cipher = PlaybackProtectionKeyFile.CreateAlgorithm(algorithm))
				{
					cipher.Mode = PlaybackProtectionKeyFile.GetCipherMode(PlaybackProtectionKeyFile.SymmetricCipherMode.CBC);
					byte[] encrypted = cipher.CreateEncryptor().TransformFinalBlock(secret, 0, secret.Length);
					Assert.NotEqual(secret, encrypted);
					Assert.Equal(secret, cipher.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length));
				}
			}
			// Value 9 cast into either enum gives the fallbacks: CBC for the mode, an empty name,
			// and a null cipher.
			Assert.Equal(CipherMode.CBC, PlaybackProtectionKeyFile.GetCipherMode((PlaybackProtectionKeyFile.SymmetricCipherMode)9));
			Assert.IsAssignableFrom<Aes>(PlaybackProtectionKeyFile.CreateAlgorithm(PlaybackProtectionKeyFile.SymmetricCipherAlgorithm.AES));
			Assert.Equal(string.Empty, PlaybackProtectionKeyFile.GetAlgorithmName((PlaybackProtectionKeyFile.SymmetricCipherAlgorithm)9));
			Assert.Null(PlaybackProtectionKeyFile.CreateAlgorithm((PlaybackProtectionKeyFile.SymmetricCipherAlgorithm)9));
		}
	}
}
