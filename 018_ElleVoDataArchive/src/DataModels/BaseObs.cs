/*
 * Defines the shared base for archived observation records, which carries a data source id, a UTC
 * timestamp, an optional rejection flag and per-type hooks for display and querying. Data
 * annotation attributes map these records to database columns and indexes. A generic static helper
 * takes an IQueryable or a set of grouped results and forwards them to the static roll-up method
 * of the concrete observation type that exactly matches T. It also builds the aggregate function
 * for the requested statistic, which the per-type RollUp methods receive. Geo2DResult is a plain
 * holder for a latitude/longitude pair, a count and an optional CRS code.
 */
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.DataArchive.DataAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ElleVo.DataArchive.Query.Models;

namespace ElleVo.DataArchive.DataModels
{
    /// <summary>
    /// Abstract root of every stored observation type; subclasses supply the core observation, the
    /// display text and, optionally, query values and expressions.
    /// </summary>
    public abstract class BaseObs
    {
        /// <summary>
        /// Backing field for UtcTime; it only ever holds values that have passed through the
        /// setter's ToKindUtc conversion.
        /// </summary>
        private DateTime utcTime;

        public int Id { get; set; }

        /// <summary>
        /// Indexed because observations are looked up per data source.
        /// </summary>
        [Index]
        public int DataSourceId { get; set; }

        /// <summary>
        /// Stored as datetime2, which on SQL Server has a wider range and finer precision than the
        /// legacy datetime type; indexed for time-range filtering.
        /// </summary>
        [Index]
        [Column(TypeName = "datetime2")]
        public DateTime UtcTime
        {
            get
            {
                return utcTime;
            }
            set
            {
                // Every assignment, including one made during materialization from the database,
                // is routed through ToKindUtc, so code reading UtcTime never sees the raw incoming
                // value.
                utcTime = value.ToKindUtc();
            }
        }

        /// <summary>
        /// Not mapped, so it is never stored; it is recomputed from UtcTime on every read.
        /// </summary>
        [NotMapped]
        public string DisplayTime => UtcTime.ToDateTimeFromDbValue().ToUserString();

        /// <summary>
        /// Nullable, so three states are possible: null, true and false.
        /// </summary>
        public bool? Rejected { get; set; }

        /// <summary>
        /// Each subclass converts its stored row back into the core Observation model.
        /// </summary>
        public abstract Observation GetCoreObs();

        public abstract string GetDisplayText();

        /// <summary>
        /// Default used by types that do not override it: NaN for any field and table, so callers
        /// must handle NaN rather than expect a number.
        /// </summary>
        public virtual double QueryValue(string field, string table)
        {
            return double.NaN;
        }

        /// <summary>
        /// Default returns null, so a type that does not override it offers no expression for any
        /// field.
        /// </summary>
        public virtual Expression GetExpression(string field)
        {
            return null;
        }
    }

