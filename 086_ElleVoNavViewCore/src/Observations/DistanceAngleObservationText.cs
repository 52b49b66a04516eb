/*
 * Shows a distance-and-angle observation as two rows, a length and an angle, each with its own
 * unit formatter. Both are updated from the same observation, after the base update.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    internal class DistanceAngleObservationText: ObservationText<DistanceAngleObservation>
    {
        private readonly TextItem<Length> distanceText;
        private readonly TextItem<Angle> angleText;

        public DistanceAngleObservationText(TextItem parent) : base(parent)
        {
            distanceText = new TextItem<Length>(CreateUniqueName("Distance"), (o) => o.ToDistanceString());
            angleText = new TextItem<Angle>(CreateUniqueName("Angle"), (o) => o.ToDisplayAngleString());

            AddItem(distanceText);
            AddItem(angleText);
        }

        public override void UpdateData(DistanceAngleObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            // Null observations return before this point; otherwise both rows are stamped with the
            // observation's SystemTime, keeping the distance and angle of one reading together.
            base.UpdateData(observation);
            distanceText.UpdateData(observation.SystemTime, observation.Distance);
            angleText.UpdateData(observation.SystemTime, observation.Angle);
        }
    }
}
