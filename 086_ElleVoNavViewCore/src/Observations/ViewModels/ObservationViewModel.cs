namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using ElleVo.Common.ViewModel;

    /// <summary>
    /// Base Observation View Model
    /// </summary>
    public abstract class ObservationViewModel : BindableObject
    {
        /// <summary>
        /// Kept in a protected field so derived classes can cast it directly without going through
        /// the property.
        /// </summary>
        protected IObservation observation;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservationViewModel"/> class.
        /// </summary>
        /// <param name="observation">The observation.</param>
        public ObservationViewModel(IObservation observation)
        {
            this.observation = observation;
        }

        /// <summary>
        /// Gets or sets the IObservation.
        /// </summary>
        /// <value>
        /// The ObservationBase.
        /// </value>
        protected IObservation Observation
        {
            get { return this.observation; }
            set
            {
                // Reference comparison. Passing the same instance again raises no change
                // notification, so the grid does not refresh.
                if (value != this.observation)
                {
                    this.observation = value;
                    // An empty property name signals that every property changed, so the grid
                    // rereads all derived rows at once.
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        public virtual void Update(Observation observation)
        {
            // A null observation is ignored, so the display keeps its last values.
            if (observation != null)
            {
                this.Observation = observation;
            }
        }
    }
}
