/*
 * Radians PSIMLBP sentence. On top of the shared base decoding, it marks UsblData as geographic
 * radians and reads fields 6 and 7 into X and Y, skipping any value that fails to parse.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;

    using ElleVo.IO.Usbl.Models;

    using NavViewCore.Observations.ViewModels;

    using ElleVo.IO.Usbl.ViewModels;

    public class PsimLbpDataSentenceRadians : PsimLbpDataSentence
    {
        public PsimLbpDataSentenceRadians(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimLbpDataSentenceRadians(TimeSpan systemTime, string[] split) : base(systemTime, split)
        {
            // The orientation is fixed to TrueNorth, whatever field 5 holds.
            UsblData.UsblbOrientation = UsblData.UsblbOrientations.TrueNorth;
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.GeographicRadians;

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
        /// A new view model is returned on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new PsimLbpDataSentenceRadiansViewModel(this);
    }
}
