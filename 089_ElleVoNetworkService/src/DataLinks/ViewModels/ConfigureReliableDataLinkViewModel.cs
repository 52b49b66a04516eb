/*
 * Adds editing of a reliable link's retry settings to the master link's configure view model. Each
 * property forwards straight to the link's RetryOptions, with no parsing or checks here.
 */
namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    using ElleVo.NetworkService.DataLinks.Models;

    public class ConfigureReliableDataLinkViewModel : ConfigureMasterDataLinkViewModel
    {
        public ConfigureReliableDataLinkViewModel(ReliableDataLink dataLink)
            : base(dataLink)
        {
        }

        /// <summary>
        /// The constructor accepts only a ReliableDataLink, so this cast returns the same object
        /// that was passed in.
        /// </summary>
        public ReliableDataLink ReliableDataLink => this.DataLink as ReliableDataLink;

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
