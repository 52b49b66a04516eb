/*
 * Decodes VTG sentences and publishes ground speed, true track made good, the mode as an integer,
 * and a velocity vector built from that speed and track. It then refreshes the stale-data monitor
 * and forwards the sentence.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;


namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaVtgStrategy : NmeaStrategy
    {
        public NmeaVtgStrategy(IUniqueName parent)
            : base(parent, "VTG", typeof(NmeaVtg))
        {
            // The first three children are built explicitly, with names namespaced under
            // DataSource.Id, and then attached; the velocity stream uses the AddChild helper
            // instead.
            SpeedOverGroundDataSource = new DataSource<SpeedObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Ground Speed"));
            DataSource.AddChild(SpeedOverGroundDataSource);

            TrackMadeGoodDataSource = new DataSource<AngleObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Track Made Good True"));
            DataSource.AddChild(TrackMadeGoodDataSource);

            // Named "Mode" for subscribers but exposed as FixQualityDataSource; the description
            // lists the letter codes that the integer values stand for.
            FixQualityDataSource = new DataSource<IntegerObservation>(UniqueName.CreateForNamespace(DataSource.Id, "Mode", description: "A = Autonomous, D = DGPS, E = DR"));
            DataSource.AddChild(FixQualityDataSource);

            LinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("Linear Velocity");
        }

        public DataSource<SpeedObservation> SpeedOverGroundDataSource { get; set; }

        public DataSource<AngleObservation> TrackMadeGoodDataSource { get; set; }

        public DataSource<IntegerObservation> FixQualityDataSource { get; set; }

        public DataSource<LinearVelocityObservation> LinearVelocityDataSource { get; set; }


        public override bool IsMatch(string[] fields)
        {
            // Matches by suffix of the first field, whatever the talker prefix.
            return fields[0].EndsWith("VTG");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaVtg sentence = new NmeaVtg(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            SpeedOverGroundDataSource.Publish(new SpeedObservation(systemTime, sentence.GroundSpeed));
            TrackMadeGoodDataSource.Publish(new AngleObservation(systemTime, sentence.TrackMadeGoodTrue));
            // The mode is published as its underlying integer value, not as its letter code.
            FixQualityDataSource.Publish(new IntegerObservation(systemTime, (int)sentence.FixQuality));
            // This constructor takes no reference frame, unlike the wind strategies, and reuses
            // the ground speed and the true track published just above.
            LinearVelocityDataSource.Publish(new LinearVelocityObservation(systemTime, sentence.GroundSpeed, sentence.TrackMadeGoodTrue));

            // Refreshed only after all four publishes succeed.
            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
