/*
 * Parses the flag-7 bottom-track section: a header line with row and column counts, followed by
 * data lines. Parse pops the header from the stack, then pops lines while the top one passes
 * IsDataRow, building a row from each. Every row reads four velocities, and when the header
 * reports 8 columns it also reads four beam ranges. Altitude averages whichever beam ranges are
 * valid.
 */
using ElleVo.Common.Units;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class AsciiEnsembleBottomTrackDataRow
    {
        public AsciiEnsembleBottomTrackDataRow(string data, int numColumns)
        {
            var split = data.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            EastWest = split.ParseSpeed(Flag7ColumnFields.EastWestVelocity);
            NorthSouth = split.ParseSpeed(Flag7ColumnFields.NorthSouthVelocity);
            UpDown = split.ParseSpeed(Flag7ColumnFields.UpDownVelocity);
            Error = split.ParseSpeed(Flag7ColumnFields.VelocityError);

            // Only the 8-column layout carries beam ranges; with any other count Beam1 to Beam4
            // keep their default Length value.
            if (numColumns == 8)
            {
                Beam1 = split.ParseBeamRange(Flag7ColumnFields.Beam1Range);
                Beam2 = split.ParseBeamRange(Flag7ColumnFields.Beam2Range);
                Beam3 = split.ParseBeamRange(Flag7ColumnFields.Beam3Range);
                Beam4 = split.ParseBeamRange(Flag7ColumnFields.Beam4Range);
            }
        }

        public Speed EastWest { get; }
        public Speed NorthSouth { get; }
        public Speed UpDown { get; }
        public Speed Error { get; }
        public Length Beam1 { get; }
        public Length Beam2 { get; }
        public Length Beam3 { get; }
        public Length Beam4 { get; }

        public Length Altitude
        {
            get
            {
                // Example: ranges 10 m, 12 m, invalid and 14 m give an altitude of 12 m, because
                // invalid beams are dropped before averaging.
                var hully = new List<Length> {Beam1, Beam2, Beam3, Beam4};

                // This check also keeps Average from running on an empty sequence, which would
                // throw.
                if (!hully.Any(s => s.IsValid))
                {
                    return Length.Invalid;
                }

                var avg = hully.Where(s => s.IsValid).Select(s => s.Metres).Average();

                return Length.FromMetres(avg);
            }
        }

        public bool HorizontalVelocityValid
        {
            get
            {
                if (!EastWest.IsValid) return false;
                if (!NorthSouth.IsValid) return false;
                return true;
            }
        }

        public bool AllVelocityValid
        {
            get
            {
                // Requires both horizontal components and the vertical one; the Error velocity is
                // not checked.
                if (!HorizontalVelocityValid) return false;
                if (!UpDown.IsValid) return false;
                return true;
            }
        }
    }

    public class BottomTrackData
    {
        public BottomTrackData(string headerRow)
        {
            var split = headerRow.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);

            // Header fields 1 and 2; field 0 is the flag itself.
            Rows = AsciiEnsembleHelpers.GetInt(split, 1);
            Columns = AsciiEnsembleHelpers.GetInt(split, 2);
        }

        public static bool IsMe(string data)
        {
            return data[0] == '7';
        }

        public int Rows { get; }
        public int Columns { get; }

        /// <summary>
        /// Null until WithRows is called, which Parse does before returning.
        /// </summary>
        public List<AsciiEnsembleBottomTrackDataRow> DataRows { get; private set; }

        public BottomTrackData WithRows(List<AsciiEnsembleBottomTrackDataRow> data)
        {
            DataRows = data;
            return this;
        }

        public static BottomTrackData Parse(Stack<string> data)
        {
            // The stack top must be this section's header line.
            var header = new BottomTrackData(data.Pop());

            var rows = new List<AsciiEnsembleBottomTrackDataRow>();

            // Peek throws if the stack runs out, so some line must remain below the last data row,
            // such as the next section's header.
            while (data.Peek().IsDataRow())
            {
                var line = data.Pop();

                // The header's column count decides whether each row reads beam ranges.
                var row = new AsciiEnsembleBottomTrackDataRow(line, header.Columns);

                rows.Add(row);
            }
            return header.WithRows(rows);
        }
    }
}
