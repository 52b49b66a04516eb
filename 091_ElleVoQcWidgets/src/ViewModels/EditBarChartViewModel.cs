using System.Linq;

using ElleVo.Framework;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
	/// <summary>
	/// EditBarChartViewModel provides functionality to edit various aspects of a <see cref="BarChartMonitor"/>,
	/// such as title, data update cadence, and value range.
	/// </summary>
	internal class EditBarChartViewModel : EditTimeSeriesViewModel
	{
		#region Constructors

		/// <summary>
		/// Construct from a <see cref="BarChartMonitor" />.
		/// </summary>
		public EditBarChartViewModel(BarChartMonitor barChartMonitor, DialogButtons dialogButtons = DialogButtons.OkCancel)
			: base(barChartMonitor, dialogButtons)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Provides the minimum value of the bar chart range.
		/// </summary>
		public double MinimumValue
		{
			get => localBarChartMonitorConfig.MinimumValue;
			set
			{
				// Only the local copy changes; the monitor sees it on SaveChanges.
				localBarChartMonitorConfig.MinimumValue = value;
				NotifyOfPropertyChange(nameof(MinimumValue));
			}
		}

		/// <summary>
		/// Provides the maximum value of the bar chart range.
		/// </summary>
		public double MaximumValue
		{
			get => localBarChartMonitorConfig.MaximumValue;
			set
			{
				localBarChartMonitorConfig.MaximumValue = value;
				NotifyOfPropertyChange(nameof(MaximumValue));
			}
		}

		#endregion

		#region Implementation of EditTimeSeriesViewModel

		/// <inheritdoc />
		protected override void UpdateFromModel()
		{
			// Take the snapshot first, because the initializer below reads it through
			// modelBarConfig.
			modelConfig = barChartMonitor.GetConfig() as BarChartMonitorConfig;

			// Refill both lists with per-item copies before building the local config from them,
			// so edits never touch the monitor's own items until saved.
			Sources.Reset(modelConfig.MonitoredSources.Select(i => new TimeSeriesSourceConfigItem(i)));

			ValueOverlays.Reset(modelConfig.ValueOverlays.Select(i => new ValueOverlayConfig(i)));

			localConfig =
				new BarChartMonitorConfig(Sources, ValueOverlays)
				{
					Title = modelConfig.Title,
					ShowLegend = modelConfig.ShowLegend,
					LegendEdge = modelConfig.LegendEdge,
					ShowTable = modelConfig.ShowTable,
					BufferDuration = modelConfig.BufferDuration,
					MinimumValue = modelBarConfig.MinimumValue,
					MaximumValue = modelBarConfig.MaximumValue,
					FontWeight = modelBarConfig.FontWeight,
					FontSize = modelBarConfig.FontSize,
					TextColor = modelBarConfig.TextColor
				};
		}

		/// <inheritdoc />
		public override bool HasChanges()
		{
			// Compares against the snapshot from the last UpdateFromModel, not the live monitor.
			return !localBarChartMonitorConfig.Equals(modelBarConfig);
		}

		/// <inheritdoc />
		public override void SaveChanges()
		{
			barChartMonitor.SetConfig(localBarChartMonitorConfig);

			// Reload so the snapshot matches what was just saved; otherwise HasChanges would keep
			// comparing against the old values.
			UpdateFromModel();
		}

		/// <inheritdoc />
		public override void RevertChanges()
		{
			// Rebuilding from the monitor discards every local edit.
			UpdateFromModel();
		}

		#endregion

		#region Private

		private BarChartMonitorConfig localBarChartMonitorConfig => localConfig as BarChartMonitorConfig;

		private BarChartMonitorConfig modelBarConfig => modelConfig as BarChartMonitorConfig;

		private BarChartMonitor barChartMonitor => timeSeriesMonitor as BarChartMonitor;

		#endregion
	}
}
