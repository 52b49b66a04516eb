	/*
	 * Presents a Topcon ES105 total station data sentence as read-only text properties for a
	 * property-browsing UI, grouped under one category by System.ComponentModel attributes. The
	 * constructor takes the typed sentence and Update swaps in a newer one. Each displayed
	 * property formats one field of whatever sentence DataSentence holds when it is read.
	 */
	using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.TotalStation.ViewModels
{
	[DisplayName(@"Topcon ES105")]
	class TopconES105DataSentenceViewModel : DataSentenceViewModel
	{
		public TopconES105DataSentenceViewModel(TopconES105TotalStationDataSentence dataSentence) : base(dataSentence)
		{
		}
		public override void Update(DataSentence dataSentence)
		{
			// Sentences of any other type are ignored, so Update never puts a different sentence
			// type into DataSentence.
			if (dataSentence is TopconES105TotalStationDataSentence tes5TotalStationDataSentence)
				DataSentence = tes5TotalStationDataSentence;
		}

		/// <summary>
		/// Hidden from the property browser, since the same text is already shown through the
		/// class-level DisplayName.
		/// </summary>
		[Browsable(false)]
		public override string Name => "Topcon ES105";
		private TopconES105TotalStationDataSentence TopconES105TotalStationDataSentence => DataSentence as TopconES105TotalStationDataSentence;

		[Category("Topcon ES105")]
		[DisplayName("Data Time")]
		[Description("Time of data reception")]
		public string DataTime => TopconES105TotalStationDataSentence.SystemTime.ToUtcToTimeUserString();

		[Category("Topcon ES105")]
		[DisplayName("Code")]
		[Description("Target code")]
		public string Code => TopconES105TotalStationDataSentence.Code.ToString();

		[Category("Topcon ES105")]
		[DisplayName("Lever Arm X")]
		[Description("Lever arm X")]
		public string LeverArmX => TopconES105TotalStationDataSentence.LeverArmX.ToDistanceString();

		[Category("Topcon ES105")]
		[DisplayName("Lever Arm Y")]
		[Description("Lever arm Y")]
		public string LeverArmY => TopconES105TotalStationDataSentence.LeverArmY.ToDistanceString();

		[Category("Topcon ES105")]
		[DisplayName("Lever Arm Z")]
		[Description("Lever arm Z")]
		public string LeverArmZ => TopconES105TotalStationDataSentence.LeverArmZ.ToDistanceString();
	}
}
