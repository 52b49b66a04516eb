/*
 * Decodes a USBL input sentence into a position, height, delay, validity time and beacon identity.
 * The position is built in the reprojector's source CRS and then reprojected into the working CRS.
 * ToObservations emits that working position as the only observation. Parsing is lenient: each
 * field is applied only if it parses, and any exception inside the try block is swallowed, keeping
 * the values already set.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;
using System.Collections.Generic;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaUsblDataSentence : NmeaSentence
    {
        /// <summary>
        /// The indices used are Latitude 2, Longitude 3, Height 4, Delay 5, ValidityTime 6,
        /// BeaconNumber 7 and BeaconCode 8, hence the minimum of nine elements.
        /// </summary>
        public enum MessageFields { Header, SubType, Latitude, Longitude, Height, Delay, ValidityTime, BeaconNumber, BeaconCode, MaxLength };

        public const string Header = "USBIN_";


        public IxSeaUsblDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            BeaconCode = string.Empty;
        }

        public IxSeaUsblDataSentence(TimeSpan systemTime, string[] split, IReprojector reprojector) : base(systemTime)
        {
            double value = 0;

            if (split.Length < 9)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // Both positions are marked invalid before any parsing. A missing coordinate or a
                // later exception then still makes ToObservations return null.
                WorkingGeographic2D = Geographic2D.Invalid;
                SystemWorkingCrsPosition = Geographic2D.Invalid;

                Latitude lat = Latitude.Invalid;
                Longitude lon = Longitude.Invalid;

                if ((split[(int)MessageFields.Latitude].Length > 0) && (double.TryParse(split[(int)MessageFields.Latitude], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    lat = new Latitude(value);
                }
                if ((split[(int)MessageFields.Longitude].Length > 0) && (double.TryParse(split[(int)MessageFields.Longitude], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    lon = new Longitude(value);
                }
                // The position is built only when both coordinates parsed. A single coordinate
                // leaves both positions invalid.
                if (lat.IsValid && lon.IsValid)
                {
                    SystemWorkingCrsPosition = new Geographic2D(lat, lon, reprojector.SourceCrsId);
                    // SystemWorkingCrsPosition keeps the coordinates as received, tagged with
                    // SourceCrsId, while this holds the reprojected result. If reprojection
                    // throws, all later fields are skipped.
                    WorkingGeographic2D = (Geographic2D)reprojector.Reproject(SystemWorkingCrsPosition);
                }
                if ((split[(int)MessageFields.Height].Length > 0) && (double.TryParse(split[(int)MessageFields.Height], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    Height = Length.FromMetres(value);
                }
                if ((split[(int)MessageFields.Delay].Length > 0) && (double.TryParse(split[(int)MessageFields.Delay], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    Delay = value;
                }
                // The length check (more than 12 characters) admits "123456.789000", which has 13.
                // It is read as hhmmss, a separator, and a fraction divided by 1000, giving 789
                // ms.
                if ((split[(int)MessageFields.ValidityTime].Length > 0) && (split[(int)MessageFields.ValidityTime].Length > 12))
                {
                    int hh = 0;
                    int mm = 0;
                    int ss = 0;
                    int ff = 0;

                    hh = int.Parse(split[(int)MessageFields.ValidityTime].Substring(0, 2));
                    mm = int.Parse(split[(int)MessageFields.ValidityTime].Substring(2, 2));
                    ss = int.Parse(split[(int)MessageFields.ValidityTime].Substring(4, 2));
                    ff = int.Parse(split[(int)MessageFields.ValidityTime].Substring(7)) / 1000;
                    ValidityTime = new TimeSpan(0, hh, mm, ss, ff);
                }
                int value2 = 0;
                // Only 1, 2 or 3 is accepted, shifted down to 0 to 2, so "2" becomes USBL2. Any
                // other value leaves the default, USBL1.
                if ((split[(int)MessageFields.BeaconNumber].Length > 0) && (int.TryParse(split[(int)MessageFields.BeaconNumber], out value2) && (value2 > 0) && (value2 <= 3)))
                {
                    UsblBeacon = (UsblBeacon)(value2 - 1);
                }

                // If this field is empty, BeaconCode stays null here, because this constructor
                // does not chain to the one that sets it to an empty string.
                if (split[(int)MessageFields.BeaconCode].Length > 0)
                {
                    BeaconCode = split[(int)MessageFields.BeaconCode];
                }
            }
            catch
            {
            }
        }

        public Geographic2D SystemWorkingCrsPosition { get; set; }

        public Geographic2D WorkingGeographic2D { get; set; }

        public Length Height { get; set; }

        public double Delay { get; set; }

        public TimeSpan ValidityTime { get; protected set; }

        public UsblBeacon UsblBeacon { get; set; }

        public string BeaconCode { get; set; }

        #region Output Conversions

        /// <summary>
        /// Returns null, not an empty list, when the working position is invalid, so callers must
        /// check for null.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            if (WorkingGeographic2D.IsValid)
            {
                return new List<Observation>()
                {
                    new Geographic2DObservation(ActualSystemTime, WorkingGeographic2D)
                };
            }
            return null;
        }

        #endregion Output Conversions
    }
}
