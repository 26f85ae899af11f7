namespace SmAudBase
{
	/// <summary>
	/// Helpers for arrays.
	/// </summary>
	public static class ArrayHelper
	{
		/// <summary>
		/// True when both arrays are null, or hold the same bytes in the same order.
		/// </summary>
		public static bool IsEqualByteArrays(byte[] first, byte[] second)
		{
			if ((first == null) || (second == null))
			{
				return (first == second);
			}
			if (first.Length != second.Length)
			{
				return false;
			}
			for (int index = 0; index < first.Length; index++)
			{
				if (first[index] != second[index])
				{
					return false;
				}
			}
			return true;
		}
	}
}
