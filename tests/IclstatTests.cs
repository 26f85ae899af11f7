/*
 * Runs iclstat under Mono on recordings written by IclWriter through the Programs helpers, and
 * checks its report text and exit code. Field builds each expected line with its padded label, so
 * Contains matches the exact column layout. The tests cover the default report, the event, packet
 * and byte sections added by switches, and command-line handling. They also check that a file that
 * fails gets its own error line without stopping the run, and that the exit code is 0.
 */
using System.IO;
using Xunit;

namespace Tests
{
	public class IclstatTests : Programs
	{
		[Fact]
		public void ReportsFileDetailsSignatureAndSystemMetadata()
		{
			string file = Record("i_report.icl");
			int exitCode;
			string output = Iclstat(out exitCode, file);

			Assert.Equal(0, exitCode);
			Assert.Contains("iclstat: Dump ICL File Information", output);
			Assert.Contains("Processing " + file, output);
			Assert.Contains(Field("Filename", "i_report.icl"), output);
			Assert.Contains(Field("File Version", "1.3"), output);
			Assert.Contains(Field("File Size", new FileInfo(file).Length.ToString("N0") + " bytes"), output);
			Assert.Contains(Field("Missing data", "0 bytes"), output);
			Assert.Contains(Field("Signature Type", "File end contains SHA-1 file hash only"), output);
			Assert.Contains(Field("Signature Check", "No signature check performed (/checksig not used)"), output);
			Assert.Contains(Field("User Name", "alice"), output);
			Assert.Contains(Field("Domain (NetBIOS)", "EXAMPLE"), output);
			Assert.Contains(Field("Application Path", "notepad.exe"), output);
			Assert.Contains(Field("Server", "server01"), output);
			Assert.Contains(Field("Start Reason", "Login"), output);
			Assert.Contains(Field("End Reason", "Logoff"), output);
			// The patterns fix only the year and clock time, leaving the date words before them
			// free. The duration 01:02:03 is end minus start.
			Assert.Matches(@"Start Time \(UTC\) +\S.*2026 09:00:00", output);
			Assert.Matches(@"End Time \(UTC\) +\S.*2026 10:02:03", output);
			Assert.Contains("Duration (Maximum recording time) 01:02:03", output);
			Assert.Contains(Field("Client Name", "client01"), output);
			Assert.Contains(Field("Client Screen Resolution", "1,920 x 1,080 (32 bpp)"), output);
			Assert.Contains(Field("OS Name", "Windows Server"), output);
			Assert.Contains(Field("OS Version", "10.0"), output);
			Assert.Contains(Field("Session ID", "3"), output);
			// Once "Missing data" is removed, any other "Missing" would be a missing-metadata
			// warning, and a complete recording must print none.
			Assert.DoesNotContain("Missing", output.Replace("Missing data", ""));
			// Without the /events and /packets switches, these sections are not printed.
			Assert.DoesNotContain("Event metadata", output);
			Assert.DoesNotContain("Packet Statistics", output);
		}

		[Fact]
		public void ReportsWhetherDaylightSavingTimeWasInEffectAtTheStart()
		{
			// The recordings start at 09:00 UTC on 5 January: summer time in Sydney, winter in Berlin.
			foreach (var zone in new[] { new { Name = "Australia/Sydney", Dst = "Yes" }, new { Name = "Europe/Berlin", Dst = "No" } })
			{
				// Only the writer runs with this TZ, and iclstat keeps the machine's zone. So the
				// DST answer must come from what the recording stores.
				RecorderTimeZone = zone.Name;
				int exitCode;
				string output = Iclstat(out exitCode, Record("i_dst.icl"));

				Assert.Contains(Field("Is the time zone participating in Daylight Savings Time?", zone.Dst), output);
			}
		}

		[Fact]
		public void WarnsOfMissingEndMetadataAndLeavesOutTheDuration()
		{
			string file = Record("i_noend.icl", "--no-end");
			int exitCode;
			string output = Iclstat(out exitCode, "/s", file);

			Assert.Equal(0, exitCode);
			Assert.Contains("Missing end event metadata", output);
			// Without end metadata, neither End Reason nor Duration is printed, yet the start and
			// login fields still appear.
			Assert.DoesNotContain("End Reason", output);
			Assert.DoesNotContain("Duration", output);
			Assert.Contains(Field("User Name", "alice"), output);
		}

