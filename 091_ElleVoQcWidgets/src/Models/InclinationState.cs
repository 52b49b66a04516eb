/*
 * Snapshot of platform inclination built from a pitch/roll observation, either as reported or
 * rotated to a target heading, plus the event-args wrapper used to publish it. Properties have
 * private setters and are set only in the factory methods, so a state never changes after
 * creation. Only Age moves, because it is computed from the current system time.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.QcWidgets.Models
{
    internal class InclinationState : BindableObject
    {
        /// <summary>
        /// Shared instance with every property at its default value.
        /// </summary>
        public static InclinationState Invalid { get; } = new InclinationState();

        public static InclinationState Create(PitchRollObservation pitchRollObservation)
        {
            return new InclinationState()
            {
                SystemTime = pitchRollObservation.SystemTime,
                Pitch = pitchRollObservation.Pitch,
                Roll = pitchRollObservation.Roll,
                TiltMagnitude = pitchRollObservation.Tilt,
                TiltDirection = pitchRollObservation.TitltAzimuth,
                PitchStdDev = pitchRollObservation.SigmaPitch,
                RollStdDev = pitchRollObservation.SigmaRoll
            };
        }

        public static InclinationState CreateRotated(
            PitchRollObservation pitchRollObservation, Angle referenceHeading, Angle targetHeading)
        {
            // The rotation angle is the target heading minus the reference heading; for example, a
            // reference of 30° and a target of 90° rotate pitch and roll by 60°.
            PitchRollRotator.RotatePitchRoll(pitchRollObservation.Pitch, pitchRollObservation.Roll,
                targetHeading - referenceHeading, out var pitch, out var roll);

            // Building a new observation lets that type derive tilt magnitude and direction from
            // the rotated pitch and roll, instead of reusing the unrotated values.
            var rotatedPitchRollObservation = new PitchRollObservation(
                pitchRollObservation.SystemTime, pitch, roll);

            // The standard deviations come from the original observation, not the rotated one.
            return new InclinationState()
            {
                SystemTime = rotatedPitchRollObservation.SystemTime,
                Pitch = rotatedPitchRollObservation.Pitch,
                Roll = rotatedPitchRollObservation.Roll,
                TiltMagnitude = rotatedPitchRollObservation.Tilt,
                TiltDirection = rotatedPitchRollObservation.TitltAzimuth,
                PitchStdDev = pitchRollObservation.SigmaPitch,
                RollStdDev = pitchRollObservation.SigmaRoll
            };
        }

        public TimeSpan SystemTime { get; private set; }

        /// <summary>
        /// Recomputed on each read, so the value grows as time passes without any change
        /// notification.
        /// </summary>
        public TimeSpan Age => TimeController.SystemNow - SystemTime;

        public Angle Pitch { get; private set; }

        public Angle Roll { get; private set; }

        public Angle PitchStdDev { get; private set; }

        public Angle RollStdDev { get; private set; }

        public Angle TiltMagnitude { get; private set; }

        public Angle TiltDirection { get; private set; }
    }

    /// <summary>
    /// Event args for inclination state event.
    /// </summary>
    internal class InclinationStateEventArgs : EventArgs
    {
        /// <summary>
        /// Lets InclinationMonitor pass an InclinationState straight to StateChanged.Invoke.
        /// </summary>
        public static implicit operator InclinationStateEventArgs(InclinationState state) =>
            new InclinationStateEventArgs(state);

        public static explicit operator InclinationState(InclinationStateEventArgs e) =>
            e.InclinationState;

        public InclinationStateEventArgs(InclinationState state)
        {
            // Because null is rejected here, the implicit conversion above also throws for a null
            // state.
            if (state == null)
            {
                throw new ArgumentNullException();
            }

            InclinationState = state;
        }

        public InclinationState InclinationState { get; }
    }
}
