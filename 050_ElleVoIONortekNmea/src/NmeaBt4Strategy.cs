/*
 * Turns each matched BT4 sentence into observations on child data sources. When both current speed
 * and true current direction are valid, it publishes speed, horizontal velocity, linear velocity
 * and heading. It publishes distance to bottom whenever that value is valid, separately from the
 * other four. The child sources are created once in the constructor under the strategy's
 * DataSource. After publishing, Decode pets the stale-data watchdog, raises the new-sentence
 * notification and returns true, whether or not anything was published.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IO.NortekNmea.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.NortekNmea
{
    public class NmeaBt4Strategy : NmeaStrategy
    {
        public NmeaBt4Strategy(IUniqueName parent) : base(parent, "BT4", typeof(NmeaBt4))
        {
            Speed = DataSource.AddChild<SpeedObservation>("Speed", "Speed");
            VelocityHorizontal = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal", "Horizontal Velocity");
            LinearVelocity = DataSource.AddChild<LinearVelocityObservation>("LienaerVelocity", "Linear Velocity");
            Heading = DataSource.AddChild<HeadingObservation>("CurrentDirection");
            DistanceToBottomDataSource = DataSource.AddChild<DistanceObservation>("Distance to Bottom");
        }

        public DataSource<SpeedObservation> Speed { get; }
        public DataSource<VelocityHorizontalObservation> VelocityHorizontal { get; }
        public DataSource<LinearVelocityObservation> LinearVelocity { get; }
        public DataSource<HeadingObservation> Heading { get; }
        public DataSource<DistanceObservation> DistanceToBottomDataSource { get; }


        public override bool IsMatch(string[] fields)
        {
            // The match is on the suffix of the first field, so any text in front of BT4 is
            // accepted.
            return fields[0].EndsWith("BT4");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // The strategy's Latency and the raw bytes are attached to the sentence, and every
            // observation below takes its time from the sentence's ActualSystemTime.
            var sentence = new NmeaBt4(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            // Speed and direction are gated together because three of the four observations need
            // both, so if either is invalid none of the four is published.
            if (sentence.CurrentSpeed.IsValid && sentence.TrueCurrentDirection.IsValid)
            {
                var speedObservation = new SpeedObservation(sentence.ActualSystemTime, sentence.CurrentSpeed);
                Speed.Publish(speedObservation);
              
                VelocityHorizontal.Publish(new VelocityHorizontalObservation(sentence.ActualSystemTime, sentence.CurrentSpeed, sentence.TrueCurrentDirection));
                LinearVelocity.Publish(new LinearVelocityObservation(sentence.ActualSystemTime, sentence.CurrentSpeed, sentence.TrueCurrentDirection));
                Heading.Publish(new HeadingObservation( sentence.ActualSystemTime,sentence.TrueCurrentDirection));
            }

            if (sentence.DistanceToBottom.IsValid)
            {
                DistanceToBottomDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.DistanceToBottom));
            }

            // The watchdog is pet even when nothing was published, so a stream of sentences with
            // invalid fields still counts as live data.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
