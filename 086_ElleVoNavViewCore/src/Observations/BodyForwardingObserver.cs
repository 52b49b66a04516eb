/*
 * Turns each kind of body-state observation that BodyObserver delivers into a call on a matching
 * settable delegate, so a caller can react to readings by assigning actions instead of
 * subclassing. Readings arrive only once the base class has a DataSource, set directly or through
 * Load. While a delegate is left unassigned, readings of that kind are dropped without error.
 */
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public class BodyForwardingObserver : BodyObserver
    {
        public BodyForwardingObserver()
        {
        }

        /// <summary>
        /// Keeps the persisted data-source settings from the element; the live source is resolved
        /// later by Load.
        /// </summary>
        public BodyForwardingObserver(XElement element) : base(element)
        {
        }

        /// <summary>
        /// Each property can be reassigned at any time. The handler reads it once per observation,
        /// so a change takes effect from the next reading.
        /// </summary>
        public System.Action<Geographic2DObservation> Geographic2DObservationNotification { get; set; }
        public System.Action<ElevationObservation> ElevationObservationNotifcation { get; set; }
        public System.Action<HeadingObservation> HeadingObservationNotification { get; set; }
        public System.Action<PitchRollObservation> PitchRollObservationNotification { get; set; }
        public System.Action<VelocityHorizontalObservation> VelocityHorizontalObservationNotification { get; set; }
        public System.Action<VelocityVerticalObservation> VelocityVerticalObservationNotification { get; set; }
        public System.Action<LinearVelocityObservation> LinearVelocityObservationNotification { get; set; }

        protected override void OnObservationReceived(object sender, Geographic2DObservation observation)
        {
            // Copying the delegate to a local before the null test means a concurrent reset to
            // null between the test and the call cannot raise a NullReferenceException.
            var notification = Geographic2DObservationNotification;
            if (notification != null)
            {
                notification(observation);
            }
        }

        protected override void OnObservationReceived(object sender, ElevationObservation observation)
        {
            var notification = ElevationObservationNotifcation;
            if (notification != null)
            {
                notification(observation);
            }
        }

        protected override void OnObservationReceived(object sender, HeadingObservation observation)
        {
            var notification = HeadingObservationNotification;
            if (notification != null)
            {
                notification(observation);
            }
        }

        protected override void OnObservationReceived(object sender, PitchRollObservation observation)
        {
            var notification = PitchRollObservationNotification;
            if (notification != null)
            {
                notification(observation);
            }
        }

        protected override void OnObservationReceived(object sender, VelocityHorizontalObservation observation)
        {
            var notification = VelocityHorizontalObservationNotification;
            if (notification != null)
            {
                notification(observation);
            }
        }

        protected override void OnObservationReceived(object sender, VelocityVerticalObservation observation)
        {
            var notification = VelocityVerticalObservationNotification;
            if (notification != null)
            {
                notification(observation);
            }
        }

        protected override void OnObservationReceived(object sender, LinearVelocityObservation observation)
        {
            // Same single null-safe read of the delegate as the other handlers, written in the
            // shorter ?.Invoke form.
            LinearVelocityObservationNotification?.Invoke(observation);
        }
    }
}
