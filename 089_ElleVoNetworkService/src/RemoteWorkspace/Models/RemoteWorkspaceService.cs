/*
 * Sends protobuf commands to a remote station over Redis pub/sub and waits for matching replies.
 * Each command sent gets this instance's next sequence number and is published fire-and-forget.
 * For a reply, the service subscribes to the station's reply channel, sends, and waits until a
 * reply with the same sequence number arrives or the timeout passes. The workspace helpers each
 * send one command and wait up to ten seconds. A missing reply becomes a TimeoutException, and an
 * unsuccessful one becomes an InvalidOperationException.
 */
using ElleVo.Common;
using ElleVo.NetworkServices.RemoteWorkspace.ProtoBuf;
using ElleVo.NetworkService.Models;
using ElleVo.AppCore.Modules.Shell.ViewModels;
using Google.Protobuf;
using System;
using StackExchange.Redis;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.NetworkService.RemoteWorkspace.Models
{
    internal class RemoteWorkspaceService
    {
        public const string WorkspaceNamespace = "workSp";
        public const string CommandNamespace = "cmd";
        public const string ResponseNamespace = "reply";
        public const string JobsNamespace = "job";

        /// <summary>
        /// Shared by every send through this instance, and incremented atomically so that
        /// concurrent commands get distinct numbers.
        /// </summary>
        private int commandSequenceNumber;

        public RemoteWorkspaceService(IRepositoryCache repositoryCache)
        {
            RepositoryCache = repositoryCache;
        }

        public IRepositoryCache RepositoryCache { get; }

        public async Task SendRemoteCommand(string stationId, RemoteCommand cmd)
        {
            // Any sequence number set by the caller is overwritten. The reply handler reads
            // cmd.SeqNumber only when a reply arrives, so setting it here, before publishing, is
            // what lets the reply match.
            cmd.SeqNumber = Interlocked.Increment(ref commandSequenceNumber);
            var requestChannel = RepositoryCache.GetProjectNamespace(stationId, WorkspaceNamespace, CommandNamespace);
            await RepositoryCache.GetSubscriber().PublishAsync(requestChannel, cmd.ToByteArray(), CommandFlags.FireAndForget);
        }

        public async Task SendRemoteResponse(RemoteResponse response)
        {
            var responseChannel = RepositoryCache.GetStationNamespace(WorkspaceNamespace, ResponseNamespace);
            await RepositoryCache.GetSubscriber().PublishAsync(responseChannel, response.ToByteArray(), CommandFlags.FireAndForget);
        }

        public async Task<RemoteResponse> SendRemoteCommandExpectResponse(string stationId, RemoteCommand cmd, TimeSpan timeout)
        {
            var stationJobResponse = RepositoryCache.GetProjectNamespace(stationId, WorkspaceNamespace, ResponseNamespace);

            RemoteResponse remoteResponse = null;
            using (var signal = new SafeManualResetEvent(false))
            {
                // Other commands' replies on the same channel are ignored. Only a matching
                // sequence number stores the response and releases the wait.
                Action<RedisChannel, RedisValue> handler = (channel, value) =>
                {
                    var response = RemoteResponse.Parser.ParseFrom((byte[])value);
                    if (response.SeqNumber == cmd.SeqNumber)
                    {
                        remoteResponse = response;
                        signal.Set();
                    }
                };

                var sub = RepositoryCache.GetSubscriber();
                // Subscribing before sending means a fast reply can't arrive before anyone is
                // listening.
                await sub.SubscribeAsync(stationJobResponse, handler);

                await SendRemoteCommand(stationId, cmd);
                // The wait's result is discarded: on timeout remoteResponse stays null, and the
                // callers treat that as a timeout.
                await signal.WaitOneAsync(timeout, CancellationToken.None);
                // Removes only this handler, so other pending waits on the same channel keep
                // theirs.
                await sub.UnsubscribeAsync(stationJobResponse, handler, CommandFlags.FireAndForget);
            }

            return remoteResponse;
        }

        public async Task<IList<WorkspaceInfo>> GetWorkspaces(StationInfo station)
        {
            var response = await SendRemoteCommandExpectResponse(station.Id, new RemoteCommand { GetWorkspaceIds = new GetWorkspaceIds() }, TimeSpan.FromSeconds(10));
            // Null covers both a timed-out wait and a reply that lacks this response kind.
            if (response?.GetWorkspaceIdsResponse == null)
                throw new TimeoutException("Operation timed out");
            // The success check comes after the null check, so a timed-out call reports a timeout,
            // not an error message.
            if (!response.Sucess)
                throw new InvalidOperationException(response.ErrorMsg);

            return response.GetWorkspaceIdsResponse.WorkspaceIds.Select(i => new WorkspaceInfo { Id = i.Id, Name = i.Name }).ToList();
        }

        public async Task<WorkspaceViewModel.Layout> GetWorkspaceConfig(StationInfo station, WorkspaceInfo workspace)
        {
            var response = await SendRemoteCommandExpectResponse(station.Id, new RemoteCommand { GetWorkspaceConfig = new GetWorkspaceConfig { Id = workspace.Id } }, TimeSpan.FromSeconds(10));
            if (response?.GetWorkspaceConfigResponse == null)
                throw new TimeoutException("Operation timed out");
            if (!response.Sucess)
                throw new InvalidOperationException(response.ErrorMsg);

            // The unsigned height and width are cast to int, and the nested config message is
            // serialized back to bytes.
            return new WorkspaceViewModel.Layout
            {
                Height = (int)response.GetWorkspaceConfigResponse.Height,
                Width = (int)response.GetWorkspaceConfigResponse.Width,
                Content = response.GetWorkspaceConfigResponse.WorkspaceConfig.ToByteArray()
            };
        }

        public async Task SetWorkspaceConfig(StationInfo station, WorkspaceInfo workspace, byte[] configBytes)
        {
            // ByteString.CopyFrom copies configBytes, so later changes to the array don't alter
            // the command being sent.
            var response = await SendRemoteCommandExpectResponse(station.Id, new RemoteCommand { SetWorkspaceConfig = new SetWorkspaceConfig { Id = workspace.Id, WorkspaceConfig = ByteString.CopyFrom(configBytes) } }, TimeSpan.FromSeconds(10));
            if (response?.SetWorkspaceConfigResponse == null)
                throw new TimeoutException("Operation timed out");
            if (!response.Sucess)
                throw new InvalidOperationException(response.ErrorMsg);
        }
    }
}
