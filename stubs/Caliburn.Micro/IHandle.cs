// Stand-in for Caliburn.Micro 3.x: IHandle<TMessage>, a subscriber that handles one message type.
namespace Caliburn.Micro
{
    /// <summary>Denotes a class which can handle a particular type of message.</summary>
    /// <typeparam name="TMessage">The type of message to handle.</typeparam>
    public interface IHandle<TMessage>
    {
        /// <summary>Handles the message.</summary>
        /// <param name="message">The message.</param>
        void Handle(TMessage message);
    }
}
