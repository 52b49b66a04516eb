/*
 * Builds the configuration screen, the status view model and the explorer entry for one two-value
 * filter calculation. The factory holds the calculation and the two converters that the
 * configuration screen uses to show and parse its values.
 */
#region

using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Units;
using System;
using System.Windows.Data;

#endregion

namespace ElleVo.Calculations.FilterCalc.ViewModels
{
    internal class FilterCalculation2ViewModelFactory<TObs, TValue1, TValue2> : ICalculationViewModelFactory
         where TObs : Observation
         where TValue1 : struct, IUnit<TValue1>
         where TValue2 : struct, IUnit<TValue2>
    {
        private readonly FilterCalc2<TObs, TValue1, TValue2> calculation;
        private readonly IValueConverter valueConverter;
        private readonly IValueConverter valueConverter2;

        public FilterCalculation2ViewModelFactory(FilterCalc2<TObs, TValue1, TValue2> calculation, IValueConverter valueConverter, IValueConverter valueConverter2)
        {
            // Only the calculation is checked for null. The converters are stored as given.
            if (calculation == null) throw new ArgumentNullException();
            this.calculation = calculation;
            this.valueConverter = valueConverter;
            this.valueConverter2 = valueConverter2;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // dialogButtons is not passed on, because the configuration screen sets Ok and Cancel
            // itself.
            return new ConfigureCalculation2ViewModel<TObs, TValue1, TValue2>(calculation, valueConverter, valueConverter2);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // The returned status view model has not been started. The explorer path below starts
            // its own instance.
            return new CalculationStatus2ViewModel<TObs, TValue1, TValue2>(calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(
                calculation.Name,
                () =>
                {
                    // Each call to this lambda creates and starts a new status view model for the
                    // calculation. The removal lambda disposes it and ignores objects of any other
                    // type.
                    CalculationStatus2ViewModel<TObs, TValue1,TValue2>? calcVm = new CalculationStatus2ViewModel<TObs, TValue1,TValue2>(calculation);
                    calcVm.Start();
                    return calcVm;
                },
                o =>
                {
                    (o as CalculationStatus2ViewModel<TObs, TValue1,TValue2>)?.Dispose();
                }); // when removed
        }
    }
}
