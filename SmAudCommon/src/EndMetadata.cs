using System;

namespace SmAudCommon
{
	/// <summary>
    /// The end metadata can be recorded on a logoff, the next file can rollover, 
    /// or the end metadata packet can be recorded on an incomplete file.  
    /// The next file is unknown for the logoff case; in the case of rollover or incomplete, the 
    /// next file is known.  For logoff, the endTimeTicks is in the current timezone; for the 
    /// rollover and incomplete, the endTimeTicks is reported in UTC.  
	/// </summary>
    [Serializable]
	public class EndMetadata : Metadata
	{
        /// <summary>
        /// Stored as a short, so each reason has a fixed numeric value; renumbering one changes how
        /// existing values are read back.
        /// </summary>
        [Serializable]
        public enum EndReasons : short
        {
            Unknown = 0,
            Logoff = 1,
            Rollover = 2,
            Trigger = 3,
            Incomplete = 4,
        }

		public Guid              nextFileGuid;
		public long              endTimeTicks;
		public long              endTimeUtcTicks;
		public EndReasons        endReason;

        /// <summary>
        /// Default no arg constructor. Needed for deserialize.
        /// </summary>
        public EndMetadata()
        {
        }

        /// <summary>
        /// Constructor that accepts rollover/incomplete info..
        /// </summary>
        public EndMetadata(DateTime endTimeUtc, EndReasons endReason, Guid nextFileGuid)
        {
            // SpecifyKind only relabels the value and leaves the ticks alone, so a Local or
            // Unspecified input is treated as if it were already UTC.
            endTimeUtc = DateTime.SpecifyKind(endTimeUtc, DateTimeKind.Utc);
            // The machine's time zone at construction decides the local ticks.
            DateTime endTimeLocal = TimeZone.CurrentTimeZone.ToLocalTime(endTimeUtc);
            this.endTimeTicks = endTimeLocal.Ticks;
            this.endTimeUtcTicks = endTimeUtc.Ticks;
            this.endReason = endReason;
            this.nextFileGuid = nextFileGuid;
        }
    }
}
