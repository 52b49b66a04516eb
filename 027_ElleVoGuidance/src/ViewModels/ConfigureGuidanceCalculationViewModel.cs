/*
 * Base editor state for one guidance calculation. It copies the calculation's name and
 * network-shared flag into fields, lets subclasses track the chosen from and to objects, and
 * compares, writes back or restores these values through HasChanges, SaveChanges and
 * RevertChanges. Create picks the concrete editor for the calculation's runtime type. Subclasses
 * set SelectedFromItem, SelectedToItem and the two graphics editors in their constructors, after
 * this base constructor has run. They then call back into the base save and revert after handling
 * their own fields.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Framework;

namespace ElleVo.Guidance.ViewModels
{
    public abstract class ConfigureGuidanceCalculationViewModel : SaveableScreen
    {
        private string name;
        private IGuidanceObject selectedFromItem;
        private IGuidanceObject selectedToItem;
        private bool isNetworkShared;


        /// <summary>
        /// Checks the runtime type in a fixed order and returns the first matching editor; any
        /// other calculation type throws ArgumentOutOfRangeException, so a new calculation type
        /// needs its own branch here.
        /// </summary>
        public static SaveableScreen Create(GuidanceCalculation guidanceCalculation, DialogButtons dialogButtons = DialogButtons.OK | DialogButtons.Cancel)
        {
            if (guidanceCalculation is PointToPointGuidance)
                return new ConfigurePointToPointGuidanceViewModel(guidanceCalculation as PointToPointGuidance, dialogButtons);
            if (guidanceCalculation is PointToRouteGuidance)
                return new ConfigurePointToRouteGuidanceViewModel(guidanceCalculation as PointToRouteGuidance, dialogButtons);
            if (guidanceCalculation is Point3DToLine3DGuidance)
                return new ConfigurePoint3DToLine3DGuidanceViewModel(guidanceCalculation as Point3DToLine3DGuidance, dialogButtons);
            if (guidanceCalculation is Line3DToLine3DGuidance)
                return new ConfigureLine3DToLine3DGuidanceViewModel(guidanceCalculation as Line3DToLine3DGuidance, dialogButtons);
            if (guidanceCalculation is DtmClearanceGuidance)
                return new ConfigureDtmClearanceGuidanceViewModel(guidanceCalculation as DtmClearanceGuidance, dialogButtons);

            throw new ArgumentOutOfRangeException();
        }

        protected ConfigureGuidanceCalculationViewModel(GuidanceCalculation guidanceCalculation, DialogButtons dialogButtons = DialogButtons.OK | DialogButtons.Cancel)
            : base(dialogButtons)
        {
            DisplayName = "Configure Guidance Calculation";
            GuidanceCalculation = guidanceCalculation;
            // Edits work on these copies; the calculation itself is changed only in SaveChanges.
            name = guidanceCalculation.Name;
            isNetworkShared = guidanceCalculation.IsNetworkShared;
        }

        public GuidanceCalculation GuidanceCalculation
        {
            get; private set;
        }

        /// <summary>
        /// Editing is allowed only for supervisors, and the check is read again on each get.
        /// </summary>
        public bool IsEnabled
        {
            get { return Common.Security.IsSupervisor; }
        }

        /// <summary>
        /// HasChanges, SaveChanges and RevertChanges all call into both graphics editors, so each
        /// subclass constructor assigns them.
        /// </summary>
        public SaveableScreen ConfigureCalculationGraphicsViewModel { get; set; }

        public SaveableScreen ConfigureCalculationGraphics3DViewModel { get; set; }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public IGuidanceObject SelectedFromItem
        {
            get
            {
                return selectedFromItem;
            }
            set
            {
                if (selectedFromItem == value)
                    return;

                // The name is regenerated from the old and new item only when replacing an
                // existing selection, so the first assignment in a subclass constructor, from
                // null, keeps the stored name.
                if (selectedFromItem != null)
                {
                    Name = GuidanceCalculation.UpdateName(selectedFromItem, value);
                }

                selectedFromItem = value;
                NotifyOfPropertyChange(() => SelectedFromItem);
            }
        }

        public IGuidanceObject SelectedToItem
        {
            get
            {
                return selectedToItem;
            }
            set
            {
                if (selectedToItem == value)
                    return;

                // Subclasses get one hook before anything changes and another after the new item
                // is stored and announced, so SelectedToItemChanged already sees the new
                // SelectedToItem.
                SelectedToItemChanging();

                if (selectedToItem != null)
                {
                    Name = GuidanceCalculation.UpdateName(selectedToItem, value);
                }

                selectedToItem = value;
                NotifyOfPropertyChange(() => SelectedToItem);

                SelectedToItemChanged();
            }
        }

        protected virtual void SelectedToItemChanging() { }

        protected virtual void SelectedToItemChanged() { }

        public bool IsNetworkShared
        {
            get
            {
                return isNetworkShared;
            }
            set
            {
                if (value != isNetworkShared)
                {
                    // Only switching sharing off asks for confirmation; answering No forces the
                    // value back to true, and the notification below still fires so a bound
                    // control that was already cleared shows it as shared again.
                    if (!value && MessageBoxResult.No == MessageBox.Show("This will remove the guidance calculation from the network service. Are you sure you wish to proceed?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No))
                    {
                        value = true;
                    }

                    isNetworkShared = value;
                    NotifyOfPropertyChange(() => IsNetworkShared);
                }
            }
        }

        /// <summary>
        /// Name and sharing are compared with the stored calculation, and either graphics editor
        /// with pending edits also counts.
        /// </summary>
        public override bool HasChanges()
        {
            return GuidanceCalculation.Name != name ||
                GuidanceCalculation.IsNetworkShared != isNetworkShared ||
                ConfigureCalculationGraphicsViewModel.HasChanges() ||
                ConfigureCalculationGraphics3DViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            GuidanceCalculation.Name = name;
            GuidanceCalculation.IsNetworkShared = isNetworkShared;
            if (ConfigureCalculationGraphicsViewModel.HasChanges())
            {
                ConfigureCalculationGraphicsViewModel.SaveChanges();
            }
            if (ConfigureCalculationGraphics3DViewModel.HasChanges())
            {
                ConfigureCalculationGraphics3DViewModel.SaveChanges();
            }

            // The calculation is flagged and its change notification raised last, after name,
            // sharing and graphics are written; subclasses write their own items before calling
            // this, so listeners see the whole new configuration.
            GuidanceCalculation.IsUpdated = true;
            GuidanceCalculation.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            // Restoring through the Name setter notifies bound views; subclasses call this after
            // restoring their selections, so any name those setters regenerated is replaced by the
            // stored one.
            Name = GuidanceCalculation.Name;
            // Sets the field directly, so restoring the stored value never shows the removal
            // prompt.
            isNetworkShared = GuidanceCalculation.IsNetworkShared;
            NotifyOfPropertyChange(() => IsNetworkShared);
            // Graphics editors are reverted only when they report edits.
            if (ConfigureCalculationGraphicsViewModel.HasChanges())
            {
                ConfigureCalculationGraphicsViewModel.RevertChanges();
            }
            if (ConfigureCalculationGraphics3DViewModel.HasChanges())
            {
                ConfigureCalculationGraphics3DViewModel.RevertChanges();
            }
        }
    }
}
