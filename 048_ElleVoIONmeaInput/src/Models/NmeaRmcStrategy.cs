/*
 * Decodes RMC sentences into a position plus speed over ground, track made good and magnetic
 * variation observations. Each of the three observations has its own child source created in the
 * constructor. Position is published only when the 2D coordinates are valid, using the configured
 * sigmas directly. The other three are published for every sentence. Decode returns the position's
 * validity.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    [Export(typeof(INmeaStrategy))]
    public class NmeaRmcStrategy : NmeaPositionStrategy
    {
        public NmeaRmcStrategy(IUniqueName parent) : base(parent, "RMC", typeof(NmeaRmc))
        {
            // Each source's id is namespaced under DataSource.Id with a display name, and each is
            // attached as a child immediately after creation.
            SpeedOverGroundDataSource = new DataSource<SpeedObservation>(
                UniqueName.CreateForNamespace(DataSource.Id, "Speed over Ground"));
            DataSource.AddChild(SpeedOverGroundDataSource);

            TrackMadeGoodDataSource =
                new DataSource<AngleObservation>(
                    UniqueName.CreateForNamespace(DataSource.Id, "Track Made Good"));
            DataSource.AddChild(TrackMadeGoodDataSource);

            MagneticVariationDataSource =
                new DataSource<AngleObservation>(
                    UniqueName.CreateForNamespace(DataSource.Id, "Magnetic Variation"));
            DataSource.AddChild(MagneticVariationDataSource);
        }

        public DataSource<SpeedObservation> SpeedOverGroundDataSource { get; set; }

        public DataSource<AngleObservation> TrackMadeGoodDataSource { get; set; }

        public DataSource<AngleObservation> MagneticVariationDataSource { get; set; }

        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("RMC");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var rmc = new NmeaRmc(systemTime, split, InputGeographic2DCrs) { Latency = Latency, Data = data };
            if (UseSentenceTime) {
                // The computed latency is stored on the strategy, not on this message. The current
                // message keeps the latency it was created with, and the value feeds the message
                // built from the next sentence.
                Latency = NmeaSentence.LatencyFromMessageTime(systemTime, rmc.UtcTimeOfDay);
            }
            StaleDataMonitor.PetTheDog();

            var decoded = rmc.Geographic2D.IsValid;

            if (decoded) {
                PublishPosition(systemTime, rmc.Geographic2D, SigmaLatitude, SigmaLongitude);
            }

            // These three observations are stamped with the raw systemTime and are published
            // whether or not the position was valid.
            SpeedOverGroundDataSource.Publish(new SpeedObservation(systemTime, rmc.SpeedOverGround));
            TrackMadeGoodDataSource.Publish(new AngleObservation(systemTime, rmc.TrackMadeGood));
            MagneticVariationDataSource.Publish(new AngleObservation(systemTime, rmc.MagneticVariation));

            NotifyNewDataSentence(rmc);

            // A sentence without a valid position returns false even though speed, track and
            // variation were published.
            return decoded;
        }
    }
}
