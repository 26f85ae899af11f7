/*
 * Metadata for the start of a recording file: local and UTC start ticks, a reason, the previous
 * file's guid and whether daylight saving applied at the local start time.
 */
using System;

namespace SmAudCommon
{
	[Serializable]
	public class StartMetadata : Metadata
	{
		[Serializable]
		public enum StartReasons : Int16
		{
			Unknown = 0,
			Login,
			Rollover,
			Trigger,
			EventTriggered
		}

		// Member Variables
		public Int64 startTimeTicks;
		public Int64 startTimeUtcTicks;
		public StartReasons startReason;
		public Guid prevFileGuid;
		public bool daylightSavings;

		// Constructors
		public StartMetadata()
		{
		}

		public StartMetadata(DateTime startTimeUtc, StartReasons startReason, Guid prevFileGuid)
		{
			// SpecifyKind relabels the value as UTC without shifting it, so ToLocalTime converts
			// it even if the caller passed Local or Unspecified.
			startTimeUtc = DateTime.SpecifyKind(startTimeUtc, DateTimeKind.Utc);
			TimeZone zone = TimeZone.CurrentTimeZone;
			DateTime localStartTime = zone.ToLocalTime(startTimeUtc);
			this.startTimeTicks = localStartTime.Ticks;
            this.startTimeUtcTicks = startTimeUtc.Ticks;
            this.startReason = startReason;
			this.prevFileGuid = prevFileGuid;
			// Daylight saving is judged on the converted local time, not on the UTC value.
			this.daylightSavings = zone.IsDaylightSavingTime(localStartTime);
		}
	}
}
