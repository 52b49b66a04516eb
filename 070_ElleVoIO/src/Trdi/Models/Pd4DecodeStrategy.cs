/*
 * Decodes a PD4 message into a TrdiPd4 sentence and publishes five kinds of observation on five
 * child data sources: water temperature, sound velocity, horizontal velocity, vertical velocity
 * and average bottom range. Listeners get the whole sentence first. Each observation follows only
 * if its value is valid, so one invalid field never blocks the others. Latency is copied onto each
 * sentence from this strategy and is not recomputed here.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;

namespace ElleVo.IO.Trdi.Models
{
    public class Pd4DecodeStrategy : TRdiDecodeStrategy
    {
        private readonly DataSource<TemperatureObservation> waterTemperatureDataSource;
        private readonly DataSource<SpeedObservation> soundVelocityDataSource;
        private readonly DataSource<VelocityHorizontalObservation> velocityHorizontalDataSource;
        private readonly DataSource<VelocityVerticalObservation> velocityVerticalDataSource;
        private readonly DataSource<DistanceObservation> altitudeDataSource;

        /// <summary>
        /// Create a new DecodeStrategy.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public Pd4DecodeStrategy(IUniqueName parent)
            : base(parent, "PD4", typeof(TrdiPd4))
        {
            // The data sources are created once here and are readonly. Decode relies on all of
            // them existing.
            waterTemperatureDataSource = DataSource.AddChild<TemperatureObservation>("TemperatureObservation", "Water temperature", null);
            soundVelocityDataSource = DataSource.AddChild<SpeedObservation>("SpeedObservation", "Sound velocity", null);
            velocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontalObservation", "Velocity horizontal", null);
            velocityVerticalDataSource = DataSource.AddChild<VelocityVerticalObservation>("VelocityVerticalObservation", "Velocity vertical", null);
            altitudeDataSource = DataSource.AddChild<DistanceObservation>("AvgBeamRangeToBottom", (string)null, null);
        }

        #region Serialization

        /// <summary>
        /// Create a xml element from this decoder
        /// </summary>
        /// <param name="name">XML element name</param>
        /// <returns>please add the type info at top level strategy</returns>
        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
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
            // Parsing happens in the TrdiPd4 constructor. The strategy's current Latency is
            // stamped on the sentence.
            var sentence = new TrdiPd4(systemTime, data, offset, count)
                {Latency = Latency};
            // Listeners see the sentence even when none of its fields is valid.
            NotifyNewDataSentence(sentence);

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
            // Horizontal velocity needs both X and Y to be valid. If either one is invalid, the
            // whole observation is dropped.
            if (velocityHorizontalObs.VelocityX.IsValid && velocityHorizontalObs.VelocityY.IsValid)
            {
                velocityHorizontalDataSource.Publish(velocityHorizontalObs);
            }

            var velocityVerticalObs = sentence.VelocityVerticalObservation;
            if (velocityVerticalObs.VelocityZ.IsValid)
            {
                velocityVerticalDataSource.Publish(velocityVerticalObs);
            }

            // publish the average range from transducer to bottom from the adcp sentence through the measurement decoder.
            var avgBeamRangeToBottom = sentence.AverageRange;
            if (avgBeamRangeToBottom.IsValid)
            {
                // The range comes as a bare value rather than an observation, so an observation is
                // built here and stamped with ActualSystemTime.
                var avgBeamRangeToBottomObs = new DistanceObservation(sentence.ActualSystemTime, sentence.AverageRange);
                altitudeDataSource.Publish(avgBeamRangeToBottomObs);
            }

            // No path returns false; invalid fields are dropped rather than reported.
            return true;
        }

        #endregion
    }
}
