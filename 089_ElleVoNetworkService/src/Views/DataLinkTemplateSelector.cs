/*
 * Picks the WPF template for a data link row from the type of the view model's ConfigureVM. The
 * checks run in a fixed order and the first match wins. Items that are not
 * MasterDataLinkViewModel, or that have no ConfigureVM, go to the base selector.
 */
using ElleVo.NetworkService.DataLinks.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.NetworkService.Views
{
    public class DataLinkTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MasterDataLinkTemplate { get; set; }
        public DataTemplate PublishingDataLinkTemplate { get; set; }
        public DataTemplate PeriodicDataLinkTemplate { get; set; }
        public DataTemplate ReliablePeriodicDataLinkTemplate { get; set; }
        public DataTemplate ReliableDataLinkTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is MasterDataLinkViewModel masterLink)
            {
                // Reliable periodic is tested before periodic, so a ConfigureVM that matches both
                // gets the reliable periodic template.
                if (masterLink.ConfigureVM is ConfigureReliablePeriodicDataLinkViewModel)
                {
                    return ReliablePeriodicDataLinkTemplate;
                }
                if (masterLink.ConfigureVM is ConfigurePeriodicDataLinkViewModel)
                {
                    return PeriodicDataLinkTemplate;
                }
                if (masterLink.ConfigureVM is ConfigurePublishingDataLinkViewModel)
                {
                    return PublishingDataLinkTemplate;
                }
                if (masterLink.ConfigureVM is ConfigureReliableDataLinkViewModel)
                {
                    return ReliableDataLinkTemplate;
                }
                // Any other non-null configuration view model gets the generic master template.
                if (masterLink.ConfigureVM is not null)
                {
                    return MasterDataLinkTemplate;
                }
            }
            return base.SelectTemplate(item, container);
        }

    }
}
