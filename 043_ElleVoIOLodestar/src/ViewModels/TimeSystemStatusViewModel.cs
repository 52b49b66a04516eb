/*
 * Shows the Lodestar time-system status. Each NewTimeSystemData event stores the new message next
 * to the one before it and marks that new data arrived. Update refreshes the view only when such
 * data is waiting, then recomputes OverallStatus. The count indicators compare consecutive
 * messages: ZDA, PPS and processed counts should rise, while reject and filter-reset counts should
 * stay the same.
 */
using System.Windows.Media;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal class TimeSystemStatusViewModel : LodestarSystemStatusViewModel
	{
		/// <summary>
		/// Set by the event handler and cleared by Update, so a burst of messages causes at most
		/// one Refresh per Update.
		/// </summary>
		private bool hasNewData;
		private TimeSystemData previousTimeSystemData;

		public TimeSystemStatusViewModel(LodestarSystem lodestarSystem)
			:base(lodestarSystem)
		{}

		public TimeSystemData TimeSystemData { get; private set; }

		public string MessageTimeUtc => TimeSystemData?.MessageTimeUtc.UtcDateTime.ToString("HH:mm:ss.fff") 
		                                ?? NoData;

		public string Source => TimeSystemData == null ? NoData : TimeSystemData.SyncSourceToString(TimeSystemData.Source);

		/// <summary>
		/// For example, a standard deviation of 0.0012 s shows as "0.00120 s".
		/// </summary>
		public string StdDev => TimeSystemData?.StdDev.TotalSeconds.ToString("0.00000 s") 
		                        ?? NoData;

		public string TimeSinceUpdate => TimeSystemData?.TimeSinceUpdate.TotalSeconds.ToString("0.##### s")
		                                 ?? NoData;
		/// <summary>
		/// OK when the ZDA count grew since the previous message, for example 10 then 11; a
		/// repeated 11 shows the fail image.
		/// </summary>
		public ImageSource ZdaStatus => (TimeSystemData?.ZdaCount).IsGreaterThan(previousTimeSystemData?.ZdaCount)
			? Images.OkImage
			: Images.FailImage;

		public ImageSource PpsStatus => (TimeSystemData?.PpsCount).IsGreaterThan(previousTimeSystemData?.PpsCount)
			? Images.OkImage
			: Images.FailImage;

		public ImageSource ZdaPpsStatus => (TimeSystemData?.PpsZdaProcCount).IsGreaterThan(previousTimeSystemData?.PpsZdaProcCount) 
			? Images.OkImage
			: Images.FailImage;

		/// <summary>
		/// OK only while the reject count matches the previous message's count; any new reject
		/// shows the fail image.
		/// </summary>
		public ImageSource ZdaRejectStatus => (TimeSystemData?.ZdaRejCount).IsEqualTo(previousTimeSystemData?.ZdaRejCount)
			? Images.OkImage
			: Images.FailImage;

		public ImageSource PpsRejectStatus => (TimeSystemData?.PpsRejCount).IsEqualTo(previousTimeSystemData?.PpsRejCount)
			? Images.OkImage
			: Images.FailImage;

		public ImageSource FilterResetStatus => (TimeSystemData?.FiltResetCount).IsEqualTo(previousTimeSystemData?.FiltResetCount)
			? Images.OkImage
			: Images.FailImage;

		private void OnTimeSystemStatusData(object sender, DataSentenceEventArgs<TimeSystemData> e)
		{
			previousTimeSystemData = TimeSystemData;
			TimeSystemData = e.DataSentence;
			hasNewData = true;
		}

		protected override void OnInitialize()
		{
			LodestarSystem.NewTimeSystemData += OnTimeSystemStatusData;
			base.OnInitialize();
		}

		protected override void OnDeactivate(bool close)
		{
			// Unsubscribes only on close, so a view that is deactivated but still open keeps
			// capturing data.
			if(close) LodestarSystem.NewTimeSystemData -= OnTimeSystemStatusData;
			base.OnDeactivate(close);
		}

		public override void Update()
		{
			if (hasNewData)
			{
				hasNewData = false;
				Refresh();
			}
			UpdateOverallStatus();
		}

		private void UpdateOverallStatus()
		{
			if (TimeSystemData == null)
			{
				OverallStatus = Images.UnknownImage;
				return;
			}
			// Any source value not listed here leaves OverallStatus as it was.
			switch (TimeSystemData.Source)
			{
				case TimeSystemData.SyncSource.NoSource:
					OverallStatus = Images.FailImage;
					break;
				case TimeSystemData.SyncSource.LodestarRtc:
					OverallStatus = Images.WarningImage;
					break;
				case TimeSystemData.SyncSource.StandaloneGpzda:
				case TimeSystemData.SyncSource.StandaloneGpgga:
				case TimeSystemData.SyncSource.Zda1Pps:
					// External sources are graded by standard deviation: under 5 ms is OK, 5 to
					// under 25 ms is a warning, and anything else fails. For example, 12 ms gives
					// the warning image.
					if (TimeSystemData.StdDev.TotalMilliseconds < 5)
					{
						OverallStatus = Images.OkImage;
					}
					else if (TimeSystemData.StdDev.TotalMilliseconds < 25)
					{
						OverallStatus = Images.WarningImage;
					}
					else
					{
						OverallStatus = Images.FailImage;
					}
					break;
			}
		}
	}
}
