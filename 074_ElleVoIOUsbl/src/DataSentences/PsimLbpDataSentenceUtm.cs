/*
 * UTM PSIMLBP sentence. After the shared base decoding, it marks UsblData as UTM, maps field 5 to
 * an orientation, and reads X and Y from fields 6 and 7. A value is left unset when its text does
 * not parse.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;

    using ElleVo.IO.Usbl.Models;

    using NavViewCore.Observations.ViewModels;

    using ElleVo.IO.Usbl.ViewModels;

    public class PsimLbpDataSentenceUtm : PsimLbpDataSentence
    {
        public PsimLbpDataSentenceUtm(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimLbpDataSentenceUtm(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.UTM;
            // "U" gives TrueNorth and "E" gives TrueEast. Any other code can only arrive when this
            // constructor is called directly rather than through Create. It throws
            // ArgumentOutOfRangeException with the parameter name "Orientation", after the base
            // fields have already been parsed.
            switch (split[5])
            {
                case "U":
                    {
                        UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueNorth;
                        break;
                    }
                case "E":
                    {
                        UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueEast;
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException("Orientation");
            }

            double e;
            if (double.TryParse(split[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                UsblData.UsblDataX = e;
            }

            if (double.TryParse(split[7], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out e))
            {
                UsblData.UsblDataY = e;
            }
        }

        public override DataSentenceViewModel ViewModel => new PsimLbpDataSentenceUtmViewModel(this);
    }
}
