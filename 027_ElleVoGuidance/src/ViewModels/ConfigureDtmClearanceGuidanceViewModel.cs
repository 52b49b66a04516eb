/*
 * Edits a DTM clearance guidance calculation. The constructor copies the calculation's from item,
 * to item, clearance direction, heading offset and horizontal search range into local properties,
 * and it builds 2D and 3D graphics sub-view-models from Graphics and Graphics3D. Edits stay local
 * until SaveChanges writes them back onto the calculation and then calls the base save.
 * RevertChanges reloads them from the calculation before the base revert. HasChanges combines the
 * base check with a field-by-field comparison against the calculation.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Guidance.ViewModels
{
    internal class ConfigureDtmClearanceGuidanceViewModel : ConfigureGuidanceCalculationViewModel
    {
        private DtmClearanceDirection dtmVertClearanceDirection;
        private Angle headingOffset;
        private Length horizontalSearchRange;

        public ConfigureDtmClearanceGuidanceViewModel(DtmClearanceGuidance guidanceCalculation, DialogButtons dialogButtons = DialogButtons.Ok | DialogButtons.Cancel) : base(guidanceCalculation, dialogButtons)
        {
            DisplayName = "DTM Vertical Clearance";

            SelectedFromItem = guidanceCalculation.FromItem;
            SelectedToItem = guidanceCalculation.ToItem;
            // Going through the property setter here also raises HorizontalConfigVisibility, so
            // the initial panel state matches the loaded direction.
            DtmClearanceDirection= guidanceCalculation.DtmClearanceDirection;
            HeadingOffset= guidanceCalculation.HeadingOffset;
            HorizontalSearchRange= guidanceCalculation.HorizontalSearchRange;

            ConfigureCalculationGraphicsViewModel = ConfigureCalculationGraphicsViewModelFactory.Create(guidanceCalculation.Graphics);
            ConfigureCalculationGraphics3DViewModel = new ConfigureCalculationGraphics3DViewModel(guidanceCalculation.Graphics3D);
        }

        /// <summary>
        /// Casts the base calculation back to DtmClearanceGuidance for the comparison, save and
        /// revert members below.
        /// </summary>
        public DtmClearanceGuidance DtmVerticalClearanceGuidance => GuidanceCalculation as DtmClearanceGuidance;

        /// <summary>
        /// Only points are offered as sources for this calculation.
        /// </summary>
        public IEnumerable<IGuidanceObject> FromItems
        {
            get
            {
                var guidanceObjectService = IoC.Get<IGuidanceObjectService>();
                return guidanceObjectService.AllItems.Where(i => i is IGuidancePoint);
            }
        }

        /// <summary>
        /// Value and label pairs for a direction picker. A fresh sequence of two tuples is produced
        /// on each enumeration.
        /// </summary>
        public IEnumerable<System.Tuple<DtmClearanceDirection, string>> DtmClearanceDirections
        {
            get
            {
                yield return new System.Tuple<DtmClearanceDirection, string>(DtmClearanceDirection.Vertical, "Vertical");
                yield return new System.Tuple<DtmClearanceDirection, string>(DtmClearanceDirection.Horizontal, "Horizontal");
            }
        }

        public DtmClearanceDirection DtmClearanceDirection
        {
            get => dtmVertClearanceDirection;
            // Always raises HorizontalConfigVisibility as well, even for an unchanged value, so
            // the horizontal-only settings show or hide as the direction changes.
            set
            {
                dtmVertClearanceDirection = value;
                NotifyOfPropertyChange(nameof(DtmClearanceDirection));
                NotifyOfPropertyChange(nameof(HorizontalConfigVisibility));
            }
        }

        public Visibility HorizontalConfigVisibility
        {
            get
            {
                // Any direction other than Horizontal, for example Vertical, collapses the
                // horizontal settings.
                if (DtmClearanceDirection != DtmClearanceDirection.Horizontal)
                    return Visibility.Collapsed;

                return Visibility.Visible;

            }
        }

        public Angle HeadingOffset
        {
            get => headingOffset;
            set
            {
                headingOffset = value;
                NotifyOfPropertyChange(nameof(HeadingOffset));
            }
        }

        public Length HorizontalSearchRange
        {
            get => horizontalSearchRange;
            set
            {
                horizontalSearchRange = value;
                NotifyOfPropertyChange(nameof(HorizontalSearchRange));
            }
        }

        /// <summary>
        /// The to item is not part of this comparison, so a change only to SelectedToItem counts
        /// only if the base check reports it.
        /// </summary>
        public override bool HasChanges()
        {
            return base.HasChanges() ||
                    DtmVerticalClearanceGuidance.FromItem != SelectedFromItem ||
                    dtmVertClearanceDirection != DtmVerticalClearanceGuidance.DtmClearanceDirection ||
                    headingOffset != DtmVerticalClearanceGuidance.HeadingOffset ||
                    HorizontalSearchRange != DtmVerticalClearanceGuidance.HorizontalSearchRange;
        }

        public override void SaveChanges()
        {
            // The as cast passes null for any from item that is not an IGuidancePoint. All four
            // local values are written before base.SaveChanges runs.
            DtmVerticalClearanceGuidance.SetTrackFromItem(SelectedFromItem as IGuidancePoint);
            DtmVerticalClearanceGuidance.HeadingOffset = this.HeadingOffset;
            DtmVerticalClearanceGuidance.DtmClearanceDirection = this.DtmClearanceDirection;
            DtmVerticalClearanceGuidance.HorizontalSearchRange= this.HorizontalSearchRange;

            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            // Assigns through the property setters so that each reload is announced, and restoring
            // the direction also updates the horizontal panel's visibility.
            SelectedFromItem = DtmVerticalClearanceGuidance.FromItem;
            HeadingOffset= DtmVerticalClearanceGuidance.HeadingOffset;
            DtmClearanceDirection= DtmVerticalClearanceGuidance.DtmClearanceDirection;
            HorizontalSearchRange= DtmVerticalClearanceGuidance.HorizontalSearchRange;

            base.RevertChanges();
        }
    }
}
