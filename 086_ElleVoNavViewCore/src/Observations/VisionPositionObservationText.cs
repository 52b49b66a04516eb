/*
 * Maps a visual position observation onto nine text rows and refreshes them from each new
 * observation. The constructor creates every row with its own value-to-string formatter and hands
 * it to the base through AddItem; UpdateData later pushes the matching observation value into each
 * row. The observation's standard deviations, marker attitude and MEMS roll and pitch get no row
 * here.
 */
namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Units;

    /// <summary>
    /// Shows a visual position fix: marker id and count, trust, the X, Y and Z position and the
    /// roll, pitch and yaw, all stamped with the observation's SystemTime.
    /// </summary>
    internal class VisionPositionObservationText : ObservationText<VisualPositionObservation>
    {
        /// <summary>
        /// The fields keep each row so that UpdateData can still reach it after AddItem has handed
        /// it to the base.
        /// </summary>
        private readonly TextItem<string> markerIdText;
        private readonly TextItem<int> markerCountText;
        private readonly TextItem<int> trustText;
        private readonly TextItem<Length> xText;
        private readonly TextItem<Length> yText;
        private readonly TextItem<Length> zText;
        private readonly TextItem<Angle> rollText;
        private readonly TextItem<Angle> pitchText;
        private readonly TextItem<Angle> yawText;

        public VisionPositionObservationText(TextItem parent) : base(parent)
        {
            // A null MarkerId is shown as an empty string, so this row's formatter never returns
            // null.
            markerIdText = new TextItem<string>(CreateUniqueName("MarkerId", "Marker Id"), o => o ?? string.Empty);
            markerCountText = new TextItem<int>(CreateUniqueName("MarkerCount", "Marker Count"), o => o.ToString());
            trustText = new TextItem<int>(CreateUniqueName("Trust"), o => o.ToString());
            xText = new TextItem<Length>(CreateUniqueName("X"), o => o.ToDistanceString());
            yText = new TextItem<Length>(CreateUniqueName("Y"), o => o.ToDistanceString());
            zText = new TextItem<Length>(CreateUniqueName("Z"), o => o.ToDistanceString());
            rollText = new TextItem<Angle>(CreateUniqueName("Roll"), o => o.ToDisplayAngleString());
            pitchText = new TextItem<Angle>(CreateUniqueName("Pitch"), o => o.ToDisplayAngleString());
            yawText = new TextItem<Angle>(CreateUniqueName("Yaw"), o => o.ToDisplayAngleString());

            AddItem(markerIdText);
            AddItem(markerCountText);
            AddItem(trustText);
            AddItem(xText);
            AddItem(yText);
            AddItem(zText);
            AddItem(rollText);
            AddItem(pitchText);
            AddItem(yawText);
        }

        public override void UpdateData(VisualPositionObservation observation)
        {
            // A null observation returns before base.UpdateData runs, so the base and every row
            // keep their previous values.
            if (observation == null)
            {
                return;
            }

            // The base receives the observation first; every row then gets the same SystemTime, so
            // an observation at 12 s stamps all nine rows with 12 s.
            base.UpdateData(observation);
            markerIdText.UpdateData(observation.SystemTime, observation.MarkerId);
            markerCountText.UpdateData(observation.SystemTime, observation.MarkerCount);
            trustText.UpdateData(observation.SystemTime, observation.Trust);
            xText.UpdateData(observation.SystemTime, observation.X);
            yText.UpdateData(observation.SystemTime, observation.Y);
            zText.UpdateData(observation.SystemTime, observation.Z);
            rollText.UpdateData(observation.SystemTime, observation.Roll);
            pitchText.UpdateData(observation.SystemTime, observation.Pitch);
            yawText.UpdateData(observation.SystemTime, observation.Yaw);
        }
    }
}
