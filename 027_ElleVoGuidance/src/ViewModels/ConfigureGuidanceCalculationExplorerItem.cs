/*
 * Represents one guidance calculation as an explorer entry whose factory lazily builds that
 * calculation's configuration view model. The entry subscribes to the calculation's ConfigChanged
 * event to keep its DisplayName equal to the calculation's Name. Dispose clears the calculation,
 * which drops that subscription.
 */
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.LocalizedResources;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;
using System;

namespace ElleVo.Guidance.ViewModels
{
    public class ConfigureGuidanceCalculationExplorerItem : ExplorerItem
    {
        private GuidanceCalculation guidanceCalculation;

        /// <summary>
        /// The name is read only once here, and later renames arrive through
        /// OnGuidanceCalculationConfigChanged.
        /// </summary>
        public ConfigureGuidanceCalculationExplorerItem(GuidanceCalculation calculation) : base(calculation.Name, () =>ConfigureGuidanceCalculationViewModel.Create(calculation))
        {
            GuidanceCalculation = calculation;
            base.SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Garden);
        }

        public GuidanceCalculation GuidanceCalculation
        {
            get => guidanceCalculation;
            private set
            {
                // Detaches from the previous calculation before attaching to the new one, so at
                // most one handler is registered. Setting null detaches without reattaching.
                if (guidanceCalculation != value)
                {
                    if (guidanceCalculation != null)
                    {
                        guidanceCalculation.ConfigChanged -= OnGuidanceCalculationConfigChanged;
                    }

                    guidanceCalculation = value;

                    if (guidanceCalculation != null)
                    {
                        guidanceCalculation.ConfigChanged += OnGuidanceCalculationConfigChanged;
                    }
                }
            }
        }

        private void OnGuidanceCalculationConfigChanged(object sender, EventArgs e)
        {
            // Ignores senders that are not a GuidanceCalculation and skips the assignment when the
            // name already matches.
            if (sender is GuidanceCalculation && DisplayName != (sender as GuidanceCalculation).Name)
            {
                DisplayName = (sender as GuidanceCalculation).Name;
            }
        }

        public override void Dispose()
        {
            GuidanceCalculation = null;

            base.Dispose();
        }

    }
}
