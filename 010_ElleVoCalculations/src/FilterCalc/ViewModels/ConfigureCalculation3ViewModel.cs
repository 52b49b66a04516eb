/*
 * Edit dialog for a three-value filter calculation. Name, period and filter type are written to a
 * copy of the filter configuration. The three value settings are edited through a nested view
 * model that works on a copy of the data-provider configuration. Nothing reaches the calculation
 * until SaveChanges passes both copies to UpdateConfig. HasChanges compares them with the live
 * configurations using Equals. RevertChanges rebuilds the copies and the nested view model from
 * the calculation and refreshes all bindings.
 */
using Caliburn.Micro;
using ElleVo.Common.Filters;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Calculations.FilterCalc.ViewModels
{
    internal class ConfigureCalculation3ViewModel<TObs, TValue1, TValue2, TValue3> : SaveableScreen
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
        where TValue3 : struct, IUnit<TValue3>
    {
        private FilterCalc3<TObs, TValue1, TValue2,TValue3> calc;

        private FilterCalcConfig localConfig;
        private ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3> localDataProviderConfig;

        private readonly IValueConverter valueConverter;
        private readonly IValueConverter valueConverter2;
        /// <summary>
        /// All three converters are kept so RevertChanges can rebuild the provider view model with
        /// the same conversions.
        /// </summary>
        private readonly IValueConverter valueConverter3;

        public ConfigureCalculation3ViewModel(FilterCalc3<TObs, TValue1, TValue2, TValue3> calc, IValueConverter valueConverter, IValueConverter valueConverter2, IValueConverter valueConverter3) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.calc = calc;
            DisplayName = "Filter Calc";
            this.valueConverter = valueConverter;
            this.valueConverter2 = valueConverter2;
            this.valueConverter3 = valueConverter3;
            localConfig = new FilterCalcConfig(calc.Config);
            // The selector offers five filter strategies, each shown under a readable label.
            var filterTypes = new BindableCollection<FilterOption>();
            filterTypes.Add(new FilterOption("Simple Moving Average", FilterStrategyType.SMA));
            filterTypes.Add(new FilterOption("Exponential Moving Average", FilterStrategyType.EMA));
            filterTypes.Add(new FilterOption("Modified Moving Average", FilterStrategyType.MMA));
            filterTypes.Add(new FilterOption("Fading Memory", FilterStrategyType.FM));
            filterTypes.Add(new FilterOption("No Filter", FilterStrategyType.NoOp));
            FilterTypes = filterTypes;
            localDataProviderConfig = new ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3>(calc.DataProviderConfig);
            // The provider view model edits localDataProviderConfig directly, so its changes are
            // seen by HasChanges and saved together with the filter settings.
            DataProviderConfigVm = new ObservationDataProviderEx3ConfigViewModel<TObs, TValue1, TValue2, TValue3>(localDataProviderConfig, valueConverter, valueConverter2, valueConverter3);
        }

        public string Name
        {
            get { return localConfig.Name; }
            set
            {
                localConfig.Name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        public string TypeName
        {
            get { return typeof(TObs).Name; }
        }

        public int Period
        {
            get { return localConfig.Period; }
            set
            {
                // The period is forced into 1..10000. For example, -5 is stored as 1 and 15000 as
                // 10000.
                localConfig.Period = MathHelpers.Clamp(value, 1, 10000);
                NotifyOfPropertyChange("Period");
            }
        }

        public BindableCollection<FilterOption> FilterTypes { get; }

        public FilterStrategyType FilterType
        {
            get { return localConfig.FilterType; }
            set
            {
                localConfig.FilterType = value;
                NotifyOfPropertyChange("FilterType");
            }
        }

        public ObservationDataProviderEx3ConfigViewModel<TObs, TValue1, TValue2, TValue3> DataProviderConfigVm { get; set; }

        public override bool HasChanges()
        {
            // Any difference in either configuration counts as an unsaved change.
            return !calc.Config.Equals(localConfig) || !localDataProviderConfig.Equals(calc.DataProviderConfig);
        }

        public override void SaveChanges()
        {
            // Both edited local objects are handed to the calculation in a single call.
            calc.UpdateConfig(localConfig, localDataProviderConfig);
        }

        public override void RevertChanges()
        {
            localConfig = new FilterCalcConfig(calc.Config);
            localDataProviderConfig = new ObservationDataProviderEx3Config<TObs, TValue1, TValue2, TValue3>(calc.DataProviderConfig);
            // The nested view model must be recreated because the previous one is bound to the
            // discarded copy. Refresh then notifies the view of every property, including this
            // one.
            DataProviderConfigVm = new ObservationDataProviderEx3ConfigViewModel<TObs, TValue1, TValue2, TValue3>(localDataProviderConfig, valueConverter, valueConverter2, valueConverter3);
            Refresh();
        }
    }
}
