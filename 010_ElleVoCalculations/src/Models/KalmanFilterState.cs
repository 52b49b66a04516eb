/*
 * Holds one snapshot of Kalman filter output: filtered position and its sigmas, the observed
 * position and residuals, velocity with sigmas and residuals, and course and speed over ground.
 * Every unit-typed value starts Invalid and the system time starts null, so a state that has not
 * been filled reads as invalid. UTC and Age are derived from the system time through
 * TimeController.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Object to store state from the Kalman Filter.
    /// </summary>
    public class KalmanFilterState
    {
        public KalmanFilterState()
        {
            SystemTime = null;
            Geographic2D = Geographic2D.Invalid;
            SigmaLatitude = Length.Invalid;
            SigmaLongitude = Length.Invalid;
            ObservationGeographic2D = Geographic2D.Invalid;
            ResidualLatitude = Length.Invalid;
            ResidualLongitude = Length.Invalid;
            PositionResidual = Length.Invalid;
            SigmaVelocityNorth = Speed.Invalid;
            SigmaVelocityEast = Speed.Invalid;
            ResidualVelocityNorth = Speed.Invalid;
            ResidualVelocityEast = Speed.Invalid;
            COG = Angle.Invalid;
            SOG = Speed.Invalid;
            VelocityNorth = Speed.Invalid;
            VelocityEast = Speed.Invalid;
        }

        /// <summary>
        /// Null means no filter output yet. UTC then returns DateTime.MinValue and Age returns
        /// TimeSpan.MaxValue, so the state looks infinitely old.
        /// </summary>
        public System.TimeSpan? SystemTime { get; internal set; }

        public System.DateTime UTC
        {
            get
            {
                if (!SystemTime.HasValue)
                {
                    return System.DateTime.MinValue;
                }
                return TimeController.UtcFromSystem(SystemTime.Value);
            }
        }

        public System.TimeSpan Age
        {
            get
            {
                if (!SystemTime.HasValue)
                {
                    return System.TimeSpan.MaxValue;
                }
                // Measured against the system clock; for example, SystemNow at 100 s and
                // SystemTime at 98 s give 2 s.
                return TimeController.SystemNow - SystemTime.Value;
            }
        }

        /// <summary>
        /// Like SystemTime, COG and SOG, this can be set only within its own assembly.
        /// </summary>
        public Geographic2D Geographic2D { get; internal set; }
        public Length SigmaLatitude { get; set; }
        public Length SigmaLongitude { get; set; }

        public Geographic2D ObservationGeographic2D { get; set; }
        public Length ResidualLatitude { get; set; }
        public Length ResidualLongitude { get; set; }
        public Length PositionResidual { get; set; }

        public Speed VelocityNorth { get; set; }
        public Speed VelocityEast { get; set; }
        public Speed SigmaVelocityNorth { get; set; }
        public Speed SigmaVelocityEast { get; set; }
        public Speed ResidualVelocityNorth { get; set; }
        public Speed ResidualVelocityEast { get; set; }

        /// <summary>
        /// Not set by the constructor, so these start at 0, false and a zero time span.
        /// </summary>
        public double covariance { get; set; }
        public bool PositionValid { get; set; }
        public System.TimeSpan PositionCalculationTime { get; set; }

        public Angle COG { get; internal set; }
        public Speed SOG { get; internal set; }
    }
}
