using System;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// Stands in for the position of a configured vessel no report has been received from: every
    /// value is not available and the report time is the earliest possible.
    /// </summary>
    internal class DynamicNoData : ICommonDynamic
    {
        public DynamicNoData(uint mmsi)
        {
            Mmsi = mmsi;
        }

        public uint Mmsi { get; }

        public DateTime UtcTime => DateTime.MinValue;

        public double Latitude => double.NaN;

        public double Longitude => double.NaN;

        public double Sog => double.NaN;

        public double Cog => double.NaN;

        public double Hdg => double.NaN;

        public bool Accuracy => false;

        public int StaticHash => 0;
    }
}
