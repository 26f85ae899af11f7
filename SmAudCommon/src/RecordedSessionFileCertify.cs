/*
 * Certifies a recorded session file by reading a signature packet stored at its tail and checking
 * it against the bytes before it. Certify first calls ReadSignaturePacket, which uses the trailing
 * length field and completed-file marker to load the packet into memory. It then calls
 * ValidateSignaturePacket, which optionally SHA-1 hashes the body and walks the packet's typed
 * blocks up to a terminator. The block validators share the read cursor and the finished hash, so
 * the hash must be complete before any block is checked. Results are exposed through the presence
 * flags, SigningCertificate, PercentComplete and the CertifyProgress event, and every failure
 * surfaces as RecordedSessionFileCertifyException.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;

using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;

using SmAudBase;

namespace SmAudCommon
{
	/// <summary>
	/// This class reads, validates the signature of the recorded smaud smartaudit data file.
	/// </summary>
	public class RecordedSessionFileCertify
	{
		/// <summary>
		/// The file is opened twice, once for the tail and once for hashing. Each open shares Read,
		/// Write and Delete, so other handles on the file do not block certification.
		/// </summary>
		private string               m_FileName = null;
		/// <summary>
		/// Number of leading bytes covered by the SHA-1 hash: the file length minus the signature
		/// payload, the 4-byte length field and the marker.
		/// </summary>
		private long                 m_FileLengthWithoutSignaturePacket;
        /// <summary>
        /// Holds only the signature payload, without the trailing length field and marker, and is
        /// parsed from index 0.
        /// </summary>
        private byte[]               m_SignaturePacket;
        /// <summary>
        /// Read cursor into m_SignaturePacket. Every GetNextSignaturePacket call advances it, so
        /// blocks must be consumed in file order.
        /// </summary>
        private int                  m_SignaturePacketIndex;
        /// <summary>
        /// Set only when hashing runs and stays null in parse-only mode, which is why every
        /// comparison against its Hash is guarded by parseOnly.
        /// </summary>
        private SHA1CryptoServiceProvider m_Sha1;
        /// <summary>
        /// Runs from 0 to at most 80 while hashing and is set to 100 once block parsing finishes.
        /// </summary>
        private int                  m_PercentComplete;
		/// <summary>
		/// Taken from the first X509 certificate in the signature's KeyInfo. It is set even when
		/// verification then fails.
		/// </summary>
		private X509Certificate2     m_SigningCertificate;
        /// <summary>
        /// The three presence flags are set as soon as a block type byte is read, before the block
        /// is validated, and they are never reset.
        /// </summary>
        private bool                 m_Sha1HashBlockPresent;
        private bool                 m_XmlSignaturePresent;
        private bool                 m_FilenameBlockPresent;

		/// <summary>
		/// Raised synchronously on the certifying thread after each hashed buffer and once at
		/// completion; read PercentComplete in the handler.
		/// </summary>
		public event EventHandler    CertifyProgress;

		// This percent complete is chosen to reflect that the Sha1 hash calcuation is
		// the longest and largest part of the certify process and to indicate that activity
		// is still going on (in other work - don't report 100% complete until everything is
		// done).
		private int CompletedHashCalculationPercentComplete = 80;

        /// <summary>
        /// Constructor.  Requires the name of the file to certify.
        /// </summary>
        public RecordedSessionFileCertify(string fileName)
        {
            m_FileName = fileName;
        }

        /// <summary>
        /// This is the main entry point to certify the recorded file.
        /// RecordedSessionFileCertifyException is thrown if the certify fails for
        /// any reason.
        /// </summary>
        public void Certify(bool parseOnly)
        {
            bool certifyAborted = false;
            // The local abort flag has no other holder, so this overload always hashes the whole
            // body.
            Certify(ref certifyAborted, parseOnly);
        }

        /// <summary>
        /// When certifyAborted is true after hashing, block parsing is skipped and the method
        /// returns normally with no exception.
        /// </summary>
        public void Certify(ref bool certifyAborted, bool parseOnly)
        {
            try
            {
                ReadSignaturePacket();
                ValidateSignaturePacket(ref certifyAborted, parseOnly);
            }
            catch (RecordedSessionFileCertifyException)
            {
                // Rethrown as is, so that specific error codes are not rewrapped as FileIOError.
                throw;
            }
            catch (System.Exception e)
            {
                // the reader exposes the IO error factored into RecordedFileCertifyException
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.FileIOError, e);
            }
        }

		public X509Certificate2 SigningCertificate
		{
			get { return m_SigningCertificate; }
		}

        public bool Sha1HashBlockPresent
        {
            get { return m_Sha1HashBlockPresent; }
        }
   
        public bool XmlSignaturePresent
        {
            get { return m_XmlSignaturePresent; }
        }
   
        public bool FilenameBlockPresent
        {
            get { return m_FilenameBlockPresent; }
        }

        public int PercentComplete
        {
            get { return m_PercentComplete; }
        }

        /// <summary>
        /// The expected tail layout is body, payload, 4-byte length, marker. With a 10,000-byte
        /// file and a 4-byte marker, the tail starts at 9,992. A length of 500 then gives 508
        /// trailing bytes, a hashed body of 9,492 bytes, and a payload read from 9,492.
        /// </summary>
        private void ReadSignaturePacket()
        {
            FileStream fs = null;
			try
			{
                fs = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);

                // find the 4 byte length field and read it into memory
                // find the completed file marker and read it into memory
                byte[] lengthArray = new byte[4];
                byte[] markerArray = new byte[RecordedSessionFileConstants.CompletedFileMarker.Length];
                int positionToReposition = lengthArray.Length + markerArray.Length;
                // A file shorter than the length field plus the marker makes this seek fail, and
                // Certify reports that as FileIOError.
                fs.Seek(-positionToReposition, SeekOrigin.End);
                
                fs.Read(lengthArray, 0, lengthArray.Length);
                fs.Read(markerArray, 0, markerArray.Length);

                // validate the marker byte array
                this.ValidateCompletedFileMarker(markerArray);

                // from the total length, calculate the default beginning of the signature
				int signatureLength = DecodeInt32(lengthArray);
                // This bounds the length from the file before it sizes an allocation.
                if (signatureLength < RecordedSessionFileConstants.Signature.MinPacketLength ||
                    signatureLength > RecordedSessionFileConstants.Signature.MaxPacketLength)
                {
					throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureMissing);
                }

                int signaturePacketLength = signatureLength + positionToReposition;

				// NOTE: The length of the file for the signature is the file without the 4-byte signature length,
				// the signature length, the 16-byte marker sequence.
    			m_FileLengthWithoutSignaturePacket = fs.Position - signaturePacketLength;
    			// A negative result means the claimed payload is larger than the file itself.
    			if (m_FileLengthWithoutSignaturePacket < 0)
				{
					throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureMissing);
                }

                // read the signature packet
                fs.Seek(-signaturePacketLength, SeekOrigin.End);
                m_SignaturePacket = new byte[signatureLength];
                fs.Read(m_SignaturePacket, 0, m_SignaturePacket.Length);    
			}
			finally
			{
                if (fs != null)
                    fs.Close();
            }
        }

		/// <summary>
		/// Translates the interpreter's marker failure into this class's IncompleteFile error.
		/// </summary>
		private void ValidateCompletedFileMarker(byte[] markerArray)
		{
			try
			{
				RecordedSessionFileInterpreter.ValidateCompletedFileMarker(markerArray);
			}
			catch (RecordedSessionFileInterpreterException)
			{
				throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.IncompleteFile);
			}
		}

        /// <summary>
        /// The packet is one packet-type byte followed by blocks. Each block is a type byte, and
        /// every block except the terminator carries a 4-byte length and a payload. Running past
        /// the end without a terminator throws SignatureInvalid.
        /// </summary>
        private void ValidateSignaturePacket(ref bool certifyAborted, bool parseOnly)
        {
            // assume we start reading the signature at the beginning of the packet buffer
            this.m_SignaturePacketIndex = 0;

            // the first byte must be the digital signature packet type
            byte signatureType = this.GetNextSignaturePacketByte();
            if (signatureType != (byte)RecordedSessionFileConstants.PacketType.DigitalSignature)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureMissing);
            }

            // don't calculate the actual hash in parse-only mode.
            if (!parseOnly)
			    this.CalculateActualSha1FileHash(ref certifyAborted);

            if (certifyAborted == false)
            {
                bool xmlSignaturePresent = false;

                bool terminatorPresent = false;
                // Repeated block types are accepted, and each occurrence is validated again.
                while (!terminatorPresent)
                {
                    RecordedSessionFileConstants.Signature.BlockType blockType = 
                        (RecordedSessionFileConstants.Signature.BlockType)this.GetNextSignaturePacketByte();

                    switch (blockType)
                    {
                        case RecordedSessionFileConstants.Signature.BlockType.Terminator:
                            terminatorPresent = true;
                            break;

                        case RecordedSessionFileConstants.Signature.BlockType.Sha1FileHash:
                            this.m_Sha1HashBlockPresent = true;
                            this.ValidateSha1FileHash(parseOnly);
                            break;

                        case RecordedSessionFileConstants.Signature.BlockType.XmlSignature:
                            this.m_XmlSignaturePresent = true;
                            this.ValidateXmlSignature(parseOnly);
                            xmlSignaturePresent = true;
                            break;

                        case RecordedSessionFileConstants.Signature.BlockType.Filename:
                            this.m_FilenameBlockPresent = true;
                            this.ValidateFilename(parseOnly);
                            break;

                        // An unknown block type cannot be skipped because its length is not read,
                        // so it is rejected.
                        default:
                            throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureTypeUnknown);
                    }
                }

                // done...
                this.m_PercentComplete = 100;
                // The 100% event fires before the final check below, so a handler can see
                // completion just before an exception.
                this.FireCertifyProgressEvent();

                // An XML signature block is required only in full mode; the hash and filename
                // blocks are always optional.
                if (!xmlSignaturePresent && !parseOnly)
                    throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureMissing);
            }
        }

		private void CalculateActualSha1FileHash(ref bool certifyAborted)
		{
			FileStream fs = null;

			this.m_PercentComplete = 0;
			try
			{
    			fs = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
                const int ByteBufferLength = 256 * 1024;
				byte[]    ByteBuffer = new byte[ByteBufferLength];

				m_Sha1 = new SHA1CryptoServiceProvider();
				long lengthLeft = this.m_FileLengthWithoutSignaturePacket;
    			bool endOfFile = false;

    			while (!endOfFile && !certifyAborted)
				{
					// Capping the read at lengthLeft stops the hash from reaching into the
					// signature packet. At 0, Read returns 0 and the loop ends, so an empty body
					// does not reach the division below.
					int countToRead = (int)Math.Min(lengthLeft, ByteBufferLength);
					int readCount = fs.Read(ByteBuffer, 0, countToRead);
					endOfFile = (readCount == 0);

                    if (!endOfFile)
					{
						m_Sha1.TransformBlock(ByteBuffer, 0, readCount, ByteBuffer, 0);

						lengthLeft -= readCount;
						// The arithmetic is done in long. For a 1,000,000-byte body, after the
						// first 262,144 bytes this gives 80 * 262,144 / 1,000,000 = 20 after
						// truncation.
						this.m_PercentComplete = (int)(CompletedHashCalculationPercentComplete * (m_FileLengthWithoutSignaturePacket - lengthLeft) / m_FileLengthWithoutSignaturePacket);

						if (!certifyAborted)
						    this.FireCertifyProgressEvent();
					}
				}
				// Finalising with an empty block makes m_Sha1.Hash available; after an abort it
				// covers only the bytes read so far.
				m_Sha1.TransformFinalBlock(new Byte[0], 0, 0);
			}
			catch (System.Exception e)
			{
				throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.FileIOError, e);
			}
			finally
			{
                if (fs != null)
				    fs.Close();
            }
        }

        private void ValidateSha1FileHash(bool parseOnly)
        {
            // The payload is always extracted, even in parse-only mode, so that the cursor moves
            // past this block.
            byte[] hashFromSignaturePacket = this.ExtractSignaturePacketPayload();

            if (!parseOnly && !ArrayHelper.IsEqualByteArrays(m_Sha1.Hash, hashFromSignaturePacket))
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.ContentInvalid);
        }

        private void ValidateXmlSignature(bool parseOnly)
        {
            // ExtractXmlSignature runs in both modes, so parse-only still verifies the XML
            // signature and the certificate chain.
            string xmlSignature = RecordedSessionFileCertify.DecodeString(this.ExtractSignaturePacketPayload());

            // fill in the XML signature.
            this.ExtractXmlSignature(xmlSignature);

            // check the signature for validity of the data inside
            if (!parseOnly)
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external entities and DTDs are not fetched while the block's
                // XML loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.LoadXml(xmlSignature);

                XmlNodeList hashAlgorithmNodelist = xmlDoc.GetElementsByTagName(RecordedSessionFileConstants.Signature.XmlSignature.HashAlgTag);
                // Exactly one element is required. Zero or several elements yield an empty string
                // and fail. The comparison is case-sensitive, so "SHA1" is rejected.
                string providedHashAlgorithm = hashAlgorithmNodelist.Count == 1 ? hashAlgorithmNodelist[0].InnerXml : String.Empty;
                if (String.Compare(providedHashAlgorithm, "sha1") != 0)
                {
                    throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.UnknownHashAlgorithm);
                }

                XmlNodeList hashValueNodelist = xmlDoc.GetElementsByTagName(RecordedSessionFileConstants.Signature.XmlSignature.HashTag);
                string providedHashValue = hashValueNodelist.Count == 1 ? hashValueNodelist[0].InnerXml : String.Empty;
                // ToHexString produces uppercase digits with no separators, so the stored hash
                // must match that form exactly.
                if (string.Compare(RecordedSessionFileCertify.ToHexString(this.m_Sha1.Hash), providedHashValue) != 0)
                {
                    throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.ContentInvalid);
                }

                XmlNodeList filenameNodeList = xmlDoc.GetElementsByTagName(RecordedSessionFileConstants.Signature.XmlSignature.FilenameTag);
                string providedFilename = filenameNodeList.Count == 1 ? filenameNodeList[0].InnerXml : String.Empty;
                // Only the file-name part is compared, so the file may be moved to another folder
                // but not renamed.
                if (String.Compare(Path.GetFileName(this.m_FileName), providedFilename) != 0)
                {
                    throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.FilenameInvalid);
                }
            }
        }

        private void ExtractXmlSignature(string xmlSignature)
        {
            // extract the signature from the xml
            XmlNodeList signatureList = null;
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                // Whitespace is preserved because canonicalisation for signature checking is
                // sensitive to it.
                xml.PreserveWhitespace = true;
                xml.LoadXml(xmlSignature);

                signatureList = xml.GetElementsByTagName(RecordedSessionFileConstants.Signature.XmlSignature.SignatureTag);
            }
            catch (System.Exception e)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureXmlInvalid, e);

            }

            // An XML block with no Signature element is rejected.
            if (signatureList.Count <= 0)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureXmlInvalid);
            }

            SignedXml signedXml = null;
            try
            {
                // Only the first Signature element is used.
                XmlElement signatureElement = (XmlElement) signatureList[0];
                signedXml = new SignedXml();
                signedXml.LoadXml(signatureElement);
            }
            catch (System.Exception e)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureXmlInvalid, e);
            }

            // NOTE: only support x509 certificate - enumerator is needed since counter may return
            // multiple certificates in the 509 data.
            System.Collections.IEnumerator enumerator = signedXml.Signature.KeyInfo.GetEnumerator();
            enumerator.MoveNext();
            // The first KeyInfo clause is taken as X509 data, and its first certificate as the
            // signer.
            KeyInfoX509Data x509 = (KeyInfoX509Data) enumerator.Current;
            Debug.Assert(x509 != null);

            X509Certificate2 x509Cert = (X509Certificate2) x509.Certificates[0];

            try 
            {

				// Passing true checks only the signature value; the certificate is validated
				// separately by the chain build below.
				if (!signedXml.CheckSignature(x509Cert, true))
				{
					throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureDoesNotVerify);
				}

                X509ChainPolicy policy = new X509ChainPolicy();
                // With online revocation for the entire chain, an unreachable revocation source
                // can make the build fail, which is reported as SignatureDoesNotVerify.
                policy.RevocationMode = X509RevocationMode.Online;
                policy.VerificationFlags = X509VerificationFlags.NoFlag;
                policy.RevocationFlag = X509RevocationFlag.EntireChain;
                X509Chain chain = new X509Chain();
                chain.ChainPolicy = policy;
                bool isValidChain = false;
				try
				{
                	isValidChain = chain.Build(x509Cert);
					
				}
				catch (System.Exception e)
				{
                	// An exception while building the chain is traced, and isValidChain stays
                	// false, so the finally block still throws.
                	System.Diagnostics.Trace.WriteLine(String.Format("Fail to validate signing certificate: {0}.", e.Message));
				}
				finally
				{
					if (!isValidChain)
					{
	                	foreach (X509ChainStatus chainStatus in chain.ChainStatus)
	                	{
	                    	// Each chain status message is traced before throwing, because the
	                    	// exception itself carries only the error code.
	                    	System.Diagnostics.Trace.WriteLine(chainStatus.StatusInformation);
	                	}
						throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureDoesNotVerify);
		            }
				}
			}
            finally
            {
                // get the x509 signing certificate
                enumerator = signedXml.KeyInfo.GetEnumerator(typeof(KeyInfoX509Data));
				if (enumerator.MoveNext())
				{
					KeyInfoX509Data keyInfoData = (KeyInfoX509Data)enumerator.Current;
					if (keyInfoData != null)
					{
						ArrayList alCerts = keyInfoData.Certificates;

						if (alCerts.Count > 0)
						{
							this.m_SigningCertificate = (X509Certificate2) alCerts[0];
						}
					}
				}
            }
        }

        private void ValidateFilename(bool parseOnly)
        {
            // As with the hash block, the payload is read in both modes to keep the cursor
            // aligned.
            string filenameFromSignaturePacket = RecordedSessionFileCertify.DecodeString(this.ExtractSignaturePacketPayload());

            if (!parseOnly && String.Compare(Path.GetFileName(this.m_FileName), filenameFromSignaturePacket) != 0)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.FilenameInvalid);
            }
        }

        /// <summary>
        /// A payload length of 00 00 00 14 decodes to 20, and the next 20 bytes are returned.
        /// </summary>
        private byte[] ExtractSignaturePacketPayload()
        {
            // get next 4 bytes for the length
            int packetLength = this.GetNextSignaturePacketInt32();

            // get payload
            return this.GetNextSignaturePacketByteArray(packetLength);
        }

        private int GetNextSignaturePacketInt32()
        {
            return RecordedSessionFileCertify.DecodeInt32(this.GetNextSignaturePacketByteArray(4));
        }

        private byte GetNextSignaturePacketByte()
        {
            // Fails with SignatureInvalid rather than an index error when the blocks run past the
            // payload, for example when the terminator is missing.
            if (this.m_SignaturePacketIndex >= this.m_SignaturePacket.Length)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureInvalid);
            }

            byte value = this.m_SignaturePacket[this.m_SignaturePacketIndex];
            this.m_SignaturePacketIndex += 1;

            return value;
        }

        private byte[] GetNextSignaturePacketByteArray(int count)
        {
            byte[] data;

            // throw smart audit exception if the data goes beyond the length of the signature packet
            if ((this.m_SignaturePacketIndex + count) > this.m_SignaturePacket.Length)
            {
                throw new RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error.SignatureInvalid);
            }
            data = new byte[count];
            Buffer.BlockCopy(this.m_SignaturePacket, this.m_SignaturePacketIndex, data, 0, count);
            this.m_SignaturePacketIndex += count;

            return data;
        }

        /// <summary>
        /// Integers in the file are big-endian. On a little-endian machine, 00 00 01 F4 is reversed
        /// in place to F4 01 00 00 and read as 500, so the caller's array is modified.
        /// </summary>
        private static int DecodeInt32(byte[] encodedInt32)
        {
            bool isIntEncodingLittleEndian = RecordedSessionFileConstants.IsIntLittleEndianEncoding;
            bool isPlatformLittleEndian = BitConverter.IsLittleEndian;

            // swap bytes if the encoding and the platform byte order differ
            if ((isIntEncodingLittleEndian && !isPlatformLittleEndian) || 
                (!isIntEncodingLittleEndian && isPlatformLittleEndian))
            {
                Array.Reverse(encodedInt32);
            }

            return BitConverter.ToInt32(encodedInt32, 0);
        }  

        private static string DecodeString(byte[] encodedString)
        {
            return RecordedSessionFileConstants.CharEncoder.GetString(encodedString); 
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, high nibble first; for example, bytes 0A FF
        /// give "0AFF".
        /// </summary>
        private static string ToHexString(byte[] bytes)
        {
            char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7',
                                 '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            char[] chars = new char[bytes.Length * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i];
                chars[i * 2] = hexDigits[b >> 4];
                chars[i * 2 + 1] = hexDigits[b & 0xF];
            }
            return new string(chars);
        }

		private void FireCertifyProgressEvent()
		{
		    if (this.CertifyProgress != null)
			    this.CertifyProgress(this, EventArgs.Empty);
		}
    }
}
