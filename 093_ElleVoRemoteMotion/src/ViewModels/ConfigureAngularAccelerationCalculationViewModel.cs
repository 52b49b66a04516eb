/*
 * Backs an OK/Cancel dialog that edits an angular acceleration calculation through a working copy
 * of its name, its angular velocity data source, a filter type and a per-type filter editor.
 * OnActivate calls RevertChanges to load that copy, and this must happen before HasChanges or
 * SaveChanges, since both call into the filter editor. Picking another filter type builds a fresh
 * strategy and editor and leaves the calculation untouched. SaveChanges writes the name and source
 * back, commits the filter only when its type or settings differ, and always ends with
 * NotifyConfigChanged.
 */
using ElleVo.Common.Filters;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.RemoteMotion.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.RemoteMotion.ViewModels
{
    internal class ConfigureAngularAccelerationCalculationViewModel : SaveableScreen
    {
        #region Private members and constructor

        private AngularAccelerationCalculation calculation;

        private string name;

        private DataSource<AngularVelocityObservation> angularVelocityDataSource;

        private FilterStrategyType filterType;

        private FilterConfigurationViewModel filterConfigurationViewModel;

        public ConfigureAngularAccelerationCalculationViewModel(AngularAccelerationCalculation calculation)
          : base(DialogButtons.OkCancel)
        {
            this.calculation = calculation;
        }

        #endregion

        #region Public properties

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        /// <summary>
        /// Evaluated on every read, so it lists the data sources held by the shared observation
        /// service at that moment, narrowed to those carrying angular velocity observations.
        /// </summary>
        public IEnumerable<DataSource<AngularVelocityObservation>> AngularVelocityItems
        {
            get { return RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<AngularVelocityObservation>>(); }
        }

        public DataSource<AngularVelocityObservation> AngularVelocityDataSource
        {
            get { return angularVelocityDataSource; }
            set
            {
                if (value != angularVelocityDataSource)
                {
                    angularVelocityDataSource = value;
                    NotifyOfPropertyChange(() => AngularVelocityDataSource);
                }
            }
        }

        /// <summary>
        /// Pairs each selectable filter type with its display label, in the order the list shows
        /// them; the strategy built for any type must be one that
        /// FilterConfigurationViewModel.Create handles, or the setter throws.
        /// </summary>
        public static IEnumerable<Tuple<FilterStrategyType, string>> FilterTypes
        {
            get
            {
                yield return Tuple.Create(FilterStrategyType.EMA, "Exponential moving average");
                yield return Tuple.Create(FilterStrategyType.MMA, "Modified moving average");
                yield return Tuple.Create(FilterStrategyType.SMA, "Simple moving average");
                yield return Tuple.Create(FilterStrategyType.FM, "Fading memory");
            }
        }

        public FilterStrategyType FilterType
        {
            get { return filterType; }
            set
            {
                if (filterType != value)
                {
                    filterType = value;
                    // The period is read from the current editor's strategy object, not from its
                    // edited fields, so a Period typed but not saved is not carried over; with no
                    // editor yet, the null-conditional passes null.
                    int? period = FilterStrategyFactory.GetFilterPeriod(FilterConfigurationViewModel?.FilterStrategy);
                    IFilterStrategy filterStrategy = FilterStrategyFactory.Create(filterType, period);
                    FilterConfigurationViewModel = FilterConfigurationViewModel.Create(filterStrategy);
                    NotifyOfPropertyChange(() => FilterType);
                }
            }
        }

        public FilterConfigurationViewModel FilterConfigurationViewModel
        {
            get { return filterConfigurationViewModel; }
            set
            {
                if (filterConfigurationViewModel != value)
                {
                    filterConfigurationViewModel = value;
                    NotifyOfPropertyChange(() => FilterConfigurationViewModel);
                }
            }
        }

        #endregion

        #region Protected methods

        protected override void OnActivate()
        {
            RevertChanges();
            base.OnActivate();
        }

        #endregion

        #region Public methods

        public override bool HasChanges()
        {
            // Relies on the editor built by RevertChanges, and the || stops at the first
            // difference found.
            return Name != calculation.Name ||
                   AngularVelocityDataSource != calculation.AngularVelocityDataSource ||
                   FilterType != calculation.CalculationModel.GetFilterStrategyType() ||
                   FilterConfigurationViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            calculation.Name = Name;
            if (AngularVelocityDataSource != calculation.AngularVelocityDataSource)
            {
                calculation.AngularVelocityDataSource = AngularVelocityDataSource;
            }

            // After a type change the editor wraps a new strategy from the factory, so its values
            // are saved into that object and the object is handed to the model; with the same type
            // and no edits the model's strategy is left as it is.
            if (FilterType != calculation.CalculationModel.GetFilterStrategyType() ||
                FilterConfigurationViewModel.HasChanges())
            {
                FilterConfigurationViewModel.SaveChanges();
                calculation.CalculationModel.UpdateFilter(FilterConfigurationViewModel.FilterStrategy);
            }

            calculation.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            Name = calculation.Name;
            AngularVelocityDataSource = calculation.AngularVelocityDataSource;
            // Set through the field and notified by hand because the FilterType setter would swap
            // in a new strategy; the editor then wraps the model's own strategy, so its
            // SaveChanges writes straight into it.
            filterType = calculation.CalculationModel.GetFilterStrategyType();
            NotifyOfPropertyChange(() => FilterType);
            FilterConfigurationViewModel = FilterConfigurationViewModel.Create(calculation.CalculationModel.GetFilterStrategy());
        }

        #endregion
    }
}
