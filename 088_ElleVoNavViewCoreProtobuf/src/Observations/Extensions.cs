/*
 * Converts between the protobuf message types of this namespace and the domain observation
 * classes, with one FromDto and one ToDto extension per message kind. On the way in, each
 * message's PosixTime Timestamp becomes a UTC DateTime and then system time through
 * TimeController.SystemFromUtc, and only then is the observation built. On the way out, the
 * observation's UtcTime goes straight into a Timestamp. Scalar quantities pass through per-unit
 * helpers such as ToLengthFromProtobufValue and ToProtobufValue, and frame enums are cast by
 * number. Translation, Quaternion and RigidBodyTransform send their neutral value as an absent
 * message. The last FromDto, on ObservationDto, switches on the oneof case and forwards to the
 * matching per-type converter.
 */
using System;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
// ReSharper disable InconsistentNaming
// ReSharper disable SuggestBaseTypeForParameter

namespace ElleVo.NavViewCore.Protobuf.Observations
{
    /// <summary>
    /// Bare names such as Geographic2D, ReferenceFrame, Translation, Quaternion, DoubleValue or
    /// StringValue resolve to the message types of this namespace. C# searches the enclosing
    /// namespace before types brought in by using directives, so the local names also win over the
    /// Google.Protobuf.WellKnownTypes wrappers of the same name. Domain types that share a name
    /// must therefore be written fully qualified, as the methods below do.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Latitude and longitude are read through angle-like helpers, but their sigmas come back
        /// as lengths and the lat/lon covariance as an area. CrsCode is copied unchanged into the
        /// domain coordinate, so no reprojection happens in this conversion.
        /// </summary>
        public static Geographic2DObservation FromDto(this Geographic2D value)
        {
            // Construct the observation from the DTO
            return new Geographic2DObservation(
                                               TimeController.SystemFromUtc(value.PosixTime.ToDateTime()),
                                               new ElleVo.Common.Coordinates.Geographic2D(value.Latitude.ToLatitudeFromProtobufValue(), value.Longitude.ToLongitudeFromProtobufValue(), value.CrsCode),
                                               value.LatitudeStdDev.ToLengthFromProtobufValue(),
                                               value.LongitudeStdDev.ToLengthFromProtobufValue(),
                                               value.Covariance.ToAreaFromProtobufValue());
        }

        public static Geographic2D ToDto(this Geographic2DObservation value)
        {
            // Timestamp.FromDateTime accepts only a DateTime whose Kind is Utc and throws
            // otherwise, so UtcTime must carry that kind; every ToDto below that reads UtcTime
            // shares this precondition. SigmaLatitude, SigmaLongitude and CovarianceLatLon map to
            // LatitudeStdDev, LongitudeStdDev and Covariance.
            return new Geographic2D {PosixTime = Timestamp.FromDateTime(value.UtcTime), CrsCode = value.CrsCode, Latitude = value.Latitude.ToProtobufValue(), Longitude = value.Longitude.ToProtobufValue(), LatitudeStdDev = value.SigmaLatitude.ToProtobufValue(), LongitudeStdDev = value.SigmaLongitude.ToProtobufValue(), Covariance = value.CovarianceLatLon.ToProtobufValue()};
        }