		[Fact]
		public void ReportsMissingDataBytes()
		{
			string file = Record("i_missing.icl", "--missing", "70000");
			int exitCode;
			string output = Iclstat(out exitCode, "/s", "/packets", file);

			Assert.Contains(Field("Missing data", "70,000 bytes"), output);
			// Here all the missing bytes sit in a single MissingData packet.
			Assert.Contains(Field("Packet Count (MissingData)", "1"), output);
		}

		[Fact]
		public void ListsEventMetadataOrSaysThereIsNone()
		{
			string withEvents = Record("i_events.icl", "--events", "3");
			string withoutEvents = Record("i_noevents.icl", "--events", "0");
			int exitCode;
			string output = Iclstat(out exitCode, "/s", "/events", withEvents);

			Assert.Equal(0, exitCode);
			Assert.Contains("Event metadata", output);
			Assert.Contains(Field("Event Item 1", "Event 1"), output);
			// An empty label gives the continuation line under each item, indented to the value
			// column.
			Assert.Contains(Field("", "Obrotro.EventMonitor.AppStart, searchable True, 7 bytes of data"), output);
			Assert.Contains(Field("Event Item 3", "Event 3"), output);
			Assert.Contains(Field("", "Obrotro.EventMonitor.WebBrowsing, searchable True, 7 bytes of data"), output);
			// Items are numbered from 1, so three events stop at item 3.
			Assert.DoesNotContain("Event Item 4", output);

			output = Iclstat(out exitCode, "/s", "/events", withoutEvents);
			Assert.Contains("No event metadata items", output);
		}

		[Fact]
		public void CountsPacketsAndBytesPerType()
		{
			string file = Record("i_packets.icl", "--events", "2");
			int exitCode;
			string output = Iclstat(out exitCode, "/s", "/packets", "/bytes", file);

			Assert.Equal(0, exitCode);
			// The total of 11 is 4 Thinwire + 1 Keyboard + 3 SystemMetadata + 2 EventMetadata + 1
			// DigitalSignature. A type with no packets, such as Mouse, gets no line.
			Assert.Contains(Field("Total Captured Packet Count", "11"), output);
			Assert.Contains(Field("Packet Count (Thinwire)", "4"), output);
			Assert.Contains(Field("Packet Size (Thinwire)", "400 bytes"), output);
			Assert.Contains(Field("Packet Count (Keyboard)", "1"), output);
			Assert.Contains(Field("Packet Size (Keyboard)", "2 bytes"), output);
			Assert.Contains(Field("Packet Count (SystemMetadata)", "3"), output);
			Assert.Contains(Field("Packet Count (EventMetadata)", "2"), output);
			Assert.Contains(Field("Packet Count (DigitalSignature)", "1"), output);
			Assert.DoesNotContain("(Mouse)", output);

			// The byte switch alone gives the sizes without the counts.
			output = Iclstat(out exitCode, "/s", "/bytes", file);
			Assert.Contains(Field("Packet Size (Thinwire)", "400 bytes"), output);
			// /bytes alone prints no Count line of any kind.
			Assert.DoesNotContain("Count", output);
		}

