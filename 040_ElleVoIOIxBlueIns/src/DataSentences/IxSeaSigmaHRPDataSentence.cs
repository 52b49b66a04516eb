/*
 * Holds sigma values for heading, roll and pitch. One constructor sets all three to zero degrees.
 * The parsing constructor fills each value from its field only when the field is present and
 * numeric.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Globalization;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaSigmaHRPDataSentence : NmeaSentence, IHaveSigmaPitchRoll
    {
        /// <summary>
        /// Roll sits at index 3 and pitch at index 4, which is the reverse of the order of the
        /// properties below.
        /// </summary>
        public enum MessageFields { Header, SubType, SigmaHeading, SigmaRoll, SigmaPitch, MaxLength };

        public const string Header = "STDHRP";

        public IxSeaSigmaHRPDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            SigmaHeading = Angle.FromDegrees(0);
            SigmaPitch = Angle.FromDegrees(0);
            SigmaRoll = Angle.FromDegrees(0);
        }

        public IxSeaSigmaHRPDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            double value = 0;

            // Five elements are required because the highest index read, SigmaPitch, is 4.
            if (split.Length < 5)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // Each field is applied only if it is non-empty and parses with the invariant
                // culture. Otherwise the property keeps its default, because this constructor
                // chains to the base class and not to the zeroing constructor.
                if ((split[(int)MessageFields.SigmaHeading].Length > 0) && (double.TryParse(split[(int)MessageFields.SigmaHeading], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    SigmaHeading = new Angle(value);
                }
                if ((split[(int)MessageFields.SigmaPitch].Length > 0) && (double.TryParse(split[(int)MessageFields.SigmaPitch], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    SigmaPitch = new Angle(value);
                }
                if ((split[(int)MessageFields.SigmaRoll].Length > 0) && (double.TryParse(split[(int)MessageFields.SigmaRoll], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    SigmaRoll = new Angle(value);
                }
            }
            catch
            {
            }
        }

        public Angle SigmaHeading { get; set; }

        public Angle SigmaPitch { get; set; }

        public Angle SigmaRoll { get; set; }
    }
}
