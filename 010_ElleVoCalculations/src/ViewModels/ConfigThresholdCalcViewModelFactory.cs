/*
 * Supplies the configuration dialog for a ThresholdCalculation. Each CreateConfigurationViewModel
 * call builds a new ConfigThresholdCalcViewModel around the stored calculation, using the
 * requested buttons.
 */
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Common.ViewModel;
using Caliburn.Micro;

namespace ElleVo.Calculations.ViewModels
{
    internal class ConfigThresholdCalcViewModelFactory : ICalculationViewModelFactory
    {
        private readonly ThresholdCalculation calc;

        public ConfigThresholdCalcViewModelFactory(ThresholdCalculation calulation)
        {
            calc = calulation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            return new ConfigThresholdCalcViewModel(calc, dialogButtons);
        }

        /// <summary>
        /// Returns null, as does CreateExplorerItem, so no status view or explorer item is
        /// provided.
        /// </summary>
        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            return null;
        }

        public ElleVo.Modules.Explorer.Models.ExplorerItem CreateExplorerItem()
        {
            return null;
        }
    }
}
