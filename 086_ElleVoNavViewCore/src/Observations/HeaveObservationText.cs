/*
 * Shows a heave observation as two length rows, the heave itself and its sigma. Both are formatted
 * as distances and refreshed together from one observation with a shared SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    internal class HeaveObservationText: ObservationText<HeaveObservation>
    {
        private readonly TextItem<Length> heaveText;
        private readonly TextItem<Length> heaveSigmaText;

        public HeaveObservationText(TextItem parent) : base(parent)
        {
            heaveText = new TextItem<Length>(CreateUniqueName("Heave"), (o) => o.ToDistanceString());
            heaveSigmaText = new TextItem<Length>(CreateUniqueName("σ Heave"), (o) => o.ToDistanceString());

            AddItem(heaveText);
            AddItem(heaveSigmaText);
        }

        public override void UpdateData(HeaveObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            // Null observations return before this point, so neither the base nor either row sees
            // them; otherwise the base update always comes before the row updates.
            base.UpdateData(observation);
            heaveText.UpdateData(observation.SystemTime, observation.Heave);
            heaveSigmaText.UpdateData(observation.SystemTime, observation.SigmaHeave);
        }
    }
}
