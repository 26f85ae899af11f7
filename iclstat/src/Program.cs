using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

using SmAudBase;
using SmAudCommon;

namespace iclstat
{
	class Program
	{
		private const string ProgramName = "ICLSTAT";

		// ------------------------------------------------------------------------
		//                            Static Methods
		// ------------------------------------------------------------------------

		static int Main(string[] args)
		{
			// Explicitly remove unused privileges from our process token.  This is 
			//	essential for security scan purposes.
			ProcessHelper.RemoveUnusedProcessTokenPrivileges();  

			// This stays 0 unless something escapes to the outer catch: a usage error, a bad
			// switch, or no matching files. Per-file errors never change it.
			int returnCodeToUse = 0;

			try
			{
				// Parse our command line and set up all program-wide options and 
				//	states.
				CommandLineParser cmdLineParser = new CommandLineParser();
				// Duplicate switches are rejected by the parser, so each flag below can be set
				// only once.
				cmdLineParser.AllowDuplicateSwitches = false;
				cmdLineParser.AllowFileSearchPatternArguments = true;
				cmdLineParser.DefaultFileNamePattern = "i_*.icl";

				try
				{
					// Parse the arguments.  This process will throw an exception 
					//	if the file patterns do not appear to be valid.
					cmdLineParser.ParseArguments(args, 0);
				}
				catch(Exception e)
				{
					Console.WriteLine(e.Message);
					// The usage exception thrown from inside this catch reaches the outer catch in
					// Main, which prints it and returns exit code 1.
					ThrowUsageException();
				}

				// Walk through the command line switches, and determine what our 
				//	options should be for this program.
				bool suppressCopyrightMessages = false;
				bool checkSignature = false;
				bool displayEventMetadata = false;
				bool displayPacketCount = false;
				bool displayPacketByteCount = false;

				foreach(CommandLineParser.CommandLineSwitch cmdLineSwitch in 
					cmdLineParser.CommandLineSwitchList)
				{
					// This bool indicates that we found a bad switch.
					bool unknownSwitch = false;

					// First check for the no-value switches, since they're the 
					//	easiest.
					if (cmdLineSwitch.Value == null)
					{
						if ((cmdLineSwitch.Key == "?") || 
							(cmdLineSwitch.Key == "help"))
						{
							ThrowUsageException();
						}
						else if(cmdLineSwitch.Key == "s")
						{
							suppressCopyrightMessages = true;
						}
						else if(cmdLineSwitch.Key == "checksig")
						{
							checkSignature = true;
						}
						else if(cmdLineSwitch.Key == "events")
						{
							displayEventMetadata = true;
						}
						else if(cmdLineSwitch.Key == "packets")
						{
							displayPacketCount = true;
						}
						else if(cmdLineSwitch.Key == "bytes")
						{
							displayPacketByteCount = true;
						}
						else
						{
							unknownSwitch = true;
						}

					}
					else	// All other switches are bad.
					{
						unknownSwitch = true;
					}
 
					if(unknownSwitch)
					{
						Console.WriteLine(Strings.Error_UnknownSwitch, cmdLineSwitch.OriginalArgument);
						ThrowUsageException();
					}
					
				}	// of foreach command line switch

				// Now validate the file patterns that we found.
				if (cmdLineParser.FileSearchPatternCount == 0)
				{
					// The default pattern is set above, yet a run with no file pattern at all
					// still gets the usage text.
					ThrowUsageException();
				}
				
				// Output our copyright message, if it was not disabled.
				if (suppressCopyrightMessages == false)
				{
					ShowCopyrightMessage();
				}

				// And now go find the file names that we intend to process.
				List<string> logFileNames = cmdLineParser.GetFileNameList(false);

				if (logFileNames.Count == 0)
				{
					// This is thrown rather than just printed so that an empty match reaches the
					// outer catch and returns a non-zero exit code.
					throw new Exception(Strings.Warning_NoMatchingFiles);
				}

				// Walk through the files.
				foreach(string logFilename in logFileNames)
				{
					// Process this file.  ProcessFile() catches its own exceptions, and 
					//	therefore cannot exit abnormally.
					ProcessFile(logFilename,checkSignature,displayEventMetadata,displayPacketCount,displayPacketByteCount);

				}	// of foreach log filename
			}	// of try...
			
			catch(Exception exc)
			{
				Console.WriteLine();
				Console.WriteLine(exc.Message);
				Console.WriteLine();
				returnCodeToUse = 1;
			}

			return returnCodeToUse;

		}	// of Main()


