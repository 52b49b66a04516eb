/*
 * Buffers recent body-state observations by kind and answers a query for a given system time. It
 * returns the stored reading at that time, or a blend of the two readings around it. Assigning
 * DataSource, directly or through DataSourceId, subscribes through BodyObserver, and each received
 * reading is added to the buffer for its kind. Vertical velocity readings are discarded because
 * there is no buffer for them. Each Get method copies its buffer to an array, uses Interpolate to
 * find the bracketing readings, and calls Lerp on the earlier reading when both exist.
 * BodyStateObserverExtensions bundle these queries into position, attitude and horizontal-velocity
 * reads that report missing data as Invalid values.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using System;
using System.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public class InterpolatedBodyStateObserver : BodyObserver
    {
        readonly ObservationBuffer<Geographic2DObservation> geographic2DObservationData;
        readonly ObservationBuffer<ElevationObservation> elevationObservationData;
        readonly ObservationBuffer<HeadingObservation> headingObservationData;
        readonly ObservationBuffer<PitchRollObservation> pitchRollObservationData;
        readonly ObservationBuffer<VelocityHorizontalObservation> velocityHorizontalObservationData;
        readonly ObservationBuffer<LinearVelocityObservation> linearVelocityObservationData;

        /// <summary>
        /// The interval is clamped to the range 100 ms to 10 s before it sizes every buffer, so 50
        /// ms becomes 100 ms and 30 s becomes 10 s.
        /// </summary>
        public InterpolatedBodyStateObserver(TimeSpan bufferInterval)
        {
            var interval = MathHelpers.Clamp(bufferInterval, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10));
            geographic2DObservationData = new ObservationBuffer<Geographic2DObservation>(interval);
            elevationObservationData = new ObservationBuffer<ElevationObservation>(interval);
            headingObservationData = new ObservationBuffer<HeadingObservation>(interval);
            pitchRollObservationData = new ObservationBuffer<PitchRollObservation>(interval);
            velocityHorizontalObservationData = new ObservationBuffer<VelocityHorizontalObservation>(interval);
            linearVelocityObservationData = new ObservationBuffer<LinearVelocityObservation>(interval);
        }

        public Guid DataSourceId
        {
            // Guid.Empty means no source. Setting the property looks the id up in the real-time
            // service and goes through the DataSource setter.
            get => DataSource?.Id ?? Guid.Empty;
            set => this.DataSource = RealTimeObservationService.FindBodyStateDataSource(value);
        }

        protected override void OnObservationReceived(object sender, Geographic2DObservation observation)
        {
            // The base class has already dropped null readings, so only real observations reach
            // the buffer.
            geographic2DObservationData.Add(observation);
        }

        protected override void OnObservationReceived(object sender, ElevationObservation observation)
        {
            elevationObservationData.Add(observation);
        }

        protected override void OnObservationReceived(object sender, HeadingObservation observation)
        {
            headingObservationData.Add(observation);
        }

        protected override void OnObservationReceived(object sender, PitchRollObservation observation)
        {
            pitchRollObservationData.Add(observation);
        }

        protected override void OnObservationReceived(object sender, VelocityHorizontalObservation observation)
        {
            velocityHorizontalObservationData.Add(observation);
        }

        /// <summary>
        /// Vertical velocity readings are delivered by the base class but not kept.
        /// </summary>
        protected override void OnObservationReceived(object sender, VelocityVerticalObservation observation)
        {
        }

        protected override void OnObservationReceived(object sender, LinearVelocityObservation observation)
        {
            linearVelocityObservationData.Add(observation);
        }

        /// <summary>
        /// Returns null for an empty buffer. It also returns null when the query falls after the
        /// newest reading and that reading is older than maxAge. Otherwise it returns an exact
        /// match, the oldest reading, the newest reading, or a Lerp at systemTime between the two
        /// readings around it. ToArray gives Interpolate a fixed array to search and index.
        /// </summary>
        public Geographic2DObservation GetGeographic2DObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (geographic2DObservationData.IsEmpty)
            {
                return null;
            }

            Geographic2DObservation previous, next;
            Interpolate(geographic2DObservationData.ToArray(), systemTime, maxAge, out previous, out next);
            if (previous != null)
            {
                return next != null ? previous.Lerp(next, systemTime) : previous;
            }
            return null;
        }

        public ElevationObservation GetElevationObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (elevationObservationData.IsEmpty)
            {
                return null;
            }

            ElevationObservation previous, next;
            Interpolate(elevationObservationData.ToArray(), systemTime, maxAge, out previous, out next);
            if (previous != null)
            {
                return next != null ? previous.Lerp(next, systemTime) : previous;
            }
            return null;
        }

        public HeadingObservation GetHeadingObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (headingObservationData.IsEmpty)
            {
                return null;
            }

            HeadingObservation previous, next;
            Interpolate(headingObservationData.ToArray(), systemTime, maxAge, out previous, out next);
            if (previous != null)
            {
                return next != null ? previous.Lerp(next, systemTime) : previous;
            }
            return null;
        }

        public PitchRollObservation GetPitchRollObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (pitchRollObservationData.IsEmpty)
            {
                return null;
            }

            PitchRollObservation previous, next;
            Interpolate(pitchRollObservationData.ToArray(), systemTime, maxAge, out previous, out next);
            if (previous != null)
            {
                return next != null ? previous.Lerp(next, systemTime) : previous;
            }
            return null;
        }

        public VelocityHorizontalObservation GetVelocityHorizontalObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (velocityHorizontalObservationData.IsEmpty)
            {
                return null;
            }

            VelocityHorizontalObservation previous, next;
            Interpolate(velocityHorizontalObservationData.ToArray(), systemTime, maxAge, out previous, out next);
            if (previous != null)
            {
                return next != null ? previous.Lerp(next, systemTime) : previous;
            }
            return null;
        }

        public LinearVelocityObservation GetLinearVelocityObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (linearVelocityObservationData.IsEmpty)
            {
                return null;
            }

            LinearVelocityObservation previous, next;
            Interpolate(linearVelocityObservationData.ToArray(), systemTime, maxAge, out previous, out next);
            if (previous != null)
            {
                return next != null ? previous.Lerp(next, systemTime) : previous;
            }
            return null;
        }

        /// <summary>
        /// Expects data that is non-empty and sorted by SystemTime; the callers test IsEmpty first.
        /// A non-negative search result is an exact hit, and a negative result is the complement of
        /// the insertion point. With readings at 1 s, 2 s and 3 s: a query at 2 s returns the 2 s
        /// reading alone. A query at 2.5 s gives ~index 2 and brackets 2 s and 3 s. A query at 0.5
        /// s gives 0, and 3.5 s gives 3, the array length.
        /// </summary>
        static void Interpolate<T>(T[] data, TimeSpan systemTime, TimeSpan maxAge, out T value1, out T value2) where T : Observation
        {
            var index = data.BinarySearch(systemTime, (ts, co) => ts.CompareTo(co.SystemTime));
            if (index >= 0)
            {
                value1 = data[index];
                value2 = null;
                return;
            }
            else
            {
                index = ~index;

                // before the start of the time
                if (index == 0)
                {
                    // Before the first reading, that reading is returned alone and maxAge is not
                    // consulted.
                    value1 = data[index];
                    value2 = null;
                    return;
                }

                // after the end of the time
                if (index == data.Length)
                {
                    // Past the newest reading there is nothing to blend with, so the newest
                    // reading is used only while its Age is within maxAge, inclusive. Otherwise
                    // both outputs are null and the caller returns null.
                    var value = data[data.Length - 1];
                    if (value.Age <= maxAge)
                    {
                        value1 = value;
                        value2 = null;
                        return;
                    }
                    value1 = null;
                    value2 = null;
                    return;
                }

                // somewhere in the middle
                value1 = data[index - 1];
                // The reading before systemTime is paired with the first reading after it, and
                // maxAge is not checked for a bracketed query.
                value2 = data[index];
            }
        }
    }

    public static class BodyStateObserverExtensions
    {
        /// <summary>
        /// Reads position, elevation, heading and pitch/roll in that order and stops at the first
        /// one that is missing or invalid. That output and every output not yet read are set to
        /// Invalid and false is returned, while outputs already read keep their valid values. For
        /// example, with a valid position but no elevation, geo2D stays valid and the other four
        /// outputs are Invalid.
        /// </summary>
        public static bool ReadBodyState(this InterpolatedBodyStateObserver referenceBodyStateObserver, TimeSpan systemTime, TimeSpan maxAge, out Geographic2D geo2D, out Length elevation, out Angle heading, out Angle pitch, out Angle roll)
        {
            var g2D = referenceBodyStateObserver.GetGeographic2DObservation(systemTime, maxAge);
            geo2D = g2D != null ? g2D.Geographic2D : Geographic2D.Invalid;
            if (!geo2D.IsValid)
            {
                geo2D = Geographic2D.Invalid;
                elevation = Length.Invalid;
                heading = Angle.Invalid;
                pitch = Angle.Invalid;
                roll = Angle.Invalid;
                return false;
            }

            var elev = referenceBodyStateObserver.GetElevationObservation(systemTime, maxAge);
            elevation = elev != null ? elev.Elevation : Length.Invalid;
            if (!elevation.IsValid)
            {
                elevation = Length.Invalid;
                heading = Angle.Invalid;
                pitch = Angle.Invalid;
                roll = Angle.Invalid;
                return false;
            }

            var headingObs = referenceBodyStateObserver.GetHeadingObservation(systemTime, maxAge);
            heading = headingObs != null ? headingObs.Heading : Angle.Invalid;
            if (!heading.IsValid)
            {
                heading = Angle.Invalid;
                pitch = Angle.Invalid;
                roll = Angle.Invalid;
                return false;
            }

            var pitchRollObs = referenceBodyStateObserver.GetPitchRollObservation(systemTime, maxAge);
            pitch = pitchRollObs != null ? pitchRollObs.Pitch : Angle.Invalid;
            roll = pitchRollObs != null ? pitchRollObs.Roll : Angle.Invalid;
            if (!pitch.IsValid || !roll.IsValid)
            {
                pitch = Angle.Invalid;
                roll = Angle.Invalid;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the bool overload, this reads every quantity independently and never stops early,
        /// so any mix of valid and Invalid outputs can come back. The sigmas come from the position
        /// observation and are Invalid when there is none.
        /// </summary>
        public static void ReadBodyState(this InterpolatedBodyStateObserver referenceBodyStateObserver, TimeSpan systemTime, TimeSpan maxAge, out Geographic2D geo2D, out Length sigmaLatitude, out Length sigmaLongitude, out Length elevation, out Angle heading, out Angle pitch, out Angle roll)
        {
            var g2D = referenceBodyStateObserver.GetGeographic2DObservation(systemTime, maxAge);
            geo2D = g2D != null ? g2D.Geographic2D : Geographic2D.Invalid;
            sigmaLatitude = g2D != null ? g2D.SigmaLatitude : Length.Invalid;
            sigmaLongitude = g2D != null ? g2D.SigmaLongitude : Length.Invalid;

            var elev = referenceBodyStateObserver.GetElevationObservation(systemTime, maxAge);
            elevation = elev != null ? elev.Elevation : Length.Invalid;

            var headingObs = referenceBodyStateObserver.GetHeadingObservation(systemTime, maxAge);
            heading = headingObs != null ? headingObs.Heading : Angle.Invalid;

            var pitchRollObs = referenceBodyStateObserver.GetPitchRollObservation(systemTime, maxAge);
            pitch = pitchRollObs != null ? pitchRollObs.Pitch : Angle.Invalid;
            roll = pitchRollObs != null ? pitchRollObs.Roll : Angle.Invalid;
        }

        /// <summary>
        /// The result reflects speed only: course is copied from the same observation without its
        /// own validity check.
        /// </summary>
        public static bool ReadBodyHorizontalVelocity(this InterpolatedBodyStateObserver referenceBodyStateObserver, TimeSpan systemTime, TimeSpan maxAge, out Speed speed, out Angle course)
        {
            var velocityHorzObs = referenceBodyStateObserver.GetVelocityHorizontalObservation(systemTime, maxAge);
            speed = velocityHorzObs != null ? velocityHorzObs.SOG : Speed.Invalid;
            course = velocityHorzObs != null ? velocityHorzObs.COG : Angle.Invalid;
            return speed.IsValid;
        }
    }
}