        public static ElevationObservation FromDto(this Elevation value)
        {
            // This is the scalar pattern most converters here follow: Timestamp to UTC DateTime to
            // system time, then the value and its standard deviation, each through the unit helper
            // for its quantity, here length.
            return new ElevationObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToLengthFromProtobufValue(), value.StdDev.ToLengthFromProtobufValue());
        }

        public static Elevation ToDto(this ElevationObservation value)
        {
            // The domain Elevation and SigmaElevation go to the message's generic Value and StdDev
            // fields; the other single-value ToDto methods use the same two field names.
            return new Elevation {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Elevation.ToProtobufValue(), StdDev = value.SigmaElevation.ToProtobufValue()};
        }

        public static HeadingObservation FromDto(this Heading value)
        {
            // Heading and its sigma are angles, so both use ToAngleFromProtobufValue.
            return new HeadingObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToAngleFromProtobufValue(), value.StdDev.ToAngleFromProtobufValue());
        }

        public static Heading ToDto(this HeadingObservation value)
        {
            return new Heading {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Heading.ToProtobufValue(), StdDev = value.SigmaHeading.ToProtobufValue()};
        }

        public static PitchRollObservation FromDto(this PitchRoll value)
        {
            // Constructor order is time, pitch, roll, pitch sigma, roll sigma. All four values are
            // angles, so swapping two of them would still compile; keep the arguments aligned with
            // the field names.
            return new PitchRollObservation(
                                            TimeController.SystemFromUtc(value.PosixTime.ToDateTime()),
                                            value.Pitch.ToAngleFromProtobufValue(),
                                            value.Roll.ToAngleFromProtobufValue(),
                                            value.PitchStdDev.ToAngleFromProtobufValue(),
                                            value.RollStdDev.ToAngleFromProtobufValue());
        }

        public static PitchRoll ToDto(this PitchRollObservation value)
        {
            // Pitch and Roll map by name, and SigmaPitch and SigmaRoll go to PitchStdDev and
            // RollStdDev.
            return new PitchRoll {PosixTime = Timestamp.FromDateTime(value.UtcTime), Pitch = value.Pitch.ToProtobufValue(), Roll = value.Roll.ToProtobufValue(), PitchStdDev = value.SigmaPitch.ToProtobufValue(), RollStdDev = value.SigmaRoll.ToProtobufValue()};
        }

        public static VelocityHorizontalObservation FromDto(this VelocityHorizontal value)
        {
            // The reference frame is cast by number from the message enum to the domain enum. C#
            // does not validate enum casts, so an unknown number from the wire becomes an unnamed
            // domain value instead of failing, and both enums must keep the same number for each
            // frame.
            return new VelocityHorizontalObservation(
                                                     TimeController.SystemFromUtc(value.PosixTime.ToDateTime()),
                                                     (ElleVo.NavViewCore.Observations.ReferenceFrame)value.ReferenceFrame,
                                                     value.X.ToSpeedFromProtobufValue(),
                                                     value.Y.ToSpeedFromProtobufValue(),
                                                     value.XStdDev.ToSpeedFromProtobufValue(),
                                                     value.YStdDev.ToSpeedFromProtobufValue());
        }

        public static VelocityHorizontal ToDto(this VelocityHorizontalObservation value)
        {
            // Here the bare ReferenceFrame is the message enum, so this is the reverse numeric
            // cast. VelocityX and VelocityY go to X and Y, and their sigmas to XStdDev and
            // YStdDev.
            return new VelocityHorizontal {PosixTime = Timestamp.FromDateTime(value.UtcTime), X = value.VelocityX.ToProtobufValue(), Y = value.VelocityY.ToProtobufValue(), XStdDev = value.SigmaVelocityX.ToProtobufValue(), YStdDev = value.SigmaVelocityY.ToProtobufValue(), ReferenceFrame = (ReferenceFrame)value.ReferenceFrame};
        }

        public static VelocityVerticalObservation FromDto(this VelocityVertical value)
        {
            // Vertical velocity uses the speed helper, and the domain VelocityZ is carried in the
            // message's Value field.
            return new VelocityVerticalObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToSpeedFromProtobufValue(), value.StdDev.ToSpeedFromProtobufValue());
        }

        public static VelocityVertical ToDto(this VelocityVerticalObservation value)
        {
            return new VelocityVertical {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.VelocityZ.ToProtobufValue(), StdDev = value.SigmaVelocityZ.ToProtobufValue()};
        }

        public static SurgeSwayObservation FromDto(this SurgeSway value)
        {
            // Surge and sway are read as lengths and carry no standard deviation, so only the time
            // and these two values take part in the round trip.
            return new SurgeSwayObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Surge.ToLengthFromProtobufValue(), value.Sway.ToLengthFromProtobufValue());
        }

        public static SurgeSway ToDto(this SurgeSwayObservation value)
        {
            return new SurgeSway {PosixTime = Timestamp.FromDateTime(value.UtcTime), Surge = value.Surge.ToProtobufValue(), Sway = value.Sway.ToProtobufValue()};
        }

        public static HeaveObservation FromDto(this Heave value)
        {
            // Heave value and sigma are both lengths.
            return new HeaveObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToLengthFromProtobufValue(), value.StdDev.ToLengthFromProtobufValue());
        }

        public static Heave ToDto(this HeaveObservation value)
        {
            return new Heave {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Heave.ToProtobufValue(), StdDev = value.SigmaHeave.ToProtobufValue()};
        }

        public static ForceObservation FromDto(this Force value)
        {
            // Force value and sigma go through the force-specific helper.
            return new ForceObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToForceFromProtobufValue(), value.StdDev.ToForceFromProtobufValue());
        }

        public static Force ToDto(this ForceObservation value)
        {
            return new Force {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Force.ToProtobufValue(), StdDev = value.SigmaForce.ToProtobufValue()};
        }

        public static OnePpsObservation FromDto(this OnePps value)
        {
            // Only the observation time is moved into system time. PpsUtcTime is passed on as the
            // DateTime from ToDateTime without a TimeController step, so it stays UTC.
            return new OnePpsObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.PpsUtcTime.ToDateTime());
        }

        public static OnePps ToDto(this OnePpsObservation value)
        {
            // PpsUtcTime goes back out through ToTimestamp with no TimeController conversion,
            // mirroring FromDto.
            return new OnePps {PosixTime = Timestamp.FromDateTime(value.UtcTime), PpsUtcTime = value.PpsUtcTime.ToTimestamp()};
        }

        public static DistanceObservation FromDto(this Distance value)
        {
            // Distance value and sigma are lengths.
            return new DistanceObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToLengthFromProtobufValue(), value.StdDev.ToLengthFromProtobufValue());
        }

        public static Distance ToDto(this DistanceObservation value)
        {
            return new Distance {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Distance.ToProtobufValue(), StdDev = value.SigmaDistance.ToProtobufValue()};
        }

        public static AngleObservation FromDto(this Angle value)
        {
            // A generic angle observation, with value and sigma through the angle helper.
            return new AngleObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToAngleFromProtobufValue(), value.StdDev.ToAngleFromProtobufValue());
        }

        public static Angle ToDto(this AngleObservation value)
        {
            return new Angle {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Angle.ToProtobufValue(), StdDev = value.SigmaAngle.ToProtobufValue()};
        }

        public static PressureObservation FromDto(this Pressure value)
        {
            // Pressure value and sigma use the pressure helper.
            return new PressureObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToPressureFromProtobufValue(), value.StdDev.ToPressureFromProtobufValue());
        }

        public static Pressure ToDto(this PressureObservation value)
        {
            return new Pressure {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Pressure.ToProtobufValue(), StdDev = value.SigmaPressure.ToProtobufValue()};
        }

        public static YawObservation FromDto(this Yaw value)
        {
            // Yaw is read the same way as Heading, as an angle pair, but lands in its own
            // observation type.
            return new YawObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToAngleFromProtobufValue(), value.StdDev.ToAngleFromProtobufValue());
        }

        public static Yaw ToDto(this YawObservation value)
        {
            return new Yaw {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Yaw.ToProtobufValue(), StdDev = value.SigmaYaw.ToProtobufValue()};
        }

        public static TemperatureObservation FromDto(this Temperature value)
        {
            // Temperature value and sigma use the temperature helper.
            return new TemperatureObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToTemperatureFromProtobufValue(), value.StdDev.ToTemperatureFromProtobufValue());
        }

        public static Temperature ToDto(this TemperatureObservation value)
        {
            return new Temperature {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Temperature.ToProtobufValue(), StdDev = value.SigmaTemperature.ToProtobufValue()};
        }

        public static IntegerObservation FromDto(this IntegerValue value)
        {
            // No unit helper applies; the integer is copied as is. IntegerValue here is this
            // namespace's message that carries PosixTime.
            return new IntegerObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value);
        }

        public static IntegerValue ToDto(this IntegerObservation value)
        {
            return new IntegerValue {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Value};
        }

        public static DoubleObservation FromDto(this DoubleValue value)
        {
            // The double is copied without conversion. This DoubleValue is the local message with
            // PosixTime, not the well-known wrapper of the same name.
            return new DoubleObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value);
        }

        public static DoubleValue ToDto(this DoubleObservation value)
        {
            return new DoubleValue {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Value};
        }

        public static Usbl ToDto(this UsblObservation value)
        {
            // The domain AccuracyX, AccuracyY and AccuracyZ go to XStdDev, YStdDev and ZStdDev,
            // and the single Accuracy goes to Accuracy. UsblReference is cast by number into the
            // message's ReferenceFrame field.
            return new Usbl
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), X = value.XValue.ToProtobufValue(),
                       Y = value.YValue.ToProtobufValue(), Z = value.ZValue.ToProtobufValue(),
                       Accuracy = value.Accuracy.ToProtobufValue(), Code = value.Code, ReferenceFrame = (UsblReference)value.UsblReference, XStdDev = value.AccuracyX.ToProtobufValue(),
                       YStdDev = value.AccuracyY.ToProtobufValue(), ZStdDev = value.AccuracyZ.ToProtobufValue()
                   };
        }

        public static UsblObservation FromDto(this Usbl value)
        {
            // The X, Y and Z lengths are rebuilt as an Engineering3D position, followed by the
            // three per-axis standard deviations as constructor arguments.
            return new UsblObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Code,
                                       new Engineering3D(value.X.ToLengthFromProtobufValue(), value.Y.ToLengthFromProtobufValue(), value.Z.ToLengthFromProtobufValue()),
                                       value.XStdDev.ToLengthFromProtobufValue(),
                                       value.YStdDev.ToLengthFromProtobufValue(), value.ZStdDev.ToLengthFromProtobufValue())
                   {
                       // UsblReference is not a constructor argument, so it is set in the object
                       // initializer after construction, again as an unchecked numeric enum cast.
                       UsblReference = (ElleVo.NavViewCore.Observations.UsblReference)value.ReferenceFrame
                   };
        }

        public static TotalStation ToDto(this TotalStationObservation value)
        {
            // The slope distance and both angles each travel with their own accuracy, together
            // with Code; no reference frame is involved.
            return new TotalStation
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), SlopeDistance = value.SlopeDistance.ToProtobufValue(),
                       SlopeDistanceAccuracy = value.SlopeDistanceAccuracy.ToProtobufValue(), VerticalAngle = value.VerticalAngle.ToProtobufValue(), VerticalAngleAccuracy = value.VerticalAngleAccuracy.ToProtobufValue(),
                       HorizontalAngle = value.HorizontalAngle.ToProtobufValue(), HorizontalAngleAccuracy = value.HorizontalAngleAccuracy.ToProtobufValue(), Code = value.Code
                   };
        }

        public static TotalStationObservation FromDto(this TotalStation value)
        {
            // Argument order is time, code, slope distance and its accuracy, vertical angle and
            // its accuracy, then horizontal angle and its accuracy. The distance pair uses the
            // length helper and both angle pairs the angle helper.
            return new TotalStationObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Code,
                                               value.SlopeDistance.ToLengthFromProtobufValue(), value.SlopeDistanceAccuracy.ToLengthFromProtobufValue(), value.VerticalAngle.ToAngleFromProtobufValue(),
                                               value.VerticalAngleAccuracy.ToAngleFromProtobufValue(), value.HorizontalAngle.ToAngleFromProtobufValue(), value.HorizontalAngleAccuracy.ToAngleFromProtobufValue());
        }

        public static SpeedObservation FromDto(this Speed value)
        {
            // Speed value and sigma use the speed helper.
            return new SpeedObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToSpeedFromProtobufValue(), value.StdDev.ToSpeedFromProtobufValue());
        }

        public static Speed ToDto(this SpeedObservation value)
        {
            return new Speed {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Speed.ToProtobufValue(), StdDev = value.SigmaSpeed.ToProtobufValue()};
        }

        public static ConductivityObservation FromDto(this Conductivity value)
        {
            // Conductivity carries no standard deviation in either direction.
            return new ConductivityObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToConductivityFromProtobufValue());
        }

        public static Conductivity ToDto(this ConductivityObservation value)
        {
            return new Conductivity {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Conductivity.ToProtobufValue()};
        }

        public static RelativePosition ToDto(this RelativePositionObservation value)
        {
            // Radius and the per-axis accuracies are written next to the X, Y and Z offsets; no
            // time-to-UTC conversion is needed beyond UtcTime.
            return new RelativePosition
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), X = value.XValue.ToProtobufValue(),
                       Y = value.YValue.ToProtobufValue(), Z = value.ZValue.ToProtobufValue(), Radius = value.Radius.ToProtobufValue(),
                       AccuracyX = value.AccuracyX.ToProtobufValue(), AccuracyY = value.AccuracyY.ToProtobufValue(), AccuracyZ = value.AccuracyZ.ToProtobufValue()
                   };
        }

        public static RelativePositionObservation FromDto(this RelativePosition value)
        {
            // X, Y and Z are constructor arguments, while the accuracies and Radius are settable
            // properties, so they are applied in the initializer after the constructor has run.
            return new RelativePositionObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.X.ToLengthFromProtobufValue(), value.Y.ToLengthFromProtobufValue(), value.Z.ToLengthFromProtobufValue())
                   {
                       AccuracyX = value.AccuracyX.ToLengthFromProtobufValue(), AccuracyY = value.AccuracyY.ToLengthFromProtobufValue(),
                       AccuracyZ = value.AccuracyZ.ToLengthFromProtobufValue(), Radius = value.Radius.ToLengthFromProtobufValue()
                   };
        }

        public static TorqueObservation FromDto(this Torque value)
        {
            // Torque value and sigma use the torque helper.
            return new TorqueObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToTorqueFromProtobufValue(), value.StdDev.ToTorqueFromProtobufValue());
        }

        public static Torque ToDto(this TorqueObservation value)
        {
            return new Torque {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Torque.ToProtobufValue(), StdDev = value.SigmaTorque.ToProtobufValue()};
        }

        public static BooleanObservation FromDto(this BooleanValue value)
        {
            // The boolean is copied as is.
            return new BooleanObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value);
        }

        public static BooleanValue ToDto(this BooleanObservation value)
        {
            return new BooleanValue {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Value};
        }

        public static LinearVelocity ToDto(this LinearVelocityObservation value)
        {
            // The frame is cast to the message enum. The XVelocity, YVelocity and ZVelocity values
            // and their sigmas fill X, Y and Z and the matching StdDev fields.
            return new LinearVelocity
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), ReferenceFrame = (ReferenceFrame)value.ReferenceFrame, X = value.XVelocity.ToProtobufValue(),
                       Y = value.YVelocity.ToProtobufValue(), Z = value.ZVelocity.ToProtobufValue(), XStdDev = value.XVelocitySigma.ToProtobufValue(), YStdDev = value.YVelocitySigma.ToProtobufValue(), ZStdDev = value.ZVelocitySigma.ToProtobufValue()
                   };
        }

        public static LinearVelocityObservation FromDto(this LinearVelocity value)
        {
            // The components are speeds. Argument order is time, frame, X, Y, Z, then the three
            // sigmas in the same axis order.
            return new LinearVelocityObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), (ElleVo.NavViewCore.Observations.ReferenceFrame)value.ReferenceFrame, value.X.ToSpeedFromProtobufValue(), value.Y.ToSpeedFromProtobufValue(), value.Z.ToSpeedFromProtobufValue(), value.XStdDev.ToSpeedFromProtobufValue(), value.YStdDev.ToSpeedFromProtobufValue(), value.ZStdDev.ToSpeedFromProtobufValue());
        }

        public static LinearAcceleration ToDto(this LinearAccelerationObservation value)
        {
            // Same layout as LinearVelocity, with the XAcceleration, YAcceleration and
            // ZAcceleration values and sigmas.
            return new LinearAcceleration
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), ReferenceFrame = (ReferenceFrame)value.ReferenceFrame, X = value.XAcceleration.ToProtobufValue(),
                       Y = value.YAcceleration.ToProtobufValue(), Z = value.ZAcceleration.ToProtobufValue(), XStdDev = value.XAccelerationSigma.ToProtobufValue(), YStdDev = value.YAccelerationSigma.ToProtobufValue(), ZStdDev = value.ZAccelerationSigma.ToProtobufValue()
                   };
        }

        public static LinearAccelerationObservation FromDto(this LinearAcceleration value)
        {
            // Every component and sigma goes through the linear-acceleration helper, in frame, X,
            // Y, Z, sigma X, sigma Y, sigma Z order.
            return new LinearAccelerationObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), (ElleVo.NavViewCore.Observations.ReferenceFrame)value.ReferenceFrame, value.X.ToLinearAccelerationFromProtobufValue(), value.Y.ToLinearAccelerationFromProtobufValue(), value.Z.ToLinearAccelerationFromProtobufValue(), value.XStdDev.ToLinearAccelerationFromProtobufValue(), value.YStdDev.ToLinearAccelerationFromProtobufValue(), value.ZStdDev.ToLinearAccelerationFromProtobufValue());
        }

        public static AngularVelocity ToDto(this AngularVelocityObservation value)
        {
            // The message axes are mapped as X for pitch, Y for roll and Z for heading, for both
            // rates and sigmas.
            return new AngularVelocity
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), ReferenceFrame = (ReferenceFrame)value.ReferenceFrame, X = value.PitchVelocity.ToProtobufValue(),
                       Y = value.RollVelocity.ToProtobufValue(), Z = value.HeadingVelocity.ToProtobufValue(), XStdDev = value.PitchVelocitySigma.ToProtobufValue(), YStdDev = value.RollVelocitySigma.ToProtobufValue(), ZStdDev = value.HeadingVelocitySigma.ToProtobufValue()
                   };
        }

        public static AngularVelocityObservation FromDto(this AngularVelocity value)
        {
            // X, Y and Z are passed in that order, so a round trip stays faithful only while the
            // domain constructor takes pitch, roll and heading in the order ToDto maps them.
            return new AngularVelocityObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), (ElleVo.NavViewCore.Observations.ReferenceFrame)value.ReferenceFrame, value.X.ToAngularVelocityFromProtobufValue(), value.Y.ToAngularVelocityFromProtobufValue(), value.Z.ToAngularVelocityFromProtobufValue(), value.XStdDev.ToAngularVelocityFromProtobufValue(), value.YStdDev.ToAngularVelocityFromProtobufValue(), value.ZStdDev.ToAngularVelocityFromProtobufValue());
        }

        public static AngularAcceleration ToDto(this AngularAccelerationObservation value)
        {
            // Uses the same axis mapping as AngularVelocity: X pitch, Y roll, Z heading.
            return new AngularAcceleration
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), ReferenceFrame = (ReferenceFrame)value.ReferenceFrame, X = value.PitchAcceleration.ToProtobufValue(),
                       Y = value.RollAcceleration.ToProtobufValue(), Z = value.HeadingAcceleration.ToProtobufValue(), XStdDev = value.PitchAccelerationSigma.ToProtobufValue(), YStdDev = value.RollAccelerationSigma.ToProtobufValue(), ZStdDev = value.HeadingAccelerationSigma.ToProtobufValue()
                   };
        }

        public static AngularAccelerationObservation FromDto(this AngularAcceleration value)
        {
            // Same positional order as the angular velocity converter, through the
            // angular-acceleration helper.
            return new AngularAccelerationObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), (ElleVo.NavViewCore.Observations.ReferenceFrame)value.ReferenceFrame, value.X.ToAngularAccelerationFromProtobufValue(), value.Y.ToAngularAccelerationFromProtobufValue(), value.Z.ToAngularAccelerationFromProtobufValue(), value.XStdDev.ToAngularAccelerationFromProtobufValue(), value.YStdDev.ToAngularAccelerationFromProtobufValue(), value.ZStdDev.ToAngularAccelerationFromProtobufValue());
        }

        public static LeverArm ToDto(this LeverArmObservation value)
        {
            // The X, Y and Z offsets are always written. The three sigmas go through
            // ToNullableProtobufValue, called as an ordinary static method, into AccuracyX,
            // AccuracyY and AccuracyZ.
            return new LeverArm
                   {
                       PosixTime = Timestamp.FromDateTime(value.UtcTime), X = value.X.ToProtobufValue(), Y = value.Y.ToProtobufValue(),
                       Z = value.Z.ToProtobufValue(), AccuracyX = PrimitiveExtensions.ToNullableProtobufValue(value.XSigma),
                       AccuracyY = PrimitiveExtensions.ToNullableProtobufValue(value.YSigma),
                       AccuracyZ = PrimitiveExtensions.ToNullableProtobufValue(value.ZSigma)
                   };
        }

        public static LeverArmObservation FromDto(this LeverArm value)
        {
            // The accuracies come back through ToNullableLengthFromProtobufValue, so they stay
            // nullable in the observation while the offsets use the plain length helper.
            return new LeverArmObservation(
                                           TimeController.SystemFromUtc(value.PosixTime.ToDateTime()),
                                           value.X.ToLengthFromProtobufValue(),
                                           value.Y.ToLengthFromProtobufValue(),
                                           value.Z.ToLengthFromProtobufValue(),
                                           value.AccuracyX.ToNullableLengthFromProtobufValue(),
                                           value.AccuracyY.ToNullableLengthFromProtobufValue(),
                                           value.AccuracyZ.ToNullableLengthFromProtobufValue());
        }

        public static DensityObservation FromDto(this Density value)
        {
            // Density value and sigma use the density helper.
            return new DensityObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToDensityFromProtobufValue(), value.StdDev.ToDensityFromProtobufValue());
        }

        public static Density ToDto(this DensityObservation value)
        {
            return new Density {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Density.ToProtobufValue(), StdDev = value.SigmaDensity.ToProtobufValue()};
        }

        public static StringObservation FromDto(this StringValue value)
        {
            // The string is passed through unchanged.
            return new StringObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value);
        }

        public static StringValue ToDto(this StringObservation value)
        {
            return new StringValue {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Value};
        }

        public static TimeSpanObservation FromDto(this TimeSpanValue value)
        {
            // The payload is a time span converted by its own helper, separate from the PosixTime
            // stamp.
            return new TimeSpanObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Value.ToTimeSpanFromProtobufValue());
        }

        public static TimeSpanValue ToDto(this TimeSpanObservation value)
        {
            return new TimeSpanValue {PosixTime = Timestamp.FromDateTime(value.UtcTime), Value = value.Value.ToProtobufValue()};
        }

        public static DistanceAngleObservation FromDto(this DistanceAngle value)
        {
            // A length paired with an angle, with no standard deviations.
            return new DistanceAngleObservation(TimeController.SystemFromUtc(value.PosixTime.ToDateTime()), value.Distance.ToLengthFromProtobufValue(), value.Angle.ToAngleFromProtobufValue());
        }

        public static DistanceAngle ToDto(this DistanceAngleObservation value)
        {
            return new DistanceAngle {PosixTime = Timestamp.FromDateTime(value.UtcTime), Distance = value.Distance.ToProtobufValue(), Angle = value.Angle.ToProtobufValue()};
        }

        public static Translation ToDto(this ElleVo.NavViewCore.Observations.Translation value)
        {
            // Return null if value is null or Zero
            if (value == null || value == ElleVo.NavViewCore.Observations.Translation.Zero)
            {
                // An absent message therefore stands for Zero. FromDto below turns null back into
                // Zero, so a Zero translation survives a round trip without being serialized.
                return null;
            }

            // The components are copied as raw numbers with no unit helper.
            return new Translation {X = value.X, Y = value.Y, Z = value.Z};
        }

        public static ElleVo.NavViewCore.Observations.Translation FromDto(this Translation value)
        {
            if (value == null)
            {
                // Return Zero if value is null
                return ElleVo.NavViewCore.Observations.Translation.Zero;
            }

            // The message components go straight into the domain constructor in X, Y, Z order.
            return new ElleVo.NavViewCore.Observations.Translation(value.X, value.Y, value.Z);
        }

        public static Quaternion ToDto(this ElleVo.NavViewCore.Observations.Quaternion value)
        {
            // Return null if value is null or Identity
            if (value == null || value == ElleVo.NavViewCore.Observations.Quaternion.Identity)
            {
                // Identity is sent as no message and restored by FromDto, so it round-trips while
                // taking no space.
                return null;
            }

            // Component order is W, X, Y, Z on both sides.
            return new Quaternion {W = value.W, X = value.X, Y = value.Y, Z = value.Z};
        }

        public static ElleVo.NavViewCore.Observations.Quaternion FromDto(this Quaternion value)
        {
            if (value == null)
            {
                // Return Identity if value is null
                return ElleVo.NavViewCore.Observations.Quaternion.Identity;
            }

            // The components are copied without normalisation, in W, X, Y, Z order.
            return new ElleVo.NavViewCore.Observations.Quaternion(value.W, value.X, value.Y, value.Z);
        }

        public static RigidBodyTransform ToDto(this ElleVo.NavViewCore.Observations.RigidBodyTransform value)
        {
            // Return null if value is null or if its rotation is Identity and its translation is Zero
            if (value == null || value.Rotation == ElleVo.NavViewCore.Observations.Quaternion.Identity && value.Translation == ElleVo.NavViewCore.Observations.Translation.Zero)
            {
                // Because && binds tighter than ||, this reads as value == null || (rotation is
                // Identity && translation is Zero). A transform with identity rotation but
                // translation (1, 0, 0) therefore still produces a message.
                return null;
            }

            // Each part goes through its own ToDto, which can return null by itself. With rotation
            // Identity and translation (1, 0, 0), Rotation stays unset and only Translation is
            // written.
            return new RigidBodyTransform {Translation = value.Translation.ToDto(), Rotation = value.Rotation.ToDto()};
        }

        public static ElleVo.NavViewCore.Observations.RigidBodyTransform FromDto(this RigidBodyTransform value)
        {
            if (value == null)
            {
                // Return None if value is null
                return ElleVo.NavViewCore.Observations.RigidBodyTransform.None;
            }

            // Rotation.FromDto and Translation.FromDto are extension methods, so they run even
            // when a message field is null and then yield Identity or Zero. The domain constructor
            // takes rotation first, then translation.
            return new ElleVo.NavViewCore.Observations.RigidBodyTransform(value.Rotation.FromDto(), value.Translation.FromDto());
        }

        /// <summary>
        /// Unlike the other converters, the imaging times are converted from system time to UTC
        /// with TimeController.UtcFromSystem before they are wrapped in a Timestamp.
        /// </summary>
        public static Imaging ToDto(this ImagingObservation value)
        {
            var result = new Imaging
                         {
                             AcquisitionStartTime = Timestamp.FromDateTime(TimeController.UtcFromSystem(value.AcquisitionStartTime)),
                             AcquisitionEndTime = Timestamp.FromDateTime(TimeController.UtcFromSystem(value.AcquisitionEndTime)),
                             RigidBodyTransform = value.RigidBodyTransform.ToDto(),
                         };

            // Only the lists of the active coordinate system are written, so any data the
            // observation holds for the other system is left out of the message.
            switch (value.CoordinateSystem)
            {
                case ElleVo.NavViewCore.Observations.CoordinateSystem.Cartesian:
                    // Repeated fields in generated protobuf code are collections that AddRange
                    // appends to, starting empty. A null domain list is skipped and leaves its
                    // field empty.
                    if (value.CartesianX != null)
                    {
                        // Each double is narrowed to float, which keeps about seven significant
                        // digits; for example 1234.56789 is stored as 1234.567871….
                        result.CartesianX.AddRange(value.CartesianX.Select(i => (float) i));
                    }

                    if (value.CartesianY != null)
                    {
                        result.CartesianY.AddRange(value.CartesianY.Select(i => (float) i));
                    }

                    if (value.CartesianZ != null)
                    {
                        result.CartesianZ.AddRange(value.CartesianZ.Select(i => (float) i));
                    }

                    break;
                // The spherical layout is a range list, azimuths as either start and step or an
                // explicit list, and an elevation list.
                case ElleVo.NavViewCore.Observations.CoordinateSystem.Spherical:
                    if (value.SphericalRange != null)
                    {
                        result.SphericalRange.AddRange(value.SphericalRange.Select(i => (float) i));
                    }

                    // A start/step pair takes priority over an explicit azimuth list. When both
                    // nullable values are present, the list is not written even if it exists.
                    if (value.SphericalAzimuthStart.HasValue && value.SphericalAzimuthStep.HasValue)
                    {
                        result.SphericalAzimuthStart = value.SphericalAzimuthStart.Value;
                        result.SphericalAzimuthStep = value.SphericalAzimuthStep.Value;
                    }
                    else if (value.SphericalAzimuth != null)
                    {
                        // The explicit azimuth list is used only when start or step is missing.
                        result.SphericalAzimuth.AddRange(value.SphericalAzimuth.Select(i => (float) i));
                    }

                    if (value.SphericalElevation != null)
                    {
                        result.SphericalElevation.AddRange(value.SphericalElevation.Select(i => (float) i));
                    }

                    break;
                default:
                    // Any other coordinate-system value throws, so such an observation cannot be
                    // serialized.
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        public static ImagingObservation FromDto(this Imaging value)
        {
            // The start time goes through the constructor and the end time through the
            // initializer, both converted from UTC to system time.
            var result = new ImagingObservation(TimeController.SystemFromUtc(value.AcquisitionStartTime.ToDateTime()))
                         {
                             AcquisitionEndTime = TimeController.SystemFromUtc(value.AcquisitionEndTime.ToDateTime()),
                             RigidBodyTransform = value.RigidBodyTransform.FromDto(),
                         };

            // A list is assigned only when the message has at least one element, so an empty
            // repeated field leaves the observation's list as it was. The coordinate-system test
            // below relies on this.
            if (value.CartesianX.Count > 0)
            {
                // Widening float to double is exact, but the digits lost when narrowing on the way
                // out are not recovered.
                result.CartesianX = value.CartesianX.Select(i => (double) i).ToList();
            }

            if (value.CartesianY.Count > 0)
            {
                result.CartesianY = value.CartesianY.Select(i => (double) i).ToList();
            }

            if (value.CartesianZ.Count > 0)
            {
                result.CartesianZ = value.CartesianZ.Select(i => (double) i).ToList();
            }

            if (value.SphericalRange.Count > 0)
            {
                result.SphericalRange = value.SphericalRange.Select(i => (double) i).ToList();
            }

            // Start and step are taken together only when both are present; otherwise the explicit
            // azimuth list, if any, is used.
            if (value.SphericalAzimuthStart.HasValue() && value.SphericalAzimuthStep.HasValue())
            {
                result.SphericalAzimuthStart = value.SphericalAzimuthStart;
                result.SphericalAzimuthStep = value.SphericalAzimuthStep;
            }
            else if (value.SphericalAzimuth.Count > 0)
            {
                result.SphericalAzimuth = value.SphericalAzimuth.Select(i => (double) i).ToList();
            }

            if (value.SphericalElevation.Count > 0)
            {
                result.SphericalElevation = value.SphericalElevation.Select(i => (double) i).ToList();
            }

            // The coordinate system is not in the message, so it is inferred here: any Cartesian
            // list that is non-null at this point selects Cartesian. Everything else, including a
            // message with no coordinate data at all, selects Spherical, so a Cartesian
            // observation whose three lists were empty comes back as Spherical.
            if (result.CartesianX != null || result.CartesianY != null || result.CartesianZ != null)
            {
                result.CoordinateSystem = ElleVo.NavViewCore.Observations.CoordinateSystem.Cartesian;
            }
            else
            {
                result.CoordinateSystem = ElleVo.NavViewCore.Observations.CoordinateSystem.Spherical;
            }

            return result;
        }

        /// <summary>
        /// Switches on the oneof DataCase and forwards to the per-type FromDto. Each result is
        /// returned through its Observation base type.
        /// </summary>
        public static Observation FromDto(this ObservationDto item)
        {
            switch (item.DataCase)
            {
                case ObservationDto.DataOneofCase.Geographic2DObs:
                    return item.Geographic2DObs.FromDto();
                case ObservationDto.DataOneofCase.ElevationObs:
                    return item.ElevationObs.FromDto();
                case ObservationDto.DataOneofCase.HeadingObs:
                    return item.HeadingObs.FromDto();
                case ObservationDto.DataOneofCase.PitchRollObs:
                    return item.PitchRollObs.FromDto();
                case ObservationDto.DataOneofCase.VelocityHorizontalObs:
                    return item.VelocityHorizontalObs.FromDto();
                case ObservationDto.DataOneofCase.VelocityVerticalObs:
                    return item.VelocityVerticalObs.FromDto();
                case ObservationDto.DataOneofCase.SurgeSwayObs:
                    return item.SurgeSwayObs.FromDto();
                case ObservationDto.DataOneofCase.HeaveObs:
                    return item.HeaveObs.FromDto();
                case ObservationDto.DataOneofCase.ForceObs:
                    return item.ForceObs.FromDto();
                case ObservationDto.DataOneofCase.OnePpsObs:
                    return item.OnePpsObs.FromDto();
                case ObservationDto.DataOneofCase.DistanceObs:
                    return item.DistanceObs.FromDto();
                case ObservationDto.DataOneofCase.AngleObs:
                    return item.AngleObs.FromDto();
                case ObservationDto.DataOneofCase.PressureObs:
                    return item.PressureObs.FromDto();
                case ObservationDto.DataOneofCase.YawObs:
                    return item.YawObs.FromDto();
                case ObservationDto.DataOneofCase.TemperatureObs:
                    return item.TemperatureObs.FromDto();
                case ObservationDto.DataOneofCase.IntegerObs:
                    return item.IntegerObs.FromDto();
                case ObservationDto.DataOneofCase.DoubleObs:
                    return item.DoubleObs.FromDto();
                case ObservationDto.DataOneofCase.UsblObs:
                    return item.UsblObs.FromDto();
                case ObservationDto.DataOneofCase.TotalStationObs:
                    return item.TotalStationObs.FromDto();
                case ObservationDto.DataOneofCase.SpeedObs:
                    return item.SpeedObs.FromDto();
                case ObservationDto.DataOneofCase.ConductivityObs:
                    return item.ConductivityObs.FromDto();
                case ObservationDto.DataOneofCase.RelativePositionObs:
                    return item.RelativePositionObs.FromDto();
                case ObservationDto.DataOneofCase.TorqueObs:
                    return item.TorqueObs.FromDto();
                case ObservationDto.DataOneofCase.BooleanObs:
                    return item.BooleanObs.FromDto();
                case ObservationDto.DataOneofCase.LinearVelocityObs:
                    return item.LinearVelocityObs.FromDto();
                case ObservationDto.DataOneofCase.LinearAccelerationObs:
                    return item.LinearAccelerationObs.FromDto();
                case ObservationDto.DataOneofCase.AngularVelocityObs:
                    return item.AngularVelocityObs.FromDto();
                case ObservationDto.DataOneofCase.AngularAccelerationObs:
                    return item.AngularAccelerationObs.FromDto();
                case ObservationDto.DataOneofCase.LeverArmObs:
                    return item.LeverArmObs.FromDto();
                case ObservationDto.DataOneofCase.DensityObs:
                    return item.DensityObs.FromDto();
                case ObservationDto.DataOneofCase.StringObs:
                    return item.StringObs.FromDto();
                case ObservationDto.DataOneofCase.TimeSpanObs:
                    return item.TimeSpanObs.FromDto();
                case ObservationDto.DataOneofCase.DistanceAngleObs:
                    return item.DistanceAngleObs.FromDto();
                // Any case not listed, including an unset oneof, returns null instead of throwing,
                // so callers have to expect a null result.
                default:
                    return null;
            }
        }
    }
}
