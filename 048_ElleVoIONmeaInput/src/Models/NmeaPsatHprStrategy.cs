/*
 * Decodes proprietary PSAT,HPR sentences into heading and pitch-roll observations on two child
 * data sources, then passes the whole sentence to sentence subscribers.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaPsatHprStrategy : TimeStampedNmeaStrategy
    {
        private readonly DataSource<HeadingObservation> headingDataSource;
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;

        public NmeaPsatHprStrategy(IUniqueName parent) : base(parent, "PSAT,HPR", typeof(NmeaPsatHpr))
        {
            headingDataSource = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
        }

        public override bool IsMatch(string[] fields)
        {
            // The address field must end in SAT and the second field in HPR, as in a PSAT,HPR
            // sentence, and at least three fields are needed.
            return (fields.Length > 2) && fields[0].EndsWith("SAT") && fields[1].EndsWith("HPR");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var sentence  = NmeaPsatHpr.Create(systemTime, split);
            sentence.Latency = Latency;
            sentence.Data = data;

            // With UseSentenceTime on, latency is recomputed from the receive time and the
            // sentence's own UTC time of day. The result is kept on the strategy for later
            // sentences and replaces the configured value on this one.
            if (UseSentenceTime)
            {
                Latency = NmeaSentence.LatencyFromMessageTime(systemTime, sentence.UtcTimeOfDay);
                sentence.Latency = Latency;
            }

            StaleDataMonitor.PetTheDog();

            headingDataSource.Publish(sentence.GetHeadingObservation());
            pitchRollDataSource.Publish(sentence.GetPitchRollObservation());

            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
