/*
 * Turns each parsed Halo camera sentence into timestamped observations on a tree of named data
 * sources. The constructor registers fourteen child sources under the given parent node, one per
 * published quantity, and Publish later fills them from a HaloCamDataSentence. Each value is
 * published only when it is present or valid, so a sentence with gaps still updates the channels
 * it carries. Some children combine several fields or take a second form of one field. Every
 * observation carries the sentence's ActualSystemTime, and the whole sentence is passed on to the
 * parent last.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Zupt.HaloCam.Models
{
	internal class HaloCamDataSource
	{
        private readonly DataSource<StringObservation> deviceIdDataSource;
        private readonly DataSource<StringObservation> deviceStatusDataSource;
        private readonly DataSource<DistanceObservation> depthDataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<DistanceObservation> heightDataSource;
        private readonly DataSource<DistanceObservation> stickUpHeightDataSource;
		/// <summary>
		/// Carries pitch and roll together, along with their QC angles.
		/// </summary>
		private readonly DataSource<PitchRollObservation> pitchDataSource;
		private readonly DataSource<AngleObservation> tiltAmplitudeDataSource;
		private readonly DataSource<AngleObservation> tiltDirectionDataSource;
		private readonly DataSource<IntegerObservation> totalOfTargetSeenDataSource;
		private readonly DataSource<StringObservation> conductorIdDataSource;
        private readonly DataSource<LeverArmObservation> camRelLeverArmDataSource;
        private readonly DataSource<PitchRollObservation> camRelPitchRollDataSource;
        private readonly DataSource<AngleObservation> camRelYawDataSource;

        /// <summary>
        /// The decode strategy builds one instance on its Accepted node and one on its Raw node, so
        /// the same child keys appear under both.
        /// </summary>
        public HaloCamDataSource(DataSource dataSource)
		{
			DataSource = dataSource;


            deviceIdDataSource = DataSource.AddChild<StringObservation>("DeviceId", "Device id");
            deviceStatusDataSource = DataSource.AddChild<StringObservation>("DeviceStatus", "Device status");
            depthDataSource = DataSource.AddChild<DistanceObservation>("Depth", "Depth");
            elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            heightDataSource = DataSource.AddChild<DistanceObservation>("Height", "Height");
            stickUpHeightDataSource = DataSource.AddChild<DistanceObservation>("StickUpHeight", "Stick up height");
            pitchDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
			tiltAmplitudeDataSource = DataSource.AddChild<AngleObservation>("TiltAmplitude", "Tilt amplitude");
			tiltDirectionDataSource = DataSource.AddChild<AngleObservation>("TiltDirection", "Tilt direction");
			totalOfTargetSeenDataSource = DataSource.AddChild<IntegerObservation>("TotalOfTargetsSeen", "Total targets seen");
			conductorIdDataSource = DataSource.AddChild<StringObservation>("ConductorId", "Conductor Id");
            camRelLeverArmDataSource = DataSource.AddChild<LeverArmObservation>("CamRelLeverArm", "Cam relative lever arm");
            camRelPitchRollDataSource = DataSource.AddChild<PitchRollObservation>("CamRelPitchRoll", "Cam relative pitch-roll");
            camRelYawDataSource = DataSource.AddChild<AngleObservation>("CamRelYaw", "Cam relative yaw");
        }

        public DataSource DataSource { get; }

		public void Publish(HaloCamDataSentence haloCamMsg)
		{
			// Blank text is skipped, which matches the empty string the sentence stores for a
			// missing field.
			if (!string.IsNullOrWhiteSpace(haloCamMsg.DeviceId))
			{
				deviceIdDataSource.Publish(new StringObservation(haloCamMsg.ActualSystemTime, haloCamMsg.DeviceId));
			}

			if (!string.IsNullOrWhiteSpace(haloCamMsg.DeviceStatus))
			{
				deviceStatusDataSource.Publish(new StringObservation(haloCamMsg.ActualSystemTime, haloCamMsg.DeviceStatus));
			}

			// One valid depth feeds two channels: the distance itself and an elevation built from
			// its Inverse().
			if (haloCamMsg.Depth.IsValid)
			{
				depthDataSource.Publish(new DistanceObservation(haloCamMsg.ActualSystemTime, haloCamMsg.Depth));
				elevationDataSource.Publish(new ElevationObservation(haloCamMsg.ActualSystemTime, haloCamMsg.Depth.Inverse()));
			}

			if (haloCamMsg.Height.IsValid)
			{
				heightDataSource.Publish(new DistanceObservation(haloCamMsg.ActualSystemTime, haloCamMsg.Height));
			}

			if (haloCamMsg.StickUpHeight.IsValid)
			{
				stickUpHeightDataSource.Publish(new DistanceObservation(haloCamMsg.ActualSystemTime, haloCamMsg.StickUpHeight));
			}

			// Pitch and roll are published only as a pair; if either is invalid neither is sent,
			// and the QC angles go along without a validity check.
			if (haloCamMsg.Pitch.IsValid)
			{
				if (haloCamMsg.Roll.IsValid)
				{
					pitchDataSource.Publish(new PitchRollObservation(haloCamMsg.ActualSystemTime, haloCamMsg.Pitch, haloCamMsg.Roll, haloCamMsg.PitchQc, haloCamMsg.RollQc));
				}
			}

			if (haloCamMsg.TiltAmplitude.IsValid)
			{
				tiltAmplitudeDataSource.Publish(new AngleObservation(haloCamMsg.ActualSystemTime, haloCamMsg.TiltAmplitude));
			}

			if (haloCamMsg.TiltDirection.IsValid)
			{
				tiltDirectionDataSource.Publish(new AngleObservation(haloCamMsg.ActualSystemTime, haloCamMsg.TiltDirection));
			}

			// -1 is what the sentence stores for a missing or unparseable count, so that value is
			// held back here.
			if (haloCamMsg.TotalOfTargetsSeen != -1)
			{
				totalOfTargetSeenDataSource.Publish(new IntegerObservation(haloCamMsg.ActualSystemTime, haloCamMsg.TotalOfTargetsSeen));
			}

			if (!string.IsNullOrWhiteSpace(haloCamMsg.ConductorId))
			{
				conductorIdDataSource.Publish(new StringObservation(haloCamMsg.ActualSystemTime, haloCamMsg.ConductorId));
			}

			// All three offsets must be valid; the lever arm is then built from X, then Z, then Y
			// passed through Inverse(), so Y and Z swap places relative to the sentence order.
			if (haloCamMsg.CamRelX.IsValid && haloCamMsg.CamRelY.IsValid && haloCamMsg.CamRelZ.IsValid)
			{
                camRelLeverArmDataSource.Publish(new LeverArmObservation(haloCamMsg.ActualSystemTime, haloCamMsg.CamRelX, haloCamMsg.CamRelZ, haloCamMsg.CamRelY.Inverse()));
			}

			// Unlike the sensor pitch and roll above, this pair is published without QC values.
			if (haloCamMsg.CamRelPitch.IsValid && haloCamMsg.CamRelRoll.IsValid)
			{
				camRelPitchRollDataSource.Publish(new PitchRollObservation(haloCamMsg.ActualSystemTime, haloCamMsg.CamRelPitch, haloCamMsg.CamRelRoll));
			}

			if (haloCamMsg.CamRelYaw.IsValid)
			{
				camRelYawDataSource.Publish(new AngleObservation(haloCamMsg.ActualSystemTime, haloCamMsg.CamRelYaw));
			}

			// Runs on every call, even when no field above was valid, so the sentence itself
			// reaches the parent node each time.
			DataSource.PublishDataSentence(haloCamMsg);
        }
	}
}
