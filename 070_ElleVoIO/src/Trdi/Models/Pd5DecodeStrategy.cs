/*
 * Decodes a PD5 message into a TrdiPd5 sentence and publishes up to fourteen kinds of observation,
 * each on its own data source. They are average bottom range, water temperature, sound velocity,
 * horizontal and vertical velocity, elevation, pitch and roll, heading, and east, north and up
 * distance made good for both Bottom and Ref. Decode first notifies listeners with the whole
 * sentence. It then checks each field separately and publishes only valid ones, so a null or
 * invalid field leaves the rest unaffected.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;

namespace ElleVo.IO.Trdi.Models
{
    public class Pd5DecodeStrategy : TRdiDecodeStrategy
    {
        private readonly DataSource<TemperatureObservation> waterTemperatureDataSource;
        private readonly DataSource<SpeedObservation> soundVelocityDataSource;
        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;
        private readonly DataSource<VelocityVerticalObservation> velocityVerticalDataSource;
        private readonly DataSource<ElevationObservation> elevationDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<DistanceObservation> altitudeDataSource;
        private readonly DataSource<DistanceObservation> distanceMadeGood_Bottom_EastDS;
        private readonly DataSource<DistanceObservation> distanceMadeGood_Bottom_NorthDS;
        private readonly DataSource<DistanceObservation> distanceMadeGood_Bottom_UpDS;
        private readonly DataSource<DistanceObservation> distanceMadeGood_Ref_EastDS;
        private readonly DataSource<DistanceObservation> distanceMadeGood_Ref_NorthDS;
        private readonly DataSource<DistanceObservation> distanceMadeGood_Ref_UpDS;

        /// <summary>
        /// Create a new DecodeStrategy.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public Pd5DecodeStrategy(IUniqueName parent)
            : base(parent, "PD5", typeof(TrdiPd5))
        {
            // The first five sources use the same child names as the PD4 strategy. The rest cover
            // the additional PD5 fields.
            waterTemperatureDataSource = DataSource.AddChild<TemperatureObservation>("TemperatureObservation", "Water temperature", null);
            soundVelocityDataSource = DataSource.AddChild<SpeedObservation>("SpeedObservation", "Sound velocity", null);
            velocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontalObservation", "Velocity horizontal", null);
            velocityVerticalDataSource = DataSource.AddChild<VelocityVerticalObservation>("VelocityVerticalObservation", "Velocity vertical", null);
            altitudeDataSource = DataSource.AddChild<DistanceObservation>("AvgBeamRangeToBottom", (string)null, null);
            elevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation", (string)null, null);
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", (string)null, null);
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", (string)null, null);
            // Six distance-made-good sources: east, north and up, once for Bottom and once for
            // Ref.
            distanceMadeGood_Bottom_EastDS = DataSource.AddChild<DistanceObservation>("DMG_Bottom_East", (string)null, null);
            distanceMadeGood_Bottom_NorthDS = DataSource.AddChild<DistanceObservation>("DMG_Bottom_North", (string)null, null);
            distanceMadeGood_Bottom_UpDS = DataSource.AddChild<DistanceObservation>("DMG_Bottom_Up", (string)null, null);
            distanceMadeGood_Ref_EastDS = DataSource.AddChild<DistanceObservation>("DMG_Ref_East", (string)null, null);
            distanceMadeGood_Ref_NorthDS = DataSource.AddChild<DistanceObservation>("DMG_Ref_North", (string)null, null);
            distanceMadeGood_Ref_UpDS = DataSource.AddChild<DistanceObservation>("DMG_Ref_Up", (string)null, null);
        }

        #region Serialization

        /// <summary>
        /// Create a xml element from this decoder
        /// </summary>
        /// <param name="name">XML element name</param>
        /// <returns>please add the type info at top level strategy</returns>
        public override XElement ToXElement(XName name)
        {
            // Adds nothing to the base element.
            var xElement = base.ToXElement(name);

            return xElement;
        }

        #endregion

        #region DataDecode

        /// <summary>
        /// Decodes the specified system time.
        /// </summary>
        /// <param name="systemTime">The system time.</param>
        /// <param name="data">The data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns>True if decoded</returns>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
	    {
            // Parsing happens in the TrdiPd5 constructor. The current Latency is copied onto the
            // sentence.
            var sentence = new TrdiPd5(systemTime, data, offset, count)
                {Latency = Latency};
            // Listeners get the sentence before any observation, even when every field is invalid.
            NotifyNewDataSentence(sentence);

            // Average range is published first here, whereas PD4 publishes it last. As in PD4, the
            // observation is built here and stamped with ActualSystemTime.
            if (sentence.AverageRange.IsValid)
            {
                var avgBeamRangeToBottomObs = new DistanceObservation(sentence.ActualSystemTime, sentence.AverageRange);
                altitudeDataSource.Publish(avgBeamRangeToBottomObs);
            }

            var waterTemperatureObs = sentence.WaterTemperatureObservation;
            if (waterTemperatureObs.Temperature.IsValid)
			{
			    waterTemperatureDataSource.Publish(waterTemperatureObs);
			}

			var soundVelocityObs = sentence.SoundVelocityObservation;
			if (soundVelocityObs.Speed.IsValid)
			{
			    soundVelocityDataSource.Publish(soundVelocityObs);
			}

            var velocityHorizontalObs = sentence.VelocityHorizontalObservation;
            if (velocityHorizontalObs.VelocityX.IsValid && velocityHorizontalObs.VelocityY.IsValid)
            {
                velocityHorizontalDataSource.Publish(velocityHorizontalObs);
            }

            var velocityVerticalObs = sentence.VelocityVerticalObservation;
            if (velocityVerticalObs.VelocityZ.IsValid)
            {
                velocityVerticalDataSource.Publish(velocityVerticalObs);
            }

            // From here on each observation is null-checked before its value is tested, and a null
            // or invalid one is skipped.
            var elevationObs = sentence.ElevationObs;
            if (elevationObs != null && elevationObs.Depth.IsValid)
            {
                elevationDataSource.Publish(elevationObs);
            }

            var pitchRollObs = sentence.PitchRollObs;
            // Pitch and roll are published as one observation, and only when both are valid.
            if (pitchRollObs != null && pitchRollObs.Pitch.IsValid && pitchRollObs != null && pitchRollObs.Roll.IsValid)
            {
                pitchRollDataSource.Publish(pitchRollObs);
            }

            var headingObs = sentence.HeadingObs;
            if (headingObs != null && headingObs.Heading.IsValid)
            {
                headingDataSource.Publish(headingObs);
            }

            // Each distance-made-good component is tested and published on its own. For example, a
            // valid east value with an invalid north value still yields the east observation.
            var dmgBtmEastObs = sentence.DmgBtmEastObs;
            if (dmgBtmEastObs != null && dmgBtmEastObs.Distance.IsValid)
            {
                distanceMadeGood_Bottom_EastDS.Publish(dmgBtmEastObs);
            }

            var dmgBtmNorthObs = sentence.DmgBtmNorthObs;
            if (dmgBtmNorthObs != null && dmgBtmNorthObs.Distance.IsValid)
            {
                distanceMadeGood_Bottom_NorthDS.Publish(dmgBtmNorthObs);
            }

            var dmgBtmUpObs = sentence.DmgBtmUpObs;
            if (dmgBtmUpObs != null && dmgBtmUpObs.Distance.IsValid)
            {
                distanceMadeGood_Bottom_UpDS.Publish(dmgBtmUpObs);
            }

            var dmgRefEastObs = sentence.DmgRefEastObs;
            if (dmgRefEastObs != null && dmgRefEastObs.Distance.IsValid)
            {
                distanceMadeGood_Ref_EastDS.Publish(dmgRefEastObs);
            }

            var dmgRefNorthObs = sentence.DmgRefNorthObs;
            if (dmgRefNorthObs != null && dmgRefNorthObs.Distance.IsValid)
            {
                distanceMadeGood_Ref_NorthDS.Publish(dmgRefNorthObs);
            }

            var dmgRefUpObs = sentence.DmgRefUpObs;
            if (dmgRefUpObs != null && dmgRefUpObs.Distance.IsValid)
            {
                distanceMadeGood_Ref_UpDS.Publish(dmgRefUpObs);
            }

            // No path returns false; invalid fields are dropped rather than reported.
            return true;
        }

        #endregion
    }

}
