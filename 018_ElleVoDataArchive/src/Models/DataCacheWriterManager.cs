/*
 * Sorts incoming observations into per-type in-memory caches and later flushes every cache to the
 * store named by a connection string in one concurrent pass. The constructor fills a dictionary
 * that maps each observation's runtime type to a lambda, which validates the observation, converts
 * it using the given data source and appends it to the matching DataCacheWriter. AddObservation
 * looks up and runs that lambda. On success it widens the observed UTC time range and tells the
 * data source that a record was stored. WriteAsync gives the same connection string to each cache
 * writer and waits for all of them to finish.
 */
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataModels;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Extensions = ElleVo.DataArchive.DataModels.Extensions;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.Models
{
    /// <summary>
    /// Holds 33 typed cache writers, one per stored observation type. A new type has to be added in
    /// four places that must stay in step: a field, a term in Count, a dispatch entry in the
    /// constructor and a task in WriteAsync. If the dispatch entry is missing, AddObservation
    /// returns false for that type. If the WriteAsync task is missing, that type's cached rows are
    /// never written.
    /// </summary>
    public class DataCacheWriterManager
    {
        #region Public Properties

        /// <summary>
        /// Starts at the largest possible DateTime, so the first accepted observation always lowers
        /// it. For example, accepting times 10:00 and then 09:00 leaves it at 09:00. While nothing
        /// has been accepted, it stays greater than MaxObsUtc.
        /// </summary>
        public DateTime MinObsUtc { get; private set; } = DateTime.MaxValue.SpecifyKind(DateTimeKind.Utc);

        /// <summary>
        /// Starts at the smallest possible DateTime, so the first accepted observation always
        /// raises it. With the 10:00 and 09:00 example it ends at 10:00. WriteAsync does not reset
        /// either bound, so they cover everything accepted over this instance's lifetime.
        /// </summary>
        public DateTime MaxObsUtc { get; private set; } = DateTime.MinValue.SpecifyKind(DateTimeKind.Utc);

        /// <summary>
        /// Sums the Count of all 33 caches, as each one reports it when read, so it is the total
        /// number of pending converted observations across types. Any new cache must also be added
        /// here, or the total will undercount it.
        /// </summary>
        public int Count => geographic2DCache.Count
            + elevationCache.Count
            + headingCache.Count
            + pitchRollCache.Count
            + velocityHorizontalCache.Count
            + velocityVerticalCache.Count
            + surgeSwayCache.Count
            + heaveCache.Count
            + forceCache.Count
            + onePpsCache.Count
            + distanceCache.Count
            + angleCache.Count
            + pressureCache.Count
            + yawCache.Count
            + temperatureCache.Count
            + integerCache.Count
            + doubleCache.Count
            + usblCache.Count
            + speedCache.Count
            + conductivityCache.Count
            + torqueCache.Count
            + relativePositionCache.Count
            + booleanCache.Count
            + linearVelocityCache.Count
            + linearAccelerationCache.Count
            + angularVelocityCache.Count
            + angularAccelerationCache.Count
            + leverArmCache.Count
            + densityCache.Count
            + stringCache.Count
            + timeSpanCache.Count
            + distanceAngleCache.Count
            + eventObsCache.Count;

        #endregion

        #region Private Fields

        /// <summary>
        /// Keys are exact runtime types, because AddObservation looks up observation.GetType(). A
        /// subclass of a registered observation type therefore finds no entry and is rejected
        /// rather than routed to its base type's cache. Each value returns true only when it has
        /// stored the observation.
        /// </summary>
        private readonly Dictionary<Type, Func<DataSource, Observation, bool>> dispatch = new Dictionary<Type, Func<DataSource, Observation, bool>>();

        /// <summary>
        /// Each writer is built with its element type's name as a string and buffers converted rows
        /// of that type until WriteAsync runs.
        /// </summary>
        private readonly DataCacheWriter<Geographic2DObs> geographic2DCache = new DataCacheWriter<Geographic2DObs>("Geographic2DObs");
        private readonly DataCacheWriter<ElevationObs> elevationCache = new DataCacheWriter<ElevationObs>("ElevationObs");
        private readonly DataCacheWriter<HeadingObs> headingCache = new DataCacheWriter<HeadingObs>("HeadingObs");
        private readonly DataCacheWriter<PitchRollObs> pitchRollCache = new DataCacheWriter<PitchRollObs>("PitchRollObs");
        private readonly DataCacheWriter<VelocityHorizontalObs> velocityHorizontalCache = new DataCacheWriter<VelocityHorizontalObs>("VelocityHorizontalObs");
        private readonly DataCacheWriter<VelocityVerticalObs> velocityVerticalCache = new DataCacheWriter<VelocityVerticalObs>("VelocityVerticalObs");
        private readonly DataCacheWriter<SurgeSwayObs> surgeSwayCache = new DataCacheWriter<SurgeSwayObs>("SurgeSwayObs");
        private readonly DataCacheWriter<HeaveObs> heaveCache = new DataCacheWriter<HeaveObs>("HeaveObs");
        private readonly DataCacheWriter<ForceObs> forceCache = new DataCacheWriter<ForceObs>("ForceObs");
        private readonly DataCacheWriter<OnePpsObs> onePpsCache = new DataCacheWriter<OnePpsObs>("OnePpsObs");
        private readonly DataCacheWriter<DistanceObs> distanceCache = new DataCacheWriter<DistanceObs>("DistanceObs");
        private readonly DataCacheWriter<AngleObs> angleCache = new DataCacheWriter<AngleObs>("AngleObs");
        private readonly DataCacheWriter<PressureObs> pressureCache = new DataCacheWriter<PressureObs>("PressureObs");
        private readonly DataCacheWriter<YawObs> yawCache = new DataCacheWriter<YawObs>("YawObs");
        private readonly DataCacheWriter<TemperatureObs> temperatureCache = new DataCacheWriter<TemperatureObs>("TemperatureObs");
        private readonly DataCacheWriter<IntegerObs> integerCache = new DataCacheWriter<IntegerObs>("IntegerObs");
        private readonly DataCacheWriter<DoubleObs> doubleCache = new DataCacheWriter<DoubleObs>("DoubleObs");
        private readonly DataCacheWriter<UsblObs> usblCache = new DataCacheWriter<UsblObs>("UsblObs");
        private readonly DataCacheWriter<SpeedObs> speedCache = new DataCacheWriter<SpeedObs>("SpeedObs");
        private readonly DataCacheWriter<ConductivityObs> conductivityCache = new DataCacheWriter<ConductivityObs>("ConductivityObs");
        private readonly DataCacheWriter<TorqueObs> torqueCache = new DataCacheWriter<TorqueObs>("TorqueObs");
        private readonly DataCacheWriter<RelativePositionObs> relativePositionCache = new DataCacheWriter<RelativePositionObs>("RelativePositionObs");
        private readonly DataCacheWriter<BooleanObs> booleanCache = new DataCacheWriter<BooleanObs>("BooleanObs");
        private readonly DataCacheWriter<LinearVelocityObs> linearVelocityCache = new DataCacheWriter<LinearVelocityObs>("LinearVelocityObs");
        private readonly DataCacheWriter<LinearAccelerationObs> linearAccelerationCache = new DataCacheWriter<LinearAccelerationObs>("LinearAccelerationObs");
        private readonly DataCacheWriter<AngularVelocityObs> angularVelocityCache = new DataCacheWriter<AngularVelocityObs>("AngularVelocityObs");
        private readonly DataCacheWriter<AngularAccelerationObs> angularAccelerationCache = new DataCacheWriter<AngularAccelerationObs>("AngularAccelerationObs");
        private readonly DataCacheWriter<LeverArmObs> leverArmCache = new DataCacheWriter<LeverArmObs>("LeverArmObs");
        private readonly DataCacheWriter<DensityObs> densityCache = new DataCacheWriter<DensityObs>("DensityObs");
        private readonly DataCacheWriter<StringObs> stringCache = new DataCacheWriter<StringObs>("StringObs");
        private readonly DataCacheWriter<TimeSpanObs> timeSpanCache = new DataCacheWriter<TimeSpanObs>("TimeSpanObs");
        private readonly DataCacheWriter<DistanceAngleObs> distanceAngleCache = new DataCacheWriter<DistanceAngleObs>("DistanceAngleObs");
        /// <summary>
        /// The last of the 33 writers. Its field name differs from the others' pattern, so it is
        /// referenced as eventObsCache in Count and WriteAsync.
        /// </summary>
        private readonly DataCacheWriter<EventObs> eventObsCache = new DataCacheWriter<EventObs>("EventObs");

        #endregion

        #region Public Constuctors

        /// <summary>
        /// Registers one lambda per observation type. Dictionary.Add throws ArgumentException on a
        /// duplicate key, so registering a type twice makes construction fail instead of silently
        /// replacing the earlier handler.
        /// </summary>
        public DataCacheWriterManager()
        {
            // Every handler follows the same shape: type test, IsObsValid check, convert with the
            // data source, add to the cache, return true; otherwise return false. Only a true
            // result lets AddObservation update the time bounds and notify the data source.
            dispatch.Add(typeof(Geographic2DObservation), (ds, obs) =>
            {
                // When reached through AddObservation, the runtime type already equals the key, so
                // for a non-null observation this pattern test succeeds. It exists to give typed
                // access to o, which means a false result in practice comes from IsObsValid.
                if (obs is Geographic2DObservation o && o.IsObsValid())
                {
                    // This handler and the elevation and heading handlers convert with ToDbObs,
                    // while the later ones use ToObs. A copied handler must keep the conversion
                    // that produces the element type of its target cache, or it will not compile.
                    geographic2DCache.Add(o.ToDbObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(ElevationObservation), (ds, obs) =>
            {
                if (obs is ElevationObservation o && o.IsObsValid())
                {
                    elevationCache.Add(o.ToDbObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(HeadingObservation), (ds, obs) =>
            {
                if (obs is HeadingObservation o && o.IsObsValid())
                {
                    headingCache.Add(o.ToDbObs(ds));
                    return true;
                }
                return false;
            });

            // Handlers from here on convert with ToObs and the data source, and the result must
            // match the generic type of the cache it is added to.
            dispatch.Add(typeof(PitchRollObservation), (ds, obs) =>
            {
                if (obs is PitchRollObservation o && o.IsObsValid())
                {
                    // The converted row is created and cached before AddObservation reads the
                    // time, so if conversion throws, neither the cache nor the time bounds change.
                    pitchRollCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(VelocityHorizontalObservation), (ds, obs) =>
            {
                if (obs is VelocityHorizontalObservation o && o.IsObsValid())
                {
                    velocityHorizontalCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(VelocityVerticalObservation), (ds, obs) =>
            {
                if (obs is VelocityVerticalObservation o && o.IsObsValid())
                {
                    velocityVerticalCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(SurgeSwayObservation), (ds, obs) =>
            {
                if (obs is SurgeSwayObservation o && o.IsObsValid())
                {
                    surgeSwayCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(HeaveObservation), (ds, obs) =>
            {
                if (obs is HeaveObservation o && o.IsObsValid())
                {
                    heaveCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(ForceObservation), (ds, obs) =>
            {
                if (obs is ForceObservation o && o.IsObsValid())
                {
                    forceCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(OnePpsObservation), (ds, obs) =>
            {
                if (obs is OnePpsObservation o && o.IsObsValid())
                {
                    onePpsCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(DistanceObservation), (ds, obs) =>
            {
                if (obs is DistanceObservation o && o.IsObsValid())
                {
                    distanceCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(AngleObservation), (ds, obs) =>
            {
                if (obs is AngleObservation o && o.IsObsValid())
                {
                    angleCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(PressureObservation), (ds, obs) =>
            {
                if (obs is PressureObservation o && o.IsObsValid())
                {
                    pressureCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(YawObservation), (ds, obs) =>
            {
                if (obs is YawObservation o && o.IsObsValid())
                {
                    yawCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(TemperatureObservation), (ds, obs) =>
            {
                if (obs is TemperatureObservation o && o.IsObsValid())
                {
                    temperatureCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(IntegerObservation), (ds, obs) =>
            {
                if (obs is IntegerObservation o && o.IsObsValid())
                {
                    integerCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(DoubleObservation), (ds, obs) =>
            {
                if (obs is DoubleObservation o && o.IsObsValid())
                {
                    doubleCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            // Follows the same validate, convert and cache shape as the handlers around it. An
            // invalid observation of this type is dropped, and AddObservation returns false for
            // it.
            dispatch.Add(typeof(UsblObservation), (ds, obs) =>
            {
                if (obs is UsblObservation o && o.IsObsValid())
                {
                    usblCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(SpeedObservation), (ds, obs) =>
            {
                if (obs is SpeedObservation o && o.IsObsValid())
                {
                    speedCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(ConductivityObservation), (ds, obs) =>
            {
                if (obs is ConductivityObservation o && o.IsObsValid())
                {
                    conductivityCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(TorqueObservation), (ds, obs) =>
            {
                if (obs is TorqueObservation o && o.IsObsValid())
                {
                    torqueCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(RelativePositionObservation), (ds, obs) =>
            {
                if (obs is RelativePositionObservation o && o.IsObsValid())
                {
                    relativePositionCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(BooleanObservation), (ds, obs) =>
            {
                if (obs is BooleanObservation o && o.IsObsValid())
                {
                    booleanCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(LinearVelocityObservation), (ds, obs) =>
            {
                if (obs is LinearVelocityObservation o && o.IsObsValid())
                {
                    linearVelocityCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(LinearAccelerationObservation), (ds, obs) =>
            {
                if (obs is LinearAccelerationObservation o && o.IsObsValid())
                {
                    linearAccelerationCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(AngularVelocityObservation), (ds, obs) =>
            {
                if (obs is AngularVelocityObservation o && o.IsObsValid())
                {
                    angularVelocityCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(AngularAccelerationObservation), (ds, obs) =>
            {
                if (obs is AngularAccelerationObservation o && o.IsObsValid())
                {
                    angularAccelerationCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(LeverArmObservation), (ds, obs) =>
            {
                if (obs is LeverArmObservation o && o.IsObsValid())
                {
                    leverArmCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(DensityObservation), (ds, obs) =>
            {
                if (obs is DensityObservation o && o.IsObsValid())
                {
                    densityCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(StringObservation), (ds, obs) =>
            {
                if (obs is StringObservation o && o.IsObsValid())
                {
                    stringCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(TimeSpanObservation), (ds, obs) =>
            {
                if (obs is TimeSpanObservation o && o.IsObsValid())
                {
                    timeSpanCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            dispatch.Add(typeof(DistanceAngleObservation), (ds, obs) =>
            {
                if (obs is DistanceAngleObservation o && o.IsObsValid())
                {
                    distanceAngleCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });

            // The final registration. The dictionary then holds 33 entries, matching the 33
            // fields, the Count terms and the WriteAsync tasks.
            dispatch.Add(typeof(EventObservation), (ds, obs) =>
            {
                if (obs is EventObservation o && o.IsObsValid())
                {
                    eventObsCache.Add(o.ToObs(ds));
                    return true;
                }
                return false;
            });
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when the observation's exact runtime type is registered and its
        /// handler accepts it. Unregistered types and observations that fail IsObsValid both return
        /// false, leaving the cache, the time bounds and the data source untouched. A null
        /// observation throws NullReferenceException at GetType.
        /// </summary>
        public bool AddObservation(DataSource dataSource, Observation observation)
        {
            // This is a single hash lookup by exact type. Derived or otherwise unregistered types
            // skip straight to the false return.
            if (dispatch.TryGetValue(observation.GetType(), out var add))
            {
                // The handler stores the converted row itself. Everything below runs only after
                // the row is already in its cache.
                if (add(dataSource, observation))
                {
                    // The time is read once for both comparisons. The two independent checks let
                    // the first observation set both bounds: min from MaxValue and max from
                    // MinValue.
                    var t = observation.UtcTime;
                    if (t < MinObsUtc) MinObsUtc = t;
                    if (t > MaxObsUtc) MaxObsUtc = t;
                    // The data source is notified only after a successful store, with the same UTC
                    // time that was used for the bounds. Rejected observations never reach it.
                    dataSource.DataRecorded(observation.UtcTime);
                    return true;
                }
            }
            // Reached both for an unknown type and for a handler that returned false. Callers
            // cannot tell these two cases apart from the result.
            return false;
        }

        /// <summary>
        /// Starts every cache's write before awaiting any, so all writes run concurrently against
        /// the same connection string. Nothing here clears the caches, the time bounds or Count.
        /// Whatever WriteDataAsync does to its own buffer decides what a second call would write.
        /// </summary>
        public async Task WriteAsync(string connectionString)
        {
            // Each WriteDataAsync call begins as this list is built, in field order. A writer that
            // throws synchronously stops the remaining ones from being started.
            var tasks = new List<Task>
            {
                geographic2DCache.WriteDataAsync(connectionString),
                elevationCache.WriteDataAsync(connectionString),
                headingCache.WriteDataAsync(connectionString),
                pitchRollCache.WriteDataAsync(connectionString),
                velocityHorizontalCache.WriteDataAsync(connectionString),
                velocityVerticalCache.WriteDataAsync(connectionString),
                surgeSwayCache.WriteDataAsync(connectionString),
                heaveCache.WriteDataAsync(connectionString),
                forceCache.WriteDataAsync(connectionString),
                onePpsCache.WriteDataAsync(connectionString),
                distanceCache.WriteDataAsync(connectionString),
                angleCache.WriteDataAsync(connectionString),
                pressureCache.WriteDataAsync(connectionString),
                yawCache.WriteDataAsync(connectionString),
                temperatureCache.WriteDataAsync(connectionString),
                integerCache.WriteDataAsync(connectionString),
                doubleCache.WriteDataAsync(connectionString),
                usblCache.WriteDataAsync(connectionString),
                speedCache.WriteDataAsync(connectionString),
                conductivityCache.WriteDataAsync(connectionString),
                torqueCache.WriteDataAsync(connectionString),
                relativePositionCache.WriteDataAsync(connectionString),
                booleanCache.WriteDataAsync(connectionString),
                linearVelocityCache.WriteDataAsync(connectionString),
                linearAccelerationCache.WriteDataAsync(connectionString),
                angularVelocityCache.WriteDataAsync(connectionString),
                angularAccelerationCache.WriteDataAsync(connectionString),
                leverArmCache.WriteDataAsync(connectionString),
                densityCache.WriteDataAsync(connectionString),
                stringCache.WriteDataAsync(connectionString),
                timeSpanCache.WriteDataAsync(connectionString),
                distanceAngleCache.WriteDataAsync(connectionString),
                eventObsCache.WriteDataAsync(connectionString),
            };
            // Task.WhenAll completes only after every write has finished. If any write faults,
            // awaiting it rethrows the first exception once all the writes have completed, so one
            // failing type does not cancel the others' writes.
            await Task.WhenAll(tasks);
        }

        #endregion
    }
}
