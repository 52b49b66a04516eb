using Grpc.Core;
using ElleVo.RemoteControl.GrpcDataArchive;
using ElleVo.RemoteControl.GrpcDataQuery;

namespace ElleVo.RemoteControl.Grpc
{
    /// <summary>
    /// A connection to another station's <see cref="GrpcServer"/>: one channel, with a client for
    /// each service that the station serves.
    /// </summary>
    public class GrpcRemoteClient
    {
        public GrpcRemoteClient(Channel channel)
        {
            Channel = channel;
            DataArchiveClient = new RemoteDataArchive.RemoteDataArchiveClient(channel);
            DataQueryClient = new RemoteDataQuery.RemoteDataQueryClient(channel);
        }

        public Channel Channel { get; }

        public RemoteDataArchive.RemoteDataArchiveClient DataArchiveClient { get; }

        public RemoteDataQuery.RemoteDataQueryClient DataQueryClient { get; }
    }
}
