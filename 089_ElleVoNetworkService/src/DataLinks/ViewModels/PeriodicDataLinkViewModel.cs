/*
 * View model for a periodic link. It adds only a typed accessor and a periodic-kind configuration
 * view model; the interval display comes from the publishing base.
 */
using ElleVo.NetworkService.DataLinks.Models;
using System.Timers;

namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    public class PeriodicDataLinkViewModel : PublishingDataLinkViewModel
    {
        public PeriodicDataLinkViewModel(PeriodicDataLink dataLink)
            : base(dataLink)
        {
        }

        public PeriodicDataLink PeriodicDataLink
        {
            get { return dataLink as PeriodicDataLink; }
        }

        public override ConfigureMasterDataLinkViewModel ConfigureVM
        {
            get { return new ConfigurePeriodicDataLinkViewModel(PeriodicDataLink); }
        }
    }
}
