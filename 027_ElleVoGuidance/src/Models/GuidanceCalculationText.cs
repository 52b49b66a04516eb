/*
 * Base text node for a guidance calculation: it wraps the calculation as a TextItem and gives it
 * one child that shows the calculation's attributes, named "Attributes" within this item's Id.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Views;
using ElleVo.Guidance.ViewModels;
using ElleVo.Framework;
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Guidance.Models
{
    /// <summary>
    /// Generic string text for items
    /// </summary>
    public class GuidanceCalculationText : TextItem
    {
        protected readonly GuidanceCalculationAttributesText attributesText;

        public GuidanceCalculationText(GuidanceCalculation item)
            : base(item)
        {
            // Added in the base constructor, so it comes before every child that a derived
            // constructor adds.
            this.attributesText = new GuidanceCalculationAttributesText(UniqueName.CreateForNamespace(Id, "Attributes"), item);
            AddItem(attributesText);
        }

        public GuidanceCalculationAttributesText AttributesText => this.attributesText;
    }
}
