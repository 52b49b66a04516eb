/*
 * Keeps two distance text items, Surge and Sway, under a parent text item and refreshes them from
 * each surge and sway observation, both stamped with its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Units;

    /// <summary>
    /// Shows surge and sway as distances, both stamped with the observation's SystemTime.
    /// </summary>
    internal class SurgeSwayObservationText : ObservationText<SurgeSwayObservation>
    {
        private readonly TextItem<Length> surgeText;
        private readonly TextItem<Length> swayText;

        public SurgeSwayObservationText(TextItem parent) : base(parent)
        {
            surgeText = new TextItem<Length>(CreateUniqueName("Surge"), o => o.ToDistanceString());
            swayText = new TextItem<Length>(CreateUniqueName("Sway"), o => o.ToDistanceString());

            AddItem(surgeText);
            AddItem(swayText);
        }

        public override void UpdateData(SurgeSwayObservation observation)
        {
            // A null observation is dropped, so the base and both items keep showing the previous
            // values.
            if (observation == null)
            {
                return;
            }

            base.UpdateData(observation);
            // Both items take the same SystemTime, so surge and sway always show one observation's
            // time.
            surgeText.UpdateData(observation.SystemTime, observation.Surge);
            swayText.UpdateData(observation.SystemTime, observation.Sway);
        }
    }
}
