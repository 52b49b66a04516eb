/*
 * Stores a projected easting and northing with an optional CRS code and per-axis sigmas as an
 * Entity Framework row. It converts the reading into a core Projected2DObservation or into short
 * display text.
 */
using ElleVo.NavViewCore.Observations;
using System;
using ElleVo.DataArchive.DataAccess;

namespace ElleVo.DataArchive.DataModels
{
    public class Projected2DObs : BaseObs
    {
        /// <summary>
        /// Needed for Entity Framework
        /// </summary>
        public Projected2DObs() { }

        /// <summary>
        /// Values are stored exactly as given, with no unit conversion, and the sigmas stay
        /// nullable.
        /// </summary>
        public Projected2DObs(DateTime utcTime, double easting, double northing, int? crsCode, double? sigmaEasting, double? sigmaNorthing)
        {
            this.UtcTime = utcTime;
            Easting = easting;
            SigmaEasting = sigmaEasting;
            Northing = northing;
            SigmaNorthing = sigmaNorthing;
            CrsCode = crsCode;
        }

        public double Easting { get; set; }

        public double Northing { get; set; }

        public int? CrsCode { get; set; }

        public double? SigmaEasting { get; set; }

        public double? SigmaNorthing { get; set; }

        public override Observation GetCoreObs()
        {
            // Stored in metres, as the other length columns (ToDbValue); a null CRS code reads back as 0.
            var projected = new ElleVo.Common.Coordinates.Projected2D(Easting, Northing) { CrsCode = CrsCode ?? 0 };
            // The stored UTC time is converted to system time, and each sigma passes through
            // ToLengthFromDbValue.
            return new Projected2DObservation(ElleVo.Common.Time.TimeController.SystemFromUtc(UtcTime), projected,
                SigmaEasting.ToLengthFromDbValue(), SigmaNorthing.ToLengthFromDbValue());
        }

        public override string GetDisplayText()
        {
            // Northing comes first with six decimals and an N suffix, then easting with five
            // decimals and an E suffix.
            return $"{Northing:0.000000}N {Easting:0.00000}E";
        }
    }
}
