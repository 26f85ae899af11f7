/*
 * Compares GroupMembershipInfo's answers for the current process with what the system id command
 * prints. The user SID is matched as S-1-22-1- followed by the uid, and group SIDs as S-1-22-2-
 * followed by each gid. Both lists are sorted before comparing, so order does not matter.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;
using SmAudCommon;
using Xunit;

namespace Tests
{
	public class GroupMembershipInfoTests
	{
		/// <summary>
		/// Runs id with the given options and returns its trimmed standard output.
		/// </summary>
		private static string Id(string options)
		{
			ProcessStartInfo start = new ProcessStartInfo("id", options);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process process = Process.Start(start))
			{
				return process.StandardOutput.ReadToEnd().Trim();
			}
		}

		private static string[] Sorted(string text, char separator)
		{
			return text.Split(separator).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void AnswersThisProcesssUserAndGroups()
		{
			StringBuilder buffer = new StringBuilder(4096);
			Assert.True(GroupMembershipInfo.QueryUserSid(1, buffer, buffer.Capacity));
			Assert.Equal("S-1-22-1-" + Id("-u"), buffer.ToString());

			buffer = new StringBuilder(4096);
			Assert.True(GroupMembershipInfo.QueryAccountSids(1, buffer, buffer.Capacity));
			Assert.Equal(Sorted(Id("-G"), ' ').Select(gid => "S-1-22-2-" + gid).OrderBy(s => s), Sorted(buffer.ToString(), ';'));

			buffer = new StringBuilder(4096);
			Assert.True(GroupMembershipInfo.QueryAccountNames(1, buffer, buffer.Capacity));
			string userName = Id("-un");
			// The names list starts with the user name, and the group names follow it after one
			// separator.
			Assert.Equal(userName, buffer.ToString().Split(';')[0]);
			Assert.Equal(Sorted(Id("-Gn"), ' '), Sorted(buffer.ToString().Substring(userName.Length + 1), ';'));
		}

		[Fact]
		public void ATooSmallBufferGivesFalse()
		{
			StringBuilder buffer = new StringBuilder(4096);
			string sid = "S-1-22-1-" + Id("-u");
			// A size equal to the SID length fails and leaves the buffer empty. The size passed
			// must exceed the SID length by at least one.
			Assert.False(GroupMembershipInfo.QueryUserSid(1, buffer, sid.Length));
			Assert.Equal("", buffer.ToString());
			Assert.True(GroupMembershipInfo.QueryUserSid(1, buffer, sid.Length + 1));
		}
	}
}