		// ------------------------------------------------------------------
		//                            Internal Methods
		// ------------------------------------------------------------------

		static void ProcessFile(string logFilename, bool checkSignature, bool displayEventMetadata, bool displayPacketCount, bool displayPacketByteCount)
		{
			// Every failure for one file is reported here and swallowed. The loop in Main goes on
			// to the next file, and the exit code stays 0.
			try
			{
				RecordedSessionFileInterpreter rsfint = new RecordedSessionFileInterpreter(logFilename);

				Console.WriteLine(Strings.Label_Processing, logFilename);

				// Open the file for reading and read all usable data from it.
				rsfint.Run();

				// All interpreters are entitled to reject a file that looked legitimate
				//	but turned out to be rotten inside.  Check to see if we got valid
				//	metadata from the file we were asked to process, so that we can
				//	therefore tell the user.
				StartMetadata smd = rsfint.StartMetadata;

				// A missing metadata block is only warned about. The report still goes on, and the
				// dump methods skip the sections that are null.
				if(smd == null)
				{
					Console.WriteLine(Strings.Warning_MissingStartMetadata);
				}
				
				LoginMetadata lmd = rsfint.LoginMetadata;

				if(lmd == null)
				{
					Console.WriteLine(Strings.Warning_MissingLoginMetadata);
				}

				EndMetadata emd = rsfint.EndMetadata;

				if(emd == null)
				{
					Console.WriteLine(Strings.Warning_MissingEndMetadata);
				}

				DumpFileDetails(logFilename,
								rsfint.FileMajorVersion,
								rsfint.FileMinorVersion,
								rsfint.FileSize,
								rsfint.MissingDataByteCount,
								rsfint.GetPacketCount(RecordedSessionFileConstants.PacketType.DigitalSignature));

				// The signature pass reopens the file by name on its own, separate from the
				// interpreter run above.
				DumpSignatureDetails(logFilename, checkSignature);

				// Any of these three may be null, and DumpSystemMetadata checks each one before
				// use.
				DumpSystemMetadata(smd, lmd, emd);

				if (displayEventMetadata)
				{
					DumpEventMetadataList(rsfint.EventMetadataList);
				}

				if (displayPacketCount || displayPacketByteCount)
				{
					DisplayPacketStatistics(rsfint, displayPacketCount, displayPacketByteCount);
				}
				
				Console.WriteLine();
			}

			catch (RecordedSessionFileInterpreterException exc)
			{
				DumpRecordedSessionFileInterpreterException(exc, logFilename);
			}

			catch(Exception exc)
			{
				Console.WriteLine(exc.Message);
			}
		
		}	// of ProcessFile()

		static void DumpRecordedSessionFileInterpreterException(RecordedSessionFileInterpreterException exc, string logFilename)
		{
			string interpreterErrorText;
			switch(exc.ErrorCode)
			{
				case(RecordedSessionFileInterpreterException.ErrorCodes.NotRecordingFile):
				interpreterErrorText = Strings.InterpreterError_NotRecordingFile;
					break;

				case(RecordedSessionFileInterpreterException.ErrorCodes.CannotProcessEncryptedRecording):
				interpreterErrorText = Strings.InterpreterError_CannotProcessEncryptedRecording;
					break;

				case(RecordedSessionFileInterpreterException.ErrorCodes.CannotProcessRecordingKeyFile):
				interpreterErrorText = Strings.InterpreterError_CannotProcessRecordingKeyFile;
					break;

				case(RecordedSessionFileInterpreterException.ErrorCodes.UnsupportedFileVersion):
				interpreterErrorText = Strings.InterpreterError_UnsupportedFileVersion;
					break;

				case(RecordedSessionFileInterpreterException.ErrorCodes.InvalidHeader):
				interpreterErrorText = Strings.InterpreterError_InvalidHeader;
					break;

				case(RecordedSessionFileInterpreterException.ErrorCodes.IncompleteFile):
				interpreterErrorText = Strings.InterpreterError_IncompleteFile;
					break;

				// Any interpreter error code not listed here prints the generic unknown-error
				// text.
				default:
				interpreterErrorText = Strings.InterpreterError_Unknown;
					break;

			}

			Console.WriteLine(interpreterErrorText, logFilename);
			Console.WriteLine();
		}


