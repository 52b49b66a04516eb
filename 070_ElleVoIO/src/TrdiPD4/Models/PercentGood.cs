/*
 * Holds two sections that share one pattern: flag-5 status and flag-4 percent good. In each, Parse
 * pops a header line carrying bin count, beam count and first and last bin. It then pops following
 * lines while IsDataRow holds, turning each into a four-beam layer. Per-beam values go through
 * ParseByteWithInvalidCheck, so -32768 becomes null. The stack must start at the section header
 * and keep a line after the last data row, or Peek throws.
 */
using System.Collections.Generic;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class StatusLayer
    {
        public StatusLayer(string data)
        {
            var split = data.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // Values are parsed as bytes and widened to short? on assignment.
            Beam1Status = split.ParseByteWithInvalidCheck(0);
            Beam2Status = split.ParseByteWithInvalidCheck(1);
            Beam3Status = split.ParseByteWithInvalidCheck(2);
            Beam4Status = split.ParseByteWithInvalidCheck(3);
        }

        public short? Beam1Status { get; }
        public short? Beam2Status { get; }
        public short? Beam3Status { get; }
        public short? Beam4Status { get; }
    }

    public class StatusData
    {
        public StatusData(string headerLine)
        {
            var split = headerLine.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            NumberOfBins = AsciiEnsembleHelpers.GetInt(split, 1);
            NumberOfBeams = AsciiEnsembleHelpers.GetInt(split, 2);
            FirstBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 3);
            LastBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 4);
        }

        /// <summary>
        /// A leading '5' marks the status section, unlike '4' for percent good below.
        /// </summary>
        public static bool IsMe(string line)
        {
            return line[0] == '5';
        }

        public int NumberOfBins { get; }
        public int NumberOfBeams { get; }
        public int FirstBinForTranmission { get; }
        public int LastBinForTranmission { get; }
        /// <summary>
        /// Null until WithStatus is called.
        /// </summary>
        public List<StatusLayer> StatusLayers { get; private set; }

        public StatusData WithStatus(List<StatusLayer> data)
        {
            StatusLayers = data;
            return this;
        }

        public static StatusData Parse(Stack<string> data)
        {
            var header = new StatusData(data.Pop());

            var layers = new List<StatusLayer>();

            // Ends at the next digit-led header line.
            while (data.Peek().IsDataRow())
            {
                var line = data.Pop();

                var layer = new StatusLayer(line);

                layers.Add(layer);
            }
            return header.WithStatus(layers);
        }
    }

    public class PercentGoodLayer
    {
        public PercentGoodLayer(string data)
        {
            var split = data.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // Columns 0 to 3 are beams 1 to 4; a -32768 field becomes null.
            Beam1PercentGood = split.ParseByteWithInvalidCheck(0);
            Beam2PercentGood = split.ParseByteWithInvalidCheck(1);
            Beam3PercentGood = split.ParseByteWithInvalidCheck(2);
            Beam4PercentGood = split.ParseByteWithInvalidCheck(3);
        }

        public byte? Beam1PercentGood { get; }
        public byte? Beam2PercentGood { get; }
        public byte? Beam3PercentGood { get; }
        public byte? Beam4PercentGood { get; }
    }

    public class PercentGoodData
    {
        public PercentGoodData(string headerLine)
        {
            var split = headerLine.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            NumberOfBins = AsciiEnsembleHelpers.GetInt(split, 1);
            NumberOfBeams = AsciiEnsembleHelpers.GetInt(split, 2);
            FirstBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 3);
            LastBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 4);
        }

        public static bool IsMe(string line)
        {
            // A leading '4' marks the percent-good section.
            return line[0] == '4';
        }

        public int NumberOfBins { get; }
        public int NumberOfBeams { get; }
        public int FirstBinForTranmission { get; }
        public int LastBinForTranmission { get; }
        /// <summary>
        /// Null until WithPercentGoods is called, which Parse does before returning.
        /// </summary>
        public List<PercentGoodLayer> PercentGoodLayers { get; private set; }

        public PercentGoodData WithPercentGoods(List<PercentGoodLayer> data)
        {
            PercentGoodLayers = data;
            return this;
        }

        public static PercentGoodData Parse(Stack<string> data)
        {
            var header = new PercentGoodData(data.Pop());

            var layers = new List<PercentGoodLayer>();

            // Same stopping rule as the other sections: the first line beginning with a digit is
            // left on the stack for the next parser.
            while (data.Peek().IsDataRow())
            {
                var line = data.Pop();

                var layer = new PercentGoodLayer(line);

                layers.Add(layer);
            }

            return header.WithPercentGoods(layers);
        }
    }
}
