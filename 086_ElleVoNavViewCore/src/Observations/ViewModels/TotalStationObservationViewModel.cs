/*
 * Shows a TotalStationObservation as six text rows: slope distance, vertical angle and horizontal
 * angle, each paired with its accuracy. Every value is converted with its type's own ToString,
 * with no extra formatting here. Update swaps in only another TotalStationObservation. The typed
 * accessor casts the base class field back on each read, so all six rows describe the same
 * measurement.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// ViewModel for the Total Station Observation
    /// </summary>
    [DisplayName("Total Station")]
    public class TotalStationObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalStationObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public TotalStationObservationViewModel(TotalStationObservation observation)
            : base(observation)
        {
        }

        private TotalStationObservation TotalStationObservation
        {
            get { return this.observation as TotalStationObservation; }
        }

        [Category("Properties")]
        [DisplayName("Slope Distance")]
        public string SlopeDistance
        {
            // Slope distance and its accuracy come straight from the observation with plain
            // ToString.
            get { return this.TotalStationObservation.SlopeDistance.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Slope Distance Accuracy")]
        public string SlopeDistanceAccuracy
        {
            get { return this.TotalStationObservation.SlopeDistanceAccuracy.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Vertical Angle")]
        public string VerticalAngle
        {
            get { return this.TotalStationObservation.VerticalAngle.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Vertical Angle Accuracy")]
        public string VerticalAngleAccuracy
        {
            get { return this.TotalStationObservation.VerticalAngleAccuracy.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Horizontal Angle")]
        public string HorizontalAngle
        {
            get { return this.TotalStationObservation.HorizontalAngle.ToString(); }
        }

        [Category("Properties")]
        [DisplayName("Horizontal Angle Accuracy")]
        public string HorizontalAngleAngleAccuracy
        {
            // The property name HorizontalAngleAngleAccuracy differs from its source,
            // HorizontalAngleAccuracy. Bindings by name must use the property name, while the grid
            // shows the DisplayName.
            get { return this.TotalStationObservation.HorizontalAngleAccuracy.ToString(); }
        }

        /// <summary>
        /// Null or any other observation type is ignored, and the previous measurement stays
        /// displayed.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as TotalStationObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
