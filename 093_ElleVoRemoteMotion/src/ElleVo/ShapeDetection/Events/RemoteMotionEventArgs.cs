/*
 * Event payload for one remote motion sample: a system timestamp, heave, linear accelerations on
 * three axes and pitch, roll and yaw rates, each held as a unit-typed value and filled in through
 * public setters after the empty constructor.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.ShapeDetection.Events
{
    internal class RemoteMotionEventArgs : EventArgs
    {
        #region Creation and management

        public RemoteMotionEventArgs()
        {
            // ignored
        }
        #endregion Creation and management

        #region Data members
        public TimeSpan SystemTime { get; set; }

        public Length Heave { get; set; }

        public LinearAcceleration AccelerationX { get; set; }
        public LinearAcceleration AccelerationY { get; set; }
        public LinearAcceleration AccelerationZ { get; set; }

        public AngularVelocity PitchRate { get; set; }
        public AngularVelocity RollRate { get; set; }
        public AngularVelocity YawRate { get; set; }
        #endregion Data members
    }
}
