/*
 * Explorer tree node that lists each calculation of a calculation service as an
 * EditCalculationExplorerItem child, and opens an EditCalculationsViewModel with Apply and Cancel
 * buttons. Assigning CalculationService unsubscribes from the old service and clears its children.
 * It then adds the new service's calculations sorted by name and subscribes to its added, removed
 * and config-changed events. These events add one child, dispose and remove one child, or re-sort
 * all children by display name on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Calculations.Events;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.Calculations.ViewModels
{
    internal class EditCalculationsExplorerItem : ExplorerItem
    {
        private ICalculationService calculationService;

        public EditCalculationsExplorerItem(ICalculationService calculationService)
            : base(Strings.Calculations, () => new EditCalculationsViewModel(calculationService, DialogButtons.Apply | DialogButtons.Cancel))
        {
            CalculationService = calculationService;

            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Conversion);
        }

        public ICalculationService CalculationService
        {
            get => calculationService;
            set
            {
                if (calculationService != value)
                {
                    if (calculationService != null)
                    {
                        // unsubscribe
                        calculationService.CalculationAdded -= OnCalculationAdded;
                        calculationService.CalculationRemoved -= OnCalculationRemoved;
                        calculationService.ConfigChanged -= OnConfigChanged;

                        // clear all calculations from tree view
                        ClearAllCalculations();
                    }

                    calculationService = value;

                    if (calculationService != null)
                    {
                        // add calculations
                        AddAllCalculations(calculationService.Calculations.OrderBy(s => s.Name).ToList());

                        // listen for changes to calculations
                        calculationService.CalculationAdded += OnCalculationAdded;
                        calculationService.CalculationRemoved += OnCalculationRemoved;
                        calculationService.ConfigChanged += OnConfigChanged;
                    }
                }
            }
        }

        private void OnCalculationAdded(object sender, CalculationCollectionChangedEventArgs e)
        {
            AddCalculation(e.Calculation);
        }

        private void OnCalculationRemoved(object sender, CalculationCollectionChangedEventArgs e)
        {
            RemoveCalculation(e.Calculation);
        }

        private void AddAllCalculations(IList<ICalculation> calculations)
        {
            foreach (var calculation in calculations)
            {
                AddCalculation(calculation);
            }
        }

        private void ClearAllCalculations()
        {
            // Each child is deselected before it is disposed, and the collection is cleared only
            // after the loop rather than removed from inside it.
            foreach (var child in Children)
            {
                if (child.IsSelected)
                {
                    child.IsSelected = false;
                }

                child.Dispose();
            }

            Children.Clear();
        }

        private void AddCalculation(ICalculation calculation)
        {
            Add(new EditCalculationExplorerItem(calculation));
        }

        private void RemoveCalculation(ICalculation calculation)
        {
            var editCalcExplrItems = Children.OfType<EditCalculationExplorerItem>().ToList();

            if (editCalcExplrItems.Any())
            {
                // Matched by reference; when nothing matches, the tree is left unchanged.
                var calcExplrItem = editCalcExplrItems.FirstOrDefault(s => s.Calculation == calculation);

                if (calcExplrItem != null)
                {
                    calcExplrItem.Dispose();
                    Remove(calcExplrItem);
                }
            }
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // The snapshot is taken on the calling thread, while the clear and re-add run on the
            // UI thread through Invoke, which blocks until they finish; children named "B", "A",
            // "C" come back as "A", "B", "C".
            var tempChildren = Children.ToArray();
            Application.Current.Dispatcher.Invoke(() =>
            {
                Children.Clear();
                Children.AddRange(tempChildren.OrderBy(s => s.DisplayName));
            });
        }

        public override void Dispose()
        {
            // Setting null unsubscribes from the service and disposes and clears every child.
            CalculationService = null;
        }
    }
}
