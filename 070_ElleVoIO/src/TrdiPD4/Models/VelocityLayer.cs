/*
 * Parses one space-separated data row into east-west, north-south, up-down and error speeds,
 * taking each field's position from Flag1ColumnDataFields rather than from literal indexes.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class VelocityLayer
    {
        public VelocityLayer(string data)
        {
            // Splitting with RemoveEmptyEntries lets padded, column-aligned rows map to the same
            // token positions.
            var fields = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            EastWest = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1ColumnDataFields.EastWest);
            NorthSouth = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1ColumnDataFields.NorthSouth);
            UpDown = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1ColumnDataFields.UpDown);
            Error = AsciiEnsembleHelpers.ParseSpeed(fields, Flag1ColumnDataFields.Error);
        }

        public Speed EastWest { get; }
        public Speed NorthSouth { get; }
        public Speed UpDown { get; }
        public Speed Error { get; }
    }
}
