using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.ViewModels
{
	/// <summary>
	/// Edits the Geographic2DProviderConfig it is given in place: the position source sent to the
	/// Lodestar as aiding, its latency and an accuracy that may replace the source's own.
	/// </summary>
	internal sealed class Geographic2DProviderConfigViewModel : Screen
	{
		private DataSource<Geographic2DObservation> geographic2DDataSource;

		public Geographic2DProviderConfigViewModel(Geographic2DProviderConfig config)
		{
			Config = config;
			DisplayName = "Position Source";
		}

		public Geographic2DProviderConfig Config { get; }

		/// <summary>
		/// Lists every real-time data source that yields 2D positions, for the user to choose from.
		/// </summary>
		public IEnumerable<DataSource> Geographic2DDataSources => RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>();

		public DataSource Geographic2DDataSource
		{
			get => geographic2DDataSource;
			set
			{
				if (geographic2DDataSource == value) return;
				geographic2DDataSource = value as DataSource<Geographic2DObservation>;
				if (geographic2DDataSource != null)
				{
					Config.Geographic2DDataSourceId = geographic2DDataSource.Id;
				}
				NotifyOfPropertyChange(nameof(Geographic2DDataSource));
			}
		}

		public double LatencyMilliseconds
		{
			get => Config.Latency.TotalMilliseconds;
			set => Config.Latency = TimeSpan.FromMilliseconds(value);
		}

		public bool OverrideAccuracy
		{
			get => Config.OverrideAccuracy;
			set
			{
				if (Config.OverrideAccuracy == value) return;
				Config.OverrideAccuracy = value;
				NotifyOfPropertyChange(nameof(OverrideAccuracy));
			}
		}

		public double PositionStdDevMetres
		{
			get => Config.PositionStdDev.Metres;
			set => Config.PositionStdDev = Length.FromMetres(value);
		}

		protected override void OnInitialize()
		{
			geographic2DDataSource = RealTimeObservationService
				.FindDataSource<Geographic2DObservation>(Config.Geographic2DDataSourceId);
			base.OnInitialize();
		}
	}
}
