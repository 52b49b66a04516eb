/*
 * Holds one decoded motion-sensor sample and turns it into timestamped observations. Subclasses
 * parse a message and fill the protected-set angle, heave, rate and acceleration properties. The
 * constructor starts every one of those as Invalid, so ToObservations emits only what a subclass
 * actually set. ToObservations builds each observation and stores it both in the returned list and
 * in the matching Observation property. It shifts rate and acceleration timestamps back to the
 * middle of the sample or averaging window. Averaged values are assigned from outside and are
 * emitted only when PublishAverages is true.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Tss.DataSentences
{
    public abstract class RemoteMotionDataSentence : DataSentence
    {
        /// <summary>
        /// Divides DataAveragingPeriod, which ToObservations treats as milliseconds, to get
        /// seconds.
        /// </summary>
        public const double MilliSecondsPerSecond = 1000d;

        /// <summary>
        /// Defaults are averages off and an update rate of 50, which ToObservations reads as
        /// samples per second. DataAveragingPeriod is not set here, so it stays 0 until assigned.
        /// </summary>
        protected RemoteMotionDataSentence(TimeSpan systemTime, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem)
            : base(systemTime)
        {
            BodyCoordinateSystem = bodyCoordinateSystem;
            HeaveCoordinateSystem = heaveCoordinateSystem;
            PublishAverages = false;
            UpdateRate = 50;
            // Every measurement starts Invalid, and the validity checks in ToObservations rely on
            // this so that a field a subclass never sets produces no observation.
            Roll = Angle.Invalid;
            Pitch = Angle.Invalid;
            Heave = Length.Invalid;

            AngularRateX = AngularVelocity.Invalid;
            AngularRateY = AngularVelocity.Invalid;
            AngularRateZ = AngularVelocity.Invalid;
            LinearAccelerationX = LinearAcceleration.Invalid;
            LinearAccelerationY = LinearAcceleration.Invalid;
            LinearAccelerationZ = LinearAcceleration.Invalid;

            AverageAngularRateX = AngularVelocity.Invalid;
            AverageAngularRateY = AngularVelocity.Invalid;
            AverageAngularRateZ = AngularVelocity.Invalid;
            AverageLinearAccelerationX = LinearAcceleration.Invalid;
            AverageLinearAccelerationY = LinearAcceleration.Invalid;
            AverageLinearAccelerationZ = LinearAcceleration.Invalid;
            AverageAngularAccelerationX = AngularAcceleration.Invalid;
            AverageAngularAccelerationY = AngularAcceleration.Invalid;
            AverageAngularAccelerationZ = AngularAcceleration.Invalid;
            Heading = Angle.Invalid;
        }

        public BodyCoordinateSystem BodyCoordinateSystem { get; }
        public HeaveCoordinateSystem HeaveCoordinateSystem { get; }
        /// <summary>
        /// Samples per second; ToObservations shifts by 0.5 / UpdateRate seconds, so 50 gives 0.01
        /// s.
        /// </summary>
        public int UpdateRate { get; set; }

        /// <summary>
        /// Averaging window in milliseconds; half of it is the shift applied to averaged
        /// observations, so 200 moves them 0.1 s earlier.
        /// </summary>
        public int DataAveragingPeriod { get; set; }

        public Angle Roll { get; protected set; }
        public Angle Pitch { get; protected set; }
        public Angle Heading { get; protected set; }
        public Length Heave { get; protected set; }

        public LinearAcceleration LinearAccelerationX { get; protected set; }
        public LinearAcceleration LinearAccelerationY { get; protected set; }
        public LinearAcceleration LinearAccelerationZ { get; protected set; }
        /// <summary>
        /// These are the accelerations with gravity removed; ToObservations publishes these, not
        /// the raw LinearAcceleration values, as the LinearAccelerationObservation.
        /// </summary>
        public LinearAcceleration CorrectedLinearAccelerationX { get; protected set; }
        public LinearAcceleration CorrectedLinearAccelerationY { get; protected set; }
        public LinearAcceleration CorrectedLinearAccelerationZ { get; protected set; }
        /// <summary>
        /// Averaged values have public setters so code outside the parser can supply them; they are
        /// published only when PublishAverages is true.
        /// </summary>
        public LinearAcceleration AverageLinearAccelerationX { get; set; }
        public LinearAcceleration AverageLinearAccelerationY { get; set; }
        public LinearAcceleration AverageLinearAccelerationZ { get; set; }
        public bool PublishAverages { get; set; }

        public AngularVelocity AngularRateX { get; protected set; }
        public AngularVelocity AngularRateY { get; protected set; }
        public AngularVelocity AngularRateZ { get; protected set; }
        public AngularVelocity AverageAngularRateX { get; set; }
        public AngularVelocity AverageAngularRateY { get; set; }
        public AngularVelocity AverageAngularRateZ { get; set; }

        public AngularAcceleration AverageAngularAccelerationX { get; set; }
        public AngularAcceleration AverageAngularAccelerationY { get; set; }
        public AngularAcceleration AverageAngularAccelerationZ { get; set; }

        /// <summary>
        /// Each of these holds the observation built by the most recent ToObservations call; a
        /// property keeps its earlier value, or null, when its inputs were not valid on that call.
        /// </summary>
        public PitchRollObservation PitchRollObservation { get; protected set; }
        public HeaveObservation HeaveObservation { get; protected set; }
        public AngularVelocityObservation AngularVelocityObservation { get; protected set; }
        public LinearAccelerationObservation LinearAccelerationObservation { get; protected set; }
        public AngularVelocityObservation AverageAngularVelocityObservation { get; protected set; }
        public LinearAccelerationObservation AverageLinearAccelerationObservation { get; protected set; }
        public AngularAccelerationObservation AverageAngularAccelerationObservation { get; protected set; }
        public HeadingObservation HeadingObservation { get; protected set; }

        /// <summary>
        /// Builds observations in a fixed order: pitch-roll, heading, heave, angular rate, average
        /// angular rate, average angular acceleration, corrected linear acceleration, then average
        /// linear acceleration. A three-axis group is added only when all three of its axes are
        /// valid.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            // Rates and accelerations are stamped at the middle of the sample interval, so with
            // UpdateRate 50 the time moves back 0.5 / 50 = 0.01 s. A rate of 1 or less leaves the
            // time unchanged, which also keeps 0 out of the division.
            TimeSpan recordingTimeBias = UpdateRate > 1 ? ActualSystemTime - TimeSpan.FromSeconds(0.5 / UpdateRate) : ActualSystemTime;
            // Averaged values move back half the averaging window, so a DataAveragingPeriod of 200
            // gives 0.5 * 200 / 1000 = 0.1 s. The guard tests UpdateRate, not DataAveragingPeriod,
            // so with the default period of 0 there is no shift.
            TimeSpan avgRecordingTimeBias = UpdateRate > 1 ? ActualSystemTime - TimeSpan.FromSeconds(0.5 * DataAveragingPeriod / MilliSecondsPerSecond) : ActualSystemTime;

            List<Observation> observations = new List<Observation>();
            // Pitch and roll go out as one observation, so both must be valid. Attitude, heading
            // and heave all keep the unshifted ActualSystemTime.
            if (Roll.IsValid)
            {
                if (Pitch.IsValid)
                {
                    PitchRollObservation = new PitchRollObservation(ActualSystemTime, Pitch, Roll);
                    observations.Add(PitchRollObservation);
                }
            }
            if (Heading.IsValid)
            {
                HeadingObservation = new HeadingObservation(ActualSystemTime, Heading);
                observations.Add(HeadingObservation);
            }
            if (Heave.IsValid)
            {
                // Heave is built through the sentence's HeaveCoordinateSystem rather than a plain
                // constructor.
                HeaveObservation = HeaveObservation.FromHeaveCrs(HeaveCoordinateSystem, ActualSystemTime, Heave);
                observations.Add(HeaveObservation);
            }
            if (AngularRateX.IsValid && AngularRateY.IsValid && AngularRateZ.IsValid)
            {
                // Body-frame vectors use the BodyCoordinateSystem given at construction together
                // with the half-interval timestamp.
                AngularVelocityObservation = AngularVelocityObservation.FromRHS(BodyCoordinateSystem, recordingTimeBias, AngularRateX, AngularRateY, AngularRateZ);
                observations.Add(AngularVelocityObservation);
            }
            if (PublishAverages && AverageAngularRateX.IsValid && AverageAngularRateY.IsValid && AverageAngularRateZ.IsValid)
            {
                AverageAngularVelocityObservation = AngularVelocityObservation.FromRHS(BodyCoordinateSystem, avgRecordingTimeBias, AverageAngularRateX, AverageAngularRateY, AverageAngularRateZ);
                observations.Add(AverageAngularVelocityObservation);
            }
            if (PublishAverages && AverageAngularAccelerationX.IsValid && AverageAngularAccelerationY.IsValid && AverageAngularAccelerationZ.IsValid)
            {
                AverageAngularAccelerationObservation = AngularAccelerationObservation.FromRHS(BodyCoordinateSystem, avgRecordingTimeBias, AverageAngularAccelerationX, AverageAngularAccelerationY, AverageAngularAccelerationZ);
                observations.Add(AverageAngularAccelerationObservation);
            }
            if (CorrectedLinearAccelerationX.IsValid && CorrectedLinearAccelerationY.IsValid && CorrectedLinearAccelerationZ.IsValid)
            {
                LinearAccelerationObservation = LinearAccelerationObservation.FromRHS(BodyCoordinateSystem, recordingTimeBias, CorrectedLinearAccelerationX, CorrectedLinearAccelerationY, CorrectedLinearAccelerationZ);
                observations.Add(LinearAccelerationObservation);
            }
            if (PublishAverages && AverageLinearAccelerationX.IsValid && AverageLinearAccelerationY.IsValid && AverageLinearAccelerationZ.IsValid)
            {
                AverageLinearAccelerationObservation = LinearAccelerationObservation.FromRHS(BodyCoordinateSystem, avgRecordingTimeBias, AverageLinearAccelerationX, AverageLinearAccelerationY, AverageLinearAccelerationZ);
                observations.Add(AverageLinearAccelerationObservation);
            }
            return observations;
        }
    }
}
