/*
 * Decodes GSA sentences, keeps the latest one in NmeaGsa, and publishes the dilution-of-precision
 * values and the fix type as separate child streams. It then refreshes the stale-data monitor and
 * forwards the sentence.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaGsaStrategy : NmeaStrategy
    {
        public NmeaGsaStrategy(IUniqueName parent)
            : base(parent, "GSA", typeof(NmeaGsa))
        {
            PdopDataSource = DataSource.AddChild<DoubleObservation>("PDOP");
            HdopDataSource = DataSource.AddChild<DoubleObservation>("HDOP");
            VdopDataSource = DataSource.AddChild<DoubleObservation>("VDOP");
            // The description documents the integer values that FixTypeDataSource carries: 1 for
            // no fix, 2 for 2D and 3 for 3D.
            FixTypeDataSource = DataSource.AddChild<IntegerObservation>("Fix Type", "Fix Type", "1 = none, 2 = 2D, 3 = 3D");
        }


        public DataSource<DoubleObservation> PdopDataSource { get; set; }

        public DataSource<DoubleObservation> HdopDataSource { get; set; }

        public DataSource<DoubleObservation> VdopDataSource { get; set; }

        public DataSource<IntegerObservation> NumSatsDataSource { get; set; }

        public DataSource<IntegerObservation> FixTypeDataSource { get; set; }


        /// <summary>
        /// Overwritten on each decode; the sentence is assigned before the publishes, so it is
        /// already current if a publish throws.
        /// </summary>
        public NmeaGsa NmeaGsa { get; private set; }


        public override bool IsMatch(string[] fields)
        {
            // Matches any first field ending in "GSA", whatever the talker prefix.
            return fields[0].EndsWith("GSA");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaGsa = new NmeaGsa(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            PdopDataSource.Publish(new DoubleObservation(systemTime, NmeaGsa.Pdop));
            HdopDataSource.Publish(new DoubleObservation(systemTime, NmeaGsa.Hdop));
            VdopDataSource.Publish(new DoubleObservation(systemTime, NmeaGsa.Vdop));
            // The fix type is published as its underlying integer, so the meaning of each value
            // depends on that type's numbering.
            FixTypeDataSource.Publish(new IntegerObservation(systemTime, (int)NmeaGsa.FixType));

            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(NmeaGsa);
            return true;
        }

    }
}
