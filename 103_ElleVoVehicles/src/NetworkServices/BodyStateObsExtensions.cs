/*
 * Converts body-state observations between the navigation core's domain type and its gRPC message,
 * in both directions. ToDto copies each of the six sub-observations and puts its UTC time in a
 * separate protobuf Timestamp. It writes the three covariance terms only when they are valid and
 * attaches optional string metadata. FromDto reverses this, using the presence of each timestamp
 * to decide whether that sub-observation is restored. It returns the rebuilt observation and the
 * metadata together as a tuple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Grpc;
using Google.Protobuf.WellKnownTypes;


namespace ElleVo.Vehicles.NetworkServices
{
    internal static class BodyStateObsExtensions
    {
        /// <summary>
        /// A missing time becomes a null timestamp, so an absent sub-observation leaves both its
        /// value and its time unset. Timestamp.FromDateTime throws unless the value's Kind is Utc.
        /// </summary>
        private static Timestamp ToTimestamp(DateTime? utcTime)
        {
            if (utcTime == null)
            {
                return null!;
            }

            return Timestamp.FromDateTime(utcTime.Value);
        }

        //BodyStateObs to DTO
        public static BodyStateObs ToDto(this NavViewCore.Observations.BodyStateObs bodyStateObs,
            Dictionary<string, string> additionalData)
        {
            // Any sub-observation may be null; the null-conditional operator then leaves both its
            // message and its timestamp unset.
            var bsDto = new BodyStateObs
            {
                Geographic2DObsTimestamp = ToTimestamp(bodyStateObs.Geographic2DObservation?.UtcTime),
                Geographic2DObs = bodyStateObs.Geographic2DObservation?.ToDto(),
                ElevationObsTimestamp = ToTimestamp(bodyStateObs.ElevationObservation?.UtcTime),
                ElevationObs = bodyStateObs.ElevationObservation?.ToDto(),
                HeadingObsTimestamp = ToTimestamp(bodyStateObs.HeadingObservation?.UtcTime),
                HeadingObs = bodyStateObs.HeadingObservation?.ToDto(),
                PitchRollObsTimestamp = ToTimestamp(bodyStateObs.PitchRollObservation?.UtcTime),
                PitchRollObs = bodyStateObs.PitchRollObservation?.ToDto(),
                LinearVelocityObsTimestamp = ToTimestamp(bodyStateObs.LinearVelocityObservation?.UtcTime),
                LinearVelocityObs = bodyStateObs.LinearVelocityObservation?.ToDto(),
                AngularVelocityObsTimestamp = ToTimestamp(bodyStateObs.AngularVelocityObservation?.UtcTime),
                AngularVelocityObs = bodyStateObs.AngularVelocityObservation?.ToDto()
            };

            // Invalid covariances are left unset so the receiver can tell them apart from a real
            // value. Valid ones are narrowed from double square metres to float, so some precision
            // is lost.
            if (bodyStateObs.CovarianceXY.IsValid)
            {
                bsDto.CovarianceXY = (float)bodyStateObs.CovarianceXY.SquareMetres;
            }

            if (bodyStateObs.CovarianceXZ.IsValid)
            {
                bsDto.CovarianceXZ = (float)bodyStateObs.CovarianceXZ.SquareMetres;
            }

            if (bodyStateObs.CovarianceYZ.IsValid)
            {
                bsDto.CovarianceYZ = (float)bodyStateObs.CovarianceYZ.SquareMetres;
            }

            // Null or empty metadata adds nothing to the message's map.
            if (additionalData != null && additionalData.Any())
            {
                bsDto.AdditionalData.Add(additionalData);
            }

            return bsDto;
        }

        //DTO to BodyStateObs
        public static (NavViewCore.Observations.BodyStateObs bodyStateObs, Dictionary<string, string>? additionalData) FromDto(
            this BodyStateObs bsDto)
        {
            var bodyStateObs = new NavViewCore.Observations.BodyStateObs();
            // A sub-observation is restored only when its timestamp arrived, even if its message
            // is present. The timestamp supplies the UTC time that the sub-message itself does not
            // carry.
            if (bsDto.Geographic2DObsTimestamp != null)
            {
                bodyStateObs.WithGeographic2DObservation(bsDto.Geographic2DObs
                    ?.FromDto(bsDto.Geographic2DObsTimestamp.ToDateTime()));
            }

            if (bsDto.ElevationObsTimestamp != null)
            {
                bodyStateObs.WithElevationObservation(bsDto.ElevationObs
                    ?.FromDto(bsDto.ElevationObsTimestamp.ToDateTime()));
            }

            if (bsDto.HeadingObsTimestamp != null)
            {
                bodyStateObs.WithHeadingObservation(bsDto.HeadingObs
                    ?.FromDto(bsDto.HeadingObsTimestamp.ToDateTime()));
            }

            if (bsDto.PitchRollObsTimestamp != null)
            {
                bodyStateObs.WithPitchRollObservation(bsDto.PitchRollObs
                    ?.FromDto(bsDto.PitchRollObsTimestamp.ToDateTime()));
            }

            if (bsDto.LinearVelocityObsTimestamp != null)
            {
                bodyStateObs.WithLinearVelocityObservation(bsDto.LinearVelocityObs
                    ?.FromDto(bsDto.LinearVelocityObsTimestamp.ToDateTime()));
            }

            if (bsDto.AngularVelocityObsTimestamp != null)
            {
                bodyStateObs.WithAngularVelocityObservation(bsDto.AngularVelocityObs
                    ?.FromDto(bsDto.AngularVelocityObsTimestamp.ToDateTime()));
            }

            // An unset covariance becomes Area.Zero. So a covariance that ToDto skipped as invalid
            // comes back as zero rather than invalid.
            bodyStateObs.CovarianceXY = bsDto.HasCovarianceXY
                ? Area.FromSquareMetres(bsDto.CovarianceXY)
                : Area.Zero;

            bodyStateObs.CovarianceXZ = bsDto.HasCovarianceXZ
                ? Area.FromSquareMetres(bsDto.CovarianceXZ)
                : Area.Zero;

            bodyStateObs.CovarianceYZ = bsDto.HasCovarianceYZ
                ? Area.FromSquareMetres(bsDto.CovarianceYZ)
                : Area.Zero;

            // The metadata is copied into a new dictionary that no longer refers to the message's
            // map.
            return (bodyStateObs, bsDto.AdditionalData
                ?.ToDictionary(value => value.Key, value => value.Value));
        }
    }
}
