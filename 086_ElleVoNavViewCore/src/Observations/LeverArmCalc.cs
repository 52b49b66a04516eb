/*
 * Static helpers that move navigation states between a body's reference point and a point offset
 * from it by a lever arm, using the body's attitude to turn the offset into world directions.
 * CalculateLeverArms feeds one source state through the BodyState form of CalculateLeverArm once
 * per arm. The forward methods translate the position, carry attitude across unchanged, optionally
 * propagate position error and, when rates are available, derive the offset point's velocity from
 * rigid-body motion. The reverse method maps an offset position back to the reference point
 * without touching velocity. The elevation methods add a correction and subtract the vertical part
 * of a pitch- and roll-rotated sensor offset. No state is kept between calls.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Leverarm helper class
    /// </summary>
    public static class LeverArmCalc
    {
        /// <summary>
        /// Calculates multiple levearm offset positions
        /// </summary>
        /// <param name="source">Body statue</param>
        /// <param name="leverArms">List of leverarms to use in offset calculation.</param>
        /// <returns>Body state representing multiple leverarms transformed.</returns>
        public static IList<BodyState> CalculateLeverArms(BodyState source, IList<ILeverArm> leverArms)
        {
            // One entry is added per lever arm, in the order of leverArms, so results can be
            // matched to arms by index; an arm that fails the heading check still contributes an
            // empty BodyState.
            var LeverArmredBodyStates = new List<BodyState>();
            foreach (var leverArm in leverArms)
            {
                // Error propagation is always requested here; callers who need it off must call
                // CalculateLeverArm directly.
                LeverArmredBodyStates.Add(CalculateLeverArm(source, leverArm, true));
            }
            return LeverArmredBodyStates;
        }

        /// <summary>
        /// Calculates the lever arm state from and originating position and leverarm
        /// </summary>
        /// <param name="source">The origin body state corresponding to the body position</param>
        /// <param name="leverArm">The LeverArm</param>
        /// <param name="doErrorPropagation">Whether to do theerror propagation on the calculation</param>
        /// <returns>The LeverArmed body state</returns>
        public static BodyState CalculateLeverArm(BodyState source, ILeverArm leverArm, bool doErrorPropagation = true)
        {
            // Don't bother if there is no heading on the original position and there is a lever arm offset.
            if (!source.Heading.IsValid && !leverArm.Offset.IsEmpty)
            {
                // Without a valid heading a non-empty offset cannot be rotated into world axes, so
                // an empty state is returned; an empty offset needs no rotation and passes even
                // with an invalid heading.
                return new BodyState();
            }

            // The offset point shares the source's time because it is the same rigid body sampled
            // at the same instant.
            var result = new BodyState { SystemTime = source.SystemTime };

            // The 2D position plus elevation is lifted to 3D, then moved by the offset rotated
            // through the source attitude, and split back into 2D position and elevation below.
            var geo3D = source.Geographic2D.ToGeographic3D(source.Elevation).TranslateToOffsetPosition(leverArm.Offset, source.Rotation3D);
            result.Geographic2D = geo3D.ToGeographic2D();
            result.Elevation = geo3D.Elevation;

            // Attitude and its sigmas are the same at every point of a rigid body, so they are
            // taken from the source as they are.
            result.Heading = new Angle(source.Heading);
            result.SigmaHeading = new Angle(source.SigmaHeading);
            result.Pitch = new Angle(source.Pitch);
            result.SigmaPitch = new Angle(source.SigmaPitch);
            result.Roll = new Angle(source.Roll);
            result.SigmaRoll = new Angle(source.SigmaRoll);

            // When propagating, the position sigmas and the XY, XZ and YZ covariances all come
            // from the lever-arm error model, which accounts for the offset and attitude
            // uncertainty.
            if (doErrorPropagation)
            {
                var xyzLever = ErrorPropagation.ErrorPropagation.PropagateLeverArm(source, leverArm);
                result.Position3DSigma = new Engineering3D(xyzLever.SigmaX, xyzLever.SigmaY, xyzLever.SigmaZ);
                result.CovarianceXY = new Area(xyzLever.CovarXY);
                result.CovarianceXZ = new Area(xyzLever.CovarXZ);
                result.CovarianceYZ = new Area(xyzLever.CovarYZ);
            }

            else
            {
                // In this branch only the source sigmas are carried over; the covariances stay at
                // their default values.
                result.Position3DSigma = source.Position3DSigma;
            }

            // Either value may be null when the source lacks velocity or rate data, which the
            // check below relies on.
            var vel3d = source.GetLinearVelocity3D();
            var rot3d = source.GetAngularVelocity3D();

            // With no offset the point moves exactly as the reference, and without both velocity
            // and rotation rate the motion cannot be solved, so in these cases the source
            // velocities and sigmas are reused.
            if (leverArm.Offset.IsEmpty || rot3d == null || vel3d == null)
            {
                result.VelocityNorth = new Speed(source.VelocityNorth);
                result.VelocityEast = new Speed(source.VelocityEast);
                result.VelocityUp = new Speed(source.VelocityUp);
                result.SigmaVelocityNorth = new Speed(source.SigmaVelocityNorth);
                result.SigmaVelocityEast = new Speed(source.SigmaVelocityEast);
                result.SigmaVelocityUp = new Speed(source.SigmaVelocityUp);
                result.SigmaSOG = new Speed(source.SigmaSOG);
                result.SigmaCOG = new Angle(source.SigmaCOG);
            }
            else
            {
                // The offset point's velocity is solved from the body's linear velocity, the
                // offset and the angular rate; the result's Y is used as north, X as east and Z as
                // up.
                var tup = RigidBody.SolveGeneralMotionLinearVelocity(vel3d, leverArm.Offset, rot3d);
                result.VelocityNorth = tup.Y;
                result.VelocityEast = tup.X;
                result.VelocityUp = tup.Z;

                // Velocity sigmas are not propagated through the offset; the source values are
                // kept.
                result.SigmaVelocityNorth = new Speed(source.SigmaVelocityNorth);
                result.SigmaVelocityEast = new Speed(source.SigmaVelocityEast);
                result.SigmaVelocityUp = new Speed(source.SigmaVelocityUp);
                result.SigmaSOG = new Speed(source.SigmaSOG);
                result.SigmaCOG = new Angle(source.SigmaCOG);
            }

            return result;
        }
        /// <summary>
        /// Calculates the lever arm state from and originating position and leverarm
        /// </summary>
        /// <param name="source">The origin body state corresponding to the body position</param>
        /// <param name="leverArm">The LeverArm</param>
        /// <param name="doErrorPropagation">Whether to do theerror propagation on the calculation</param>
        /// <returns>The LeverArmed body state</returns>
        public static BodyStateObs CalculateLeverArm(BodyStateObs source, ILeverArm leverArm, bool doErrorPropagation = true)
        {
            // Don't bother if there is no heading on the original position and there is a lever arm offset.
            if (!source.Heading.IsValid && !leverArm.Offset.IsEmpty)
            {
                // Same heading guard as the BodyState form: an offset that cannot be rotated
                // yields an empty observation set.
                return new BodyStateObs();
            }

            var geo3D = source.Geographic2D.ToGeographic3D(source.Elevation).TranslateToOffsetPosition(leverArm.Offset, source.Rotation3D);

            // Heading, pitch-roll and angular-rate observations are body-wide, so the source
            // observations are attached as they are.
            var result = new BodyStateObs().WithHeadingObservation(source.HeadingObservation)
                                           .WithPitchRollObservation(source.PitchRollObservation)
                                           .WithAngularVelocityObservation(source.AngularVelocityObservation);

            // A position observation is only attached when both latitude and longitude survived
            // translation; it keeps the source time, sigmas and CRS code, while the propagated
            // uncertainty goes to Position3DSigma below.
            if (geo3D.Lat.IsValid && geo3D.Lon.IsValid)
            {
                result.WithGeographic2DObservation(new Geographic2DObservation(source.Geographic2DObservation.SystemTime,
                                                                                geo3D.Lat,
                                                                                geo3D.Lon,
                                                                                source.Geographic2DObservation.SigmaLatitude,
                                                                                source.Geographic2DObservation.SigmaLongitude,
                                                                                source.Geographic2DObservation.CrsCode));
            }
            // Elevation is attached independently of the horizontal position, so either can be
            // present without the other.
            if (geo3D.Elevation.IsValid)
            {
                result.WithElevationObservation(new ElevationObservation(source.ElevationObservation.SystemTime,
                                                                          geo3D.Elevation,
                                                                          source.ElevationObservation.SigmaElevation));
            }

            if (doErrorPropagation)
            {
                var xyzLever = ErrorPropagation.ErrorPropagation.PropagateLeverArm(source, leverArm);
                result.Position3DSigma = new Engineering3D(xyzLever.SigmaX, xyzLever.SigmaY, xyzLever.SigmaZ);
                result.CovarianceXY = new Area(xyzLever.CovarXY);
                result.CovarianceXZ = new Area(xyzLever.CovarXZ);
                result.CovarianceYZ = new Area(xyzLever.CovarYZ);
            }

            else
            {
                result.Position3DSigma = source.Position3DSigma;
            }

            // Null velocities become the Invalid values so the equality checks below can treat
            // missing and invalid the same way.
            var vel3d = source.LinearVelocity3D ?? LinearVelocity3D.Invalid;
            var rot3d = source.AngularVelocity3D ?? AngularVelocity3D.Invalid;

            // Each of these three flags is true when its input rules out the motion solution: an
            // empty offset, an invalid velocity or an invalid rate.
            var offsetValid = leverArm.Offset.IsEmpty;
            var velocityValid = vel3d == LinearVelocity3D.Invalid;
            var rateValid = rot3d == AngularVelocity3D.Invalid;
            var doesNotMeetConditions = offsetValid || rateValid || velocityValid;
            if (doesNotMeetConditions)
            {
                // The source linear-velocity observation is passed through unchanged when the
                // offset point's velocity cannot or need not be solved.
                result.WithLinearVelocityObservation(source.LinearVelocityObservation);
            }
            else
            {
                var tup = RigidBody.SolveGeneralMotionLinearVelocity(vel3d, leverArm.Offset, rot3d);
                // The solved velocity is stamped with the source velocity time and tagged as world
                // frame.
                result.WithLinearVelocityObservation(new LinearVelocityObservation(source.LinearVelocityObservation.SystemTime, ReferenceFrame.World, tup.X, tup.Y, tup.Z));
            }

            return result;
        }
        /// <summary>
        /// Calculates the unleverarmed position i.e. reference position from the leverarmed position
        /// </summary>
        /// <param name="source">Leverarmed state</param>
        /// <param name="leverArm">LeverArm</param>
        /// <param name="doErrorPropagation">Whether to propagate the error. True by default.</param>
        /// <returns>Body state in the reference frame from the leverarmed position</returns>
        public static BodyState CalculateReverseLeverArm(BodyState source, ILeverArm leverArm, bool doErrorPropagation = true)
        {
            // Don't bother if there is no heading on the original position and there is a lever arm offset.
            if (!source.Heading.IsValid && !leverArm.Offset.IsEmpty)
            {
                // Same guard as the forward methods: an offset cannot be undone without a heading
                // to rotate it.
                return new BodyState();
            }

            var result = new BodyState { SystemTime = source.SystemTime };

            // Moves from the offset point back to the reference point, using the same offset and
            // attitude as the forward translation; feeding a forward result back here should land
            // near the original position.
            var geo3D = source.Geographic2D.ToGeographic3D(source.Elevation).TranslateToReferencePosition(leverArm.Offset, source.Rotation3D);
            result.Geographic2D = geo3D.ToGeographic2D();
            result.Elevation = geo3D.Elevation;

            result.Heading = new Angle(source.Heading);
            result.SigmaHeading = new Angle(source.SigmaHeading);
            result.Pitch = new Angle(source.Pitch);
            result.SigmaPitch = new Angle(source.SigmaPitch);
            result.Roll = new Angle(source.Roll);
            result.SigmaRoll = new Angle(source.SigmaRoll);

            if (doErrorPropagation)
            {
                // The reverse error model is used so the uncertainty matches the reference-point
                // position rather than the offset point.
                var xyzLever = ErrorPropagation.ErrorPropagation.PropagateReverseLeverArm(source, leverArm);
                result.Position3DSigma = new Engineering3D(xyzLever.SigmaX, xyzLever.SigmaY, xyzLever.SigmaZ);
                result.CovarianceXY = new Area(xyzLever.CovarXY);
                result.CovarianceXZ = new Area(xyzLever.CovarXZ);
                result.CovarianceYZ = new Area(xyzLever.CovarYZ);
            }

            else
            {
                // Velocity and its sigmas are not computed in the reverse direction and stay at
                // their default values.
                result.Position3DSigma = source.Position3DSigma;
            }
            return result;
        }

        /// <summary>
        /// Squares raw doubles so metre and radian sigmas can be passed as variances to the error
        /// model.
        /// </summary>
        private static double Squared(this double value) => value * value;
        
        /// <summary>
        /// Calculates the reduced elevation observation
        /// </summary>
        /// <param name="source">The elevation observation from the antenna</param>
        /// <param name="configuration">The hydroila elevation corrections configuration</param>
        /// <param name="pitch">Pitch at which elevation observation was measured</param>
        /// <param name="sigmaPitch">Sigma pitch at which elevation observation was measured</param>
        /// <param name="roll">Roll at which elevation observation was measured</param>
        /// <param name="sigmaRoll">Sigma roll at which elevation observation was measured</param>
        /// <param name="doErrorPropagation">Whether to do error propagation</param>
        /// <returns></returns>
        public static ElevationObservation CalculateReducedElevationObservation(
            ElevationObservation source,
            ElevationConfiguration configuration,
            Angle pitch,
            Angle sigmaPitch,
            Angle roll,
            Angle sigmaRoll,
            bool doErrorPropagation = true)
        {
            // The configured correction is applied before the sensor offset is removed.
            var correctedElevation = source.Elevation + configuration.ElevationCorrection;

            // Heading is fixed at zero because turning about the vertical axis cannot change the
            // vertical component of the offset; only pitch and roll tilt it.
            var beam = new Rotation3D(Angle.FromDegrees(0), pitch, roll);
            var translateOffsetShip = beam.TranslateEngineering3D(configuration.SensorOffset);
            var translateOffset = translateOffsetShip;

            var sigmaElevation = source.SigmaElevation;
            if (doErrorPropagation)
            {
                // Independent variances add: sigmas of 0.03 m and 0.04 m give 0.0009 + 0.0016 =
                // 0.0025 m² as the elevation variance passed in.
                var sigmaElevationSquared = source.SigmaElevation.Squared() + configuration.SigmaElevationCorrection.Squared();
                // Only the elevation variance, the offset, its variances and the pitch and roll
                // terms are non-zero; heading and its variance are zero with matching sine and
                // cosine values.
                var measurement = ErrorPropagation.ErrorPropagation.SigmaSquaredZ(
                    0, 0, sigmaElevationSquared.Metres, 0, 0, 0,
                    configuration.SensorOffset.X.Metres, configuration.SensorOffset.Y.Metres, configuration.SensorOffset.Z.Metres,
                    configuration.SensorOffsetSigma.X.Metres.Squared(), configuration.SensorOffsetSigma.Y.Metres.Squared(), configuration.SensorOffsetSigma.Z.Metres.Squared(),
                    pitch.Radians, roll.Radians, 0,
                    sigmaPitch.Radians.Squared(), sigmaRoll.Radians.Squared(), 0,
                    Math.Sin(0), Math.Cos(0),
                    Math.Sin(pitch.Radians), Math.Cos(pitch.Radians),
                    Math.Sin(roll.Radians), Math.Cos(roll.Radians));
                // The error model returns a variance, so its square root becomes the output sigma.
                sigmaElevation = Length.FromMetres(measurement).SquareRoot();
            }

            // Reduced elevation is the corrected value less the rotated offset's Z; for example 10
            // m plus 0.2 m correction, level, with a 1.5 m vertical offset gives 10.2 − 1.5 = 8.7
            // m if the zero rotation leaves the offset unchanged.
            return new ElevationObservation(source.SystemTime, correctedElevation - translateOffset.Z, sigmaElevation);
        }
        /// <summary>
        /// Same reduction as the configuration-based overload, but with the correction, offset and
        /// their sigmas passed directly, plus a latency applied to the output time.
        /// </summary>
        public static ElevationObservation CalculateReducedElevationObservation(
            ElevationObservation source,
            TimeSpan latency,
            Length cMinusO,
            Length sigmaCMinusO,
            Engineering3D sensorOffset,
            Engineering3D sensorOffsetSigma,
            Angle pitch,
            Angle sigmaPitch,
            Angle roll,
            Angle sigmaRoll,
            bool doErrorPropagation = true)
        {
            // The C-minus-O value plays the role of the configured elevation correction in the
            // other overload.
            var correctedElevation = source.Elevation + cMinusO;

            var beam = new Rotation3D(Angle.FromDegrees(0), pitch, roll);
            var translate = beam.TranslateEngineering3D(sensorOffset);

            var sigmaElevation = source.SigmaElevation;
            if (doErrorPropagation)
            {
                var sigmaElevationSquared = source.SigmaElevation.Squared() + sigmaCMinusO.Squared();
                var measurement = ErrorPropagation.ErrorPropagation.SigmaSquaredZ(
                    0, 0, sigmaElevationSquared.Metres, 0, 0, 0,
                    sensorOffset.X.Metres, sensorOffset.Y.Metres, sensorOffset.Z.Metres,
                    sensorOffsetSigma.X.Metres.Squared(), sensorOffsetSigma.Y.Metres.Squared(), sensorOffsetSigma.Z.Metres.Squared(),
                    pitch.Radians, roll.Radians, 0,
                    sigmaPitch.Radians.Squared(), sigmaRoll.Radians.Squared(), 0,
                    Math.Sin(0), Math.Cos(0),
                    Math.Sin(pitch.Radians), Math.Cos(pitch.Radians),
                    Math.Sin(roll.Radians), Math.Cos(roll.Radians));
                sigmaElevation = Length.FromMetres(measurement).SquareRoot();
            }

            // The output time is shifted by the latency; an observation at 12.0 s with 0.5 s
            // latency is stamped 12.5 s, and a negative latency moves it earlier.
            return new ElevationObservation(source.SystemTime + latency, correctedElevation - translate.Z, sigmaElevation);
        }
    }
 }
