/*
 * Turns received byte blocks into QuavevikEvnevioDataSentence objects and fans them out. The whole
 * sentence goes to the strategy's own data source, and each observation goes to one of eight typed
 * child sources created in the constructor. Decode must build the sentence, call ToObservations to
 * fill its observation properties, and only then publish; without that call, only the sentence
 * would be published. Latency is the only persisted setting, and it is copied onto every sentence.
 */
using System;
using System.Text;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.QuavevikEvnevio
{
    public class QuavevikEvnevioDataSentenceStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        private readonly DataSource<PressureObservation> pressureDataSource;
        private readonly DataSource<ElevationObservation> depthDataSource;
        private readonly DataSource<ConductivityObservation> conductivityDataSource;
        private readonly DataSource<ElevationObservation> altitudeDataSource;
        private readonly DataSource<DistanceObservation> altitudeDistDataSource;
        private readonly DataSource<TemperatureObservation> temperatureDataSource;
        private readonly DataSource<SpeedObservation> velocityOfSoundDataSource;
        private readonly DataSource<TwoWayTravelTimeObservation> twoWayTravelTimeObservation;

        /// <summary>
        /// Each child source gets an id under this strategy's Id and is added beneath its
        /// DataSource, so consumers can subscribe to one quantity at a time.
        /// </summary>
        public QuavevikEvnevioDataSentenceStrategy(IUniqueName parent) : base(parent, "QuavevikEvnevio", typeof(QuavevikEvnevioDataSentence))
        {
            pressureDataSource = new DataSource<PressureObservation>(UniqueName.CreateForNamespace(Id, "Pressure", "Pressure"));                       
            DataSource.AddChild(pressureDataSource);

            depthDataSource = new DataSource<ElevationObservation>(UniqueName.CreateForNamespace(Id, "Depth", "Depth"));            
            DataSource.AddChild(depthDataSource);

            conductivityDataSource = new DataSource<ConductivityObservation>(UniqueName.CreateForNamespace(Id, "Conductivity", "Conductivity"));           
            DataSource.AddChild(conductivityDataSource);

            altitudeDataSource = new DataSource<ElevationObservation>(UniqueName.CreateForNamespace(Id, "Altitude", "Altitude"));           
            DataSource.AddChild(altitudeDataSource);

            altitudeDistDataSource = new DataSource<DistanceObservation>(UniqueName.CreateForNamespace(Id, "Altitude (Distance)"));            
            DataSource.AddChild(altitudeDistDataSource);

            temperatureDataSource = new DataSource<TemperatureObservation>(UniqueName.CreateForNamespace(Id, "Temperature", "Temperature"));            
            DataSource.AddChild(temperatureDataSource);

            velocityOfSoundDataSource = new DataSource<SpeedObservation>(UniqueName.CreateForNamespace(Id, "VelocityOfSound", "Velocity of Sound"));           
            DataSource.AddChild(velocityOfSoundDataSource);

            twoWayTravelTimeObservation = new DataSource<TwoWayTravelTimeObservation>(UniqueName.CreateForNamespace(Id, "TwoTravelTime", "Two Way travel Time"));
            DataSource.AddChild(twoWayTravelTimeObservation);
        }

        public override XElement ToXElement(XName name)
        {
            var result = new XElement(name, new XAttribute("Version", "1.0"));

            // Latency is written as TimeSpan element content, and FromXElement reads it back with
            // the matching nullable TimeSpan cast.
            result.Add(new XElement("Latency", Latency));

            return result;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing element casts to null and keeps the current value, while malformed text
            // makes the cast throw.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
        }

        public TimeSpan Latency { get; internal set; }

        public bool Decode(TimeSpan systemTime, byte[] data)
        {
            // Every byte is decoded as ASCII and only the "%D" prefix is checked here. Length or
            // field errors surface as exceptions from the sentence constructor, and the device's
            // Decode catches them.
            var sentence = Encoding.ASCII.GetString(data, 0, data.Length);
            if (sentence.StartsWith("%D")) // data replay sentence
            {
                var dataSentence = new QuavevikEvnevioDataSentence(systemTime, sentence)
                {
                    Latency = Latency,
                    Data = data
                };
                // The returned list is not used; the call is needed to fill the observation
                // properties that PublishObservations reads.
                dataSentence.ToObservations();

                PublishObservations(dataSentence);

                return true;
            }
            // Returning false tells the device not to count this block as a decoded sentence.
            return false;
        }

        private void PublishObservations(QuavevikEvnevioDataSentence sentence)
        {
            if (sentence != null)
            {
                // The full sentence is published first, then each non-null observation goes to its
                // matching typed source.
                DataSource.PublishDataSentence(sentence);

                Publish(pressureDataSource, sentence.PressureObservation);
                Publish(depthDataSource, sentence.ElevationObservation);
                Publish(conductivityDataSource, sentence.ConductivityObservation);
                Publish(altitudeDataSource, sentence.AltitudeObservation);
                Publish(altitudeDistDataSource, sentence.AltitudeDistObs);
                Publish(temperatureDataSource, sentence.TemperatureObservation);
                Publish(velocityOfSoundDataSource, sentence.SoundVelocityObservation);
                Publish(twoWayTravelTimeObservation, sentence.TwoWayTravelTimeObservation);
            }
        }

        /// <summary>
        /// Skips null observations, which is how groups with a false validity flag are left out.
        /// </summary>
        private static void Publish<T>(DataSource<T> dataSource, T obs) where T : Observation
        {
            if (dataSource != null && obs != null)
            {
                dataSource.Publish(obs);
            }
        }
    }
}
