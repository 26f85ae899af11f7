using System;
using System.Runtime.InteropServices;

namespace SmAudBase
{
	/// <summary>
	/// Helpers for the running process.
	/// </summary>
	public static class ProcessHelper
	{
		private const int TOKEN_ADJUST_PRIVILEGES = 0x0020;
		private const int TOKEN_QUERY = 0x0008;
		private const int TokenPrivileges = 3;
		private const int SE_PRIVILEGE_REMOVED = 0x0004;
		// Well-known LUID of SeChangeNotifyPrivilege (SE_CHANGE_NOTIFY_PRIVILEGE).
		private const long SeChangeNotifyPrivilegeLuid = 23;
		// Size of a LUID_AND_ATTRIBUTES entry: an 8-byte LUID and a 4-byte attribute mask.
		private const int LuidAndAttributesSize = 12;

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr handle);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, out int returnLength);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, IntPtr newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

		/// <summary>
		/// Removes every privilege but SeChangeNotifyPrivilege from the process token. Only Windows
		/// processes have token privileges; elsewhere this returns at once.
		/// </summary>
		public static void RemoveUnusedProcessTokenPrivileges()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}

			IntPtr token;
			if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
			{
				return;
			}
			IntPtr privileges = IntPtr.Zero;
			try
			{
				int length;
				GetTokenInformation(token, TokenPrivileges, IntPtr.Zero, 0, out length);
				privileges = Marshal.AllocHGlobal(length);
				if (!GetTokenInformation(token, TokenPrivileges, privileges, length, out length))
				{
					return;
				}

				// TOKEN_PRIVILEGES is a count followed by LUID_AND_ATTRIBUTES entries. Move the
				// entries to remove to the front, marked removed, and shorten the count to them.
				int count = Marshal.ReadInt32(privileges);
				int removeCount = 0;
				for (int index = 0; index < count; index++)
				{
					long luid = Marshal.ReadInt64(privileges, 4 + index * LuidAndAttributesSize);
					if (luid != SeChangeNotifyPrivilegeLuid)
					{
						int offset = 4 + removeCount * LuidAndAttributesSize;
						Marshal.WriteInt64(privileges, offset, luid);
						Marshal.WriteInt32(privileges, offset + 8, SE_PRIVILEGE_REMOVED);
						removeCount++;
					}
				}
				Marshal.WriteInt32(privileges, removeCount);

				if (removeCount > 0)
				{
					AdjustTokenPrivileges(token, false, privileges, 0, IntPtr.Zero, IntPtr.Zero);
				}
			}
			finally
			{
				if (privileges != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(privileges);
				}
				CloseHandle(token);
			}
		}
	}
}
