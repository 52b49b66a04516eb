/*
 * Converts a calculation state to and from the protobuf message that the publisher sends and the
 * subscriber reads. Lengths travel as metres, angles and coordinates as decimal degrees, and the
 * catenary factor as a unity value.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.TowedBody.NetworkServices
{
    internal static class CalculationStateExtensions
    {
        public static ElleVo.NavViewCore.Protobuf.State.TowedBodyState ToDto(this Models.CalculationState state)
        {
            // Latitudes and longitudes keep double precision. Elevations, heading, offset, depth,
            // cable length and catenary factor are cast to float, so they can lose digits on a
            // round trip. LastModified is sent as a UTC timestamp.
            return new()
            {
                LastModified = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(state.LastModified.UtcDateTime),
                ReferenceLatitude = state.ReferenceGeographic2D.Lat.DecimalDegrees,
                ReferenceLongitude = state.ReferenceGeographic2D.Lon.DecimalDegrees,
                ReferenceElevation = (float)state.ReferenceElevation.Metres,
                ReferenceHeading = (float)state.ReferenceHeading.DecimalDegrees,
                ZOffset = (float)state.ZOffset.Metres,
                Depth = (float)state.Depth.Metres,
                CableLength = (float)state.CableLength.Metres,
                CatenaryFactor = (float)state.CatenaryFactor.Unity,
                TargetLatitude = state.TargetGeographic2D.Lat.DecimalDegrees,
                TargetLongitude = state.TargetGeographic2D.Lon.DecimalDegrees,
                TargetElevation = (float)state.TargetElevation.Metres
            };
        }

        public static Models.CalculationState FromDto(this ElleVo.NavViewCore.Protobuf.State.TowedBodyState dto)
        {
            // EffectiveCableLength and Layback are not in the message, so a state read here keeps
            // them at Invalid from the constructor.
            return new()
            {
                LastModified = dto.LastModified.ToDateTimeOffset(),
                ReferenceElevation = Length.FromMetres(dto.ReferenceElevation),
                ReferenceHeading = Angle.FromDegrees(dto.ReferenceHeading),
                ZOffset = Length.FromMetres(dto.ZOffset),
                Depth = Length.FromMetres(dto.Depth),
                CableLength = Length.FromMetres(dto.CableLength),
                CatenaryFactor = Scale.FromUnity(dto.CatenaryFactor),
                TargetElevation = Length.FromMetres(dto.TargetElevation),
                ReferenceGeographic2D = new Geographic2D(Latitude.FromDegrees(dto.ReferenceLatitude), Longitude.FromDegrees(dto.ReferenceLongitude)),
                TargetGeographic2D = new Geographic2D(Latitude.FromDegrees(dto.TargetLatitude), Longitude.FromDegrees(dto.TargetLongitude))
            };
        }
    }
}
