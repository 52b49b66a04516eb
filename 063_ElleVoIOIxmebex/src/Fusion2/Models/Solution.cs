/*
 * Carries one Fusion 2 solution record, with the output periods held as ISO 8601 duration text.
 * The TimeSpan views parse that text on every read and give null for empty or unreadable values.
 * They are marked JsonIgnore, so only the text form is serialized.
 */
using System;
using Newtonsoft.Json;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// Data of /solutions/{id}: one navigation solution and its output periods.
    /// </summary>
    internal class Solution
    {
        public Solution()
        {
        }

        public Solution(string id, string name, string vehicleId, string positionPeriod, string orientationPeriod)
        {
            Id = id;
            Name = name;
            VehicleID = vehicleId;
            PositionPeriod = positionPeriod;
            OrientationPeriod = orientationPeriod;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string VehicleID { get; set; }

        public string PositionPeriod { get; set; }

        public string OrientationPeriod { get; set; }

        /// <summary>
        /// Example: "PT0.5S" gives 0.5 s, and "PT0.5" gives null.
        /// </summary>
        [JsonIgnore]
        public TimeSpan? PositionPeriodTimeSpan => IxmebexSerializer.ToPeriodTimeSpan(PositionPeriod);

        [JsonIgnore]
        public TimeSpan? OrientationPeriodTimeSpan => IxmebexSerializer.ToPeriodTimeSpan(OrientationPeriod);
    }
}
