/*
 * Parses a flag-2 section. The header line gives the bin count, beam count, and first and last
 * bin. Parse pops that header and then pops every following line that passes IsDataRow into a
 * CorrelationLayer, stopping at the next digit-led header line. The collected layers are attached
 * with WithCorrelations.
 */
using System.Collections.Generic;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class CorrelationMagnitudeData
    {
        public CorrelationMagnitudeData(string headerLine)
        {
            var split = headerLine.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            NumberOfBins = AsciiEnsembleHelpers.GetInt(split, 1);
            NumberOfBeams = AsciiEnsembleHelpers.GetInt(split, 2);
            FirstBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 3);
            LastBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 4);
        }

        public static bool IsMe(string line)
        {
            return line[0] == '2';
        }

        public int NumberOfBins { get; }
        public int NumberOfBeams { get; }
        public int FirstBinForTranmission { get; }
        public int LastBinForTranmission { get; }

        /// <summary>
        /// Null until WithCorrelations is called.
        /// </summary>
        public List<CorrelationLayer> CorrelationLayers { get; private set; }

        public CorrelationMagnitudeData WithCorrelations(List<CorrelationLayer> data)
        {
            CorrelationLayers = data;
            return this;
        }

        public static CorrelationMagnitudeData Parse(Stack<string> data)
        {
            var header = new CorrelationMagnitudeData(data.Pop());

            var layers = new List<CorrelationLayer>();

            // Peek throws on an empty stack, so a later line must remain.
            while (data.Peek().IsDataRow())
            {
                var line = data.Pop();

                var layer = new CorrelationLayer(line);

                layers.Add(layer);
            }
            return header.WithCorrelations(layers);
        }
    }
}
