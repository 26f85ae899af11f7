using System;
using System.Collections.Generic;
using System.IO;

namespace SmAudBase
{
	/// <summary>
	/// Splits a command line into switches and file search patterns, and expands the patterns
	/// into file names.
	/// </summary>
	public class CommandLineParser
	{
		/// <summary>
		/// One switch: "/name" or "-name", optionally followed by ":value".
		/// </summary>
		public class CommandLineSwitch
		{
			public CommandLineSwitch(string key, string value, string originalArgument)
			{
				Key = key;
				Value = value;
				OriginalArgument = originalArgument;
			}

			/// <summary>
			/// The switch name, lower-cased, since switches are not case-sensitive.
			/// </summary>
			public string Key { get; private set; }

			/// <summary>
			/// The text after the first ':', or null when there is none.
			/// </summary>
			public string Value { get; private set; }

			public string OriginalArgument { get; private set; }
		}

		private List<CommandLineSwitch> m_SwitchList = new List<CommandLineSwitch>();
		private List<string> m_FileSearchPatterns = new List<string>();

		public bool AllowDuplicateSwitches { get; set; }
		public bool AllowFileSearchPatternArguments { get; set; }

		/// <summary>
		/// The file name pattern searched for in a folder that a file search pattern names.
		/// </summary>
		public string DefaultFileNamePattern { get; set; }

		public List<CommandLineSwitch> CommandLineSwitchList
		{
			get { return m_SwitchList; }
		}

		public int FileSearchPatternCount
		{
			get { return m_FileSearchPatterns.Count; }
		}

		/// <summary>
		/// Parses the arguments from startIndex on. Throws an exception with a message for a
		/// repeated switch when duplicates are not allowed, and for a file search pattern when
		/// patterns are not allowed.
		/// </summary>
		public void ParseArguments(string[] args, int startIndex)
		{
			for (int index = startIndex; index < args.Length; index++)
			{
				string argument = args[index];

				if (IsSwitch(argument))
				{
					string name = argument.Substring(1);
					string value = null;
					int separator = name.IndexOf(':');
					if (separator >= 0)
					{
						value = name.Substring(separator + 1);
						name = name.Substring(0, separator);
					}
					string key = name.ToLowerInvariant();

					if (!AllowDuplicateSwitches && m_SwitchList.Exists(s => s.Key == key))
					{
						throw new Exception(string.Format("Error: Duplicate switch {0}", argument));
					}
					m_SwitchList.Add(new CommandLineSwitch(key, value, argument));
				}
				else
				{
					if (!AllowFileSearchPatternArguments)
					{
						throw new Exception(string.Format("Error: Unexpected argument {0}", argument));
					}
					m_FileSearchPatterns.Add(argument);
				}
			}
		}

		/// <summary>
		/// Expands the file search patterns into a sorted list of file names without duplicates.
		/// A pattern that names a folder means DefaultFileNamePattern in it; a folder that does
		/// not exist gives no names.
		/// </summary>
		/// <param name="searchSubfolders">whether the folders' subfolders are searched too</param>
		public List<string> GetFileNameList(bool searchSubfolders)
		{
			SearchOption option = searchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			SortedSet<string> fileNames = new SortedSet<string>(StringComparer.Ordinal);

			foreach (string pattern in m_FileSearchPatterns)
			{
				string folder = pattern;
				string fileNamePattern = DefaultFileNamePattern;
				if (!Directory.Exists(pattern))
				{
					folder = Path.GetDirectoryName(pattern);
					fileNamePattern = Path.GetFileName(pattern);
				}
				if (string.IsNullOrEmpty(folder))
				{
					folder = ".";
				}
				if (Directory.Exists(folder) && !string.IsNullOrEmpty(fileNamePattern))
				{
					fileNames.UnionWith(Directory.GetFiles(folder, fileNamePattern, option));
				}
			}

			return new List<string>(fileNames);
		}

		/// <summary>
		/// An argument that starts with '/' or '-' is a switch, but one that starts with '/' and
		/// holds another '/' is an absolute Unix path.
		/// </summary>
		private static bool IsSwitch(string argument)
		{
			if (argument.StartsWith("-"))
			{
				return true;
			}
			return argument.StartsWith("/") && (argument.IndexOf('/', 1) < 0);
		}
	}
}
