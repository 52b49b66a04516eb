// Stand-in for Caliburn.Micro 3.x: EventAggregatorExtensions, publication on the UI thread.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>Extensions for <see cref="IEventAggregator"/>.</summary>
    public static class EventAggregatorExtensions
    {
        /// <summary>Publishes a message on the UI thread.</summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }
    }
}
