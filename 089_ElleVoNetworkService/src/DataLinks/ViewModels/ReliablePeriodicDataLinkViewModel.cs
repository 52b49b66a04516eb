/*
 * Combines the periodic view model's interval and countdown display with editable retry settings
 * that read and write the model's RetryOptions directly.
 */
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    public class ReliablePeriodicDataLinkViewModel : PeriodicDataLinkViewModel
    {
        public ReliablePeriodicDataLinkViewModel(ReliablePeriodicDataLink dataLink)
            : base(dataLink)
        {
        }

        ReliablePeriodicDataLink ReliablePeriodicDataLink
        {
            // Uses the base DataLink property, and yields null if the wrapped link is of another
            // type.
            get { return DataLink as ReliablePeriodicDataLink; }
        }

        public override ConfigureMasterDataLinkViewModel ConfigureVM
        {
            get { return new ConfigureReliablePeriodicDataLinkViewModel(ReliablePeriodicDataLink); }
        }

        public string MinRetryInterval
        {
            get { return ReliablePeriodicDataLink.RetryOptions.MinBackoffString; }
            set { ReliablePeriodicDataLink.RetryOptions.MinBackoffString = value; }
        }

        public string MaxRetryInterval
        {
            get { return ReliablePeriodicDataLink.RetryOptions.MaxBackoffString; }
            set { ReliablePeriodicDataLink.RetryOptions.MaxBackoffString = value; }
        }

        /// <summary>
        /// Edits go straight to RetryOptions, which the model reports as ConfigChanged; this view
        /// model raises no notification of its own.
        /// </summary>
        public int MaxDoubling
        {
            get { return ReliablePeriodicDataLink.RetryOptions.MaxDoubling; }
            set { ReliablePeriodicDataLink.RetryOptions.MaxDoubling = value; }
        }
    }
}
