/*
 * Shows a DTM clearance guidance calculation as three text rows: the source point, the DTM
 * elevation and the clearance length. The constructor builds the rows, adds them as children,
 * subscribes to the calculation's Updated event and refreshes once, so the rows hold data before
 * any event arrives. Each refresh pushes the current calculation state into the rows, stamped with
 * that state's system time, or invalidates this item and its children when the state is missing or
 * Invalid. OnCleanup removes the subscription, so later updates no longer reach this object.
 */
using System;
using System.Collections.Generic;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Framework;

namespace ElleVo.Guidance.Models
{
  internal class DtmClearanceGuidanceText : GuidanceCalculationText
  {
    private readonly GuidancePointText fromPointText;
    private readonly ElevationText dtmElevationText;
    private readonly TextItem<Length> clearanceText;

    public DtmClearanceGuidance GuidanceCalculation { get; }

    public DtmClearanceGuidanceText(DtmClearanceGuidance item)
      : base(item)
    {
      GuidanceCalculation = item;
      fromPointText =
        new GuidancePointText(UniqueName.CreateForNamespace(base.Id, "From"));
      dtmElevationText =
        new ElevationText(UniqueName.CreateForNamespace(base.Id, "DTM Elevation"), true);
      // The clearance is shown as text through ToDistanceString.
      clearanceText = new TextItem<Length>(
        UniqueName.CreateForNamespace(item.Id, "Clearance"), o => o.ToDistanceString());
      base.AddItem(fromPointText);
      base.AddItem(dtmElevationText);
      base.AddItem(clearanceText);
      // The subscription is made before the first refresh, and the refresh reads the calculation's
      // current state directly.
      GuidanceCalculation.Updated += OnGuidanceCalculationUpdated;
      IsTemplateable = true;
      UpdateCalculation(GuidanceCalculation);
    }

    public override string DisplayName
    {
      get
      {
        return "DTM Clearance";
      }
    }

    private void OnGuidanceCalculationUpdated(object sender, EventArgs e)
    {
      // If the sender is not a DtmClearanceGuidance, the cast yields null and the refresh returns
      // without changing anything.
      UpdateCalculation(sender as DtmClearanceGuidance);
    }

    private void UpdateCalculation(DtmClearanceGuidance calc)
    {
      if (calc == null)
        return;
      // Any exception raised while updating is swallowed, so the rows keep their previous values.
      try
      {
        DtmClearanceCalculationState calculationState = calc.CalculationState;
        if (calculationState != null && calculationState != DtmClearanceCalculationState.Invalid)
        {
          this.fromPointText.UpdateData(calculationState.SystemTime, calc.FromItem as IGuidancePoint);
          this.dtmElevationText.UpdateData(calculationState.SystemTime, calculationState.DtmElevation);
          this.clearanceText.UpdateData(calculationState.SystemTime, calculationState.Clearance);
        }
        else
          this.InvalidateSelfAndChildren();
      }
      catch
      {
      }
    }

    public override string ConfigureItemLabel
    {
      get
      {
        // The constructor sets IsTemplateable to true, so this label is used unless the flag is
        // cleared later.
        if (IsTemplateable)
          return "Configure DTM Clearance";
        return base.ConfigureItemLabel;
      }
    }

    public override void Configure()
    {
      if (IsTemplateable)
      {
        // Opens the configuration dialog with OK, Cancel and Apply buttons, owned by the main
        // window, kept out of the taskbar and sized to its content.
        DialogHelper.ShowDialog(new ConfigureDtmClearanceGuidanceViewModel(GuidanceCalculation,
            DialogButtons.OK | DialogButtons.Cancel | DialogButtons.Apply),
             null,
            new Dictionary<string, object>
            {
              {
                "ShowInTaskbar",
                false
              },
              {
                "Owner",
                System.Windows.Application.Current.MainWindow
              },
              {
                "SizeToContent",
                System.Windows.SizeToContent.WidthAndHeight
              }
            });
      }
      else
        base.Configure();
    }

    public override bool CanConfigure()
    {
      // Only a supervisor may configure this item.
      return Security.IsSupervisor;
    }

    protected override void OnCleanup()
    {
      GuidanceCalculation.Updated -= OnGuidanceCalculationUpdated;
    }
  }
}
