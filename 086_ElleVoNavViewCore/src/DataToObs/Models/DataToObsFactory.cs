/*
 * Maps observation classes to display labels and builds a default field-to-property mapping
 * (DataToObsConfig) for a requested observation type. A caller can go from an ElleVo field type to
 * an observation type with GetObservationTypeFromFieldType, then pass that type to CreateForType
 * to get its config. Both methods return null when nothing matches, so every step of that chain
 * must check for null. The class holds no state: each call builds new objects, so configs returned
 * to different callers share no instances of their own.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.NavViewCore.DataToObs.Models;

/// <summary>
/// A class for creating DataToObsConfig objects based upon the observation types registered with the navigation view.
/// It also contains a list of human-readable names for observation types, and facilities for converting ElleVo
/// internal field types to observations.
/// </summary>
public static class DataToObsFactory
{
    /// <summary>
    /// This is an expression-bodied property, not a field, so every read builds a brand-new list of
    /// new ObsTypeReference pairs. A caller may sort or edit its copy without changing what the
    /// next caller gets. Entries stay in the order written because nothing here sorts them. Every
    /// type in this list has a branch in CreateForType except RawDataObservation. For that type
    /// CreateForType returns null, so code that offers these labels and then builds a config must
    /// handle a null result.
    /// </summary>
    public static List<ObsTypeReference> ObservationTypesToFriendlyNames => new List<ObsTypeReference>
    {
        new ObsTypeReference(typeof(OnePpsObservation), "One PPS"),
        new ObsTypeReference(typeof(ElevationObservation), "Elevation"),
        new ObsTypeReference(typeof(PressureObservation), "Pressure"),
        new ObsTypeReference(typeof(DensityObservation), "Density"),
        new ObsTypeReference(typeof(HeadingObservation), "Heading"),
        new ObsTypeReference(typeof(PitchRollObservation), "Pitch Roll"),
        new ObsTypeReference(typeof(HeaveObservation), "Heave"),
        new ObsTypeReference(typeof(SurgeSwayObservation), "Surge Sway"),
        new ObsTypeReference(typeof(YawObservation), "Yaw"),
        new ObsTypeReference(typeof(Geographic2DObservation), "Geographic 2D"),
        new ObsTypeReference(typeof(UsblObservation), "USBL"),
        new ObsTypeReference(typeof(RelativePositionObservation), "Relative Position"),
        new ObsTypeReference(typeof(TotalStationObservation), "Total Station"),
        new ObsTypeReference(typeof(VelocityVerticalObservation), "Vertical Velocity"),
        new ObsTypeReference(typeof(SpeedObservation), "Speed"),
        new ObsTypeReference(typeof(VelocityHorizontalObservation), "Horizontal Velocity"),
        new ObsTypeReference(typeof(TwoWayTravelTimeObservation), "Two-Way Travel Time"),
        new ObsTypeReference(typeof(PointTrackObservation), "Point Track"),
        new ObsTypeReference(typeof(DistanceObservation), "Distance"),
        new ObsTypeReference(typeof(ForceObservation), "Force"),
        new ObsTypeReference(typeof(TorqueObservation), "Torque"),
        new ObsTypeReference(typeof(ConductivityObservation), "Conductivity"),
        new ObsTypeReference(typeof(TemperatureObservation), "Temperature"),
        new ObsTypeReference(typeof(AngleObservation), "Angle"),
        new ObsTypeReference(typeof(IntegerObservation), "Integer"),
        new ObsTypeReference(typeof(DoubleObservation), "Double"),
        new ObsTypeReference(typeof(BooleanObservation), "Boolean"),
        new ObsTypeReference(typeof(StringObservation), "String"),
        new ObsTypeReference(typeof(RawDataObservation), "Raw Data"),
        new ObsTypeReference(typeof(LinearVelocityObservation), "Linear Velocity"),
        new ObsTypeReference(typeof(LinearAccelerationObservation), "Linear Acceleration"),
        new ObsTypeReference(typeof(AngularVelocityObservation), "Angular Velocity"),
        new ObsTypeReference(typeof(AngularAccelerationObservation), "Angular Acceleration"),
        new ObsTypeReference(typeof(LeverArmObservation), "Lever Arm"),
        new ObsTypeReference(typeof(TimeSpanObservation), "Time Span"),
        new ObsTypeReference(typeof(DateTimeObservation), "Date Time"),
        new ObsTypeReference(typeof(DistanceAngleObservation), "Distance Angle"),
    };

    /// <summary>
    /// Gets the appropriate observation type from a ElleVo.Common.FieldType object.
    /// </summary>
    public static Type GetObservationTypeFromFieldType(FieldType fieldType) =>
        fieldType switch
        {
            Common.FieldType.Time => typeof(TimeSpanObservation),
            Common.FieldType.TimeTag or Common.FieldType.TelegramTag => typeof(DateTimeObservation),
            Common.FieldType.DeltaDistance
                or Common.FieldType.SlantRange
                or Common.FieldType.StationDistance => typeof(DistanceObservation),
            Common.FieldType.Pressure => typeof(PressureObservation),
            Common.FieldType.Depth => typeof(ElevationObservation),
            Common.FieldType.Speed or Common.FieldType.GPSSpeed => typeof(SpeedObservation),
            Common.FieldType.Angle => typeof(AngleObservation),
            Common.FieldType.Force => typeof(ForceObservation),
            Common.FieldType.Z => typeof(ElevationObservation),
            Common.FieldType.String or Common.FieldType.Code or Common.FieldType.WaterType
                or Common.FieldType.Message => typeof(StringObservation),
            Common.FieldType.Pitch => typeof(PitchRollObservation),
            Common.FieldType.Roll => typeof(PitchRollObservation),
            Common.FieldType.Heading => typeof(HeadingObservation),
            Common.FieldType.Latitude => typeof(Geographic2DObservation),
            Common.FieldType.Longitude => typeof(Geographic2DObservation),
            Common.FieldType.Boolean => typeof(BooleanObservation),
            Common.FieldType.TimeSpan => typeof(TimeSpanObservation),
            Common.FieldType.Acceleration => typeof(LinearAccelerationObservation),
            Common.FieldType.YawAcceleration => typeof(AngularAccelerationObservation),
            Common.FieldType.YawVelocity => typeof(AngularVelocityObservation),
            Common.FieldType.Velocity => typeof(LinearVelocityObservation),
            Common.FieldType.Heave => typeof(HeaveObservation),
            Common.FieldType.Density => typeof(DensityObservation),
            Common.FieldType.Conductivity => typeof(ConductivityObservation),
            Common.FieldType.Temperature => typeof(TemperatureObservation),
            Common.FieldType.Double => typeof(DoubleObservation),
            Common.FieldType.NorthVelocity => typeof(DoubleObservation),
            Common.FieldType.Integer => typeof(IntegerObservation),
            Common.FieldType.NorthingOffset 
                or Common.FieldType.EastingOffset => typeof(DistanceObservation),
            Common.FieldType.Torque => typeof(TorqueObservation),
            Common.FieldType.FrameOfReference => typeof(CompoundObservation),
            _ => null
        };


    /// <summary>
    /// Creates and initializes a DataToObsConfig instance capable of processing data into a particular time of
    /// observation.
    /// </summary>
    public static DataToObsConfig CreateForType(Type type, string name)
    {
        // Each branch compares the requested Type to one observation type with ==, which matches
        // only that exact type. A subclass of a listed observation matches no branch and falls
        // through to the final null. A null type also matches nothing and returns null without
        // throwing. Every branch copies type and name into the config unchanged, and the name is
        // not checked. The Properties entries use nameof, so renaming an observation property
        // updates the mapping at compile time. One PPS gets a single TimeTag entry marked Constant
        // with DateTime.MinValue, so nothing is read from a field by default.
        if (type == typeof(OnePpsObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<DateTime> { FieldType = Common.FieldType.TimeTag, PropertyName = nameof(OnePpsObservation.PpsUtcTime), SourceType = ObsPropertyMapSourceType.Constant, ConstantValue = DateTime.MinValue }]
            };
        else if (type == typeof(ElevationObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, PropertyName = nameof(ElevationObservation.Elevation), ConstantValue = Length.Empty },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, PropertyName = nameof(ElevationObservation.SigmaElevation), ConstantValue = Length.Empty, SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        else if (type == typeof(PressureObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Pressure> { FieldType = Common.FieldType.Pressure, PropertyName = nameof(PressureObservation.Pressure), ConstantValue = Pressure.Zero },
                    new ObsPropertyMapConfig<Pressure> { FieldType = Common.FieldType.Pressure, PropertyName = nameof(PressureObservation.SigmaPressure), ConstantValue = Pressure.Zero, SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        else if (type == typeof(DensityObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<Density> { FieldType = Common.FieldType.Density, ConstantValue = Density.Zero, PropertyName = nameof(DensityObservation.Density) }, new ObsPropertyMapConfig<Density> { FieldType = Common.FieldType.Density, ConstantValue = Density.Zero, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(DensityObservation.SigmaDensity) }]
            };
        else if (type == typeof(HeadingObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, PropertyName = nameof(HeadingObservation.Heading), ConstantValue = Angle.Empty }, new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(HeadingObservation.SigmaHeading) }]
            };
        else if (type == typeof(PitchRollObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(PitchRollObservation.Pitch) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(PitchRollObservation.Roll) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(PitchRollObservation.SigmaPitch) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(PitchRollObservation.SigmaRoll) }
                ]
            };
        else if (type == typeof(HeaveObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(HeaveObservation.Heave) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(HeaveObservation.SigmaHeave) }
                ]
            };
        else if (type == typeof(SurgeSwayObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(SurgeSwayObservation.Surge) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(SurgeSwayObservation.Sway) }
                ]
            };
        else if (type == typeof(YawObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(YawObservation.Yaw) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(YawObservation.SigmaYaw) }
                ]
            };
        else if (type == typeof(Geographic2DObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Latitude> { FieldType = Common.FieldType.Latitude, PropertyName = nameof(Geographic2DObservation.Latitude), ConstantValue = Latitude.Empty },
                    new ObsPropertyMapConfig<Longitude> { FieldType = Common.FieldType.Longitude, PropertyName = nameof(Geographic2DObservation.Longitude), ConstantValue = Longitude.Empty },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(Geographic2DObservation.SigmaLatitude) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(Geographic2DObservation.SigmaLongitude) },
                    new ObsPropertyMapConfig<int> { FieldType = Common.FieldType.Integer, PropertyName = nameof(Geographic2DObservation.CrsCode), ConstantValue = 0 }
                ]
            };
        else if (type == typeof(UsblObservation))
        {
            // The Code entry is marked Constant with an empty string, so by default a USBL fix
            // carries no code read from data. X, Y, Z and Accuracy are all Length values bound to
            // SlantRange, and none of them sets SourceType. Accuracy therefore starts out
            // configured like the three coordinate values, not like the Sigma entries in other
            // branches, which are marked Constant. The Properties order is code, then X, Y, Z,
            // then accuracy. Code that shows or edits these entries by position sees that order.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<string> { FieldType = Common.FieldType.Code, PropertyName = nameof(UsblObservation.Code), ConstantValue = string.Empty, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(UsblObservation.XValue) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(UsblObservation.YValue) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(UsblObservation.ZValue) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(UsblObservation.Accuracy) }
                ]
            };
        }
        else if (type == typeof(RelativePositionObservation))
        {
            // Relative position has only the three Length coordinates, each bound to SlantRange
            // with Length.Empty as its constant. It has no sigma or code entry, and none of the
            // three sets SourceType. That means every entry uses whatever default source
            // ObsPropertyMapConfig gives, not the Constant source used for the accuracy entries
            // elsewhere in this method.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(RelativePositionObservation.XValue) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(RelativePositionObservation.YValue) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(RelativePositionObservation.ZValue) }
                ]
            };
        }
        else if (type == typeof(TotalStationObservation))
        {
            // Entries come in value-and-accuracy pairs: slope distance (Length), vertical angle
            // and horizontal angle (Angle). Each accuracy entry uses the same field type as its
            // value but is marked Constant. So a default total station reads three measured values
            // and takes fixed accuracies. Code is also a Constant empty string, as in the USBL
            // branch. The list has seven entries, in the order shown.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<string> { FieldType = Common.FieldType.Code, PropertyName = nameof(TotalStationObservation.Code), ConstantValue = string.Empty, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(TotalStationObservation.SlopeDistance) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(TotalStationObservation.SlopeDistanceAccuracy), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(TotalStationObservation.VerticalAngle) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(TotalStationObservation.VerticalAngleAccuracy), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(TotalStationObservation.HorizontalAngle) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(TotalStationObservation.HorizontalAngleAccuracy), SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        }
        else if (type == typeof(VelocityVerticalObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(VelocityVerticalObservation.VelocityZ) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(VelocityVerticalObservation.SigmaVelocityZ) }
                ]
            };
        else if (type == typeof(SpeedObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(SpeedObservation.Speed) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(SpeedObservation.SigmaSpeed) }
                ]
            };
        else if (type == typeof(VelocityHorizontalObservation))
            return new()
            {
                ObservationType =  type,
                Name  = name,
                Properties =
                [
                    new ObsPropertyMapConfig<ReferenceFrame> { FieldType = Common.FieldType.String, PropertyName = nameof(VelocityHorizontalObservation.ReferenceFrame), ConstantValue = ReferenceFrame.Body, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(VelocityHorizontalObservation.VelocityX) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(VelocityHorizontalObservation.VelocityY) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(VelocityHorizontalObservation.SigmaVelocityX), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(VelocityHorizontalObservation.SigmaVelocityY), SourceType = ObsPropertyMapSourceType.Constant },
                ]
            };
        else if (type == typeof(TwoWayTravelTimeObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<TimeSpan> { FieldType = Common.FieldType.TimeSpan, PropertyName = nameof(TwoWayTravelTimeObservation.TravelTime), ConstantValue = TimeSpan.MinValue },
                    new ObsPropertyMapConfig<TimeSpan> { FieldType = Common.FieldType.TimeSpan, PropertyName = nameof(TwoWayTravelTimeObservation.TurnAroundTime), ConstantValue = TimeSpan.MinValue }
                ]
            };
        else if (type == typeof(PointTrackObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(PointTrackObservation.Range) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(PointTrackObservation.Bearing) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(PointTrackObservation.DeltaNorth) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(PointTrackObservation.DeltaEast) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(PointTrackObservation.DeltaElevation) }
                ]
            };
        else if (type == typeof(DistanceObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(DistanceObservation.Distance) },
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(DistanceObservation.SigmaDistance), SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        else if (type == typeof(ForceObservation))
        {
            // Force sets a different default for the value and for its sigma. The measured Force
            // starts at Force.Zero, while SigmaForce is a Constant entry holding Force.Invalid,
            // not zero. The Torque, Conductivity, Temperature and Angle branches below use the
            // same split: Zero (Empty for angles) for the value and Invalid for the fixed sigma.
            // The Integer, Double and Boolean branches set only FieldType and PropertyName, so
            // their ConstantValue is whatever ObsPropertyMapConfig gives by default. The String
            // branch binds Value to the Code field type with an empty-string constant.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Force> { FieldType = Common.FieldType.Force, PropertyName = nameof(ForceObservation.Force), ConstantValue = Force.Zero },
                    new ObsPropertyMapConfig<Force> { FieldType = Common.FieldType.Force, PropertyName = nameof(ForceObservation.SigmaForce), ConstantValue = Force.Invalid, SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        }
        else if (type == typeof(TorqueObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Torque> { FieldType = Common.FieldType.Torque, PropertyName = nameof(TorqueObservation.Torque), ConstantValue = Torque.Zero },
                    new ObsPropertyMapConfig<Torque> { FieldType = Common.FieldType.Torque, PropertyName = nameof(TorqueObservation.SigmaTorque), ConstantValue = Torque.Invalid, SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        else if (type == typeof(ConductivityObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Conductivity> { FieldType = Common.FieldType.Conductivity, PropertyName = nameof(ConductivityObservation.Conductivity), ConstantValue = Conductivity.Zero },
                    new ObsPropertyMapConfig<Conductivity> { FieldType = Common.FieldType.Conductivity, ConstantValue = Conductivity.Invalid, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(ConductivityObservation.SigmaConductivity) }
                ]
            };
        else if (type == typeof(TemperatureObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Temperature> { FieldType = Common.FieldType.Temperature, ConstantValue = Temperature.Zero, PropertyName = nameof(TemperatureObservation.Temperature) },
                    new ObsPropertyMapConfig<Temperature> { FieldType = Common.FieldType.Temperature, PropertyName = nameof(TemperatureObservation.SigmaTemperature), ConstantValue = Temperature.Invalid, SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        else if (type == typeof(AngleObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(AngleObservation.Angle) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Invalid, PropertyName = nameof(AngleObservation.SigmaAngle), SourceType = ObsPropertyMapSourceType.Constant }
                ]
            };
        else if (type == typeof(IntegerObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<int> { FieldType = Common.FieldType.Integer, PropertyName = nameof(IntegerObservation.Value) }]
            };
        else if (type == typeof(DoubleObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<double> { FieldType = Common.FieldType.Double, PropertyName = nameof(DoubleObservation.Value) }]
            };
        else if (type == typeof(BooleanObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<bool> { FieldType = Common.FieldType.Boolean, PropertyName = nameof(BooleanObservation.Value) }]
            };
        else if (type == typeof(StringObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<string> { FieldType = Common.FieldType.Code, PropertyName = nameof(StringObservation.Value), ConstantValue = string.Empty }]
            };
        else if (type == typeof(LinearVelocityObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<BodyCoordinateSystem> { FieldType = Common.FieldType.FrameOfReference, PropertyName = nameof(LinearVelocityObservation.ReferenceFrame), ConstantValue = BodyCoordinateSystem.RFU },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(LinearVelocityObservation.XVelocity) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(LinearVelocityObservation.YVelocity) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Zero, PropertyName = nameof(LinearVelocityObservation.ZVelocity) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Invalid, SourceType = ObsPropertyMapSourceType.Constant, PropertyName = nameof(LinearVelocityObservation.XVelocitySigma) },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Invalid, PropertyName = nameof(LinearVelocityObservation.YVelocitySigma), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Speed> { FieldType = Common.FieldType.Speed, ConstantValue = Speed.Invalid, PropertyName = nameof(LinearVelocityObservation.ZVelocitySigma), SourceType = ObsPropertyMapSourceType.Constant },
                ]
            };
        else if (type == typeof(LinearAccelerationObservation))
        {
            // The first entry binds ReferenceFrame to FrameOfReference with
            // BodyCoordinateSystem.RFU as its constant, but it does not set SourceType. The X, Y
            // and Z accelerations use three separate field types, Acceleration, Acceleration2 and
            // Acceleration3, so each axis can bind to its own field. Each sigma reuses its axis's
            // field type, is marked Constant, and holds LinearAcceleration.Invalid. In
            // GetObservationTypeFromFieldType only Acceleration maps to this observation;
            // Acceleration2 and Acceleration3 return null there.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<BodyCoordinateSystem> { FieldType = Common.FieldType.FrameOfReference, PropertyName = nameof(LinearAccelerationObservation.ReferenceFrame), ConstantValue = BodyCoordinateSystem.RFU },
                    new ObsPropertyMapConfig<LinearAcceleration> { FieldType = Common.FieldType.Acceleration, PropertyName = nameof(LinearAccelerationObservation.XAcceleration), ConstantValue = LinearAcceleration.Zero },
                    new ObsPropertyMapConfig<LinearAcceleration> { FieldType = Common.FieldType.Acceleration2, PropertyName = nameof(LinearAccelerationObservation.YAcceleration), ConstantValue = LinearAcceleration.Zero },
                    new ObsPropertyMapConfig<LinearAcceleration> { FieldType = Common.FieldType.Acceleration3, PropertyName = nameof(LinearAccelerationObservation.ZAcceleration), ConstantValue = LinearAcceleration.Zero },
                    new ObsPropertyMapConfig<LinearAcceleration> { FieldType = Common.FieldType.Acceleration, PropertyName = nameof(LinearAccelerationObservation.XAccelerationSigma), ConstantValue = LinearAcceleration.Invalid, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<LinearAcceleration> { FieldType = Common.FieldType.Acceleration2, PropertyName = nameof(LinearAccelerationObservation.YAccelerationSigma), ConstantValue = LinearAcceleration.Invalid, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<LinearAcceleration> { FieldType = Common.FieldType.Acceleration3, PropertyName = nameof(LinearAccelerationObservation.ZAccelerationSigma), ConstantValue = LinearAcceleration.Invalid, SourceType = ObsPropertyMapSourceType.Constant },
                ]
            };
        }
        else if (type == typeof(AngularVelocityObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<BodyCoordinateSystem> { FieldType = Common.FieldType.FrameOfReference, PropertyName = nameof(AngularVelocityObservation.ReferenceFrame), ConstantValue = BodyCoordinateSystem.RFU },
                    new ObsPropertyMapConfig<AngularVelocity> { FieldType = Common.FieldType.YawVelocity, PropertyName = nameof(AngularVelocityObservation.PitchVelocity) },
                    new ObsPropertyMapConfig<AngularVelocity> { FieldType = Common.FieldType.RollVelocity, PropertyName = nameof(AngularVelocityObservation.RollVelocity) },
                    new ObsPropertyMapConfig<AngularVelocity> { FieldType = Common.FieldType.HeadingVelocity, PropertyName = nameof(AngularVelocityObservation.HeadingVelocity) },
                    new ObsPropertyMapConfig<AngularVelocity> { FieldType = Common.FieldType.YawVelocity, PropertyName = nameof(AngularVelocityObservation.PitchVelocitySigma), ConstantValue = AngularVelocity.Invalid, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<AngularVelocity> { FieldType = Common.FieldType.RollVelocity, PropertyName = nameof(AngularVelocityObservation.RollVelocitySigma), ConstantValue = AngularVelocity.Invalid, SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<AngularVelocity> { FieldType = Common.FieldType.HeadingVelocity, PropertyName = nameof(AngularVelocityObservation.HeadingVelocitySigma), ConstantValue = AngularVelocity.Invalid, SourceType = ObsPropertyMapSourceType.Constant },
                ]
            };
        else if (type == typeof(AngularAccelerationObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<BodyCoordinateSystem> { FieldType = Common.FieldType.FrameOfReference, PropertyName = nameof(AngularAccelerationObservation.ReferenceFrame), ConstantValue = BodyCoordinateSystem.RFU },
                    new ObsPropertyMapConfig<AngularAcceleration> { FieldType = Common.FieldType.YawAcceleration, PropertyName = nameof(AngularAccelerationObservation.PitchAcceleration) },
                    new ObsPropertyMapConfig<AngularAcceleration> { FieldType = Common.FieldType.RollAcceleration, PropertyName = nameof(AngularAccelerationObservation.RollAcceleration) },
                    new ObsPropertyMapConfig<AngularAcceleration> { FieldType = Common.FieldType.HeadingAcceleration, PropertyName = nameof(AngularAccelerationObservation.HeadingAcceleration) },
                    new ObsPropertyMapConfig<AngularAcceleration> { FieldType = Common.FieldType.YawAcceleration, PropertyName = nameof(AngularAccelerationObservation.PitchAccelerationSigma), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<AngularAcceleration> { FieldType = Common.FieldType.RollAcceleration, PropertyName = nameof(AngularAccelerationObservation.RollAccelerationSigma), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<AngularAcceleration> { FieldType = Common.FieldType.HeadingAcceleration, PropertyName = nameof(AngularAccelerationObservation.HeadingAccelerationSigma), SourceType = ObsPropertyMapSourceType.Constant },
                ]
            };
        else if (type == typeof(LeverArmObservation))
        {
            // The lever arm components X, Y and Z are Length values bound to SlantRange, with
            // Length.Empty as their constant. The XSigma, YSigma and ZSigma entries are marked
            // Constant and hold Length.Invalid. The two branches that follow each have a single
            // entry. TimeSpanObservation.Value is bound to the TimeSpan field type and defaults to
            // TimeSpan.Zero. DateTimeObservation.Value is bound to TimeTag and defaults to
            // DateTime.MinValue.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType= Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(LeverArmObservation.X) },
                    new ObsPropertyMapConfig<Length> { FieldType= Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(LeverArmObservation.Y) },
                    new ObsPropertyMapConfig<Length> { FieldType= Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(LeverArmObservation.Z) },
                    new ObsPropertyMapConfig<Length> { FieldType= Common.FieldType.SlantRange, ConstantValue = Length.Invalid, PropertyName = nameof(LeverArmObservation.XSigma), SourceType = ObsPropertyMapSourceType.Constant },
                    new ObsPropertyMapConfig<Length> { FieldType= Common.FieldType.SlantRange, ConstantValue = Length.Invalid, PropertyName = nameof(LeverArmObservation.YSigma), SourceType = ObsPropertyMapSourceType.Constant},
                    new ObsPropertyMapConfig<Length> { FieldType= Common.FieldType.SlantRange, ConstantValue = Length.Invalid, PropertyName = nameof(LeverArmObservation.ZSigma), SourceType = ObsPropertyMapSourceType.Constant}
                ]
            };
        }
        else if (type == typeof(TimeSpanObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<TimeSpan> { FieldType = Common.FieldType.TimeSpan, PropertyName = nameof(TimeSpanObservation.Value), ConstantValue = TimeSpan.Zero }]
            };
        else if (type == typeof(DateTimeObservation))
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties = [new ObsPropertyMapConfig<DateTime> { FieldType = Common.FieldType.TimeTag, PropertyName = nameof(DateTimeObservation.Value), ConstantValue = DateTime.MinValue }]
            };
        else if (type == typeof(DistanceAngleObservation))
        {
            // This is the last matching branch: a Length distance bound to SlantRange and an Angle
            // bound to Angle, with no sigma entries. Any type that reaches the else gets null.
            // That includes RawDataObservation from the label list and CompoundObservation, which
            // GetObservationTypeFromFieldType returns for FieldType.FrameOfReference. For example,
            // FieldType.Depth gives ElevationObservation and then a two-entry config, while
            // FieldType.FrameOfReference gives CompoundObservation and then null.
            return new()
            {
                ObservationType = type,
                Name = name,
                Properties =
                [
                    new ObsPropertyMapConfig<Length> { FieldType = Common.FieldType.SlantRange, ConstantValue = Length.Empty, PropertyName = nameof(DistanceAngleObservation.Distance) },
                    new ObsPropertyMapConfig<Angle> { FieldType = Common.FieldType.Angle, ConstantValue = Angle.Empty, PropertyName = nameof(DistanceAngleObservation.Angle) }
                ]
            };
        }
        else
            return null;
    }
}
