/*
 * Adds update-interval editing for a publishing link on top of the master link's enable flag and
 * update command, exchanging the interval with the view as a seconds string.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using ElleVo.Common.Time;
    using ElleVo.NetworkService.DataLinks.Models;

    public class ConfigurePublishingDataLinkViewModel : ConfigureMasterDataLinkViewModel
    {
        public ConfigurePublishingDataLinkViewModel(PublishingDataLink dataLink)
            : base(dataLink)
        {
        }

        public PublishingDataLink PublishingDataLink => this.dataLink as PublishingDataLink;

        public string UpdateInterval
        {
            // Shown in seconds with one decimal, so 15 seconds reads "15.0 s".
            get => $"{this.PublishingDataLink.UpdateInterval.TotalSeconds:0.0} s";
            set
            {
                // Text that FromSecondsString cannot parse throws and is swallowed, which leaves
                // the interval unchanged.
                try
                {
                    this.PublishingDataLink.UpdateInterval = value.FromSecondsString();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
