using ElleVo.Ais.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3DX.Data.Models;
using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Ais.ViewModels
{
    internal static class VehicleMapHelpers
    {
        /// <summary>
        /// Gets the <see cref="ModelPositioning"/> corresponding to the default vehicle graphics settings.
        /// <para> (0, 0, 0), (0, 0, 0), (1, 1, 1), 0deg, 0deg, 0deg </para>
        /// </summary>
        public static ModelPositioning GetDefaultModelPositioning()
        {
            return new ModelPositioning(new Point3D(), new Point3D(), 1, 0, 0, 0);
        }

        /// <summary>
        /// Gets a <see cref="ModelPositioning"/> from <paramref name="vehicle"/> and the display settings in its configuration.
        /// </summary>
        public static ModelPositioning GetVehiclePositioning(this IAisTarget vehicle)
        {
            // Offsets are converted to the working unit of measure before use as model
            // coordinates.
            var offset = new Point3D(
                vehicle.AisStaticConfig.Visual3DObject.Config.Offsets.X.ToUnitType(Geodesy.Instance.Working.UoM).Value, 
                vehicle.AisStaticConfig.Visual3DObject.Config.Offsets.Y.ToUnitType(Geodesy.Instance.Working.UoM).Value,
                vehicle.AisStaticConfig.Visual3DObject.Config.Offsets.Z.ToUnitType(Geodesy.Instance.Working.UoM).Value);
            // With no position known, uses empty lengths rather than failing.
            var position =
                vehicle.DynamicData?.WorkingGeographic2D?.ToProjected2D() ??
                new Projected2D(Length.Empty, Length.Empty);

            double easting = position.Easting.Projected2DValue;
            double northing = position.Northing.Projected2DValue;
            double level = Length.Empty.Projected2DValue;
            var offsetPosition = new Point3D(easting, northing, level);

            var state = vehicle.DynamicData;
            var config = vehicle.AisStaticConfig.Config;
            // Heading is the heading, or course as fallback, plus the configured offset,
            // normalised positive: 350° + 20° gives 10°. Pitch and roll are normalised too.
            // With no DynamicData, only the configured heading offset is used.
            return new ModelPositioning(offsetPosition, offset, config.Visual3DObjectConfig.Scale,
                (state != null ? state.HeadingOrCourse + config.Visual3DObjectConfig.Rotation.Heading : config.Visual3DObjectConfig.Rotation.Heading).NormalizePositive().DecimalDegrees,
                config.Visual3DObjectConfig.Rotation.Pitch.Normalize().DecimalDegrees, config.Visual3DObjectConfig.Rotation.Roll.Normalize().DecimalDegrees);
        }

        /// <summary>
        /// Gets a value indicating whether <paramref name="state"/> has data to support placing a graphic on the map.
        /// </summary>
        private static bool IsBodyStateValid(AisDynamicData state)
        {
            return
                state != null &&
                state.WorkingGeographic2D.IsValid &&
                state.Heading.IsValid;
        }
    }
}
