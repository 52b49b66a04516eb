/*
 * Shows a distance observation as the distance and its sigma, both formatted as Length values by
 * ToDistanceString. The rows are created and registered in the constructor. Each UpdateData call
 * writes the observation's Distance and SigmaDistance into them with its SystemTime.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class DistanceObservationText : ObservationText<DistanceObservation>
    {
        readonly TextItem<Length> distanceText;
        readonly TextItem<Length> distanceSigmaText;

        public DistanceObservationText(TextItem parent)
            : base(parent)
        {
            distanceText = new TextItem<Length>(CreateUniqueName("Distance"),
                           o => o.ToDistanceString());
            distanceSigmaText = new TextItem<Length>(CreateUniqueName("σ Distance"),
                           o => o.ToDistanceString());

            AddItem(distanceText);
            AddItem(distanceSigmaText);
        }

        public override void UpdateData(DistanceObservation observation)
        {
            // On null the method exits before the base call, so nothing changes and the earlier
            // values stay shown.
            if (observation == null) { return; }
            base.UpdateData(observation);

            distanceText.UpdateData(observation.SystemTime, observation.Distance);
            distanceSigmaText.UpdateData(observation.SystemTime, observation.SigmaDistance);
        }
    }

}
