/*
 * Chooses the editing template for each item: an elevation source view model gets
 * ElevationEditingTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.Calculations.ViewModels;

namespace ElleVo.Calculations.Views
{
    public class CMinusOEditingTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AngleEditingTemplate { get; set; }
        public DataTemplate ElevationEditingTemplate { get; set; }
        public DataTemplate AltitudeEditingTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EditElevationSourceViewModel)
                return this.ElevationEditingTemplate;

            // Every other item, including null, falls through to the angle template, because the
            // type check fails on null.
            return this.AngleEditingTemplate;
        }
    }
}
