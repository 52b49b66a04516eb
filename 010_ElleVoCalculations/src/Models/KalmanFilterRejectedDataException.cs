using System;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Thrown when the Kalman filter rejects an observation.
    /// </summary>
    public class KalmanFilterRejectedDataException : Exception
    {
        /// <summary>
        /// The message names the rejected component, such as "Latitude Rejected" or "VelocityX".
        /// </summary>
        public KalmanFilterRejectedDataException(string message)
          : base(message)
        {
        }
    }
}
