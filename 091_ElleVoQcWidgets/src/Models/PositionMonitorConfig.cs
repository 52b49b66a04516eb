using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.Models
{
	/// <summary>
	/// Equality compares the data source by reference, plus the display name and plot flag; no
	/// GetHashCode override is shown.
	/// </summary>
	internal class SourceConfigItem<T> : BindableObject, IEquatable<SourceConfigItem<T>> where T : Observation
	{
		#region DataSource Property

		private DataSource<T> dataSource;
		public DataSource<T> DataSource
		{
			get => dataSource;
			set
			{
				if (dataSource == value) { return; }
				dataSource = value;
				NotifyOfPropertyChange(nameof(DataSource));
			}
		}

		#endregion

		#region DisplayName Property

		private string displayName;
		public string DisplayName
		{
			get => displayName;
			set
			{
				if (displayName == value)
					return;
				displayName = value;
				NotifyOfPropertyChange(nameof(DisplayName));
			}
		}

		#endregion

		#region Plot Property

		private bool plot;
		public bool Plot
		{
			get => plot;
			set
			{
				if (plot == value) { return; }
				plot = value;
				NotifyOfPropertyChange(nameof(Plot));
			}
		}

		#endregion

		public SourceConfigItem(DataSource<T> dataSource, string displayName)
		{
			DataSource = dataSource;
			DisplayName = displayName;
			Plot = true;
		}

		/// <summary>
		/// Copies the three values; the DataSource object itself is shared, not cloned.
		/// </summary>
		public SourceConfigItem(SourceConfigItem<T> other)
		{
			DataSource = other.DataSource;
			DisplayName = other.DisplayName;
			Plot = other.Plot;
		}

		public bool Equals(SourceConfigItem<T> other)
		{
			if (other == null) { return false; }
			return DataSource == other.DataSource &&
				DisplayName == other.DisplayName && Plot == other.Plot;
		}
	}

	/// <summary>
	/// A snapshot of a position monitor's settings, compared as a whole to tell whether an edit
	/// changed anything.
	/// </summary>
	internal class PositionMonitorConfig : IEquatable<PositionMonitorConfig>
	{
		#region Title Property

		/// <summary>
		/// Gets or sets the tile of the Monitor
		/// </summary>
		public string Title { get; set; }

		#endregion

		#region ShowLegend Property

		/// <summary>
		/// gets or sets a value indicating whether a legend should be displayed
		/// </summary>
		public bool ShowLegend { get; set; }

		#endregion

		#region ShowTable Property

		/// <summary>
		/// gets or sets a value indicating whether a table should be displayed
		/// </summary>
		public bool ShowTable { get; set; }

		#endregion

		#region BufferDuration Property

		/// <summary>
		/// Gets or sets the <see cref="TimeSpan"/> that determines how much data is kept for the monitor
		/// </summary>
		public TimeSpan BufferDuration { get; set; }

		#endregion

		#region LengthUnit Property

		public LengthUnit LengthUnit { get; set; }

		#endregion


		#region SeriesType Property

		public SeriesType SeriesType { get; set; }

		#endregion

		#region MonitoredSources Property

		/// <summary>
		/// Gets or sets the list of monitored observation sources
		/// </summary>
		public IReadOnlyCollection<SourceConfigItem<Geographic2DObservation>> MonitoredSources { get; }

		#endregion

		#region ValueOverlays Property

		/// <summary>
		/// Gets the value overlays to be displayed
		/// </summary>
		public IReadOnlyCollection<ValueOverlayConfig> ValueOverlays { get; }

		#endregion

		public PositionMonitorConfig(IReadOnlyCollection<SourceConfigItem<Geographic2DObservation>> monitoredSources,
			IReadOnlyCollection<ValueOverlayConfig> valueOverlays)
		{
			// Both collections must be non-null because Equals reads Count on them without
			// checking.
			if (monitoredSources == null) { throw new ArgumentNullException(); }
			if (valueOverlays == null) { throw new ArgumentNullException(); }

			MonitoredSources = monitoredSources;
			ValueOverlays = valueOverlays;
		}

		public bool Equals(PositionMonitorConfig other)
		{
			if (other == null) { return false; }
			// Cheap scalar and count checks run first, so the element-wise comparison only happens
			// when the sizes match.
			if (Title != other.Title
				|| ShowLegend != other.ShowLegend
				|| ShowTable != other.ShowTable
				|| BufferDuration != other.BufferDuration
				|| LengthUnit != other.LengthUnit
				|| SeriesType != other.SeriesType
				|| MonitoredSources.Count != other.MonitoredSources.Count
				|| ValueOverlays.Count != other.ValueOverlays.Count)
			{
				return false;
			}

			// Order matters: the same sources in a different order are not equal, since reordering
			// is a real change.
			return MonitoredSources.SequenceEqual(other.MonitoredSources) && ValueOverlays.SequenceEqual(other.ValueOverlays);
		}
	}
}
