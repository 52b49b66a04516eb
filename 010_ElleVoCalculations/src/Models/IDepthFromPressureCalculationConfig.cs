/*
 * Configuration contract for converting pressure to depth. It holds fixed values for location,
 * atmospheric pressure, density and gravity, and selections of real-time data sources with their
 * persistence settings. FromConfig copies another instance's settings in.
 */
using System;

using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Converters;
using ElleVo.Common.Coordinates;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface IDepthFromPressureCalculationConfig
    {
        string Name { get; set; }

        PressureToDepthMethod PressureToDepthMethod { get; set; }
        

        /// <summary>
        /// These two switches sit alongside the fixed Location and AtmosphericPressure values and
        /// the matching data sources further down.
        /// </summary>
        bool HasRealTimePosition { get; set; }
        bool HasRealTimeAtmosphericPressure { get; set; }

        Geographic2D Location { get; set; }
        Pressure AtmosphericPressure { get; set; }
        Density Density { get; set; }

        bool ApplyGravityGradient { get; set; }

        /// <summary>
        /// The numeric gradient is stored apart from the ApplyGravityGradient switch above.
        /// </summary>
        double GravityGradient { get; set; }

        GravityEquation GravityEquation { get; set; }

        /// <summary>
        /// SelectedCtdId identifies a profile by Guid, while SelectedCtd holds the profile itself
        /// and may be null.
        /// </summary>
        Guid SelectedCtdId { get; set; }
        SoundVelocityProfile? SelectedCtd { get; set; }

        string GeopotentialCtdMethodCode { get; set; }

        Pressure PressureCMinusO { get; set; }

        // location data source
        DataSourcePersistence LocationPersistence { get; set; }
        DataSource<Geographic2DObservation> LocationDataSource { get; set; }

        // pressure data source
        DataSourcePersistence PressurePersistence { get; set; }
        DataSource<PressureObservation> PressureDataSource { get; set; }

        // atmospheric pressure data source
        DataSourcePersistence AtmosphericPersistence { get; set; }
        DataSource<PressureObservation> AtmosphericPressureDataSource { get; set; }

        /// <summary>
        /// Copies settings from another object implementing this same interface into this one.
        /// </summary>
        void FromConfig(IDepthFromPressureCalculationConfig config);
    }
}