		static void DumpFileDetails(
			string logFilename, 
			byte fileMajorVersion,
			byte fileMinorVersion,
			long fileSize, 
			long missingByteCount, 
			long digitalSignatureCount)
		{
			Console.WriteLine();
			Console.WriteLine(Strings.Label_FileDetails);

			// Filename...don't need to display the full path, just the filename.
			DumpField(Strings.Label_Filename, Path.GetFileName(logFilename));

			// FileVersion...
			DumpField(Strings.Label_FileVersion,
				string.Format(Strings.FileVersion_Format, fileMajorVersion, fileMinorVersion));

			// FileSize...
			NumberFormatInfo numInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
			// The format info is cloned because the current culture's instance may be read-only.
			// With zero decimals, "N" gives grouped integers, for example 1234567 becomes
			// "1,234,567" in an en-US culture.
			numInfo.NumberDecimalDigits = 0;

			DumpField(
				Strings.Label_FileSize, 
				string.Format(Strings.FileSize_Format, fileSize.ToString("N",numInfo)));
			
			// MissingData...
			DumpField(
				Strings.Label_MissingData,
				string.Format(Strings.MissingData_Format,missingByteCount.ToString("N",numInfo)));

		}	// of DumpFileDetails()

		static void DumpSignatureDetails(string logFilename, bool checkSignature)
		{
			Console.WriteLine();
			// The heading alone tells the reader whether a real check is run; the certify step
			// below runs either way, so the signature type is always reported.
			if (checkSignature)
			{
				Console.WriteLine(Strings.Label_SignatureDetailsWithCheck);
			}
			else
			{
				Console.WriteLine(Strings.Label_SignatureDetailsNoCheck);
			}

			// Run certify on the file and collect the results.
			RecordedSessionFileCertify rsfc = new RecordedSessionFileCertify(logFilename);

			// Variables to gather our results into.
			string signatureType;			// What type of signature is present.
			// This stays "not performed" unless a check was asked for. It becomes success only
			// when Certify returns normally, and failed only when it throws.
			string signatureCheck = Strings.SignatureCheck_NotPerformed;		// Did the signature check out?
			string signingCertSubjectName = null;		// Name of the signer
			string signingCertIssuerName = null;		// Name of the signer's issuer, CA

			// Ok, run the signature check
			try
			{
				bool skipVerification = false;
				// Verification is skipped whenever no check was requested. The certify pass still
				// runs so the signature type can be classified.
				if (!checkSignature) skipVerification = true;
				rsfc.Certify(skipVerification);

                X509Certificate2 signingCert = rsfc.SigningCertificate;

				// Signer names are only collected for a full XML signature that has a certificate.
				// The hash-only and no-signature cases leave them null, so no certificate lines
				// are printed.
				if(rsfc.XmlSignaturePresent && (signingCert != null))
				{
					signatureType = Strings.SignatureType_Full;
					signingCertSubjectName = ExtractNameFromDN(signingCert.Subject);
					signingCertIssuerName  = ExtractNameFromDN(signingCert.Issuer);

				}
				else if(rsfc.Sha1HashBlockPresent)
				{
					signatureType = Strings.SignatureType_Sha1FileHashOnly;
				}
				else	// No signature at all.
				{
					signatureType = Strings.SignatureType_NoSignaturePresent;
				} 
				
				// Did we check the signature?
				if (checkSignature)
				{
					signatureCheck = Strings.SignatureCheck_Success;
				}
			}
			catch(RecordedSessionFileCertifyException exc)
			{
				// On a certify failure the type field carries the reason for the failure instead
				// of a signature kind.
				signatureType = GetRecordedSessionFileCertifyExceptionDescription(exc);

				// Did we check the signature?
				if (checkSignature)
				{
					signatureCheck = Strings.SignatureCheck_Failed;
				}
			}

			// Now spit out the details of the signature, if any.
			DumpField(Strings.Label_SignatureType, signatureType);
			// The issuer is only shown under a subject name, never on its own.
			if(!string.IsNullOrEmpty(signingCertSubjectName))
			{
				DumpField(Strings.Label_CertificateIssuedTo, signingCertSubjectName);
				if(!string.IsNullOrEmpty(signingCertIssuerName))
				{
					DumpField(Strings.Label_CertificateIssuerName, signingCertIssuerName);
				}
			}
			DumpField(Strings.Label_SignatureCheck, signatureCheck);

		}	// of DumpSignatureDetails()

