/*
 * Holds one snapshot of a route distance trigger calculation: the latest position, velocity and
 * acceleration observations, the KP values and times used for publishing, and the line's name,
 * bearing and along-line speed. The copy constructor builds new observation and Geographic2D
 * objects for those members, so changing one of them through the copy leaves the source untouched,
 * while the other members are assigned as they are. IsValid tells whether enough of the snapshot
 * is set for it to be used.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Trigger
{
    internal class CalculationState
    {
        /// <summary>
        /// One shared instance made by the parameterless constructor; IsValid returns false on it
        /// because Geographic2DObservation is null.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();

        public CalculationState() { }

        /// <summary>
        /// A null input passes through as null; otherwise a new observation is built from the same
        /// time and location.
        /// </summary>
        private static Geographic2DObservation Copy(Geographic2DObservation input)
        {
            if (input is null)
                return null;

            return new Geographic2DObservation(input.SystemTime, new Geographic2D(input.Geographic2D));
        }

        private static LinearVelocityObservation Copy(LinearVelocityObservation input)
        {
            if (input is null)
                return null;

            return new LinearVelocityObservation(input.SystemTime, input.ReferenceFrame, input.XVelocity, input.YVelocity, input.ZVelocity);
        }

        private static LinearAccelerationObservation Copy(LinearAccelerationObservation input)
        {
            if (input is null)
                return null;

            return new LinearAccelerationObservation(input.SystemTime, input.ReferenceFrame, input.XAcceleration, input.YAcceleration, input.ZAcceleration);
        }

        public CalculationState(CalculationState other)
        {
            // A null source is rejected up front rather than failing on the first member read.
            if (other is null)
                throw new System.ArgumentNullException(nameof(other));

            CalculationStateFlags = other.CalculationStateFlags;
            Geographic2DObservation = Copy(other.Geographic2DObservation);
            LinearVelocityObservation = Copy(other.LinearVelocityObservation);
            LinearAccelerationObservation = Copy(other.LinearAccelerationObservation);
            LastPublishedKp = other.LastPublishedKp;
            LastPublishTimeUtc = other.LastPublishTimeUtc;
            NextKpToPublish = other.NextKpToPublish;
            AlongLineDistanceToNextKp = other.AlongLineDistanceToNextKp;
            EstimatedTimeOfNextPublish = other.EstimatedTimeOfNextPublish;
            CurrentKp = other.CurrentKp;
            PreviousIntervalKp = other.PreviousIntervalKp;
            LineName = other.LineName;
            LineBearing = other.LineBearing;
            SpeedAlongLine = other.SpeedAlongLine;
            // A null location stays null instead of being passed to the Geographic2D constructor.
            NextCalculatedLocation = other.NextCalculatedLocation == null ? null : new Geographic2D(other.NextCalculatedLocation);
            NextOnLineLocation = other.NextOnLineLocation == null ? null : new Geographic2D(other.NextOnLineLocation);
        }

        public bool IsValid()
        {
            // The null checks come before each IsValid read, and && stops at the first failure, so
            // a missing observation or location returns false instead of throwing. Velocity,
            // acceleration, line data and publish times play no part in the result.
            return Geographic2DObservation != null && Geographic2DObservation.Geographic2D.IsValid
                && NextCalculatedLocation != null && NextCalculatedLocation.IsValid
                && NextKpToPublish.IsValid
                && CurrentKp.IsValid;
        }

        public CalculationStateFlags CalculationStateFlags { get; set; }

        public Geographic2DObservation Geographic2DObservation { get; set; }
        public LinearVelocityObservation LinearVelocityObservation { get; set; }
        public LinearAccelerationObservation LinearAccelerationObservation { get; set; }

        public Length LastPublishedKp { get; set; }
        public System.DateTime LastPublishTimeUtc { get; set; }
        public Length NextKpToPublish { get; set; }
        public Length AlongLineDistanceToNextKp { get; set; }
        public System.DateTime EstimatedTimeOfNextPublish { get; set; }
        public Length CurrentKp { get; set; }
        public Length PreviousIntervalKp { get; set; }
        public string LineName { get; set; }
        public Angle LineBearing { get; set; }
        public Speed SpeedAlongLine { get; set; }
        public Geographic2D NextCalculatedLocation { get; set; }
        public Geographic2D NextOnLineLocation { get; set; }
    }
}
