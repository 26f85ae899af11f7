// Stand-in for the session recorder, the program that writes .icl recordings. It writes a small
// recording with SmAudCommon's own constants, encodings and metadata, so that iclstat and the
// library have files to read. It is not the recorder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

using SmAudCommon;

namespace IclWriter
{
	class Program
	{
		private const string Usage =
			"IclWriter <file.icl> [--no-signature] [--no-end] [--events N] [--event-only] [--missing N]\n" +
			"          [--sign <signer.pfx> <password> [--hash-alg NAME]]";

		// Time codes, in milliseconds, of the Thinwire packets: the gap from 2000 to 8000 is an
		// idle period for any interval under 6 seconds.
		private static readonly long[] ThinwireTimeCodes = { 1000, 2000, 8000, 9000 };
		private static readonly string[] EventTypes = { "AppStart", "FileCreate", "WebBrowsing" };

		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine(Usage);
				return 1;
			}
			string fileName = args[0];
			bool signature = true, endMetadata = true, eventOnly = false;
			int eventCount = 2;
			uint missingBytes = 0;
			string signerFile = null, signerPassword = null, hashAlgorithm = "sha1";
			for (int index = 1; index < args.Length; index++)
			{
				switch (args[index])
				{
					case "--no-signature": signature = false; break;
					case "--no-end": endMetadata = false; break;
					case "--event-only": eventOnly = true; break;
					case "--events": eventCount = int.Parse(args[++index]); break;
					case "--missing": missingBytes = uint.Parse(args[++index]); break;
					case "--sign": signerFile = args[++index]; signerPassword = args[++index]; break;
					case "--hash-alg": hashAlgorithm = args[++index]; break;
					default:
						Console.Error.WriteLine(Usage);
						return 1;
				}
			}

			DateTime startUtc = new DateTime(2026, 1, 5, 9, 0, 0, DateTimeKind.Utc);
			MemoryStream file = new MemoryStream();
			WriteBytes(file, RecordedSessionFileConstants.FileStartMarker);
			WriteBytes(file, new byte[] {
				RecordedSessionFileConstants.FileMajorVersion, RecordedSessionFileConstants.FileMinorVersion,
				RecordedSessionFileConstants.AttributeFlag1, RecordedSessionFileConstants.AttributeFlag2 });
			WriteBytes(file, RecordedSessionFileConstants.EmptyCapabilityList);