		static void DumpSystemMetadata(StartMetadata smd, LoginMetadata lmd, EndMetadata emd)
		{
			Console.WriteLine();
			Console.WriteLine(Strings.Label_SystemMetadata);

			// Do the login metadata section first so that we dump the user and client 
			//	related information first.
			if(lmd != null)
			{
				DumpField(Strings.Label_UserName, lmd.userName);
				DumpField(Strings.Label_Domain, lmd.userAcctAuthName);

				// This content string is actually a String[] array, which should resolve to 
				//	having 0 or 1 elements.  Iterate over any elements present for future-proofing
				//	purposes.
				foreach(string appname in lmd.appName)
				{
					DumpField(Strings.Label_Application, appname);
				}

				// Server Metadata
				DumpField(Strings.Label_Server, lmd.serverName);
				DumpField(Strings.Label_Zone, lmd.zoneName);
				DumpField(Strings.Label_Farm, lmd.farmName);
			}		// of if logon metadata present

			if(smd != null)
			{
				DumpTimeField(Strings.Label_StartTime, smd.startTimeTicks);
				DumpTimeField(Strings.Label_StartTimeUtc, smd.startTimeUtcTicks);
				DumpStartReason(smd.startReason);

				string dstText = (smd.daylightSavings) ? Strings.General_Yes : Strings.General_No;

				DumpField(Strings.Label_DaylightSavings, dstText);
				if (smd.startReason == StartMetadata.StartReasons.Rollover)
				{
					// The previous file link is shown only for a rollover start that has a
					// non-empty GUID.
					if (smd.prevFileGuid != Guid.Empty)
					{
						DumpField(Strings.Label_PrevFile, smd.prevFileGuid.ToString());
					}
				}
			}

			if(lmd != null)
			{
				DumpTimeField(Strings.Label_LoginTime, lmd.loginTimeTicks);
				DumpTimeField(Strings.Label_LoginTimeUtc, lmd.loginTimeUtcTicks);
			}			

			if(emd != null)
			{
				DumpTimeField(Strings.Label_EndTime, emd.endTimeTicks);
				DumpTimeField(Strings.Label_EndTimeUtc, emd.endTimeUtcTicks);
				DumpEndReason(emd.endReason);
				if (emd.endReason == EndMetadata.EndReasons.Rollover)
				{
					// Likewise, the next file is shown only for a rollover end that has a
					// non-empty GUID.
					if (emd.nextFileGuid != Guid.Empty)
					{
						DumpField(Strings.Label_NextFile, emd.nextFileGuid.ToString());
					}
				}
			}

			// Duration
			DumpDuration(smd, emd);

			if(lmd != null)
			{
				// Client-related metadata
				DumpField(Strings.Label_ClientName, lmd.clientName);
				DumpField(Strings.Label_ClientAddress, lmd.clientAddress);
				DumpField(Strings.Label_ClientProduct, lmd.clientProductId);
				DumpField(Strings.Label_ClientVersion, lmd.clientProductVersion);

				DumpClientResolution(lmd);
				
				DumpField(Strings.Label_Encryption, lmd.clientEncryption);

				// OS related metadata
				DumpOperatingSystem(lmd);

				// More server related metadata.
				DumpField(Strings.Label_SessionId, lmd.serverSessionId);
				DumpField(Strings.Label_SessionName, lmd.sessionName);
				DumpCps(lmd);
			}		

		}	// of DumpSystemMetadata()

