using System;

namespace SmAudBase
{
	/// <summary>
	/// Helpers for date and time values read from recordings.
	/// </summary>
	public static class DateTimeHelper
	{
		/// <summary>
		/// Makes a DateTime from ticks; ticks outside DateTime's range give DateTime.MinValue or
		/// DateTime.MaxValue instead of an exception.
		/// </summary>
		public static DateTime FromTicksSafe(long ticks)
		{
			return FromTicksSafe(ticks, DateTimeKind.Unspecified);
		}

		public static DateTime FromTicksSafe(long ticks, DateTimeKind kind)
		{
			if (ticks <= DateTime.MinValue.Ticks)
			{
				return DateTime.MinValue;
			}
			if (ticks >= DateTime.MaxValue.Ticks)
			{
				return DateTime.MaxValue;
			}
			return new DateTime(ticks, kind);
		}

		/// <summary>
		/// False for DateTime.MinValue and DateTime.MaxValue, the values that stand for an unset or
		/// out-of-range time.
		/// </summary>
		public static bool IsValidDateTime(DateTime dateTime)
		{
			return (dateTime != DateTime.MinValue) && (dateTime != DateTime.MaxValue);
		}
	}
}
