/*
 * Picks SingleTemplate for a DeviceViewModel with exactly one IO strategy view model and
 * MultipleTemplate otherwise, zero included. Any other item gets the base selection.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.IODevice.ViewModels;


namespace ElleVo.Devices.Converters
{

    public class IoStrategyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SingleTemplate { get; set; }
        public DataTemplate MultipleTemplate { get; set; }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DeviceViewModel device)
                return (device.IoStrategyViewModels.Count == 1) ? SingleTemplate : MultipleTemplate;

            return base.SelectTemplate(item, container);
        }

    }

}
