/*
 * Exposes a reliable link's retry settings for editing. Each property reads and writes the model's
 * RetryOptions directly, and the model reports those changes as ConfigChanged.
 */
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    public class ReliableDataLinkViewModel : MasterDataLinkViewModel
    {
        public ReliableDataLinkViewModel(ReliableDataLink dataLink)
            : base(dataLink)
        {
        }

        ReliableDataLink ReliableDataLink
        {
            get { return DataLink as ReliableDataLink; }
        }

        public override ConfigureMasterDataLinkViewModel ConfigureVM
        {
            // Builds a new configuration view model each time it is read.
            get { return new ConfigureReliableDataLinkViewModel(ReliableDataLink); }
        }

        /// <summary>
        /// No change notification is raised here; the text form comes from RetryOptions' own string
        /// properties.
        /// </summary>
        public string MinRetryInterval
        {
            get { return ReliableDataLink.RetryOptions.MinBackoffString; }
            set { ReliableDataLink.RetryOptions.MinBackoffString = value; }
        }

        public string MaxRetryInterval
        {
            get { return ReliableDataLink.RetryOptions.MaxBackoffString; }
            set { ReliableDataLink.RetryOptions.MaxBackoffString = value; }
        }

        public int MaxDoubling
        {
            get { return ReliableDataLink.RetryOptions.MaxDoubling; }
            set { ReliableDataLink.RetryOptions.MaxDoubling = value; }
        }
    }
}
