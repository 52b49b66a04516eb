/*
 * Builds the configuration screen, the status view model and the explorer entry for one
 * three-value filter calculation. The factory keeps the calculation and one converter per value,
 * and passes all three converters to the configuration screen. The explorer entry creates a
 * started status view model on demand and disposes it through the removal callback.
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
    internal class FilterCalculation3ViewModelFactory<TObs, TValue1, TValue2, TValue3> : ICalculationViewModelFactory
         where TObs : Observation
         where TValue1 : struct, IUnit<TValue1>
         where TValue2 : struct, IUnit<TValue2>
         where TValue3 : struct, IUnit<TValue3>
    {
        private readonly FilterCalc3<TObs, TValue1, TValue2,TValue3> calculation;
        private readonly IValueConverter valueConverter;
        private readonly IValueConverter valueConverter2;
        private readonly IValueConverter valueConverter3;

        public FilterCalculation3ViewModelFactory(FilterCalc3<TObs, TValue1, TValue2,TValue3> calculation, IValueConverter valueConverter, IValueConverter valueConverter2, IValueConverter valueConverter3)
        {
            // Only the calculation is checked for null. Any of the three converters may be null at
            // this point.
            if (calculation == null) throw new ArgumentNullException();
            this.calculation = calculation;
            this.valueConverter = valueConverter;
            this.valueConverter2 = valueConverter2;
            this.valueConverter3 = valueConverter3;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // The dialogButtons argument is ignored. The screen always uses Ok and Cancel.
            return new ConfigureCalculation3ViewModel<TObs, TValue1, TValue2, TValue3>(calculation, valueConverter, valueConverter2,valueConverter3);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // Callers get an unstarted view model and must start it themselves.
            return new CalculationStatus3ViewModel<TObs, TValue1, TValue2, TValue3>(calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(
                calculation.Name,
                () =>
                {
                    // A fresh status view model is created and started on every invocation.
                    CalculationStatus3ViewModel<TObs, TValue1,TValue2, TValue3>? calcVm = new CalculationStatus3ViewModel<TObs, TValue1,TValue2,TValue3>(calculation);
                    calcVm.Start();
                    return calcVm;
                },
                o =>
                {
                    (o as CalculationStatus3ViewModel<TObs, TValue1,TValue2, TValue3>)?.Dispose();
                }); // when removed
        }
    }
}
