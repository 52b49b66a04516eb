/*
 * Converts a CalculationState to and from the protobuf message sent between publisher and
 * subscriber. Only the time, the true-wind east and north components, the reference latitude and
 * longitude and the heading travel, so a rebuilt state keeps the default values for the measured
 * wind, its frame and the correction.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.NavViewCore.Protobuf.State;
using Google.Protobuf.WellKnownTypes;

namespace ElleVo.ConnectionService.Environmental.NetworkServices
{
    static class CalculationStateExtensions
    {
        public static EnvironmentalState ToDto(this CalculationState state)
        {
            // Heading is sent in radians and the east and north components in metres per second.
            var dto = new EnvironmentalState
            {
                LastModified = Timestamp.FromDateTimeOffset(state.LastModified.UtcDateTime),
                TrueWindSpeedEast = state.TrueWindSpeedEast.MetresPerSecond,
                TrueWindSpeedNorth = state.TrueWindSpeedNorth.MetresPerSecond,
                ReferenceLatitude = state.ReferenceGeographic2D.Lat.DecimalDegrees,
                ReferenceLongitude = state.ReferenceGeographic2D.Lon.DecimalDegrees,
                ReferenceHeading = state.ReferenceHeading.Radians
            };

            return dto;
        }

        public static CalculationState FromDto(this EnvironmentalState dto)
        {
            // Radians are turned back into degrees, for example pi/2 gives 90, and
            // WithEnvironmental recomputes speed and direction on the receiving side.
            var state = new CalculationState
            {
                LastModified = dto.LastModified.ToDateTimeOffset(),
                ReferenceGeographic2D = new Geographic2D(
                    Latitude.FromDegrees(dto.ReferenceLatitude), 
                    Longitude.FromDegrees(dto.ReferenceLongitude)),
                ReferenceHeading = Angle.FromDegrees(dto.ReferenceHeading * 180.0 / System.Math.PI)
            }
            .WithEnvironmental(
                Speed.FromMetersPerSecond(dto.TrueWindSpeedEast),
                Speed.FromMetersPerSecond(dto.TrueWindSpeedNorth));

            return state;
        }
    }
}
