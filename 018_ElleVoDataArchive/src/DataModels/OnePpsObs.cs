/*
 * Records the UTC time of a one-pulse-per-second event. The time is stored as datetime2 and passed
 * through ToKindUtc whenever it is assigned, and the type offers no statistics.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.DataModels
{
    public class OnePpsObs : BaseObs
    {
        private DateTime ppsUtcTime;

        [Column(TypeName = "datetime2")]
        public DateTime PpsUtcTime
        {
            get => ppsUtcTime;
            set => ppsUtcTime = value.ToKindUtc();
        }

        public override Observation GetCoreObs()
        {
            return this.ToObs();
        }

        public override string GetDisplayText()
        {
            // Uses the current culture's default date-time format.
            return $"{PpsUtcTime}";
        }
    }
}
