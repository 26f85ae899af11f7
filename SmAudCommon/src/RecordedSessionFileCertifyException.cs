using System;

namespace SmAudCommon
{
	/// <summary>
	/// This class exposes file certification errors while providing access to
	/// any internal errors that occur during the certification of a Recorded
	/// Session File (RSF).  These errors pertain strictly to the decoding of
	/// the RSF.  Specifically, the kinds of errors that are capture are those that
	/// ensure that the file is in a format that is extractable by this software
	/// library.
	/// </summary>
	public class RecordedSessionFileCertifyException : System.Exception
	{
        /// <summary>
        /// The members are numbered implicitly from zero in declaration order, so inserting or
        /// reordering them changes the numeric value of every later member.
        /// </summary>
        public enum Error
		{
			/// <summary>
			/// Indicates that the recorded data file is incomplete and should
			/// be resolved prior to certification.
			/// </summary>
			IncompleteFile,

			/// <summary>
			/// Indicates that the recorded data file does not have the smart audit
            /// signature.
			/// </summary>
            SignatureMissing,

			/// <summary>
			/// Indicates that the recorded data file has an unknown type of
			/// signature block in the smart audit signature.
			/// </summary>
            SignatureTypeUnknown,

			/// <summary>
			/// Indicates that the recorded data file signature block is invalid because
            /// there was an attempt to read beyond the end of the smart audit signature.
			/// </summary>
            SignatureInvalid,

			/// <summary>
			/// Indicates that the recorded data file does not have the valid XML
            /// in the smart audit signature.
			/// </summary>
            SignatureXmlInvalid,

			/// <summary>
			/// Indicates that the recorded data file signature XML does not verify
			/// according to the attached certificate.
			/// </summary>
            SignatureDoesNotVerify,

			/// <summary>
			/// The self-checksum does not match.
			/// </summary>
			ContentInvalid,

			/// <summary>
			/// Indicates that the recorded data file name in the smart audit
			/// signature does not match the name of the file (used to guarantee that
			/// the file was originally created for its existing filename).
			/// </summary>
			FilenameInvalid,

			/// <summary>
			/// Indicates that the hash algorithm used for the data verification is
			/// unknown to the certification code.
			/// </summary>
			UnknownHashAlgorithm,

			/// <summary>
			/// Indicates that an underlying error occurred with the Recorded Session
			/// File and that this exception contains the exposed error.
			/// </summary>
			FileIOError
		};

		/// <summary>
		/// Only the constructors set this field, so it stays fixed for the exception's lifetime.
		/// </summary>
		private RecordedSessionFileCertifyException.Error m_Error;

		/// <summary>
		/// Constructor to create a named exception with an encapsulated error and
		/// an encapsulated error message.
		/// </summary>
		/// <param name="error">The error encapsulated by this particular Recorded Session File Certify Exception instance.</param>
		public RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error error)
		{
			// No message reaches the base class, so Message holds the runtime's default text for
			// the exception type.
			this.m_Error = error;
		}

		/// <summary>
		/// Constructor to create a named exception with an inner system exception.
		/// </summary>
		/// <param name="error">The error encapsulated by this particular Recorded Session File Certify Exception instance.</param>
		/// <param name="innerException">The exception that occurred that is wrapped by this Recorded Session File Certify Exception.</param>
		public RecordedSessionFileCertifyException(RecordedSessionFileCertifyException.Error error, System.Exception innerException)
            : base(String.Empty, innerException)
		{
			// An empty message is passed here, so Message is blank and the details are only in
			// InnerException.
			this.m_Error = error;
		}

		/// <summary>
		/// Property to retrieve the particular erorr value encoded within this
		/// exception - if there is one.
		/// </summary>
		public RecordedSessionFileCertifyException.Error CertifyError
		{
			// Both constructors require an error, so this property always returns a value.
			get {return this.m_Error;}
		}
  	}
}