		[Fact]
		public void CommandLineTakesWildcardsAndFoldersAndRejectsBadUse()
		{
			Record("i_b.icl");
			Record("i_a.icl");
			Record("other.icl");
			int exitCode;

			// Switches accept a dash prefix in any case, and -S drops the banner. A folder alone
			// picks up i_a.icl and i_b.icl in name order but not other.icl.
			string output = Iclstat(out exitCode, "-S", Folder);
			Assert.Equal(0, exitCode);
			Assert.DoesNotContain("iclstat: Dump ICL File Information", output);
			Assert.Contains("Processing " + Path.Combine(Folder, "i_a.icl"), output);
			Assert.True(output.IndexOf("i_a.icl") < output.IndexOf("i_b.icl"));
			Assert.DoesNotContain("other.icl", output);

			output = Iclstat(out exitCode, "/s", Path.Combine(Folder, "*.icl"));
			Assert.Equal(0, exitCode);
			Assert.Contains("Processing " + Path.Combine(Folder, "other.icl"), output);

			output = Iclstat(out exitCode, "/s", Path.Combine(Folder, "x_*.icl"));
			// A file spec that matches nothing exits with 1.
			Assert.Equal(1, exitCode);
			Assert.Contains("No matching files.", output);

			// No arguments, /?, and /HELP followed by a file spec all print the usage and exit
			// with 1 without processing anything.
			foreach (string[] args in new[] { new string[0], new[] { "/?" }, new[] { "/HELP", Folder } })
			{
				output = Iclstat(out exitCode, args);
				Assert.Equal(1, exitCode);
				Assert.Contains("iclstat <switches> <file-spec>", output);
				Assert.DoesNotContain("Processing", output);
			}

			output = Iclstat(out exitCode, "/bogus", Folder);
			Assert.Equal(1, exitCode);
			Assert.Contains("Error: Unknown switch /bogus", output);
			Assert.Contains("iclstat <switches> <file-spec>", output);

			// A known switch with a suffix counts as unknown.
			output = Iclstat(out exitCode, "/events:all", Folder);
			Assert.Equal(1, exitCode);
			Assert.Contains("Error: Unknown switch /events:all", output);

			// Duplicates are detected regardless of case and reported with the second spelling.
			output = Iclstat(out exitCode, "/events", "/EVENTS", Folder);
			Assert.Equal(1, exitCode);
			Assert.Contains("Duplicate switch /EVENTS", output);
			Assert.Contains("iclstat <switches> <file-spec>", output);
		}

		[Fact]
		public void ReportsEachFileErrorAndGoesOnToTheNextFile()
		{
			// The numeric prefixes make the name order match the order of the expected lines, with
			// the good file last.
			string good = Record("i_9good.icl");
			byte[] content = File.ReadAllBytes(good);
			// These copies hold a valid recording, so the encrypted-file and key-file errors come
			// from the extension alone.
			File.Copy(good, Path.Combine(Folder, "i_1encrypted.icle"));
			File.Copy(good, Path.Combine(Folder, "i_2key.iclk"));
			File.WriteAllText(Path.Combine(Folder, "i_3text.icl"), "not a recording");
			// Byte 6 set to 2 must give the version error. With byte 6 back at 1, byte 8 set to 1
			// must give the header error.
			content[6] = 2;
			File.WriteAllBytes(Path.Combine(Folder, "i_4version.icl"), content);
			content[6] = 1;
			content[8] = 1;
			File.WriteAllBytes(Path.Combine(Folder, "i_5header.icl"), content);
			content[8] = 0;
			// Cut inside the last packet: the end metadata's data.
			string unsigned = Record("i_6cut.icl", "--no-signature");
			using (FileStream stream = new FileStream(unsigned, FileMode.Open))
			{
				stream.SetLength(stream.Length - 10);
			}
			int exitCode;
			string output = Iclstat(out exitCode, "/s", Path.Combine(Folder, "i_*"));

			// Errors in individual files still leave an exit code of 0.
			Assert.Equal(0, exitCode);
			string[] expected = {
				"i_1encrypted.icle: Cannot process recording file encrypted with a key that is no longer available",
				"i_2key.iclk: Cannot process recording key file",
				"i_3text.icl: Not an ICL file",
				"i_4version.icl: Unsupported file version",
				"i_5header.icl: Invalid file header",
				"i_6cut.icl: Recording file incomplete",
				Field("Filename", "i_9good.icl") };
			int position = 0;
			foreach (string text in expected)
			{
				// Each expected line must be found after the previous one, which checks the order
				// as well as the presence.
				int found = output.IndexOf(text, position);
				Assert.True(found > position, text + " in\n" + output);
				position = found;
			}
		}
	}
}
