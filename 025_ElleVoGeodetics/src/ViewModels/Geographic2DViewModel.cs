using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Geodetics.ViewModels
{
    /// <summary>
    /// The geographic form of a position being edited: the saved value and the value being
    /// entered, which SaveChanges commits and RevertChanges discards.
    /// </summary>
    public class Geographic2DViewModel : BindableObject
    {
        /// <summary>
        /// Wraps new Geographic2D objects built from value, so edits through the view model go to
        /// those objects rather than to value itself.
        /// </summary>
        public static implicit operator Geographic2DViewModel(Geographic2D value)
        {
            return new Geographic2DViewModel(value);
        }

        /// <summary>
        /// The saved value.
        /// </summary>
        public static explicit operator Geographic2D(Geographic2DViewModel value)
        {
            return value.Geographic2D;
        }

        private Geographic2D geographic2D;
        private Geographic2D currentValue;

        public Geographic2DViewModel(Geographic2D value)
        {
            // Saved and current values are separate objects, so editing one never moves the other.
            // A null value leaves both null.
            geographic2D = value == null ? null : new Geographic2D(value);
            currentValue = value == null ? null : new Geographic2D(value);
        }

        /// <summary>
        /// The saved value.
        /// </summary>
        public Geographic2D Geographic2D => geographic2D;

        public Latitude Lat
        {
            // With no current value, reads give Latitude.Invalid.
            get => currentValue != null ? currentValue.Lat : Latitude.Invalid;
            set
            {
                // With no current value, a write is dropped and no change is raised.
                if (currentValue == null)
                {
                    return;
                }
                currentValue.Lat = value;
                NotifyOfPropertyChange(nameof(Lat));
            }
        }

        public Longitude Lon
        {
            get => currentValue != null ? currentValue.Lon : Longitude.Invalid;
            set
            {
                if (currentValue == null)
                {
                    return;
                }
                currentValue.Lon = value;
                NotifyOfPropertyChange(nameof(Lon));
            }
        }

        public Geographic2D GetCurrentValue()
        {
            // Returns a new object, so a caller cannot change the entered value without the view
            // model raising a change.
            return currentValue == null ? null : new Geographic2D(currentValue);
        }

        public void UpdateCurrentValue(Geographic2D value)
        {
            currentValue = value == null ? null : new Geographic2D(value);
            // The whole value was replaced, so both bound properties are raised.
            NotifyOfPropertyChange(nameof(Lat));
            NotifyOfPropertyChange(nameof(Lon));
        }

        public bool HasChanges()
        {
            // The static Equals treats two nulls as equal and a single null as unequal.
            return !Equals(geographic2D, currentValue);
        }

        public void SaveChanges()
        {
            // Stores a new object, so later edits to the current value leave the saved one alone.
            geographic2D = currentValue == null ? null : new Geographic2D(currentValue);
            NotifyOfPropertyChange(nameof(Geographic2D));
        }

        public void RevertChanges()
        {
            // Goes through UpdateCurrentValue, so the value is copied and Lat and Lon are raised.
            UpdateCurrentValue(geographic2D);
        }
    }
}
