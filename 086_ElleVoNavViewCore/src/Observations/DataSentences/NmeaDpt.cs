namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using System.Globalization;
    using ElleVo.Common.Units;

    using ElleVo.NavViewCore.Observations.ViewModels;

    /// <summary>
    /// Depth below transducer with optional offset and range scale; only the depth field is
    /// mandatory.
    /// </summary>
    public class NmeaDpt : NmeaSentence
    {
        public NmeaDpt(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaDpt(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            var len = split.Length;
            if (len < 2)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[0].EndsWith("DPT"))
            {
                throw new ArgumentException("Invalid header");
            }

            // Unlike the optional fields this uses Parse, so an empty depth field throws.
            this.DepthBelowTdcr = new Length(double.Parse(split[1], NumberStyles.Any, CultureInfo.InvariantCulture));
            double resultDouble;
            // A missing or unparsable offset becomes Length.Invalid rather than zero, so it can be
            // told apart from a real zero offset.
            this.OffsetToTdcr = len >= 3 && double.TryParse(split[2], NumberStyles.Any, CultureInfo.InvariantCulture, out resultDouble)
                ? Length.FromMetres(resultDouble)
                : Length.Invalid;

            this.MaxRangeScale = len >= 4 && double.TryParse(split[3], NumberStyles.Any, CultureInfo.InvariantCulture, out resultDouble)
                ? Length.FromMetres(resultDouble)
                : Length.Invalid;

            // if we have been provided with the offset to transducer and it is greater than zero
            // set depth to DPT + DPT_OFFSET.  This means the water depth can be neatly computed with
            // all possbility of error in the offset being ignored
            this.WaterDepth = this.DepthBelowTdcr.IsValid && this.OffsetToTdcr.IsValid && this.OffsetToTdcr.IsGreaterThan(Length.Zero)
                ? this.DepthBelowTdcr + this.OffsetToTdcr
                : Length.Invalid;
        }

        public Length DepthBelowTdcr { get; set; }

        public Length OffsetToTdcr { get; set; }

        public Length MaxRangeScale { get; set; }

        public Length WaterDepth { get; set; }

        public override DataSentenceViewModel ViewModel => new NmeaDptViewModel(this);

        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(this.TalkerId))
            {
                this.TalkerId = "GP";
            }

            // Only the depth is fixed to two decimals; offset and range use default formatting.
            // All fields use the invariant culture.
            var body = string.Format(CultureInfo.InvariantCulture, "${0}DPT,{1:0.00},{2},{3}*", this.TalkerId, this.DepthBelowTdcr.Metres, this.OffsetToTdcr.Metres, this.MaxRangeScale.Metres);
            // The checksum covers the body including the leading '$' and the trailing '*', as
            // passed to GetChecksum.
            return body + GetChecksum(body) + "\r\n";
        }

        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("DPT");
        }
    }
}
