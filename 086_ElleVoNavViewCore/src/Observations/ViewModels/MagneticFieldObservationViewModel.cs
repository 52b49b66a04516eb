/*
 * Shows the X, Y, Z and total components of a magnetic field observation as strings in the grid's
 * "Properties" category. Each component is read from the current observation on every get and
 * formatted with "G". Update adopts the incoming observation only when it is a
 * MagneticFieldObservation.
 */
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Magnetic Field")]
    public class MagneticFieldObservationViewModel : ObservationViewModel
    {
        public MagneticFieldObservationViewModel(MagneticFieldObservation observation)
            : base(observation)
        {
        }

        private MagneticFieldObservation MagneticFieldObservation { get { return Observation as MagneticFieldObservation; } }

        /// <summary>
        /// "G" picks the shorter of fixed-point and scientific notation, so very small or very
        /// large values switch to exponents; for example, a double of 0.00001 shows as "1E-05".
        /// </summary>
        [Category("Properties")]
        [DisplayName("X")]
        public string X { get { return MagneticFieldObservation.X.ToString("G"); } }

        [Category("Properties")]
        [DisplayName("Y")]
        public string Y { get { return MagneticFieldObservation.Y.ToString("G"); } }

        [Category("Properties")]
        [DisplayName("Z")]
        public string Z { get { return MagneticFieldObservation.Z.ToString("G"); } }

        [Category("Properties")]
        [DisplayName("Total")]
        public string Total { get { return MagneticFieldObservation.Total.ToString("G"); } }

        public override void Update(Observation observation)
        {
            if (observation is MagneticFieldObservation magneticFieldObs)
            {
                Observation = magneticFieldObs;
            }
        }
    }

}
