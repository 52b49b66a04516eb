/*
 * Decodes each matched I1 sentence into setup observations, each on its own child data source
 * created in the constructor: number of beams, number of cells, cell size, blanking distance and
 * coordinate system. Beam and cell counts are published every time. The two distances are
 * published only when valid, and the coordinate system only when it is non-blank. Decode then pets
 * the stale-data watchdog, notifies listeners of the sentence and returns true.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IO.NortekNmea.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.NortekNmea
{
    public class NmeaI1Strategy : NmeaStrategy
    {
        public NmeaI1Strategy(IUniqueName parent) : base(parent, "I1", typeof(NmeaI1))
        {
            NumberOfBeamsDataSource = DataSource.AddChild<IntegerObservation>("Number of Beams");
            NumberOfCellsDataSource = DataSource.AddChild<IntegerObservation>("Number of Cells");
            CellSizeDataSource = DataSource.AddChild<DistanceObservation>("Cell Size");
            BlankingDistanceDataSource = DataSource.AddChild<DistanceObservation>("Blanking Distance");
            CoordinateSystemDataSource = DataSource.AddChild<StringObservation>("Coordinate System");
        }

        public DataSource<IntegerObservation> NumberOfBeamsDataSource { get; }
        public DataSource<IntegerObservation> NumberOfCellsDataSource { get; }
        public DataSource<DistanceObservation> CellSizeDataSource { get; }
        public DataSource<DistanceObservation> BlankingDistanceDataSource { get; }
        public DataSource<StringObservation> CoordinateSystemDataSource { get; }


        public override bool IsMatch(string[] fields)
        {
            // The match is on the suffix of the first field, so the text ahead of I1 is not
            // checked.
            return fields[0].EndsWith("I1");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var sentence = new NmeaI1(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            // The counts have no validity check, so they are published with whatever value the
            // sentence parsed.
            NumberOfBeamsDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.NumberOfBeams));
            NumberOfCellsDataSource.Publish(new IntegerObservation(sentence.ActualSystemTime, sentence.NumberOfCells));

            if (sentence.BlankingDistance.IsValid)
            {
                BlankingDistanceDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.BlankingDistance));
            }

            // An empty or whitespace-only coordinate system is treated as absent rather than
            // published as an empty string.
            if (!string.IsNullOrWhiteSpace(sentence.CoordinateSystem))
            {
                CoordinateSystemDataSource.Publish(new StringObservation(sentence.ActualSystemTime, sentence.CoordinateSystem));
            }

            if (sentence.CellSize.IsValid)
            {
                CellSizeDataSource.Publish(new DistanceObservation(sentence.ActualSystemTime, sentence.CellSize));
            }

            // This runs whatever was published, so any decoded I1 sentence keeps the source from
            // going stale.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(sentence);
            return true;
        }
    }
}
