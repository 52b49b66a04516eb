/*
 * Shows GST error statistics as string properties in two groups: a Data category for RMS and the
 * three standard deviations, and an Error Ellipse category for the axes and orientation. Each
 * getter reads the sentence stored by the constructor or by the last Update that received a GST.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.NavViewCore.Observations.DataSentences;

    /// <summary>
    /// Property grid view of a GST pseudorange error statistics sentence.
    /// </summary>
    [DisplayName("NMEA GST")]
    class NmeaGstViewModel : NmeaDataSentenceViewModel
    {
        public NmeaGstViewModel(NmeaGst nmeaGst)
            : base(nmeaGst)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last GST.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaGst nmeaGst)
            {
                DataSentence = nmeaGst;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA GST";

        private NmeaGst NmeaGst => DataSentence as NmeaGst;

        /// <summary>
        /// These four values use their type's default ToString, with no fixed number of decimals.
        /// </summary>
        [Category("Data")]
        [DisplayName("RMS")]
        [Description("RMS of the standard deviations of the range inputs")]
        public string Rms => NmeaGst.Rms.ToString();

        [Category("Data")]
        [DisplayName("σ Latitude")]
        public string SigmaLatitude => NmeaGst.SigmaLatitude.ToString();

        [Category("Data")]
        [DisplayName("σ Longitude")]
        public string SigmaLongitude => NmeaGst.SigmaLongitude.ToString();

        [Category("Data")]
        [DisplayName("σ Height")]
        public string SigmaHeight => NmeaGst.SigmaHeight.ToString();

        /// <summary>
        /// When the sentence has no error ellipse, each of its three rows shows an empty string
        /// instead of throwing.
        /// </summary>
        [Category("Error Ellipse")]
        [DisplayName("Semi-major Axis")]
        public string SemiMajorAxis => NmeaGst.ErrorEllipse?.SemiMajorAxis.ToString() ?? string.Empty;

        [Category("Error Ellipse")]
        [DisplayName("Semi-minor Axis")]
        public string SemiMinorAxis => NmeaGst.ErrorEllipse?.SemiMinorAxis.ToString() ?? string.Empty;

        /// <summary>
        /// The azimuth uses the same angle display formatting as the heading and satellite views.
        /// </summary>
        [Category("Error Ellipse")]
        [DisplayName("Orientation")]
        [Description("Azimuth of the semi-major axis")]
        public string Orientation => NmeaGst.ErrorEllipse?.Azimuth.ToDisplayAngleString() ?? string.Empty;
    }
}
