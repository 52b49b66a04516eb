/*
 * Decodes CYDARIX wind sentences and always publishes speed and angle. When the reference is
 * Relative or Theoretical, it also publishes velocity vectors in the Body or World frame. It then
 * refreshes the stale-data monitor and forwards the sentence.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.NmeaInput.Models
{
    /// <summary>
    /// Decodes CYDARIX wind sentences into speed, angle and vector streams in a frame chosen by the
    /// wind reference.
    /// </summary>
    public class NmeaCydarixStrategy : NmeaStrategy
    {
        public NmeaCydarixStrategy(IUniqueName parent)
            : base(parent, "CYDARIX", typeof(NmeaCydarix))
        {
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
            // Matching is by suffix of the first field, so any prefix before "CYDARIX" is
            // accepted; the array must have at least one element.
            return fields[0].EndsWith("CYDARIX");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaCydarix sentence = new NmeaCydarix(systemTime, split)
            {
                Latency = Latency, Data = data
            };

            WindSpeedDataSource.Publish(new SpeedObservation(systemTime, sentence.WindSpeed));
            WindAngleDataSource.Publish(new AngleObservation(systemTime, sentence.WindAngle));

            // Only the two vector streams use the reversed angle; WindAngleDataSource keeps the
            // angle as received.
            var relativeAngle = sentence.WindAngle.Reverse();

            // Any other reference publishes no vectors, though speed and angle have already been
            // published above.
            switch (sentence.Reference)
            {
                case WindReference.Relative:
                    LinearVelocityDataSource.Publish(new LinearVelocityObservation(systemTime, ReferenceFrame.Body, sentence.WindSpeed, relativeAngle));
                    VelocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(systemTime, ReferenceFrame.Body, sentence.WindSpeed, relativeAngle));
                    break;

                case WindReference.Theoretical:
                    LinearVelocityDataSource.Publish(new LinearVelocityObservation(systemTime, ReferenceFrame.World, sentence.WindSpeed, relativeAngle));
                    VelocityHorizontalDataSource.Publish(new VelocityHorizontalObservation(systemTime, ReferenceFrame.World, sentence.WindSpeed, relativeAngle));
                    break;
            }

            // The monitor is refreshed only after every publish above has returned, so an
            // exception in decoding or publishing leaves it untouched.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
