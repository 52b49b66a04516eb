/*
 * Exposes a Topcon GT505 total station data sentence to a property browser as formatted strings
 * for reception time, vertical and horizontal angle, and slope distance. Update replaces the held
 * sentence only with another GT505 sentence. Each property reads from that sentence on demand, so
 * the displayed values follow the latest accepted sentence.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TotalStation.ViewModels
{
	[DisplayName(@"Topcon GT505")]
	class TopconGt505DataSentenceViewModel : DataSentenceViewModel
	{
		public TopconGt505DataSentenceViewModel(TopconGt505TotalStationDataSentence dataSentence) : base(dataSentence)
		{
		}
		public override void Update(DataSentence dataSentence)
		{
			if (dataSentence is TopconGt505TotalStationDataSentence tds5TotalStationDataSentence)
				DataSentence = tds5TotalStationDataSentence;
		}

		[Browsable(false)]
		public override string Name => "Topcon GT505";
		/// <summary>
		/// Typed view of the base DataSentence, evaluated again on every property read rather than
		/// cached.
		/// </summary>
		private TopconGt505TotalStationDataSentence TopconGt505DataSentence => DataSentence as TopconGt505TotalStationDataSentence;

		[Category("Topcon GT505")]
		[DisplayName("Data Time")]
		[Description("Time of data reception")]
		public string DataTime => TopconGt505DataSentence.SystemTime.ToUtcToTimeUserString();

		/// <summary>
		/// Both angles use the same degrees, minutes and seconds pattern, which is passed to the
		/// angle value's own ToString.
		/// </summary>
		[Category("Topcon GT505")]
		[DisplayName("Vertical ∠")]
		[Description("Vertical angle")]
		public string VerticalAngle => TopconGt505DataSentence.VerticalAngle.ToString("d° mm' ss\"");

		[Category("Topcon GT505")]
		[DisplayName("Horizontalal ∠")]
		[Description("Horizontal angle")]
		public string HorizontalAngle => TopconGt505DataSentence.HorizontalAngle.ToString("d° mm' ss\"");

		[Category("Topcon GT505")]
		[DisplayName("Slope Distance")]
		[Description("Slope distance")]
		public string SlopeDistance => TopconGt505DataSentence.SlopeDistance.ToString("#,###,##0.000 u");
	}
}
