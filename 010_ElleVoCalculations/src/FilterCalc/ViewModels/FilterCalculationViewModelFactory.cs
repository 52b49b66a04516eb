/*
 * Builds the configuration screen, the status view model and the explorer entry for one
 * single-value filter calculation. It holds the calculation and the converter its value settings
 * use.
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
    internal class FilterCalculationViewModelFactory<TObs, TValue> : ICalculationViewModelFactory
         where TObs : Observation
         where TValue : struct, IUnit<TValue>
    {
        private readonly FilterCalc<TObs, TValue> calculation;
        private readonly IValueConverter valueConverter;

        public FilterCalculationViewModelFactory(FilterCalc<TObs,TValue> calculation, IValueConverter valueConverter)
        {
            // A null calculation throws at construction. The converter is not checked.
            if (calculation == null) throw new ArgumentNullException();
            this.calculation = calculation;
            this.valueConverter = valueConverter;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // The configuration screen always shows Ok and Cancel, whatever dialogButtons holds.
            return new ConfigureCalculationViewModel<TObs,TValue>(calculation, valueConverter);
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // The status view model is returned without being started.
            return new CalculationStatusViewModel<TObs, TValue>(calculation);
        }

        public ExplorerItem CreateExplorerItem()
        {
            return new ExplorerItem(
                calculation.Name,
                () =>
                {
                    // Each time the explorer invokes this lambda, a new status view model is
                    // created and started. The second lambda disposes it.
                    CalculationStatusViewModel<TObs, TValue>? calcVm = new CalculationStatusViewModel<TObs, TValue>(calculation);
                    calcVm.Start();
                    return calcVm;
                },
                o =>
                {
                    (o as CalculationStatusViewModel<TObs, TValue>)?.Dispose();
                }); // when removed
        }
    }
}
