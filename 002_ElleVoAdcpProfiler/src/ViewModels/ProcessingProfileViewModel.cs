/*
 * Turns one ProcessingProfile into chart view models for a Caliburn.Micro screen. It builds
 * high-density plots of accepted and rejected samples against depth (velocity components,
 * correlation magnitudes, echo intensities), time plots of ADCP and external heading and depth,
 * and mean and smoothed current speed and direction against depth. Every series is bound to an
 * observable collection that this class owns. Update copies into those collections only the
 * profile entries added since its previous call, tracked by cursor fields, so it can be called
 * again as a profile grows. For a profile that is not live, the constructor also sets x-axis tick
 * intervals once, after the first Update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Caliburn.Micro;

using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Common;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

using Infragistics.Controls;

namespace ElleVo.AdcpProfiler.ViewModels
{
	internal class ProcessingProfileViewModel : Screen
	{
		/// <summary>
		/// Update reads this profile's lists by position, starting at the cursor fields below, so
		/// positions already passed are not read again.
		/// </summary>
		private readonly ProcessingProfile profileData;
		/// <summary>
		/// ShowMean and ShowSmoothedMean are read in the constructor to choose which current series
		/// are added, and in every Update to decide whether bin averages are computed.
		/// </summary>
		private readonly ProfilerSettings settings;

		/// <summary>
		/// Each of the twelve high-density charts uses this collection as the Source of its
		/// accepted series and rejectedSamples as the Source of its "Rejected" series, so one Add
		/// here reaches all of them.
		/// </summary>
		private readonly ObservableCollection<RawSample> rawSamples;
		private readonly ObservableCollection<RawSample> rejectedSamples;
		private readonly ObservableCollection<TimeTaggedValue> adcpHeadingSamples;
		private readonly ObservableCollection<TimeTaggedValue> externalHeadingSamples;
		private readonly ObservableCollection<TimeTaggedValue> adcpDepthSamples;
		private readonly ObservableCollection<TimeTaggedValue> externalDepthSamples;
		/// <summary>
		/// Holds one Sample per bin, in the same order as profileData.Bins, so index i matches
		/// Bins[i]; Update depends on this. The direction collections feed both the polar and the
		/// cartesian direction charts.
		/// </summary>
		private readonly ObservableCollection<Sample> currentSpeedAvgSamples;
		private readonly ObservableCollection<Sample> currentDirectionAvgSamples;
		private readonly ObservableCollection<Sample> currentSpeedSmoothSamples;
		private readonly ObservableCollection<Sample> currentDirectionSmoothSamples;
		/// <summary>
		/// Cursors: how many entries of each profile list have already been copied into the
		/// matching collection. They only move forward.
		/// </summary>
		private int rawDataSampleIndex;
		private int rejectedDataSampleIndex;
		private int adcpHeadingSampleIndex;
		private int externaHeadingSampleIndex;
		private int adcpDepthSampleIndex;
		private int externaDepthSampleIndex;
		/// <summary>
		/// Number of bins that have already been given a placeholder in the two average
		/// collections.
		/// </summary>
		private int currentBinIndex;

		/// <summary>
		/// Throws ArgumentNullException for a null profile or settings. isLive only decides whether
		/// x-axis intervals are derived from the data at the end.
		/// </summary>
		public ProcessingProfileViewModel(ProcessingProfile profileData, ProfilerSettings settings, Boolean isLive)
		{
			if (profileData == null) throw new ArgumentNullException("profileData");
			if (settings == null) throw new ArgumentNullException("settings");

			this.profileData = profileData;
			this.settings = settings;

			currentSpeedAvgSamples = new ObservableCollection<Sample>();
			currentDirectionAvgSamples = new ObservableCollection<Sample>();
			currentSpeedSmoothSamples = new ObservableCollection<Sample>();
			currentDirectionSmoothSamples = new AddRangeObservableCollection<Sample>();

			#region Current Speed

			// Mean speed series: X is the horizontal speed in the display speed unit, Y is the
			// depth in the display elevation unit, with the Y axis inverted.
			SeriesViewModel avgCurrentSpeedSVM = new SeriesViewModel
																					 {
																						 SeriesType = SeriesType.SeriesScatterLine,
																						 SeriesTitle = "Speed (mean)",
																						 XAxisTitle = SpeedPreferences.DisplaySpeedUnitAbbreviation,
																						 YAxisTitle = "Depth (" + Length.DisplayElevationUnit.Symbol + ")",
																						 XPath = "X",
																						 YPath = "Y",
																						 InvertYAxis = true,
																						 Source = currentSpeedAvgSamples,
																					 };
			SeriesViewModel smoothCurrentSpeedSVM = new SeriesViewModel
																							{
																								SeriesType = SeriesType.SeriesScatterLine,
																								SeriesTitle = "Speed (smoothed)",
																								XAxisTitle = SpeedPreferences.DisplaySpeedUnitAbbreviation,
																								YAxisTitle = "Depth (" + Length.DisplayElevationUnit.Symbol + ")",
																								XPath = "X",
																								YPath = "Y",
																								InvertYAxis = true,
																								Source = currentSpeedSmoothSamples,
																							};
			// Series are added only when the matching setting is on. Because settings are read
			// only here, changing them later does not add or remove series.
			CurrentSpeedViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			if (settings.ShowMean) CurrentSpeedViewModel.AddSeries(avgCurrentSpeedSVM);
			if (settings.ShowSmoothedMean) CurrentSpeedViewModel.AddSeries(smoothCurrentSpeedSVM);

			#endregion

			#region Current Direction

			// Polar versions of the direction series, with the angle axis fixed at 0 to 360 and a
			// 30-degree interval.
			SeriesViewModel avgCurrentDirectionSVM = new SeriesViewModel
																							 {
																								 SeriesType = SeriesType.SeriesPolarScatterLine,
																								 MarkerType = MarkerType.DownTriangle,
																								 SeriesTitle = "Direction (mean)",
																								 XAxisTitle = "Degrees",
																								 YAxisTitle = "Depth (" + Length.DisplayElevationUnit.Symbol + ")",
																								 XPath = "X",
																								 YPath = "Y",
																								 InvertYAxis = true,
																								 XMinimumValue = 0,
																								 XMaximumValue = 360,
																								 XInterval = 30,
																								 Source = currentDirectionAvgSamples,
																							 };
			SeriesViewModel smoothCurrentDirectionSVM = new SeriesViewModel
																									{
																										SeriesType = SeriesType.SeriesPolarLine,
																										SeriesTitle = "Direction (smoothed)",
																										XAxisTitle = "Degrees",
																										YAxisTitle = "Depth (" + Length.DisplayElevationUnit.Symbol + ")",
																										XPath = "X",
																										YPath = "Y",
																										InvertYAxis = true,
																										XMinimumValue = 0,
																										XMaximumValue = 360,
																										XInterval = 30,
																										Source = currentDirectionSmoothSamples,
																									};
			CurrentDirectionPolarViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			if (settings.ShowMean) CurrentDirectionPolarViewModel.AddSeries(avgCurrentDirectionSVM);
			if (settings.ShowSmoothedMean) CurrentDirectionPolarViewModel.AddSeries(smoothCurrentDirectionSVM);

			// A second pair of series bound to the same two direction collections, drawn on a
			// cartesian chart, so CurrentDirectionViewModel and CurrentDirectionPolarViewModel
			// show the same points in two forms.
			SeriesViewModel avgCurrentDirectionSVM2 = new SeriesViewModel
																							 {
																								 SeriesType = SeriesType.SeriesScatter,
																								 MarkerType = MarkerType.DownTriangle,
																								 SeriesTitle = "Direction (mean)",
																								 XAxisTitle = "Degrees",
																								 YAxisTitle = "Depth (" + Length.DisplayElevationUnit.Symbol + ")",
																								 XPath = "X",
																								 YPath = "Y",
																								 InvertYAxis = true,
																								 XMinimumValue = 0,
																								 XMaximumValue = 360,
																								 XInterval = 30,
																								 Source = currentDirectionAvgSamples,
																							 };
			SeriesViewModel smoothCurrentDirectionSVM2 = new SeriesViewModel
																									{
																										SeriesType = SeriesType.SeriesScatterLine,
																										SeriesTitle = "Direction (smoothed)",
																										XAxisTitle = "Degrees",
																										YAxisTitle = "Depth (" + Length.DisplayElevationUnit.Symbol + ")",
																										XPath = "X",
																										YPath = "Y",
																										InvertYAxis = true,
																										XMinimumValue = 0,
																										XMaximumValue = 360,
																										XInterval = 30,
																										Source = currentDirectionSmoothSamples,
																									};
			CurrentDirectionViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			if (settings.ShowMean) CurrentDirectionViewModel.AddSeries(avgCurrentDirectionSVM2);
			if (settings.ShowSmoothedMean) CurrentDirectionViewModel.AddSeries(smoothCurrentDirectionSVM2);

			#endregion

			rawSamples = new ObservableCollection<RawSample>();
			rejectedSamples = new ObservableCollection<RawSample>();

			#region Velocity X

			// Each velocity chart pairs an accepted and a rejected series that plot the same
			// RawSample property against Depth. These axis titles are fixed strings, while the
			// current charts use display-unit symbols.
			VelXViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel velXSVM = CreateHighDesitySeries("Vel X", "m/s", "Depth (m)", "VelX", "Depth", rawSamples);
			SeriesViewModel velXRejSVM = CreateHighDesitySeries("Rejected", "m/s", "Depth (m)", "VelX", "Depth", rejectedSamples);
			VelXViewModel.AddSeries(velXSVM);
			VelXViewModel.AddSeries(velXRejSVM);

			#endregion

			#region Velocity Y

			SeriesViewModel velYSVM = CreateHighDesitySeries("Vel Y", "m/s", "Depth (m)", "VelY", "Depth", rawSamples);
			SeriesViewModel velYRejSVM = CreateHighDesitySeries("Rejected", "m/s", "Depth (m)", "VelY", "Depth", rejectedSamples);
			VelYViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			VelYViewModel.AddSeries(velYSVM);
			VelYViewModel.AddSeries(velYRejSVM);

			#endregion

			#region Velocity Z

			SeriesViewModel velZSVM = CreateHighDesitySeries("Vel Z", "m/s", "Depth (m)", "VelZ", "Depth", rawSamples);
			SeriesViewModel velZRejSVM = CreateHighDesitySeries("Rejected", "m/s", "Depth (m)", "VelZ", "Depth", rejectedSamples);
			VelZViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			VelZViewModel.AddSeries(velZSVM);
			VelZViewModel.AddSeries(velZRejSVM);

			#endregion

			#region Velocity Error

			VelErrorViewModel = new MultiSeriesViewModel { AutoColor = true, LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel velErroSVM = CreateHighDesitySeries("Vel Error", "m/s", "Depth (m)", "VelError", "Depth", rawSamples);
			SeriesViewModel velErrorRejSVM = CreateHighDesitySeries("Rejected", "m/s", "Depth (m)", "VelError", "Depth", rejectedSamples);
			VelErrorViewModel.AddSeries(velErroSVM);
			VelErrorViewModel.AddSeries(velErrorRejSVM);

			#endregion

			#region Correlation Mag 1

			// The correlation and echo-intensity charts are built like the velocity ones, but
			// without AutoColor and with an empty x-axis title.
			Cm1ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel cmSVM = CreateHighDesitySeries("Correlation Magnitude 1", "", "Depth (m)", "CM1", "Depth", rawSamples);
			Cm1ViewModel.AddSeries(cmSVM);
			SeriesViewModel cmRejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "CM1", "Depth", rejectedSamples);
			Cm1ViewModel.AddSeries(cmRejSVM);

			#endregion

			#region Correlation Mag 2

			Cm2ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel cm2SVM = CreateHighDesitySeries("Correlation Magnitude 2", "", "Depth (m)", "CM2", "Depth", rawSamples);
			Cm2ViewModel.AddSeries(cm2SVM);
			SeriesViewModel cm2RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "CM2", "Depth", rejectedSamples);
			Cm2ViewModel.AddSeries(cm2RejSVM);

			#endregion

			#region Correlation Mag 3

			Cm3ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel cm3SVM = CreateHighDesitySeries("Correlation Magnitude 3", "", "Depth (m)", "CM3", "Depth", rawSamples);
			Cm3ViewModel.AddSeries(cm3SVM);
			SeriesViewModel cm3RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "CM3", "Depth", rejectedSamples);
			Cm3ViewModel.AddSeries(cm3RejSVM);

			#endregion

			#region Correlation Mag 4

			Cm4ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel cm4SVM = CreateHighDesitySeries("Correlation Magnitude 4", "", "Depth (m)", "CM4", "Depth", rawSamples);
			Cm4ViewModel.AddSeries(cm4SVM);
			SeriesViewModel cm4RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "CM4", "Depth", rejectedSamples);
			Cm4ViewModel.AddSeries(cm4RejSVM);

			#endregion

			#region Echo Intensity 1

			Ei1ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel ei1SVM = CreateHighDesitySeries("Echo Intensity 1", "", "Depth (m)", "EI1", "Depth", rawSamples);
			SeriesViewModel ei1RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "EI1", "Depth", rejectedSamples);
			Ei1ViewModel.AddSeries(ei1SVM);
			Ei1ViewModel.AddSeries(ei1RejSVM);

			#endregion

			#region Echo Intensity 2

			Ei2ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel ei2SVM = CreateHighDesitySeries("Echo Intensity 2", "", "Depth (m)", "EI2", "Depth", rawSamples);
			Ei2ViewModel.AddSeries(ei2SVM);
			SeriesViewModel ei2RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "EI2", "Depth", rejectedSamples);
			Ei2ViewModel.AddSeries(ei2RejSVM);

			#endregion

			#region Echo Intensity 3

			Ei3ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel ei3SVM = CreateHighDesitySeries("Echo Intensity 3", "", "Depth (m)", "EI3", "Depth", rawSamples);
			Ei3ViewModel.AddSeries(ei3SVM);
			SeriesViewModel ei3RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "EI3", "Depth", rejectedSamples);
			Ei3ViewModel.AddSeries(ei3RejSVM);

			#endregion

			#region Echo Intensity 4

			Ei4ViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			SeriesViewModel ei4SVM = CreateHighDesitySeries("Echo Intensity 4", "", "Depth (m)", "EI4", "Depth", rawSamples);
			Ei4ViewModel.AddSeries(ei4SVM);
			SeriesViewModel ei4RejSVM = CreateHighDesitySeries("Rejected", "", "Depth (m)", "EI4", "Depth", rejectedSamples);
			Ei4ViewModel.AddSeries(ei4RejSVM);

			#endregion

			#region Heading

			// Heading and depth are time series: UtcTime on the x axis and Value on the y axis of
			// each TimeTaggedValue, with the ADCP and external sources kept in separate
			// collections.
			adcpHeadingSamples = new ObservableCollection<TimeTaggedValue>();
			externalHeadingSamples = new ObservableCollection<TimeTaggedValue>();
			SeriesViewModel adcpHeadingSVM = new SeriesViewModel
																				 {
																					 SeriesType = SeriesType.SeriesTimeScatterLine,
																					 SeriesTitle = "ADCP Heading",
																					 YAxisTitle = "Heading",
																					 XPath = "UtcTime",
																					 YPath = "Value",
																					 InvertYAxis = true,
																					 Source = adcpHeadingSamples,
																				 };
			SeriesViewModel externaHeadingSVM = new SeriesViewModel
																					{
																						SeriesType = SeriesType.SeriesTimeScatterLine,
																						SeriesTitle = "External Heading",
																						YAxisTitle = "Heading",
																						XPath = "UtcTime",
																						YPath = "Value",
																						InvertYAxis = true,
																						Source = externalHeadingSamples,
																					};
			HeadingViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			HeadingViewModel.AddSeries(adcpHeadingSVM);
			HeadingViewModel.AddSeries(externaHeadingSVM);

			#endregion

			#region Depth

			adcpDepthSamples = new ObservableCollection<TimeTaggedValue>();
			externalDepthSamples = new ObservableCollection<TimeTaggedValue>();
			SeriesViewModel adcpDepthSVM = new SeriesViewModel
																			 {
																				 SeriesType = SeriesType.SeriesTimeScatterLine,
																				 SeriesTitle = "ADCP Depth",
																				 YAxisTitle = "Depth (m)",
																				 XPath = "UtcTime",
																				 YPath = "Value",
																				 InvertYAxis = true,
																				 Source = adcpDepthSamples,
																			 };
			SeriesViewModel externaDepthSVM = new SeriesViewModel
																				{
																					SeriesType = SeriesType.SeriesTimeScatterLine,
																					SeriesTitle = "External Depth",
																					YAxisTitle = "Depth (m)",
																					XPath = "UtcTime",
																					YPath = "Value",
																					InvertYAxis = true,
																					Source = externalDepthSamples,
																				};
			DepthViewModel = new MultiSeriesViewModel { LegendEdge = DockEdge.OutsideBottom };
			DepthViewModel.AddSeries(adcpDepthSVM);
			DepthViewModel.AddSeries(externaDepthSVM);

			#endregion

			// Fills every collection before the interval step below. Without this call, rawSamples
			// would still be empty and no intervals would be set.
			Update();

			// Also finds those x-axis intervals that are best for the corresponding plots
			if (!isLive && rawSamples.Any())
			{
				// Aims at about three tick intervals across the range of each quantity.
				var ticks = 3;
				// Accepted and rejected samples are combined, so the interval covers both point
				// sets and both series of a chart get the same value.
				IEnumerable<RawSample> allSamples = rawSamples.Union(rejectedSamples);

				SetInterval(ei1SVM, ei1RejSVM, allSamples, s => s.EI1, ticks);
				SetInterval(ei2SVM, ei2RejSVM, allSamples, s => s.EI2, ticks);
				SetInterval(ei3SVM, ei3RejSVM, allSamples, s => s.EI3, ticks);
				SetInterval(ei4SVM, ei4RejSVM, allSamples, s => s.EI4, ticks);
				SetInterval(cmSVM, cmRejSVM, allSamples, s => s.CM1, ticks);
				SetInterval(cm2SVM, cm2RejSVM, allSamples, s => s.CM2, ticks);
				SetInterval(cm3SVM, cm3RejSVM, allSamples, s => s.CM3, ticks);
				SetInterval(cm4SVM, cm4RejSVM, allSamples, s => s.CM4, ticks);
				SetInterval(velXSVM, velXRejSVM, allSamples, s => s.VelX, ticks);
				SetInterval(velYSVM, velYRejSVM, allSamples, s => s.VelY, ticks);
				SetInterval(velZSVM, velZRejSVM, allSamples, s => s.VelZ, ticks);
				SetInterval(velErroSVM, velErrorRejSVM, allSamples, s => s.VelError, ticks);
			}
		}

		/// <summary>
		/// Divides the Spread of the selected values by numTicks, then rounds the result. For
		/// example, a spread of 7.5 with 3 ticks gives 2.5, floored to 2. A spread of 0.5 gives
		/// 0.1667, rounded to 0.2. A spread of 0.1 gives 0.0333, rounded to 0.03. Values of 0.001
		/// or less, including 0 when all samples are equal, are left unrounded.
		/// </summary>
		private static void SetInterval(SeriesViewModel seriesVM, SeriesViewModel rejectedSeriesVM, IEnumerable<RawSample> samples, Func<RawSample, double> selector, int numTicks)
		{
			double interval = samples.Select(s => selector(s)).Spread()/numTicks;

			// Round the interval to a nice round number
			if (interval > 2) interval = Math.Floor(interval);
			else if (interval > 0.1) interval = Math.Round(interval, 1);
			else if (interval > 0.01) interval = Math.Round(interval, 2);
			else if (interval > 0.001) interval = Math.Round(interval, 3);

			// Both series receive the same interval, so accepted and rejected points are read
			// against one x-axis scale.
			seriesVM.XInterval = interval;
			rejectedSeriesVM.XInterval = interval;
		}

		/// <summary>
		/// Chart view models exposed to the view. They are assigned only in the constructor.
		/// </summary>
		public MultiSeriesViewModel VelXViewModel { get; private set; }
		public MultiSeriesViewModel VelYViewModel { get; private set; }
		public MultiSeriesViewModel VelZViewModel { get; private set; }
		public MultiSeriesViewModel VelErrorViewModel { get; private set; }
		public MultiSeriesViewModel Cm1ViewModel { get; private set; }
		public MultiSeriesViewModel Cm2ViewModel { get; private set; }
		public MultiSeriesViewModel Cm3ViewModel { get; private set; }
		public MultiSeriesViewModel Cm4ViewModel { get; private set; }
		public MultiSeriesViewModel Ei1ViewModel { get; private set; }
		public MultiSeriesViewModel Ei2ViewModel { get; private set; }
		public MultiSeriesViewModel Ei3ViewModel { get; private set; }
		public MultiSeriesViewModel Ei4ViewModel { get; private set; }
		public MultiSeriesViewModel HeadingViewModel { get; private set; }
		public MultiSeriesViewModel DepthViewModel { get; private set; }
		public MultiSeriesViewModel CurrentSpeedViewModel { get; private set; }
		public MultiSeriesViewModel CurrentDirectionViewModel { get; private set; }
		public MultiSeriesViewModel CurrentDirectionPolarViewModel { get; private set; }

		/// <summary>
		/// Builds one high-density series. xPath and yPath name properties of the items in source,
		/// and the y axis is inverted as in every other chart here.
		/// </summary>
		private static SeriesViewModel CreateHighDesitySeries(string seriesTitle, string xAxisTitle, string yAxisTitle, string xPath, string yPath, System.Collections.IEnumerable source)
		{
			return new SeriesViewModel
						 {
							 SeriesType = SeriesType.HighDensity,
							 SeriesTitle = seriesTitle,
							 YAxisTitle = yAxisTitle,
							 XAxisTitle = xAxisTitle,
							 YPath = yPath,
							 XPath = xPath,
							 InvertYAxis = true,
							 Source = source,
						 };
		}

		/// <summary>
		/// Synchronises the chart collections with the profile. Each while loop appends only
		/// entries at or beyond its cursor, so repeated calls add only new data. New bins then get
		/// placeholders, and bin averages are recomputed only where a bin's velocity count no
		/// longer matches the count stored in its sample.
		/// </summary>
		public void Update()
		{
			while (rawDataSampleIndex < profileData.Samples.Count)
			{
				rawSamples.Add(profileData.Samples[rawDataSampleIndex]);
				rawDataSampleIndex++;
			}
			while (rejectedDataSampleIndex < profileData.Rejected.Count)
			{
				rejectedSamples.Add(profileData.Rejected[rejectedDataSampleIndex]);
				rejectedDataSampleIndex++;
			}
			while (adcpHeadingSampleIndex < profileData.AdcpHeading.Count)
			{
				adcpHeadingSamples.Add(profileData.AdcpHeading[adcpHeadingSampleIndex]);
				adcpHeadingSampleIndex++;
			}
			while (externaHeadingSampleIndex < profileData.ExternalHeading.Count)
			{
				externalHeadingSamples.Add(profileData.ExternalHeading[externaHeadingSampleIndex]);
				externaHeadingSampleIndex++;
			}
			while (adcpDepthSampleIndex < profileData.AdcpDepth.Count)
			{
				adcpDepthSamples.Add(profileData.AdcpDepth[adcpDepthSampleIndex]);
				adcpDepthSampleIndex++;
			}
			while (externaDepthSampleIndex < profileData.ExternalDepth.Count)
			{
				externalDepthSamples.Add(profileData.ExternalDepth[externaDepthSampleIndex]);
				externaDepthSampleIndex++;
			}
			while (currentBinIndex < profileData.Bins.Count)
			{
				// A placeholder has count 0 and a NaN X value. A bin that later has velocities no
				// longer matches and is filled in below. A bin with no velocities keeps its
				// placeholder, because 0 equals 0.
				currentSpeedAvgSamples.Add(new Sample(0, Double.NaN, profileData.Bins[currentBinIndex].Depth));
				currentDirectionAvgSamples.Add(new Sample(0, Double.NaN, profileData.Bins[currentBinIndex].Depth));
				currentBinIndex++;
			}

			// When neither setting is on, the average collections keep their placeholders and
			// nothing is smoothed.
			if (settings.ShowMean || settings.ShowSmoothedMean)
			{
				Boolean recalculateSmoothed = false;
				// Relies on the loop above: the collection now has exactly one entry for each of
				// the profile's bins, so Bins[i] is always valid here.
				for (int i = 0; i < currentSpeedAvgSamples.Count; i++)
				{
					// Uses the velocity count as a change marker. A bin is recomputed only when it
					// has gained or lost velocities since its last average.
					if (currentSpeedAvgSamples[i].Count != profileData.Bins[i].Velocities.Count)
					{
						recalculateSmoothed = true;
						Int32 count = profileData.Bins[i].Velocities.Count;
						ProcessingVelocity ave = profileData.Bins[i].GetAverage();
						// Depth is converted from metres to the display elevation unit, and speed
						// from m/s to the display speed unit. Azimuth is stored as returned by
						// GetAverage.
						double displayDepth = Length.FromMetres(profileData.Bins[i].Depth).DisplayElevationValue;
						double displaySpeed = Speed.FromMetersPerSecond(ave.HorizontalSpeed).DisplayValue;
						// Assigning through the ObservableCollection indexer raises a Replace
						// notification, so only that point is redrawn. The speed and direction
						// samples share the same count and depth.
						currentSpeedAvgSamples[i] = new Sample(count, displaySpeed, displayDepth);
						currentDirectionAvgSamples[i] = new Sample(count, ave.Azimuth, displayDepth);
					}
				}

				// Smoothing uses the whole profile, so both smoothed collections are cleared and
				// rebuilt from scratch whenever any bin average changed.
				if (recalculateSmoothed)
				{
					currentSpeedSmoothSamples.Clear();
					// Speed is smoothed with the linear routine and direction with the angular
					// one. Both read the average collections just updated above.
					foreach (Sample s in ProcessingProfile.SmoothLinearSamples(currentSpeedAvgSamples))
					{
						currentSpeedSmoothSamples.Add(s);
					}
					currentDirectionSmoothSamples.Clear();
					foreach (Sample s in ProcessingProfile.SmoothAngularSamples(currentDirectionAvgSamples))
					{
						currentDirectionSmoothSamples.Add(s);
					}
				}
			}
		}
	}
}
