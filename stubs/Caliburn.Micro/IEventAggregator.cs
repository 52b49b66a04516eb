// Stand-in for Caliburn.Micro 3.x: IEventAggregator, publish/subscribe of messages between loosely coupled parts.
using System;

namespace Caliburn.Micro
{
    /// <summary>Enables loosely-coupled publication of and subscription to events.</summary>
    public interface IEventAggregator
    {
        /// <summary>Searches the subscribed handlers to check if we have a handler for the message type supplied.</summary>
        bool HandlerExistsFor(Type messageType);

        /// <summary>Subscribes an instance to all events declared through implementations of <see cref="IHandle{T}"/>.</summary>
        void Subscribe(object subscriber);

        /// <summary>Unsubscribes the instance from all events.</summary>
        void Unsubscribe(object subscriber);

        /// <summary>Publishes a message.</summary>
        /// <param name="message">The message instance.</param>
        /// <param name="marshal">Allows the publisher to provide a custom thread marshaller for the message publication.</param>
        void Publish(object message, Action<Action> marshal);
    }
}
