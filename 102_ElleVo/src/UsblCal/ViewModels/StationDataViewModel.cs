/*
 * Lets the user edit one station's name, colour and used flag on a working copy of its
 * configuration, so nothing reaches the model until a save and a cancel can simply reload the
 * copy. When built with ranges, it owns an EpochRangesViewModel whose activation follows this
 * screen, and new epochs raised by the model are forwarded to it while the screen is active.
 * HasChanges combines a comparison of the copy with the model's config and the child's own answer,
 * and SaveChangesAsync writes to the model, to the calibration's config list, to the child and to
 * the calibration file, in that order. The static helpers turn chart option enums into per-epoch
 * value selectors, chart titles and axis labels.
 */
namespace ElleVo.UsblCal.ViewModels
{
    using System;
    using System.Linq;
    using Caliburn.Micro;
    using static ElleVo.Common.Units.Length;
    using ElleVo.Framework;
    using ElleVo.UsblCal.Models;
    using Media = System.Windows.Media;

    /// <summary>
    /// StationDataViewModel
    /// </summary>
    public class StationDataViewModel : AsyncSaveableScreen
    {
        /// <summary>
        /// Working copy of Model.Config that Name, Color and IsUsed read and write; RevertChanges
        /// replaces it with a fresh copy and SaveChangesAsync pushes it out.
        /// </summary>
        private StationDataConfig localConfig;
        private readonly UsblCalibration cal;
        /// <summary>
        /// Frozen brush rebuilt by the Color setter each time the colour changes.
        /// </summary>
        private Media.Brush brush;
        /// <summary>
        /// Stays null unless the constructor is called with containsRanges true, so every use
        /// checks it for null first.
        /// </summary>
        private EpochRangesViewModel epochRangesViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="StationDataViewModel"/> class.
        /// </summary>
        /// <param name="stationData">The station data.</param>
        /// <param name="cal">The cal.</param>
        /// <param name="containsRanges">if set to <c>true</c> [contains ranges].</param>
        public StationDataViewModel(StationData stationData, UsblCalibration cal, bool containsRanges = false)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            Model = stationData;
            this.cal = cal;
            // Edits go to this new instance, so the model's config is left alone until a save.
            localConfig = new StationDataConfig(stationData.Config);
            // These go through the setters, which write into localConfig; setting Color also
            // builds the Brush.
            Color = stationData.Color;
            Name = stationData.Name;
            if (containsRanges)
            {
                // The child gets a ToList snapshot of the station's epochs and is labelled with
                // the station name; DeactivateWith and ActivateWith then make Caliburn activate
                // and deactivate it together with this screen.
                EpochRangesViewModel = new EpochRangesViewModel(stationData.EpochsThisStation.ToList(), cal, DialogButtons.None)
                {
                    ChartLabel = Name
                };
                ((IDeactivate)EpochRangesViewModel).DeactivateWith(this);
                ((IActivate)EpochRangesViewModel).ActivateWith(this);
            }

            // Replaces localConfig with a fresh copy of Model.Config, so the Name and Color
            // assigned above are overwritten by the model's config; it then rebuilds the brush and
            // refreshes all bindings.
            RevertChanges();
        }

