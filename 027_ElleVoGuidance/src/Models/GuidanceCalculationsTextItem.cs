/*
 * Keeps one child text item for each calculation in the guidance service. The constructor adds the
 * text items of the existing calculations in name order, then subscribes to ItemAdded and
 * ItemRemoved to add or remove children as the service changes. OnCleanup removes both
 * subscriptions. SortedChildren sorts by name on each read, so calculations added later still
 * appear in alphabetical order.
 */
using System;
using ElleVo.BigTextView.Models;
using System.Diagnostics;
using System.Linq;
using ElleVo.Common.Events;
using ElleVo.Guidance.Calculations;

namespace ElleVo.Guidance.Models
{
  /// <summary>
  /// TextVM meant to display a list of calculations
  /// </summary>
  internal class GuidanceCalculationsTextItem : TextItem
  {
    private readonly IGuidanceServiceEx guidanceService;

    public GuidanceCalculationsTextItem(IGuidanceServiceEx guidanceService) : base(guidanceService)
    {
      // A null service throws before any child is added or any event is subscribed.
      if (guidanceService == null)
        throw new ArgumentNullException();
      this.guidanceService = guidanceService;
      foreach (GuidanceCalculation guidanceCalculation in guidanceService.Items.OrderBy(s => s.Name))
        this.AddItem(guidanceCalculation.TextItem);
      guidanceService.ItemAdded += this.OnGuidanceCalculationAdded;
      guidanceService.ItemRemoved += this.OnGuidanceCalculationRemoved;
    }

    public override System.Collections.Generic.IEnumerable<TextItem> SortedChildren
    {
      get
      {
        // Sorted again on each enumeration, so the order of the underlying Children collection
        // does not matter.
        return base.Children.OrderBy(s => s.Name);
      }
    }

    private void OnGuidanceCalculationAdded(object sender, EventArgs<GuidanceCalculation> e)
    {
      // Events that carry no calculation are ignored.
      if (e.Value == null)
        return;
      try
      {
        this.AddItem(e.Value.TextItem);
      }
      catch (Exception)
      {
        // A failure to add is traced with the calculation's name and not rethrown, so the
        // service's event continues.
        Trace.WriteLine(string.Format("Failed to add guidance text item: {0}", e.Value.Name));
      }
    }

    private void OnGuidanceCalculationRemoved(object sender, EventArgs<GuidanceCalculation> e)
    {
      if (e.Value == null)
        return;
      try
      {
        // Removal looks up the child through the calculation's own TextItem, the same object that
        // was added for it.
        GuidanceCalculationText guidanceCalculationText = e.Value.TextItem;
        this.RemoveItem(guidanceCalculationText);
      }
      catch (Exception)
      {
        Trace.WriteLine(string.Format("Failed to remove guidance text item: {0}", e.Value.Name));
      }
    }

    protected override void OnCleanup()
    {
      guidanceService.ItemAdded -= this.OnGuidanceCalculationAdded;
      guidanceService.ItemRemoved -= this.OnGuidanceCalculationRemoved;
    }
  }
}
