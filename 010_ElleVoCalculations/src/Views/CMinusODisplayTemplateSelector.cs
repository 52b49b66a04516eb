/*
 * Chooses the display template for each item: an elevation source view model gets
 * ElevationDisplayTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.Calculations.ViewModels;

namespace ElleVo.Calculations.Views
{
    public class CMinusODisplayTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AngleDisplayTemplate { get; set; }
        public DataTemplate ElevationDisplayTemplate { get; set; }
        public DataTemplate AltitudeDisplayTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EditElevationSourceViewModel)
                return this.ElevationDisplayTemplate;

            // Every other item, including null, falls through to the angle template, because the
            // type check fails on null.
            return this.AngleDisplayTemplate;
        }
    }
}
