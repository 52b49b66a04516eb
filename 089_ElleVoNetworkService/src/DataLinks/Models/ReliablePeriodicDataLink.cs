/*
 * A periodic link whose failures reschedule with a retry delay from RetryOptions instead of the
 * regular update interval, while successes keep the periodic timing. The retry settings are saved
 * as a RetryOptions XML child, and their changes raise ConfigChanged.
 */
using System;
using System.Threading;
using ElleVo.Common.Time;

using ElleVo.Common.Threading;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public abstract class ReliablePeriodicDataLink : PeriodicDataLink
    {
        RetryOptions retryOptions;
        public RetryOptions RetryOptions
        {
            get { return retryOptions; }
        }

        protected ReliablePeriodicDataLink(IJobRunner jobRunner)
            : base(jobRunner)
        {
            retryOptions = new RetryOptions();
            retryOptions.PropertyChanged += (o, e) =>
            {
                NotifyConfigChanged();
            };
        }

        /// <inheritdoc/>
        public override System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            var element = base.ToXElement(name);
            element.Add(RetryOptions.ToXElement("RetryOptions"));
            return element;
        }

        /// <inheritdoc/>
        public override void FromXElement(System.Xml.Linq.XElement element)
        {
            if (element == null)
                return;
            base.FromXElement(element);
            RetryOptions.FromXElement(element.Element("RetryOptions"));
        }

        protected override void HandleJobException(Exception ex)
        {
            // Replaces the whole base chain. The flag must be reset before LoadTimer, which
            // refuses to arm while a job is marked in progress.
            Interlocked.Exchange(ref jobInProgress, 0);

            this.failureCount++;
            lastMessage = $"{lastMessage} Failed. {ex.Message}";
            if (SetLinkStatusAndReportIfChanged(false))
            {
                System.Diagnostics.Trace.WriteLine(lastMessage);
            }
            // Because success resets failureCount to 0 in MasterDataLink, the first failure after
            // any success waits GetTimeToWait(1).
            LoadTimer(retryOptions.GetTimeToWait(failureCount));
        }
    }
}
