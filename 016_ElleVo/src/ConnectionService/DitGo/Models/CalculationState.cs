/*
 * Holds one result of the distance-to-go calculation, with sentinel values that mark fields as not
 * computed. A new instance has every measured value invalid and no flags set. Consumers therefore
 * check the flags or the IsValid helpers before they use a field.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using System;

#nullable  enable

namespace ElleVo.ConnectionService.DitGo.Models
{
    internal class CalculationState
    {
        public static TimeSpan TimeSpanInvalid = TimeSpan.MinValue;

        /// <summary>
        /// DateTime equality compares ticks and ignores Kind, so IsValid returns false for
        /// DateTime.MinValue of any kind.
        /// </summary>
        public static DateTime DateTimeInvalid = DateTime.MinValue.SpecifyKind(DateTimeKind.Utc);

        public static CalculationState Invalid { get; } = new();

        public static bool IsValid(TimeSpan value) => value != TimeSpanInvalid;

        public static bool IsValid(DateTime value) => value != DateTimeInvalid;

        public CalculationState()
        {
            CalculationStateFlags = CalculationStateFlags.None;

            CurrentCableCount = Length.Invalid;
            CurrentCableSpeed = Speed.Invalid;
            
            NextCableBodyIndex = 0;
            DistanceTo = Length.Invalid;
            TimeTo = TimeSpanInvalid;
            TimeOf = DateTimeInvalid;
        }

        public DateTimeOffset LastModified { get; set; }

        public CalculationStateFlags CalculationStateFlags { get; set; }
        public Length CurrentCableCount { get; set; }

        public Speed CurrentCableSpeed { get; set; }

        public int NextCableBodyIndex { get; set; }

        public Length DistanceTo { get; set; }

        public TimeSpan TimeTo { get; set; }

        public DateTime TimeOf { get; set; }

        public bool IsMarkTriggerEnabled { get; set; }
    }
}
