/*
 * Cartesian PSIMLBP sentence. After the base constructor has decoded the shared fields, it marks
 * UsblData Cartesian, chooses an orientation from field 5, and reads X and Y from fields 6 and 7.
 * Either value is left unset when its text does not parse.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;

    using Common.Units;

    using ElleVo.IO.Usbl.Models;

    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;

    using ElleVo.IO.Usbl.ViewModels;

    public class PsimLbpDataSentenceCartesian : PsimLbpDataSentence
    {

        public PsimLbpDataSentenceCartesian(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimLbpDataSentenceCartesian(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.Cartesian;
            // Only "C" gives TrueNorth; any other code, which through Create can only be "L",
            // gives TrueEast.
            if (split[5] == "C")
            {
                UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueNorth;
            }
            else
            {
                UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueEast;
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

        /// <summary>
        /// A new view model is built on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new PsimLbpDataSentenceCartesianViewModel(this);
    }
}
