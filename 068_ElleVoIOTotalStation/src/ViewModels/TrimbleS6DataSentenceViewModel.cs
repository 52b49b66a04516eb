/*
 * Shows a Trimble S6 total station data sentence in a property browser as text fields for
 * reception time, target code, vertical and horizontal angles, and slope distance. The view model
 * holds one sentence in the base DataSentence, and Update accepts only Trimble S6 sentences. Every
 * property formats its field from the current sentence at read time, so no display state is kept
 * apart from it.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TotalStation.ViewModels
{
	[DisplayName(@"Trimble S6")]
	internal class TrimbleS6DataSentenceViewModel : DataSentenceViewModel
	{
        public TrimbleS6DataSentenceViewModel(TrimbleS6TotalStationDataSentence dataSentence) : base(dataSentence)
        {
        }

		public override void Update(DataSentence dataSentence)
        {
            // A sentence of any other type leaves the current one in place without raising an
            // error.
            if (dataSentence is TrimbleS6TotalStationDataSentence tds6TotalStationDataSentence)
                DataSentence = tds6TotalStationDataSentence;
        }

        [Browsable(false)]
        public override string Name => "Trimble S6";
        private TrimbleS6TotalStationDataSentence TrimbleS6DataSentence => DataSentence as TrimbleS6TotalStationDataSentence;

        [Category("Trimble S6")]
        [DisplayName("Data Time")]
        [Description("Time of data reception")]
        public string DataTime => TrimbleS6DataSentence.SystemTime.ToUtcToTimeUserString();

        /// <summary>
        /// Code is passed through unchanged here, unlike the Topcon ES105 view, which calls
        /// ToString on its code.
        /// </summary>
        [Category("Trimble S6")]
        [DisplayName("Code")]
        [Description("Target code")]
        public string Code => TrimbleS6DataSentence.Code;

        [Category("Trimble S6")]
        [DisplayName("Vertical ∠")]
        [Description("Vertical angle")]
        public string VerticalAngle => TrimbleS6DataSentence.VerticalAngle.ToString("d° mm' ss\"");

        [Category("Trimble S6")]
        [DisplayName("Horizontalal ∠")]
        [Description("Horizontal angle")]
        public string HorizontalAngle => TrimbleS6DataSentence.HorizontalAngle.ToString("d° mm' ss\"");

        [Category("Trimble S6")]
        [DisplayName("Slope Distance")]
        [Description("Slope distance")]
        public string SlopeDistance => TrimbleS6DataSentence.SlopeDistance.ToString("#,###,##0.000 u");
    }
}
