/*
 * Answers remote workspace commands that arrive on this station's Redis pub/sub channel.
 * InitializeAsync subscribes OnFixCommand to the "workSp"/"cmd" channel. Each message moves to a
 * thread-pool task, is parsed as a protobuf RemoteCommand and is dispatched by its oneof case to a
 * handler. The handler lists workspaces, reads a layout or replaces one through the workspace
 * manager. The resulting RemoteResponse, carrying the command's sequence number, goes back through
 * RemoteWorkspaceService, and OnCleanup removes the same subscription.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ElleVo.AppCore.Modules.Shell.ViewModels;
using ElleVo.AppCore.Modules.Shell.Workspaces;
using ElleVo.Common.Extensions;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using StackExchange.Redis;
using ElleVo.NetworkServices.RemoteWorkspace.ProtoBuf;
using Google.Protobuf;

namespace ElleVo.NetworkService.RemoteWorkspace.Models
{
    class RemoteWorkspaceClient : RemoteDataLink
    {
        /// <summary>
        /// Identity of this data link, separate from the Guid of the service client that owns it.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("{44D57617-0431-40C9-903A-BE30224030EB}");
        private readonly IWorkspaceManager workspaceManager;
        private readonly IRepositoryCache repositoryCache;
        private readonly RemoteWorkspaceService remoteWorkspaceService;


        public RemoteWorkspaceClient(IWorkspaceManager workspaceManager, IRepositoryCache repositoryCache)
        {
            this.workspaceManager = workspaceManager;
            this.repositoryCache = repositoryCache;
            this.remoteWorkspaceService = new RemoteWorkspaceService(repositoryCache);
        }
       
        public async Task InitializeAsync()
        {
            await repositoryCache.GetSubscriber().SubscribeAsync(repositoryCache.GetStationNamespace("workSp", "cmd"), OnFixCommand);
        }

        public override Guid Id => ServiceId;

        public override string Name => "Remote workspace commands";

        public override string Description => string.Empty;

        private void OnFixCommand(RedisChannel redisChannel, RedisValue redisValue)
        {
            // The subscriber callback returns at once, and the parsing and handling run on the
            // thread pool.
            Task.Run(() =>
            {
                ProcessCommand(redisValue);
            });
        }

        /// <summary>
        /// Exceptions from an async void method cannot reach a caller, so the outer catch traces
        /// parse and send failures; in those cases no response is sent.
        /// </summary>
        private async void ProcessCommand(RedisValue redisValue)
        {
            try
            {
                var remoteCommand = RemoteCommand.Parser.ParseFrom((byte[])redisValue);
                // The sequence number is copied so the requester can match this response to its
                // command.
                var response = new RemoteResponse
                {
                    SeqNumber = remoteCommand.SeqNumber,
                };

                try
                {
                    switch (remoteCommand.CmdCase)
                    {
                        case RemoteCommand.CmdOneofCase.GetWorkspaceIds:
                            response = HandleGetWorkspaceIds(response);
                            break;
                        case RemoteCommand.CmdOneofCase.GetWorkspaceConfig:
                            response = HandleGetWorkspaceConfig(remoteCommand.GetWorkspaceConfig, response);
                            break;
                        case RemoteCommand.CmdOneofCase.SetWorkspaceConfig:
                            response = HandleSetWorkspaceConfig(remoteCommand.SetWorkspaceConfig, response);
                            break;
                        // An empty command still gets a response that carries only the sequence
                        // number.
                        case RemoteCommand.CmdOneofCase.None:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception e)
                {
                    // A handler exception becomes a failed response with its message, so the
                    // requester is still answered.
                    response.Sucess = false;
                    response.ErrorMsg = e.Message;
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }

                await remoteWorkspaceService.SendRemoteResponse(response);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
        }

        private RemoteResponse HandleGetWorkspaceIds(RemoteResponse response)
        {
            var getWorkspaceIdsResponse = new GetWorkspaceIdsResponse();
            // Only workspaces whose GetView(null) returns a view are listed; each integer id is
            // sent as a string.
            getWorkspaceIdsResponse.WorkspaceIds.AddRange(workspaceManager.Workspaces.Where(i => i.GetView(null) != null).Select(i => new WorkspaceId{Id = i.Id.ToString(), Name = i.DisplayName}));
            response.Sucess = true;
            response.GetWorkspaceIdsResponse = getWorkspaceIdsResponse;
            return response;
        }

        RemoteResponse HandleGetWorkspaceConfig(GetWorkspaceConfig cmd, RemoteResponse response)
        {
            // The id is parsed inside the predicate, so a non-numeric id throws FormatException,
            // which becomes a failed response; with no workspaces the predicate never runs and the
            // "not found" branch answers.
            var found = workspaceManager.Workspaces.FirstOrDefault(i => i.Id == Int32.Parse(cmd.Id));
            if (found != null)
            {
                WorkspaceViewModel.Layout layout = null;
                // The layout is read on the application dispatcher, because this method runs on a
                // thread-pool thread.
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {
                    layout = found.GetLayout();
                });
                // The request's id string is echoed, and the layout's size and raw content bytes
                // are copied into the response.
                var r = new GetWorkspaceConfigResponse
                {
                    Id = cmd.Id, Height = layout.Height, Width = layout.Width, WorkspaceConfig = ByteString.CopyFrom(layout.Content)
                };
                response.Sucess = true;
                response.GetWorkspaceConfigResponse = r;
            }
            else
            {
                response.Sucess = false;
                response.ErrorMsg = $"Workspace {cmd.Id} not found.";
            }

            return response;
        }

        RemoteResponse HandleSetWorkspaceConfig(SetWorkspaceConfig cmd, RemoteResponse response)
        {
            var found = workspaceManager.Workspaces.FirstOrDefault(i => i.Id == Int32.Parse(cmd.Id));
            if (found != null)
            {
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {
                    // The received archive bytes are loaded into the workspace on the dispatcher,
                    // replacing its current layout.
                    found.LoadFromArchive(cmd.WorkspaceConfig.ToByteArray());
                });
                response.SetWorkspaceConfigResponse = new SetWorkspaceConfigResponse();
                response.Sucess = true;
            }
            else
            {
                response.Sucess = false;
                response.ErrorMsg = $"Workspace {cmd.Id} not found.";
            }

            return response;
        }

        protected override void OnCleanup()
        {
            // The same channel name and handler delegate as in InitializeAsync are used, so the
            // matching subscription is removed.
            repositoryCache.GetSubscriber().Unsubscribe(repositoryCache.GetStationNamespace("workSp", "cmd"), OnFixCommand);
        }
    }
}