		static void DumpEventMetadataList(List<EventMetadata> eventMetadataList)
		{
			Console.WriteLine();
			if(eventMetadataList.Count > 0)
			{
				Console.WriteLine(Strings.Label_EventMetadata);

				int itemNumber = 0;
				foreach(EventMetadata eventMetadata in eventMetadataList)
				{
					// Item numbers start at 1 in the output.
					itemNumber++;
					DumpEventMetadata(itemNumber, eventMetadata);
				}

			}
			else
			{
				Console.WriteLine(Strings.Label_NoEventMetadata);
			}
		}

		static void  DumpEventMetadata(int itemNumber, EventMetadata eventMetadata)
		{
			DumpField(
				string.Format(Strings.Label_EventItem, itemNumber), 
				eventMetadata.text);

			string typeData = 
				string.Format(Strings.EventMetadata_TypeData, 
					eventMetadata.type, eventMetadata.searchable, eventMetadata.data.Length);

			// An empty label pads to the full indentation, so this line sits under the event's
			// value column.
			DumpField(string.Empty, typeData);
		}

		static void DisplayPacketStatistics
			(RecordedSessionFileInterpreter interpreter, 
			bool displayPacketCount,
			bool displayPacketByteCount)
		{
			Console.WriteLine();
			Console.WriteLine(Strings.Label_PacketStatistics);

			// This is the same zero-decimal grouped format as in the file details, built from a
			// writable clone.
			NumberFormatInfo numInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
			numInfo.NumberDecimalDigits = 0;

			if (displayPacketCount)
			{
				// The total is only shown with the packet count switch; the byte switch alone
				// prints just the per-type sizes.
				long totalPacketCount = interpreter.TotalPacketCount;
				DumpField(Strings.Label_TotalPacketCount, totalPacketCount.ToString("N",numInfo));
			}

			// Walk through all the defined packet types, and display the requested results for each.
			foreach (RecordedSessionFileConstants.PacketType packetType in Enum.GetValues(typeof(RecordedSessionFileConstants.PacketType)))
			{
				// Not all packet types are present in a given log file, so before junking up the
				//	output, check and see if this type is really there.
				long packetCount = interpreter.GetPacketCount(packetType);
				if (packetCount > 0)
				{
					if (displayPacketCount)
					{
						DumpField(
							string.Format(Strings.Label_PacketCount,packetType.ToString()),
							packetCount.ToString("N",numInfo));
					}

					if (displayPacketByteCount)
					{
						long packetByteCount = interpreter.GetPacketByteCount(packetType);

						DumpField(
							string.Format(Strings.Label_PacketSize, packetType.ToString()),
							string.Format(Strings.PacketSize_Format, packetByteCount.ToString("N",numInfo)));
					}
				}
			}
		}

		static void DumpTimeField(string label, long dateTimeTicks)
		{
			DateTime dt = DateTimeHelper.FromTicksSafe(dateTimeTicks);

			if (DateTimeHelper.IsValidDateTime(dt))
			{
				DumpField(label, dt.ToLongDateString() + " " + dt.ToLongTimeString());
			}
			else
			{
				DumpField(label, Strings.DateTime_Unknown);
			}
		}

