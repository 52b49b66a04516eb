/*
 * Holds the import settings for custom USBL data and turns one custom record into the observation
 * set the calibration uses. CustomSettings carries the offsets, coordinate reference system,
 * attitude and range switches and the USBL accuracy, with defaults set when it is constructed.
 * CustomEpoch holds one time-stamped record of reference position and height, vessel attitude,
 * beacon position, and USBL offsets with their sigmas. EpochFromCustom maps that record into a
 * UsblEpochObservations bundle of USBL, position, heading, pitch-roll and elevation observations.
 */
using System;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.Import
{
    public class CustomSettings
    {
        /// <summary>
        /// Both offsets start at zero and the USBL accuracy at 5 metres, so an unconfigured
        /// instance applies no offset shift; Crs stays null until it is set.
        /// </summary>
        public CustomSettings()
        {
            ReferenceOffset = Engineering3D.Zero;
            TransceiverOffset = Engineering3D.Zero;
            UsblAccuracy = Length.FromMetres(5.0);
        }

        public bool ApplyAttitudeDataToUsbl { get; set; }

        public Geodetics.IHorizontalCrs Crs { get; set; }
        public Engineering3D ReferenceOffset { get; set; }

        public bool UseRange { get; set; } = true;

        public Engineering3D TransceiverOffset { get; set; }

        public Length UsblAccuracy { get; set; }
    }

    public class CustomEpoch
    {
        public DateTime UtcTime { get; set; }

        public Geographic2D ReferenceLocation { get; set; }
        public Length ReferenceHeight { get; set; }
        public Length ObservedRange { get; set; }
        public double TravelTimeMs { get; set; }
        public Angle VesselPitch { get; set; }
        public Angle VesselRoll { get; set; }
        public Angle VesselHeading { get; set; }
        public Geographic2D BeaconLocation { get; set; }
        public Length BeaconHeight { get; set; }
        public Length dX { get; set; }
        public Length dY { get; set; }
        public Length dZ { get; set; }
        public Length SigmaX { get; set; }
        public Length SigmaY { get; set; }
        public Length SigmaZ { get; set; }
        public Length SigmaRange { get; set; }
        public BeaconReference BeaconRef { get; set; }
        public StationData Station { get; set; }

        /// <summary>
        /// Every observation gets the record's UtcTime but its own data source id, so the five
        /// readings line up as one epoch while their sources stay apart; lengths are stored as
        /// metres and angles as decimal degrees. custom must not be null, because the first
        /// property read would throw.
        /// </summary>
        public static UsblEpochObservations EpochFromCustom(CustomEpoch custom, int geoDataSourceId, int hdgDataSourceId, int prDataSourceId, int elevDataSourceId, int usblDataSourceId)
        {
            DateTime utcTime = custom.UtcTime;
            // dX, dY and dZ become the USBL X, Y and Z, each paired with its matching sigma and
            // tagged with the fixed code B09.
            UsblObs usblObs = new UsblObs()
            {
                UtcTime = utcTime,
                DataSourceId = usblDataSourceId,
                X = custom.dX.Metres,
                Y = custom.dY.Metres,
                Z = custom.dZ.Metres,
                SigmaX = custom.SigmaX.Metres,
                SigmaY = custom.SigmaY.Metres,
                SigmaZ = custom.SigmaZ.Metres,
                Code = "B09"
            };

            Geographic2DObs geoObs = new Geographic2DObs()
            {
                UtcTime = utcTime,
                DataSourceId = geoDataSourceId,
                Latitude = custom.ReferenceLocation.Lat.DecimalDegrees,
                Longitude = custom.ReferenceLocation.Lon.DecimalDegrees,
                CrsCode = custom.ReferenceLocation.CrsCode
            };

            HeadingObs hdgObs = new HeadingObs()
            {
                UtcTime = utcTime,
                DataSourceId = hdgDataSourceId,
                Heading = custom.VesselHeading.DecimalDegrees,
            };

            PitchRollObs prObs = new PitchRollObs()
            {
                UtcTime = utcTime,
                DataSourceId = prDataSourceId,
                Pitch = custom.VesselPitch.DecimalDegrees,
                Roll = custom.VesselRoll.DecimalDegrees
            };

            // The elevation comes from the reference height, not from the beacon height.
            ElevationObs elevationObs = new ElevationObs()
            {
                UtcTime = utcTime,
                DataSourceId = elevDataSourceId,
                Elevation = custom.ReferenceHeight.Metres
            };

            return new UsblEpochObservations(usblObs, geoObs, hdgObs, prObs, elevationObs);
        }
    }
}
