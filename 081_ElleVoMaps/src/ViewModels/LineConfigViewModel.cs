/*
 * Holds an editable copy of a line style (color, thickness, dash pattern, opacity, visibility) for
 * binding, kept apart from the LineConfig it came from. Assigning LineConfig loads the copy
 * through RevertChanges. Edits change only the copy until SaveChanges writes color, thickness and
 * dash pattern back, and only when HasChanges finds a difference in those three. The dash pattern
 * is kept both as a raw array and as the matching entry of AvailableDashArrays for a picker.
 */
using System.Collections.Generic;
using System.Windows.Media;

using Caliburn.Micro;

using ElleVo.Common.ViewModel;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using static ElleVo.Common.Extensions.DoubleCollectionExtensions;
using System.Linq;

namespace ElleVo.Maps.ViewModels
{
    public class LineConfigViewModel : BindableObject
    {
        LineConfig lineConfig;
        bool isVisible;
        System.Windows.Media.Color color;
        double thickness;
        double[] dashArray;
        double opacity;

        public LineConfigViewModel(LineConfig lineConfig)
        {
            // Filled before LineConfig is assigned, so the DoubleCollection notification raised
            // while loading has entries to match against.
            AvailableDashArrays = new BindableCollection<DoubleCollection>();
            foreach (var dash in SystemDashes)
                AvailableDashArrays.Add(dash);

            if (lineConfig == null)
                throw new System.ArgumentNullException();

            LineConfig = lineConfig;
        }

        public LineConfig LineConfig
        {
            get
            {
                return lineConfig;
            }
            protected set
            {
                lineConfig = value;
                // Reloads color, thickness and dash pattern from the new model, which discards
                // pending edits to those fields.
                RevertChanges();
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (value != isVisible)
                {
                    isVisible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }
        }

        public System.Windows.Media.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (value != color)
                {
                    color = value;
                    RaisePropertyChanged("Color");
                }
            }
        }

        public double Thickness
        {
            get
            {
                return thickness;
            }
            set
            {
                if (value != thickness)
                {
                    thickness = value;
                    RaisePropertyChanged("Thickness");
                }
            }
        }

        public IEnumerable<double> AvailableThicknesses
        {
            get
            {
                return new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0 };
            }
        }

        public double[] DashArray
        {
            get
            {
                return dashArray;
            }
            set
            {
                if (value != dashArray)
                {
                    dashArray = value;
                    // DoubleCollection is notified only when the array reference changes, but
                    // DashArray is notified on every assignment.
                    NotifyOfPropertyChange("DoubleCollection");
                }
                RaisePropertyChanged("DashArray");
            }
        }

        public DoubleCollection DoubleCollection
        {
            get
            {
                // Picks the available dash collection with the same values as dashArray. A pattern
                // not in the list shows as the first entry instead, e.g. an unmatched {4,2,1,2}
                // displays the first system dash.
                return AvailableDashArrays.FirstOrDefault(s=> s.SequenceEqual(dashArray)) ?? AvailableDashArrays.FirstOrDefault();
            }
            set
            {
                // Stores a copy of the chosen collection's values, so later edits to that
                // collection do not alter DashArray.
                DashArray = value.ToArray<double>();
                NotifyOfPropertyChange("DoubleCollection");
            }
        }

        public BindableCollection<DoubleCollection> AvailableDashArrays { get; set; }

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                if (value != opacity)
                {
                    // The comparison uses the raw value, but the stored value is clamped to 0..1,
                    // e.g. setting 1.5 stores 1.0.
                    opacity = MathHelpers.Clamp(value, 0.0, 1.0);
                    RaisePropertyChanged("Opacity");
                }
            }
        }

        public bool HasChanges()
        {
            // Only color, thickness and dash pattern are compared, and the dash arrays are
            // compared by value, not by reference.
            return (lineConfig.Color != color)
                || (lineConfig.Thickness != thickness)
                || (!dashArray.SequenceEqual<double>(lineConfig.DashArray));
        }

        public void SaveChanges()
        {
            if (HasChanges())
            {
                lineConfig.Color = color;
                lineConfig.Thickness = thickness;
                // Writes a copy so the model and this view model do not share one array.
                lineConfig.DashArray = dashArray.ToArray();
            }
        }

        public void RevertChanges()
        {
            Color = lineConfig.Color;
            Thickness = lineConfig.Thickness;
            DashArray = lineConfig.DashArray.ToArray();
        }
    }
}
