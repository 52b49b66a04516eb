/*
 * Converts observations between the domain Observations types and their protobuf messages, in both
 * directions. ToObservationData tests an observation against the known subtypes and drops some of
 * them outright. For the others it calls the matching IsValid overload and wraps that type's ToDto
 * result in an ObservationData envelope holding a timestamp, the data source id and an optional
 * path. ToObservation does the reverse: it switches on the envelope's oneof case and passes the
 * payload, with the envelope timestamp, to the matching FromDto. Every observation type handled
 * here has an IsValid, a ToDto and a FromDto overload, so a new type needs all three plus entries
 * in both dispatch methods.
 */
using System;
using ElleVo.Common.Time;
using Google.Protobuf.WellKnownTypes;

namespace ElleVo.NavViewCore.Grpc;

/// <summary>
/// Holds only static extension methods and no state, so the conversions can be called on any
/// observation or message instance wherever this namespace is imported.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Scales the TotalSeconds of the ToUnixTime span to milliseconds and truncates toward zero
    /// with the long cast. For example 1.2345 s becomes 1234, 2.9999 s becomes 2999, and -0.0005 s
    /// becomes 0 rather than -1.
    /// </summary>
    public static long ToUnixTimeMsec(this DateTime value) => (long)(value.ToUnixTime().TotalSeconds*1000.0);

    /// <summary>
    /// Returns null instead of throwing for an observation it does not send: an excluded subtype, a
    /// subtype whose IsValid fails, or a type matched by no branch. Checks run top to bottom and
    /// the first branch that matches returns, so if one subtype derives from another, the order of
    /// the checks decides which message is built. dataSourceId is stored in its default Guid string
    /// form, and path goes into SourcePath unchanged.
    /// </summary>
    public static ObservationData? ToObservationData(this Observations.Observation observation, Guid dataSourceId, string? path = null)
    {
        // These two subtypes are never encoded. The method returns null for them before any
        // validity test or later branch is reached.
        if (observation is Observations.AdcpProfileSectionObservation or Observations.AnchorSpreadObservation)
            return null;

        // Every sending branch has this shape: match the subtype, require its IsValid overload,
        // then set the envelope fields and one oneof payload. An instance that fails IsValid falls
        // through; for example, an AngleObservation with an invalid Angle matches no later branch
        // (unless it is also one of the later types) and reaches the final null.
        // UtcTime.ToTimestamp accepts only a DateTime of Utc kind and throws ArgumentException for
        // any other kind.
        if (observation is Observations.AngleObservation angleObs && angleObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, AngleObs = angleObs.ToDto() };

        if (observation is Observations.AngularAccelerationObservation angularAccelerationObs && angularAccelerationObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, AngularAccelerationObs = angularAccelerationObs.ToDto() };

        if (observation is Observations.AngularVelocityObservation angularVelocityObs && angularVelocityObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, AngularVelocityObs = angularVelocityObs.ToDto() };

        // Dropped without a validity check, just like the other subtypes that return null early.
        if (observation is Observations.BodyRouteTrackObservation)
            return null;

        if (observation is Observations.BooleanObservation booleanObs && booleanObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, BooleanValueObs = booleanObs.ToDto() };

        if (observation is Observations.ConductivityObservation conductivityObs && conductivityObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, ConductivityObs = conductivityObs.ToDto() };

        if (observation is Observations.DensityObservation densityObs && densityObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, DensityObs = densityObs.ToDto() };

        if (observation is Observations.DictionaryObservation)
            return null;

        if (observation is Observations.DistanceAngleObservation distanceAngleObs && distanceAngleObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, DistanceAngleObs = distanceAngleObs.ToDto() };

        if (observation is Observations.DistanceObservation distanceObs && distanceObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, DistanceObs = distanceObs.ToDto() };

        if (observation is Observations.DoubleObservation doubleObs && doubleObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, DoubleValueObs = doubleObs.ToDto() };

        if (observation is Observations.ElevationObservation elevationObs && elevationObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, ElevationObs = elevationObs.ToDto() };

        if (observation is Observations.ForceObservation forceObs && forceObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, ForceObs = forceObs.ToDto() };

        if (observation is Observations.Geographic2DObservation geographic2DObs && geographic2DObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, Geographic2DObs = geographic2DObs.ToDto() };

        if (observation is Observations.HeadingObservation headingObs && headingObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, HeadingObs = headingObs.ToDto() };

        if (observation is Observations.HeaveObservation heaveObs && heaveObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, HeaveObs = heaveObs.ToDto() };

        if (observation is Observations.ImagingObservation)
            return null;

        if (observation is Observations.IntegerObservation integerObs && integerObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, IntegerValueObs = integerObs.ToDto() };

        if (observation is Observations.LasTelegramObservation)
            return null;

        if (observation is Observations.LeverArmObservation leverArmObs && leverArmObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, LeverArmObs = leverArmObs.ToDto() };

        if (observation is Observations.LinearAccelerationObservation linearAccelerationObs && linearAccelerationObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, LinearAccelerationObs = linearAccelerationObs.ToDto() };

        if (observation is Observations.LinearVelocityObservation linearVelocityObs && linearVelocityObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, LinearVelocityObs = linearVelocityObs.ToDto() };

        if (observation is Observations.OnePpsObservation onePpsObs && onePpsObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, OnePpsObs = onePpsObs.ToDto() };

        if (observation is Observations.PitchRollObservation pitchRollObs && pitchRollObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, PitchRollObs = pitchRollObs.ToDto() };

        if (observation is Observations.PointTrackObservation)
            return null;

        if (observation is Observations.PressureObservation pressureObs && pressureObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, PressureObs = pressureObs.ToDto() };

        // These subtypes are excluded as a group, so for any of them no envelope is produced,
        // whatever their contents.
        if (observation is Observations.RawDataObservation or Observations.RelativePositionObservation or Observations.RouteTrackObservation
                        or Observations.RTCM2Observation	 or Observations.RTCM3Observation	 or Observations.ScanDataObservation
                        or Observations.Segment3DToSegment3DObservation or Observations.SegmentTrackObservation)
            return null;

        if (observation is Observations.SpeedObservation speedObs && speedObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, SpeedObs = speedObs.ToDto() };

        if (observation is Observations.StringObservation stringObs && stringObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, StringValueObs = stringObs.ToDto() };

        if (observation is Observations.SurgeSwayObservation surgeSwayObs && surgeSwayObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, SurgeSwayObs = surgeSwayObs.ToDto() };

        if (observation is Observations.TemperatureObservation temperatureObs && temperatureObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, TemperatureObs = temperatureObs.ToDto() };

        if (observation is Observations.TimeSpanObservation timeSpanObs && timeSpanObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, TimeSpanValueObs = timeSpanObs.ToDto() };

        if (observation is Observations.TimeTriggerObservation)
            return null;

        if (observation is Observations.TorqueObservation torqueObs && torqueObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, TorqueObs = torqueObs.ToDto() };

        if (observation is Observations.TotalStationObservation totalStationObs && totalStationObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, TotalStationObs = totalStationObs.ToDto() };

        // Both range and travel-time subtypes are excluded here, before the USBL and velocity
        // checks below.
        if (observation is Observations.TwoWayRangeObservation or Observations.TwoWayTravelTimeObservation)
            return null;

        if (observation is Observations.UsblObservation usblObs && usblObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, UsblObs = usblObs.ToDto() };

        if (observation is Observations.VelocityHorizontalObservation velocityHorizontalObs && velocityHorizontalObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, VelocityHorizontalObs = velocityHorizontalObs.ToDto() };

        if (observation is Observations.VelocityVerticalObservation velocityVerticalObs && velocityVerticalObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, VelocityVerticalObs = velocityVerticalObs.ToDto() };

        if (observation is Observations.VisualPositionObservation visualPositionObs && visualPositionObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, VisualPositionObs = visualPositionObs.ToDto() };

        if (observation is Observations.YawObservation yawObs && yawObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, YawObs = yawObs.ToDto() };

        // DateTimeObservation is sent as DateTimeValueObs, which ToObservation can decode.
        if (observation is Observations.DateTimeObservation dateTimeObs && dateTimeObs.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, DateTimeValueObs = dateTimeObs.ToDto() };

        // Checked last of the sending branches. Its IsValid needs a non-empty buffer, so a
        // multibeam observation with zero bytes ends in the final null.
        if (observation is Observations.MultibeamObservation multibeamObsOther && multibeamObsOther.IsValid())
            return new ObservationData { Timestamp = observation.UtcTime.ToTimestamp(), DataSource = dataSourceId.ToString(), SourcePath = path, MultibeamObs = multibeamObsOther.ToDto() };

        // Reached by an observation that matched no branch, or whose type matched but whose
        // IsValid returned false. For example, a DoubleObservation holding NaN or a
        // StringObservation holding only spaces ends here.
        return null;
    }

    /// <summary>
    /// Decodes only the payload chosen by ObservationCase; DataSource and SourcePath are not
    /// carried into the result. Each decoded case takes its time from the envelope Timestamp, which
    /// ToDateTime turns into a Utc-kind DateTime before FromDto applies SystemFromUtc. A message
    /// with a payload but no Timestamp therefore fails on a null reference.
    /// </summary>
    public static Observations.Observation? ToObservation(this ObservationData observation)
    {
        // An unset oneof yields null, while any other case value without an arm below throws
        // ArgumentOutOfRangeException rather than returning null, so each new oneof case needs an
        // arm here.
        return observation.ObservationCase switch
        {
            ObservationData.ObservationOneofCase.None => null, // at least one observation data needed
            ObservationData.ObservationOneofCase.Geographic2DObs => FromDto(observation.Geographic2DObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.ElevationObs => FromDto(observation.ElevationObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.HeadingObs => FromDto(observation.HeadingObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.PitchRollObs => FromDto(observation.PitchRollObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.VelocityHorizontalObs => FromDto(observation.VelocityHorizontalObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.VelocityVerticalObs => FromDto(observation.VelocityVerticalObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.SurgeSwayObs => FromDto(observation.SurgeSwayObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.HeaveObs => FromDto(observation.HeaveObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.ForceObs => FromDto(observation.ForceObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.OnePpsObs => FromDto(observation.OnePpsObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.DistanceObs => FromDto(observation.DistanceObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.AngleObs => FromDto(observation.AngleObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.PressureObs => FromDto(observation.PressureObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.YawObs => FromDto(observation.YawObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.TemperatureObs => FromDto(observation.TemperatureObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.IntegerValueObs => FromDto(observation.IntegerValueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.DoubleValueObs => FromDto(observation.DoubleValueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.UsblObs => FromDto(observation.UsblObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.TotalStationObs => FromDto(observation.TotalStationObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.SpeedObs => FromDto(observation.SpeedObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.ConductivityObs => FromDto(observation.ConductivityObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.RelativePositionObs => FromDto(observation.RelativePositionObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.TorqueObs => FromDto(observation.TorqueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.BooleanValueObs => FromDto(observation.BooleanValueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.LinearVelocityObs => FromDto(observation.LinearVelocityObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.LinearAccelerationObs => FromDto(observation.LinearAccelerationObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.AngularVelocityObs => FromDto(observation.AngularVelocityObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.AngularAccelerationObs => FromDto(observation.AngularAccelerationObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.LeverArmObs => FromDto(observation.LeverArmObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.DensityObs => FromDto(observation.DensityObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.StringValueObs => FromDto(observation.StringValueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.TimeSpanValueObs => FromDto(observation.TimeSpanValueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.DistanceAngleObs => FromDto(observation.DistanceAngleObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.DateTimeValueObs => FromDto(observation.DateTimeValueObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.VisualPositionObs => FromDto(observation.VisualPositionObs, observation.Timestamp.ToDateTime()),
            ObservationData.ObservationOneofCase.MultibeamObs => FromDto(observation.MultibeamObs, observation.Timestamp.ToDateTime()),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Validity rests only on the Geographic2D value's own IsValid; the sigmas and the covariance
    /// are not checked.
    /// </summary>
    public static bool IsValid(this Observations.Geographic2DObservation item) => item.Geographic2D.IsValid;

    public static Geographic2DObs ToDto(this Observations.Geographic2DObservation item)
    {
        return new Geographic2DObs 
        { 
            CrsCode = item.CrsCode, 
            Latitude = item.Latitude.ToDoubleValue(),  
            Longitude = item.Longitude.ToDoubleValue(), 
            LatitudeStdDev = item.SigmaLatitude.ToNullableDoubleValue(),
            LongitudeStdDev = item.SigmaLongitude.ToNullableDoubleValue(),
            Covariance = item.CovarianceLatLon.ToNullableDoubleValue()
        };
    }

    /// <summary>
    /// Rebuilds a Geographic2D from the message latitude, longitude and CRS code. The two standard
    /// deviations become lengths, the covariance becomes an area, and the envelope time passes
    /// through SystemFromUtc to become the observation time.
    /// </summary>
    public static Observations.Geographic2DObservation FromDto(this Geographic2DObs item, DateTime utcTime) => 
        new(utcTime.SystemFromUtc(), new Common.Coordinates.Geographic2D(item.Latitude, item.Longitude, item.CrsCode), item.LatitudeStdDev.ToLength(), item.LongitudeStdDev.ToLength(), item.Covariance.ToArea());

    public static bool IsValid(this Observations.ElevationObservation item) => item.Elevation.IsValid;

    public static ElevationObs ToDto(this Observations.ElevationObservation item)
    {
        return new ElevationObs { Value = item.Elevation.ToDoubleValue(), StdDev = item.SigmaElevation.ToNullableDoubleValue() };
    }

    public static Observations.ElevationObservation FromDto(this ElevationObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToLength(), item.StdDev.ToLength());

    public static bool IsValid(this Observations.HeadingObservation item) => item.Heading.IsValid;

    public static HeadingObs ToDto(this Observations.HeadingObservation item)
    {
        return new HeadingObs { Value = item.Heading.ToDoubleValue(), StdDev = item.SigmaHeading.ToNullableDoubleValue() };
    }

    public static Observations.HeadingObservation FromDto(this HeadingObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToAngle(), item.StdDev.ToAngle());

    /// <summary>
    /// Both angles must be valid; a valid pitch with an invalid roll drops the whole observation.
    /// </summary>
    public static bool IsValid(this Observations.PitchRollObservation item) => item.Pitch.IsValid && item.Roll.IsValid;

    public static PitchRollObs ToDto(this Observations.PitchRollObservation item)
    {
        return new PitchRollObs
        {
            Pitch = item.Pitch.ToDoubleValue(), Roll = item.Roll.ToDoubleValue(),
            PitchStdDev = item.SigmaPitch.ToNullableDoubleValue(), RollStdDev = item.SigmaRoll.ToNullableDoubleValue()
        };
    }

    public static Observations.PitchRollObservation FromDto(this PitchRollObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Pitch.ToAngle(), item.Roll.ToAngle(), item.PitchStdDev.ToAngle(), item.RollStdDev.ToAngle());

    /// <summary>
    /// Maps the domain frame to the message enum member of the same name. Any value other than
    /// World, Body and Instrument, such as an undefined value produced by a cast, throws
    /// ArgumentOutOfRangeException with the value attached.
    /// </summary>
    public static ReferenceFrame ToReferenceFrame(this Observations.ReferenceFrame value)
    {
        return value switch
        {
            Observations.ReferenceFrame.World => ReferenceFrame.World,
            Observations.ReferenceFrame.Body => ReferenceFrame.Body,
            Observations.ReferenceFrame.Instrument => ReferenceFrame.Instrument,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
    }

    /// <summary>
    /// The reverse mapping shares the method name and is chosen by argument type. A protobuf enum
    /// can carry a number that has no named member; such a value falls to the default arm and
    /// throws, so FromDto fails for every message that carries a frame.
    /// </summary>
    public static Observations.ReferenceFrame ToReferenceFrame(this ReferenceFrame value)
    {
        return value switch
        {
            ReferenceFrame.World => Observations.ReferenceFrame.World,
            ReferenceFrame.Body => Observations.ReferenceFrame.Body,
            ReferenceFrame.Instrument => Observations.ReferenceFrame.Instrument,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
    }

    /// <summary>
    /// Both horizontal components must be valid. LinearVelocityObservation, by contrast, needs only
    /// one valid axis.
    /// </summary>
    public static bool IsValid(this Observations.VelocityHorizontalObservation item) => item.VelocityX.IsValid && item.VelocityY.IsValid;

    /// <summary>
    /// The frame goes through the domain-to-message overload of ToReferenceFrame. Sigmas are
    /// nullable, but X and Y are not.
    /// </summary>
    public static VelocityHorizontalObs ToDto(this Observations.VelocityHorizontalObservation item)
    {
        return new VelocityHorizontalObs
        {
            ReferenceFrame = item.ReferenceFrame.ToReferenceFrame(), X = item.VelocityX.ToDoubleValue(), Y = item.VelocityY.ToDoubleValue(), 
            XStdDev = item.SigmaVelocityX.ToNullableDoubleValue(), YStdDev = item.SigmaVelocityY.ToNullableDoubleValue()
        };
    }

    /// <summary>
    /// The frame goes through the message-to-domain overload, and all four numbers, values and
    /// sigmas alike, become speeds.
    /// </summary>
    public static Observations.VelocityHorizontalObservation FromDto(this VelocityHorizontalObs item, DateTime utcTime) => 
        new(utcTime.SystemFromUtc(), item.ReferenceFrame.ToReferenceFrame(), item.X.ToSpeed(), item.Y.ToSpeed(),item.XStdDev.ToSpeed(), item.YStdDev.ToSpeed());

    public static bool IsValid(this Observations.VelocityVerticalObservation item) => item.VelocityZ.IsValid;

    public static VelocityVerticalObs ToDto(this Observations.VelocityVerticalObservation item)
    {
        return new VelocityVerticalObs { Value = item.VelocityZ.ToDoubleValue(), StdDev = item.SigmaVelocityZ.ToNullableDoubleValue() };
    }

    public static Observations.VelocityVerticalObservation FromDto(this VelocityVerticalObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToSpeed(), item.StdDev.ToSpeed());

    /// <summary>
    /// Requires both surge and sway to be valid.
    /// </summary>
    public static bool IsValid(this Observations.SurgeSwayObservation item) => item.Surge.IsValid && item.Sway.IsValid;

    /// <summary>
    /// Only the two values travel; no standard deviation is sent, and FromDto rebuilds the
    /// observation from the two lengths alone.
    /// </summary>
    public static SurgeSwayObs ToDto(this Observations.SurgeSwayObservation item)
    {
        return new SurgeSwayObs { Surge = item.Surge.ToDoubleValue(), Sway = item.Sway.ToDoubleValue() };
    }

    public static Observations.SurgeSwayObservation FromDto(this SurgeSwayObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Surge.ToLength(), item.Sway.ToLength());

    public static bool IsValid(this Observations.YawObservation item) => item.Yaw.IsValid;

    /// <summary>
    /// Like heave below, yaw is sent without a standard deviation field.
    /// </summary>
    public static YawObs ToDto(this Observations.YawObservation item)
    {
        return new YawObs { Value = item.Yaw.ToDoubleValue() };
    }

    public static Observations.YawObservation FromDto(this YawObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToAngle());

    public static bool IsValid(this Observations.HeaveObservation item) => item.Heave.IsValid;

    public static HeaveObs ToDto(this Observations.HeaveObservation item)
    {
        return new HeaveObs { Value = item.Heave.ToDoubleValue() };
    }

    public static Observations.HeaveObservation FromDto(this HeaveObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToLength());

    public static bool IsValid(this Observations.ForceObservation item) => item.Force.IsValid;

    public static ForceObs ToDto(this Observations.ForceObservation item)
    {
        item.Force.ToDoubleValue();
        return new ForceObs { Value = item.Force.ToDoubleValue(), StdDev = item.SigmaForce.ToNullableDoubleValue() };
    }

    public static Observations.ForceObservation FromDto(this ForceObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToForce(), item.StdDev.ToForce());

    /// <summary>
    /// Always true, so every OnePpsObservation reaching this check is sent. PpsUtcTime must still
    /// have Utc kind, or ToTimestamp throws ArgumentException.
    /// </summary>
    public static bool IsValid(this Observations.OnePpsObservation item) => true;

    public static OnePpsObs ToDto(this Observations.OnePpsObservation item)
    {
        return new OnePpsObs { PpsPosixTime = item.PpsUtcTime.ToTimestamp() };
    }

    /// <summary>
    /// Two times are involved. The envelope timestamp becomes the observation time through
    /// SystemFromUtc, while PpsPosixTime becomes a Utc-kind DateTime directly, without that
    /// conversion.
    /// </summary>
    public static Observations.OnePpsObservation FromDto(this OnePpsObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.PpsPosixTime.ToDateTime());

    public static bool IsValid(this Observations.DistanceObservation item) => item.Distance.IsValid;

    public static DistanceObs ToDto(this Observations.DistanceObservation item)
    {
        return new DistanceObs { Value = item.Distance.ToDoubleValue(), StdDev = item.SigmaDistance.ToNullableDoubleValue() };
    }

    public static Observations.DistanceObservation FromDto(this DistanceObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToLength(), item.StdDev.ToLength());

    public static bool IsValid(this Observations.AngleObservation item) => item.Angle.IsValid;

    public static AngleObs ToDto(this Observations.AngleObservation item)
    {
        return new AngleObs { Value = item.Angle.ToDoubleValue(), StdDev = item.SigmaAngle.ToNullableDoubleValue() };
    }

    public static Observations.AngleObservation FromDto(this AngleObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToAngle(), item.StdDev.ToAngle());

    public static bool IsValid(this Observations.PressureObservation item) => item.Pressure.IsValid;

    public static PressureObs ToDto(this Observations.PressureObservation item)
    {
        return new PressureObs { Value = item.Pressure.ToDoubleValue(), StdDev = item.SigmaPressure.ToNullableDoubleValue() };
    }

    public static Observations.PressureObservation FromDto(this PressureObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToPressure(), item.StdDev.ToPressure());

    public static bool IsValid(this Observations.TemperatureObservation item) => item.Temperature.IsValid;

    public static TemperatureObs ToDto(this Observations.TemperatureObservation item)
    {
        return new TemperatureObs { Value = item.Temperature.ToDoubleValue(), StdDev = item.SigmaTemperature.ToNullableDoubleValue() };
    }

    public static Observations.TemperatureObservation FromDto(this TemperatureObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToTemperature(), item.StdDev.ToTemperature());

    /// <summary>
    /// Every integer is accepted, including zero and negative values.
    /// </summary>
    public static bool IsValid(this Observations.IntegerObservation item) => true;

    public static IntegerValueObs ToDto(this Observations.IntegerObservation item)
    {
        return new IntegerValueObs { Value = item.Value };
    }

    public static Observations.IntegerObservation FromDto(this IntegerValueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value);

    /// <summary>
    /// Rejects only NaN; positive and negative infinity pass and are sent as they are.
    /// </summary>
    public static bool IsValid(this Observations.DoubleObservation item) => !double.IsNaN(item.Value);

    public static DoubleValueObs ToDto(this Observations.DoubleObservation item)
    {
        return new DoubleValueObs { Value = item.Value };
    }

    /// <summary>
    /// The message field is unwrapped with .Value. For an unset nullable field this throws
    /// InvalidOperationException instead of yielding NaN.
    /// </summary>
    public static Observations.DoubleObservation FromDto(this DoubleValueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.Value);

    /// <summary>
    /// All three axis values must be valid; Code, the reference and the accuracies are not checked.
    /// </summary>
    public static bool IsValid(this Observations.UsblObservation item) => item.XValue.IsValid && item.YValue.IsValid && item.ZValue.IsValid;

    /// <summary>
    /// Maps the USBL reference by member name; any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public static UsblReferenceFrame ToUsblReferenceFrame(this Observations.UsblReference value)
    {
        return value switch
        {
            Observations.UsblReference.Vessel => UsblReferenceFrame.Vessel,
            Observations.UsblReference.GridNorth => UsblReferenceFrame.GridNorth,
            Observations.UsblReference.TrueNorth => UsblReferenceFrame.TrueNorth,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
    }

    /// <summary>
    /// The reverse USBL mapping is chosen by argument type. An unnamed numeric value from a message
    /// reaches the default arm and throws.
    /// </summary>
    public static Observations.UsblReference ToUsblReferenceFrame(this UsblReferenceFrame value)
    {
        return value switch
        {
            UsblReferenceFrame.Vessel => Observations.UsblReference.Vessel,
            UsblReferenceFrame.GridNorth => Observations.UsblReference.GridNorth,
            UsblReferenceFrame.TrueNorth => Observations.UsblReference.TrueNorth,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
    }

    public static UsblObs ToDto(this Observations.UsblObservation item)
    {
        return new UsblObs
        {
            Code = item.Code, ReferenceFrame = item.UsblReference.ToUsblReferenceFrame(),
            X = item.XValue.ToDoubleValue(), Y = item.YValue.ToDoubleValue(), Z = item.ZValue.ToDoubleValue(),
            XStdDev = item.AccuracyX.ToNullableDoubleValue(), YStdDev = item.AccuracyY.ToNullableDoubleValue(), ZStdDev = item.AccuracyZ.ToNullableDoubleValue()
        };
    }

    /// <summary>
    /// The constructor receives the code, the three axes and the message Accuracy as lengths. The
    /// object initializer then runs after the constructor and sets the reference and the per-axis
    /// accuracies, replacing anything the constructor assigned to those properties.
    /// </summary>
    public static Observations.UsblObservation FromDto(this UsblObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Code, item.X.ToLength(), item.Y.ToLength(), item.Z.ToLength(), item.Accuracy.ToLength())
    { UsblReference = item.ReferenceFrame.ToUsblReferenceFrame(), AccuracyX = item.XStdDev.ToLength(), AccuracyY = item.YStdDev.ToLength(), AccuracyZ = item.ZStdDev.ToLength()}
    ;

    public static bool IsValid(this Observations.SpeedObservation item) => item.Speed.IsValid;

    public static SpeedObs ToDto(this Observations.SpeedObservation item)
    {
        return new SpeedObs { Value = item.Speed.ToDoubleValue(), StdDev = item.SigmaSpeed.ToNullableDoubleValue() };
    }

    public static Observations.SpeedObservation FromDto(this SpeedObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToSpeed(), item.StdDev.ToSpeed());

    public static bool IsValid(this Observations.ConductivityObservation item) => item.Conductivity.IsValid;

    public static ConductivityObs ToDto(this Observations.ConductivityObservation item)
    {
        return new ConductivityObs { Value = item.Conductivity.ToDoubleValue(), StdDev = item.SigmaConductivity.ToNullableDoubleValue() };
    }

    public static Observations.ConductivityObservation FromDto(this ConductivityObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToConductivity(), item.StdDev.ToConductivity());

    public static bool IsValid(this Observations.RelativePositionObservation item) => item.XValue.IsValid && item.YValue.IsValid && item.ZValue.IsValid;

    public static RelativePositionObs ToDto(this Observations.RelativePositionObservation item)
    {
        return new RelativePositionObs
        {
            X = item.XValue.ToDoubleValue(), Y = item.YValue.ToDoubleValue(), Z = item.ZValue.ToDoubleValue(),
            XStdDev = item.AccuracyX.ToDoubleValue(), YStdDev = item.AccuracyY.ToDoubleValue(), ZStdDev = item.AccuracyZ.ToDoubleValue(),
            Radius = item.Radius.ToDoubleValue()
        };
    }

    /// <summary>
    /// Uses the constructor that takes only the time, so every positional value, the radius and the
    /// accuracies come from the initializer and become lengths.
    /// </summary>
    public static Observations.RelativePositionObservation FromDto(this RelativePositionObs item, DateTime utcTime) => new(utcTime.SystemFromUtc())
    {
        XValue = item.X.ToLength(), YValue = item.Y.ToLength(), ZValue = item.Z.ToLength(),
        Radius = item.Radius.ToLength(), AccuracyX = item.XStdDev.ToLength(), AccuracyY = item.YStdDev.ToLength(), AccuracyZ = item.ZStdDev.ToLength()
    };

    /// <summary>
    /// Requires the slope distance and both angles; Code is passed through without a check.
    /// </summary>
    public static bool IsValid(this Observations.TotalStationObservation item) => item.SlopeDistance.IsValid && item.HorizontalAngle.IsValid && item.VerticalAngle.IsValid;

    /// <summary>
    /// Only the code, slope distance and the two angles are sent; no standard deviations are part
    /// of this message.
    /// </summary>
    public static TotalStationObs ToDto(this Observations.TotalStationObservation item)
    {
        return new TotalStationObs
        {
            Code = item.Code, SlopeDistance = item.SlopeDistance.ToDoubleValue(), HorizontalAngle = item.HorizontalAngle.ToDoubleValue(), VerticalAngle = item.VerticalAngle.ToDoubleValue()
        };
    }

    public static Observations.TotalStationObservation FromDto(this TotalStationObs item, DateTime utcTime) => 
        new(utcTime.SystemFromUtc(), item.Code, item.SlopeDistance.ToLength(), item.VerticalAngle.ToAngle(), item.HorizontalAngle.ToAngle());

    public static bool IsValid(this Observations.TorqueObservation item) => item.Torque.IsValid;

    public static TorqueObs ToDto(this Observations.TorqueObservation item)
    {
        return new TorqueObs { Value = item.Torque.ToDoubleValue(), StdDev = item.SigmaTorque.ToNullableDoubleValue() };
    }

    public static Observations.TorqueObservation FromDto(this TorqueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToTorque(), item.StdDev.ToTorque());

    public static bool IsValid(this Observations.BooleanObservation item) => true;

    public static BooleanValueObs ToDto(this Observations.BooleanObservation item)
    {
        return new BooleanValueObs { Value = item.Value };
    }

    public static Observations.BooleanObservation FromDto(this BooleanValueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value);

    /// <summary>
    /// Accepted when any one axis is valid; for example, an observation with only ZVelocity valid
    /// is still sent. For that reason all three axis values, not only the sigmas, go through
    /// ToNullableDoubleValue.
    /// </summary>
    public static bool IsValid(this Observations.LinearVelocityObservation item) => item.XVelocity.IsValid || item.YVelocity.IsValid || item.ZVelocity.IsValid;

    public static LinearVelocityObs ToDto(this Observations.LinearVelocityObservation item)
    {
        return new LinearVelocityObs
        {
            ReferenceFrame = item.ReferenceFrame.ToReferenceFrame(), 
            X = item.XVelocity.ToNullableDoubleValue(), Y = item.YVelocity.ToNullableDoubleValue(), Z = item.ZVelocity.ToNullableDoubleValue(),
            XStdDev = item.XVelocitySigma.ToNullableDoubleValue(), YStdDev = item.YVelocitySigma.ToNullableDoubleValue(), ZStdDev = item.ZVelocitySigma.ToNullableDoubleValue()
        };
    }

    /// <summary>
    /// The frame is converted back, and all six numbers, axes and sigmas, become speeds in X, Y, Z
    /// order.
    /// </summary>
    public static Observations.LinearVelocityObservation FromDto(this LinearVelocityObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.ReferenceFrame.ToReferenceFrame(), 
        item.X.ToSpeed(), item.Y.ToSpeed(), item.Z.ToSpeed(), item.XStdDev.ToSpeed(), item.YStdDev.ToSpeed(), item.ZStdDev.ToSpeed());

    /// <summary>
    /// Same any-axis rule as linear velocity: one valid acceleration component is enough to send
    /// the observation.
    /// </summary>
    public static bool IsValid(this Observations.LinearAccelerationObservation item) =>
        item.XAcceleration.IsValid || item.YAcceleration.IsValid || item.ZAcceleration.IsValid;

    public static LinearAccelerationObs ToDto(this Observations.LinearAccelerationObservation item)
    {
        return new LinearAccelerationObs
        {
            ReferenceFrame = item.ReferenceFrame.ToReferenceFrame(),
            X = item.XAcceleration.ToNullableDoubleValue(), Y = item.YAcceleration.ToNullableDoubleValue(), Z = item.ZAcceleration.ToNullableDoubleValue(),
            XStdDev = item.XAccelerationSigma.ToNullableDoubleValue(), YStdDev = item.YAccelerationSigma.ToNullableDoubleValue(), ZStdDev = item.ZAccelerationSigma.ToNullableDoubleValue()
        };
    }

    /// <summary>
    /// All six numbers become linear accelerations, in the same X, Y, Z then sigma order as the
    /// velocity case.
    /// </summary>
    public static Observations.LinearAccelerationObservation FromDto(this LinearAccelerationObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.ReferenceFrame.ToReferenceFrame(),
        item.X.ToLinearAcceleration(), item.Y.ToLinearAcceleration(), item.Z.ToLinearAcceleration(), item.XStdDev.ToLinearAcceleration(), item.YStdDev.ToLinearAcceleration(), item.ZStdDev.ToLinearAcceleration());

    /// <summary>
    /// Accepted when any of the heading, pitch or roll rates is valid.
    /// </summary>
    public static bool IsValid(this Observations.AngularVelocityObservation item) =>
        item.HeadingVelocity.IsValid || item.PitchVelocity.IsValid || item.RollVelocity.IsValid;

    /// <summary>
    /// Axis assignment: X carries pitch, Y roll and Z heading, for values and sigmas alike. FromDto
    /// passes X, Y and Z to the constructor in that order, so the mapping must change in both
    /// methods together.
    /// </summary>
    public static AngularVelocityObs ToDto(this Observations.AngularVelocityObservation item)
    {
        return new AngularVelocityObs
        {
            ReferenceFrame = item.ReferenceFrame.ToReferenceFrame(),
            X = item.PitchVelocity.ToNullableDoubleValue(), Y = item.RollVelocity.ToNullableDoubleValue(), Z = item.HeadingVelocity.ToNullableDoubleValue(),
            XStdDev = item.PitchVelocitySigma.ToNullableDoubleValue(), YStdDev = item.RollVelocitySigma.ToNullableDoubleValue(), ZStdDev = item.HeadingVelocitySigma.ToNullableDoubleValue()
        };
    }

    public static Observations.AngularVelocityObservation FromDto(this AngularVelocityObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.ReferenceFrame.ToReferenceFrame(),
        item.X.ToAngularVelocity(), item.Y.ToAngularVelocity(), item.Z.ToAngularVelocity(), item.XStdDev.ToAngularVelocity(), item.YStdDev.ToAngularVelocity(), item.ZStdDev.ToAngularVelocity());

    /// <summary>
    /// Same any-axis rule as angular velocity, applied to heading, pitch and roll acceleration.
    /// </summary>
    public static bool IsValid(this Observations.AngularAccelerationObservation item) => item.HeadingAcceleration.IsValid || item.PitchAcceleration.IsValid || item.RollAcceleration.IsValid;

    public static AngularAccelerationObs ToDto(this Observations.AngularAccelerationObservation item)
    {
        // Uses the same pitch-to-X, roll-to-Y, heading-to-Z assignment as angular velocity, which
        // FromDto relies on when it passes X, Y and Z in order.
        return new AngularAccelerationObs
        {
            ReferenceFrame = item.ReferenceFrame.ToReferenceFrame(),
            X = item.PitchAcceleration.ToNullableDoubleValue(), Y = item.RollAcceleration.ToNullableDoubleValue(), Z = item.HeadingAcceleration.ToNullableDoubleValue(),
            XStdDev = item.PitchAccelerationSigma.ToNullableDoubleValue(), YStdDev = item.RollAccelerationSigma.ToNullableDoubleValue(), ZStdDev = item.HeadingAccelerationSigma.ToNullableDoubleValue()
        };
    }

    public static Observations.AngularAccelerationObservation FromDto(this AngularAccelerationObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.ReferenceFrame.ToReferenceFrame(),
        item.X.ToAngularAcceleration(), item.Y.ToAngularAcceleration(), item.Z.ToAngularAcceleration(), item.XStdDev.ToAngularAcceleration(), item.YStdDev.ToAngularAcceleration(), item.ZStdDev.ToAngularAcceleration());

    /// <summary>
    /// Unlike the motion types, a lever arm needs all three offsets valid.
    /// </summary>
    public static bool IsValid(this Observations.LeverArmObservation item) => item.X.IsValid && item.Y.IsValid && item.Z.IsValid;

    public static LeverArmObs ToDto(this Observations.LeverArmObservation item)
    {
        return new LeverArmObs
        {
            X = item.X.ToDoubleValue(), Y = item.Y.ToDoubleValue(), Z = item.Z.ToDoubleValue(),
            XStdDev = item.XSigma.ToNullableDoubleValue(), YStdDev = item.YSigma.ToNullableDoubleValue(), ZStdDev = item.ZSigma.ToNullableDoubleValue(),
        };
    }

    /// <summary>
    /// The three offsets use ToLength, but the standard deviations come back through
    /// ToNullableLength.
    /// </summary>
    public static Observations.LeverArmObservation FromDto(this LeverArmObs item, DateTime utcTime) => 
        new(utcTime.SystemFromUtc(), item.X.ToLength(), item.Y.ToLength(), item.Z.ToLength(), item.XStdDev.ToNullableLength(), item.YStdDev.ToNullableLength(), item.ZStdDev.ToNullableLength());

    /// <summary>
    /// Validity depends only on the density value, not on its sigma.
    /// </summary>
    public static bool IsValid(this Observations.DensityObservation item) => item.Density.IsValid;

    public static DensityObs ToDto(this Observations.DensityObservation item)
    {
        return new DensityObs { Value = item.Density.ToDoubleValue(), StdDev = item.SigmaDensity.ToNullableDoubleValue() };
    }

    public static Observations.DensityObservation FromDto(this DensityObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToDensity(), item.StdDev.ToDensity());

    /// <summary>
    /// Null, empty and whitespace-only strings are rejected, so a value of "   " is never sent.
    /// </summary>
    public static bool IsValid(this Observations.StringObservation item) => !string.IsNullOrWhiteSpace(item.Value);

    public static StringValueObs ToDto(this Observations.StringObservation item)
    {
        return new StringValueObs { Value = item.Value };
    }

    public static Observations.StringObservation FromDto(this StringValueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value);

    /// <summary>
    /// Always valid, including zero and negative spans.
    /// </summary>
    public static bool IsValid(this Observations.TimeSpanObservation item) => true;

    public static TimeSpanValueObs ToDto(this Observations.TimeSpanObservation item)
    {
        // Sent as total seconds in a double; for example, 1 minute 30 seconds becomes 90.0 and 1.5
        // milliseconds becomes 0.0015.
        return new TimeSpanValueObs { Value = item.Value.TotalSeconds };
    }

    /// <summary>
    /// TimeSpan.FromSeconds rebuilds the span; it throws for NaN or for magnitudes beyond
    /// TimeSpan's range, and an unset Value throws on .Value.
    /// </summary>
    public static Observations.TimeSpanObservation FromDto(this TimeSpanValueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), TimeSpan.FromSeconds(item.Value.Value));

    /// <summary>
    /// Always valid, so any DateTime value is sent, including DateTime.MinValue.
    /// </summary>
    public static bool IsValid(this Observations.DateTimeObservation item) => true;

    /// <summary>
    /// ToUniversalTime leaves a Utc value unchanged and converts both Local and Unspecified values
    /// from the host's local time zone. So an Unspecified 12:00 on a host at UTC+2 is sent as 10:00
    /// UTC.
    /// </summary>
    public static DateTimeValueObs ToDto(this Observations.DateTimeObservation item)
    {
        // Timestamp accepts only Utc kind, and parsed or constant values are often Unspecified.
        return new DateTimeValueObs { Value = item.Value.ToUniversalTime().ToTimestamp() };
    }

    /// <summary>
    /// The decoded value always has Utc kind, whatever kind was sent, and unlike the observation
    /// time it does not pass through SystemFromUtc.
    /// </summary>
    public static Observations.DateTimeObservation FromDto(this DateTimeValueObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.Value.ToDateTime());

    /// <summary>
    /// Both the distance and the angle must be valid.
    /// </summary>
    public static bool IsValid(this Observations.DistanceAngleObservation item) => item.Distance.IsValid && item.Angle.IsValid;

    /// <summary>
    /// Only the two values travel; this message has no standard deviation fields.
    /// </summary>
    public static DistanceAngleObs ToDto(this Observations.DistanceAngleObservation item)
    {
        return new DistanceAngleObs
        {
            DistanceValue = item.Distance.ToDoubleValue(), AngleValue = item.Angle.ToDoubleValue()
        };
    }

    public static Observations.DistanceAngleObservation FromDto(this DistanceAngleObs item, DateTime utcTime) => new(utcTime.SystemFromUtc(), item.DistanceValue.ToLength(), item.AngleValue.ToAngle());

    /// <summary>
    /// All six pose components must be valid. MarkerId, Trust and the twelve standard deviations
    /// are not checked.
    /// </summary>
    public static bool IsValid(this Observations.VisualPositionObservation item) => 
        item.X.IsValid && item.Y.IsValid && item.Z.IsValid && item.Roll.IsValid && item.Pitch.IsValid && item.Yaw.IsValid;

    public static VisualPositionObs ToDto(this Observations.VisualPositionObservation item)
    {
        return new VisualPositionObs
        {
            MarkerId = item.MarkerId, Trust = item.Trust,
            X = item.X.ToDoubleValue(), Y = item.Y.ToDoubleValue(), Z = item.Z.ToDoubleValue(),
            Roll = item.Roll.ToDoubleValue(), Pitch = item.Pitch.ToDoubleValue(), Yaw = item.Yaw.ToDoubleValue(),
            XStdDev = item.XStdDev.ToNullableDoubleValue(), YStdDev = item.YStdDev.ToNullableDoubleValue(), ZStdDev = item.ZStdDev.ToNullableDoubleValue(),
            RollStdDev = item.RollStdDev.ToNullableDoubleValue(), PitchStdDev = item.PitchStdDev.ToNullableDoubleValue(), YawStdDev = item.YawStdDev.ToNullableDoubleValue()
        };
    }

    /// <summary>
    /// Uses the constructor that takes only the time and fills everything in the initializer:
    /// positions and their sigmas as lengths, rotations and their sigmas as angles.
    /// </summary>
    public static Observations.VisualPositionObservation FromDto(this VisualPositionObs item, DateTime utcTime) => new(utcTime.SystemFromUtc())
    {
        MarkerId = item.MarkerId, Trust = item.Trust,
        X = item.X.ToLength(), Y = item.Y.ToLength(), Z = item.Z.ToLength(), Roll = item.Roll.ToAngle(), Pitch = item.Pitch.ToAngle(), Yaw = item.Yaw.ToAngle(),
        XStdDev = item.XStdDev.ToLength(), YStdDev = item.YStdDev.ToLength(), ZStdDev = item.ZStdDev.ToLength(),
        RollStdDev = item.RollStdDev.ToAngle(), PitchStdDev = item.PitchStdDev.ToAngle(), YawStdDev = item.YawStdDev.ToAngle()
    };
    
    /// <summary>
    /// Needs at least one byte in the buffer; Protocol is not checked.
    /// </summary>
    public static bool IsValid(this Observations.MultibeamObservation item) => item.BufferMem.Length > 0;
    
    /// <summary>
    /// Protocol is sent as its numeric value cast to uint, and ByteString.CopyFrom copies the
    /// buffer span, so the message holds its own bytes.
    /// </summary>
    public static MultibeamObs ToDto(this Observations.MultibeamObservation item) => new()
    {
        Protocol = (uint)item.Protocol, RawObs = Google.Protobuf.ByteString.CopyFrom(item.BufferMem.Span)
    };
    
    /// <summary>
    /// The uint is cast back to MultibeamProtocol with no range check, so a number with no named
    /// member gives an undefined enum value instead of an error. The raw payload is taken from
    /// RawObs.Memory.
    /// </summary>
    public static Observations.MultibeamObservation FromDto(this MultibeamObs item, DateTime utcTime) => 
        new(utcTime.SystemFromUtc(), (Observations.MultibeamProtocol)item.Protocol, item.RawObs.Memory);
}
