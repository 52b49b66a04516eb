/*
 * Exposes the editable fields of a connection Config to the config screen. Name and IsEnabled
 * write straight through to the model and notify only when the value actually changes. The cable
 * counter and cable speed options are each wrapped once in a generic config view model that is
 * given a converter between text and Length or Speed. The cable bodies file name is read-only here
 * and raises no change notification, so the screen shows whatever the model holds when it reads
 * it.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	internal class ConfigViewModel : Screen
	{
		/// <summary>
		/// Data model
		/// </summary>
		public Config Config { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		public ConfigViewModel(Config config)
		{
			DisplayName = "Config";
			Config = config;
			var lengthConverter = new LengthStringConverter();

			CableCounterConfig = new ObservationDataProviderExConfigViewModel<DistanceObservation, Length>(config.CableCounterConfig, lengthConverter);

			var speedConverter = new SpeedAsEnteredStringConverter();
			CableSpeedConfig = new ObservationDataProviderExConfigViewModel<SpeedObservation, Speed>(config.CableSpeedConfig, speedConverter);
		}

		/// <summary>
		/// Name field for connection.
		/// </summary>
		public string Name
		{
			get => Config.Name;

			set
			{
				if (Config.Name == value) { return; }

				Config.Name = value;
				NotifyOfPropertyChange(nameof(Name));
			}
		}

		/// <summary>
		/// Enable/disable feature
		/// </summary>
		public bool IsEnabled
		{
			get => Config.IsEnabled;

			set
			{
				if (Config.IsEnabled == value) { return; }

				Config.IsEnabled = value;
				NotifyOfPropertyChange(nameof(IsEnabled));
			}
		}


		/// <summary>
		/// Cable counter options
		/// </summary>
		public ObservationDataProviderExConfigViewModel<DistanceObservation, Length> CableCounterConfig { get; }

		/// <summary>
		/// Cable speed options
		/// </summary>
		public ObservationDataProviderExConfigViewModel<SpeedObservation, Speed> CableSpeedConfig { get; }

		/// <summary>
		/// Filename for cable body data
		/// </summary>
		public string? CableBodiesFileName => Config.CableBodiesFileName;



	}
}
