/*
 * Backs a screen that lists USBL calibration epochs and charts them. Each UsblEpoch in the shared
 * model list is wrapped in a UsblEpochViewModel held in UsblEpochs, and the time-series and
 * histogram view models are built from the used epochs of the model list and from those wrappers.
 * The tab and histogram selection flags decide which charts exist: each Update method drops its
 * chart to null when its flag is off, and the setters for the flags and chart options call those
 * methods so the visible charts are rebuilt. Every time-series chart is wired to OnUpdated, so an
 * edit reported by one chart makes all of them refresh. RevertChanges rebuilds the wrappers from
 * the model list, and SaveChangesAsync commits changed wrappers back through the calibration.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using static ElleVo.Common.MathUtils;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.UsblCal.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.UsblCal.ViewModels
{
    /// <summary>
    /// Deriving from AsyncSaveableScreen lets the host ask for HasChanges, SaveChangesAsync and
    /// RevertChanges; the change state those methods read lives in the wrappers, not in the model
    /// epochs.
    /// </summary>
    public sealed class EpochRangesViewModel : AsyncSaveableScreen
    {
        #region Variables

        #region Data

        private object syncLock;
        /// <summary>
        /// Model epochs. The constructor stores the caller's list itself, not a copy, so AddData
        /// appends to that same list, and the statistics for every chart and histogram are taken
        /// from it.
        /// </summary>
        private List<UsblEpoch> epochs;
        /// <summary>
        /// Calibration that supplies the selected beacon's reference position and elevation, the
        /// station list for the properties dialog, the save target for committed epochs and the
        /// DataLoadingComplete event.
        /// </summary>
        private UsblCalibration cal;

        /// <summary>
        /// One wrapper per model epoch, in the same order as epochs. Charts and the properties
        /// dialog are given these wrappers, and HasChanges and SaveChangesAsync read their change
        /// state.
        /// </summary>
        private BindableCollection<UsblEpochViewModel> usblEpochs;
        /// <summary>
        /// Multi-selection from the list; the properties command is enabled only when it holds at
        /// least one wrapper.
        /// </summary>
        private IEnumerable<UsblEpochViewModel> selectedEpochs;
        private UsblEpochViewModel selectedUsblEpoch;

        /// <summary>
        /// Whether the slant-range chart plots observations or residuals; the slant-range histogram
        /// always uses residuals whatever this is.
        /// </summary>
        private TimeSeriesValueOption slantRangeTimeSeriesValueOption;
        /// <summary>
        /// Value mode and coordinate axis for the USBL chart; the USBL histogram reads only the
        /// axis.
        /// </summary>
        private TimeSeriesValueOption usblTimeSeriesValueOption;
        private CoordinateTimeSeriesOption usblTimeSeriesCoordinateOption;

        /// <summary>
        /// Beacon axis flags. X and Z are kept opposite by their setters, and X with Y on and Z off
        /// selects the easting/northing pair over the elevation view.
        /// </summary>
        private bool showXBeaconTimeSeries;
        private bool showYBeaconTimeSeries;
        private bool showZBeaconTimeSeries;

        #endregion

        #region Charts & Stats

        /// <summary>
        /// Chart view models. Each setter moves the OnUpdated subscription from the old instance to
        /// the new one, and null means the chart is not shown.
        /// </summary>
        private DataEditingTimeSeriesViewModel slantRangeTimeSeriesViewModel;
        private DataEditingTimeSeriesViewModel beaconXTimeSeriesViewModel;
        private DataEditingTimeSeriesViewModel beaconYTimeSeriesViewModel;
        private DataEditingTimeSeriesViewModel beaconZTimeSeriesViewModel;
        private DataEditingTimeSeriesViewModel usblTimeSeriesViewModel;

        /// <summary>
        /// Histograms are replaced whole rather than edited; null hides them.
        /// </summary>
        private Histogram slantRangeHistogram;
        private Histogram beaconXHistogram;
        private Histogram beaconYHistogram;
        private Histogram beaconZHistogram;
        private Histogram usblHistogram;

        /// <summary>
        /// Passed into every chart title builder; the constructor gives it its starting text.
        /// </summary>
        private string chartLabel;
        /// <summary>
        /// Selection flags for the three time-series tabs and the three histogram views. The Update
        /// methods read these fields directly, and each flag setter clears some of the others as
        /// plain fields.
        /// </summary>
        private bool isHistogramSelected;
        private bool isBeaconHistogramSelected;
        private bool isUsblHistogramSelected;
        private bool isSlantRangeTabSelected;
        private bool isUsblTabSelected;
        private bool isBeaconTabSelected;

        #endregion

        #endregion

        /// <summary>
        /// Order matters here: UsblEpochs must exist before the ShowX and ShowY setters run,
        /// because they rebuild the beacon charts over it, and RevertChanges then fills it from the
        /// model list. Setting X true also sets Z false, so the beacon view starts on the
        /// easting/northing pair. All tab flags are still false at this point, so every chart comes
        /// out null. The calibration subscription made here is removed in OnDeactivate on close.
        /// </summary>
        public EpochRangesViewModel(List<UsblEpoch> epochs, UsblCalibration cal, DialogButtons buttons = DialogButtons.None)
            : base(buttons)
        {
            DisplayName = "Data";
            ChartLabel = "All Data";
            syncLock = new object();

            this.epochs = epochs;
            this.cal = cal;

            UsblEpochs = new BindableCollection<UsblEpochViewModel>();
            ShowXBeaconTimeSeries = true;
            ShowYBeaconTimeSeries = true;

            RevertChanges();

            cal.DataLoadingComplete += OnDataLoadingComplete;
        }

        /// <summary>
        /// Activation rebuilds all three time series from the current flags and data, so a
        /// returning screen shows a chart for whichever tab is still selected.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            RemakeTimeSeries();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            // Only a real close tears down: the wrapper list and selection are emptied, and the
            // calibration event is unhooked. The slant-range chart is released through its setter,
            // which also removes its OnUpdated subscription. A deactivation without close keeps
            // everything.
            if (close)
            {
                UsblEpochs.Clear();
                SelectedEpochs = null;
                SelectedUsblEpoch = null;

                cal.DataLoadingComplete -= OnDataLoadingComplete;

                SlantRangeTimeSeriesViewModel = null;
            }
        }

        /// <summary>
        /// Number of wrappers; AddData raises the change for this property by name after appending.
        /// </summary>
        public int Count => UsblEpochs.Count;

        public BindableCollection<UsblEpochViewModel> UsblEpochs
        {
            get => usblEpochs;
            set
            {
                usblEpochs = value;
                NotifyOfPropertyChange(() => UsblEpochs);
            }
        }

        public IEnumerable<UsblEpochViewModel> SelectedEpochs
        {
            get => selectedEpochs;
            set
            {
                selectedEpochs = value;
                NotifyOfPropertyChange(() => SelectedEpochs);
            }
        }

        public UsblEpochViewModel SelectedUsblEpoch
        {
            get => selectedUsblEpoch;
            set
            {
                selectedUsblEpoch = value;
                NotifyOfPropertyChange(() => SelectedUsblEpoch);
            }
        }

        #region Chart Options

        /// <summary>
        /// Label pairs for the value-mode selector; the enumeration is yielded afresh each time it
        /// is read.
        /// </summary>
        public IEnumerable<Tuple<TimeSeriesValueOption, string>> AvailableTimeSeriesValueOptions
        {
            get
            {
                yield return Tuple.Create(TimeSeriesValueOption.ObservedValue, "Observation");
                yield return Tuple.Create(TimeSeriesValueOption.Residual, "Residual");
            }
        }

        /// <summary>
        /// Changing the mode rebuilds both the chart and the histogram; assigning the current value
        /// does nothing.
        /// </summary>
        public TimeSeriesValueOption SlantRangeTimeSeriesValueOption
        {
            get => slantRangeTimeSeriesValueOption;
            set
            {
                if (slantRangeTimeSeriesValueOption != value)
                {
                    slantRangeTimeSeriesValueOption = value;
                    NotifyOfPropertyChange(() => SlantRangeTimeSeriesValueOption);
                    UpdateSlantRangeTimeSeries();
                    UpdateSlantRangeHistogram();
                }
            }
        }

        /// <summary>
        /// Only the chart is rebuilt, because the USBL histogram plots residuals whatever this mode
        /// is.
        /// </summary>
        public TimeSeriesValueOption UsblTimeSeriesValueOption
        {
            get => usblTimeSeriesValueOption;
            set
            {
                if (usblTimeSeriesValueOption != value)
                {
                    usblTimeSeriesValueOption = value;
                    NotifyOfPropertyChange(() => UsblTimeSeriesValueOption);
                    UpdateUsblTimeSeries();
                }
            }
        }

        /// <summary>
        /// The axis feeds both the chart and the histogram, so both are rebuilt.
        /// </summary>
        public CoordinateTimeSeriesOption UsblTimeSeriesCoordinateOption
        {
            get => usblTimeSeriesCoordinateOption;
            set
            {
                if (usblTimeSeriesCoordinateOption != value)
                {
                    usblTimeSeriesCoordinateOption = value;
                    NotifyOfPropertyChange(() => UsblTimeSeriesCoordinateOption);
                    UpdateUsblTimeSeries();
                    UpdateUsblHistogram();
                }
            }
        }

        /// <summary>
        /// Turning X on turns Z off and the reverse, and Y is left untouched. The fields are set
        /// before the rebuilds so those see the new pair. Only this property's change is raised.
        /// </summary>
        public bool ShowXBeaconTimeSeries
        {
            get => showXBeaconTimeSeries;
            set
            {
                showXBeaconTimeSeries = value;
                showZBeaconTimeSeries = !value;

                UpdateBeaconTimeSeries();
                UpdateBeaconHistograms();
                NotifyOfPropertyChange(() => ShowXBeaconTimeSeries);
            }
        }

        /// <summary>
        /// Changes only Y. BeaconXandY reads it, so turning Y off while X is on makes
        /// UpdateBeaconHistograms choose the elevation histogram. UpdateBeaconTimeSeries does not
        /// consult Y.
        /// </summary>
        public bool ShowYBeaconTimeSeries
        {
            get => showYBeaconTimeSeries;
            set
            {
                showYBeaconTimeSeries = value;

                UpdateBeaconTimeSeries();
                UpdateBeaconHistograms();
                NotifyOfPropertyChange(() => ShowYBeaconTimeSeries);
            }
        }

        /// <summary>
        /// Z on turns both X and Y off, and Z off turns both back on. For example, setting Z true
        /// gives X false and Y false, so BeaconXandY is false and the elevation chart and histogram
        /// are built.
        /// </summary>
        public bool ShowZBeaconTimeSeries
        {
            get => showZBeaconTimeSeries;
            set
            {
                showZBeaconTimeSeries = value;
                showXBeaconTimeSeries = !value;
                showYBeaconTimeSeries = !value;

                UpdateBeaconTimeSeries();
                UpdateBeaconHistograms();
                NotifyOfPropertyChange(() => ShowZBeaconTimeSeries);
            }
        }

        /// <summary>
        /// True only for X on, Y on and Z off. Any other mix, such as X on with Y off, counts as
        /// the elevation case in UpdateBeaconHistograms.
        /// </summary>
        public bool BeaconXandY => ShowXBeaconTimeSeries && ShowYBeaconTimeSeries && !ShowZBeaconTimeSeries;

        /// <summary>
        /// The beacon axis labels name the projected grid axes; the USBL set below keeps bare X, Y
        /// and Z for the same enum values.
        /// </summary>
        public IEnumerable<Tuple<CoordinateTimeSeriesOption, string>> AvailableCoordinateTimeSeriesOptions
        {
            get
            {
                yield return Tuple.Create(CoordinateTimeSeriesOption.X, "Easting");
                yield return Tuple.Create(CoordinateTimeSeriesOption.Y, "Northing");
                yield return Tuple.Create(CoordinateTimeSeriesOption.Z, "Elevation");
            }
        }

        public IEnumerable<Tuple<CoordinateTimeSeriesOption, string>> AvailableUsblTimeSeriesOptions
        {
            get
            {
                yield return Tuple.Create(CoordinateTimeSeriesOption.X, "X");
                yield return Tuple.Create(CoordinateTimeSeriesOption.Y, "Y");
                yield return Tuple.Create(CoordinateTimeSeriesOption.Z, "Z");
            }
        }
        #endregion

        #region ViewModels

        /// <summary>
        /// Swapping the handler before replacing the field keeps one subscription per live chart
        /// and stops a discarded chart from calling back into OnUpdated.
        /// </summary>
        public DataEditingTimeSeriesViewModel SlantRangeTimeSeriesViewModel
        {
            get => slantRangeTimeSeriesViewModel;
            set
            {
                if (slantRangeTimeSeriesViewModel != null)
                {
                    slantRangeTimeSeriesViewModel.Updated -= OnUpdated;
                }

                slantRangeTimeSeriesViewModel = value;

                if (slantRangeTimeSeriesViewModel != null)
                {
                    slantRangeTimeSeriesViewModel.Updated += OnUpdated;
                }

                NotifyOfPropertyChange(() => SlantRangeTimeSeriesViewModel);
            }
        }

        public DataEditingTimeSeriesViewModel BeaconXTimeSeriesViewModel
        {
            get => beaconXTimeSeriesViewModel;
            set
            {
                if (beaconXTimeSeriesViewModel != null)
                {
                    beaconXTimeSeriesViewModel.Updated -= OnUpdated;
                }

                beaconXTimeSeriesViewModel = value;

                if (beaconXTimeSeriesViewModel != null)
                {
                    beaconXTimeSeriesViewModel.Updated += OnUpdated;
                }

                NotifyOfPropertyChange(() => BeaconXTimeSeriesViewModel);
            }
        }

        public DataEditingTimeSeriesViewModel BeaconYTimeSeriesViewModel
        {
            get => beaconYTimeSeriesViewModel;
            set
            {
                if (beaconYTimeSeriesViewModel != null)
                {
                    beaconYTimeSeriesViewModel.Updated -= OnUpdated;
                }

                beaconYTimeSeriesViewModel = value;

                if (beaconYTimeSeriesViewModel != null)
                {
                    beaconYTimeSeriesViewModel.Updated += OnUpdated;
                }
                NotifyOfPropertyChange(() => BeaconYTimeSeriesViewModel);
            }
        }

        public DataEditingTimeSeriesViewModel BeaconZTimeSeriesViewModel
        {
            get => beaconZTimeSeriesViewModel;
            set
            {
                if (beaconZTimeSeriesViewModel != null)
                {
                    beaconZTimeSeriesViewModel.Updated -= OnUpdated;
                }

                beaconZTimeSeriesViewModel = value;

                if (beaconZTimeSeriesViewModel != null)
                {
                    beaconZTimeSeriesViewModel.Updated += OnUpdated;
                }

                NotifyOfPropertyChange(() => BeaconZTimeSeriesViewModel);
            }
        }

        /// <summary>
        /// Same handler swap as the slant-range chart. UpdateUsblTimeSeries assigns this property
        /// directly rather than through the dispatcher.
        /// </summary>
        public DataEditingTimeSeriesViewModel UsblTimeSeriesViewModel
        {
            get => usblTimeSeriesViewModel;
            set
            {
                if (usblTimeSeriesViewModel != null)
                {
                    usblTimeSeriesViewModel.Updated -= OnUpdated;
                }

                usblTimeSeriesViewModel = value;

                if (usblTimeSeriesViewModel != null)
                {
                    usblTimeSeriesViewModel.Updated += OnUpdated;
                }

                NotifyOfPropertyChange(() => UsblTimeSeriesViewModel);
            }
        }

        public Histogram SlantRangeHistogram
        {
            get => slantRangeHistogram;
            set
            {
                slantRangeHistogram = value;
                NotifyOfPropertyChange(() => SlantRangeHistogram);
            }
        }

        public Histogram BeaconXHistogram
        {
            get => beaconXHistogram;
            set
            {
                beaconXHistogram = value;
                NotifyOfPropertyChange(() => BeaconXHistogram);
            }
        }

        public Histogram BeaconYHistogram
        {
            get => beaconYHistogram;
            set
            {
                beaconYHistogram = value;
                NotifyOfPropertyChange(() => BeaconYHistogram);
            }
        }

        public Histogram BeaconZHistogram
        {
            get => beaconZHistogram;
            set
            {
                beaconZHistogram = value;
                NotifyOfPropertyChange(() => BeaconZHistogram);
            }
        }

        public Histogram UsblHistogram
        {
            get => usblHistogram;
            set
            {
                usblHistogram = value;
                NotifyOfPropertyChange(() => UsblHistogram);
            }
        }

        public string ChartLabel
        {
            get => chartLabel;
            set
            {
                chartLabel = value;
                NotifyOfPropertyChange(() => ChartLabel);
            }
        }

        /// <summary>
        /// Selecting the slant-range histogram clears the other five flags as plain fields, without
        /// raising their changes, and then recomputes the histogram. Because
        /// isSlantRangeTabSelected is now false, UpdateSlantRangeHistogram first sets the histogram
        /// to null before the dispatched build.
        /// </summary>
        public bool IsHistogramSelected
        {
            get => isHistogramSelected;
            set
            {
                isHistogramSelected = value;
                if(isHistogramSelected)
                {
                    isUsblTabSelected = false;
                    isBeaconHistogramSelected = false;
                    isBeaconTabSelected = false;
                    isUsblHistogramSelected = false;
                    isSlantRangeTabSelected = false;
                }
                UpdateSlantRangeHistogram();
                NotifyOfPropertyChange(() => IsHistogramSelected);
            }
        }

        /// <summary>
        /// Clears the other five flags and rebuilds the beacon histograms. UpdateBeaconHistograms
        /// builds the X/Y pair or the Z histogram from BeaconXandY even when this flag is false;
        /// the flag only decides whether they are first set to null.
        /// </summary>
        public bool IsBeaconHistogramSelected
        {
            get => isBeaconHistogramSelected;
            set
            {
                isBeaconHistogramSelected = value;
                if (isBeaconHistogramSelected)
                {
                    isUsblTabSelected = false;
                    isHistogramSelected = false;
                    isBeaconTabSelected = false;
                    isUsblHistogramSelected = false;
                    isSlantRangeTabSelected = false;
                }
                UpdateBeaconHistograms();
                NotifyOfPropertyChange(() => IsBeaconHistogramSelected);
            }
        }

        /// <summary>
        /// Clearing isUsblTabSelected before UpdateUsblTimeSeries makes that call drop the USBL
        /// chart to null. The residual histogram for the current axis is then built.
        /// </summary>
        public bool IsUsblHistogramSelected
        {
            get => isUsblHistogramSelected;
            set
            {
                isUsblHistogramSelected = value;
                if (isUsblHistogramSelected)
                {
                    isUsblTabSelected = false;
                    isHistogramSelected = false;
                    isBeaconTabSelected = false;
                    isBeaconHistogramSelected = false;
                    isSlantRangeTabSelected = false;
                }
                UpdateUsblTimeSeries();
                UpdateUsblHistogram();
                NotifyOfPropertyChange(() => IsUsblHistogramSelected);
            }
        }

        /// <summary>
        /// The tab setters clear the other tab flags and the beacon and slant-range histogram
        /// flags, but leave isUsblHistogramSelected. RemakeTimeSeries then rebuilds all three
        /// charts, so those whose flags were just cleared become null in the same pass.
        /// </summary>
        public bool IsSlantRangeTabSelected
        {
            get => isSlantRangeTabSelected;
            set
            {
                isSlantRangeTabSelected = value;
                if (isSlantRangeTabSelected)
                {
                    isUsblTabSelected = false;
                    isHistogramSelected = false;
                    isBeaconTabSelected = false;
                    isBeaconHistogramSelected = false;
                }
                RemakeTimeSeries();
                NotifyOfPropertyChange(() => IsSlantRangeTabSelected);
            }
        }

        public bool IsUsblTabSelected
        {
            get => isUsblTabSelected;
            set
            {
                isUsblTabSelected = value;
                if (isUsblTabSelected)
                {
                    isHistogramSelected = false;
                    isBeaconTabSelected = false;
                    isSlantRangeTabSelected = false;
                    isBeaconHistogramSelected = false;
                }
                RemakeTimeSeries();
                NotifyOfPropertyChange(() => IsUsblTabSelected);
            }
        }

        /// <summary>
        /// Rebuilding the beacon charts here reads showX and showZ as they stand, so the axis
        /// choice made earlier is kept across tab switches.
        /// </summary>
        public bool IsBeaconTabSelected
        {
            get => isBeaconTabSelected;
            set
            {
                isBeaconTabSelected = value;
                if (isBeaconTabSelected)
                {
                    isHistogramSelected = false;
                    isUsblTabSelected = false;
                    isSlantRangeTabSelected = false;
                    isBeaconHistogramSelected = false;
                }
                RemakeTimeSeries();
                NotifyOfPropertyChange(() => IsBeaconTabSelected);
            }
        }

        /// <summary>
        /// The null assignment runs at once. The dispatched call then assigns the result of
        /// GetSlantRangeHistogram, which does not check the tab flag, so the histogram is
        /// recomputed either way.
        /// </summary>
        public void UpdateSlantRangeHistogram()
        {
            if (!isSlantRangeTabSelected)
                SlantRangeHistogram = null;

            Application.Current.Dispatcher.InvokeWithoutBlocking(() => { SlantRangeHistogram = GetSlantRangeHistogram(); });
        }

        /// <summary>
        /// Snapshots the list with ToArray so the Any and Where passes below run over one fixed
        /// set. Returns null when there are no epochs, no used epochs, or any exception from the
        /// build. Only used epochs feed the histogram, with 20 passed as the second constructor
        /// argument.
        /// </summary>
        public Histogram GetSlantRangeHistogram()
        {
            try
            {
                var ePs = epochs.ToArray();
                if (!ePs.Any())
                    return null;

                return (ePs.Any(s => s.IsUsed)) ? new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.RangeResidual.DistanceValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "Slant Range Residual" } : null;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Runs its whole body through the dispatcher so all three histogram properties are
        /// assigned together. When the beacon histogram flag is off they are nulled, but the branch
        /// that follows reassigns them anyway: the easting and northing pair when BeaconXandY
        /// holds, otherwise the elevation histogram alone.
        /// </summary>
        public void UpdateBeaconHistograms()
        {
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                if (!isBeaconHistogramSelected)
                {
                    BeaconXHistogram = null;
                    BeaconYHistogram = null;
                    BeaconZHistogram = null;
                }

                if (BeaconXandY)
                {
                    BeaconXHistogram = GetBeaconXHistogram();
                    BeaconYHistogram = GetBeaconYHistogram();
                    BeaconZHistogram = null;
                }
                else
                {
                    BeaconXHistogram = null;
                    BeaconYHistogram = null;
                    BeaconZHistogram = GetBeaconZHistogram();
                }
            });
        }

        /// <summary>
        /// Projects each used epoch's 2D beacon position and takes its easting. Returns null when
        /// there are no epochs, none are used, or the projection or histogram build fails.
        /// </summary>
        public Histogram GetBeaconXHistogram()
        {
            var ePs = epochs.ToArray();
            if (!ePs.Any())
                return null;

            try
            {
                return (ePs.Any(s => s.IsUsed)) ? new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "Beacon Easting" } : null;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Same as the easting histogram but for northing. Here the try covers only the build,
        /// after the used check.
        /// </summary>
        public Histogram GetBeaconYHistogram()
        {
            var ePs = epochs.ToArray();
            if (!ePs.Any())
                return null;

            if (ePs.Any(s => s.IsUsed))
            {
                try
                {
                    return new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "Beacon Northing" };
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Uses each used epoch's stored beacon elevation directly, with no projection step.
        /// </summary>
        public Histogram GetBeaconZHistogram()
        {
            var ePs = epochs.ToArray();
            if (!ePs.Any())
                return null;

            if (ePs.Any(s => s.IsUsed))
            {
                try
                {
                    return new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.BeaconElevation.ElevationValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "Beacon Depth" };
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Nulls the histogram at once when the flag is off. The dispatched GetUsblHistogram also
        /// returns null in that case, so the final value matches the flag.
        /// </summary>
        public void UpdateUsblHistogram()
        {
            if (!isUsblHistogramSelected)
                UsblHistogram = null;

            Application.Current.Dispatcher.InvokeWithoutBlocking(() => { UsblHistogram = GetUsblHistogram(); });
        }

        /// <summary>
        /// Always plots UsblResidual for the chosen axis, whatever UsblTimeSeriesValueOption is. An
        /// axis value other than X, Y or Z falls through to null, as does any build failure. The
        /// used check repeated inside each branch always passes after the one above it.
        /// </summary>
        public Histogram GetUsblHistogram()
        {

            if (!isUsblHistogramSelected)
            {
                return null;
            }

            var ePs = epochs.ToArray();
            if (!ePs.Any(s => s.IsUsed))
                return null;

            try
            {
                if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.X)
                {
                    return ePs.Any(s => s.IsUsed) ? new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.UsblResidual.X.DistanceValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "X Obs Residual" } : null;
                }
                else if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.Y)
                {
                    return ePs.Any(s => s.IsUsed) ? new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.UsblResidual.Y.DistanceValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "Y Obs Residual" } : null;
                }
                else if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.Z)
                {
                    return ePs.Any(s => s.IsUsed) ? new Histogram(ePs.Where(s => s.IsUsed).Select(s => s.UsblResidual.Z.DistanceValue), 20) { NormalBrush = Brushes.Green, ChartTitle = "Z Obs Residual" } : null;
                }
            }
            catch (Exception) { return null; }

            return null;
        }

       
        /// <summary>
        /// Raised by any of the five charts when it reports an edit. Every chart is built over the
        /// same wrappers, so each one is told to Update and redraw from their current state. Charts
        /// that are null are skipped, and the USBL chart is updated both first and last.
        /// </summary>
        private void OnUpdated(object sender, EventArgs e)
        {
            if (usblTimeSeriesViewModel != null)
            {
                usblTimeSeriesViewModel.Update();
            }
            if (beaconXTimeSeriesViewModel != null)
            {
                beaconXTimeSeriesViewModel.Update();
            }
            if (beaconYTimeSeriesViewModel != null)
            {
                beaconYTimeSeriesViewModel.Update();
            }
            if (beaconZTimeSeriesViewModel != null)
            {
                beaconZTimeSeriesViewModel.Update();
            }
            if (slantRangeTimeSeriesViewModel != null)
            {
                slantRangeTimeSeriesViewModel.Update();
            }
            if (usblTimeSeriesViewModel != null)
            {
                usblTimeSeriesViewModel.Update();
            }
        }


        #endregion

        #region Charts

        /// <summary>
        /// Builds the observation list and statistics where it is called, then assigns the new
        /// chart through Dispatcher.BeginInvoke, so the property is set later on the UI thread.
        /// With the tab off or no used epochs the chart is dropped at once. Any exception leaves
        /// the previous chart in place.
        /// </summary>
        public void UpdateSlantRangeTimeSeries()
        {
            try
            {
                var transparent = Brushes.Transparent;
                transparent.Freeze();

                var ePs = epochs.ToArray();
                var sEs = UsblEpochs.ToArray();
                // The used check on the model list ensures that Average below is never given an
                // empty sequence.
                if (!isSlantRangeTabSelected || !ePs.Any(s => s.IsUsed))
                {
                    SlantRangeTimeSeriesViewModel = null;
                    return;
                }

                // Selector, title and axis title are chosen by the current mode through static
                // helpers on StationDataViewModel, so a mode change must rebuild the chart to pick
                // up the new selector.
                Func<UsblEpochViewModel, double> slantRangeDataSelector = StationDataViewModel.GetSlantRangeDataSelector(slantRangeTimeSeriesValueOption);
                string chartTitle = StationDataViewModel.GetSlantRangeChartTitle(slantRangeTimeSeriesValueOption, ChartLabel);
                string yAxisTitle = StationDataViewModel.GetSlantRangeYAxisTitle(slantRangeTimeSeriesValueOption);

                var allItems = new List<EditableChartObservation>();
                // Every wrapper is added, used or not. The IsUsed predicate is passed along with
                // each one, and each point takes its station's colour and name.
                allItems.AddRange(sEs.Select(s => new EditableChartObservation<UsblEpochViewModel>(
                        slantRangeDataSelector,
                        s,
                        t => t.IsUsed,
                        s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                // Mean slant range of the used epochs; for example, 120.0, 120.2 and 120.4 give
                // 120.2. In observation mode every band is pinned to this value and hidden.
                var average = ePs.Where(s => s.IsUsed).Select(s => s.SlantRange.DistanceValue).Average();
                if (slantRangeTimeSeriesValueOption == TimeSeriesValueOption.ObservedValue)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SlantRangeTimeSeriesViewModel = new DataEditingTimeSeriesViewModel(allItems, chartTitle, yAxisTitle)
                        {
                            LineThickness = 0,
                            ShowAverage = false,
                            ShowNinetyFive = false,
                            ShowStdDev = false,
                            StdDevHigh = average,
                            StdDevLow = average,
                            NinetyFiveHigh = average,
                            NinetyFiveLow = average,
                            Average = average
                        };
                    }));
                }
                else
                {
                    // Residual mode centres the lines on zero and places bands at plus and minus
                    // sigma and 1.96 sigma; a sigma of 0.05 gives 95% limits of plus and minus
                    // 0.098. The average tooltip still reports the mean slant range from above,
                    // while the line is drawn at 0.
                    var sigmaResiduals = ePs.Where(s => s.IsUsed).Select(s => s.RangeResidual.DistanceValue).StandardDeviation();
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SlantRangeTimeSeriesViewModel = new DataEditingTimeSeriesViewModel(allItems, chartTitle, yAxisTitle)
                        {
                            LineThickness = 0,
                            StdDev = sigmaResiduals,
                            StdDevHigh = sigmaResiduals,
                            StdDevLow = -sigmaResiduals,
                            NinetyFiveHigh = sigmaResiduals * 1.96,
                            NinetyFiveLow = -sigmaResiduals * 1.96,
                            Average = 0.0,
                            ShowAverage = true,
                            ShowNinetyFive = true,
                            ShowStdDev = true,
                            AverageToolTip = $"Average: {average:F3} {Common.Units.Length.DistanceUnit.Symbol}, represented by chart 0",
                            StdDevToolTip = $"Standard Deviation: {sigmaResiduals:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                            NinetyFiveToolTip = $"95% Error: {sigmaResiduals * 1.96:F3} {Common.Units.Length.DistanceUnit.Symbol}"
                        };
                    }));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike the slant-range chart, these properties are set on the calling thread. The tab
        /// flag and the used check gate all three beacon charts. Past that, the X flag builds or
        /// clears the easting and northing charts together, and the Z flag does the same for the
        /// elevation chart.
        /// </summary>
        public void UpdateBeaconTimeSeries()
        {
            var ePs = epochs.ToArray();
            var sEs = UsblEpochs.ToArray();
            if (!isBeaconTabSelected || !ePs.Any(s => s.IsUsed))
            {
                BeaconXTimeSeriesViewModel = null;
                BeaconYTimeSeriesViewModel = null;
                BeaconZTimeSeriesViewModel = null;
                return;
            }

            try
            {
                var beaconXDataSelector = StationDataViewModel.GetBeaconDataSelector(CoordinateTimeSeriesOption.X);
                var beaconXChartTitle = StationDataViewModel.GetBeaconChartTitle(CoordinateTimeSeriesOption.X, ChartLabel);
                var beaconXYAxisTitle = StationDataViewModel.GetBeaconYAxisTitle(CoordinateTimeSeriesOption.X);

                var beaconYDataSelector = StationDataViewModel.GetBeaconDataSelector(CoordinateTimeSeriesOption.Y);
                var beaconYChartTitle = StationDataViewModel.GetBeaconChartTitle(CoordinateTimeSeriesOption.Y, ChartLabel);
                var beaconYYAxisTitle = StationDataViewModel.GetBeaconYAxisTitle(CoordinateTimeSeriesOption.Y);

                var beaconZDataSelector = StationDataViewModel.GetBeaconDataSelector(CoordinateTimeSeriesOption.Z);
                var beaconZChartTitle = StationDataViewModel.GetBeaconChartTitle(CoordinateTimeSeriesOption.Z, ChartLabel);
                var beaconZYAxisTitle = StationDataViewModel.GetBeaconYAxisTitle(CoordinateTimeSeriesOption.Z);

                if (showXBeaconTimeSeries && ePs.Any())
                {
                    // Reference easting and northing, drawn as the extra yellow line. They come
                    // from the calibration's computed beacon position when it is valid, otherwise
                    // from the beacon's configured starting position, and both are projected to
                    // 2D.
                    var boxinEastingM = cal.SelectedBeaconComputedGeo3D.IsValid ? cal.SelectedBeaconComputedGeo3D.ToProjected2D().Easting.Projected2DValue : cal.SelectedBeacon.Config.StartingBeaconGeo2D.ToProjected2D().Easting.Projected2DValue;
                    var avgEasting = ePs.Where(s => s.IsUsed).Select(s => s.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue).Average();
                    var boxinNorthingM = cal.SelectedBeaconComputedGeo3D.IsValid ? cal.SelectedBeaconComputedGeo3D.ToProjected2D().Northing.Projected2DValue : cal.SelectedBeacon.Config.StartingBeaconGeo2D.ToProjected2D().Northing.Projected2DValue;
                    var avgNorthing = ePs.Where(s => s.IsUsed).Select(s => s.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue).Average();
                    var sigmaEasting = 0.0;
                    var sigmaNorthing = 0.0;
                    sigmaEasting = ePs.Where(s => s.IsUsed).Select(t => t.BeaconGeo2D.ToProjected2D().Easting.Projected2DValue).StandardDeviation();
                    sigmaNorthing = ePs.Where(s => s.IsUsed).Select(t => t.BeaconGeo2D.ToProjected2D().Northing.Projected2DValue).StandardDeviation();

                    // Band limits around the mean. The high and low values are the mean plus or
                    // minus one sigma, and the StdDev-named high and low values are the mean plus
                    // or minus sigma times ConfidenceLevels.K_1D_95; the chart receives the latter
                    // as its 95% limits. For a mean easting of 500000.00 and a sigma of 0.10, the
                    // one-sigma band runs from 499999.90 to 500000.10.
                    var ninetyFiveEasting = sigmaEasting * ConfidenceLevels.K_1D_95;
                    var ninetyFiveNorthing = sigmaNorthing * ConfidenceLevels.K_1D_95;
                    var highEasting = avgEasting + sigmaEasting;
                    var highStdDevEasting = avgEasting + ninetyFiveEasting;
                    var lowEasting = avgEasting + -sigmaEasting;
                    var lowStdDevEasting = avgEasting + -ninetyFiveEasting;
                    var highNorthing = avgNorthing + sigmaNorthing;
                    var highStdDevNorthing = avgNorthing + ninetyFiveNorthing;
                    var lowNorthing = avgNorthing + -sigmaNorthing;
                    var lowStdDevNorthing = avgNorthing + -ninetyFiveNorthing;

                    var eastingSeriesData = new List<EditableChartObservation>();
                    eastingSeriesData.AddRange(sEs.Select(s => new EditableChartObservation<UsblEpochViewModel>(
                        beaconXDataSelector,
                        s,
                        t => t.IsUsed,
                        s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                    BeaconXTimeSeriesViewModel = new DataEditingTimeSeriesViewModel(eastingSeriesData, beaconXChartTitle, beaconXYAxisTitle)
                    {
                        ShowAverage = true,
                        ShowStdDev = true,
                        ShowNinetyFive = true,
                        Average = avgEasting,
                        StdDev = sigmaEasting,
                        StdDevHigh = highEasting,
                        StdDevLow = lowEasting,
                        NinetyFiveHigh = highStdDevEasting,
                        NinetyFiveLow = lowStdDevEasting,
                        ShowAdditionalValue = true,
                        AdditionalValue = boxinEastingM,
                        AdditionalValueTitle = "Entered or Boxin Easting",
                        AdditionalValueBrush = new SolidColorBrush(Colors.Yellow).GetAsFrozen() as SolidColorBrush,
                        AverageToolTip = $"Average: {avgEasting:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                        StdDevToolTip = $"Standard Deviation: {sigmaEasting:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                        NinetyFiveToolTip = $"95% Error: {ninetyFiveEasting:F3} {Common.Units.Length.DistanceUnit.Symbol}"

                    };
                    // The northing chart is built under the same X flag as easting, so the Y flag
                    // has no separate effect here.
                    var northingSeriesData = new List<EditableChartObservation>();
                    northingSeriesData.AddRange(sEs.Select(s => new EditableChartObservation<UsblEpochViewModel>(
                        beaconYDataSelector,
                        s,
                        t => t.IsUsed,
                        s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                    BeaconYTimeSeriesViewModel = new DataEditingTimeSeriesViewModel(northingSeriesData, beaconYChartTitle, beaconYYAxisTitle)
                    {
                        ShowAverage = true,
                        ShowStdDev = true,
                        ShowNinetyFive = true,
                        Average = avgNorthing,
                        StdDev = sigmaNorthing,
                        StdDevHigh = highNorthing,
                        StdDevLow = lowNorthing,
                        NinetyFiveHigh = highStdDevNorthing,
                        NinetyFiveLow = lowStdDevNorthing,
                        ShowAdditionalValue = true,
                        AdditionalValue = boxinNorthingM,
                        AdditionalValueTitle = "Entered or Boxin Northing",
                        AdditionalValueBrush = new SolidColorBrush(Colors.Yellow).GetAsFrozen() as SolidColorBrush,
                        AverageToolTip = $"Average: {avgNorthing:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                        StdDevToolTip = $"Standard Deviation: {sigmaNorthing:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                        NinetyFiveToolTip = $"95% Error: {ninetyFiveNorthing:F3} {Common.Units.Length.DistanceUnit.Symbol}"

                    };
                }
                else
                {
                    BeaconXTimeSeriesViewModel = null;
                    BeaconYTimeSeriesViewModel = null;
                }

                // Also requires a selected beacon, because its reference elevation is read below.
                // Without one, the elevation chart is cleared.
                if (showZBeaconTimeSeries && ePs.Any() && cal.SelectedBeacon != null)
                {
                    var seriesData = new List<EditableChartObservation>();
                    seriesData.AddRange(sEs.Select(s => new EditableChartObservation<UsblEpochViewModel>(
                        beaconZDataSelector,
                        s,
                        t => t.IsUsed,
                        s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                    // Reference elevation comes from ComputedBeaconElevation when
                    // IsBoxinCalculated is set, otherwise from the configured starting elevation.
                    // twoSigmaElevation is sigma times K_1D_95, and it sets the outer band as in
                    // the easting chart.
                    var boxinElevation = cal.SelectedBeacon.IsBoxinCalculated ? cal.SelectedBeacon.ComputedBeaconElevation.ElevationValue : cal.SelectedBeacon.Config.StartingBeaconElevation.ElevationValue;
                    var avgElevation = ePs.Where(s => s.IsUsed).Select(s => s.BeaconElevation.ElevationValue).Average();
                    var sigmaElevation = 0.0;
                    sigmaElevation = ePs.Where(s => s.IsUsed).Select(t => t.BeaconElevation.ElevationValue).StandardDeviation();
                    var twoSigmaElevation = sigmaElevation * ConfidenceLevels.K_1D_95;
                    var highElevation = avgElevation + sigmaElevation;
                    var highStdDevElevation = avgElevation + twoSigmaElevation;
                    var lowElevation = avgElevation + -sigmaElevation;
                    var lowStdDevElevation = avgElevation + -twoSigmaElevation;

                    BeaconZTimeSeriesViewModel = new DataEditingTimeSeriesViewModel(seriesData, beaconZChartTitle, beaconZYAxisTitle)
                    {                        
                        ShowAverage = true,
                        ShowStdDev = true,
                        ShowNinetyFive = true,
                        Average = avgElevation,
                        StdDev = sigmaElevation,
                        StdDevHigh = highElevation,
                        StdDevLow = lowElevation,
                        NinetyFiveHigh = highStdDevElevation,
                        NinetyFiveLow = lowStdDevElevation,
                        ShowAdditionalValue = true,
                        AdditionalValue = boxinElevation,
                        AdditionalValueTitle = "Entered or Boxin Elevation",
                        AdditionalValueBrush = new SolidColorBrush(Colors.Yellow).GetAsFrozen() as SolidColorBrush,
                        AverageToolTip = $"Average: {avgElevation:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                        StdDevToolTip = $"Standard Deviation: {sigmaElevation:F3} {Common.Units.Length.DistanceUnit.Symbol}",
                        NinetyFiveToolTip = $"95% Error: {twoSigmaElevation:F3} {Common.Units.Length.DistanceUnit.Symbol}"
                    };
                }
                else
                {
                    BeaconZTimeSeriesViewModel = null;
                }                                
            }
            catch (Exception)
            {
                // A failure anywhere clears all three charts, so none is left over from a
                // half-finished rebuild.
                BeaconZTimeSeriesViewModel = null;
                BeaconXTimeSeriesViewModel = null;
                BeaconYTimeSeriesViewModel = null;
            }
        }

        /// <summary>
        /// The tab flag is checked first, so a hidden tab always drops the chart. With the tab on
        /// but no used epochs, the method returns without touching the existing chart.
        /// </summary>
        public void UpdateUsblTimeSeries()
        {
            if (!isUsblTabSelected)
            {
                UsblTimeSeriesViewModel = null;
                return;
            }

            try
            {
                var ePs = epochs.ToArray();
                var sEs = UsblEpochs.ToArray();
                if (!ePs.Any(s => s.IsUsed))
                    return;

                Func<UsblEpochViewModel, double> usblDataSelector = StationDataViewModel.GetUsblDataSelector(usblTimeSeriesValueOption, usblTimeSeriesCoordinateOption);
                string usblChartTitle = StationDataViewModel.GetUsblChartTitle(usblTimeSeriesValueOption, usblTimeSeriesCoordinateOption, ChartLabel);
                string usblYAxisTitle = StationDataViewModel.GetUsblYAxisTitle(usblTimeSeriesValueOption, usblTimeSeriesCoordinateOption);

                var seriesData = new List<EditableChartObservation>();
                seriesData.AddRange(sEs.Select(s => new EditableChartObservation<UsblEpochViewModel>(
                        usblDataSelector,
                        s,
                        t => t.IsUsed,
                        s.TimeStamp,
                        s.Station.Color,
                        s.Station.Name)));

                // In residual mode the average stays 0 and only sigma is taken from the chosen
                // residual axis. In observation mode both come from the observation relative to
                // the hydrophone. An axis other than X, Y or Z leaves both at 0, collapsing every
                // band onto zero.
                var sigma = 0.0;
                var average = 0.0;
                if (usblTimeSeriesValueOption == TimeSeriesValueOption.Residual)
                {
                    if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.X)
                    {
                        sigma = ePs.Where(s => s.IsUsed).Select(t => t.UsblResidual.X.DistanceValue).StandardDeviation();
                    }
                    else if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.Y)
                    {
                        sigma = ePs.Where(s => s.IsUsed).Select(t => t.UsblResidual.Y.DistanceValue).StandardDeviation();
                    }
                    else if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.Z)
                    {
                        sigma = ePs.Where(s => s.IsUsed).Select(t => t.UsblResidual.Z.DistanceValue).StandardDeviation();
                    }
                }
                else
                {
                    if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.X)
                    {
                        average = ePs.Where(s => s.IsUsed).Select(t => t.UsblObservationRelativeToHydrophone.X.DistanceValue).Average();
                        sigma = ePs.Where(s => s.IsUsed).Select(t => t.UsblObservationRelativeToHydrophone.X.DistanceValue).StandardDeviation();
                    }
                    else if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.Y)
                    {
                        average = ePs.Where(s => s.IsUsed).Select(t => t.UsblObservationRelativeToHydrophone.Y.DistanceValue).Average();
                        sigma = ePs.Where(s => s.IsUsed).Select(t => t.UsblObservationRelativeToHydrophone.Y.DistanceValue).StandardDeviation();
                    }
                    else if (usblTimeSeriesCoordinateOption == CoordinateTimeSeriesOption.Z)
                    {
                        average = ePs.Where(s => s.IsUsed).Select(t => t.UsblObservationRelativeToHydrophone.Z.DistanceValue).Average();
                        sigma = ePs.Where(s => s.IsUsed).Select(t => t.UsblObservationRelativeToHydrophone.Z.DistanceValue).StandardDeviation();
                    }
                }
                // Bands work as in the beacon charts: one sigma, and sigma times K_1D_95, around
                // the average. For observed X values of 2.0, 2.2 and 2.4 the average is 2.2, but
                // the bands are hidden in that mode.
                var twoSigma = sigma * ConfidenceLevels.K_1D_95;
                var high = average + sigma;
                var highStdDev = average + twoSigma;
                var low = average + -sigma;
                var lowStdDev = average + -twoSigma;

                // The statistic lines are shown only in residual mode, and no tooltips are set for
                // this chart.
                UsblTimeSeriesViewModel = new DataEditingTimeSeriesViewModel(seriesData, usblChartTitle, usblYAxisTitle)
                {
                    ShowAverage = usblTimeSeriesValueOption == TimeSeriesValueOption.Residual,
                    ShowStdDev = usblTimeSeriesValueOption == TimeSeriesValueOption.Residual,
                    ShowNinetyFive = usblTimeSeriesValueOption == TimeSeriesValueOption.Residual,
                    Average = average,
                    StdDev = sigma,
                    StdDevHigh = high,
                    StdDevLow = low,
                    NinetyFiveHigh = highStdDev,
                    NinetyFiveLow = lowStdDev
                };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends the models and their wrappers together on the UI thread, keeping both lists in
        /// the same order and length. The caller's list grows too, because epochs is that list. All
        /// charts and histograms are then rebuilt in full.
        /// </summary>
        public void AddData(IEnumerable<UsblEpoch> newEpochs)
        {
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                epochs.AddRange(newEpochs);
                UsblEpochs.AddRange(newEpochs.Select(s => new UsblEpochViewModel(s)));
            });
            // The append has run by now, so the count and the rebuilds below include the new
            // epochs.
            NotifyOfPropertyChange("Count");
            RemakeTimeSeries();
            RemakeHistograms();
        }

        #endregion

        #region Data Methods

        /// <summary>
        /// Runs when the calibration reports that loading is complete. Every wrapper is replaced
        /// from the model list, so change state held in the old wrappers is dropped.
        /// </summary>
        private void OnDataLoadingComplete(object sender, EventArgs e)
        {
            RevertChanges();
        }

        /// <summary>
        /// A null rejected flag counts as not rejected, so the epoch is marked used.
        /// </summary>
        private void SetRejected(UsblEpochViewModel obs, bool? rejected)
        {
            if (rejected ?? false)
            {
                obs.IsUsed = false;
            }
            else
            {
                obs.IsUsed = true;
            }
        }

        /// <summary>
        /// Rebuilds the three charts in a fixed order. Each one checks its own tab flag, so every
        /// chart whose flag is off ends up null.
        /// </summary>
        public void RemakeTimeSeries()
        {
            UpdateSlantRangeTimeSeries();
            UpdateBeaconTimeSeries();
            UpdateUsblTimeSeries();
        }

        /// <summary>
        /// Rebuilds all histograms. Each Update method decides from the flags and the axis options
        /// what to assign.
        /// </summary>
        public void RemakeHistograms()
        {
            UpdateBeaconHistograms();
            UpdateSlantRangeHistogram();
            UpdateUsblHistogram();
        }

        #endregion

        #region Commands

        #region Private Commands

        /// <summary>
        /// The command is created on first read and reused. Its CanExecute check re-reads the
        /// selection each time it is queried.
        /// </summary>
        RelayCommand usblRangeEpochPropertiesCommand;
        public System.Windows.Input.ICommand UsblRangeEpochPropertiesCommand
        {
            get
            {
                if (usblRangeEpochPropertiesCommand == null)
                    usblRangeEpochPropertiesCommand = new RelayCommand(param => UsblRangeEpochProperties(), param => CanUsblRangeEpochProperties());
                return usblRangeEpochPropertiesCommand;
            }
        }

        /// <summary>
        /// Passes the selected wrappers and the calibration's station list to the edit dialog with
        /// OK, Cancel and Apply, then raises Updated once the dialog call returns.
        /// </summary>
        private void UsblRangeEpochProperties()
        {
            DialogHelper.ShowDialog(new EditUsblRangePropertiesViewModel(SelectedEpochs, cal.StationDataList, DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply));
            NotifyUpdated();
        }

        public bool CanUsblRangeEpochProperties()
        {
            return SelectedEpochs != null && SelectedEpochs.Any();
        }

        #endregion

        #endregion

        #region AsyncSaveableScreen

        /// <summary>
        /// True as soon as any one wrapper reports changes; an empty list gives false.
        /// </summary>
        public override bool HasChanges()
        {
            foreach (var obs in UsblEpochs)
            {
                if (obs.HasChanges())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Commits each changed wrapper before taking its UsblEpoch, then passes just those epochs
        /// to the calibration in one call. The call is made even when the list is empty.
        /// </summary>
        public async override Task SaveChangesAsync()
        {
            var newEpochs = new List<UsblEpoch>();
            foreach (var obs in UsblEpochs)
            {
                if (obs.HasChanges())
                {
                    obs.SaveChanges();
                    newEpochs.Add(obs.UsblEpoch);
                }
            }

            await cal.SaveEpochChangesAsync(newEpochs);
        }

        /// <summary>
        /// Left empty; saving goes through SaveChangesAsync.
        /// </summary>
        public override void SaveChanges()
        {
        }

        /// <summary>
        /// The wrapper list is emptied and refilled on the UI thread before the charts are rebuilt,
        /// so the rebuilds see the new wrappers. The model list itself is not changed.
        /// </summary>
        public override void RevertChanges()
        {
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                UsblEpochs.Clear();
                foreach (var obs in epochs)
                {
                    UsblEpochs.Add(new UsblEpochViewModel(obs));
                }
            });

            RemakeTimeSeries();
            RemakeHistograms();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only by UsblRangeEpochProperties, after its dialog call returns. Chart edits
        /// handled in OnUpdated do not raise it.
        /// </summary>
        public event EventHandler<EventArgs> Updated;

        private void NotifyUpdated()
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
