/*
 * Reports a command outcome as a bool Result and a Message.
 */
namespace ElleVo.NavViewCore.RemoteControl
{
    public interface ICommandResult
    {
        public bool Result { get; }

        public string Message { get; }
    }
}
