/*
 * Shows a string observation as one text row whose formatter returns the value unchanged, so the
 * text passes straight through.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    internal class StringObservationText: ObservationText<StringObservation>
    {
        private readonly TextItem<string> stringText;
        public StringObservationText(TextItem parent) : base(parent)
        {
            stringText = new TextItem<string>(CreateUniqueName("String"), (o) => o);
            this.AddItem(stringText);
        }

        public override void UpdateData(StringObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            // The base update runs first, then the row gets the value with the observation's
            // SystemTime; a null observation skips both.
            base.UpdateData(observation);
            stringText.UpdateData(observation.SystemTime, observation.Value);
        }
    }
}
