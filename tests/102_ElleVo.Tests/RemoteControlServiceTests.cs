using System.Threading.Tasks;
using ElleVo.RemoteControl.Grpc.Services;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using Grpc.Core;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The server side of the remote control over this station's calibration service. (Grpc.Core's
    /// native library does not load under Mono on this machine, so the calls go to the service
    /// implementation without a channel.)
    /// </summary>
    public class RemoteControlServiceTests
    {
        [Fact]
        public async Task ServerAnswersFromTheCalibrationService()
        {
            var server = new RemoteUsblCalServerImpl(new UsblCalibrationService(null, null));

            Assert.Empty((await server.GetActiveCalibrations(new RequestInfo { SenderName = "remote" }, null)).UsblCals);
            Assert.Empty((await server.GetFinalizedCalibrations(new RequestInfo { SenderName = "remote" }, null)).UsblCals);

            // A calibration that the server does not hold is refused by name.
            var ex = await Assert.ThrowsAsync<RpcException>(async () => await server.GetStatus(new StateRequest { CalId = 3 }, null));
            Assert.Equal(StatusCode.NotFound, ex.StatusCode);
            ex = await Assert.ThrowsAsync<RpcException>(async () => await server.GetFinalizedCalibrationConfig(new UsblCalInfo { Id = 3 }, null));
            Assert.Equal(StatusCode.NotFound, ex.StatusCode);
        }
    }
}
