using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Geodetics.ViewModels
{
    /// <summary>
    /// The grid form of a position being edited: the saved value and the value being entered,
    /// which SaveChanges commits and RevertChanges discards.
    /// </summary>
    public class Projected2DViewModel : BindableObject
    {
        public static implicit operator Projected2DViewModel(Projected2D value)
        {
            // Wraps new Projected2D objects built from value, so edits through the view model go
            // to those objects rather than to value itself.
            return new Projected2DViewModel(value);
        }

        private Projected2D projected2D;
        private Projected2D currentValue;

        public Projected2DViewModel(Projected2D value)
        {
            // Saved and current values are separate objects, so editing one never moves the other.
            // A null value leaves both null.
            projected2D = value == null ? null : new Projected2D(value);
            currentValue = value == null ? null : new Projected2D(value);
        }

        /// <summary>
        /// The saved value.
        /// </summary>
        public Projected2D Projected2D => projected2D;

        public Length Easting
        {
            // With no current value, reads give Length.Invalid.
            get => currentValue != null ? currentValue.Easting : Length.Invalid;
            set
            {
                // With no current value, a write is dropped and no change is raised.
                if (currentValue == null)
                {
                    return;
                }
                currentValue.Easting = value;
                NotifyOfPropertyChange(nameof(Easting));
            }
        }

        public Length Northing
        {
            get => currentValue != null ? currentValue.Northing : Length.Invalid;
            set
            {
                if (currentValue == null)
                {
                    return;
                }
                currentValue.Northing = value;
                NotifyOfPropertyChange(nameof(Northing));
            }
        }

        public Projected2D GetCurrentValue()
        {
            // Returns a new object, so a caller cannot change the entered value without the view
            // model raising a change.
            return currentValue == null ? null : new Projected2D(currentValue);
        }

        public void UpdateCurrentValue(Projected2D value)
        {
            currentValue = value == null ? null : new Projected2D(value);
            // The whole value was replaced, so both bound properties are raised.
            NotifyOfPropertyChange(nameof(Easting));
            NotifyOfPropertyChange(nameof(Northing));
        }

        public bool HasChanges()
        {
            // The static Equals treats two nulls as equal and a single null as unequal.
            return !Equals(projected2D, currentValue);
        }

        public void SaveChanges()
        {
            // Stores a new object, so later edits to the current value leave the saved one alone.
            projected2D = currentValue == null ? null : new Projected2D(currentValue);
            NotifyOfPropertyChange(nameof(Projected2D));
        }

        public void RevertChanges()
        {
            // Goes through UpdateCurrentValue, so the value is copied and Easting and Northing are
            // raised.
            UpdateCurrentValue(projected2D);
        }
    }
}
