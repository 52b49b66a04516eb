/*
 * Keeps the most recent observation of each body-state kind from a BodyObserver source and returns
 * it subject to an age limit, raising Updated after every stored reading. BodySnapshotObserverEx
 * wraps one such observer behind a data-source id and plain value getters that fall back to a
 * caller-supplied default. PositionFromBodySnapshotObserver and
 * PositionHeadingFromBodySnapshotObserver extend the snapshot to push each valid position,
 * together with elevation or the latest heading, to a callback. They call the base override first,
 * so the stored latest values are current when the callback runs. Exceptions thrown by event
 * handlers and callbacks are caught and discarded on all of these paths.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using System;

namespace ElleVo.NavViewCore.Observations
{
    public class BodySnapshotObserver : BodyObserver
    {
        public BodySnapshotObserver()
        {
        }

        public BodySnapshotObserver(System.Xml.Linq.XElement element) : base(element)
        {
        }

        /// <summary>
        /// Each property is overwritten by every new reading of its kind and is not cleared by
        /// Unload. After unsubscribing, it keeps the last value until that value ages past the
        /// limit passed to the getters.
        /// </summary>
        public Geographic2DObservation LatestGeographic2DObservation { get; private set; }
        public ElevationObservation LatestElevationObservation { get; private set; }
        public HeadingObservation LatestHeadingObservation { get; private set; }
        public PitchRollObservation LatestPitchRollObservation { get; private set; }
        public VelocityHorizontalObservation LatestVelocityHorizontalObservation { get; private set; }
        public VelocityVerticalObservation LatestVelocityVerticalObservation { get; private set; }
        public LinearVelocityObservation LatestLinearVelocityObservation { get; private set; }

        /// <summary>
        /// Returns null when nothing has arrived or the reading is older than maxAge. The test is
        /// inclusive: with a maxAge of 2 s, a reading exactly 2 s old is still returned.
        /// </summary>
        public Geographic2DObservation GetGeographic2DObservation(TimeSpan maxAge)
        {
            return (LatestGeographic2DObservation != null && LatestGeographic2DObservation.Age <= maxAge) ? LatestGeographic2DObservation : null;
        }

        public ElevationObservation GetElevationObservation(TimeSpan maxAge)
        {
            return (LatestElevationObservation != null && LatestElevationObservation.Age <= maxAge) ? LatestElevationObservation : null;
        }

        public HeadingObservation GetHeadingObservation(TimeSpan maxAge)
        {
            return (LatestHeadingObservation != null && LatestHeadingObservation.Age <= maxAge) ? LatestHeadingObservation : null;
        }

        public PitchRollObservation GetPitchRollObservation(TimeSpan maxAge)
        {
            return (LatestPitchRollObservation != null && LatestPitchRollObservation.Age <= maxAge) ? LatestPitchRollObservation : null;
        }

        public VelocityHorizontalObservation GetVelocityHorizontalObservation(TimeSpan maxAge)
        {
            return (LatestVelocityHorizontalObservation != null && LatestVelocityHorizontalObservation.Age <= maxAge) ? LatestVelocityHorizontalObservation : null;
        }

        public VelocityVerticalObservation GetVelocityVerticalObservation(TimeSpan maxAge)
        {
            return (LatestVelocityVerticalObservation != null && LatestVelocityVerticalObservation.Age <= maxAge) ? LatestVelocityVerticalObservation : null;
        }

        public LinearVelocityObservation GetLinearVelocityObservation(TimeSpan maxAge)
        {
            return (LatestLinearVelocityObservation != null && LatestLinearVelocityObservation.Age <= maxAge) ? LatestLinearVelocityObservation : null;
        }

        protected override void OnObservationReceived(object sender, Geographic2DObservation observation)
        {
            LatestGeographic2DObservation = observation;
            // The reading is stored before the event fires, so Updated handlers that read the
            // Latest properties already see it.
            NotifyUpdated(observation);
        }

        protected override void OnObservationReceived(object sender, ElevationObservation observation)
        {
            LatestElevationObservation = observation;
            NotifyUpdated(observation);
        }

        protected override void OnObservationReceived(object sender, HeadingObservation observation)
        {
            LatestHeadingObservation = observation;
            NotifyUpdated(observation);
        }

        protected override void OnObservationReceived(object sender, PitchRollObservation observation)
        {
            LatestPitchRollObservation = observation;
            NotifyUpdated(observation);
        }

        protected override void OnObservationReceived(object sender, VelocityHorizontalObservation observation)
        {
            LatestVelocityHorizontalObservation = observation;
            NotifyUpdated(observation);
        }

        protected override void OnObservationReceived(object sender, VelocityVerticalObservation observation)
        {
            LatestVelocityVerticalObservation = observation;
            NotifyUpdated(observation);
        }

        protected override void OnObservationReceived(object sender, LinearVelocityObservation observation)
        {
            LatestLinearVelocityObservation = observation;
            NotifyUpdated(observation);
        }

        /// <summary>
        /// For notifying when any of the latest observations has changed
        /// </summary>
        public event EventHandler<EventArgs<Observation>> Updated;

        /// <summary>
        /// Event raiser for Updated
        /// </summary>
        /// <param name="newObservation"></param>
        public void NotifyUpdated(Observation newObservation)
        {
            // Any exception from a handler is swallowed, so a failing subscriber cannot stop
            // observations from being stored. A multicast delegate stops at the first handler that
            // throws, so handlers after it in the invocation list miss that one reading.
            try { Updated?.Invoke(this, new EventArgs<Observation>(newObservation)); }
            catch
            {
            }
        }
    }

    /// <summary>
    /// This appears to be an easier to use BodySnapshot observer
    /// </summary>
    public class BodySnapshotObserverEx : IDisposable
    {
        /// <summary>
        /// Owned by this wrapper and disposed with it. It is not exposed, so its Updated event and
        /// latest values can be reached only through the getters below.
        /// </summary>
        private readonly BodySnapshotObserver bodyStateObserver;

        public BodySnapshotObserverEx()
        {
            this.bodyStateObserver = new BodySnapshotObserver();
        }

        /// <summary>
        /// Reads Guid.Empty when no source is set. Writing looks the id up in the real-time service
        /// and assigns the result, which rebuilds the subscriptions only when it is a different
        /// instance or after an unload.
        /// </summary>
        public Guid DataSourceId
        {
            get => this.bodyStateObserver.DataSource?.Id ?? Guid.Empty;
            set => this.bodyStateObserver.DataSource = RealTimeObservationService.FindBodyStateDataSource(value);
        }

        /// <summary>
        /// Every getter here accepts a reading only when its Age is strictly below maxAge. With a
        /// maxAge of 1 s, a reading exactly 1 s old gives defaultReturn, whereas the inclusive Get
        /// methods of BodySnapshotObserver would return it. This getter returns the position
        /// reading's UtcTime.
        /// </summary>
        public DateTime Geographic2DUtc(TimeSpan maxAge, DateTime defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestGeographic2DObservation;
            return observation != null && observation.Age < maxAge
                ? observation.UtcTime
                : defaultReturn;
        }

        public Geographic2D GetGeographic2D(TimeSpan maxAge, Geographic2D defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestGeographic2DObservation;
            return observation != null && observation.Age < maxAge
                ? observation.Geographic2D
                : defaultReturn;
        }

        public Length GetElevation(TimeSpan maxAge, Length defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestElevationObservation;

            return observation != null && observation.Age < maxAge
                ? observation.Elevation
                : defaultReturn;
        }

        public Angle GetHeading(TimeSpan maxAge, Angle defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestHeadingObservation;
            return observation != null && observation.Age < maxAge
                ? observation.Heading
                : defaultReturn;
        }

        /// <summary>
        /// Pitch and roll are both read from the stored PitchRollObservation; each getter checks
        /// that observation's age separately.
        /// </summary>
        public Angle GetPitch(TimeSpan maxAge, Angle defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestPitchRollObservation;
            return observation != null && observation.Age < maxAge
                ? observation.Pitch
                : defaultReturn;
        }

        public Angle GetRoll(TimeSpan maxAge, Angle defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestPitchRollObservation;
            return observation != null && observation.Age < maxAge
                ? observation.Roll
                : defaultReturn;
        }

        /// <summary>
        /// Course and speed come from the linear-velocity stream, not from the horizontal-velocity
        /// stream.
        /// </summary>
        public Angle GetCog(TimeSpan maxAge, Angle defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestLinearVelocityObservation;
            return observation != null && observation.Age < maxAge
                ? observation.COG
                : defaultReturn;
        }

        public Speed GetSpeed(TimeSpan maxAge, Speed defaultReturn)
        {
            var observation = this.bodyStateObserver.LatestLinearVelocityObservation;
            return observation != null && observation.Age < maxAge
                ? observation.SOG
                : defaultReturn;
        }

        public void Dispose()
        {
            this.bodyStateObserver.Dispose();
        }
    }

    public class PositionFromBodySnapshotObserver : BodySnapshotObserver
    {
        /// <summary>
        /// Required position callback; both constructors throw on null.
        /// </summary>
        private Action<TimeSpan, Geographic2D> onGeographic2DUpdate;
        /// <summary>
        /// Optional. When it is null, elevation readings are still stored and Updated still fires,
        /// but no callback is made.
        /// </summary>
        private Action<TimeSpan, Length> onElevationUpdate;

        public PositionFromBodySnapshotObserver(Action<TimeSpan, Geographic2D> onGeographic2DUpdate, Action<TimeSpan, Length> onElevationUpdate = null)
        {
            if (onGeographic2DUpdate == null)
            {
                throw new ArgumentNullException("onGeographic2DUpdate can't be null");
            }
            this.onGeographic2DUpdate = onGeographic2DUpdate;
            this.onElevationUpdate = onElevationUpdate;
        }

        public PositionFromBodySnapshotObserver(System.Xml.Linq.XElement element, Action<TimeSpan, Geographic2D> onUpdate, Action<TimeSpan, Length> onElevationUpdate = null) : base(element)
        {
            if (onUpdate == null)
            {
                throw new ArgumentNullException("onUpdate can't be null");
            }
            this.onGeographic2DUpdate = onUpdate;
            this.onElevationUpdate = onElevationUpdate;
        }

        protected override void OnObservationReceived(object sender, Geographic2DObservation observation)
        {
            // The base call stores the reading and raises Updated before the callback runs.
            base.OnObservationReceived(sender, observation);

            // Invalid positions are stored by the base but not forwarded. The callback receives
            // the observation's SystemTime rather than its UTC time.
            if (observation != null && observation.Geographic2D.IsValid)
            {
                try { this.onGeographic2DUpdate(observation.SystemTime, observation.Geographic2D); }
                catch
                {
                }
            }
        }

        protected override void OnObservationReceived(object sender, ElevationObservation observation)
        {
            base.OnObservationReceived(sender, observation);
            // Calls back only when an elevation callback was supplied and the elevation is valid.
            if (this.onElevationUpdate != null && observation != null && observation.Elevation.IsValid)
            {
                try { this.onElevationUpdate(observation.SystemTime, observation.Elevation); }
                catch
                {
                }
            }
        }
    }

    public class PositionHeadingFromBodySnapshotObserver : BodySnapshotObserver
    {
        private Action<TimeSpan, Geographic2D, Angle> onUpdate;

        public PositionHeadingFromBodySnapshotObserver(Action<TimeSpan, Geographic2D, Angle> onUpdate)
        {
            if (onUpdate == null)
            {
                throw new ArgumentNullException("onUpdate can't be null");
            }
            this.onUpdate = onUpdate;
        }

        public PositionHeadingFromBodySnapshotObserver(System.Xml.Linq.XElement element, Action<TimeSpan, Geographic2D, Angle> onUpdate) : base(element)
        {
            if (onUpdate == null)
            {
                throw new ArgumentNullException("onUpdate can't be null");
            }
            this.onUpdate = onUpdate;
        }

        protected override void OnObservationReceived(object sender, Geographic2DObservation observation)
        {
            base.OnObservationReceived(sender, observation);

            // Takes whatever heading was stored last, with no age check, so the heading's age is
            // not tied to the position's. A heading that arrives on its own never triggers the
            // callback.
            var heading = this.LatestHeadingObservation;

            // Reports only when the position is valid and a heading has arrived and is valid;
            // otherwise the position is stored but not reported.
            if (observation != null && observation.Geographic2D.IsValid && heading != null)
            {
                if (heading.Heading.IsValid)
                {
                    try { this.onUpdate(observation.SystemTime, observation.Geographic2D, heading.Heading); }
                    catch
                    {
                    }
                }
            }
        }
    }
}
