/*
 * Mirror of the azimuth group, but driven by a grid bearing. The caller passes the bearing and the
 * convergence, and the true azimuth is derived by adding them. Azimuth and bearing both go through
 * NormalizePositive before display, while the sigma and convergence children use their own
 * formatting.
 */
using ElleVo.Common.Units;
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;

namespace ElleVo.BigTextView.Models
{
    public class BearingText : TextItem
    {
        private readonly TextItem<Angle> azimuthText;
        private readonly TextItem<Angle> bearingText;
        private readonly TextItem<Angle> headingErrorText;
        private readonly GridConvergenceText gridConvergenceText;

        public BearingText(IUniqueName item) : base(item)
        {
            azimuthText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Azimuth (T)"), o => o.NormalizePositive().ToDisplayAngleString());
            bearingText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Bearing (G)"), o => o.NormalizePositive().ToDisplayAngleString());
            headingErrorText = new TextItem<Angle>(UniqueName.CreateForNamespace(Id, "σ Direction"), o => o.ToDisplayAngleString());
            gridConvergenceText = new GridConvergenceText(UniqueName.CreateForNamespace(item.Id, "Convergence"));

            AddItem(azimuthText);
            AddItem(bearingText);
            AddItem(headingErrorText);
            AddItem(gridConvergenceText);
        }

        public TextItem<Angle> AzimuthText => azimuthText;
        public TextItem<Angle> BearingTextItem => bearingText;

        public void UpdateData(TimeSpan systemTime, Angle item, Angle convergence, Angle? headingError = null)
        {
            // Azimuth is bearing plus convergence, so bearing 98° with 2° convergence shows 100°.
            azimuthText.UpdateData(systemTime, item + convergence);
            bearingText.UpdateData(systemTime, item);

            // Unlike the azimuth group, a missing or invalid error does not leave the sigma child
            // as it was; InvalidateSelfAndChildren is called on it instead.
            if (headingError != null && headingError.Value is Angle error && error.IsValid)
                headingErrorText.UpdateData(systemTime, error);
            else
                headingErrorText.InvalidateSelfAndChildren();

            gridConvergenceText.UpdateData(systemTime, convergence);
        }
    }
}
