/*
 * Drives RecordedSessionFileInterpreter and RecordedSessionFileCertify directly on recordings
 * written by IclWriter. Run reads the file and fills in the metadata, the packet counters and the
 * progress, while Run(true) stops after the login metadata. QueryRecordPolicyResultEvent stops
 * early only for event-only recordings. The idle-period queries work on the Thinwire time codes
 * gathered by Run. Certify reports progress through events and records which trailing blocks it
 * found, even when it throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SmAudCommon;
using Xunit;

namespace Tests
{
	public class InterpreterTests : Programs
	{
		/// <summary>
		/// The same GUID is expected back as FileGuid after Run.
		/// </summary>
		private const string Guid = "0b7f2c1e-3a4d-4e5f-8a9b-0c1d2e3f4a5b";

		[Fact]
		public void RunReadsTheWholeRecording()
		{
			string file = Record("i_" + Guid + ".icl", "--events", "2", "--missing", "300");
			RecordedSessionFileInterpreter interpreter = new RecordedSessionFileInterpreter(file);
			Assert.Equal(0, interpreter.PercentComplete);
			Assert.False(interpreter.IsComplete);

			interpreter.Run();

			Assert.True(interpreter.IsComplete);
			Assert.Equal(new FileInfo(file).Length, interpreter.FileSize);
			// Reading ends exactly at the end of the file, so the position equals the size and the
			// progress is 100.
			Assert.Equal(interpreter.FileSize, interpreter.FilePosition);
			Assert.Equal(100, interpreter.PercentComplete);
			Assert.Equal(new System.Guid(Guid), interpreter.FileGuid);
			Assert.Equal(1, interpreter.FileMajorVersion);
			Assert.Equal(3, interpreter.FileMinorVersion);
			Assert.Equal(StartMetadata.StartReasons.Login, interpreter.StartMetadata.startReason);
			Assert.Equal("alice", interpreter.LoginMetadata.userName);
			Assert.Equal(EndMetadata.EndReasons.Logoff, interpreter.EndMetadata.endReason);
			Assert.Equal(new[] { "Event 1", "Event 2" }, interpreter.EventMetadataList.Select(e => e.text));
			Assert.Equal(300, interpreter.MissingDataByteCount);
			// The total of 12 is the 11 packets counted in the iclstat packet test plus the one
			// MissingData packet.
			Assert.Equal(12, interpreter.TotalPacketCount);
			Assert.Equal(4, interpreter.GetPacketCount(RecordedSessionFileConstants.PacketType.Thinwire));
			Assert.Equal(400, interpreter.GetPacketByteCount(RecordedSessionFileConstants.PacketType.Thinwire));
			Assert.False(interpreter.bEventOnlyRecord);
			// Constructing an interpreter for a file that is not there does not throw, and its
			// FileGuid is empty.
			Assert.Equal(System.Guid.Empty, new RecordedSessionFileInterpreter(Path.Combine(Folder, "x.icl")).FileGuid);
		}

		[Fact]
		public void RunTrueStopsAfterTheLoginMetadata()
		{
			RecordedSessionFileInterpreter interpreter = new RecordedSessionFileInterpreter(Record("i_login.icl"));
			interpreter.Run(true);

			Assert.NotNull(interpreter.StartMetadata);
			Assert.NotNull(interpreter.LoginMetadata);
			Assert.Null(interpreter.EndMetadata);
			Assert.Empty(interpreter.EventMetadataList);
			// Only two packets are read, which leaves the end metadata null and the event list
			// empty.
			Assert.Equal(2, interpreter.TotalPacketCount);
		}

		[Fact]
		public void QueryRecordPolicyResultEventFindsAnEventOnlyRecording()
		{
			RecordedSessionFileInterpreter eventOnly = new RecordedSessionFileInterpreter(Record("i_eventonly.icl", "--event-only"));
			eventOnly.QueryRecordPolicyResultEvent();
			Assert.True(eventOnly.bEventOnlyRecord);
			// Here the event type is a string, unlike MonitorEvent.type.
			Assert.Equal("Obrotro.EventMonitor.EventOnlyRecord", eventOnly.EventMetadataList.Single().type);
			// An event-only recording stops at its policy event, before the end metadata. An
			// ordinary recording is read to completion.
			Assert.Null(eventOnly.EndMetadata);

			RecordedSessionFileInterpreter screen = new RecordedSessionFileInterpreter(Record("i_screen.icl"));
			screen.QueryRecordPolicyResultEvent();
			Assert.False(screen.bEventOnlyRecord);
			Assert.True(screen.IsComplete);
			Assert.NotNull(screen.EndMetadata);
		}

		[Fact]
		public void AlternateFileNameIsReadWhenTheFileIsNotThere()
		{
			string temporary = Path.Combine(Folder, "i_recording.tmp");
			File.Move(Record("i_recording.icl"), temporary);
			// The first path does not exist, so everything is read from the alternate path.
			RecordedSessionFileInterpreter interpreter =
				new RecordedSessionFileInterpreter(Path.Combine(Folder, "i_recording.icl"), temporary);
			interpreter.Run();

			Assert.Equal(new FileInfo(temporary).Length, interpreter.FileSize);
			Assert.Equal("alice", interpreter.LoginMetadata.userName);
		}

		[Fact]
		public void FileStartMarkerTellsOldVersionsFromOtherFiles()
		{
			// The real marker passes without throwing. The other two markers give different error
			// codes.
			RecordedSessionFileInterpreter.ValidateFileStartMarker(RecordedSessionFileConstants.FileStartMarker);
			Assert.Equal(RecordedSessionFileInterpreterException.ErrorCodes.UnsupportedFileVersion,
				Assert.Throws<RecordedSessionFileInterpreterException>(
					() => RecordedSessionFileInterpreter.ValidateFileStartMarker(new byte[] { 1, 0, 0, 0, 0, 0 })).ErrorCode);
			Assert.Equal(RecordedSessionFileInterpreterException.ErrorCodes.NotRecordingFile,
				Assert.Throws<RecordedSessionFileInterpreterException>(
					() => RecordedSessionFileInterpreter.ValidateFileStartMarker(new byte[] { 0x43, 0x54, 0x58, 0x49, 0x43, 0x00 })).ErrorCode);
		}

		[Fact]
		public void IdlePeriodsLieBetweenThinwirePacketsFartherApartThanTheInterval()
		{
			// The stand-in's Thinwire packets are at 1000, 2000, 8000 and 9000 ms, a Keyboard
			// packet at 5000 ms.
			RecordedSessionFileInterpreter interpreter = new RecordedSessionFileInterpreter(Record("i_idle.icl"));
			interpreter.Run();
			// The gaps are 1000, 6000 and 1000 ms, and the Keyboard packet at 5000 does not split
			// the middle one. Only the 6000 ms gap counts by default, so the default interval lies
			// above 1 s and below 6 s.
			IdlePeriod period = interpreter.GetIdlePeriods().Single();
			Assert.Equal(2000, period.StartTimeCode);
			Assert.Equal(8000, period.EndTimeCode);
			Assert.Equal(6000, period.GetTimeInterval());

			// The interval is in seconds: 0.5 s is below all three gaps, so each Thinwire packet
			// but the last starts a period.
			interpreter.ParseIdlePeriod(0.5);
			Assert.Equal(new double[] { 1000, 2000, 8000 }, interpreter.GetIdlePeriods().Select(p => p.StartTimeCode));
			Assert.Equal(9000, interpreter.GetLastTimeCode());

			// A gap of exactly 6000 ms is not longer than 6 s, so there are no periods.
			interpreter.ParseIdlePeriod(6);
			Assert.Empty(interpreter.GetIdlePeriods());
			Assert.True(interpreter.IsComplete);
		}

		[Fact]
		public void CertifyReportsProgressAndWhichBlocksArePresent()
		{
			RecordedSessionFileCertify certify = new RecordedSessionFileCertify(Record("i_certify.icl"));
			List<int> progress = new List<int>();
			// Each progress event is recorded through the sender's PercentComplete.
			certify.CertifyProgress += (sender, e) => progress.Add(((RecordedSessionFileCertify)sender).PercentComplete);

			// A SHA-1 hash without an XML signature passes the hash but not a full certify.
			RecordedSessionFileCertifyException error =
				Assert.Throws<RecordedSessionFileCertifyException>(() => certify.Certify(false));
			Assert.Equal(RecordedSessionFileCertifyException.Error.SignatureMissing, error.CertifyError);
			// Progress reaches 80 and then 100 before the missing signature is thrown.
			Assert.Equal(new[] { 80, 100 }, progress);
			Assert.Equal(100, certify.PercentComplete);
			Assert.True(certify.Sha1HashBlockPresent);
			Assert.True(certify.FilenameBlockPresent);
			Assert.False(certify.XmlSignaturePresent);
			Assert.Null(certify.SigningCertificate);
		}

		[Fact]
		public void AnAbortedCertifyStopsBeforeTheHash()
		{
			RecordedSessionFileCertify certify = new RecordedSessionFileCertify(Record("i_abort.icl"));
			int progressCount = 0;
			certify.CertifyProgress += (sender, e) => progressCount++;
			bool aborted = true;

			// Passing aborted as true ends Certify before any progress event or hash check.
			certify.Certify(ref aborted, false);

			Assert.Equal(0, progressCount);
			Assert.Equal(0, certify.PercentComplete);
			Assert.False(certify.Sha1HashBlockPresent);
		}
	}
}
