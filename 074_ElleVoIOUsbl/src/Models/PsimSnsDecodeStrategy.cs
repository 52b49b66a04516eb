/*
 * Decodes SNS attitude sentences and publishes heading, pitch-roll and heave on three child data
 * sources. Decode parses the split fields into a PsimSnsDataSentence kept in a public property,
 * converts it to observations, publishes the sentence itself on the parent source and then each
 * observation on its own child source.
 */
#region Using Directives

using System;
using ElleVo.Acoustics;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;


using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;


#endregion

namespace ElleVo.IO.Usbl.Models
{
    public class PsimSnsDecodeStrategy : UsblDecodeStrategy
    {
        public PsimSnsDecodeStrategy(IUniqueName parent, IBeaconService beaconService)
            : base(parent, "PSIMSNS", typeof(PsimSnsDataSentence), beaconService)
        {
            HeadingDataSource = new DataSource<HeadingObservation>(UniqueName.CreateForNamespace(Id, "Heading", "Heading", "PSIMSNS Heading"));
            DataSource.AddChild(HeadingDataSource);

            PitchRollDataSource = new DataSource<PitchRollObservation>(UniqueName.CreateForNamespace(Id, "PitchRoll", "Pitch Roll", "PSIMSNS Pitch Roll"));
            DataSource.AddChild(PitchRollDataSource);

            HeaveDataSource = new DataSource<HeaveObservation>(UniqueName.CreateForNamespace(Id, "Heave", "Heave", "PSIMSNS Heave"));
            DataSource.AddChild(HeaveDataSource);
        }

        public PsimSnsDataSentence PsimSnsDataSentence { get; private set; }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // The match is on the suffix "SNS", so any first field ending that way is accepted,
            // not only PSIMSNS.
            if (split[0].EndsWith("SNS"))
            {

                // Cleared first so that, if the sentence constructor throws, the property is left
                // null rather than still holding the previous sentence.
                PsimSnsDataSentence = null;

                PsimSnsDataSentence = new PsimSnsDataSentence(systemTime, split)
                {
                    Latency = ConfiguredLatency,
                    Data = data
                };
                
                if (PsimSnsDataSentence != null)
                {


                    // Must run before the Heading, PitchRoll and Heave observations are read
                    // below.
                    PsimSnsDataSentence.ToObservations();

                    DataSource.PublishDataSentence(PsimSnsDataSentence);
                    Publish(HeadingDataSource, PsimSnsDataSentence.HeadingObservation);
                    Publish(PitchRollDataSource, PsimSnsDataSentence.PitchRollObservation);
                    Publish(HeaveDataSource, PsimSnsDataSentence.HeaveObservation);
                    return true;
                }
            }
            // Reached only when the header does not match.
            return false;
        }
    }
}