	/// <summary>
	/// Generic dispatcher that routes roll-up calls by T to the matching concrete type's static
	/// methods.
	/// </summary>
	public static class QueryExtensions<T> where T : BaseObs
	{
		/// <summary>
		/// Compares typeof(T) for exact equality, so a subclass of a listed type does not match its
		/// parent's branch. The query is cast to the concrete IQueryable, the type's own
		/// GetRollUpAsync is awaited, and the result is cast back with as. Any T without a branch
		/// falls through to NotImplementedException.
		/// </summary>
		public static async Task<RollUpObservation<T>> GetRollUpAsync(IQueryable<T> query, StatOption outputType)
		{
			if (typeof(T) == typeof(Geographic2DObs))
			{
				return await Geographic2DObs.GetRollUpAsync(query as IQueryable<Geographic2DObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(ElevationObs))
			{
				return await ElevationObs.GetRollUpAsync(query as IQueryable<ElevationObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(HeadingObs))
			{
				return await HeadingObs.GetRollUpAsync(query as IQueryable<HeadingObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(PitchRollObs))
			{
				return await PitchRollObs.GetRollUpAsync(query as IQueryable<PitchRollObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(VelocityHorizontalObs))
			{
				return await VelocityHorizontalObs.GetRollUpAsync(query as IQueryable<VelocityHorizontalObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(VelocityVerticalObs))
			{
				return await VelocityVerticalObs.GetRollUpAsync(query as IQueryable<VelocityVerticalObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(SurgeSwayObs))
			{
				return await SurgeSwayObs.GetRollUpAsync(query as IQueryable<SurgeSwayObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(YawObs))
			{
				return await YawObs.GetRollUpAsync(query as IQueryable<YawObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(HeaveObs))
			{
				return await HeaveObs.GetRollUpAsync(query as IQueryable<HeaveObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(ForceObs))
			{
				return await ForceObs.GetRollUpAsync(query as IQueryable<ForceObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(DistanceObs))
			{
				return await DistanceObs.GetRollUpAsync(query as IQueryable<DistanceObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(AngleObs))
			{
				return await AngleObs.GetRollUpAsync(query as IQueryable<AngleObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(PressureObs))
			{
				return await PressureObs.GetRollUpAsync(query as IQueryable<PressureObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(TorqueObs))
			{
				return await TorqueObs.GetRollUpAsync(query as IQueryable<TorqueObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(TemperatureObs))
			{
				return await TemperatureObs.GetRollUpAsync(query as IQueryable<TemperatureObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(IntegerObs))
			{
				return await IntegerObs.GetRollUpAsync(query as IQueryable<IntegerObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(DoubleObs))
			{
				return await DoubleObs.GetRollUpAsync(query as IQueryable<DoubleObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(UsblObs))
			{
				return await UsblObs.GetRollUpAsync(query as IQueryable<UsblObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(TotalStationObs))
			{
				return await TotalStationObs.GetRollUpAsync(query as IQueryable<TotalStationObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(SpeedObs))
			{
				return await SpeedObs.GetRollUpAsync(query as IQueryable<SpeedObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(ConductivityObs))
			{
				return await ConductivityObs.GetRollUpAsync(query as IQueryable<ConductivityObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(RelativePositionObs))
			{
				return await RelativePositionObs.GetRollUpAsync(query as IQueryable<RelativePositionObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(LinearVelocityObs))
			{
				return await LinearVelocityObs.GetRollUpAsync(query as IQueryable<LinearVelocityObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(LinearAccelerationObs))
			{
				return await LinearAccelerationObs.GetRollUpAsync(query as IQueryable<LinearAccelerationObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(AngularVelocityObs))
			{
				return await AngularVelocityObs.GetRollUpAsync(query as IQueryable<AngularVelocityObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(AngularAccelerationObs))
			{
				return await AngularAccelerationObs.GetRollUpAsync(query as IQueryable<AngularAccelerationObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(LeverArmObs))
			{
				return await LeverArmObs.GetRollUpAsync(query as IQueryable<LeverArmObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(DensityObs))
			{
				return await DensityObs.GetRollUpAsync(query as IQueryable<DensityObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(TimeSpanObs))
			{
				return await TimeSpanObs.GetRollUpAsync(query as IQueryable<TimeSpanObs>, outputType) as RollUpObservation<T>;
			}
			if (typeof(T) == typeof(DistanceAngleObs))
			{
				return await DistanceAngleObs.GetRollUpAsync(query as IQueryable<DistanceAngleObs>, outputType) as RollUpObservation<T>;
			}
            if(typeof(T) == typeof(EventObs))
            {
                return await EventObs.GetRollUpAsync(query as IQueryable<EventObs>, outputType) as RollUpObservation<T>;
            }
			// Reached only when T equals none of the types checked above.
			throw new NotImplementedException("GetRollUpAsync");
		}
        /// <summary>
        /// Builds the function that merges per-group pairs, with the group value in Item1 and the
        /// group count in Item2, into a single value for the chosen statistic.
        /// </summary>
        private static Func<IEnumerable<ValueTuple<double, int>>, double> GetRollUpMethod(StatOption option)
		{
			switch (option)
			{
			    case StatOption.Average:
				    // Count-weighted mean. For example, (10, 2) and (20, 3) give (20 + 60) / 5 =
				    // 16. An empty sequence yields 0 / 0, which is NaN.
				    return
				    	(s =>
						s.Sum(t => t.Item1 * t.Item2) /
					    s.Sum(t => t.Item2));
                // Ignores counts and takes the smallest group value; on an empty sequence LINQ Min
                // throws InvalidOperationException.
                case StatOption.Min:
					    return (s => s.Min(t => t.Item1));
			    // Ignores counts and takes the largest group value; on an empty sequence LINQ Max
			    // throws InvalidOperationException.
			    case StatOption.Max:
			    	return (s => s.Max(t => t.Item1));
			    // Pools values weighted by count − 1 and takes the square root. For example, (2.0,
			    // 3) and (4.0, 5) give (4·2 + 16·4) / (2 + 4) = 72 / 6 = 12, so the result is
			    // about 3.46. When every count is 1 the division is 0 / 0, so the result is NaN.
			    case StatOption.StandardDeviation:
			    	return
			    		(s =>
			    		Math.Sqrt(s.Sum(t => t.Item1 * t.Item1 * (t.Item2 - 1)) /
			    		(s.Sum(t => t.Item2 - 1))));

                // Any StatOption without a case, for example one added to the enum later, throws
                // here.
                default:
				    throw new ArgumentOutOfRangeException(nameof(option),option, null);
			}
		}

        /// <summary>
        /// Maps a StatOption to a plain aggregate over doubles. Only Average, Min and Max are
        /// supported; any other option throws ArgumentOutOfRangeException.
        /// </summary>
        private static Func<IEnumerable<double>, double> GetRollUpQueryMethod(StatOption option)
        {
            switch (option)
            {
                case StatOption.Average:
                    return (s => s.Average());
                case StatOption.Min:
                    return (s => s.Min());
                case StatOption.Max:
                    return (s => s.Max());

                default:
                    throw new ArgumentOutOfRangeException(nameof(option), option, null);
            }
        }


        /// <summary>
        /// Combines already rolled-up groups into one observation of type T, using the same exact
        /// typeof(T) dispatch and as casts as GetRollUpAsync.
        /// </summary>
        public static T RollUp(IEnumerable<RollUpObservation<T>> items, StatOption outputType)
		{
            // Resolved before the type checks, so an unsupported StatOption throws
            // ArgumentOutOfRangeException even when T has no branch.
            var rollupMethod = GetRollUpMethod(outputType);
			// Each branch casts items to the concrete RollUpObservation sequence and hands it,
			// together with the aggregate function, to that type's static RollUp.
			if (typeof(T) == typeof(Geographic2DObs))
			{
				return Geographic2DObs.RollUp(items as IEnumerable<RollUpObservation<Geographic2DObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(ElevationObs))
			{
				return ElevationObs.RollUp(items as IEnumerable<RollUpObservation<ElevationObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(AngleObs))
			{
				return AngleObs.RollUp(items as IEnumerable<RollUpObservation<AngleObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(ForceObs))
			{
				return ForceObs.RollUp(items as IEnumerable<RollUpObservation<ForceObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(DistanceObs))
			{
				return DistanceObs.RollUp(items as IEnumerable<RollUpObservation<DistanceObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(SpeedObs))
			{
				return SpeedObs.RollUp(items as IEnumerable<RollUpObservation<SpeedObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(HeadingObs))
			{
				return HeadingObs.RollUp(items as IEnumerable<RollUpObservation<HeadingObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(PitchRollObs))
			{
				return PitchRollObs.RollUp(items as IEnumerable<RollUpObservation<PitchRollObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(VelocityHorizontalObs))
			{
				return VelocityHorizontalObs.RollUp(items as IEnumerable<RollUpObservation<VelocityHorizontalObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(VelocityVerticalObs))
			{
				return VelocityVerticalObs.RollUp(items as IEnumerable<RollUpObservation<VelocityVerticalObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(SurgeSwayObs))
			{
				return SurgeSwayObs.RollUp(items as IEnumerable<RollUpObservation<SurgeSwayObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(YawObs))
			{
				return YawObs.RollUp(items as IEnumerable<RollUpObservation<YawObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(HeaveObs))
			{
				return HeaveObs.RollUp(items as IEnumerable<RollUpObservation<HeaveObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(AltitudeObs))
			{
				return AltitudeObs.RollUp(items as IEnumerable<RollUpObservation<AltitudeObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(AngularAccelerationObs))
			{
				return AngularAccelerationObs.RollUp(items as IEnumerable<RollUpObservation<AngularAccelerationObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(AngularVelocityObs))
			{
				return AngularVelocityObs.RollUp(items as IEnumerable<RollUpObservation<AngularVelocityObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(BooleanObs))
			{
				return BooleanObs.RollUp(items as IEnumerable<RollUpObservation<BooleanObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(ConductivityObs))
			{
				return ConductivityObs.RollUp(items as IEnumerable<RollUpObservation<ConductivityObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(DensityObs))
			{
				return DensityObs.RollUp(items as IEnumerable<RollUpObservation<DensityObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(DistanceAngleObs))
			{
				return DistanceAngleObs.RollUp(items as IEnumerable<RollUpObservation<DistanceAngleObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(DoubleObs))
			{
				return DoubleObs.RollUp(items as IEnumerable<RollUpObservation<DoubleObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(IntegerObs))
			{
				return IntegerObs.RollUp(items as IEnumerable<RollUpObservation<IntegerObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(LeverArmObs))
			{
				return LeverArmObs.RollUp(items as IEnumerable<RollUpObservation<LeverArmObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(LinearAccelerationObs))
			{
				return LinearAccelerationObs.RollUp(items as IEnumerable<RollUpObservation<LinearAccelerationObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(LinearVelocityObs))
			{
				return LinearVelocityObs.RollUp(items as IEnumerable<RollUpObservation<LinearVelocityObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(PressureObs))
			{
				return PressureObs.RollUp(items as IEnumerable<RollUpObservation<PressureObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(RelativePositionObs))
			{
				return RelativePositionObs.RollUp(items as IEnumerable<RollUpObservation<RelativePositionObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(StringObs))
			{
				return StringObs.RollUp(items as IEnumerable<RollUpObservation<StringObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(TemperatureObs))
			{
				return TemperatureObs.RollUp(items as IEnumerable<RollUpObservation<TemperatureObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(TimeSpanObs))
			{
				return TimeSpanObs.RollUp(items as IEnumerable<RollUpObservation<TimeSpanObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(TorqueObs))
			{
				return TorqueObs.RollUp(items as IEnumerable<RollUpObservation<TorqueObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(TotalStationObs))
			{
				return TotalStationObs.RollUp(items as IEnumerable<RollUpObservation<TotalStationObs>>, rollupMethod) as T;
			}
			if (typeof(T) == typeof(UsblObs))
			{
				return UsblObs.RollUp(items as IEnumerable<RollUpObservation<UsblObs>>, rollupMethod) as T;
            }
            if(typeof(T) == typeof(EventObs))
            {
                return EventObs.RollUp(items as IEnumerable<RollUpObservation<EventObs>>, rollupMethod) as T;
            }
			// Reached only when T matches none of the branches above.
			throw new NotImplementedException("Observation type not implemented for data roll up");
		}
    }

    /// <summary>
    /// Plain result holder for a geographic position. Count records how many rows contributed, and
    /// CrsCode is nullable, so it can be absent.
    /// </summary>
    public class Geo2DResult
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Count { get; set; }
        public int? CrsCode { get; set; } 
    }
}
