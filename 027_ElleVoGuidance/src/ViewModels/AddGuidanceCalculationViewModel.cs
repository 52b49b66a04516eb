/*
 * Drives a dialog for creating a guidance calculation between two guidance objects taken from
 * IGuidanceObjectService. FromItems lists points and 3D lines. Picking a from item re-raises
 * ToItems, whose candidates depend on that item's kind. CanAdd checks the chosen pair and
 * HasChanges reuses that check. SaveChanges hands the pair to GuidanceCalculationFactory and adds
 * the result to the injected service.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Guidance.ViewModels
{
    public class AddGuidanceCalculationViewModel : SaveableScreen
    {
        /// <summary>
        /// Receives the calculation that SaveChanges builds from the selected pair.
        /// </summary>
        private IGuidanceServiceEx guidanceService;
        private IGuidanceObject selectedFromItem;
        private IGuidanceObject selectedToItem;

        public AddGuidanceCalculationViewModel(IGuidanceServiceEx guidanceService, DialogButtons dialogButtons) : base(dialogButtons)
        {
            this.guidanceService = guidanceService;
        }

        public IGuidanceObject SelectedFromItem
        {
            get => selectedFromItem;
            set
            {
                // Changing the from item also raises ToItems, so a bound target list re-queries
                // its candidates for the new kind. Assigning the same object raises nothing.
                if (selectedFromItem != value)
                {
                    selectedFromItem = value;
                    NotifyOfPropertyChange("SelectedFromItem");
                    NotifyOfPropertyChange("ToItems");
                }
            }
        }

        public IGuidanceObject SelectedToItem
        {
            get => selectedToItem;
            set
            {
                if (selectedToItem != value)
                {
                    selectedToItem = value;
                    NotifyOfPropertyChange("SelectedToItem");
                }
            }
        }

        public IEnumerable<IGuidanceObject> FromItems
        {
            get
            {
                var guidanceObjectService = IoC.Get<IGuidanceObjectService>();
                return guidanceObjectService.AllItems.Where(i => i is IGuidancePoint || i is Guidance3DLine);
            }
        }

        /// <summary>
        /// Narrows the target choices by the from item's kind. A 3D line source may pair only with
        /// 3D lines. A point source may pair with points, routes, 3D lines or DTMs. With no from
        /// item, or one of any other kind, the list is empty.
        /// </summary>
        public IEnumerable<IGuidanceObject> ToItems
        {
            get
            {
                if (selectedFromItem is Guidance3DLine)
                {
                    var guidanceObjectService = IoC.Get<IGuidanceObjectService>();
                    return guidanceObjectService.AllItems.Where(i => i is Guidance3DLine);
                }

                if (selectedFromItem is IGuidancePoint)
                {
                    var guidanceObjectService = IoC.Get<IGuidanceObjectService>();
                    return guidanceObjectService.AllItems.Where(i => i is IGuidancePoint || i is IGuidanceRoute|| i is Guidance3DLine || i is IGuidanceDtm);
                }

                return Enumerable.Empty<GuidanceObject>();
            }
        }

        /// <summary>
        /// Pending changes are reported exactly when CanAdd accepts the current pair, so a save is
        /// offered only for a valid combination.
        /// </summary>
        public override bool HasChanges()
        {
            return CanAdd();
        }

        /// <summary>
        /// Any exception is shown in a message box instead of propagating. If the factory throws,
        /// AddItem is never reached.
        /// </summary>
        public override void SaveChanges()
        {
            try
            {

                var newGuidance = GuidanceCalculationFactory.Create(SelectedFromItem, SelectedToItem);
                guidanceService.AddItem(newGuidance);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void RevertChanges()
        {
            this.TryClose();
        }

        /// <summary>
        /// Checks the target's type first and then the source's. A GuidancePoint, route or DTM
        /// target needs a point source, while a 3D line target also accepts a 3D line source. A
        /// null or unmatched target yields false. For example, a 3D line source with a route target
        /// falls to false.
        /// </summary>
        public bool CanAdd()
        {
            var toItem = SelectedToItem;
            var fromItem = SelectedFromItem;
          
            switch (toItem)
            {
                case GuidancePoint _:
                    return fromItem is IGuidancePoint;
                case Guidance3DLine _:
                    return fromItem is IGuidancePoint || fromItem is Guidance3DLine;
                case IGuidanceRoute _:
                    return fromItem is IGuidancePoint;
                case IGuidanceDtm _:
                    // A non-point source breaks out of the switch and reaches the final false.
                    if(fromItem is IGuidancePoint)
                        return true;
                    break;
            }

            return false;
        }
    }
}
