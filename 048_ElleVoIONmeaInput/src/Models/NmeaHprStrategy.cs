/*
 * Decodes HPR sentences into heading and pitch-roll observations, each published on its own child
 * data source. The full sentence, carrying latency and raw bytes, then goes to sentence
 * subscribers.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaHprStrategy : TimeStampedNmeaStrategy
    {
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;

        public NmeaHprStrategy(IUniqueName parent) : base(parent, "HPR", typeof(NmeaHpr))
        {
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
        }

        public override bool IsMatch(string[] fields)
        {
            // The length check rejects a sentence that is only an address field ending in HPR with
            // no payload fields.
            return (fields.Length > 1) && fields[0].EndsWith("HPR");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var sentence = new NmeaHpr(systemTime, split)
            {
                Latency = Latency,
                Data = data,
            };

            StaleDataMonitor.PetTheDog();

            // Each observation is published before the sentence notification.
            headingDataSource.Publish(sentence.GetHeadingObservation());
            pitchRollDataSource.Publish(sentence.GetPitchRollObservation());

            NotifyNewDataSentence(sentence);
            return true;
        }

    }
}
