/*
 * A named service exposing its list of remote commands.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.RemoteControl
{
    public interface IRemoteControllable
    {
        string ServiceName { get; }
        List<IRemoteCommand> Commands { get; }
    }
}
