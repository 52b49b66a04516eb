using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// View model for editing a horizontal velocity
    /// </summary>
    public class EditVelocityHorizontalSourceViewModel : EditObservationSourceViewModel<VelocityHorizontalObservation>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditVelocityHorizontalSourceViewModel"/> class.
        /// </summary>
        /// <param name="velocityHorizontalSource">Proxy for the horizontal velocity</param>
        public EditVelocityHorizontalSourceViewModel(VelocityHorizontalSource velocityHorizontalSource)
            : base(velocityHorizontalSource)
        {
        }
        
        /// <summary>
        /// Gets the velocity horizontal velocity source
        /// </summary>
        public VelocityHorizontalSource VelocityHorizontalSource
        {
            get
            {
                // Null when the wrapped source is some other ObservationSource type; InUse and
                // Revert read this property.
                return ObservationSource as VelocityHorizontalSource;
            }
        }
        
        /// <summary>
        /// Called when the observation source is changed
        /// </summary>
        protected override void OnObservationSourceChanged()
        {
        }
    }
}
