/*
 * A named, described command run with one string parameter, returning an ICommandResult.
 */
namespace ElleVo.NavViewCore.RemoteControl;

public interface IRemoteCommand
{
    string Name { get; }
    string Description { get; }
    ICommandResult Execute(string param);
}
