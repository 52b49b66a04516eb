/*
 * Shows a visual position observation in the grid. Marker count, id and trust appear under
 * "Properties", X, Y and Z under "Position", and roll, pitch and yaw under "Orientation". Each
 * value is read from the current observation and formatted on every get. Update adopts the
 * incoming observation only when it is a VisualPositionObservation.
 */
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("VisualPosition")]
    public class VisualPositionObservationViewModel : ObservationViewModel
    {
        public VisualPositionObservationViewModel(VisualPositionObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Null for any other observation type, and every property dereferences it with no check.
        /// </summary>
        private VisualPositionObservation VisualPositionObservation { get { return Observation as VisualPositionObservation; } }

        [Category("Properties")]
        [DisplayName("Marker Count")]
        public int MarkerCount { get { return VisualPositionObservation.MarkerCount; } }

        [Category("Properties")]
        [DisplayName("Marker Id")]
        public string MarkerId { get { return VisualPositionObservation.MarkerId; } }

        [Category("Properties")]
        [DisplayName("Trust")]
        public string Trust { get { return VisualPositionObservation.Trust.ToString(); } }

        /// <summary>
        /// Metres are formatted to three decimals with a unit suffix; for example, 1.23456 m shows
        /// as "1.235 m", with the current culture's decimal separator.
        /// </summary>
        [Category("Position")]
        [DisplayName("X")]
        public string X { get { return $"{VisualPositionObservation.X.Metres:F3} m"; } }

        [Category("Position")]
        [DisplayName("Y")]
        public string Y { get { return $"{VisualPositionObservation.Y.Metres:F3} m"; } }

        [Category("Position")]
        [DisplayName("Z")]
        public string Z { get { return $"{VisualPositionObservation.Z.Metres:F3} m"; } }

        /// <summary>
        /// Decimal degrees are formatted to two decimals with a degree sign; for example, 12.3456
        /// shows as "12.35°".
        /// </summary>
        [Category("Orientation")]
        [DisplayName("Roll")]
        public string Roll { get { return $"{VisualPositionObservation.Roll.DecimalDegrees:F2}°"; } }

        [Category("Orientation")]
        [DisplayName("Pitch")]
        public string Pitch { get { return $"{VisualPositionObservation.Pitch.DecimalDegrees:F2}°"; } }

        [Category("Orientation")]
        [DisplayName("Yaw")]
        public string Yaw { get { return $"{VisualPositionObservation.Yaw.DecimalDegrees:F2}°"; } }

        public override void Update(Observation obs)
        {
            if (obs is VisualPositionObservation visualObs)
            {
                // Any other observation type is ignored, so the grid keeps the previous position
                // and orientation.
                Observation = visualObs;
            }
        }
    }

}
