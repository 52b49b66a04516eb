/*
 * Shows the velocity made good figures of a point-to-point tracking result as four speed children:
 * overall, horizontal, vertical and residual. Each is formatted with ToSpeedDisplayString, and
 * UpdateData copies the four matching values from the result under one system time.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using System;

namespace ElleVo.Guidance.Models
{
    public class VelocityMadeGoodText : TextItem
    {
        private readonly TextItem<Speed> vmgText;
        private readonly TextItem<Speed> horzVmgText;
        private readonly TextItem<Speed> vertVmgText;
        private readonly TextItem<Speed> residualVmgText;

        public VelocityMadeGoodText(IUniqueName item) : base(item)
        {
            // Each child id is this item's id namespaced with the figure's name.
            vmgText = new TextItem<Speed>(UniqueName.CreateForNamespace(Id, "Velocity Made Good"), o => o.ToSpeedDisplayString(), null);
            horzVmgText = new TextItem<Speed>(UniqueName.CreateForNamespace(Id, "Horizontal Velocity Made Good"), o => o.ToSpeedDisplayString(), null);
            vertVmgText = new TextItem<Speed>(UniqueName.CreateForNamespace(Id, "Vertical Velocity Made Good"), o => o.ToSpeedDisplayString(), null);
            residualVmgText = new TextItem<Speed>(UniqueName.CreateForNamespace(Id, "Residual Velocity Made Good"), o => o.ToSpeedDisplayString(), null);

            AddItem(vmgText);
            AddItem(horzVmgText);
            AddItem(vertVmgText);
            AddItem(residualVmgText);
        }//end of VelocityMadeGoodText()

        public void UpdateData(TimeSpan systemTime, PointToPointTracking data)
        {
            // A null result invalidates this item and all four children rather than leaving the
            // previous speeds on display.
            if (data == null)
            {
                InvalidateSelfAndChildren();
                return;
            }

            vmgText.UpdateData(systemTime, data.VMG);
            horzVmgText.UpdateData(systemTime, data.HorzVMG);
            vertVmgText.UpdateData(systemTime, data.VertVMG);
            residualVmgText.UpdateData(systemTime, data.ResidualVMG);
        }//end of UpdateData()

    }//end of class VelocityMadeGoodText
}//end of namespace ElleVo.Guidance.Models
