/*
 * Factory contract through which a calculation supplies its configuration screen, its real-time
 * status view model and its explorer tree item.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.Models
{
    public interface ICalculationViewModelFactory
    {
        SaveableScreen CreateConfigurationViewModel(DialogButtons dialogButtons);
        RealTimeUIViewModelBase CreateStatusViewModel();
        ExplorerItem CreateExplorerItem();
    }
}
