/*
 * Declares P/Invoke entry points into a native library that each fill a caller-supplied
 * StringBuilder with text for a given session id and return a success flag. Because SetLastError
 * is set, the failure code can be read with Marshal.GetLastWin32Error.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace SmAudCommon
{
	public class GroupMembershipInfo
    {
        /// <summary>
        /// The caller allocates the StringBuilder and passes its capacity as the size argument;
        /// CharSet.Unicode marshals it as a wide-character buffer.
        /// </summary>
        [DllImport("QuerySID.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool QueryAccountNames(int sessionId, System.Text.StringBuilder accountNames, int bufferSize);

        [DllImport("QuerySID.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool QueryAccountSids(int sessionId, System.Text.StringBuilder userSid, int sidBufferSize);

        [DllImport("QuerySID.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool QueryUserSid(int sessionId, System.Text.StringBuilder userSid, int sidBufferSize);
    }
}
