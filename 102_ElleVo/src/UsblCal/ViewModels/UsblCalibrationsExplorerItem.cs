/*
 * Adds a USBL calibrations entry to the explorer with a localized title and statistics-devices
 * icon; its factory creates a UsblCalsViewModel with add, view and close buttons when needed.
 */
using ElleVo.ResourceLibrary.Fonts;
using System.Windows;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    class UsblCalibrationsExplorerItem : ExplorerItem
    {
        public UsblCalibrationsExplorerItem(IUsblCalibrationService usblCalibrationService)
            : base(LocalizedResources.Strings.UsblCalibrations, () => new UsblCalsViewModel(usblCalibrationService, DialogButtons.AddViewClose), null)
        {
            // Set up the symbol
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.StatisticsDevices);
        }
    }
}
