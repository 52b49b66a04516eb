/*
 * Carries one snapshot of a sensor's heat map, as produced by GetState: the serialized grid bytes,
 * its data version and the observed minimum and maximum values.
 */
using System;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal class MagneticFieldSensorState
    {
        public MagneticFieldSensorState(Guid id, long version, float rangeMin, float rangeMax, byte[] heatMapData)
        {
            Id = id;
            Version = version;
            RangeMin = rangeMin;
            RangeMax = rangeMax;
            HeatMapData = heatMapData;
        }

        public Guid Id { get; }

        public long Version { get; set; }

        public float RangeMin { get; }

        public float RangeMax { get; }

        public byte[] HeatMapData { get; }
    }
}
