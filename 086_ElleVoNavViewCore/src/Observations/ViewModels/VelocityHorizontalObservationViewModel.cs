/*
 * Shows a VelocityHorizontalObservation as two Speed rows, velocity X and Y, plus its reference
 * frame. Update keeps only VelocityHorizontalObservation instances in the base class field, and
 * the typed accessor casts them back for each row.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.Common.Units;

    /// <summary>
    /// ViewModel for the VelocityHorizontalObservation Observation
    /// </summary>
    [DisplayName("Horizontal Velocity")]
    public class VelocityHorizontalObservationViewModel : ObservationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityHorizontalObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public VelocityHorizontalObservationViewModel(VelocityHorizontalObservation observation)
            : base(observation)
        {
        }

        private VelocityHorizontalObservation VelocityHorizontalObservation
        {
            get { return this.observation as VelocityHorizontalObservation; }
        }

        /// <summary>
        /// This property carries no Category or DisplayName attribute. Unlike the velocity rows, it
        /// is not grouped under Properties and appears under its own name, ReferenceFrame.
        /// </summary>
        public ReferenceFrame ReferenceFrame
        {
            get { return this.VelocityHorizontalObservation.ReferenceFrame; }
        }

        [Category("Properties")]
        [DisplayName("Velocity X")]
        public Speed X
        {
            get { return this.VelocityHorizontalObservation.VelocityX; }
        }

        [Category("Properties")]
        [DisplayName("Velocity Y")]
        public Speed Y
        {
            get { return this.VelocityHorizontalObservation.VelocityY; }
        }

        /// <summary>
        /// Null or any other observation type leaves the rows unchanged.
        /// </summary>
        public override void Update(Observation observation)
        {
            var obs = observation as VelocityHorizontalObservation;
            if (obs != null)
            {
                this.Observation = obs;
            }
        }
    }
}
