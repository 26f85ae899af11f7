/*
 * Time filters for searches. The abstract base stores a day-of-week flag mask and two 64-bit
 * masks. RelativeTimeQueryCondition adds a span measured back from now. AbsoluteTimeQueryCondition
 * adds after and before bounds. Every value is kept as a plain Int64 or enum, so it serializes
 * without DateTime objects.
 */
using System;

#region broker policy framework
using Microsoft.Win32;
using System.Security.Principal;
#endregion

namespace SmAudBrokerInterface
{
    #region Query condition

    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public abstract class TimeQueryCondition
    {
        /// <summary>
        /// This nested enum hides System.DayOfWeek inside this class and its subclasses. Values
        /// combine bitwise: Monday | Friday is 0x11, and All (0x7f) is all seven days.
        /// </summary>
        [global::System.Flags]
        public enum DayOfWeek : Int16
        {
            None = 0x00,
            Monday = 0x01,
            Tuesday = 0x02,
            Wednesday = 0x04,
            Thursday = 0x08,
            Friday = 0x10,
            Saturday = 0x20,
            Sunday = 0x40,
            All = 0x7f
        }

        /// <summary>
        /// The literal sets the low 48 bits.
        /// </summary>
        public const Int64 FullTimeOfDayMask = 0x0000ffffffffffff;
        public readonly DayOfWeek DayOfWeekMask;
        public readonly Int64 MorningMask;
        public readonly Int64 AfternoonMask;

        protected TimeQueryCondition(DayOfWeek dayOfWeekMask, Int64 morningMask, Int64 afternoonMask)
        {
            this.DayOfWeekMask = dayOfWeekMask;
            this.MorningMask = morningMask;
            this.AfternoonMask = afternoonMask;
        }
        }

    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public sealed class RelativeTimeQueryCondition : TimeQueryCondition
    {
        public readonly Int64 BeforeNowTicks;

        public RelativeTimeQueryCondition(TimeSpan beforeNow, DayOfWeek dayOfWeekMask, Int64 morningMask, Int64 afternoonMask)
            : base(dayOfWeekMask, morningMask, afternoonMask)
        {
            // Stored as ticks; for example, TimeSpan.FromHours(2) gives 72,000,000,000.
            BeforeNowTicks = beforeNow.Ticks;
        }
    }

    [global::System.CLSCompliant(true)]
    [global::System.Serializable]
    public sealed class AbsoluteTimeQueryCondition : TimeQueryCondition
    {
        public readonly Int64 AfterServerTimeTicks;
        public readonly Int64 BeforeServerTimeTicks;

        public AbsoluteTimeQueryCondition(DateTime after, DateTime before, DayOfWeek dayOfWeekMask, Int64 morningMask, Int64 afternoonMask)
            : base(dayOfWeekMask, morningMask, afternoonMask)
        {
            AfterServerTimeTicks = DateTime.MinValue.Ticks;
            BeforeServerTimeTicks = DateTime.MaxValue.Ticks;
            // DateTime.Ticks drops DateTimeKind, so whether after and before were UTC or local is
            // not kept. The constructor also does not check their order.
            AfterServerTimeTicks = after.Ticks;
            BeforeServerTimeTicks = before.Ticks;
        }
    }

    #endregion
}
