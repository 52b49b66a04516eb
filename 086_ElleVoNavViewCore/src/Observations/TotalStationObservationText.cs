/*
 * Shows a total-station observation as three rows: horizontal angle, vertical angle and slope
 * distance. The angles go through the display-angle formatter and the distance through the
 * distance formatter. All three are refreshed from one observation. Unlike the other observation
 * texts here, this class is public.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Interfaces;
    using ElleVo.Common.Units;

    public class TotalStationObservationText: ObservationText<TotalStationObservation>
    {
        private readonly TextItem<Angle> horizontalAngleText;
        private readonly TextItem<Angle> verticalAngleText;
        private readonly TextItem<Length> slopeDistanceText;

        public TotalStationObservationText(TextItem parent) : base(parent)
        {
            horizontalAngleText = new TextItem<Angle>(CreateUniqueName("HorizontalAngle", "Horizontal Angle"), (o) => o.ToDisplayAngleString());
            verticalAngleText = new TextItem<Angle>(CreateUniqueName("VerticalalAngle", "Vertical Angle"), (o) => o.ToDisplayAngleString());
            slopeDistanceText = new TextItem<Length>(CreateUniqueName("SlopeDistance", "Slope Distance"), (o) => o.ToDistanceString());

            AddItem(horizontalAngleText);
            AddItem(verticalAngleText);
            AddItem(slopeDistanceText);
        }

        public override void UpdateData(TotalStationObservation observation)
        {
            if (null == observation)
            {
                return;
            }
            
            // A null observation returns before this point; otherwise the base update runs first,
            // and all three rows get the same SystemTime, keeping the angles and distance of one
            // measurement together.
            base.UpdateData(observation);
            horizontalAngleText.UpdateData(observation.SystemTime, observation.HorizontalAngle);
            verticalAngleText.UpdateData(observation.SystemTime, observation.VerticalAngle);
            slopeDistanceText.UpdateData(observation.SystemTime, observation.SlopeDistance);
        }
    }
}
