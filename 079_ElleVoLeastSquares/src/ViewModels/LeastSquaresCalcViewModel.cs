/*
 * Screen that presents one LSQCalculation. Its stations and observations are copied into
 * observable collections when it is built, and its summary statistics are exposed as display
 * strings. A chart of one per-observation statistic is built into TimeSeriesViewModel. Choosing a
 * data input or an option only raises notifications; the chart is rebuilt when
 * UpdateTimeSeriesCommand runs UpdateTimeSeries, which replaces TimeSeriesViewModel. The
 * constructor builds the first chart.
 */
using Caliburn.Micro;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.LeastSquares.Algorithms;
using ElleVo.LeastSquares.Models;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace ElleVo.LeastSquares.ViewModels
{
    public class LeastSquaresCalcViewModel : Screen
    {
        private LSQCalculation calculation;
        private CalcStation selectedCalcStation;
        private RangeObs selectedRangeObservation;
        private CoordinateObs selectedCoordinateObservation;
        private BearingObs selectedBearingObservations;
        private DataEditingTimeSeriesViewModel timeSeriesViewModel;
        private TimeSeriesDataInput timeSeriesDataInput;
        private TimeSeriesOption timeSeriesOption;
        private RelayCommand updateTimeSeriesCommand;

        public LeastSquaresCalcViewModel(LSQCalculation calculation)
        {
            this.calculation = calculation;

            RangeObservations = new AddRangeObservableCollection<RangeObs>();
            CoordinateObservations = new AddRangeObservableCollection<CoordinateObs>();
            BearingObservations = new AddRangeObservableCollection<BearingObs>();
            CalcStations = new AddRangeObservableCollection<CalcStation>();
            EpochStations = new AddRangeObservableCollection<RovingStation>();

            // The collections are filled once here, so later additions to the calculation's own
            // lists do not show up.
            CalcStations.AddRange(calculation.PrimaryStations);
            EpochStations.AddRange(calculation.RovingStations);

            // Primary observations are added before roving ones, so within each type the primary
            // ones come first in the chart.
            RangeObservations.AddRange(calculation.PrimaryObservations.OfType<RangeObs>());
            RangeObservations.AddRange(calculation.RovingObservations.OfType<RangeObs>());
            CoordinateObservations.AddRange(calculation.PrimaryObservations.OfType<CoordinateObs>());
            CoordinateObservations.AddRange(calculation.RovingObservations.OfType<CoordinateObs>());
            BearingObservations.AddRange(calculation.PrimaryObservations.OfType<BearingObs>());
            BearingObservations.AddRange(calculation.RovingObservations.OfType<BearingObs>());

            // Both choices are set before the first UpdateTimeSeries, so the initial chart shows
            // standardized residuals of ranges.
            TimeSeriesDataInput = ViewModels.TimeSeriesDataInput.Ranges;
            TimeSeriesOption = ViewModels.TimeSeriesOption.StandardizedResidual;
            UpdateTimeSeries();
        }

        public AddRangeObservableCollection<CalcStation> CalcStations { get; private set; }

        public AddRangeObservableCollection<RovingStation> EpochStations { get; private set; }

        public CalcStation SelectedCalcStation
        {
            get => selectedCalcStation;
            set
            {
                selectedCalcStation = value;
                NotifyOfPropertyChange(nameof(SelectedCalcStation));
            }
        }

        public AddRangeObservableCollection<RangeObs> RangeObservations { get; private set; }

        public AddRangeObservableCollection<CoordinateObs> CoordinateObservations { get; private set; }

        public AddRangeObservableCollection<BearingObs> BearingObservations { get; private set; }

        public RangeObs SelectedRangeObservation
        {
            get => selectedRangeObservation;
            set
            {
                selectedRangeObservation = value;
                NotifyOfPropertyChange(nameof(SelectedRangeObservation));
            }
        }

        public CoordinateObs SelectedCoordinateObservation
        {
            get => selectedCoordinateObservation;
            set
            {
                selectedCoordinateObservation = value;
                NotifyOfPropertyChange(nameof(SelectedCoordinateObservation));
            }
        }

        public BearingObs SelectedBearingObservations
        {
            get => selectedBearingObservations;
            set
            {
                selectedBearingObservations = value;
                NotifyOfPropertyChange(nameof(SelectedBearingObservations));
            }
        }

        public DataEditingTimeSeriesViewModel TimeSeriesViewModel
        {
            get => timeSeriesViewModel;
            set
            {
                timeSeriesViewModel = value;
                NotifyOfPropertyChange(nameof(TimeSeriesViewModel));
            }
        }

        /// <summary>
        /// A fresh sequence of five value and label pairs is produced on each read.
        /// </summary>
        public IEnumerable<Tuple<TimeSeriesDataInput, string>> AvailableTimeSeriesDataInput
        {
            get
            {
                yield return Tuple.Create(ViewModels.TimeSeriesDataInput.Bearings, "Bearings");
                yield return Tuple.Create(ViewModels.TimeSeriesDataInput.Ranges, "Ranges");
                yield return Tuple.Create(ViewModels.TimeSeriesDataInput.Coordinates, "Coordinate Observations");
                yield return Tuple.Create(ViewModels.TimeSeriesDataInput.AllObs, "All Observations");
                yield return Tuple.Create(ViewModels.TimeSeriesDataInput.CalculationStatistics, "Calculation Statistics");
            }
        }

        public TimeSeriesDataInput TimeSeriesDataInput
        {
            get => timeSeriesDataInput;
            set
            {
                timeSeriesDataInput = value;
                NotifyOfPropertyChange(nameof(TimeSeriesDataInput));
                // The option list depends on this value, so its binding is told to reread it. The
                // current TimeSeriesOption is not reset here, and the chart is not rebuilt.
                NotifyOfPropertyChange(nameof(AvailableTimeSeriesOption));
            }
        }

        public IEnumerable<Tuple<TimeSeriesOption, string>> AvailableTimeSeriesOption
        {
            get
            {
                // If the Ranges, Bearings or Coordinates flag is set, the four per-observation
                // statistics are offered. Otherwise CalculationStatistics offers only the
                // quadratic form, and any other input offers an empty list.
                if (TimeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.Ranges)
                    || TimeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.Bearings)
                    || TimeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.Coordinates))
                {
                    yield return Tuple.Create(ViewModels.TimeSeriesOption.StandardizedResidual, "Standardized Residual (W)");
                    yield return Tuple.Create(ViewModels.TimeSeriesOption.Residual, "Residual");
                    yield return Tuple.Create(ViewModels.TimeSeriesOption.MDB, "Marginally Detectable Blunder");
                    yield return Tuple.Create(ViewModels.TimeSeriesOption.Redundancy, "Redundancy Number");
                }
                else if (TimeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.CalculationStatistics))
                {
                    yield return Tuple.Create(ViewModels.TimeSeriesOption.QuadraticForm, "Quadratic Form of Residuals");
                }
            }
        }

        public TimeSeriesOption TimeSeriesOption
        {
            get => timeSeriesOption;
            set
            {
                timeSeriesOption = value;
                NotifyOfPropertyChange(nameof(TimeSeriesOption));
            }
        }

        public int Unknowns => calculation.Unknowns;

        public int Observations => calculation.NumberOfObservations;

        public int Redundancy => calculation.Redundancy;

        public int TotalIterations => calculation.TotalIterations;

        /// <summary>
        /// The statistics are formatted with three decimals; e.g. 0.05 becomes "0.050".
        /// </summary>
        public string GlobalSignificanceLevel => calculation.GlobalSignificanceLevel.ToString("0.000");

        public string NonCentralityParameter => calculation.NonCentralityParameter.ToString("0.000");

        public string ProbabilityFalseDetection => calculation.ProbabilityFalseDetection.ToString("0.000");

        public string APosterioriVariance => calculation.APosterioriVariance.ToString("0.000");

        public string GlobalTestStatus => calculation.GlobalTestStatus ? "PASS" : "FAIL";

        public string CalculationStatusDescription
        {
            get
            {
                // CalcStatus is a nullable bool: true gives "Calculated", false gives "Failed",
                // and null gives "Not Calculated".
                if (calculation.CalcStatus.HasValue)
                {
                    return calculation.CalcStatus.Value ? "Calculated" : "Failed";
                }

                return "Not Calculated";
            }
        }

        private void UpdateTimeSeries()
        {
            var points = new List<EditableChartObservation>();

            // Only these four options gather points. Any other option, such as QuadraticForm,
            // leaves points empty, so the chart is built with no data.
            if (timeSeriesOption == ViewModels.TimeSeriesOption.StandardizedResidual
                || timeSeriesOption == ViewModels.TimeSeriesOption.Residual
                || timeSeriesOption == ViewModels.TimeSeriesOption.Redundancy
                || timeSeriesOption == ViewModels.TimeSeriesOption.MDB)
            {
                Func<CalcObs, double> selector = null;

                switch (timeSeriesOption)
                {
                    case ViewModels.TimeSeriesOption.StandardizedResidual:
                        selector = (c) => c.W;
                        break;
                    case ViewModels.TimeSeriesOption.Residual:
                        selector = (c) => c.ResidualDouble;
                        break;
                    case ViewModels.TimeSeriesOption.StandardDeviation:
                        selector = (c) => c.SigmaInputDouble;
                        break;
                    case ViewModels.TimeSeriesOption.MDB:
                        selector = (c) => c.MDB;
                        break;
                    case ViewModels.TimeSeriesOption.Redundancy:
                        selector = (c) => c.RedundancyNumber;
                        break;
                    default:
                        break;
                }

                // These checks are independent, so an input with several flags joins ranges, then
                // bearings, then coordinates into one series.
                if (timeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.Ranges))
                {
                    points.AddRange(GetChartItems(RangeObservations, selector));
                }

                if (timeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.Bearings))
                {
                    points.AddRange(GetChartItems(BearingObservations, selector));
                }

                if (timeSeriesDataInput.HasFlag(ViewModels.TimeSeriesDataInput.Coordinates))
                {
                    points.AddRange(GetChartItems(CoordinateObservations, selector));
                }
            }

            // Indexes are numbered across the joined list; e.g. 3 ranges and 2 bearings give
            // ranges 0–2 and bearings 3–4.
            for (int i = 0; i < points.Count; i++)
            {
                points[i].Index = i;
            }

            // The title comes from the two enum names, e.g. "StandardizedResidual from Ranges".
            // Assigning through the property raises the notification that makes the view pick up
            // the new chart.
            TimeSeriesViewModel = new DataEditingTimeSeriesViewModel(points, $"{timeSeriesOption} from {timeSeriesDataInput}", timeSeriesDataInput.ToString());
        }

        private IEnumerable<EditableChartObservation> GetChartItems(IEnumerable<CalcObs> observations, Func<CalcObs, double> dataSelector)
        {
            // Each observation is wrapped with the value selector, the observation itself, a
            // delegate that reads Used, red and its tooltip; the other arguments are null. Select
            // is lazy, so the items are created when the caller's AddRange enumerates them.
            return observations.Select(obs => new EditableChartObservation<CalcObs>(
                dataSelector,
                obs,
                o => o.Used,
                null,
                Colors.Red,
                GetToolTip(obs),
                null,
                null));
        }

        private static string GetToolTip(CalcObs obs)
        {
            // Only range observations get tooltip text; all other types get an empty string.
            if (obs is RangeObs rangeObs)
            {
                return GetRangeToolTip(rangeObs);
            }

            return string.Empty;
        }

        private static string GetRangeToolTip(RangeObs obs)
        {
            // This gives, e.g., "A to B: " followed by the observation's distance string.
            return $"{obs.FromName} to {obs.ToName}: {obs.Observation.ToDistanceString()}";
        }

        public ICommand UpdateTimeSeriesCommand
        {
            get
            {
                // The command is created on the first read and reused after that. Its can-execute
                // check always returns true, so it is always enabled.
                if (updateTimeSeriesCommand == null)
                {
                    updateTimeSeriesCommand = new RelayCommand(param => UpdateTimeSeries(), param => CanUpdateTimeSeries());
                }

                return updateTimeSeriesCommand;
            }
        }

        public bool CanUpdateTimeSeries()
        {
            return true;
        }
    }
}
