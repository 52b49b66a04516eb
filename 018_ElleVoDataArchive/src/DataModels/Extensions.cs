/*
 * Converts between in-memory navigation observation types and their database row types, with a
 * small set of extension methods for each kind of observation. For most kinds, IsObsValid decides
 * whether an incoming observation counts as usable. A ToDbObs or ToObs overload that takes a
 * DataSource builds the row: it stamps the row with the source's Id and the observation's UtcTime,
 * and turns unit values into plain column values. A parameterless ToObs rebuilds the observation
 * from a row, passing the stored UtcTime through TimeController.SystemFromUtc first, and
 * ToArchiveObs or FromObs wraps that result with the row's raw UtcTime. The methods share no
 * state; writer and reader for a kind must only agree on what each column means.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataAccess;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.DataModels
{
    /// <summary>
    /// Each writer reads dataSource.Id first, so a null DataSource fails with a
    /// NullReferenceException before any row exists. Writers and readers come in pairs such as
    /// ToDbValue with ToLengthFromDbValue or ToAngleFromDbValue, and a change to one side's
    /// conversion must be matched on the other.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Only the combined Geographic2D value's IsValid is consulted. The two sigma values play
        /// no part, so an observation whose sigmas are invalid still passes this check.
        /// </summary>
        public static bool IsObsValid(this Geographic2DObservation item)
        {
            return item.Geographic2D.IsValid;
        }

        /// <summary>
        /// Latitude and longitude go through ToDbValue, while both sigmas go through
        /// ToNullableDbValue. In this writer, the nullable conversion is used only for the
        /// uncertainty columns.
        /// </summary>
        public static Geographic2DObs ToDbObs(this Geographic2DObservation item, DataSource dataSource)
        {
            return new Geographic2DObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                CrsCode = item.CrsCode,
                Latitude = item.Latitude.ToDbValue(),
                Longitude = item.Longitude.ToDbValue(),
                SigmaLatitude = item.SigmaLatitude.ToNullableDbValue(),
                SigmaLongitude = item.SigmaLongitude.ToNullableDbValue()
            };
        }

        public static Geographic2DObservation ToObs(this Geographic2DObs item)
        {
            // The row keeps UTC, but the observation constructor receives the value returned by
            // TimeController.SystemFromUtc. A null CrsCode column is turned into 0 by the HasValue
            // check, so a row without a CRS reads back with CRS code 0.
            return new Geographic2DObservation(TimeController.SystemFromUtc(item.UtcTime),
                item.Latitude.ToLatitudeFromDbValue(), item.Longitude.ToLongitudeFromDbValue(),
                item.SigmaLatitude.ToLengthFromDbValue(), item.SigmaLongitude.ToLengthFromDbValue(),
                item.CrsCode.HasValue ? item.CrsCode.Value : 0);
        }

        /// <summary>
        /// Pairs the row's raw UtcTime with the observation rebuilt by ToObs. The archive entry
        /// therefore carries the UTC stamp, while the wrapped observation carries the time
        /// converted by SystemFromUtc.
        /// </summary>
        public static ArchiveObservation<Geographic2DObservation> ToArchiveObs(this Geographic2DObs item,
            DateTime utcNow)
        {
            return new ArchiveObservation<Geographic2DObservation>(item.UtcTime, item.ToObs());
        }

        /// <summary>
        /// Validity depends on Elevation alone. SigmaElevation is written through the nullable
        /// conversion whether or not it is valid.
        /// </summary>
        public static bool IsObsValid(this ElevationObservation item)
        {
            return item.Elevation.IsValid;
        }

        public static ElevationObs ToDbObs(this ElevationObservation item, DataSource dataSource)
        {
            return new ElevationObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Elevation = item.Elevation.ToDbValue(),
                SigmaElevation = item.SigmaElevation.ToNullableDbValue()
            };
        }

        /// <summary>
        /// Both the elevation column and the sigma column are read with ToLengthFromDbValue. This
        /// makes it the counterpart of the ToDbValue and ToNullableDbValue calls in the writer
        /// above.
        /// </summary>
        public static ElevationObservation ToObs(this ElevationObs item)
        {
            return new ElevationObservation(TimeController.SystemFromUtc(item.UtcTime),
                item.Elevation.ToLengthFromDbValue(), item.SigmaElevation.ToLengthFromDbValue());
        }

        /// <summary>
        /// Only the heading angle is checked here; the validity of SigmaHeading does not matter.
        /// </summary>
        public static bool IsObsValid(this HeadingObservation item)
        {
            return item.Heading.IsValid;
        }

        /// <summary>
        /// The heading goes through ToDbValue and is read back by ToAngleFromDbValue. Whatever unit
        /// the column uses is fixed by that pair, so both sides must change together.
        /// </summary>
        public static HeadingObs ToDbObs(this HeadingObservation item, DataSource dataSource)
        {
            return new HeadingObs()
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Heading = item.Heading.ToDbValue(),
                SigmaHeading = item.SigmaHeading.ToNullableDbValue()
            };
        }

        /// <summary>
        /// Same wrapping as the Geographic2D variant: the row's UtcTime on the archive entry, and
        /// the SystemFromUtc-converted time inside the observation.
        /// </summary>
        public static ArchiveObservation<ElevationObservation> ToArchiveObs(this ElevationObs item)
        {
            return new ArchiveObservation<ElevationObservation>(item.UtcTime, item.ToObs());
        }

        public static HeadingObservation ToObs(this HeadingObs item)
        {
            return new HeadingObservation(TimeController.SystemFromUtc(item.UtcTime), item.Heading.ToAngleFromDbValue(),
                item.SigmaHeading.ToAngleFromDbValue());
        }

        public static ArchiveObservation<HeadingObservation> ToArchiveObs(this HeadingObs item)
        {
            return new ArchiveObservation<HeadingObservation>(item.UtcTime, item.ToObs());
        }

        /// <summary>
        /// Both angles must be valid, so one good axis is not enough. This differs from the linear
        /// and angular rate kinds further down, which accept any single valid axis.
        /// </summary>
        public static bool IsObsValid(this PitchRollObservation item)
        {
            return item.Pitch.IsValid && item.Roll.IsValid;
        }

        /// <summary>
        /// Although it is named ToObs, this overload builds a PitchRollObs row from an observation.
        /// C# chooses between it and the parameterless reader by the receiver type and the extra
        /// DataSource argument.
        /// </summary>
        public static PitchRollObs ToObs(this PitchRollObservation item, DataSource dataSource)
        {
            return new PitchRollObs()
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Pitch = item.Pitch.ToDbValue(),
                Roll = item.Roll.ToDbValue(),
                SigmaPitch = item.SigmaPitch.ToNullableDbValue(),
                SigmaRoll = item.SigmaRoll.ToNullableDbValue()
            };
        }

        public static PitchRollObservation ToObs(this PitchRollObs item)
        {
            return new PitchRollObservation(TimeController.SystemFromUtc(item.UtcTime), item.Pitch.ToAngleFromDbValue(),
                item.Roll.ToAngleFromDbValue(), item.SigmaPitch.ToAngleFromDbValue(), item.SigmaRoll.ToAngleFromDbValue()
            );
        }

        /// <summary>
        /// Does the job that ToArchiveObs does for other kinds: it wraps the observation rebuilt by
        /// ToObs together with the row's raw UtcTime.
        /// </summary>
        public static ArchiveObservation<PitchRollObservation> FromObs(this PitchRollObs item)
        {
            return new ArchiveObservation<PitchRollObservation>(item.UtcTime, item.ToObs());
        }

        /// <summary>
        /// Both horizontal components must be valid. The sigmas are not checked.
        /// </summary>
        public static bool IsObsValid(this VelocityHorizontalObservation item)
        {
            return item.VelocityX.IsValid && item.VelocityY.IsValid;
        }

        /// <summary>
        /// The reference frame is reduced to a single flag: IsWorldReference is true only for
        /// ReferenceFrame.World. The reader maps false back to Body, so any frame that is not World
        /// comes back as Body after a round trip through the database.
        /// </summary>
        public static VelocityHorizontalObs ToObs(this VelocityHorizontalObservation item, DataSource dataSource)
        {
            return new VelocityHorizontalObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                IsWorldReference = item.ReferenceFrame == ReferenceFrame.World,
                X = item.VelocityX.ToDbValue(),
                Y = item.VelocityY.ToDbValue(),
                SigmaX = item.SigmaVelocityX.ToNullableDbValue(),
                SigmaY = item.SigmaVelocityY.ToNullableDbValue()
            };
        }

        /// <summary>
        /// Constructor arguments are positional: frame, X, Y, then the X sigma and the Y sigma.
        /// Swapping two of the speed conversions here would silently exchange the axes.
        /// </summary>
        public static VelocityHorizontalObservation ToObs(this VelocityHorizontalObs item)
        {
            return new VelocityHorizontalObservation(TimeController.SystemFromUtc(item.UtcTime),
                item.IsWorldReference ? ReferenceFrame.World : ReferenceFrame.Body,
                item.X.ToSpeedFromDbValue(), item.Y.ToSpeedFromDbValue(), item.SigmaX.ToSpeedFromDbValue(),
                item.SigmaY.ToSpeedFromDbValue()
            );
        }

        /// <summary>
        /// Only the vertical component is checked; its sigma goes to a nullable column regardless.
        /// </summary>
        public static bool IsObsValid(this VelocityVerticalObservation item)
        {
            return item.VelocityZ.IsValid;
        }

        public static VelocityVerticalObs ToObs(this VelocityVerticalObservation item, DataSource dataSource)
        {
            return new VelocityVerticalObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Z = item.VelocityZ.ToDbValue(),
                SigmaZ = item.SigmaVelocityZ.ToNullableDbValue()
            };
        }

        public static VelocityVerticalObservation ToObs(this VelocityVerticalObs item)
        {
            return new VelocityVerticalObservation(TimeController.SystemFromUtc(item.UtcTime), item.Z.ToSpeedFromDbValue(),
                item.SigmaZ.ToSpeedFromDbValue()
            );
        }

        public static bool IsObsValid(this SurgeSwayObservation item)
        {
            return item.Surge.IsValid && item.Sway.IsValid;
        }

        /// <summary>
        /// The row is built from surge and sway only. No sigma value is written, and the reader
        /// passes none back.
        /// </summary>
        public static SurgeSwayObs ToObs(this SurgeSwayObservation item, DataSource dataSource)
        {
            return new SurgeSwayObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Surge = item.Surge.ToDbValue(),
                Sway = item.Sway.ToDbValue()
            };
        }

        /// <summary>
        /// Surge and sway are read as lengths through ToLengthFromDbValue, pairing with the
        /// ToDbValue calls in the writer above.
        /// </summary>
        public static SurgeSwayObservation ToObs(this SurgeSwayObs item)
        {
            return new SurgeSwayObservation(TimeController.SystemFromUtc(item.UtcTime),
                item.Surge.ToLengthFromDbValue(), item.Sway.ToLengthFromDbValue()
            );
        }

        public static bool IsObsValid(this YawObservation item)
        {
            return item.Yaw.IsValid;
        }

        /// <summary>
        /// Yaw is stored as a single value without a sigma. The reader rebuilds it with
        /// ToAngleFromDbValue.
        /// </summary>
        public static YawObs ToObs(this YawObservation item, DataSource dataSource)
        {
            return new YawObs()
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Yaw = item.Yaw.ToDbValue()
            };
        }

        public static YawObservation ToObs(this YawObs item)
        {
            return new YawObservation(TimeController.SystemFromUtc(item.UtcTime), item.Yaw.ToAngleFromDbValue());
        }

        public static bool IsObsValid(this HeaveObservation item)
        {
            return item.Heave.IsValid;
        }

        /// <summary>
        /// Heave, like yaw, is a single value without a sigma. It is read back as a length.
        /// </summary>
        public static HeaveObs ToObs(this HeaveObservation item, DataSource dataSource)
        {
            return new HeaveObs()
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Heave = item.Heave.ToDbValue()
            };
        }

        public static HeaveObservation ToObs(this HeaveObs item)
        {
            return new HeaveObservation(TimeController.SystemFromUtc(item.UtcTime), item.Heave.ToLengthFromDbValue());
        }

        public static bool IsObsValid(this ForceObservation item)
        {
            return item.Force.IsValid;
        }

        /// <summary>
        /// Force and its sigma follow the common pattern: the value goes through ToDbValue and the
        /// sigma through the nullable conversion. ToForceFromDbValue reads both back.
        /// </summary>
        public static ForceObs ToObs(this ForceObservation item, DataSource dataSource)
        {
            return new ForceObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Force = item.Force.ToDbValue(),
                SigmaForce = item.SigmaForce.ToNullableDbValue()
            };
        }

        public static ForceObservation ToObs(this ForceObs item)
        {
            return new ForceObservation(TimeController.SystemFromUtc(item.UtcTime), item.Force.ToForceFromDbValue(),
                item.SigmaForce.ToForceFromDbValue());
        }

        /// <summary>
        /// Accepts every 1PPS observation without inspecting it.
        /// </summary>
        public static bool IsObsValid(this OnePpsObservation item)
        {
            return true;
        }

        /// <summary>
        /// PpsUtcTime is assigned to the row unchanged, with no unit conversion.
        /// </summary>
        public static OnePpsObs ToObs(this OnePpsObservation item, DataSource dataSource)
        {
            return new OnePpsObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                PpsUtcTime = item.PpsUtcTime
            };
        }

        public static OnePpsObservation ToObs(this OnePpsObs item)
        {
            // PpsUtcTime is handed back unchanged. Only the observation's own UtcTime goes through
            // SystemFromUtc, so the two times are in different bases after reading.
            return new OnePpsObservation(TimeController.SystemFromUtc(item.UtcTime), item.PpsUtcTime);
        }

        public static bool IsObsValid(this DistanceObservation item)
        {
            return item.Distance.IsValid;
        }

        /// <summary>
        /// Distance is written with ToDbValue, and its sigma with ToNullableDbValue.
        /// </summary>
        public static DistanceObs ToObs(this DistanceObservation item, DataSource dataSource)
        {
            return new DistanceObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Distance = item.Distance.ToDbValue(),
                SigmaDistance = item.SigmaDistance.ToNullableDbValue()
            };
        }

        public static DistanceObservation ToObs(this DistanceObs item)
        {
            return new DistanceObservation(TimeController.SystemFromUtc(item.UtcTime), item.Distance.ToLengthFromDbValue(),
                item.SigmaDistance.ToLengthFromDbValue());
        }

        public static bool IsObsValid(this AngleObservation item)
        {
            return item.Angle.IsValid;
        }

        /// <summary>
        /// The angle and its sigma use the same pairing as heading: ToDbValue when writing and
        /// ToAngleFromDbValue when reading.
        /// </summary>
        public static AngleObs ToObs(this AngleObservation item, DataSource dataSource)
        {
            return new AngleObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Angle = item.Angle.ToDbValue(),
                SigmaAngle = item.SigmaAngle.ToNullableDbValue()
            };
        }

        public static AngleObservation ToObs(this AngleObs item)
        {
            return new AngleObservation(TimeController.SystemFromUtc(item.UtcTime), item.Angle.ToAngleFromDbValue(),
                item.SigmaAngle.ToAngleFromDbValue());
        }

        public static bool IsObsValid(this PressureObservation item)
        {
            return item.Pressure.IsValid;
        }

        /// <summary>
        /// The pressure sigma does not use ToNullableDbValue. When SigmaPressure is invalid, 0 is
        /// stored instead. On read-back, a stored 0 is indistinguishable from a genuine zero sigma,
        /// and both are passed to ToPressureFromDbValue.
        /// </summary>
        public static PressureObs ToObs(this PressureObservation item, DataSource dataSource)
        {
            return new PressureObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Pressure = item.Pressure.ToDbValue(),
                SigmaPressure =
                    item.SigmaPressure.IsValid ? item.SigmaPressure.ToDbValue() : 0
            };
        }

        public static PressureObservation ToObs(this PressureObs item)
        {
            return new PressureObservation(TimeController.SystemFromUtc(item.UtcTime), item.Pressure.ToPressureFromDbValue(),
                item.SigmaPressure.ToPressureFromDbValue());
        }

        public static bool IsObsValid(this TemperatureObservation item)
        {
            return item.Temperature.IsValid;
        }

        /// <summary>
        /// Temperature is stored without a sigma.
        /// </summary>
        public static TemperatureObs ToObs(this TemperatureObservation item, DataSource dataSource)
        {
            return new TemperatureObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Temperature = item.Temperature.ToDbValue()
            };
        }

        public static TemperatureObservation ToObs(this TemperatureObs item)
        {
            return new TemperatureObservation(TimeController.SystemFromUtc(item.UtcTime),
                item.Temperature.ToTemperatureFromDbValue());
        }

        /// <summary>
        /// Accepts every integer observation; the value has no validity to check.
        /// </summary>
        public static bool IsObsValid(this IntegerObservation item)
        {
            return true;
        }

        /// <summary>
        /// The integer is stored as is, with no unit conversion in either direction.
        /// </summary>
        public static IntegerObs ToObs(this IntegerObservation item, DataSource dataSource)
        {
            return new IntegerObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Value
            };
        }

        public static IntegerObservation ToObs(this IntegerObs item)
        {
            return new IntegerObservation(TimeController.SystemFromUtc(item.UtcTime), item.Value);
        }

        /// <summary>
        /// Validity comes from the IsValid() extension on the plain double value, not from a unit
        /// type's IsValid property.
        /// </summary>
        public static bool IsObsValid(this DoubleObservation item)
        {
            return item.Value.IsValid();
        }

        /// <summary>
        /// The raw double is stored unchanged, and the reader passes it straight back.
        /// </summary>
        public static DoubleObs ToObs(this DoubleObservation item, DataSource dataSource)
        {
            return new DoubleObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Value
            };
        }

        public static DoubleObservation ToObs(this DoubleObs item)
        {
            return new DoubleObservation(TimeController.SystemFromUtc(item.UtcTime), item.Value);
        }

        /// <summary>
        /// All three coordinates must be valid. The accuracies are not checked, and they go to
        /// nullable columns.
        /// </summary>
        public static bool IsObsValid(this UsblObservation item)
        {
            return item.XValue.IsValid && item.YValue.IsValid && item.ZValue.IsValid;
        }

        /// <summary>
        /// Maps the reference enum to its stored integer: Relative is 0, Geographic 1 and
        /// Geocentric 2. Any other value throws NotImplementedException. A new enum member
        /// therefore needs a code here, and the same code in DbIntToUsblReference, before
        /// observations using it can be written.
        /// </summary>
        public static int UsblReferenceToDbInt(UsblReference usblRef)
        {
            switch (usblRef)
            {
                case UsblReference.Relative: return 0;
                case UsblReference.Geographic: return 1;
                case UsblReference.Geocentric: return 2;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Inverse of UsblReferenceToDbInt. A stored integer outside 0 to 2, for example 3, throws
        /// NotImplementedException, and that exception surfaces from the USBL ToObs reader while it
        /// rebuilds the row.
        /// </summary>
        public static UsblReference DbIntToUsblReference(int dbInt)
        {
            switch (dbInt)
            {
                case 0: return UsblReference.Relative;
                case 1: return UsblReference.Geographic;
                case 2: return UsblReference.Geocentric;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Code is stored as given, and the reference is stored as its integer code. The three
        /// accuracies land in the Sigma columns through the nullable conversion.
        /// </summary>
        public static UsblObs ToObs(this UsblObservation item, DataSource dataSource)
        {
            return new UsblObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Code = item.Code,
                UsblReference = UsblReferenceToDbInt(item.UsblReference),
                X = item.XValue.ToDbValue(),
                Y = item.YValue.ToDbValue(),
                Z = item.ZValue.ToDbValue(),
                SigmaX = item.AccuracyX.ToNullableDbValue(),
                SigmaY = item.AccuracyY.ToNullableDbValue(),
                SigmaZ = item.AccuracyZ.ToNullableDbValue()
            };
        }

        /// <summary>
        /// The constructor receives SigmaX as its last argument, and the object initializer then
        /// sets UsblReference, AccuracyX, AccuracyY and AccuracyZ. Initializers run after the
        /// constructor, so these four properties end up holding the initializer's values.
        /// </summary>
        public static UsblObservation ToObs(this UsblObs item)
        {
            return new UsblObservation(TimeController.SystemFromUtc(item.UtcTime), item.Code,
                item.X.ToLengthFromDbValue(), item.Y.ToLengthFromDbValue(), item.Z.ToLengthFromDbValue(),
                item.SigmaX.ToLengthFromDbValue())
            {
                UsblReference = DbIntToUsblReference(item.UsblReference),
                AccuracyX = item.SigmaX.ToLengthFromDbValue(),
                AccuracyY = item.SigmaY.ToLengthFromDbValue(),
                AccuracyZ = item.SigmaZ.ToLengthFromDbValue()
            };
        }

        /// <summary>
        /// The writer stores no string field, and the reader supplies string.Empty as the second
        /// constructor argument. The remaining arguments come in pairs in this order: slope
        /// distance, vertical angle, horizontal angle, each followed by its sigma.
        /// </summary>
        public static TotalStationObservation ToObs(this TotalStationObs item)
        {
            return new TotalStationObservation(TimeController.SystemFromUtc(item.UtcTime), string.Empty,
                item.SlopeDistance.ToLengthFromDbValue(), item.SlopeDistanceSigma.ToLengthFromDbValue(),
                item.VerticalAngle.ToAngleFromDbValue(), item.VerticalAngleSigma.ToAngleFromDbValue(),
                item.HorizontalAngle.ToAngleFromDbValue(), item.HorizontalAngleSigma.ToAngleFromDbValue());
        }

        /// <summary>
        /// Here the Accuracy properties are written to the Sigma columns through plain ToDbValue,
        /// not the nullable conversion that most other sigmas use.
        /// </summary>
        public static TotalStationObs ToObs(this TotalStationObservation item, DataSource dataSource)
        {
            return new TotalStationObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,

                HorizontalAngle = item.HorizontalAngle.ToDbValue(),
                HorizontalAngleSigma = item.HorizontalAngleAccuracy.ToDbValue(),
                SlopeDistance = item.SlopeDistance.ToDbValue(),
                SlopeDistanceSigma = item.SlopeDistanceAccuracy.ToDbValue(),
                VerticalAngle = item.VerticalAngle.ToDbValue(),
                VerticalAngleSigma = item.VerticalAngleAccuracy.ToDbValue()
            };
        }

        /// <summary>
        /// Only the speed itself is checked.
        /// </summary>
        public static bool IsObsValid(this SpeedObservation item)
        {
            return item.Speed.IsValid;
        }

        /// <summary>
        /// Speed is stored in a column named Value, with no sigma. ToSpeedFromDbValue reads it
        /// back.
        /// </summary>
        public static SpeedObs ToObs(this SpeedObservation item, DataSource dataSource)
        {
            return new SpeedObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Speed.ToDbValue()
            };
        }

        public static SpeedObservation ToObs(this SpeedObs item)
        {
            return new SpeedObservation(TimeController.SystemFromUtc(item.UtcTime), item.Value.ToSpeedFromDbValue());
        }

        public static bool IsObsValid(this ConductivityObservation item)
        {
            return item.Conductivity.IsValid;
        }

        /// <summary>
        /// Conductivity is likewise stored in a Value column and rebuilt with
        /// ToConductivityFromDbValue.
        /// </summary>
        public static ConductivityObs ToObs(this ConductivityObservation item, DataSource dataSource)
        {
            return new ConductivityObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Conductivity.ToDbValue()
            };
        }

        public static ConductivityObservation ToObs(this ConductivityObs item)
        {
            return new ConductivityObservation(TimeController.SystemFromUtc(item.UtcTime),
                item.Value.ToConductivityFromDbValue());
        }

        /// <summary>
        /// All seven quantities must be valid, including the radius and the three accuracies. This
        /// matches the writer, which stores each of them through ToDbValue rather than the nullable
        /// form.
        /// </summary>
        public static bool IsObsValid(this RelativePositionObservation item)
        {
            return item.XValue.IsValid && item.YValue.IsValid && item.ZValue.IsValid && item.Radius.IsValid &&
                   item.AccuracyX.IsValid && item.AccuracyY.IsValid && item.AccuracyZ.IsValid;
        }

        public static RelativePositionObs ToObs(this RelativePositionObservation item, DataSource dataSource)
        {
            return new RelativePositionObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                XValue = item.XValue.ToDbValue(),
                YValue = item.YValue.ToDbValue(),
                ZValue = item.ZValue.ToDbValue(),
                AccuracyX = item.AccuracyX.ToDbValue(),
                AccuracyY = item.AccuracyY.ToDbValue(),
                AccuracyZ = item.AccuracyZ.ToDbValue(),
                Radius = item.Radius.ToDbValue()
            };
        }

        /// <summary>
        /// The constructor takes only the time. Each length, including the radius and the
        /// accuracies, is then set through the object initializer.
        /// </summary>
        public static RelativePositionObservation ToObs(this RelativePositionObs item)
        {
            return new RelativePositionObservation(TimeController.SystemFromUtc(item.UtcTime))
            {
                XValue = item.XValue.ToLengthFromDbValue(), YValue = item.YValue.ToLengthFromDbValue(),
                ZValue = item.ZValue.ToLengthFromDbValue(), Radius = item.Radius.ToLengthFromDbValue(),
                AccuracyX = item.AccuracyX.ToLengthFromDbValue(), AccuracyY = item.AccuracyY.ToLengthFromDbValue(),
                AccuracyZ = item.AccuracyZ.ToLengthFromDbValue()
            };
        }

        public static bool IsObsValid(this TorqueObservation item)
        {
            return item.Torque.IsValid;
        }

        /// <summary>
        /// The torque sigma column is not nullable, so, as for pressure sigma, an invalid sigma is
        /// written as 0.
        /// </summary>
        public static TorqueObs ToObs(this TorqueObservation item, DataSource dataSource)
        {
            // The torque is paired with ToTorqueFromDbValue when reading. SigmaTorque passes
            // through the same reader, so a stored 0 comes back as a zero torque sigma.
            return new TorqueObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Torque = item.Torque.ToDbValue(),
                SigmaTorque = item.SigmaTorque.IsValid ? item.SigmaTorque.ToDbValue() : 0
            };
        }

        public static TorqueObservation ToObs(this TorqueObs item)
        {
            return new TorqueObservation(TimeController.SystemFromUtc(item.UtcTime), item.Torque.ToTorqueFromDbValue(),
                item.SigmaTorque.ToTorqueFromDbValue());
        }

        /// <summary>
        /// Accepts every boolean observation.
        /// </summary>
        public static bool IsObsValid(this BooleanObservation item)
        {
            return true;
        }

        public static BooleanObs ToObs(this BooleanObservation item, DataSource dataSource)
        {
            return new BooleanObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Value
            };
        }

        public static BooleanObservation ToObs(this BooleanObs item)
        {
            // The row's Value is a nullable bool, and .Value on a null column throws
            // InvalidOperationException. A row must therefore hold true or false to be read back.
            return new BooleanObservation(TimeController.SystemFromUtc(item.UtcTime), item.Value.Value);
        }

        /// <summary>
        /// Valid when at least one axis is valid, so an observation with only Z valid passes. To
        /// match, the writer puts each axis through ToNullableDbValue, the same conversion used for
        /// optional sigma columns elsewhere.
        /// </summary>
        public static bool IsObsValid(this LinearVelocityObservation item)
        {
            return item.XVelocity.IsValid || item.YVelocity.IsValid || item.ZVelocity.IsValid;
        }

        public static LinearVelocityObs ToObs(this LinearVelocityObservation item, DataSource dataSource)
        {
            // The frame is stored as the enum's underlying integer and read back with a plain
            // cast. Renumbering ReferenceFrame members would change the meaning of existing rows.
            // A stored integer that matches no member still casts without error.
            return new LinearVelocityObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Reference = (int) item.ReferenceFrame,
                X = item.XVelocity.ToNullableDbValue(),
                Y = item.YVelocity.ToNullableDbValue(),
                Z = item.ZVelocity.ToNullableDbValue(),
                XSigma = item.XVelocitySigma.ToNullableDbValue(),
                YSigma = item.YVelocitySigma.ToNullableDbValue(),
                ZSigma = item.ZVelocitySigma.ToNullableDbValue()
            };
        }

        public static LinearVelocityObservation ToObs(this LinearVelocityObs item)
        {
            // Arguments are positional: frame, X, Y and Z, then their sigmas in the same order.
            return new LinearVelocityObservation(TimeController.SystemFromUtc(item.UtcTime),
                (ReferenceFrame) item.Reference,
                item.X.ToSpeedFromDbValue(),
                item.Y.ToSpeedFromDbValue(), item.Z.ToSpeedFromDbValue(),
                item.XSigma.ToSpeedFromDbValue(),
                item.YSigma.ToSpeedFromDbValue(), item.ZSigma.ToSpeedFromDbValue());
        }

        /// <summary>
        /// Linear acceleration uses the same rule as linear velocity: any single valid axis is
        /// enough.
        /// </summary>
        public static bool IsObsValid(this LinearAccelerationObservation item)
        {
            return item.XAcceleration.IsValid || item.YAcceleration.IsValid || item.ZAcceleration.IsValid;
        }

        public static LinearAccelerationObs ToObs(this LinearAccelerationObservation item, DataSource dataSource)
        {
            return new LinearAccelerationObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Reference = (int)item.ReferenceFrame,
                X = item.XAcceleration.ToNullableDbValue(),
                Y = item.YAcceleration.ToNullableDbValue(),
                Z = item.ZAcceleration.ToNullableDbValue(),
                XSigma = item.XAccelerationSigma.ToNullableDbValue(),
                YSigma = item.YAccelerationSigma.ToNullableDbValue(),
                ZSigma = item.ZAccelerationSigma.ToNullableDbValue()
            };
        }

        /// <summary>
        /// The frame integer is cast back to ReferenceFrame without a range check. The six values
        /// are read with ToLinearAccelerationFromDbValue in X, Y, Z order, first the values and
        /// then the sigmas.
        /// </summary>
        public static LinearAccelerationObservation ToObs(this LinearAccelerationObs item)
        {
            return new LinearAccelerationObservation(TimeController.SystemFromUtc(item.UtcTime), (ReferenceFrame)item.Reference, item.X.ToLinearAccelerationFromDbValue(),
                item.Y.ToLinearAccelerationFromDbValue(), item.Z.ToLinearAccelerationFromDbValue(), item.XSigma.ToLinearAccelerationFromDbValue(),
                item.YSigma.ToLinearAccelerationFromDbValue(), item.ZSigma.ToLinearAccelerationFromDbValue());
        }


        /// <summary>
        /// Any one of heading, pitch or roll rate being valid is enough to accept the observation.
        /// </summary>
        public static bool IsObsValid(this AngularVelocityObservation item)
        {
            return item.HeadingVelocity.IsValid || item.PitchVelocity.IsValid || item.RollVelocity.IsValid;
        }

        /// <summary>
        /// The row fields are named, so their order here does not matter. The reader, however,
        /// passes them positionally.
        /// </summary>
        public static AngularVelocityObs ToObs(this AngularVelocityObservation item, DataSource dataSource)
        {
            return new AngularVelocityObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Reference = (int)item.ReferenceFrame,
                Pitch = item.PitchVelocity.ToNullableDbValue(),
                Roll = item.RollVelocity.ToNullableDbValue(),
                Heading = item.HeadingVelocity.ToNullableDbValue(),
                PitchSigma = item.PitchVelocitySigma.ToNullableDbValue(),
                RollSigma = item.RollVelocitySigma.ToNullableDbValue(),
                HeadingSigma = item.HeadingVelocitySigma.ToNullableDbValue()
            };
        }

        public static AngularVelocityObservation ToObs(this AngularVelocityObs item)
        {
            // The constructor takes pitch, roll and heading, then their sigmas in the same order.
            // Reordering these arguments would silently exchange the axes.
            return new AngularVelocityObservation(TimeController.SystemFromUtc(item.UtcTime), (ReferenceFrame)item.Reference, item.Pitch.ToAngularVelocityFromDbValue(),
                item.Roll.ToAngularVelocityFromDbValue(), item.Heading.ToAngularVelocityFromDbValue(), item.PitchSigma.ToAngularVelocityFromDbValue(),
                item.RollSigma.ToAngularVelocityFromDbValue(), item.HeadingSigma.ToAngularVelocityFromDbValue());
        }


        /// <summary>
        /// Angular acceleration follows the same any-axis rule as angular velocity.
        /// </summary>
        public static bool IsObsValid(this AngularAccelerationObservation item)
        {
            return item.HeadingAcceleration.IsValid || item.PitchAcceleration.IsValid || item.RollAcceleration.IsValid;
        }

        public static AngularAccelerationObs ToObs(this AngularAccelerationObservation item, DataSource dataSource)
        {
            return new AngularAccelerationObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Reference = (int)item.ReferenceFrame,
                Pitch = item.PitchAcceleration.ToNullableDbValue(),
                Roll = item.RollAcceleration.ToNullableDbValue(),
                Heading = item.HeadingAcceleration.ToNullableDbValue(),
                PitchSigma = item.PitchAccelerationSigma.ToNullableDbValue(),
                RollSigma = item.RollAccelerationSigma.ToNullableDbValue(),
                HeadingSigma = item.HeadingAccelerationSigma.ToNullableDbValue()
            };
        }

        public static AngularAccelerationObservation ToObs(this AngularAccelerationObs item)
        {
            // The reader has the same positional order as the angular velocity reader: pitch,
            // roll, heading, then the matching sigmas.
            return new AngularAccelerationObservation(TimeController.SystemFromUtc(item.UtcTime), (ReferenceFrame)item.Reference, item.Pitch.ToAngularAccelerationFromDbValue(),
                item.Roll.ToAngularAccelerationFromDbValue(), item.Heading.ToAngularAccelerationFromDbValue(), item.PitchSigma.ToAngularAccelerationFromDbValue(),
                item.RollSigma.ToAngularAccelerationFromDbValue(), item.HeadingSigma.ToAngularAccelerationFromDbValue());
        }

        /// <summary>
        /// All three offsets must be valid. The sigmas are optional and go to nullable columns.
        /// </summary>
        public static bool IsObsValid(this LeverArmObservation item)
        {
            return item.X.IsValid && item.Y.IsValid && item.Z.IsValid;
        }

        public static LeverArmObs ToObs(this LeverArmObservation item, DataSource dataSource)
        {
            return new LeverArmObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                X = item.X.ToDbValue(),
                Y = item.Y.ToDbValue(),
                Z = item.Z.ToDbValue(),
                XSigma = item.XSigma.ToNullableDbValue(),
                YSigma = item.YSigma.ToNullableDbValue(),
                ZSigma = item.ZSigma.ToNullableDbValue()
            };
        }

        /// <summary>
        /// The sigmas use ToNullableLengthFromDbValue, not the ToLengthFromDbValue used for sigmas
        /// elsewhere, and they are set through the initializer after the constructor has taken X, Y
        /// and Z.
        /// </summary>
        public static LeverArmObservation ToObs(this LeverArmObs item)
        {
            return new LeverArmObservation(TimeController.SystemFromUtc(item.UtcTime), item.X.ToLengthFromDbValue(),
                       item.Y.ToLengthFromDbValue(), item.Z.ToLengthFromDbValue())
            {
                XSigma = item.XSigma.ToNullableLengthFromDbValue(),
                YSigma = item.YSigma.ToNullableLengthFromDbValue(),
                ZSigma = item.ZSigma.ToNullableLengthFromDbValue()
            };
        }

        public static bool IsObsValid(this DensityObservation item)
        {
            return item.Density.IsValid;
        }

        /// <summary>
        /// Density goes through ToDbValue. Its sigma comes from SigmaDensity but is stored in a
        /// column named DensitySigma.
        /// </summary>
        public static DensityObs ToObs(this DensityObservation item, DataSource dataSource)
        {
            return new DensityObs()
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Density = item.Density.ToDbValue(),
                DensitySigma = item.SigmaDensity.ToNullableDbValue()
            };
        }

        public static DensityObservation ToObs(this DensityObs item)
        {
            return new DensityObservation(TimeController.SystemFromUtc(item.UtcTime), item.Density.ToDensityFromDbValue(), item.DensitySigma.ToDensityFromDbValue());
        }

        /// <summary>
        /// Null, empty or whitespace-only text, for example a value of only spaces, is rejected.
        /// Accepted text is stored unchanged.
        /// </summary>
        public static bool IsObsValid(this StringObservation item)
        {
            return !string.IsNullOrWhiteSpace(item.Value);
        }

        public static StringObs ToObs(this StringObservation item, DataSource dataSource)
        {
            return new StringObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Value
            };
        }

        public static StringObservation ToObs(this StringObs item)
        {
            return new StringObservation(TimeController.SystemFromUtc(item.UtcTime), item.Value);
        }

        /// <summary>
        /// Accepts every TimeSpan observation.
        /// </summary>
        public static bool IsObsValid(this TimeSpanObservation item)
        {
            return true;
        }

        /// <summary>
        /// The span goes through ToDbValue and comes back through ToTimeSpanFromDbValue, so these
        /// two conversions must stay paired.
        /// </summary>
        public static TimeSpanObs ToObs(this TimeSpanObservation item, DataSource dataSource)
        {
            return new TimeSpanObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Value = item.Value.ToDbValue()
            };
        }

        public static TimeSpanObservation ToObs(this TimeSpanObs item)
        {
            return new TimeSpanObservation(TimeController.SystemFromUtc(item.UtcTime), item.Value.ToTimeSpanFromDbValue());
        }

        /// <summary>
        /// Both the distance and the angle must be valid. Neither has a sigma column.
        /// </summary>
        public static bool IsObsValid(this DistanceAngleObservation item)
        {
            return item.Distance.IsValid && item.Angle.IsValid;
        }

        public static DistanceAngleObs ToObs(this DistanceAngleObservation item, DataSource dataSource)
        {
            return new DistanceAngleObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Distance = item.Distance.ToDbValue(),
                Angle = item.Angle.ToDbValue()
            };
        }

        public static DistanceAngleObservation ToObs(this DistanceAngleObs item)
        {
            return new DistanceAngleObservation(TimeController.SystemFromUtc(item.UtcTime), item.Distance.ToLengthFromDbValue(),
                item.Angle.ToAngleFromDbValue());
        }

        /// <summary>
        /// Both the position and the station must be valid. Count is not checked and is stored as
        /// given.
        /// </summary>
        public static bool IsObsValid(this EventObservation item)
        {
            return item.Position.IsValid && item.Station.IsValid;
        }

        /// <summary>
        /// This writer does not use the ToDbValue helpers. Latitude and longitude are stored as
        /// DecimalDegrees and the station as Metres, and the reader rebuilds them with FromDegrees
        /// and FromMetres, so both sides agree on degrees and metres.
        /// </summary>
        public static EventObs ToObs(this EventObservation item, DataSource dataSource)
        {
            return new EventObs
            {
                DataSourceId = dataSource.Id,
                UtcTime = item.UtcTime,
                Latitude = item.Position.Lat.DecimalDegrees,
                Longitude = item.Position.Lon.DecimalDegrees,
                CrsCode = item.Position.CrsCode,
                Station = item.Station.Metres,
                Count = item.Count
            };
        }

        public static EventObservation ToObs(this EventObs item)
        {
            // The row's CrsCode is nullable, and GetValueOrDefault turns null into 0. This is the
            // same fallback the Geographic2D reader reaches with its HasValue check.
            return new EventObservation(TimeController.SystemFromUtc(item.UtcTime),
                new Common.Coordinates.Geographic2D(Common.Units.Latitude.FromDegrees(item.Latitude),
                    Common.Units.Longitude.FromDegrees(item.Longitude)) { CrsCode = item.CrsCode.GetValueOrDefault() },
                Common.Units.Length.FromMetres(item.Station), item.Count);
        }

    }
}
