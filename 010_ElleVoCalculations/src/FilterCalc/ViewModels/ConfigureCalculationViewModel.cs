/*
 * Configuration screens for a single-value filter calculation. FilterOption pairs a display label
 * with a filter strategy for the selector. ConfigureCalculationViewModel edits private copies of
 * three configurations: filter settings, data provider and gating. SaveChanges copies each one
 * again into the calculation and then calls ApplyConfigWithSave. FilterGatingConfigViewModel
 * exposes a gate configuration's minimum and maximum as text through a value converter and writes
 * edits straight into the configuration it wraps.
 */
using Caliburn.Micro;
using ElleVo.Common.Filters;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Calculations.FilterCalc.ViewModels
{
    internal class FilterOption : BindableObject
    {
        public FilterOption(string displayname, FilterStrategyType strat)
        {
            DisplayName = displayname;
            Strategy = strat;
        }

        public string DisplayName { get; }
        public FilterStrategyType Strategy { get; }
    }


    internal class ConfigureCalculationViewModel<TObs, TValue> : SaveableScreen
        where TObs : Observation
        where TValue : struct, IUnit<TValue>
    {
        private FilterCalc<TObs,TValue> calc;

        private FilterCalcConfig localConfig;
        private ObservationDataProviderExConfig<TObs, TValue> localDataProviderConfig;
        /// <summary>
        /// This copy of the calculation's gate configuration is edited through FilterGatingConfig.
        /// </summary>
        private FilterGateConfig<TValue> localGatingConfig;
        
        private IValueConverter valueConverter;
        /// <summary>
        /// Both backing fields are assigned in the constructor and again in RevertChanges.
        /// </summary>
        private ObservationDataProviderExConfigViewModel<TObs, TValue>? _dataProviderConfigVm;
        private FilterGatingConfigViewModel<TValue>? _filterGatingConfig;

        public ConfigureCalculationViewModel(FilterCalc<TObs, TValue> calc, IValueConverter valueConverter) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.calc = calc;
            DisplayName = "Filter Calc";
            this.valueConverter = valueConverter;
            localConfig = new FilterCalcConfig(calc.Config);
            var filterTypes = new BindableCollection<FilterOption>();
            filterTypes.Add(new FilterOption("Simple Moving Average", FilterStrategyType.SMA));
            filterTypes.Add(new FilterOption("Exponential Moving Average", FilterStrategyType.EMA));
            filterTypes.Add(new FilterOption("Modified Moving Average", FilterStrategyType.MMA));
            filterTypes.Add(new FilterOption("Fading Memory", FilterStrategyType.FM));
            filterTypes.Add(new FilterOption("No Filter", FilterStrategyType.NoOp));
            FilterTypes = filterTypes;
            // The data-provider copy is taken from calc.DataProvider.Config.
            localDataProviderConfig = new ObservationDataProviderExConfig<TObs, TValue>(calc.DataProvider.Config);
            DataProviderConfigVm = new ObservationDataProviderExConfigViewModel<TObs, TValue>(localDataProviderConfig, valueConverter);
            localGatingConfig = new FilterGateConfig<TValue>(calc.GateConfig);
            // The gating view model writes into localGatingConfig, not into the calculation's gate
            // configuration.
            FilterGatingConfig = new FilterGatingConfigViewModel<TValue>(localGatingConfig, valueConverter);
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
            // TypeName comes from the live configuration, not from the local copy, and cannot be
            // edited here.
            get { return calc.Config.TypeName; }
        }

        public int Period
        {
            get { return localConfig.Period; }
            set
            {
                // Input is clamped into 1..10000. For example, 0 becomes 1 and 20000 becomes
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

        public ObservationDataProviderExConfigViewModel<TObs, TValue> DataProviderConfigVm
        {
            get { return _dataProviderConfigVm; }
            set
            {
                // Assigning an equal view model raises no notification.
                if (Equals(value, _dataProviderConfigVm)) return;
                _dataProviderConfigVm = value;
                NotifyOfPropertyChange("DataProviderConfigVm");
            }
        }

        public FilterGatingConfigViewModel<TValue> FilterGatingConfig
        {
            get { return _filterGatingConfig; }
            set
            {
                if (Equals(value, _filterGatingConfig)) return;
                _filterGatingConfig = value;
                NotifyOfPropertyChange("FilterGatingConfig");
            }
        }

        public override bool HasChanges()
        {
            // Returns true if any one of the three configurations differs from the calculation's
            // current one.
            return !calc.Config.Equals(localConfig) || !localGatingConfig.Equals(calc.GateConfig) || !localDataProviderConfig.Equals(calc.DataProvider.Config);
        }

        public override void SaveChanges()
        {
            // Each local configuration is copied again before it is assigned, so the calculation
            // gets its own objects and later edits to this dialog's copies do not reach it.
            // ApplyConfigWithSave runs last, after all three are in place.
            calc.DataProviderConfig = new ObservationDataProviderExConfig<TObs, TValue>(localDataProviderConfig);
            calc.GateConfig = new FilterGateConfig<TValue>(localGatingConfig);
            calc.Config = new FilterCalcConfig(localConfig);
            calc.ApplyConfigWithSave();
        }

        public override void RevertChanges()
        {
            localConfig = new FilterCalcConfig(calc.Config);
            localDataProviderConfig = new ObservationDataProviderExConfig<TObs, TValue>(calc.DataProvider.Config);
            // The nested view models are rebuilt around the fresh copies, and their setters raise
            // their own notifications. Refresh then updates the remaining bindings.
            DataProviderConfigVm = new ObservationDataProviderExConfigViewModel<TObs, TValue>(localDataProviderConfig, valueConverter);
            localGatingConfig = new FilterGateConfig<TValue>(calc.GateConfig);
            FilterGatingConfig = new FilterGatingConfigViewModel<TValue>(localGatingConfig, valueConverter);
            Refresh();
        }


    }

    /// <summary>
    /// Exposes a gate configuration for editing. Every setter changes the wrapped config object
    /// directly.
    /// </summary>
    internal class FilterGatingConfigViewModel<TValue> : PropertyChangedBase  
        where TValue : struct, IUnit<TValue>
    {
        public FilterGatingConfigViewModel(FilterGateConfig<TValue> config, IValueConverter converter)
        {
            ValueConverter = converter;
            // A null config throws. The converter is not checked here, so a null converter fails
            // only when Min or Max is read or written.
            Config = config ?? throw new ArgumentNullException("config");
        }

        public FilterGateConfig<TValue> Config { get; }

        public IValueConverter ValueConverter { get; }

        public string Min
        {
            get
            {
                // The converter must return a string for this cast. It formats the value using the
                // current culture.
                return (string)ValueConverter.Convert(Config.Min, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            }
            set
            {
                // The result of ConvertBack is unboxed to TValue. Anything else, including null,
                // throws before Min is changed.
                Config.Min = (TValue)ValueConverter.ConvertBack(value, typeof(TValue), null, System.Globalization.CultureInfo.CurrentCulture);
                NotifyOfPropertyChange("Min");
            }
        }

        public string Max
        {
            get
            {
                return (string)ValueConverter.Convert(Config.Max, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            }
            set
            {
                // Max follows the same conversion rules as Min.
                Config.Max = (TValue)ValueConverter.ConvertBack(value, typeof(TValue), null, System.Globalization.CultureInfo.CurrentCulture);
                NotifyOfPropertyChange("Max");
            }
        }

        public bool GatingEnabled
        {
            get
            {
                return Config.Enabled;
            }
            set
            {
                // The enabled flag is written straight through to the config without conversion.
                Config.Enabled = value;
                NotifyOfPropertyChange("GatingEnabled");
            }
        }

    }
}
