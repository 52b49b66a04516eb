// Stand-in for Caliburn.Micro 3.x: EventAggregatorExtensions, publication on the current, a background or the UI thread.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>Extensions for <see cref="IEventAggregator"/>.</summary>
    public static class EventAggregatorExtensions
    {
        /// <summary>Publishes a message on the current thread (synchrone).</summary>
        public static void PublishOnCurrentThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => action());
        }

        /// <summary>Publishes a message on a background thread (async).</summary>
        public static void PublishOnBackgroundThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, action => Task.Factory.StartNew(action, default(CancellationToken), TaskCreationOptions.None, TaskScheduler.Default));
        }

        /// <summary>Publishes a message on the UI thread.</summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }

        /// <summary>Publishes a message on the UI thread asynchronously.</summary>
        public static void BeginPublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.BeginOnUIThread);
        }

        /// <summary>Publishes a message on the UI thread asynchrone.</summary>
        public static Task PublishOnUIThreadAsync(this IEventAggregator eventAggregator, object message)
        {
            Task task = null;
            eventAggregator.Publish(message, action => task = action.OnUIThreadAsync());
            return task;
        }
    }
}
