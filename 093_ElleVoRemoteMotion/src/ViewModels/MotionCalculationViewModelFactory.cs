/*
 * Builds the configuration screens and explorer entry for one remote motion calculation, which
 * must be given at construction.
 */
using System;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.RemoteMotion.Models;
using ElleVo.Common.ViewModel;

namespace ElleVo.RemoteMotion.ViewModels
{
    class MotionCalculationViewModelFactory : ICalculationViewModelFactory
    {
        MotionCalculation motionCalculation;
        public MotionCalculationViewModelFactory(MotionCalculation motionCalculation)
        {
            if (motionCalculation == null)
            {
                throw new ArgumentNullException();
            }
            this.motionCalculation = motionCalculation;
        }

        public SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons)
        {
            // Dialog buttons are set only on this path; screens made by the explorer item are
            // built without them.
            return new ConfigureRemoteMotionViewModel() { MotionCalculation = motionCalculation, DialogButtons = dialogButtons };
        }

        public RealTimeUIViewModelBase CreateStatusViewModel()
        {
            // This calculation provides no status view.
            return null;
        }

        public ExplorerItem CreateExplorerItem()
        {
            // The name is read once when the item is built, while the lambda builds a new
            // configuration screen every time it runs.
            return new ExplorerItem(motionCalculation.Name, () => { return new ConfigureRemoteMotionViewModel() { MotionCalculation = motionCalculation }; }, null);
        }
    }
}
