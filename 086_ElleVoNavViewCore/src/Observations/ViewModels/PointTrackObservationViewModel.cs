/*
 * Shows a PointTrackObservation's range, bearing and north, east and elevation deltas in the
 * "Point Track" category, all as unit-typed values read from the held observation. None of them
 * has a DisplayName, so the member names are shown.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Track to Point")]
    public class PointTrackObservationViewModel : ObservationViewModel
    {
        public PointTrackObservationViewModel(PointTrackObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Yields null when the held observation is another type, and every property below then
        /// throws.
        /// </summary>
        private PointTrackObservation PointTrackObservation =>
            observation as PointTrackObservation;

        [Category("Point Track")]
        public Length Range => PointTrackObservation.Range;

        [Category("Point Track")]
        public Angle Bearing => PointTrackObservation.Bearing;
        
        [Category("Point Track")]
        public Length DeltaNorth => PointTrackObservation.DeltaNorth;
        
        [Category("Point Track")]
        public Length DeltaEast => PointTrackObservation.DeltaEast;
        
        [Category("Point Track")]
        public Length DeltaElevation => PointTrackObservation.DeltaElevation;
        
        /// <summary>
        /// Accepts only a PointTrackObservation; null and other types leave the current observation
        /// unchanged.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is PointTrackObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
