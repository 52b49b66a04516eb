/*
 * Display page for decoded Schilling UHD sentences. Each property reads the current sentence on
 * demand, so the values follow whatever sentence Update last stored.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Schilling.ViewModels
{
    /// <summary>
    /// Property-grid page of the last $UHDAT line.
    /// </summary>
    [DisplayName("UHD")]
    public class UhdDataSentenceViewModel : DataSentenceViewModel
    {
        public UhdDataSentenceViewModel(SchillingUhdDataSentence dataSentence) : base(dataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            // Other sentence types are ignored, so the page keeps showing the last UHD sentence.
            if (dataSentence is SchillingUhdDataSentence)
            {
                DataSentence = dataSentence;
            }
        }

        private SchillingUhdDataSentence Uhd => DataSentence as SchillingUhdDataSentence;

        /// <summary>
        /// Readings are shown through their own ToString, so the unit and format come from the unit
        /// types.
        /// </summary>
        public string Heading => Uhd.Heading.ToString();

        public string Depth => Uhd.Depth.ToString();

        public string Altitude => Uhd.Altitude.ToString();

        public string Pitch => Uhd.Pitch.ToString();

        public string Roll => Uhd.Roll.ToString();

        [DisplayName("Telemetry State")]
        public int TelemetryState => Uhd.TelemetryState;

        public string Comment => Uhd.Comment;
    }
}
