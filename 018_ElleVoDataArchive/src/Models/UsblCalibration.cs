using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace ElleVo.DataArchive.Models
{
    /// <summary>
    /// Setup of one USBL calibration with its stations, reference systems and beacons; IsDeleted
    /// marks removal without deleting the row.
    /// </summary>
    public class UsblCalibration
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsFinalized { get; set; }
        public bool ApplyPitchRoll { get; set; }
        /// <summary>
        /// Holds a beacon id as a plain int with no foreign-key navigation here.
        /// </summary>
        public int SelectedBeaconId { get; set; }
        public bool CalculateScale { get; set; }
        public bool CalculateHeading { get; set; }
        public bool CalculatePitchRoll { get; set; }
        public double ElevationLeverArmX { get; set; }
        public double ElevationLeverArmY { get; set; }
        public double ElevationLeverArmZ { get; set; }
        public double UsblLeverArmX { get; set; }
        public double UsblLeverArmY { get; set; }
        public double UsblLeverArmZ { get; set; }
        public double UsblSystemOffsetX { get; set; }
        public double UsblSystemOffsetY { get; set; }
        public double UsblSystemOffsetZ { get; set; }
        public double HeadingCMinusO { get; set; }
        public double PitchCMinusO { get; set; }
        public double RollCMinusO { get; set; }

        /// <summary>
        /// Virtual navigation properties let Entity Framework load these lazily; they can be null
        /// on a new instance until assigned.
        /// </summary>
        public virtual ICollection<CalStation> Stations { get; set; }
        public virtual ICollection<UsblCalReferenceSystem> ReferenceSystems { get; set; }
        public virtual ICollection<CalBeaconReference> Beacons { get; set; }

        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        //// The id of the data source for the system that produced the USBL measurements.
        /// </summary>
        public Guid UsblSystemDataSourceId { get; set; }

        /// <summary>
        //// The id of the data source for the system that produced the elevation measurements.
        /// </summary>
        public Guid ElevationSystemDataSourceId { get; set; }

        /// <summary>
        //// The id of the data source for the system that produced the heading measurements.
        /// </summary>
        public Guid HeadingSystemDataSourceId { get; set; }

        /// <summary>
        //// The id of the data source for the system that produced the pitch\roll measurements.
        /// </summary>
        public Guid PitchRollSystemDataSourceId { get; set; }

        /// <summary>
        //// The name of the data source for the system that produced the USBL measurements.
        /// </summary>
        public string UsblSystemDataSourceName { get; set; }

        /// <summary>
        //// The name of the data source for the system that produced the elevation measurements.
        /// </summary>
        public string ElevationSystemDataSourceName { get; set; }

        /// <summary>
        //// The name of the data source for the system that produced the heading measurements.
        /// </summary>
        public string HeadingSystemDataSourceName { get; set; }

        /// <summary>
        //// The name of the data source for the system that produced the pitch\roll measurements.
        /// </summary>
        public string PitchRollSystemDataSourceName { get; set; }
    }

    /// <summary>
    /// Links an archive session id to the calibration station it was recorded at.
    /// </summary>
    public class CalSession
    {
        [Key]
        public int Id { get; set; }
        public int SessionId { get; set; }
        public int CalStationId { get; set; }
        public virtual CalStation CalStation { get; set; }
    }

    public class CalStation
    {
        [Key]
        public int Id { get; set; }
        public int UsblCalibrationId { get; set; }
        public virtual UsblCalibration UsblCalibration { get; set; }
        public bool IsUsed { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }

        public virtual ICollection<CalSession> Sessions { get; set; }

        /// <summary>
        /// Station position; Crs is stored as a bare int with each station.
        /// </summary>
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int Crs { get; set; }
        public double TargetHeading { get; set; }
        public int StepLocation { get; set; }
    }

    public class UsblCalReferenceSystem
    {
        [Key]
        public int Id { get; set; }
        public int UsblCalibrationId { get; set; }
        public virtual UsblCalibration UsblCalibration { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public double OffsetZ { get; set; }
        public Guid DataSourceId { get; set; }
    }

    /// <summary>
    /// Starting beacon estimate and its sigmas; the two IsBeacon flags decide whether position and
    /// depth are held fixed.
    /// </summary>
    public class CalBeaconReference
    {
        [Key]
        public int Id { get; set; }
        public int UsblCalibrationId { get; set; }
        public virtual UsblCalibration UsblCalibration { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double StartingBeaconGeo2DLat { get; set; }
        public double StartingBeaconGeo2DLon { get; set; }
        public double StartingBeaconElevation { get; set; }
        public bool IsBeaconPositionFixed { get; set; }
        public bool IsBeaconDepthFixed { get; set; }
        public double StartingBeaconSigmaEast { get; set; }
        public double StartingBeaconSigmaNorth { get; set; }
        public double StartingBeaconSigmaElevation { get; set; }
        public string Address { get; set; }
    }
}
