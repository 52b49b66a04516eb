/*
 * Displays one grid convergence angle in two sign conventions: the value as given under the
 * Gauss-Bomford label, and its negation under the Survey label. Both use Angle.ToString rather
 * than the display angle helper.
 */
using ElleVo.Common.Units;
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;

namespace ElleVo.BigTextView.Models
{
    public class GridConvergenceText : TextItem
    {
        private readonly TextItem<Angle> gaussBomfordText;
        private readonly TextItem<Angle> surveyText;

        public GridConvergenceText(IUniqueName item) : base(item)
        {
            gaussBomfordText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Gauss-Bomford"), o => o.ToString());
            surveyText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Survey"), o => o.ToString());

            AddItem(gaussBomfordText);
            AddItem(surveyText);
        }

        public void UpdateData(TimeSpan systemTime, Angle item)
        {
            gaussBomfordText.UpdateData(systemTime, item);
            // Negates through decimal degrees, so 1.5° becomes -1.5°.
            surveyText.UpdateData(systemTime, Angle.FromDegrees(-item.DecimalDegrees));
        }
    }
}
