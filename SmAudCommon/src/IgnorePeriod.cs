/*
 * Holds a serializable pair of start and end time codes with a reason string. GetTimeInterval
 * subtracts start from end and does no range check.
 */
using System;

namespace SmAudCommon
{
	[Serializable]
	[CLSCompliant(true)]
    public class IgnorePeriod
	{
		public double StartTimeCode;
		public double EndTimeCode;
		public string Reason;

		public IgnorePeriod (double startTimeCode, double endTimeCode, string reason)
		{
			StartTimeCode = startTimeCode;
			EndTimeCode = endTimeCode;
			Reason = reason;
		}

		public double GetTimeInterval ()
		{
			return EndTimeCode - StartTimeCode;
		}
	}
}
