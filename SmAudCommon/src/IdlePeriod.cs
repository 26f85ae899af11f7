/*
 * Holds a serializable pair of start and end time codes. GetTimeInterval returns end minus start,
 * which is negative when the end precedes the start.
 */
using System;

namespace SmAudCommon
{
	[Serializable]
	[CLSCompliant(true)]
    public class IdlePeriod
	{
        public double StartTimeCode;
		public double EndTimeCode;

		public IdlePeriod (double startTimeCode, double endTimeCode)
		{
			StartTimeCode = startTimeCode;
			EndTimeCode = endTimeCode;
		}

		public double GetTimeInterval ()
		{
			return EndTimeCode - StartTimeCode;
		}
	}
}
