namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using System.Globalization;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations.ViewModels;

    /// <summary>
    /// Depth below transducer; one Depth value is kept, preferring metres, then feet, then fathoms.
    /// </summary>
    public class NmeaDbt : NmeaSentence
    {
        public NmeaDbt(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaDbt(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split.Length < 3)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[0].EndsWith("DBT"))
            {
                throw new ArgumentException("Invalid header");
            }
            
            // All three values use Parse, so an empty unit field throws before the fallback order
            // can apply; indices 3 and 5 also need more than the three fields checked above.
            var feet = Length.FromFeet(double.Parse(split[1], NumberStyles.Any, CultureInfo.InvariantCulture));
            var metres = Length.FromMetres(double.Parse(split[3], NumberStyles.Any, CultureInfo.InvariantCulture));
            var fathoms = Length.FromFathoms(double.Parse(split[5], NumberStyles.Any, CultureInfo.InvariantCulture));

            if (metres.IsValid)
            {
                this.Depth = metres;
            }
            else if (feet.IsValid)
            {
                this.Depth = feet;
            }
            else if (fathoms.IsValid)
            {
                this.Depth = fathoms;
            }
        }

        public Length Depth { get; set; }

        public override DataSentenceViewModel ViewModel => new NmeaDbtViewModel(this);

        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(this.TalkerId))
            {
                this.TalkerId = "GP";
            }

            // Fathoms are metres divided by 1.8288 (one fathom = 6 feet), e.g. 18.288 m gives 10
            // fathoms.
            var body = $"${this.TalkerId}DBT,{this.Depth.Feet:0.00},f,{this.Depth.Metres},m,{this.Depth.Metres / 1.8288},F*";
            return body + GetChecksum(body) + "\r\n";
        }

        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("DBT");
        }
    }
}
