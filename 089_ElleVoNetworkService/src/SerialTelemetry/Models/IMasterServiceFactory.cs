/*
 * A factory contract that builds a serial network service client from a telemetry control and a
 * job runner.
 */
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
    public interface IMasterServiceFactory
    {
        SerialNetworkServiceClient CreateService(ITelemetryControl telemetryControl, IJobRunner jobRunner);
    }
}
