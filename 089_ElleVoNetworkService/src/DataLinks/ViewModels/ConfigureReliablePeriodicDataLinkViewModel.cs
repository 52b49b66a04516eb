/*
 * Configure view model for a link that is both periodic and reliable. It inherits update-interval
 * editing through the periodic chain and repeats the retry-setting properties of the reliable view
 * model, because a class can have only one base class.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using ElleVo.NetworkService.DataLinks.Models;

    public class ConfigureReliablePeriodicDataLinkViewModel : ConfigurePeriodicDataLinkViewModel
    {
        public ConfigureReliablePeriodicDataLinkViewModel(ReliablePeriodicDataLink dataLink)
            : base(dataLink)
        {
        }

        /// <summary>
        /// Named like the reliable view model's property but typed as ReliablePeriodicDataLink;
        /// RetryOptions is reached through it.
        /// </summary>
        public ReliablePeriodicDataLink ReliableDataLink => this.DataLink as ReliablePeriodicDataLink;

        public string MinRetryInterval
        {
            get => this.ReliableDataLink.RetryOptions.MinBackoffString;
            set => this.ReliableDataLink.RetryOptions.MinBackoffString = value;
        }

        public string MaxRetryInterval
        {
            get => this.ReliableDataLink.RetryOptions.MaxBackoffString;
            set => this.ReliableDataLink.RetryOptions.MaxBackoffString = value;
        }

        public int MaxDoubling
        {
            get => this.ReliableDataLink.RetryOptions.MaxDoubling;
            set => this.ReliableDataLink.RetryOptions.MaxDoubling = value;
        }
    }
}