		static void DumpField(string label, object field)
		{
			// The column indentation size for our labels.
			const int columnIndentation = 28;
			// The parent culture is used so that any regional variant of these languages maps to
			// the same neutral LCID.
			int localLcid = CultureInfo.CurrentCulture.Parent.LCID;

			// We have to do some more complicated adjusting when we're using a language
			//	using double-byte characters when dumping labels.  Count all the characters
			//	as a single column except for double-byte characters.  Double-byte chars
			//	get an extra bonus point's worth of indentation.
			int indentation = columnIndentation;
			// Use the following switch statement to control double-column sizing if
			//	we ever have to support some lame languages.
			switch(localLcid)
			{
				case 4:		// Chinese (Simplified)
				case 17:	// Japanese
				case 18:	// Korean
				{
					int doubleByteCharCount = 0;

					for(int index = 0; index < label.Length; index++)
					{
						int thisChar = label[index];
						if(((0x3000 <= thisChar) && (thisChar <= 0x9FFF)))
						{
							// Well, it's a rough, fairly inclusive, estimate, but
							//	indicates a general range of double-byte characters.
							doubleByteCharCount++;
						}
					}

					indentation = indentation - doubleByteCharCount;
					break;
				}
			}

			Console.WriteLine(
				string.Format(
					"  {0} {1}",
					label.PadRight(indentation,' '), 
					field));
		}

		static void DumpStartReason(StartMetadata.StartReasons reason)
		{
			string startReason;
			switch(reason)
			{
				case StartMetadata.StartReasons.Login:
					startReason = Strings.StartReason_Login;
					break;

				case StartMetadata.StartReasons.Rollover:
					startReason = Strings.StartReason_Rollover;
					break;

				case StartMetadata.StartReasons.Trigger:
					startReason = Strings.StartReason_Trigger;
					break;

				case StartMetadata.StartReasons.EventTriggered:
					startReason = Strings.StartReason_EventTriggered;
					break;

				// Unknown and any value not listed all print as unknown, so a newer reason code
				// still produces output.
				case StartMetadata.StartReasons.Unknown:
				default:
					startReason = Strings.StartReason_Unknown;
					break;

			}

			DumpField(Strings.Label_StartReason, startReason);

		}

		static void DumpEndReason(EndMetadata.EndReasons reason)
		{
			string endReason;
			switch(reason)
			{
				case EndMetadata.EndReasons.Logoff:
					endReason = Strings.EndReason_Logoff;
					break;

				case EndMetadata.EndReasons.Rollover:
					endReason = Strings.EndReason_Rollover;
					break;

				case EndMetadata.EndReasons.Trigger:
					endReason = Strings.EndReason_Trigger;
					break;

				// Unknown and any value not listed all print as unknown.
				case EndMetadata.EndReasons.Unknown:
				default:
					endReason = Strings.EndReason_Unknown;
					break;

			}

			DumpField(Strings.Label_EndReason, endReason);

		}

		static void DumpDuration(StartMetadata smd, EndMetadata emd)
		{
			// Don't trust anything greater than a year for the duration.
			TimeSpan maxDuration = new TimeSpan(365,0,0,0);

			// Both the start and end records are needed; if either is missing the duration line is
			// omitted.
			if ((smd != null) && (emd != null))
			{
				// UTC ticks are used so that a daylight-saving change during the session cannot
				// skew the difference.
				DateTime startDateTime = DateTimeHelper.FromTicksSafe(smd.startTimeUtcTicks,
										DateTimeKind.Utc);
				DateTime endDateTime = DateTimeHelper.FromTicksSafe(emd.endTimeUtcTicks,
										DateTimeKind.Utc);

				if((DateTimeHelper.IsValidDateTime(startDateTime))
					&& (DateTimeHelper.IsValidDateTime(endDateTime)))
				{
					TimeSpan duration = endDateTime - startDateTime;

					if ((duration > TimeSpan.Zero) && (duration < maxDuration))
					{
						// Trim off any miliseconds from the output.
						TimeSpan actualDuration = 
							new TimeSpan(duration.Days,duration.Hours,duration.Minutes,duration.Seconds);
						DumpField(
							Strings.Label_Duration,
							actualDuration.ToString());
					}
				}
			}
		}

		static void DumpClientResolution(LoginMetadata lmd)
		{
			if((lmd != null) 
				&& (lmd.clientHRes > 0) && (lmd.clientVRes > 0))	// Negatives should never be possible...
			{
				string resolutionText;
				if(lmd.clientColourDepth > 0)
				{
					resolutionText =
						string.Format(
							Strings.Resolution_LongFormat,
							lmd.clientHRes,
							lmd.clientVRes,
							lmd.clientColourDepth);
				}
				else
				{
					resolutionText =
						string.Format(
							Strings.Resolution_ShortFormat,
							lmd.clientHRes,
							lmd.clientVRes);
				}
				DumpField(Strings.Label_Resolution, resolutionText);
			}
		}
		
