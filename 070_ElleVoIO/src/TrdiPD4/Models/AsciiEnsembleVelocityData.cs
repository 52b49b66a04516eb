/*
 * Parses an ASCII ensemble velocity block made of one header line followed by data rows. The
 * header's space-separated fields give the bin and beam counts, the transmitted bin range and the
 * reference-layer speeds. Parse pops the header from the stack, then keeps popping rows while the
 * helper classes the top line as a data row, building one VelocityLayer per row, and attaches the
 * list through WithVelocities. The stack must hold the header on top with its rows beneath.
 * Stack.Peek throws InvalidOperationException if the stack empties before a non-data line is
 * reached.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class AsciiEnsembleVelocityData
    {
        public AsciiEnsembleVelocityData(string headerLine)
        {
            // RemoveEmptyEntries collapses runs of spaces, so indexes count tokens rather than
            // columns; index 0 is not read here.
            var fields = headerLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            NumberOfBins = AsciiEnsembleHelpers.GetInt(fields, 1);
            NumberOfBeams = AsciiEnsembleHelpers.GetInt(fields, 2);
            FirstBinForTranmission = AsciiEnsembleHelpers.GetInt(fields, 3);
            LastBinForTranmission = AsciiEnsembleHelpers.GetInt(fields, 4);

            ReferenceLayerEastWestSpeed = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1HeaderFields.EastWestWaterCurrentVelocity);
            ReferenceLayerNorthSouthSpeed = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1HeaderFields.NorthSouthWaterCurrentVelocity);
            ReferenceLayerUpDownSpeed = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1HeaderFields.UpDownWaterCurrentVelocity);
            ReferenceLayerError = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1HeaderFields.ErrorVelocityOfReferenceLayer);
        }

        public static bool IsMe(string line)
        {
            // Only the first character is tested; an empty line throws IndexOutOfRangeException.
            return line[0] == '1';
        }

        public int NumberOfBins { get; }
        public int NumberOfBeams { get; }
        public int FirstBinForTranmission { get; }
        public int LastBinForTranmission { get; }
        
        public Speed ReferenceLayerEastWestSpeed { get; }
        public Speed ReferenceLayerNorthSouthSpeed { get; }
        public Speed ReferenceLayerUpDownSpeed { get; }
        public Speed ReferenceLayerError { get; }

        /// <summary>
        /// Null until WithVelocities runs, so an instance built with the constructor alone has no
        /// layers.
        /// </summary>
        public List<VelocityLayer> VelocityLayers { get; private set; }
        
        public AsciiEnsembleVelocityData WithVelocities(List<VelocityLayer> data)
        {
            // Mutates this instance and returns it, so Parse can build and return in one
            // expression.
            VelocityLayers = data;
            return this;
        }

        public static AsciiEnsembleVelocityData Parse(Stack<string> data)
        {
            var ensemble = new AsciiEnsembleVelocityData(data.Pop());

            var velocities = new List<VelocityLayer>();
            // The first line that is not a data row is left on the stack for whichever parser
            // reads next.
            while (AsciiEnsembleHelpers.IsDataRow(data.Peek()))
            {
                var velocityLayer = new VelocityLayer(data.Pop());
                velocities.Add(velocityLayer);
            }

            return ensemble.WithVelocities(velocities);
        }
    }
}
