using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;
using System;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// A tree entry for one calculation; the entry's name follows the calculation's name through
    /// ConfigChanged.
    /// </summary>
    internal class EditCalculationExplorerItem : ExplorerItem
    {
        private ICalculation calculation;

        /// <summary>
        /// The factory lambda runs on demand, so each open builds a new configuration screen.
        /// </summary>
        public EditCalculationExplorerItem(ICalculation calculation) : base(calculation.Name, () => calculation.ViewModelFactory.CreateConfigurationViewModel(DialogButtons.Apply | DialogButtons.Cancel))
        {
            Calculation = calculation;

            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Conversion);
        }

        public ICalculation Calculation
        {
            // holds reference to calculation and gives EditableCalculationsTreeViewModel access to update name in tree. 
            get => calculation;
            set
            {
                // Unsubscribing from the old calculation before subscribing to the new one keeps
                // the handler attached at most once.
                if (calculation != value)
                {
                    // unsubscribe
                    if (calculation != null)
                    {
                        calculation.ConfigChanged -= OnCalculationConfigChanged;
                    }

                    calculation = value;

                    // listen for changes to calculation's config
                    // to rename entry in tree
                    if (calculation != null)
                    {
                        calculation.ConfigChanged += OnCalculationConfigChanged;
                    }
                }
            }
        }

        // call back for renaming calculation entry in tree
        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            // DisplayName update forces refresh of tree view. 
            if ((sender is Calculation) && (DisplayName != (sender as Calculation).Name))
            {
                DisplayName = (sender as Calculation).Name;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // Setting null detaches the ConfigChanged handler, so the calculation no longer keeps
            // this item alive.
            Calculation = null;
        }
    }
}
