/*
 * Drives the screen for a horizontal velocity sensor calibration by wrapping one DvlCalibration
 * model, which it both configures and reads back. SetupCalc passes the gross misalignment to the
 * model, rebuilds the observation list and plots residuals for every point. Accept and Reject flip
 * IsUsed on the selected observations. Calculate solves the model, plots only the used points and
 * copies the fitted values and the per-iteration history into bindable properties. The five
 * residual charts each chain a collection, a TimeSeriesData and a chart view model, and are
 * refreshed by clearing and refilling their collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.DataArchive.VelocityHorizontalCalibration.Models;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels
{
    public class DvlCalibrationViewModel: Screen
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced. Each command writes
        /// GrossMisalignment into it and reads its observations, fitted values and iteration
        /// results.
        /// </summary>
        private DvlCalibration calibration;

        public DvlCalibrationViewModel(DvlCalibration calibration)
            : base()
        {
            DisplayName = "Dvl Calibration";
            this.calibration = calibration;
            // Starts empty, so CanCalculate stays false until SetupCalc has filled this list.
            DvlPositionObservations = new ObservableCollection<DvlPositionObservation>();
            IterationResults = new ObservableCollection<DvlIterationResultViewModel>();
            // The same collection instance is wrapped by the TimeSeriesData, which the chart view
            // model is built on. Charts therefore update only through Clear and Add on this field;
            // assigning a new collection would leave the chart showing the old one. The same holds
            // for the four chains below.
            TotalResidualTimeSeriesCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            TotalResidualTimeSeriesData = new TimeSeriesData {SeriesData = TotalResidualTimeSeriesCollection};
            TotalResidualTimeSeriesDataViewModel = new TimeSeriesDataViewModel(TotalResidualTimeSeriesData);

            EastingResidualTimeSeriesCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            EastingResidualTimeSeriesData = new TimeSeriesData {SeriesData = EastingResidualTimeSeriesCollection };
            EastingResidualTimeSeriesDataViewModel = new TimeSeriesDataViewModel(EastingResidualTimeSeriesData);

            NorthingResidualTimeSeriesCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            NorthingResidualTimeSeriesData = new TimeSeriesData { SeriesData = NorthingResidualTimeSeriesCollection };
            NorthingResidualTimeSeriesDataViewModel = new TimeSeriesDataViewModel(NorthingResidualTimeSeriesData);

            AlongTrackResidualTimeSeriesCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            AlongTrackResidualTimeSeriesData = new TimeSeriesData { SeriesData = AlongTrackResidualTimeSeriesCollection };
            AlongTrackResidualTimeSeriesDataViewModel = new TimeSeriesDataViewModel(AlongTrackResidualTimeSeriesData);
            CrossTrackResidualTimeSeriesCollection = new AddRangeObservableCollection<TimeSeriesItem>();
            CrossTrackResidualTimeSeriesData = new TimeSeriesData { SeriesData = CrossTrackResidualTimeSeriesCollection };
            CrossTrackResidualTimeSeriesDataViewModel = new TimeSeriesDataViewModel(CrossTrackResidualTimeSeriesData);

            // Zero degrees is the starting value that SetupCalc and Calculate copy into the model
            // until the user changes it.
            GrossMisalignment = Angle.FromDegrees(0);
        }


        /// <summary>
        /// Refilled only by SetupResiduals, after the callers clear it. Items are the model's own
        /// observation objects, so setting IsUsed through Accept or Reject changes what the model
        /// sees.
        /// </summary>
        public ObservableCollection<DvlPositionObservation> DvlPositionObservations { get; set; }
        /// <summary>
        /// Null means nothing is selected, and both Accept and Reject are then disabled. SetupCalc
        /// sets it back to null.
        /// </summary>
        public IEnumerable<DvlPositionObservation> SelectedObservations { get; set; }
        /// <summary>
        /// Kept as a field so SetupResiduals and AddItemToTimeSeries can clear and append to the
        /// exact instance the total residual chart displays.
        /// </summary>
        private AddRangeObservableCollection<TimeSeriesItem> TotalResidualTimeSeriesCollection;
        /// <summary>
        /// Holds the average line value for the total residual chart; StdDev is not assigned on it
        /// in this class.
        /// </summary>
        private TimeSeriesData TotalResidualTimeSeriesData { get; set; }
        private AddRangeObservableCollection<TimeSeriesItem> EastingResidualTimeSeriesCollection;
        private TimeSeriesData EastingResidualTimeSeriesData { get; set; }
        private AddRangeObservableCollection<TimeSeriesItem> NorthingResidualTimeSeriesCollection;
        private TimeSeriesData NorthingResidualTimeSeriesData { get; set; }
        private AddRangeObservableCollection<TimeSeriesItem> AlongTrackResidualTimeSeriesCollection;
        private TimeSeriesData AlongTrackResidualTimeSeriesData { get; set; }
        private AddRangeObservableCollection<TimeSeriesItem> CrossTrackResidualTimeSeriesCollection;
        private TimeSeriesData CrossTrackResidualTimeSeriesData { get; set; }
        public TimeSeriesDataViewModel TotalResidualTimeSeriesDataViewModel { get; set; }
        public TimeSeriesDataViewModel EastingResidualTimeSeriesDataViewModel { get; set; }
        public TimeSeriesDataViewModel NorthingResidualTimeSeriesDataViewModel { get; set; }
        public TimeSeriesDataViewModel AlongTrackResidualTimeSeriesDataViewModel { get; set; }
        public TimeSeriesDataViewModel CrossTrackResidualTimeSeriesDataViewModel { get; set; }

        /// <summary>
        /// Count of iterations of the last Calculate, taken from the model's iteration results.
        /// </summary>
        private int iterations;

        public int Iterations
        {
            get { return iterations; }
            set
            {
                iterations = value;
                NotifyOfPropertyChange("Iterations");
            }
        }

        /// <summary>
        /// Copied into the model before both setup and calculation, so an edit takes effect only on
        /// the next of those commands.
        /// </summary>
        private Angle grossMisalignment;

        public Angle GrossMisalignment
        {
            get { return grossMisalignment; }
            set
            {
                grossMisalignment = value;
                NotifyOfPropertyChange("GrossMisalignment");
            }
        }
        
        private Length rms;

        public Length Rms
        {
            get { return rms; }
            set
            {
                rms = value;
                NotifyOfPropertyChange("Rms");
            }
        }


        /// <summary>
        /// NaN after a setup, and the model's solved value after Calculate.
        /// </summary>
        private double scaleFactor;

        public double ScaleFactor
        {
            get { return scaleFactor; }
            set
            {
                scaleFactor = value;
                NotifyOfPropertyChange("ScaleFactor");
            }
        }
        private Angle alpha;

        public Angle Alpha
        {
            // Normalize runs on every read, so bindings see the normalized form even though the
            // field keeps the angle exactly as it was assigned.
            get { return alpha.Normalize(); }
            set
            {
                alpha = value;
                NotifyOfPropertyChange("Alpha");
            }
        }
        private Length x0;

        public Length X0
        {
            get { return x0; }
            set
            {
                x0 = value;
                NotifyOfPropertyChange("X0");
            }
        }
        private Length y0;

        public Length Y0
        {
            get { return y0; }
            set
            {
                y0 = value;
                NotifyOfPropertyChange("Y0");
            }
        }

        public ObservableCollection<DvlIterationResultViewModel> IterationResults { get; set; }

        #region AcceptDataCommand

        private RelayCommand acceptDataCommand;

        /// <summary>
        /// Accepts the selected data points
        /// </summary>
        public ICommand AcceptDataCommand
        {
            get
            {
                // Built lazily and cached, so each read returns the same RelayCommand, whose
                // enabled state comes from CanAcceptData.
                return acceptDataCommand ?? (acceptDataCommand = new RelayCommand(
                                            param => this.AcceptData(),
                                            param => this.CanAcceptData()
                                            ));
            }
        }

        /// <summary>
        /// Only the IsUsed flags change here. The averages, standard deviations and plotted points
        /// stay as they are until SetupResiduals runs again through SetupCalc or Calculate.
        /// </summary>
        private void AcceptData()
        {
            foreach (var selectedObservation in SelectedObservations)
            {
                selectedObservation.IsUsed = true;
            }
        }

        /// <summary>
        /// Condition for Accept Data Command
        /// </summary>
        /// <returns>TRUE - Enabled; FALSE - Disabled</returns>
        public bool CanAcceptData()
        {
            // Enabled when at least one selected observation is not yet used. For example,
            // selecting three observations that are all used disables Accept and leaves Reject
            // enabled.
            if (SelectedObservations != null)
                return SelectedObservations.Any(s => s.IsUsed == false);
            return false;
        }

        #endregion

        #region RejectDataCommand

        private RelayCommand rejectDataCommand;

        /// <summary>
        /// Rejects the selected data points
        /// </summary>
        public ICommand RejectDataCommand
        {
            get
            {
                // Cached the same way as the accept command, with CanRejectData as its condition.
                return rejectDataCommand ?? (rejectDataCommand = new RelayCommand(
                                            param => this.RejectData(),
                                            param => this.CanRejectData()
                                            ));
            }
        }

        private void RejectData()
        {
            // The mirror of AcceptData: rejected points drop out of the statistics and out of the
            // plot after the next Calculate, but they stay in the list so they can be accepted
            // again.
            foreach (var selectedObservation in SelectedObservations)
            {
                selectedObservation.IsUsed = false;
            }
        }

        /// <summary>
        /// Condition for Reject Data Command
        /// </summary>
        /// <returns>TRUE - Enabled; FALSE - Disabled</returns>
        public bool CanRejectData()
        {
            // Enabled when any selected observation is still used, so selecting only rejected
            // points disables it.
            if (SelectedObservations != null)
                return SelectedObservations.Any(s => s.IsUsed);
            return false;
        }

        #endregion

        #region SetupCalcCommand

        private RelayCommand setupCalcCommand;

        /// <summary>
        /// Sets up the calculation and shows the residuals of all data points
        /// </summary>
        public ICommand SetupCalcCommand
        {
            get
            {
                return setupCalcCommand ?? (setupCalcCommand = new RelayCommand(
                                            param => this.SetupCalc(),
                                            param => this.CanSetupCalc()
                                            ));
            }
        }

        private void SetupCalc()
        {
            // Has to come before SetupCalculation so the model builds its setup with the
            // misalignment currently on screen.
            calibration.GrossMisalignment = GrossMisalignment;
            calibration.SetupCalculation();
            // SetupResiduals only appends, so without this clear the list would hold each
            // observation twice.
            DvlPositionObservations.Clear();
            // The setup builds new observations, so a kept selection of the old ones is dropped.
            SelectedObservations = null;
            SetupResiduals();
        }
        /// <summary>
        /// Condition for Setup Calc Command
        /// </summary>
        /// <returns>TRUE - Enabled; FALSE - Disabled</returns>
        public bool CanSetupCalc()
        {
            // Always enabled, because a setup needs no prior state.
            return true;
        }

        /// <summary>
        /// With allData true every observation is plotted, and with false only the used ones are.
        /// In both cases the averages and deviations are taken from used observations only. The
        /// fitted values are reset to invalid or NaN, so after a plain setup none are shown;
        /// Calculate assigns them only after this call.
        /// </summary>
        private void SetupResiduals(bool allData = true)
        {
            IterationResults.Clear();
            Rms = Length.Invalid;
            ScaleFactor = double.NaN;
            Alpha = Angle.Invalid;
            X0 = Length.Invalid;
            Y0 = Length.Invalid;
            // Clearing all five collections first means each chart shows exactly one point per
            // plotted observation after the loop below.
            TotalResidualTimeSeriesCollection.Clear();
            EastingResidualTimeSeriesCollection.Clear();
            NorthingResidualTimeSeriesCollection.Clear();
            AlongTrackResidualTimeSeriesCollection.Clear();
            CrossTrackResidualTimeSeriesCollection.Clear();
            // Only observations marked as used feed the averages and standard deviations. If none
            // are used, the averages and standard deviations are set to NaN. Each value is rounded
            // to 4 decimals, the same
            // rounding AddItemToTimeSeries applies, so the average lines match the plotted points
            // (for example, 0.12345 becomes 0.1235 both in the chart and in the mean).
            var totalRes = calibration.DvlPositionObservations.Where(s => s.IsUsed).Select(s => Math.Round(s.TotalResidual.DistanceValue, 4)).ToList();
            var resEast = calibration.DvlPositionObservations.Where(s => s.IsUsed).Select(s => Math.Round(s.ResidualE.DistanceValue, 4)).ToList();
            var resNorth = calibration.DvlPositionObservations.Where(s => s.IsUsed).Select(s => Math.Round(s.ResidualN.DistanceValue, 4)).ToList();
            var resAlongTrack = calibration.DvlPositionObservations.Where(s => s.IsUsed).Select(s => Math.Round(s.AlongTrackResidual.DistanceValue, 4)).ToList();
            var resCrossTrack = calibration.DvlPositionObservations.Where(s => s.IsUsed).Select(s => Math.Round(s.CrossTrackResidual.DistanceValue,4)).ToList();
            // An empty list would make Average throw, so NaN is used instead, for example when
            // every observation has been rejected.
            double averageNorthing = resNorth.Count > 0 ? resNorth.Average() : double.NaN;
            double averageEasting = resEast.Count > 0 ? resEast.Average() : double.NaN;
            double averageAlongTrack = resAlongTrack.Count > 0 ? resAlongTrack.Average() : double.NaN;
            double averageCrossTrack = resCrossTrack.Count > 0 ? resCrossTrack.Average() : double.NaN;
            double averageTotal = totalRes.Count > 0 ? totalRes.Average() : double.NaN;
            // Guarded the same way as the averages, falling back to NaN when no observation is
            // used.
            double stdevNorthing = resNorth.Count > 0 ? resNorth.StandardDeviation() : double.NaN;
            double stdevEasting = resEast.Count > 0 ? resEast.StandardDeviation() : double.NaN;
            double stdevAlongTrack = resAlongTrack.Count > 0 ? resAlongTrack.StandardDeviation() : double.NaN;
            double stdevCrossTrack = resCrossTrack.Count > 0 ? resCrossTrack.StandardDeviation() : double.NaN;

            // Every observation goes into the list whether used or not, so rejected rows stay
            // visible. Only the plotting depends on allData.
            foreach (var dvlPositionObservation in calibration.DvlPositionObservations)
            {
                DvlPositionObservations.Add(dvlPositionObservation);
                if(allData || dvlPositionObservation.IsUsed)
                    AddItemToTimeSeries(dvlPositionObservation);
            }

            // The total residual chart shows its average line only; the deviation lines and the
            // ShowNinetyFive setting are configured on the four component charts.
            TotalResidualTimeSeriesData.Average = averageTotal;
            TotalResidualTimeSeriesDataViewModel.ShowAverage = true;
            TotalResidualTimeSeriesDataViewModel.ShowStdDev = false;

            // The component charts show the average, the deviation and the ninety-five option, all
            // from the used-only statistics computed above.
            EastingResidualTimeSeriesData.Average = averageEasting;
            EastingResidualTimeSeriesData.StdDev = stdevEasting;
            EastingResidualTimeSeriesDataViewModel.ShowAverage = true;
            EastingResidualTimeSeriesDataViewModel.ShowStdDev = true;
            EastingResidualTimeSeriesDataViewModel.ShowNinetyFive = true;

            NorthingResidualTimeSeriesData.Average = averageNorthing;
            NorthingResidualTimeSeriesData.StdDev = stdevNorthing;
            NorthingResidualTimeSeriesDataViewModel.ShowAverage = true;
            NorthingResidualTimeSeriesDataViewModel.ShowStdDev = true;
            NorthingResidualTimeSeriesDataViewModel.ShowNinetyFive = true;

            AlongTrackResidualTimeSeriesData.Average = averageAlongTrack;
            AlongTrackResidualTimeSeriesData.StdDev = stdevAlongTrack;
            AlongTrackResidualTimeSeriesDataViewModel.ShowAverage = true;
            AlongTrackResidualTimeSeriesDataViewModel.ShowStdDev = true;
            AlongTrackResidualTimeSeriesDataViewModel.ShowNinetyFive = true;

            CrossTrackResidualTimeSeriesData.Average = averageCrossTrack;
            CrossTrackResidualTimeSeriesData.StdDev = stdevCrossTrack;
            CrossTrackResidualTimeSeriesDataViewModel.ShowAverage = true;
            CrossTrackResidualTimeSeriesDataViewModel.ShowStdDev = true;
            CrossTrackResidualTimeSeriesDataViewModel.ShowNinetyFive = true;
        }

        /// <summary>
        /// Appends one point per chart, each stamped with the observation's UtcTime and rounded to
        /// 4 decimals. Points follow the order of the model's observation list; no sorting by time
        /// happens here.
        /// </summary>
        private void AddItemToTimeSeries(DvlPositionObservation d)
        {
            TotalResidualTimeSeriesCollection.Add(new TimeSeriesItem
            {
                TimeStamp = d.UtcTime,
                Value = Math.Round(d.TotalResidual.DistanceValue, 4)
            });
            EastingResidualTimeSeriesCollection.Add(new TimeSeriesItem
            {
                TimeStamp = d.UtcTime,
                Value = Math.Round(d.ResidualE.DistanceValue, 4)
            });
            NorthingResidualTimeSeriesCollection.Add(new TimeSeriesItem
            {
                TimeStamp = d.UtcTime,
                Value = Math.Round(d.ResidualN.DistanceValue, 4)
            });
            AlongTrackResidualTimeSeriesCollection.Add(new TimeSeriesItem
            {
                TimeStamp = d.UtcTime,
                Value = Math.Round(d.AlongTrackResidual.DistanceValue, 4)
            });
            CrossTrackResidualTimeSeriesCollection.Add(new TimeSeriesItem
            {
                TimeStamp = d.UtcTime,
                Value = Math.Round(d.CrossTrackResidual.DistanceValue, 4)
            });
        }

        #endregion

        #region CalculateCommand

        private RelayCommand calculateCommand;

        /// <summary>
        /// Calculates the calibration from the used data points
        /// </summary>
        public ICommand CalculateCommand
        {
            get
            {
                // Cached like the other commands; CanCalculate decides whether it is enabled.
                return calculateCommand ?? (calculateCommand = new RelayCommand(
                                            param => this.Calculate(),
                                            param => this.CanCalculate()
                                            ));
            }
        }

        /// <summary>
        /// The order matters. The model is solved first, then SetupResiduals(false) rebuilds the
        /// list and charts and resets every fitted value to invalid, and only after that are the
        /// solved values copied. Copying before SetupResiduals would have them wiped.
        /// </summary>
        private void Calculate()
        {
            // IterationResults is emptied before the model runs; SetupResiduals clears it again,
            // and it is refilled from the model below.
            IterationResults.Clear();
            calibration.GrossMisalignment = GrossMisalignment;
            calibration.Calculate();
            DvlPositionObservations.Clear();
            // Passing false plots only observations still marked used, so rejected points vanish
            // from the charts while staying in the list.
            SetupResiduals(false);
            ScaleFactor = calibration.ScaleFactor;
            Alpha = calibration.Alpha;
            X0 = calibration.X0;
            Y0 = calibration.Y0;
            Rms = calibration.RootMeanSquare;
            // Each model iteration becomes its own row view model, in the order the model yields
            // them.
            foreach (var iterationResult in calibration.IterationResults)
            {
                IterationResults.Add(new DvlIterationResultViewModel(iterationResult));
            }
            // Count() enumerates the model's iteration results a second time, giving the number of
            // rows just added.
            Iterations = calibration.IterationResults.Count();
        }

        /// <summary>
        /// Condition for Calculate Command
        /// </summary>
        /// <returns>TRUE - Enabled; FALSE - Disabled</returns>
        public bool CanCalculate()
        {
            // True only once SetupCalc or a previous Calculate has filled the list. It does not
            // check whether any observation is marked used.
            return DvlPositionObservations.Count() > 0;
        }

        #endregion

        #region ReportCommand

        private RelayCommand reportCommand;

        public ICommand ReportCommand
        {
            get
            {
                // Cached like the other commands; CanReport always returns true, so it is always
                // enabled.
                return reportCommand ?? (reportCommand = new RelayCommand(
                                            param => this.Report(),
                                            param => this.CanReport()
                                            ));
            }
        }

        private void Report()
        {
        }
        /// <summary>
        /// Condition for Report Command
        /// </summary>
        /// <returns>TRUE - Enabled; FALSE - Disabled</returns>
        public bool CanReport()
        {
            return true;
        }

        #endregion
    }

    /// <summary>
    /// A read-only snapshot of one iteration: the constructor copies every value out of a
    /// DvlIterationResult, and no reference to that result is kept, so later changes to the model
    /// do not show here.
    /// </summary>
    public class DvlIterationResultViewModel : BindableObject
    {
        public DvlIterationResultViewModel(DvlIterationResult result)
        {
            Iteration = result.Iteration;
            X0 = result.X0;
            Y0 = result.Y0;
            ScaleFactor = result.ScaleFactor;
            Alpha = result.Alpha;
            X0Shift = result.X0Shift;
            Y0Shift = result.Y0Shift;
            ScaleFactorShift = result.ScaleFactorShift;
            AlphaShift = result.AlphaShift;
            SigmaX0 = result.SigmaX0;
            SigmaY0 = result.SigmaY0;
            SigmaScaleFactor = result.SigmaScaleFactor;
            SigmaAlpha = result.SigmaAlpha;
            UnitVariance = result.UnitVariance;
            RootMeanSquare = result.RootMeanSquare;
        }
        private int iteration;

        /// <summary>
        /// Set only in the constructor and, unlike the other properties, raises no change
        /// notification.
        /// </summary>
        public int Iteration
        {
            get { return iteration; }
            set
            {
                iteration = value;
            }
        }
        private Length x0;

        public Length X0
        {
            get { return x0; }
            set
            {
                x0 = value;
                RaisePropertyChanged("X0");
            }
        }
        private Length y0;

        public Length Y0
        {
            get { return y0; }
            set
            {
                y0 = value;
                RaisePropertyChanged("Y0");
            }
        }

        private double scaleFactor;

        public double ScaleFactor
        {
            get { return scaleFactor; }
            set
            {
                scaleFactor = value;
                RaisePropertyChanged("ScaleFactor");
            }
        }
        private Angle alpha;

        public Angle Alpha
        {
            get { return alpha; }
            set
            {
                alpha = value;
                RaisePropertyChanged("Alpha");
            }
        }
        private Length x0Shift;

        /// <summary>
        /// The change in X0 during this iteration, as reported by the model, next to the resulting
        /// X0 above.
        /// </summary>
        public Length X0Shift
        {
            get { return x0Shift; }
            set
            {
                x0Shift = value;
                RaisePropertyChanged("X0Shift");
            }
        }
        private Length y0Shift;

        public Length Y0Shift
        {
            get { return y0Shift; }
            set
            {
                y0Shift = value;
                RaisePropertyChanged("Y0Shift");
            }
        }

        private double scaleFactorShift;

        public double ScaleFactorShift
        {
            get { return scaleFactorShift; }
            set
            {
                scaleFactorShift = value;
                RaisePropertyChanged("ScaleFactorShift");
            }
        }
        private Angle alphaShift;

        public Angle AlphaShift
        {
            get { return alphaShift; }
            set
            {
                alphaShift = value;
                RaisePropertyChanged("AlphaShift");
            }
        }

        private Length sigmaX0;

        /// <summary>
        /// Copied unchanged from the model's result for this iteration; no value is derived in this
        /// class.
        /// </summary>
        public Length SigmaX0
        {
            get { return sigmaX0; }
            set
            {
                sigmaX0 = value;
                RaisePropertyChanged("SigmaX0");
            }
        }
        private Length sigmaY0;

        public Length SigmaY0
        {
            get { return sigmaY0; }
            set
            {
                sigmaY0 = value;
                RaisePropertyChanged("SigmaY0");
            }
        }

        private double sigmaScaleFactor;

        public double SigmaScaleFactor
        {
            get { return sigmaScaleFactor; }
            set
            {
                sigmaScaleFactor = value;
                RaisePropertyChanged("SigmaScaleFactor");
            }
        }
        private Angle sigmaAlpha;

        public Angle SigmaAlpha
        {
            get { return sigmaAlpha; }
            set
            {
                sigmaAlpha = value;
                RaisePropertyChanged("SigmaAlpha");
            }
        }
        private double unitVariance;

        /// <summary>
        /// Taken as is from the iteration result, in the same way as the RMS value below.
        /// </summary>
        public double UnitVariance
        {
            get { return unitVariance; }
            set
            {
                unitVariance = value;
                RaisePropertyChanged("UnitVariance");
            }
        }
        private Length rootMeanSquare;

        public Length RootMeanSquare
        {
            get { return rootMeanSquare; }
            set
            {
                rootMeanSquare = value;
                RaisePropertyChanged("RootMeanSquare");
            }
        }
    }
}
