/*
 * Edit dialog for a two-value filter calculation. It edits copies of the calculation's filter
 * configuration and data-provider configuration, so the live calculation is untouched until
 * SaveChanges passes both copies to UpdateConfig. HasChanges compares the copies with the live
 * objects using Equals. RevertChanges discards the copies, rebuilds them and the nested provider
 * view model from the calculation, then refreshes every binding.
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
    internal class ConfigureCalculation2ViewModel<TObs, TValue1, TValue2> : SaveableScreen
        where TObs : Observation
        where TValue1 : struct, IUnit<TValue1>
        where TValue2 : struct, IUnit<TValue2>
    {
        private FilterCalc2<TObs, TValue1, TValue2> calc;

        private FilterCalcConfig localConfig;
        private ObservationDataProviderEx2Config<TObs, TValue1, TValue2> localDataProviderConfig;

        /// <summary>
        /// The converters are kept so RevertChanges can build a fresh provider view model with the
        /// same conversions.
        /// </summary>
        private readonly IValueConverter valueConverter;
        private readonly IValueConverter valueConverter2;

        public ConfigureCalculation2ViewModel(FilterCalc2<TObs, TValue1, TValue2> calc, IValueConverter valueConverter, IValueConverter valueConverter2) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.calc = calc;
            DisplayName = "Filter Calc";
            this.valueConverter = valueConverter;
            this.valueConverter2 = valueConverter2;
            localConfig = new FilterCalcConfig(calc.Config);
            // Five choices, each pairing a display label with a FilterStrategyType, fill the
            // filter-type selector.
            var filterTypes = new BindableCollection<FilterOption>();
            filterTypes.Add(new FilterOption("Simple Moving Average", FilterStrategyType.SMA));
            filterTypes.Add(new FilterOption("Exponential Moving Average", FilterStrategyType.EMA));
            filterTypes.Add(new FilterOption("Modified Moving Average", FilterStrategyType.MMA));
            filterTypes.Add(new FilterOption("Fading Memory", FilterStrategyType.FM));
            filterTypes.Add(new FilterOption("No Filter", FilterStrategyType.NoOp));
            FilterTypes = filterTypes;
            localDataProviderConfig = new ObservationDataProviderEx2Config<TObs, TValue1, TValue2>(calc.DataProviderConfig);
            // The nested view model edits localDataProviderConfig in place, so its edits count in
            // HasChanges and are included by SaveChanges.
            DataProviderConfigVm = new ObservationDataProviderEx2ConfigViewModel<TObs, TValue1, TValue2>(localDataProviderConfig, valueConverter, valueConverter2);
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
                // Values outside 1..10000 are clamped before they are stored and announced. For
                // example, 0 becomes 1 and 20000 becomes 10000.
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

        public ObservationDataProviderEx2ConfigViewModel<TObs, TValue1, TValue2> DataProviderConfigVm { get; set; }

        public override bool HasChanges()
        {
            // Returns true if either the filter settings or the data-provider settings differ from
            // the calculation's current ones.
            return !calc.Config.Equals(localConfig) || !localDataProviderConfig.Equals(calc.DataProviderConfig);
        }

        public override void SaveChanges()
        {
            calc.UpdateConfig(localConfig, localDataProviderConfig);
        }

        public override void RevertChanges()
        {
            localConfig = new FilterCalcConfig(calc.Config);
            localDataProviderConfig = new ObservationDataProviderEx2Config<TObs, TValue1, TValue2>(calc.DataProviderConfig);
            // A new view model is needed because the old one still edits the discarded copy. This
            // property raises no notification itself, so the Refresh call is what makes the view
            // bind to the new one.
            DataProviderConfigVm = new ObservationDataProviderEx2ConfigViewModel<TObs, TValue1, TValue2>(localDataProviderConfig, valueConverter, valueConverter2);
            Refresh();
        }
    }
}
