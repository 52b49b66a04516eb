/*
 * Shows a decoded HYDRINS standard binary sentence in a property grid as formatted strings:
 * message time, heading, pitch and roll, their standard deviations and their rotation rates.
 * Update replaces the stored sentence, and each getter reads the current one, so the grid shows
 * the last non-null sentence.
 */
namespace ElleVo.IO.Hydrins.ViewModels
{
    using StdBin;
    using Common.Extensions;
    using Common.Helpers;
    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;
    using System.ComponentModel;


    [DisplayName("HYDRINS STD BIN")]
    internal class StdBinDataSentenceViewModel : DataSentenceViewModel
    {
        public StdBinDataSentenceViewModel(StdBinDataSentence stdBinDataSentence) 
            : base(stdBinDataSentence, null)
        {            
        }

        public override void Update(DataSentence dataSentence)
        {
            // A null update is ignored, so the previous sentence and its displayed values stay in
            // place.
            if (dataSentence != null)
                this.DataSentence = dataSentence;
        }

        [Browsable(false)]
        public override string Name => "HYDRINS STD BIN";

        /// <summary>
        /// The getters need the stored sentence to be a StdBinDataSentence; for any other type this
        /// cast gives null and they throw.
        /// </summary>
        private StdBinDataSentence StdBinDataSentence => this.DataSentence as StdBinDataSentence;

        [Category("Time"), DisplayName("UTC Message Time")]
        public string UtcTimeOfDay => this.StdBinDataSentence.UtcTime.ToString(@"hh\:mm\:ss\.fff");

        [Category("Attitude"), DisplayName("Heading")]
        public string Heading => $"{this.StdBinDataSentence.AttitudeAndHeading.Heading.ToString("0.000")}°";

        [Category("Attitude"), DisplayName("Pitch")]
        public string Pitch => $"{this.StdBinDataSentence.AttitudeAndHeading.Pitch.ToString("0.000")}°";

        [Category("Attitude"), DisplayName("Roll")]
        public string Roll => $"{this.StdBinDataSentence.AttitudeAndHeading.Roll.ToString("0.000")}°";

        [Category("Attitude"), DisplayName("Heading Std Dev")]
        public string HeadingStdDev => $"{this.StdBinDataSentence.AttitudeAndHeadingStdDev.Heading.ToString("0.000")}°";

        [Category("Attitude"), DisplayName("Pitch Std Dev")]
        public string PitchStdDev => $"{this.StdBinDataSentence.AttitudeAndHeadingStdDev.Pitch.ToString("0.000")}°";

        [Category("Attitude"), DisplayName("Roll Std Dev")]
        public string RollStdDev => $"{this.StdBinDataSentence.AttitudeAndHeadingStdDev.Roll.ToString("0.000")}°";

        [Category("Attitude"), DisplayName("Heading Rate (°/m)")]
        public string HeadingRate => $"{this.StdBinDataSentence.HeadingRollPitchRate.HeadingRotationRate.ToString("0.000")} °/s";

        [Category("Attitude"), DisplayName("Pitch Rate")]
        public string PitchRate => $"{this.StdBinDataSentence.HeadingRollPitchRate.PitchRotationRate.ToString("0.000")} °/s";

        [Category("Attitude"), DisplayName("Roll Rate")]
        public string RollRate => $"{this.StdBinDataSentence.HeadingRollPitchRate.RollRotationRate.ToString("0.000")} °/s";
    }    
}
