using System;

using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Framework;


namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// Factory class for providing view models for Calculation instances
    /// </summary>
    internal class GenericCalculationViewModelFactory : ICalculationViewModelFactory
    {
        /// <summary>
        /// The model constructing the view models
        /// </summary>
        private readonly GenericCalculation calculation;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericCalculationViewModelFactory"/> class.
        /// </summary>
        /// <param name="calculation">The calculation</param>
        public GenericCalculationViewModelFactory(GenericCalculation calculation)
        {
            // A null calculation is rejected here, so the configuration view model is never built
            // without one.
            if (calculation == null)
            {
                throw new ArgumentNullException();
            }

            this.calculation = calculation;
        }

        /// <summary>
        /// Create a configuration view model for the calculation
        /// </summary>
        /// <param name="dialogButtons">The dialog buttons</param>
        /// <returns>The configuration view model</returns>
        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // A new view model is made on each call, so every dialog starts from the calculation's
            // current settings.
            return new GenericCalculationViewModel(this.calculation, dialogButtons);
        }

        /// <summary>
        /// Create a status view model for the calculation
        /// </summary>
        /// <returns>The status view model</returns>
        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // Null means this calculation type has no status view; callers must handle null.
            return null;
        }

        /// <summary>
        /// Create an explorer view model for the calculation
        /// </summary>
        /// <returns>The explorer view model</returns>
        public ExplorerItem CreateExplorerItem()
        {
            // Null means no explorer item is shown for this calculation; callers must check for
            // it.
            return null;
        }
    }
}