        /// <summary>
        /// Called when initializing.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            // Reloading on each activation means a screen reopened after a cancel shows the
            // model's saved config, not the discarded edits.
            RevertChanges();
            // Paired with the removal in OnDeactivate, so the model stops calling this instance
            // once it is deactivated.
            Model.NewData += OnNewData;
        }

        private void OnUpdated(object sender, EventArgs e)
        {
            // An empty property name signals that every property on this object changed.
            NotifyOfPropertyChange(string.Empty);
        }

        /// <summary>
        /// Called when deactivating.
        /// </summary>
        /// <param name="close">Inidicates whether this instance will be closed.</param>
        protected override void OnDeactivate(bool close)
        {
            Model.NewData -= OnNewData;
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Forwards only epochs the child does not already hold: Except drops each model epoch that
        /// matches a UsblEpoch in the child's list. Example: the model has A, B, C and the child
        /// holds A and B, so AddData receives only C. Nothing happens when there is no child.
        /// </summary>
        private void OnNewData(object sender, System.EventArgs e)
        {
            if (EpochRangesViewModel != null)
            {
                EpochRangesViewModel.AddData(Model.EpochsThisStation.Except(EpochRangesViewModel.UsblEpochs.Select(s => s.UsblEpoch)));
            }
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public StationData Model { get; }

        /// <summary>
        /// Gets the station data start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime? StartTime
        {
            get
            {
                // Prefers the earliest timestamp among the child's epochs; with no child, or an
                // empty child, it falls back to the model's start time, and returns null when that
                // is unset too.
                if (EpochRangesViewModel != null && EpochRangesViewModel.UsblEpochs.Any())
                {
                    return EpochRangesViewModel.UsblEpochs.Select(s => s.TimeStamp).Min();
                }
                else if (Model.StartTime != null)
                {
                    // SpecifyKind only labels the value as UTC; the clock time is not converted.
                    return DateTime.SpecifyKind(Model.StartTime.Value, DateTimeKind.Utc);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the station data end time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public DateTime? EndTime
        {
            get
            {
                // Mirrors StartTime with the latest child timestamp; the fallback branch is chosen
                // by checking Model.StartTime and then reads Model.EndTime.Value.
                if (EpochRangesViewModel != null && EpochRangesViewModel.UsblEpochs.Any())
                {
                    return EpochRangesViewModel.UsblEpochs.Select(s => s.TimeStamp).Max();
                }
                else if (Model.StartTime != null)
                {
                    return DateTime.SpecifyKind(Model.EndTime.Value, DateTimeKind.Utc);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the name of the config.
        /// </summary>
        /// <value>The name of the config.</value>
        public string Name
        {
            get
            {
                return localConfig.Name;
            }

            set
            {
                // Changes only the working copy; HasChanges will report true until a save or a
                // revert.
                localConfig.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the color of the config.
        /// </summary>
        /// <value>The color of the config.</value>
        public Media.Color Color
        {
            get
            {
                return localConfig.Color;
            }

            set
            {
                localConfig.Color = value;
                // A new brush is made for each colour; Freeze makes it immutable, so WPF can share
                // it across threads without tracking changes to it.
                var brush = new Media.SolidColorBrush(value);
                brush.Freeze();
                // Going through the Brush setter raises its change notification, so bindings to
                // Brush update along with Color.
                Brush = brush;
                NotifyOfPropertyChange(nameof(Color));
            }
        }

        /// <summary>
        /// Gets or sets the brush of the config color.
        /// </summary>
        /// <value>The brush of the config color.</value>
        public Media.Brush Brush
        {
            get
            {
                return brush;
            }

            set
            {
                brush = value;
                NotifyOfPropertyChange(nameof(Brush));
            }
        }

        /// <summary>
        /// Gets or sets the epoch ranges view model.
        /// </summary>
        /// <value>The epoch ranges view model.</value>
        public EpochRangesViewModel EpochRangesViewModel
        {
            get
            {
                return epochRangesViewModel;
            }

            set
            {
                epochRangesViewModel = value;
                NotifyOfPropertyChange(nameof(EpochRangesViewModel));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [used in
        /// computations].
        /// </summary>
        /// <value><c>true</c> if [used in computations]; otherwise, <c>false</c>.</value>
        public bool IsUsed
        {
            get { return localConfig.IsUsed; }
            set
            {
                // Stored in the working copy like Name and Color, and so counted by HasChanges.
                localConfig.IsUsed = value;
                NotifyOfPropertyChange(nameof(IsUsed));
            }
        }

        /// <summary>
        /// Indicates whether this instance has changes.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance has changes; otherwise, <c>false</c>.
        /// </returns>
        public override bool HasChanges()
        {
            // Uses StationDataConfig.Equals between the copy and the model's config; any
            // difference there is enough, and the child is asked only when the configs match.
            if (!localConfig.Equals(Model.Config))
            {
                return true;
            }

            // The child's edits count too, so a screen whose own fields are unchanged still
            // reports changes when its ranges were edited.
            if (EpochRangesViewModel != null && EpochRangesViewModel.HasChanges())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
            // Throws away every unsaved edit by copying the model's config again.
            localConfig = new StationDataConfig(Model.Config);
            // Assigning the reverted colour through the setter rebuilds Brush to match it.
            Color = localConfig.Color;
            // Caliburn's Refresh raises change notifications for all properties, so Name, IsUsed
            // and the time properties rebind too.
            Refresh();
        }

        /// <summary>
        /// Picks the per-epoch value a slant range chart plots. Example: Residual returns a
        /// delegate that reads c.RangeResidual.DistanceValue. Any enum value other than the three
        /// handled throws NotImplementedException.
        /// </summary>
        public static Func<UsblEpochViewModel, double> GetSlantRangeDataSelector(TimeSeriesValueOption option)
        {
            switch (option)
            {
                case TimeSeriesValueOption.ObservedValue:
                    return (UsblEpochViewModel c) => c.SlantRange.DistanceValue;
                case TimeSeriesValueOption.Residual:
                    return (UsblEpochViewModel c) => c.RangeResidual.DistanceValue;
                case TimeSeriesValueOption.StandardizedResidual:
                    return (UsblEpochViewModel c) => c.RangeStandardizedResidual;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the chart title from the option and the station name; for example, ObservedValue
        /// with name "S1" gives "Station S1 Slant Ranges".
        /// </summary>
        public static string GetSlantRangeChartTitle(TimeSeriesValueOption option, string name)
        {
            switch (option)
            {
                case TimeSeriesValueOption.ObservedValue:
                    return $"Station {name} Slant Ranges";
                case TimeSeriesValueOption.Residual:
                    return $"Station {name} Slant Range Residuals";
                case TimeSeriesValueOption.StandardizedResidual:
                    return $"Station {name} Slant Range Standardized Residuals";
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// The distance unit symbol comes from the statically imported Length class and is read at
        /// each call; the standardized residual label has no unit.
        /// </summary>
        public static string GetSlantRangeYAxisTitle(TimeSeriesValueOption option)
        {
            switch (option)
            {
                case TimeSeriesValueOption.ObservedValue:
                    return $"Slant Range ({DistanceUnit.Symbol})";
                case TimeSeriesValueOption.Residual:
                    return $"Slant Range Residual ({DistanceUnit.Symbol})";
                case TimeSeriesValueOption.StandardizedResidual:
                    return $"Standardized Residual - W (Unitless)";
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// X and Y read the beacon's projected easting and northing, while Z reads its elevation,
        /// so Z uses a different unit in GetBeaconYAxisTitle.
        /// </summary>
        public static Func<UsblEpochViewModel, double> GetBeaconDataSelector(CoordinateTimeSeriesOption coordOption)
        {
            switch (coordOption)
            {
                case CoordinateTimeSeriesOption.X:
                    return (UsblEpochViewModel c) => c.BeaconProjected2D.Easting.Projected2DValue;
                case CoordinateTimeSeriesOption.Y:
                    return (UsblEpochViewModel c) => c.BeaconProjected2D.Northing.Projected2DValue;
                case CoordinateTimeSeriesOption.Z:
                    return (UsblEpochViewModel c) => c.BeaconElevation.ElevationValue;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Unlike the slant range title, this one has no "Station" prefix; for example, Y with name
        /// "S1" gives "S1 Beacon Northing".
        /// </summary>
        public static string GetBeaconChartTitle(CoordinateTimeSeriesOption coordOption, string name)
        {
            switch (coordOption)
            {
                case CoordinateTimeSeriesOption.X:
                    return $"{name} Beacon Easting";
                case CoordinateTimeSeriesOption.Y:
                    return $"{name} Beacon Northing";
                case CoordinateTimeSeriesOption.Z:
                    return $"{name} Beacon Elevation";
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Easting and northing use the projected 2D unit symbol and elevation uses the elevation
        /// unit symbol.
        /// </summary>
        public static string GetBeaconYAxisTitle(CoordinateTimeSeriesOption coordOption)
        {
            switch (coordOption)
            {
                case CoordinateTimeSeriesOption.X:
                    return $"Beacon Easting ({Projected2DUnit.Symbol})";
                case CoordinateTimeSeriesOption.Y:
                    return $"Beacon Northing ({Projected2DUnit.Symbol})";
                case CoordinateTimeSeriesOption.Z:
                    return $"Beacon Elevation ({ElevationUnit.Symbol})";
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Two-level lookup: the outer switch chooses observed value, residual or standardized
        /// residual, and the inner one chooses the axis. Example: (Residual, Y) returns a delegate
        /// that reads c.UsblResidual.Y.DistanceValue. An unmatched inner value breaks out and
        /// reaches the throw.
        /// </summary>
        public static Func<UsblEpochViewModel, double> GetUsblDataSelector(TimeSeriesValueOption option, CoordinateTimeSeriesOption coordOption)
        {
            switch (option)
            {
                case TimeSeriesValueOption.ObservedValue:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return (UsblEpochViewModel c) => c.UsblObservationRelativeToHydrophone.X.DistanceValue;
                        case CoordinateTimeSeriesOption.Y:
                            return (UsblEpochViewModel c) => c.UsblObservationRelativeToHydrophone.Y.DistanceValue;
                        case CoordinateTimeSeriesOption.Z:
                            return (UsblEpochViewModel c) => c.UsblObservationRelativeToHydrophone.Z.DistanceValue;
                    }

                    break;
                case TimeSeriesValueOption.Residual:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return (UsblEpochViewModel c) => c.UsblResidual.X.DistanceValue;
                        case CoordinateTimeSeriesOption.Y:
                            return (UsblEpochViewModel c) => c.UsblResidual.Y.DistanceValue;
                        case CoordinateTimeSeriesOption.Z:
                            return (UsblEpochViewModel c) => c.UsblResidual.Z.DistanceValue;
                    }

                    break;
                case TimeSeriesValueOption.StandardizedResidual:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return (UsblEpochViewModel c) => c.StandardizedResidualX;
                        case CoordinateTimeSeriesOption.Y:
                            return (UsblEpochViewModel c) => c.StandardizedResidualY;
                        case CoordinateTimeSeriesOption.Z:
                            return (UsblEpochViewModel c) => c.StandardizedResidualZ;
                    }

                    break;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Same two-level layout as GetUsblDataSelector; for example, (StandardizedResidual, Z)
        /// with name "S1" gives "Station S1 USBL Z Standardized Residual".
        /// </summary>
        public static string GetUsblChartTitle(TimeSeriesValueOption option, CoordinateTimeSeriesOption coordOption, string name)
        {
            switch (option)
            {
                case TimeSeriesValueOption.ObservedValue:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return $"Station {name} USBL X Observation";
                        case CoordinateTimeSeriesOption.Y:
                            return $"Station {name} USBL Y Observation";
                        case CoordinateTimeSeriesOption.Z:
                            return $"Station {name} USBL Z Observation";
                    }

                    break;
                case TimeSeriesValueOption.Residual:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return $"Station {name} USBL X Residual";
                        case CoordinateTimeSeriesOption.Y:
                            return $"Station {name} USBL Y Residual";
                        case CoordinateTimeSeriesOption.Z:
                            return $"Station {name} USBL Z Residual";
                    }

                    break;
                case TimeSeriesValueOption.StandardizedResidual:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return $"Station {name} USBL X Standardized Residual";
                        case CoordinateTimeSeriesOption.Y:
                            return $"Station {name} USBL Y Standardized Residual";
                        case CoordinateTimeSeriesOption.Z:
                            return $"Station {name} USBL Z Standardized Residual";
                    }

                    break;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Observed values and residuals carry the distance unit symbol, while standardized
        /// residuals are labelled unitless.
        /// </summary>
        public static string GetUsblYAxisTitle(TimeSeriesValueOption option, CoordinateTimeSeriesOption coordOption)
        {
            switch (option)
            {
                case TimeSeriesValueOption.ObservedValue:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return $"Usbl Obs X ({DistanceUnit.Symbol})";
                        case CoordinateTimeSeriesOption.Y:
                            return $"Usbl Obs Y ({DistanceUnit.Symbol})";
                        case CoordinateTimeSeriesOption.Z:
                            return $"Usbl Obs Z ({DistanceUnit.Symbol})";
                    }

                    break;
                case TimeSeriesValueOption.Residual:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return $"Usbl Residual X ({DistanceUnit.Symbol})";
                        case CoordinateTimeSeriesOption.Y:
                            return $"Usbl Residual Y ({DistanceUnit.Symbol})";
                        case CoordinateTimeSeriesOption.Z:
                            return $"Usbl Residual Z ({DistanceUnit.Symbol})";
                    }

                    break;
                case TimeSeriesValueOption.StandardizedResidual:
                    switch (coordOption)
                    {
                        case CoordinateTimeSeriesOption.X:
                            return $"Usbl Standardized Residual X (unitless)";
                        case CoordinateTimeSeriesOption.Y:
                            return $"Usbl Standardized Residual Y (unitless)";
                        case CoordinateTimeSeriesOption.Z:
                            return $"Usbl Standardized Residual Z (unitless)";
                    }

                    break;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// The order of steps matters: the model and the calibration's config list are updated
        /// before the calibration file is saved, so that save includes both; the child is saved
        /// only when it reports changes.
        /// </summary>
        public override async System.Threading.Tasks.Task SaveChangesAsync()
        {
            // Passes a new StationDataConfig built from localConfig, so the model does not keep
            // the same instance this screen goes on editing.
            Model.UpdateConfig(new StationDataConfig(localConfig));

            // Finds the calibration's stored entry by Id; if no entry has that Id, currentConfig
            // is null and the next call throws NullReferenceException.
            var currentConfig = cal.Config.StationDataConfigList.FirstOrDefault(s => s.Id == localConfig.Id);

            currentConfig.UpdateFrom(localConfig);

            if (EpochRangesViewModel != null && EpochRangesViewModel.HasChanges())
            {
                await EpochRangesViewModel.SaveChangesAsync();
            }

            await cal.SaveAsync();
        }
    }
}
