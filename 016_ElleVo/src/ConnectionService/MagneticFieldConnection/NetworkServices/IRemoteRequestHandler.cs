/*
 * Declares one asynchronous operation that sends a magnetic-field connection request and awaits
 * its response, with a caller-supplied timeout.
 */
using ElleVo.NavViewCore.Protobuf.State;
using System;
using System.Threading.Tasks;

namespace ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices
{
    internal interface IRemoteRequestHandler
    {
        Task<MagneticFieldConnectionResponse> SendCommandAndWaitAsync(
            MagneticFieldConnectionRequest request,
            TimeSpan timeout);
    }
}
