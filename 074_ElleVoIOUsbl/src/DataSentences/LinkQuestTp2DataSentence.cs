/*
 * Parses a comma-split target line of at least eight fields into a UsblData offset triple, plus
 * vessel heading, target bearing and slant range. The field count is checked before the try, so
 * that error reaches the caller. Time, angle and range failures inside the try are swallowed and
 * leave later values at their defaults. Unparsable X, Y or Z offsets become NaN without stopping
 * the parse.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.Models;
using ElleVo.IO.Usbl.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    // $PTLTP2, 003, 09/22/19 01:20:02, 185.738,15.0,130.3,0.666
    // $PTLTP2, 003, 09/22/19 01:20:04, 184.592,15.0,130.3,0.666
    // $PTLTP2, 003, 09/22/19 01:20:06, 184.196,15.0,130.4,0.666
    // $PTLTP2, 003, 09/22/19 01:20:08, 183.819,15.1,130.4,0.666
    // $PTLTP2, 003, 09/22/19 01:20:10, 183.834,15.1,130.5,0.665
    // $PTLTP2, 003, 09/22/19 01:20:12, 183.735,15.1,130.5,0.665
    // $PTLTP2, 003, 09/22/19 01:20:14, 183.621,15.1,130.5,0.666
    // $PTLTP2, 003, 09/22/19 01:20:18, 184.177,15.1,130.5,0.666
    internal class LinkQuestTp2DataSentence : UsblDataSentence
    {
        #region Nested type: TP2Fields

        /// <summary>
        /// Field positions in the split line. MaxLength is the minimum count, and any extra fields
        /// are ignored.
        /// </summary>
        public enum Tp2Fields
        {
            TargetNum = 0,
            Time = 1,
            ShipHdg = 2,
            TargetBearing = 3,
            SlantRange = 4,
            XOffset = 5,
            YOffset = 6,
            ZOffset = 7,
            MaxLength = 8
        }

        #endregion

        public LinkQuestTp2DataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public LinkQuestTp2DataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            UsblData = new UsblData();

            // Check the correct number of parts
            if (split.Length < (int) Tp2Fields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // Target Number
                Id = split[(int)Tp2Fields.TargetNum];
                // The space is added as a separator so that the time field can be split into
                // h:m:s, or m/d/y h:m:s when the date is present; the last three parts are h:m:s.
                // Any other count of parts is rejected.
                var splitter = new[] { '/', ':', ' '};
                
                var times = split[(int)Tp2Fields.Time].Split(splitter, StringSplitOptions.RemoveEmptyEntries);

                if (times.Length != 3 && times.Length != 6)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // t skips a leading date: with six parts the time starts at index 3, with three
                // parts at index 0. So 12:34:56 gives the same TimeSpan whether or not a date
                // precedes it.
                var t = times.Length - 3;
                MessageTime = new TimeSpan(int.Parse(times[t]), int.Parse(times[t + 1]), int.Parse(times[t + 2]));

                UsblData.VesselHeading = new Angle(split[(int) Tp2Fields.ShipHdg], CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
                TargetBearing = new Angle(split[(int)Tp2Fields.TargetBearing], CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
                // The range takes its unit from the UsblData created above, which is not set in
                // this class.
                SlantRange = new Length(split[(int)Tp2Fields.SlantRange], CultureInfo.InvariantCulture, UsblData.LengthUnit);

                // TryParse keeps a bad offset from throwing: it becomes NaN and the remaining
                // offsets are still read. AllowThousands also accepts grouping commas in the
                // number.
                UsblData.UsblDataX = double.TryParse(split[(int) Tp2Fields.XOffset], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var x)
                    ? x
                    : double.NaN;
                UsblData.UsblDataY = double.TryParse(split[(int) Tp2Fields.YOffset], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var y)
                    ? y
                    : double.NaN;
                UsblData.UsblDataZ = double.TryParse(split[(int) Tp2Fields.ZOffset], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var z)
                    ? z
                    : double.NaN;
            }
            catch
            {
                // Somethings not parsing
            }
        }

        #region "Properties"
        public Angle TargetBearing { get; set; }
        public Length SlantRange { get; set; }
        #endregion "Properties"

        #region "Overrides"

        public override DataSentenceViewModel ViewModel => new LinkQuestTp2DataSentenceViewModel(this);

        #endregion "Overrides"
    }
}
