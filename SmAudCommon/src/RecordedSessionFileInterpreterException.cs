using System;

namespace SmAudCommon
{

	public class RecordedSessionFileInterpreterException: Exception
	{
		// Member Variables
		private ErrorCodes m_ErrorCode;

		/// <summary>
		/// Error codes that the instant play primary throws
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// NotRecordingFile is 0, so an unset ErrorCodes value reads as NotRecordingFile.
			/// </summary>
			NotRecordingFile = 0,
			CannotProcessEncryptedRecording = 1,
			CannotProcessRecordingKeyFile = 2,
			UnsupportedFileVersion = 3,
			InvalidHeader = 4,
			IncompleteFile = 5
		}

		// Constructors
		public RecordedSessionFileInterpreterException(ErrorCodes error)
		{
			// No message goes to the base Exception, so ErrorCode carries the only detail about
			// the failure.
			m_ErrorCode = error;
		}

		// Accessors
		/// <summary>
		/// Error code thrown
		/// </summary>
		public ErrorCodes ErrorCode 
		{ 
			get { return m_ErrorCode; } 
		}

	}
}
