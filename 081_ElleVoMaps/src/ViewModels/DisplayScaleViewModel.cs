/*
 * Holds an editable copy of a scale display's minimum and maximum scales and writes them to the
 * model only when saved. Both values are clamped to zero or above, and nothing checks that the
 * minimum stays at or below the maximum. HasChanges compares the copy with the model, and
 * RevertChanges reloads it from the model.
 */
using ElleVo.Common.Helpers;
using ElleVo.Framework;

using System;

namespace ElleVo.Maps.ViewModels
{
    public class DisplayScaleViewModel : SaveableScreen
    {
        private readonly IMapScaleDisplay model;
        private double minimumScale;
        private double maximumScale;
        #region Constructors

        public DisplayScaleViewModel(IMapScaleDisplay model)
            : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            this.model = model;

            MinimumScale = model.MinimumScale;
            MaximumScale = model.MaximumScale;
        }


        #endregion

        public double MinimumScale
        {
            get => minimumScale;
            set
            {
                // The equality test runs before clamping. When the field is already 0, setting -5
                // still passes the test, stores 0 and raises a notification.
                if (value.Equals(minimumScale))
                    return;
                minimumScale = MathHelpers.Clamp(value, 0, double.PositiveInfinity);
                NotifyOfPropertyChange(nameof(MinimumScale));
            }
        }

        public double MaximumScale
        {
            get => maximumScale;
            set
            {
                if (value.Equals(maximumScale))
                    return;
                maximumScale = MathHelpers.Clamp(value, 0, double.PositiveInfinity);
                NotifyOfPropertyChange(nameof(MaximumScale));
            }
        }

        public override bool HasChanges()
        {
            // Uses an exact double comparison, so any difference counts as a change.
            if (model.MinimumScale != MinimumScale)
                return true;

            if (model.MaximumScale != MaximumScale)
                return true;

            return false;
        }

        public override void SaveChanges()
        {
            // Writes the fields directly, so the model receives the clamped values.
            model.MinimumScale = minimumScale;
            model.MaximumScale = maximumScale;
        }

        public override void RevertChanges()
        {
            // Goes back through the setters, so the view is notified of any value that changes.
            MaximumScale = model.MaximumScale;
            MinimumScale = model.MinimumScale;
        }
    }
}
