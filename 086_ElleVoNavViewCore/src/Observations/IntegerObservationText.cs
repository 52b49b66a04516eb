/*
 * Shows an integer observation as one text row written with the default int ToString, so 1500
 * becomes "1500" with no grouping separators.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    internal class IntegerObservationText:ObservationText<IntegerObservation>
    {
        private readonly TextItem<int> intText;

        public IntegerObservationText(TextItem parent): base(parent)
        {
            intText = new TextItem<int>(CreateUniqueName("Integer"), (o) => o.ToString());
            this.AddItem(intText);
        }

        public override void UpdateData(IntegerObservation observation)
        {
            // Null input is dropped before the base update, and no row update is sent.
            if (null == observation)
            {
                return;
            }
            
            base.UpdateData(observation);
            intText.UpdateData(observation.SystemTime, observation.Value);
        }
    }
}
