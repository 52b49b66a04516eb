/*
 * Parses a fixed-column custom motion message into roll, pitch and yaw (in 0.01° units), heave,
 * surge and sway (in 0.01 m units), and three accelerations (in 0.001 m/s² units). It then
 * subtracts a gravity vector rotated by the parsed pitch and roll from the accelerations, and
 * reads a status character. Five observations are always produced: pitch/roll, heave, surge/sway,
 * yaw and vessel-frame linear acceleration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Units;
using ElleVo.IO.Tss.ViewModels;

namespace ElleVo.IO.Tss.DataSentences
{
    [ObservationTypes(ObservationType.PitchRoll | ObservationType.Heave | ObservationType.SurgeSway)]
	public class TssCustomDataSentence : TssDataSentence
	{
		private const int RollFieldLength = 5;
		private const int PitchFieldLength = 5;
		private const int YawFieldLength = 5;
		private const int SurgeFieldLength = 5;
		private const int SwayFieldLength = 5;
		private const int HeaveFieldLength = 5;
		private const int AccelerationFieldLength = 6;
		private const int StatusFieldLength = 1;

		public TssCustomDataSentence(TimeSpan systemTime, string message)
			: base(systemTime)
		{
			// The fields are separated by one unused column each: roll is at columns 1–5, pitch at
			// 7–11, yaw at 13–17, then heave, surge and sway follow. The message must be at least
			// 59 characters long. Any non-integer field makes double.Parse throw.
			Roll = new Angle(double.Parse(message.Substring(1, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01, AngleUnit.Degrees);
			Pitch = new Angle(double.Parse(message.Substring(7, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01, AngleUnit.Degrees);
			Yaw = new Angle(double.Parse(message.Substring(13, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01, AngleUnit.Degrees);

			Heave = Length.FromMetres(double.Parse(message.Substring(19, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
			Surge = Length.FromMetres(double.Parse(message.Substring(25, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);
			Sway = Length.FromMetres(double.Parse(message.Substring(31, 5), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign) * 0.01);

			// Acceleration fields are six characters wide. For example, " 09810" gives 9810 ×
			// 0.001 = 9.81 m/s².
			LinearAcceleration accelX = LinearAcceleration.FromMetresPerSecond2(double.Parse(message.Substring(37, 6), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign)*0.001);
			LinearAcceleration accelY = LinearAcceleration.FromMetresPerSecond2(double.Parse(message.Substring(44, 6), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign)*0.001);
			LinearAcceleration accelZ = LinearAcceleration.FromMetresPerSecond2(double.Parse(message.Substring(51, 6), NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign)*0.001);

            //  This conversion assumes that we are on level ground, making gravity normal to the surface, exclusively in the -Z direction.

            LinearAcceleration3D gravity =
                LinearAcceleration3D.LinearAccelGravityWorld.Rotate3D(Angle.Empty, Pitch.Inverse(), Roll.Inverse());

            // The axes are paired crosswise: the X reading is corrected with gravity's Y
            // component, the Y reading with gravity's X component negated, and Z pairs directly.
            // Pitch and roll must be parsed before this step because the gravity rotation depends
            // on them.
            AccelerationX = accelX - gravity.Y;
            AccelerationY = accelY - gravity.X.Inverse();
            AccelerationZ = accelZ - gravity.Z;

			// The status is the single character at column 58, after the third acceleration field.
			TssStatus = message.Substring(58, 1);
		}

		#region Remote Motion Attributes

		public Angle Roll { get; set; }
		public Angle Pitch { get; set; }
		public Angle Yaw { get; set; }

		public Length Surge { get; set; }
		public Length Sway { get; set; }
		public Length Heave { get; set; }

		public LinearAcceleration AccelerationX { get; set; }
		public LinearAcceleration AccelerationY { get; set; }
		public LinearAcceleration AccelerationZ { get; set; }

		public string TssStatus { get; set; }

		#endregion

		#region DataSentence Overrides

		public override DataSentenceViewModel ViewModel
		{
			get { return new TssCustomDataSentenceViewModel(this); }
		}

		/// <summary>
		/// No validity checks are made, so the list always holds exactly five observations.
		/// </summary>
		public override List<Observation> ToObservations()
		{
			var observationsToReturn = new List<Observation>();

			observationsToReturn.Add(new PitchRollObservation(ActualSystemTime, Pitch, Roll));
			observationsToReturn.Add(new HeaveObservation(ActualSystemTime, Heave));
            observationsToReturn.Add(new SurgeSwayObservation(ActualSystemTime, Surge, Sway));
            observationsToReturn.Add(new YawObservation(ActualSystemTime, Yaw));
            // The inverted AccelerationY is passed before AccelerationX, which swaps the axes
            // again when building the vessel-frame observation.
            observationsToReturn.Add(new LinearAccelerationObservation(ActualSystemTime, ReferenceFrame.Vessel, AccelerationY.Inverse(), AccelerationX, AccelerationZ));
 
			return observationsToReturn;
		}

		#endregion
	}
}
