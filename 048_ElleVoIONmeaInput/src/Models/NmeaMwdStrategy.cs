/*
 * Decodes MWD wind sentences and publishes speed, angle and two velocity vectors, always in the
 * World frame, since this sentence carries no reference selection. It then refreshes the
 * stale-data monitor and forwards the sentence.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaMwdStrategy : NmeaStrategy
    {
        public NmeaMwdStrategy(IUniqueName parent)
            : base(parent, "MWD", typeof(NmeaMwd))
        {
            // The same four stream names as the CYDARIX strategy are used, but under this
            // strategy's own DataSource, so the two sets do not collide.
            WindSpeedDataSource = DataSource.AddChild<SpeedObservation>("WindSpeed", "Wind Speed");
            WindAngleDataSource = DataSource.AddChild<AngleObservation>("WindAngle", "Wind Angle");
            LinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            VelocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>("VelocityHorizontal", "Linear Horizontal");
        }

        public DataSource<AngleObservation> WindAngleDataSource { get; set; }

        public DataSource<SpeedObservation> WindSpeedDataSource { get; set; }

        public DataSource<LinearVelocityObservation> LinearVelocityDataSource { get; set; }

        public DataSource<VelocityHorizontalObservation> VelocityHorizontalDataSource { get; set; }


        public override bool IsMatch(string[] fields)
        {
            // Any first field ending in "MWD" is accepted.
            return fields[0].EndsWith("MWD");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaMwd sentence = new NmeaMwd(systemTime, split)
            {
                Latency = Latency, Data = data
            };

            // Speed and angle are published before the vectors, so subscribers get all four with
            // the same timestamp within one call.
            WindSpeedDataSource.Publish(new SpeedObservation(systemTime, sentence.WindSpeed));
            WindAngleDataSource.Publish(new AngleObservation(systemTime, sentence.WindAngle));
            // Unlike CYDARIX, the angle is used as is, without reversal; changing one without the
            // other makes the two vector streams disagree.
            LinearVelocityDataSource.Publish(new LinearVelocityObservation(systemTime, ReferenceFrame.World, sentence.WindSpeed, sentence.WindAngle));
            VelocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(systemTime, ReferenceFrame.World, sentence.WindSpeed, sentence.WindAngle));

            // The monitor is refreshed only if every publish above returns normally.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
