/*
 * Converts USBL calibration records to in-memory processing configs and back. The FromDb overloads
 * build a config from a UsblCalibration record and then add its Stations, Beacons and
 * ReferenceSystems children, each converted by its own overload. The ToDb overloads create new
 * records; child records take the parent calibration id as a parameter. The UpdateDb overloads
 * copy config values onto an existing record in place and return that same instance. Records hold
 * plain doubles in metres and decimal degrees, which are wrapped in Length, Angle and coordinate
 * types on load and unwrapped on save. Station-to-session links are kept as separate CalSession
 * records.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Models;
using ElleVo.UsblCal.Models;
using UsblCalibration = ElleVo.DataArchive.Models.UsblCalibration;

namespace ElleVo.UsblCal.DataAbstractionLayer
{
    /// <summary>
    /// Each conversion copies values field by field and does not validate them, so out-of-range or
    /// null values pass straight through.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// The scalar fields and the three metre triples are set first. The child collections are
        /// then added in their stored order, and the three C-O angles are set last. Child configs
        /// are added with Add onto lists the new config already holds, so each list ends up with
        /// exactly one entry per child record.
        /// </summary>
        public static UsblCalProcessingConfig FromDb(this UsblCalibration cal)
        {
            var cfg = new UsblCalProcessingConfig
            {
                Name                          = cal.Name,
                Description                   = cal.Description,
                IsDeleted                     = cal.IsDeleted,
                IsFinalized                   = cal.IsFinalized,
                ApplyPitchRoll                = cal.ApplyPitchRoll,
                SelectedBeaconId              = cal.SelectedBeaconId,
                CalculateHeading              = cal.CalculateHeading,
                CalculatePitchRoll            = cal.CalculatePitchRoll,
                CalculateScale                = cal.CalculateScale,
                ElevationSourceLeverArm       = new Engineering3D(Length.FromMetres(cal.ElevationLeverArmX),
                                                                  Length.FromMetres(cal.ElevationLeverArmY),
                                                                  Length.FromMetres(cal.ElevationLeverArmZ)),
                UsblSystemOffsets             = new Engineering3D(Length.FromMetres(cal.UsblSystemOffsetX),
                                                                  Length.FromMetres(cal.UsblSystemOffsetY),
                                                                  Length.FromMetres(cal.UsblSystemOffsetZ)),
                UsblLeverArm                  = new Engineering3D(Length.FromMetres(cal.UsblLeverArmX),
                                                                  Length.FromMetres(cal.UsblLeverArmY),
                                                                  Length.FromMetres(cal.UsblLeverArmZ)),
                ElevationSystemDataSourceId   = cal.ElevationSystemDataSourceId,
                ElevationSystemDataSourceName = cal.ElevationSystemDataSourceName,
                UsblSystemDataSourceId        = cal.UsblSystemDataSourceId,
                UsblSystemDataSourceName      = cal.UsblSystemDataSourceName,
                HeadingSystemDataSourceId     = cal.HeadingSystemDataSourceId,
                HeadingSystemDataSourceName   = cal.HeadingSystemDataSourceName,
                PitchRollSystemDataSourceId   = cal.PitchRollSystemDataSourceId,
                PitchRollSystemDataSourceName = cal.PitchRollSystemDataSourceName,
                CreatedTime                   = cal.CreatedTime,
                ModifiedTime                  = cal.ModifiedTime
            };

            // cal.Stations, cal.Beacons and cal.ReferenceSystems must be non-null, because a
            // foreach over a null collection throws a NullReferenceException.
            foreach (var calStation in cal.Stations)
            {
                cfg.StationDataConfigList.Add(FromDb(calStation));
            }

            foreach (var calBeaconReference in cal.Beacons)
            {
                cfg.BeaconReferences.Add(calBeaconReference.FromDb());
            }

            foreach (var usblCalReferenceSystem in cal.ReferenceSystems)
            {
                cfg.ReferenceSystems.Add(usblCalReferenceSystem.FromDb());
            }

            // C-O values are stored as decimal degrees. For example, a stored HeadingCMinusO of
            // 1.5 becomes an Angle of 1.5°, and ToDb turns it back into 1.5 through
            // DecimalDegrees.
            cfg.HeadingCMinusO = Angle.FromDegrees(cal.HeadingCMinusO);
            cfg.PitchCMinusO   = Angle.FromDegrees(cal.PitchCMinusO);
            cfg.RollCMinusO    = Angle.FromDegrees(cal.RollCMinusO);

            return cfg;
        }

        /// <summary>
        /// Builds a station config from a CalStation row. The stored colour string, the session
        /// links, the location and the enum are each converted in a separate step.
        /// </summary>
        public static StationDataConfig FromDb(this CalStation item)
        {
            var stationConfig = new StationDataConfig
            {
                Id          = item.Id,
                IsUsed      = item.IsUsed,
                Name        = item.Name,
                Description = item.Description
            };
            // The stored colour string is parsed by FromColorString, which is also given the new
            // config's current Color. ToDb writes the colour back with ToColorString.
            stationConfig.Color = ColorExtensions.FromColorString(item.Color, stationConfig.Color);

            // SessionId is always replaced with a new list. A station whose Sessions collection is
            // null therefore loads with an empty list, not a null one. Only the SessionId of each
            // CalSession link is kept.
            stationConfig.SessionId = new List<int>();
            if (item.Sessions != null)
            {
                stationConfig.SessionId.AddRange(item.Sessions.Select(s => s.SessionId));
            }

            // Only latitude, longitude and the CRS code are stored, so the location is
            // two-dimensional. The CrsCode string is carried across unchanged.
            stationConfig.Location        = new Geographic2D(Latitude.FromDegrees(item.Lat),
                                                             Longitude.FromDegrees(item.Lon)) { CrsCode = item.Crs };
            stationConfig.TargetHeading   = Angle.FromDegrees(item.TargetHeading);
            // The stored int is cast straight to StepLocation. A value of 2 gives Bottom, and an
            // int outside 0–4 gives an unnamed enum value without any error.
            stationConfig.StepLocation    = (StepLocation)item.StepLocation;
            return stationConfig;
        }

        /// <summary>
        /// The beacon position is rebuilt from stored latitude and longitude in degrees, with no
        /// CRS code set. The starting elevation is read as metres.
        /// </summary>
        public static BeaconReferenceConfig FromDb(this CalBeaconReference item)
        {
            var beaconReferenceConfig = new BeaconReferenceConfig
            {
                Id                         = item.Id,
                Name                       = item.Name,
                Description                = item.Description,
                Address                    = item.Address,
                StartingBeaconElevation    = Length.FromMetres(item.StartingBeaconElevation),
                StartingBeaconGeo2D        = new Geographic2D(Latitude.FromDegrees(item.StartingBeaconGeo2DLat),
                                                              Longitude.FromDegrees(item.StartingBeaconGeo2DLon)),
                IsBeaconDepthFixed         = item.IsBeaconDepthFixed,
                IsBeaconPositionFixed      = item.IsBeaconPositionFixed
            };

            return beaconReferenceConfig;
        }

        /// <summary>
        /// Unlike the other overloads, the id goes through the ReferenceSystemConfig constructor
        /// instead of the initializer. The offsets are rebuilt from three metre values.
        /// </summary>
        public static ReferenceSystemConfig FromDb(this UsblCalReferenceSystem item)
        {
            var reference = new ReferenceSystemConfig(item.Id)
                            {
                                DataSourceId = item.DataSourceId,
                                Description = item.Description,
                                Name = item.Name,
                                Offsets = new Engineering3D(Length.FromMetres(item.OffsetX),
                                           Length.FromMetres(item.OffsetY),
                                           Length.FromMetres(item.OffsetZ))
                            };

            return reference;
        }

        /// <summary>
        /// Creates a new top-level record without setting an Id or any child collections. Stations,
        /// beacons and reference systems are written separately through their own ToDb overloads,
        /// which take the calibration id. Vectors are split into metre components: a UsblLeverArm
        /// of (0.5 m, −1.2 m, 3.0 m) is stored as 0.5, −1.2 and 3.0.
        /// </summary>
        public static UsblCalibration ToDb(this UsblCalProcessingConfig cal)
        {
            var record = new UsblCalibration
                         {
                             Name                     = cal.Name,
                             Description              = cal.Description,
                             IsDeleted                = cal.IsDeleted,
                             IsFinalized              = cal.IsFinalized,
                             ApplyPitchRoll           = cal.ApplyPitchRoll,
                             SelectedBeaconId         = cal.SelectedBeaconId,
                             CalculateHeading         = cal.CalculateHeading,
                             CalculatePitchRoll       = cal.CalculatePitchRoll,
                             CalculateScale           = cal.CalculateScale,
                             ElevationLeverArmX       = cal.ElevationSourceLeverArm.X.Metres,
                             ElevationLeverArmY       = cal.ElevationSourceLeverArm.Y.Metres,
                             ElevationLeverArmZ       = cal.ElevationSourceLeverArm.Z.Metres,
                             UsblSystemOffsetX        = cal.UsblSystemOffsets.X.Metres,
                             UsblSystemOffsetY        = cal.UsblSystemOffsets.Y.Metres,
                             UsblSystemOffsetZ        = cal.UsblSystemOffsets.Z.Metres,
                             UsblLeverArmX            = cal.UsblLeverArm.X.Metres,
                             UsblLeverArmY            = cal.UsblLeverArm.Y.Metres,
                             UsblLeverArmZ            = cal.UsblLeverArm.Z.Metres,
                             HeadingCMinusO           = cal.HeadingCMinusO.DecimalDegrees,
                             PitchCMinusO             = cal.PitchCMinusO.DecimalDegrees,
                             RollCMinusO              = cal.RollCMinusO.DecimalDegrees,
                             ElevationSystemDataSourceId   = cal.ElevationSystemDataSourceId,
                             ElevationSystemDataSourceName = cal.ElevationSystemDataSourceName,
                             UsblSystemDataSourceId        = cal.UsblSystemDataSourceId,
                             UsblSystemDataSourceName      = cal.UsblSystemDataSourceName,
                             HeadingSystemDataSourceId     = cal.HeadingSystemDataSourceId,
                             HeadingSystemDataSourceName   = cal.HeadingSystemDataSourceName,
                             PitchRollSystemDataSourceId   = cal.PitchRollSystemDataSourceId,
                             PitchRollSystemDataSourceName = cal.PitchRollSystemDataSourceName,
                             CreatedTime              = cal.CreatedTime,
                             ModifiedTime             = cal.ModifiedTime
                         };
            return record;
        }

        /// <summary>
        /// Overwrites the scalar, vector and angle fields of an existing record with the config's
        /// values and returns the same object. The record's Id and its child collections are left
        /// untouched, so changes to stations, beacons or reference systems need their own UpdateDb
        /// calls.
        /// </summary>
        public static UsblCalibration UpdateDb(this UsblCalibration dbItem, UsblCalProcessingConfig cal)
        {
            dbItem.Name                     = cal.Name;
            dbItem.Description              = cal.Description;
            dbItem.IsDeleted                = cal.IsDeleted;
            dbItem.IsFinalized              = cal.IsFinalized;
            dbItem.ApplyPitchRoll           = cal.ApplyPitchRoll;
            dbItem.SelectedBeaconId         = cal.SelectedBeaconId;
            dbItem.CalculateHeading         = cal.CalculateHeading;
            dbItem.CalculatePitchRoll       = cal.CalculatePitchRoll;
            dbItem.CalculateScale           = cal.CalculateScale;
            dbItem.ElevationLeverArmX       = cal.ElevationSourceLeverArm.X.Metres;
            dbItem.ElevationLeverArmY       = cal.ElevationSourceLeverArm.Y.Metres;
            dbItem.ElevationLeverArmZ       = cal.ElevationSourceLeverArm.Z.Metres;
            dbItem.UsblSystemOffsetX        = cal.UsblSystemOffsets.X.Metres;
            dbItem.UsblSystemOffsetY        = cal.UsblSystemOffsets.Y.Metres;
            dbItem.UsblSystemOffsetZ        = cal.UsblSystemOffsets.Z.Metres;
            dbItem.UsblLeverArmX            = cal.UsblLeverArm.X.Metres;
            dbItem.UsblLeverArmY            = cal.UsblLeverArm.Y.Metres;
            dbItem.UsblLeverArmZ            = cal.UsblLeverArm.Z.Metres;
            dbItem.HeadingCMinusO           = cal.HeadingCMinusO.DecimalDegrees;
            dbItem.PitchCMinusO             = cal.PitchCMinusO.DecimalDegrees;
            dbItem.RollCMinusO              = cal.RollCMinusO.DecimalDegrees;
            dbItem.ElevationSystemDataSourceId   = cal.ElevationSystemDataSourceId;
            dbItem.ElevationSystemDataSourceName = cal.ElevationSystemDataSourceName;
            dbItem.UsblSystemDataSourceId        = cal.UsblSystemDataSourceId;
            dbItem.UsblSystemDataSourceName      = cal.UsblSystemDataSourceName;
            dbItem.HeadingSystemDataSourceId     = cal.HeadingSystemDataSourceId;
            dbItem.HeadingSystemDataSourceName   = cal.HeadingSystemDataSourceName;
            dbItem.PitchRollSystemDataSourceId   = cal.PitchRollSystemDataSourceId;
            dbItem.PitchRollSystemDataSourceName = cal.PitchRollSystemDataSourceName;
            dbItem.IsDeleted                = cal.IsDeleted;
            dbItem.CreatedTime              = cal.CreatedTime;
            dbItem.ModifiedTime             = cal.ModifiedTime;
            return dbItem;
        }

        /// <summary>
        /// Station latitude, longitude and CRS code are written here; session links
        /// are stored separately through ToSessionIdDb.
        /// </summary>
        public static CalStation ToDb(this StationDataConfig item, int calibrationId)
        {
            // Id is copied from the config, and the parent link comes from calibrationId.
            // StepLocation is stored as its int value, which FromDb casts back, so enum numbering
            // and stored rows must stay in step.
            var record = new CalStation
                         {
                             Id                = item.Id,
                             UsblCalibrationId = calibrationId,
                             Name              = item.Name,
                             Description       = item.Description,
                             Color             = item.Color.ToColorString(),
                             TargetHeading     = item.TargetHeading.DecimalDegrees,
                             IsUsed            = item.IsUsed,
                             Lat               = item.Location.Lat.DecimalDegrees,
                             Lon               = item.Location.Lon.DecimalDegrees,
                             Crs               = item.Location.CrsCode,
                             StepLocation      = (int)item.StepLocation
                         };
            return record;
        }

        /// <summary>
        /// Overwrites the station fields, including Id, in place. UsblCalibrationId and the session
        /// links are not changed here.
        /// </summary>
        public static CalStation UpdateDb(this CalStation dbItem, StationDataConfig item)
        {
            dbItem.Id            = item.Id;
            dbItem.Name          = item.Name;
            dbItem.Description   = item.Description;
            dbItem.Color         = item.Color.ToColorString();
            dbItem.TargetHeading = item.TargetHeading.DecimalDegrees;
            dbItem.IsUsed        = item.IsUsed;
            dbItem.Lat           = item.Location.Lat.DecimalDegrees;
            dbItem.Lon           = item.Location.Lon.DecimalDegrees;
            dbItem.Crs           = item.Location.CrsCode;
            dbItem.StepLocation  = (int)item.StepLocation;
            return dbItem;
        }

        /// <summary>
        /// Builds one link row per call, pairing the station's Id with a single session id. The
        /// station's Id must therefore be known before the link is created. A station with three
        /// session ids needs three calls.
        /// </summary>
        public static CalSession ToSessionIdDb(this StationDataConfig stationConfig, int sessionId)
        {
            var calSession = new CalSession
                             {
                                 CalStationId = stationConfig.Id, SessionId = sessionId
                             };
            return calSession;
        }

        /// <summary>
        /// Points an existing link row at the given station and session and returns the same row.
        /// </summary>
        public static CalSession UpdateDb(this CalSession calSession, StationDataConfig stationConfig, int sessionId)
        {
            calSession.CalStationId = stationConfig.Id;
            calSession.SessionId    = sessionId;

            return calSession;
        }

        /// <summary>
        /// Unlike the station and reference-system ToDb overloads, no Id is assigned here. Only the
        /// parent calibration id and the beacon fields are set.
        /// </summary>
        public static CalBeaconReference ToDb(this BeaconReferenceConfig item, int calibrationId)
        {
            var record = new CalBeaconReference
                         {
                             Address                 = item.Address,
                             UsblCalibrationId       = calibrationId,
                             StartingBeaconElevation = item.StartingBeaconElevation.Metres,
                             StartingBeaconGeo2DLat  = item.StartingBeaconGeo2D.Lat.DecimalDegrees,
                             StartingBeaconGeo2DLon  = item.StartingBeaconGeo2D.Lon.DecimalDegrees,
                             Name                    = item.Name,
                             Description             = item.Description,
                             IsBeaconDepthFixed      = item.IsBeaconDepthFixed,
                             IsBeaconPositionFixed   = item.IsBeaconPositionFixed,
                         };
            return record;
        }

        /// <summary>
        /// Updates the beacon fields in place. Id and UsblCalibrationId are left as they are.
        /// </summary>
        public static CalBeaconReference UpdateDb(this CalBeaconReference dbItem, BeaconReferenceConfig item)
        {
            dbItem.Address = item.Address;
            dbItem.StartingBeaconElevation = item.StartingBeaconElevation.Metres;
            dbItem.StartingBeaconGeo2DLat = item.StartingBeaconGeo2D.Lat.DecimalDegrees;
            dbItem.StartingBeaconGeo2DLon = item.StartingBeaconGeo2D.Lon.DecimalDegrees;
            dbItem.Name = item.Name;
            dbItem.Description = item.Description;
            dbItem.IsBeaconDepthFixed = item.IsBeaconDepthFixed;
            dbItem.IsBeaconPositionFixed = item.IsBeaconPositionFixed;
            return dbItem;
        }
        
        /// <summary>
        /// Copies the id, the data source and the three offset components in metres, and ties the
        /// record to the given calibration.
        /// </summary>
        public static UsblCalReferenceSystem ToDb(this ReferenceSystemConfig item, int calibrationId)
        {
            var record = new UsblCalReferenceSystem
            {
                Id = item.Id,
                UsblCalibrationId = calibrationId,
                DataSourceId = item.DataSourceId,
                Description = item.Description,
                Name = item.Name,
                OffsetX = item.Offsets.X.Metres,
                OffsetY = item.Offsets.Y.Metres,
                OffsetZ = item.Offsets.Z.Metres
            };
            return record;
        }

        /// <summary>
        /// Overwrites Id, the data source, the text fields and the offsets in place.
        /// UsblCalibrationId is not changed.
        /// </summary>
        public static UsblCalReferenceSystem UpdateDb(this UsblCalReferenceSystem dbItem, ReferenceSystemConfig item)
        {
            dbItem.Id = item.Id;
            dbItem.DataSourceId = item.DataSourceId;
            dbItem.Description = item.Description;
            dbItem.Name = item.Name;
            dbItem.OffsetX = item.Offsets.X.Metres;
            dbItem.OffsetY = item.Offsets.Y.Metres;
            dbItem.OffsetZ = item.Offsets.Z.Metres;
            return dbItem;
        }
    }
}
