/*
 * Summarises an imaging observation for the property grid, grouped by category: acquisition start
 * and end times, rigid body translation and rotation components, and the element counts of the
 * Cartesian and spherical collections. Each property reads the current observation on every get.
 * Null-conditional chains turn a missing transform, translation, rotation or collection into "--"
 * instead of throwing. Update adopts the incoming observation only when it is an
 * ImagingObservation.
 */
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Imaging")]
    public class ImagingObservationViewModel : ObservationViewModel
    {
        public ImagingObservationViewModel(ImagingObservation observation)
            : base(observation)
        {
        }

        private ImagingObservation ImagingObservation => Observation as ImagingObservation;

        /// <summary>
        /// Start and end times use their type's default ToString, with no explicit format.
        /// </summary>
        [Category("Aquistion Timing")]
        [DisplayName("Start")]
        public string AcquisitionStartTime => ImagingObservation.AcquisitionStartTime.ToString();

        [Category("Aquistion Timing")]
        [DisplayName("End")]
        public string AcquisitionEndTime => ImagingObservation.AcquisitionEndTime.ToString();

        /// <summary>
        /// If RigidBodyTransform or Translation is null the chain yields null and ?? gives "--";
        /// for example, a translation with X of 1.5 shows "1.5", and no transform at all shows
        /// "--".
        /// </summary>
        [Category("Rigid Body Translation (m)")]
        [DisplayName("X")]
        public string TranslationX => ImagingObservation.RigidBodyTransform?.Translation?.X.ToString() ?? "--";

        [Category("Rigid Body Translation (m)")]
        [DisplayName("Y")]
        public string TranslationY => ImagingObservation.RigidBodyTransform?.Translation?.Y.ToString() ?? "--";

        [Category("Rigid Body Translation (m)")]
        [DisplayName("Z")]
        public string TranslationZ => ImagingObservation.RigidBodyTransform?.Translation?.Z.ToString() ?? "--";

        /// <summary>
        /// The rotation is shown as its four components W, X, Y and Z, each with the same "--"
        /// fallback.
        /// </summary>
        [Category("Rigid Body Rotation (rads)")]
        [DisplayName("W")]
        public string RotationW => ImagingObservation.RigidBodyTransform?.Rotation?.W.ToString() ?? "--";

        [Category("Rigid Body Rotation (rads)")]
        [DisplayName("X")]
        public string RotationX => ImagingObservation.RigidBodyTransform?.Rotation?.X.ToString() ?? "--";

        [Category("Rigid Body Rotation (rads)")]
        [DisplayName("Y")]
        public string RotationY => ImagingObservation.RigidBodyTransform?.Rotation?.Y.ToString() ?? "--";

        [Category("Rigid Body Rotation (rads)")]
        [DisplayName("Z")]
        public string RotationZ => ImagingObservation.RigidBodyTransform?.Rotation?.Z.ToString() ?? "--";

        /// <summary>
        /// Only the number of elements is shown, not the values; a null collection shows "--" and
        /// an empty one shows "0".
        /// </summary>
        [Category("Cartesian (Count)")]
        [DisplayName("X")]
        public string CartesianX => ImagingObservation.CartesianX?.Count.ToString() ?? "--";

        [Category("Cartesian (Count)")]
        [DisplayName("Y")]
        public string CartesianY => ImagingObservation.CartesianY?.Count.ToString() ?? "--";

        [Category("Cartesian (Count)")]
        [DisplayName("Z")]
        public string CartesianZ => ImagingObservation.CartesianZ?.Count.ToString() ?? "--";

        [Category("Spherical (Count)")]
        [DisplayName("Range")]
        public string SphericalRange => ImagingObservation.SphericalRange?.Count.ToString() ?? "--";

        [Category("Spherical (Count)")]
        [DisplayName("Azimuth")]
        public string SphericalAzimuth => ImagingObservation.SphericalAzimuth?.Count.ToString() ?? "--";

        [Category("Spherical (Count)")]
        [DisplayName("Elevation")]
        public string SphericalElevation => ImagingObservation.SphericalElevation?.Count.ToString() ?? "--";

        public override void Update(Observation observation)
        {
            if (observation is ImagingObservation imagingObs)
            {
                // An observation of any other type is ignored, so the grid keeps showing the
                // previous imaging data.
                Observation = imagingObs;
            }
        }
    }
}
