// Stand-in for Caliburn.Micro 3.x: IEventAggregator, publish/subscribe of messages between loosely coupled parts.
using System;

namespace Caliburn.Micro
{
    /// <summary>Enables loosely-coupled publication of and subscription to events.</summary>
    public interface IEventAggregator
    {
        /// <summary>Subscribes an instance to all events declared through implementations of <see cref="IHandle{T}"/>.</summary>
        void Subscribe(object subscriber);

        /// <summary>Publishes a message.</summary>
        /// <param name="message">The message instance.</param>
        /// <param name="marshal">Allows the publisher to provide a custom thread marshaller for the message publication.</param>
        void Publish(object message, Action<Action> marshal);
    }
}
