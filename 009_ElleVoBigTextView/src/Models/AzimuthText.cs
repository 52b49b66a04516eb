/*
 * Shows one direction as a group of child texts: true azimuth, grid bearing, a direction sigma,
 * and grid convergence in two sign conventions. Callers pass either azimuth plus convergence
 * (UpdateData) or azimuth plus bearing (UpdateDataEx). The missing third value is then derived
 * from the relation bearing = azimuth − convergence, so both paths fill the same four children.
 */
using ElleVo.Common.Units;
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;

namespace ElleVo.BigTextView.Models
{
    public class AzimuthText : TextItem
    {
        private readonly TextItem<Angle> azimuthText;
        private readonly TextItem<Angle> bearingText;
        private readonly TextItem<Angle> headingErrorText;
        private readonly GridConvergenceText gridConvergenceText;

        public AzimuthText(IUniqueName item) : base(item)
        {
            azimuthText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Azimuth (T)"), o => o.ToDisplayAngleString());
            bearingText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Bearing (G)"), o => o.ToDisplayAngleString());
            gridConvergenceText = new GridConvergenceText(UniqueName.CreateForNamespace(item.Id, "Convergence"));
            headingErrorText = new TextItem<Angle>(UniqueName.CreateForNamespace(Id, "σ Direction"), o => o.ToDisplayAngleString());
            
            AddItem(azimuthText);
            AddItem(bearingText);
            AddItem(headingErrorText);
            AddItem(gridConvergenceText);
        }

        /// <summary>
        /// Azimuth is shown as given and bearing as azimuth minus convergence. For example, 100°
        /// with 2° convergence shows a 98° bearing. When headingError is null the sigma child is
        /// not updated at all.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, Angle item, Angle convergence, Angle? headingError = null)
        {
            azimuthText.UpdateData(systemTime, item);
            bearingText.UpdateData(systemTime, item - convergence);

            if (headingError is Angle error)
                headingErrorText.UpdateData(systemTime, error);

            gridConvergenceText.UpdateData(systemTime, convergence);
        }

        public void UpdateDataEx(TimeSpan systemTime, Angle azimuth, Angle bearing, Angle? headingError = null)
        {
            azimuthText.UpdateData(systemTime, azimuth);
            bearingText.UpdateData(systemTime, bearing);

            if (headingError is Angle error)
                headingErrorText.UpdateData(systemTime, error);

            // Convergence is recovered from the same relation, so azimuth 100° and bearing 98°
            // display a 2° convergence.
            gridConvergenceText.UpdateData(systemTime, azimuth - bearing);
        }
    }
}
