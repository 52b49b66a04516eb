/*
 * Decodes a colon-started, space-separated custom motion line into roll, pitch, heave, position
 * deltas, angular rates and linear accelerations. It subtracts gravity from the accelerations
 * using the decoded pitch and roll, and reads an optional remote heave. Create is the parsing
 * entry point; the public constructor only sets defaults. ToObservations extends the base list
 * with linear velocities, which are set from outside, and with the remote heave.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.Tss.DataSentences
{
    public class TssCustomRemoteMotionDataSentence : RemoteMotionDataSentence, ILinearRateToVelocity
    {
        private const string StartChar = ":";       // Ascii 58
        private const double AngleScaleFactor = 0.01d; // 0.01 degrees per ADC bit
        /// <summary>
        /// Heave counts are hundredths of a metre, deltas are thousandths of a metre, attitude
        /// rates are hundredths of a degree per second and accelerations are 0.001 m/s² per count.
        /// </summary>
        private const double HeaveScaleFactor = 0.01d;
        private const double DeltaDistanceScaleFactor = 0.001d;
        private const double AttitudeRateScaleFactor = 0.01d;
        private const double LinearAcclerationScaleFactor = 0.001d;

        /// <summary>
        /// These are word positions after splitting, so their order must match the line layout;
        /// RemoteHeave is the only optional field.
        /// </summary>
        private enum Fields
        {
            Roll = 0,
            Pitch,
            Heave,
            DeltaX,
            DeltaY,
            DeltaZ,
            AngularRateX,
            AngularRateY,
            AngularRateZ,
            AccelerationX,
            AccelerationY,
            AccelerationZ,
            RemoteHeave,
            NumFields,
        }

        public static RemoteMotionDataSentence Create(TimeSpan systemTime, string data, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem)
        {
            // Splitting on both ' ' and ':' with empty entries removed drops the leading colon and
            // repeated spaces, so ":123  -45" yields "123" and "-45".
            string[] words = data.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
            // At least 12 words, indices 0 through AccelerationZ, are required; the remote heave
            // word may be missing.
            if (!data.StartsWith(StartChar) || words.Length < (int)Fields.AccelerationZ + 1) // Need at least this many
            {
                throw new ArgumentException("Unexpected format");
            }

            var dataSentence = new TssCustomRemoteMotionDataSentence(systemTime, bodyCoordinateSystem, heaveCoordinateSystem);

            // Convert Roll
            dataSentence.Roll = Angle.FromDegrees(double.Parse(words[(int)Fields.Roll]) * AngleScaleFactor);
            // Mandatory fields use double.Parse, so a non-numeric word throws FormatException. A
            // raw pitch of -45 gives -45 * 0.01 = -0.45 degrees.
            dataSentence.Pitch = Angle.FromDegrees(double.Parse(words[(int)Fields.Pitch]) * AngleScaleFactor);
            dataSentence.Heave = Length.FromMetres(double.Parse(words[(int)Fields.Heave]) * HeaveScaleFactor);

            dataSentence.DeltaX = Length.FromMetres(double.Parse(words[(int)Fields.DeltaX]) * DeltaDistanceScaleFactor);
            dataSentence.DeltaY = Length.FromMetres(double.Parse(words[(int)Fields.DeltaY]) * DeltaDistanceScaleFactor);
            dataSentence.DeltaZ = Length.FromMetres(double.Parse(words[(int)Fields.DeltaZ]) * DeltaDistanceScaleFactor);

            dataSentence.AngularRateX = AngularVelocity.FromDegreesPerSecond(double.Parse(words[(int)Fields.AngularRateX]) * AttitudeRateScaleFactor);
            dataSentence.AngularRateY = AngularVelocity.FromDegreesPerSecond(double.Parse(words[(int)Fields.AngularRateY]) * AttitudeRateScaleFactor);
            dataSentence.AngularRateZ = AngularVelocity.FromDegreesPerSecond(double.Parse(words[(int)Fields.AngularRateZ]) * AttitudeRateScaleFactor);

            // The raw accelerations are kept here; the corrected set below is what the base class
            // publishes.
            dataSentence.LinearAccelerationX = LinearAcceleration.FromMetresPerSecond2(double.Parse(words[(int)Fields.AccelerationX]) * LinearAcclerationScaleFactor);
            dataSentence.LinearAccelerationY = LinearAcceleration.FromMetresPerSecond2(double.Parse(words[(int)Fields.AccelerationY]) * LinearAcclerationScaleFactor);
            dataSentence.LinearAccelerationZ = LinearAcceleration.FromMetresPerSecond2(double.Parse(words[(int)Fields.AccelerationZ]) * LinearAcclerationScaleFactor);

            // Correct the linear accelerations for gravity
            LinearAcceleration3D gravity = LinearAcceleration3D.LinearAccelGravityWorld.Rotate3D(Angle.Empty, dataSentence.Pitch.Inverse(), dataSentence.Roll.Inverse());

            // The rotated gravity's axes are mapped onto the sensor's: sensor X takes gravity Y,
            // sensor Y takes the Inverse of gravity X, and Z matches Z. ToObservations applies the
            // same X/Y swap to velocities.
            dataSentence.CorrectedLinearAccelerationX = dataSentence.LinearAccelerationX - gravity.Y;
            dataSentence.CorrectedLinearAccelerationY = dataSentence.LinearAccelerationY - gravity.X.Inverse();
            dataSentence.CorrectedLinearAccelerationZ = dataSentence.LinearAccelerationZ - gravity.Z;

            // 100 cm per metre
            // Remote heave is optional
            double converted;
            // The remote heave is read only if a 13th word exists and parses. Otherwise
            // RemoteHeave stays Invalid and no remote heave observation is produced.
            if (words.Length > (int)Fields.RemoteHeave && double.TryParse(words[(int)Fields.RemoteHeave], out converted))
            {
                dataSentence.RemoteHeave = Length.FromMetres(converted * HeaveScaleFactor);
            }

            return dataSentence;
        }

        /// <summary>
        /// Velocities start at zero rather than Invalid, and they have public setters so code
        /// outside the parser can fill them.
        /// </summary>
        public TssCustomRemoteMotionDataSentence(TimeSpan systemTime, BodyCoordinateSystem bodyCoordinateSystem, HeaveCoordinateSystem heaveCoordinateSystem)
            : base(systemTime, bodyCoordinateSystem, heaveCoordinateSystem)
        {
            LinearVelocityX = Speed.FromMetersPerSecond(0);
            LinearVelocityY = Speed.FromMetersPerSecond(0);
            LinearVelocityZ = Speed.FromMetersPerSecond(0);

            // Stays Invalid unless Create finds a remote heave word.
            RemoteHeave = Length.Invalid;
        }

        public Length DeltaX { get; private set; }
        public Length DeltaY { get; private set; }
        public Length DeltaZ { get; private set; }
        public Speed LinearVelocityX { get; set; }
        public Speed LinearVelocityY { get; set; }
        public Speed LinearVelocityZ { get; set; }
        public Speed AverageLinearVelocityX { get; set; }
        public Speed AverageLinearVelocityY { get; set; }
        public Speed AverageLinearVelocityZ { get; set; }
        public Length RemoteHeave { get; set; }

        public LinearVelocityObservation LinearVelocityObservation { get; set; }
        public LinearVelocityObservation AverageLinearVelocityObservation { get; set; }
        public HeaveObservation RemoteHeaveObservation { get; set; }

        public override DataSentenceViewModel ViewModel => new ViewModels.TssCustomRemoteMotionDataSentenceViewModel(this);

        /// <summary>
        /// Appends to the base list, so the base order comes first, followed by velocity, average
        /// velocity and remote heave.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            var result = base.ToObservations();

            // Applies the same half-sample shift as the base class, so UpdateRate 50 moves the
            // time 0.01 s earlier.
            TimeSpan recordingTimeBias = UpdateRate > 1 ? ActualSystemTime - TimeSpan.FromSeconds(0.5 / UpdateRate) : ActualSystemTime;
            if (LinearVelocityX.IsValid && LinearVelocityY.IsValid && LinearVelocityZ.IsValid)
            {
                // The vessel-frame velocity is built from (Inverse of Y, X, Z), swapping the
                // sensor's first two axes.
                LinearVelocityObservation = new LinearVelocityObservation(recordingTimeBias, ReferenceFrame.Vessel, LinearVelocityY.Inverse(), LinearVelocityX, LinearVelocityZ);
                result.Add(LinearVelocityObservation);
            }
            if (PublishAverages && AverageLinearVelocityX.IsValid && AverageLinearVelocityY.IsValid && AverageLinearVelocityZ.IsValid)
            {
                // The averaged velocity uses the half-sample time, not the averaging-window time
                // the base class uses for its averages.
                AverageLinearVelocityObservation = new LinearVelocityObservation(recordingTimeBias, ReferenceFrame.Vessel, AverageLinearVelocityY.Inverse(), AverageLinearVelocityX, AverageLinearVelocityZ);
                result.Add(AverageLinearVelocityObservation);
            }
            if (RemoteHeave.IsValid)
            {
                // Remote heave uses ActualSystemTime and the plain HeaveObservation constructor,
                // not the heave coordinate system.
                RemoteHeaveObservation = new HeaveObservation(ActualSystemTime, RemoteHeave);
                result.Add(RemoteHeaveObservation);
            }

            return result;
        }
    }
}
