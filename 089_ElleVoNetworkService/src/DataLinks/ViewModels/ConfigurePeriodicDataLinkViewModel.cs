/*
 * Configure view model for a periodic link: it adds only a typed accessor and inherits
 * update-interval editing from the publishing view model.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using ElleVo.NetworkService.DataLinks.Models;

    public class ConfigurePeriodicDataLinkViewModel : ConfigurePublishingDataLinkViewModel
    {
        public ConfigurePeriodicDataLinkViewModel(PeriodicDataLink dataLink)
            : base(dataLink)
        {
        }

        public PeriodicDataLink PeriodicDataLink => this.dataLink as PeriodicDataLink;
    }
}
