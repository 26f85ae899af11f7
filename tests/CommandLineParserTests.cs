/*
 * Tests CommandLineParser: how arguments split into switches and file search patterns, when a
 * repeated switch or a pattern throws, and how GetFileNameList expands patterns and folders
 * against files created under the test folder.
 */
using System;
using System.IO;
using SmAudBase;
using Xunit;

namespace Tests
{
	public class CommandLineParserTests : Programs
	{
		[Fact]
		public void SplitsSwitchesFromFilePatterns()
		{
			CommandLineParser parser = new CommandLineParser();
			parser.AllowFileSearchPatternArguments = true;
			// startIndex 1 skips "ignored". /Events becomes key "events" with no value, and
			// -packets:All:x splits at its first colon only. /tmp/icl/i_*.icl holds a second
			// slash, so it counts as a pattern, as does local.icl.
			parser.ParseArguments(new[] { "ignored", "/Events", "-packets:All:x", "/tmp/icl/i_*.icl", "local.icl" }, 1);

			Assert.Equal(2, parser.CommandLineSwitchList.Count);
			Assert.Equal("events", parser.CommandLineSwitchList[0].Key);
			Assert.Null(parser.CommandLineSwitchList[0].Value);
			Assert.Equal("/Events", parser.CommandLineSwitchList[0].OriginalArgument);
			Assert.Equal("packets", parser.CommandLineSwitchList[1].Key);
			Assert.Equal("All:x", parser.CommandLineSwitchList[1].Value);
			Assert.Equal(2, parser.FileSearchPatternCount);
		}

		[Fact]
		public void RefusesRepeatedSwitchesAndPatternsWhenNotAllowed()
		{
			CommandLineParser parser = new CommandLineParser();
			parser.AllowFileSearchPatternArguments = true;
			// /s and -S share the key "s", so the second one throws, and the message names it as
			// typed.
			Exception error = Assert.ThrowsAny<Exception>(() => parser.ParseArguments(new[] { "/s", "-S" }, 0));
			Assert.Contains("-S", error.Message);

			parser = new CommandLineParser();
			parser.AllowDuplicateSwitches = true;
			parser.ParseArguments(new[] { "/s", "-S" }, 0);
			Assert.Equal(2, parser.CommandLineSwitchList.Count);
			// Duplicates are allowed here, but patterns keep their default of false, so a plain
			// file name throws.
			error = Assert.ThrowsAny<Exception>(() => parser.ParseArguments(new[] { "file.icl" }, 0));
			Assert.Contains("file.icl", error.Message);
		}

		[Fact]
		public void ExpandsPatternsAndFoldersIntoASortedListWithoutDuplicates()
		{
			Directory.CreateDirectory(Path.Combine(Folder, "sub"));
			foreach (string name in new[] { "i_2.icl", "i_1.icl", "x.icl", "sub/i_3.icl" })
			{
				File.WriteAllText(Path.Combine(Folder, name), "");
			}
			CommandLineParser parser = new CommandLineParser();
			parser.AllowFileSearchPatternArguments = true;
			parser.DefaultFileNamePattern = "i_*.icl";
			// The folder gives i_1.icl and i_2.icl through the default pattern and skips x.icl.
			// The explicit i_1.icl is merged as a duplicate, and the folder "none" does not exist,
			// so it adds nothing.
			parser.ParseArguments(new[] { Folder, Path.Combine(Folder, "i_1.icl"), Path.Combine(Folder, "none", "*.icl") }, 0);

			// The result is sorted ordinally, so i_1 comes before i_2 whatever the creation order.
			// Searching subfolders adds sub/i_3.icl after both, since "s" sorts after "i".
			Assert.Equal(new[] { Path.Combine(Folder, "i_1.icl"), Path.Combine(Folder, "i_2.icl") }, parser.GetFileNameList(false));
			Assert.Equal(new[] { Path.Combine(Folder, "i_1.icl"), Path.Combine(Folder, "i_2.icl"), Path.Combine(Folder, "sub", "i_3.icl") },
				parser.GetFileNameList(true));
		}
	}
}