			WriteMetadata(file, 0, new StartMetadata(startUtc, StartMetadata.StartReasons.Login, Guid.Empty));
			WriteMetadata(file, 0, CreateLoginMetadata(startUtc.AddSeconds(5)));
			if (eventOnly)
			{
				WriteEvent(file, 10, "Obrotro.EventMonitor.EventOnlyRecord", "Event only recording");
			}
			foreach (long timeCode in ThinwireTimeCodes)
			{
				WritePacket(file, RecordedSessionFileConstants.PacketType.Thinwire, timeCode, new byte[100]);
			}
			WritePacket(file, RecordedSessionFileConstants.PacketType.Keyboard, 5000, new byte[] { 0x41, 0x42 });
			for (int index = 0; index < eventCount; index++)
			{
				WriteEvent(file, 10000 + index,
					"Obrotro.EventMonitor." + EventTypes[index % EventTypes.Length], "Event " + (index + 1));
			}
			if (missingBytes > 0)
			{
				WritePacket(file, RecordedSessionFileConstants.PacketType.MissingData, 11000, BigEndian(missingBytes));
			}
			if (endMetadata)
			{
				WriteMetadata(file, 12000,
					new EndMetadata(startUtc.Add(new TimeSpan(1, 2, 3)), EndMetadata.EndReasons.Logoff, Guid.Empty));
			}
			if (signature)
			{
				WriteSignature(file, Path.GetFileName(fileName), signerFile, signerPassword, hashAlgorithm);
			}
			File.WriteAllBytes(fileName, file.ToArray());
			return 0;
		}

		static LoginMetadata CreateLoginMetadata(DateTime loginUtc)
		{
			LoginMetadata login = new LoginMetadata();
			login.userName = "alice";
			login.userAcctAuthName = "EXAMPLE";
			login.appName = new string[] { "notepad.exe" };
			login.serverName = "server01";
			login.zoneName = "Zone1";
			login.farmName = "Farm1";
			login.loginTimeUtcTicks = loginUtc.Ticks;
			login.loginTimeTicks = loginUtc.ToLocalTime().Ticks;
			login.clientName = "client01";
			login.clientAddress = "client01.example";
			login.clientProductId = 1;
			login.clientProductVersion = "14.1";
			login.clientHRes = 1920;
			login.clientVRes = 1080;
			login.clientColourDepth = 32;
			login.clientEncryption = "Basic";
			login.osName = "Windows Server";
			login.osMajorVersion = 10;
			login.osMinorVersion = 0;
			login.serverSessionId = 3;
			login.sessionName = "Session#3";
			login.serverMajorVersion = 7;
			login.serverMinorVersion = 15;
			return login;
		}

		static void WriteEvent(MemoryStream file, long timeCode, string type, string text)
		{
			EventMetadata eventMetadata = new EventMetadata(type, text, Encoding.UTF8.GetBytes(text), true);
			eventMetadata.Id = Guid.NewGuid();
			WritePacket(file, RecordedSessionFileConstants.PacketType.EventMetadata, timeCode, eventMetadata.Serialize().ToArray());
		}

		static void WriteMetadata(MemoryStream file, long timeCode, Metadata metadata)
		{
			WritePacket(file, RecordedSessionFileConstants.PacketType.SystemMetadata, timeCode, metadata.Serialize().ToArray());
		}

		// A packet is its type byte, its encoded time code, its encoded length and its data.
		static void WritePacket(MemoryStream file, RecordedSessionFileConstants.PacketType type, long timeCode, byte[] data)
		{
			file.WriteByte((byte)type);
			WriteBytes(file, RecordedSessionFileEncoding.GetEncodedTimeCode(timeCode));
			WriteBytes(file, RecordedSessionFileEncoding.GetEncodedLength((uint)data.Length));
			WriteBytes(file, data);
		}

		// The end signature: the DigitalSignature byte, then blocks of type, big-endian length and
		// payload up to a terminator, then the signature's length and the completed file marker.
		static void WriteSignature(MemoryStream file, string fileName, string signerFile, string signerPassword, string hashAlgorithm)
		{
			byte[] hash = SHA1.Create().ComputeHash(file.ToArray());
			MemoryStream signature = new MemoryStream();
			signature.WriteByte((byte)RecordedSessionFileConstants.PacketType.DigitalSignature);
			WriteBlock(signature, RecordedSessionFileConstants.Signature.BlockType.Sha1FileHash, hash);
			WriteBlock(signature, RecordedSessionFileConstants.Signature.BlockType.Filename,
				RecordedSessionFileConstants.CharEncoder.GetBytes(fileName));
			if (signerFile != null)
			{
				string xml = CreateXmlSignature(hash, fileName, new X509Certificate2(signerFile, signerPassword), hashAlgorithm);
				WriteBlock(signature, RecordedSessionFileConstants.Signature.BlockType.XmlSignature,
					RecordedSessionFileConstants.CharEncoder.GetBytes(xml));
			}
			signature.WriteByte((byte)RecordedSessionFileConstants.Signature.BlockType.Terminator);

			WriteBytes(file, signature.ToArray());
			WriteBytes(file, BigEndian((uint)signature.Length));
			WriteBytes(file, RecordedSessionFileConstants.CompletedFileMarker);
		}

		// An enveloping XML signature over an object that holds the hash algorithm, the content
		// hash in upper-case hex and the file name, with the signer's certificate in its KeyInfo.
		static string CreateXmlSignature(byte[] hash, string fileName, X509Certificate2 signer, string hashAlgorithm)
		{
			XmlDocument document = new XmlDocument();
			XmlElement content = document.CreateElement("SignedContent");
			AppendElement(content, RecordedSessionFileConstants.Signature.XmlSignature.HashAlgTag, hashAlgorithm);
			AppendElement(content, RecordedSessionFileConstants.Signature.XmlSignature.HashTag, BitConverter.ToString(hash).Replace("-", ""));
			AppendElement(content, RecordedSessionFileConstants.Signature.XmlSignature.FilenameTag, fileName);

			DataObject dataObject = new DataObject();
			dataObject.Id = "RecordingSignature";
			dataObject.Data = content.ChildNodes;

			SignedXml signedXml = new SignedXml();
			signedXml.SigningKey = signer.PrivateKey;
			signedXml.AddObject(dataObject);
			signedXml.AddReference(new Reference("#" + dataObject.Id));
			KeyInfo keyInfo = new KeyInfo();
			keyInfo.AddClause(new KeyInfoX509Data(signer));
			signedXml.KeyInfo = keyInfo;
			signedXml.ComputeSignature();
			return signedXml.GetXml().OuterXml;
		}

		static void AppendElement(XmlElement parent, string name, string value)
		{
			parent.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = value;
		}

		static void WriteBlock(MemoryStream signature, RecordedSessionFileConstants.Signature.BlockType type, byte[] payload)
		{
			signature.WriteByte((byte)type);
			WriteBytes(signature, BigEndian((uint)payload.Length));
			WriteBytes(signature, payload);
		}

		static byte[] BigEndian(uint value)
		{
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		static void WriteBytes(MemoryStream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
