using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs the built programs under Mono, as a user does, in a temporary folder of the test's own.
	/// </summary>
	public class Programs : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "icltests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The time zone (TZ) that the recorder stand-in runs in; null keeps the machine's.
		/// </summary>
		public string RecorderTimeZone;
		public static readonly string BinFolder = Path.GetDirectoryName(typeof(Programs).Assembly.Location);

		public Programs()
		{
			Directory.CreateDirectory(Folder);
		}

		public void Dispose()
		{
			Directory.Delete(Folder, true);
		}

		/// <summary>
		/// Writes a recording with the recorder stand-in and returns its path.
		/// </summary>
		public string Record(string name, params string[] options)
		{
			string path = Path.Combine(Folder, name);
			int exitCode;
			string output = Run("IclWriter.exe", "TZ", RecorderTimeZone, out exitCode, new[] { path }.Concat(options).ToArray());
			Assert.True(exitCode == 0, output);
			return path;
		}

		public string Iclstat(out int exitCode, params string[] args)
		{
			return Run("iclstat.exe", null, null, out exitCode, args);
		}

		/// <summary>
		/// A report line as iclstat prints it: the label padded to its column, then the value.
		/// </summary>
		public static string Field(string label, string value)
		{
			return "  " + label.PadRight(28) + " " + value;
		}

		/// <summary>
		/// Runs a program, with the environment variable of that name set when a value is given.
		/// </summary>
		public static string Run(string exe, string variableName, string variableValue, out int exitCode, params string[] args)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono",
				string.Join(" ", new[] { Path.Combine(BinFolder, exe) }.Concat(args).Select(a => "\"" + a + "\"")));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			if (variableValue != null)
			{
				start.EnvironmentVariables[variableName] = variableValue;
			}
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
				process.WaitForExit();
				exitCode = process.ExitCode;
				return output;
			}
		}
	}
}
