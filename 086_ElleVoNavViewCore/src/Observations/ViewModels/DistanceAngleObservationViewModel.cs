/*
 * Shows a distance-angle observation's Length and Angle values in the grid, read from the current
 * observation on each get. Update adopts the incoming observation only when it is a
 * DistanceAngleObservation; any other type leaves both values as they were.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Distance/Angle")]
    public class DistanceAngleObservationViewModel : ObservationViewModel
    {
        public DistanceAngleObservationViewModel(DistanceAngleObservation observation)
            : base(observation)
        {
             
        }

        /// <summary>
        /// Null when Observation is another type, and Distance and Angle dereference it with no
        /// check.
        /// </summary>
        private DistanceAngleObservation DistanceAngleObservation { get { return Observation as DistanceAngleObservation; } }

        [Category("Properties")]
        [DisplayName("Distance")]
        public Length Distance { get { return DistanceAngleObservation.Distance; } }

        [Category("Properties")]
        [DisplayName("Angle")]
        public Angle Angle { get { return DistanceAngleObservation.Angle; } }

        public override void Update(Observation observation)
        {
            if (observation is DistanceAngleObservation distanceAngleObs)
            {
                Observation = distanceAngleObs;
            }
        }

    }

}
