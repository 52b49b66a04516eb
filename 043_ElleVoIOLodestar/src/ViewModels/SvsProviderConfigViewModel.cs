/*
 * Edits the speed source and latency for sound-velocity aiding, writing straight into the
 * SpeedProviderConfig it was given. On initialization the stored SpeedDataSourceId is looked up
 * among the real-time observation sources. Picking a source writes its Id back into the config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal sealed class SvsProviderConfigViewModel : Screen
	{
		private SpeedProviderConfig config;
		private DataSource<SpeedObservation> speedDataSource;

		public SvsProviderConfigViewModel(SpeedProviderConfig config, DialogButtons dialogButtons = 0)
		{
			this.config = config;
			DisplayName = "Svs Source";
		}

		public SpeedProviderConfig Config
		{
			get => config;
			private set
			{
				if (config == value) return;
				config = value;
				NotifyOfPropertyChange(nameof(Config));
			}
		}
		
		public IEnumerable<DataSource> SvsDataSources => RealTimeObservationService.Instance.AllDataSourcesOfType<SpeedObservation>();

		public DataSource SvsDataSource
		{
			get => speedDataSource;
			set
			{
				if (speedDataSource == value) return;
				// A value that is not a DataSource<SpeedObservation> leaves the field null and the
				// config's id unchanged.
				speedDataSource = value as DataSource<SpeedObservation>;
				if (speedDataSource != null)
				{
					Config.SpeedDataSourceId = speedDataSource.Id;
				}
				NotifyOfPropertyChange(nameof(SvsDataSource));

			}
		}

		public double LatencyMilliseconds
		{
			get => Config.Latency.TotalMilliseconds;
			// Latency is kept as a TimeSpan; for example, 150 entered here becomes 0.15 s.
			set => Config.Latency = TimeSpan.FromMilliseconds(value);
		}

		protected override void OnInitialize()
		{
			UpdateFromModel();
			base.OnInitialize();
		}
		
		private void UpdateFromModel()
		{
			speedDataSource = RealTimeObservationService
				.FindDataSource<SpeedObservation>(Config.SpeedDataSourceId);
		}
	}
}
