/*
 * Creates remote station data providers that all share the gRPC calibration client given at
 * construction. Each one is paired with the calibration and station configuration passed to that
 * Create call.
 */
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.RemoteControl.Client
{
    public class RemoteStationDataProviderFactory : IStationDataProviderFactory
    {
        RemoteUsblCal.RemoteUsblCalClient client;

        public RemoteStationDataProviderFactory(RemoteUsblCal.RemoteUsblCalClient client)
        {
            this.client = client;
        }
        public IStationDataProvider Create(ICalDataReceiver cal, StationDataConfig stationConfig)
        {
            return new RemoteStationDataProvider(client, cal, stationConfig);
        }
    }
}
