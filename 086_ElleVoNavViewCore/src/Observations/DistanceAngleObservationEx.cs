using Caliburn.Micro;
using ElleVo.Common.Units;
using System;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Represents an extended <see cref="DistanceAngleObservation"/>, with a notion of opacity. The opacity, or transparency, is calculated based on
    /// the age of the observation, using a half life.
    /// </summary>
    public class DistanceAngleObservationEx : DistanceAngleObservation, System.ComponentModel.INotifyPropertyChanged
    {
        private double opacity;

        /// <summary>
        /// Create a new instance of <see cref="DistanceAngleObservationEx"/> by basically "wrapping" <paramref name="observation"/>.
        /// </summary>
        /// <param name="observation"></param>
        /// <returns></returns>
        public static DistanceAngleObservationEx Create(DistanceAngleObservation observation)
        {
            // Opacity starts at 1 no matter what the source observation is.
            return new DistanceAngleObservationEx(observation.SystemTime, observation.Distance, observation.Angle);
        }

        /// <summary>
        /// Create a new instance of <see cref="DistanceAngleObservationEx"/>, with the given <paramref name="systemTime"/>, <paramref name="distance"/>,
        /// and <paramref name="angle"/> (which are passed to the base class constructor). The <see cref="Opacity"/> field is set to 1.
        /// </summary>
        /// <param name="systemTime"></param>
        /// <param name="distance"></param>
        /// <param name="angle"></param>
        public DistanceAngleObservationEx(TimeSpan systemTime, Length distance, Angle angle)
            : base(systemTime, distance, angle)
        {
            Opacity = 1d;
        }

        /// <summary>
        /// Get/set the <see cref="Opacity"/> for this observation. The setter also fires a <see cref="PropertyChanged"/> event.
        /// </summary>
        public double Opacity
        {
            get { return opacity; }
            set
            {
                // The guard keeps repeated updates with an unchanged value from raising events.
                // NaN never equals itself, so a NaN opacity raises the event on every set.
                if (opacity != value)
                {
                    opacity = value;
                    // CallerMemberName supplies "Opacity" as the property name.
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Update the <see cref="Opacity"/> for this observation, based on the given <paramref name="halfLife"/> and <see cref="DistanceAngleObservation.Age"/>.
        /// </summary>
        /// <param name="halfLife"></param>
        public void UpdateOpacity(double halfLife)
        {
            // Half-life is in seconds because age is taken as TotalSeconds. Opacity is 1 at age 0
            // and halves per half-life, e.g. half-life 10 s, age 20 s gives 0.25. A half-life of 0
            // gives 0 for any positive age.
            Opacity = 1.0 * Math.Pow(2, -Age.TotalSeconds / halfLife);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the <see cref="PropertyChanged"/> event for the given property.
        /// </summary>
        /// <param name="property"></param>
        public void NotifyOfPropertyChange([System.Runtime.CompilerServices.CallerMemberName] String property = null)
        {
            var arg = new System.ComponentModel.PropertyChangedEventArgs(property);
            // The null-conditional skips raising when there are no subscribers. Handlers run on
            // the calling thread.
            this.PropertyChanged?.Invoke(this, arg);
        }
    }
}
