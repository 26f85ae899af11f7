/*
 * Enums backed by fixed underlying types: AddressFamily by short, IgnoreEnvType by int and
 * MoreFlag by byte.
 */
namespace SmAudCommon
{
	public enum AddressFamily : short
	{
		Unknown = 0x0000,
		IP 		= 0x0001,
		IPX 	= 0x0002,
		NetBIOS = 0x0003
	}

	public enum IgnoreEnvType : int
	{
		Unknown 		= 0x0000,
		Start			= 0x0001,
		Stop			= 0x0002
	}

	/// <summary>
	/// Values beyond FinalMessage and MoreMessages are further codes.
	/// </summary>
	public enum MoreFlag : byte
	{
		FinalMessage 	        = 0x00,
		MoreMessages 	        = 0x01,
		DeleteFile              = 0x02,
		SetPolicyQueryReadyState = 0x03,
        EventOnlyRecording      = 0x04 
	}
}
