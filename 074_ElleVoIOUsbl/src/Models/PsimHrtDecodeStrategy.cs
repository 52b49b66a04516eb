/*
 * Decodes PSIMHRT sentences into observations and routes them by type. Position and elevation go
 * to the USBL sensor found for the sentence's id, and heading and pitch/roll go to two child data
 * sources created in the constructor. The whole sentence is then published on the strategy's own
 * data source. A sentence is accepted only when its first field ends in "HRT" and its HainUtcTime
 * seconds are above zero; otherwise Decode returns false and publishes nothing.
 */
using System;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Interfaces;
using static ElleVo.Common.Extensions.XLinq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;

namespace ElleVo.IO.Usbl.Models
{
    public class PsimHrtDecodeStrategy : UsblDecodeStrategy
    {
        public PsimHrtDecodeStrategy(IUniqueName parent, IBeaconService beaconService) : base(parent, "PSIMHRT", typeof(PsimHrtDataSentence), beaconService)
        {
            // Marking message time as available lets UseMessageTimeData replace the configured
            // latency with one derived from the sentence's own time.
            SetMessageTimeDataAvailable(true);

            HeadingDataSource = new DataSource<HeadingObservation>(UniqueName.CreateForNamespace(Id, "Heading", "Heading"));
            // Heading and attitude sources are children of DataSource, so consumers reach them
            // through the strategy's data source tree.
            DataSource.AddChild(HeadingDataSource);

            PitchRollDataSource = new DataSource<PitchRollObservation>(UniqueName.CreateForNamespace(Id, "Attitude", "Attitude"));
            DataSource.AddChild(PitchRollDataSource);
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            if (!split[0].EndsWith("HRT"))
            {
                return false;
            }
            PsimHrtDataSentence dataSentence =
                new PsimHrtDataSentence(systemTime, split) { Latency = ConfiguredLatency, Data = data };
            // Only a positive seconds value counts as a usable time, so a sentence whose seconds
            // read exactly 0.0 is also rejected here.
            if (dataSentence.HainUtcTime.Second > 0.0)
            {

                if (UseMessageTimeData)
                {
                    // This replaces the ConfiguredLatency set when the sentence was built.
                    dataSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, dataSentence.HainUtcTime);
                }


                // If no sensor matches the id, position and elevation observations are dropped,
                // but heading and pitch/roll are still published.
                var usblSensor = BeaconService.FindUsblSensor(dataSentence.Id);

                foreach (Observation observation in dataSentence.ToObservations())
                {
                    if (observation is Geographic2DObservation && usblSensor != null)
                    {

                        usblSensor.Publish(observation as Geographic2DObservation);
                    }
                    else if (observation is ElevationObservation && usblSensor != null)
                    {
                        usblSensor.Publish(observation as ElevationObservation);
                    }
                    else if (observation is HeadingObservation)
                    {
                        HeadingDataSource.Publish(observation as HeadingObservation);
                    }
                    else if (observation is PitchRollObservation)
                    {
                        PitchRollDataSource.Publish(observation as PitchRollObservation);
                    }
                }

                // The raw sentence is published after its observations.
                DataSource.PublishDataSentence(dataSentence);
                return true;
            }
            return false;
        }
    }
}