		static void DumpOperatingSystem(LoginMetadata lmd)
		{
			// The OS version is printed only when an OS name is present, so a file with no OS data
			// gives no version line.
			if(!string.IsNullOrEmpty(lmd.osName))
			{
				DumpField(Strings.Label_OsName, lmd.osName);
				DumpField(
					Strings.Label_OsVersion,
					string.Format(
						Strings.OsVersion_Format,
						lmd.osMajorVersion,
						lmd.osMinorVersion));
			}
		}
		
		static void DumpCps(LoginMetadata lmd)
		{
			if(lmd.serverMajorVersion > 0)	// We know CPS is never version zero...
			{
				DumpField(
					Strings.Label_CpsVersion,
					string.Format(
						Strings.CpsVersion_Format,
						lmd.serverMajorVersion,
						lmd.serverMinorVersion));
			}
		}
		static void ShowCopyrightMessage()
		{
			Console.WriteLine(Strings.Title_AppName);
			Console.WriteLine(Strings.Title_Copyright);
			Console.WriteLine();

		}

		static string ExtractNameFromDN(string dn)
		{
			string name;

			if (!string.IsNullOrEmpty(dn))
			{
				// Strip a leading "CN=", then drop everything from the first comma on. For
				// example, "CN=Foo, O=Bar" becomes "Foo". A DN that does not start with CN= keeps
				// its first attribute with its "X=" prefix.
				Regex regex = new Regex(@"^CN=");
				name = regex.Replace(dn, string.Empty);

				regex = new Regex(@"\,.*$");
				name = regex.Replace(name, string.Empty);
			}
			else
			{
				// A null or empty DN yields an empty string, which the caller treats as "no name"
				// and does not print.
				name = string.Empty;
			}

			return name;
		}

		static string GetRecordedSessionFileCertifyExceptionDescription(RecordedSessionFileCertifyException exc)
		{
			string signatureType;
			switch (exc.CertifyError)
			{
				case RecordedSessionFileCertifyException.Error.IncompleteFile:
					signatureType = Strings.SignatureType_IncompleteFile;
					break;
				case RecordedSessionFileCertifyException.Error.SignatureMissing:
					signatureType = Strings.SignatureType_NoSignaturePresent;
					break;
                case RecordedSessionFileCertifyException.Error.FileIOError:
                    signatureType = Strings.SignatureType_FileIOError;
                    break;
				case RecordedSessionFileCertifyException.Error.SignatureTypeUnknown:
					signatureType = Strings.SignatureType_SignatureTypeUnknown;
					break;
				// Both structural problems are reported with the same generic "invalid" text.
				case RecordedSessionFileCertifyException.Error.SignatureInvalid:
				case RecordedSessionFileCertifyException.Error.SignatureXmlInvalid:
					signatureType = Strings.SignatureType_Invalid;
					break;
				case RecordedSessionFileCertifyException.Error.SignatureDoesNotVerify:
					signatureType = Strings.SignatureType_SignatureDoesNotVerify;
					break;
				case RecordedSessionFileCertifyException.Error.ContentInvalid:
					signatureType = Strings.SignatureType_ContentInvalid;
					break;
				case RecordedSessionFileCertifyException.Error.FilenameInvalid:
					signatureType = Strings.SignatureType_FilenameInvalid;
					break;
				case RecordedSessionFileCertifyException.Error.UnknownHashAlgorithm:
					signatureType = Strings.SignatureType_UnknownHashAlgorithm;
					break;
				// Any error code not listed falls back to the generic "invalid" text.
				default:
					signatureType = Strings.SignatureType_Invalid;
					break;
			}

			return signatureType;
		}

 
		static void ThrowUsageException()
		{
			// The usage text is formatted with the program name and thrown, so every usage path
			// ends in Main's outer catch with exit code 1.
			throw new Exception(String.Format(Strings.Help_Usage, ProgramName));
		}

	}	// of class Program
}
