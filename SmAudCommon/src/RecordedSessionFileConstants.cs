using System.Text;

namespace SmAudCommon
{
    public sealed class RecordedSessionFileConstants
    {
        /// <summary>
        /// One byte holds the packet type, so every value from 0 to 255 falls into a named type or
        /// into one of the reserved ranges.
        /// </summary>
        public enum PacketType : byte
        {
            SystemMetadata = 0,
            Thinwire = 1,
		    Keyboard = 2,
		    Mouse = 3,
            SpeedBrowse = 4,
		    AudioOut = 5,
		    AudioIn = 6,
		    SystemReservedStart = 7, /* any packet value up to and including SystemReservedEnd is also for system purposes */
            SystemReservedEnd = 123,
            Empty = 124,
            SystemErrorReport = 125, /* this indicates that a failure occurred while reading from the encoded recording */
            MissingData = 126,		 /* this indicates that a failure occurred while writing to the encoded recording */
		    DigitalSignature = 127,
		    EventMetadata = 128,
            SRGraphicsMetadata = 129,
		    OemReservedStart = 130, /* packets from OEM Reserved start and up to and including OemReservedEnd are for */
            OemReservedEnd = 255    /* for OEM-specific packets that are not known by the smart audit toolkit. */
        };

        /// <summary>
		/// This sub-class acts as a namespace that allows the constants for the smart audit signature
		/// blocks to be accessed using the same (rather than different) names or contexts.
		/// </summary>
		public class Signature
		{
            public enum BlockType : byte
			{
				Terminator  = 0x00,
				Sha1FileHash = 0x01,
				Filename     = 0x02,
				XmlSignature = 0x10
			};

            /// <summary>
            /// The largest allowed signature packet is 0x00200000 bytes, which is 2,097,152 bytes
            /// (2 MiB), and the smallest is 2 bytes.
            /// </summary>
            public const int MinPacketLength = 0x0002;
			public const int MaxPacketLength = 0x00200000;
            public class XmlSignature
            {
                public const string SignatureTag = "Signature";
                public const string HashAlgTag = "HashAlg";
                public const string HashTag = "Hash";
                public const string FilenameTag = "Filename";
            };
			
		};

        /// <summary>
        /// A const is compiled into every assembly that uses it, so changing it means rebuilding
        /// those assemblies as well.
        /// </summary>
        public const bool IsIntLittleEndianEncoding = false;

        /// <summary>
        /// Encoding that is used for characters contained in the smart audit data files.
        /// </summary>
        public static Encoding CharEncoder = Encoding.UTF8;

		/// <summary>
		/// These are also consts and get compiled into their callers, the same as the endianness
		/// flag.
		/// </summary>
		public const byte FileMajorVersion = 0x01;
		public const byte FileMinorVersion = 0x03;

		public const byte AttributeFlag1 = 0x00;
		public const byte AttributeFlag2 = 0x00;

        /// <summary>
        /// The start marker is six bytes long, and the array is public and static, so every user
        /// shares the same instance.
        /// </summary>
        public static byte[] FileStartMarker = { 0x43, 0x54, 0x58, 0x49, 0x43, 0x4C};
		public static byte[] EmptyCapabilityList = { 0x00 };

		/// <summary>
		/// The completed-file marker is four bytes long.
		/// </summary>
		public static byte[] CompletedFileMarker = { 0x33, 0x99, 0xEE, 0xFF };
    }
}
