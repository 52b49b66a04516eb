/*
 * Parses a flag-3 echo-intensity section. Parse pops the header line, which gives bin and beam
 * counts and the first and last bin. It then turns each following data line into a layer until a
 * line starts with a digit. Each layer reads four per-beam values, and -32768 becomes null so a
 * missing beam is distinct from a zero reading.
 */
using System.Collections.Generic;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class EchoIntensityLayer
    {
        public EchoIntensityLayer(string data)
        {
            var split = data.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // Columns 0 to 3 map to beams 1 to 4 in order; a line with fewer than four fields
            // throws.
            Beam1EchoIntensity = split.ParseByteWithInvalidCheck(0);
            Beam2EchoIntensity = split.ParseByteWithInvalidCheck(1);
            Beam3EchoIntensity = split.ParseByteWithInvalidCheck(2);
            Beam4EchoIntensity = split.ParseByteWithInvalidCheck(3);
        }

        public byte? Beam1EchoIntensity { get; }
        public byte? Beam2EchoIntensity { get; }
        public byte? Beam3EchoIntensity { get; }
        public byte? Beam4EchoIntensity { get; }
    }

    public class EchoIntensityData
    {
        public EchoIntensityData(string headerLine)
        {
            var split = headerLine.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            NumberOfBins = AsciiEnsembleHelpers.GetInt(split, 1);
            NumberOfBeams = AsciiEnsembleHelpers.GetInt(split, 2);
            FirstBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 3);
            LastBinForTranmission = AsciiEnsembleHelpers.GetInt(split, 4);
        }

        public static bool IsMe(string line)
        {
            return line[0] == '3';
        }

        public int NumberOfBins { get; }
        public int NumberOfBeams { get; }
        public int FirstBinForTranmission { get; }
        public int LastBinForTranmission { get; }

        /// <summary>
        /// Null until WithEchoIntensitys is called, which Parse does before returning.
        /// </summary>
        public List<EchoIntensityLayer> EchoIntensityLayers { get; private set; }

        public EchoIntensityData WithEchoIntensitys(List<EchoIntensityLayer> data)
        {
            EchoIntensityLayers = data;
            return this;
        }

        public static EchoIntensityData Parse(Stack<string> data)
        {
            var header = new EchoIntensityData(data.Pop());

            var layers = new List<EchoIntensityLayer>();

            // Stops at the first line starting with a digit; Peek throws if the stack is emptied
            // first.
            while (data.Peek().IsDataRow())
            {
                var line = data.Pop();

                var layer = new EchoIntensityLayer(line);

                layers.Add(layer);
            }
            return header.WithEchoIntensitys(layers);
        }
    }
}
