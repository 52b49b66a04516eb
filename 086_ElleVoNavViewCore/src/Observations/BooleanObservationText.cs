/*
 * Shows a boolean observation as one text row added under the given parent, refreshing it with the
 * observation's value and system time on each update; the formatter writes "True" or "False".
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;

    internal class BooleanObservationText: ObservationText<BooleanObservation>
    {
        private readonly TextItem<bool> booleanText;

        public BooleanObservationText(TextItem parent) : base(parent)
        {
            booleanText = new TextItem<bool>(CreateUniqueName("Boolean", parent.Name), (o) => o.ToString());
            this.AddItem(booleanText);
        }
        public override void UpdateData(BooleanObservation observation)
        {
            // A null observation is ignored entirely: neither the base update nor the row is
            // touched.
            if (null == observation)
            {
                return;
            }
            
            base.UpdateData(observation);
            booleanText.UpdateData(observation.SystemTime, observation.Value);
        }
    }
}
