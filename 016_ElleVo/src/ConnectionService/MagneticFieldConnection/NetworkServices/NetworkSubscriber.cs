/*
 * Mirrors a remote magnetic-field connection over pub/sub. It subscribes to the connection-Id
 * topic and feeds each decoded state into RemoteMagneticFieldConnection while tracking link
 * health. It also registers as that connection's request handler, so commands are published on the
 * "req" topic and matched by MessageId to replies on the "res" topic. OnCleanup undoes both the
 * subscription and the handler registration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Protobuf.State;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub;
using ElleVo.NetworkService.PubSub.Interfaces;
using Google.Protobuf;

namespace ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices;

internal class NetworkSubscriber : RemoteDataLink, ISubscriber<byte[]>, IRemoteRequestHandler
{
    private readonly Models.RemoteMagneticFieldConnection _remoteMagneticFieldConnection;
    private readonly IWebServiceController      _webServiceController;
    private readonly string                     _requestTopic;
    private readonly string                     _responseTopic;

    public NetworkSubscriber(Models.RemoteMagneticFieldConnection remoteMagneticFieldConnection, IWebServiceController webServiceController)
    {
        _remoteMagneticFieldConnection = remoteMagneticFieldConnection;
        _webServiceController          = webServiceController;
        _requestTopic                  = NetworkPublisher.EncodeRequestTopic(remoteMagneticFieldConnection.Id, webServiceController);
        _responseTopic                 = NetworkPublisher.EncodeResponseTopic(remoteMagneticFieldConnection.Id, webServiceController);            
        _remoteMagneticFieldConnection.AddRemoteRequestHandler(this);
        webServiceController.PubSubClient.Subscribe<byte[]>(remoteMagneticFieldConnection.Id, OnTopicPublished);
    }

    public override Guid Id => _remoteMagneticFieldConnection.Id;
    public override string Name => _remoteMagneticFieldConnection.Name;
    public override string Description => _remoteMagneticFieldConnection.Description;

    public void OnTopicPublished(Guid topicId, byte[] args)
    {
        try
        {
            var queryTime = TimeController.UtcNow;

            // The time is taken before parsing, and lastUpateTime is stored in the system time
            // base rather than UTC.
            var systemQueryTime = TimeController.SystemFromUtc(queryTime);

            var state = MagneticFieldConnectionState.Parser.ParseFrom(args).FromDto();

            _remoteMagneticFieldConnection.UpdateState(state);

            isLinkOk        = true;
            failureCount    = 0;
            lastUpateTime   = systemQueryTime;
            lastMessage     = $"Updated @ {queryTime.ToTimeUserString()}";
        }
        catch
        {
            // A parse or update failure only raises failureCount; isLinkOk and the last message
            // stay as they were.
            failureCount++;
        }
    }

    public async Task<MagneticFieldConnectionResponse> SendCommandAndWaitAsync(MagneticFieldConnectionRequest request, TimeSpan timeout)
    {
        var tcs = new TaskCompletionSource<MagneticFieldConnectionResponse>();
        try
        { 
            // The reply subscription is opened before the request is published, so an immediate
            // reply is not missed. It is disposed when the block exits.
            using (await _webServiceController.PubSubClient.DisposableSubscribeAsync(_responseTopic, (channel, message) =>
            {
                var response = MagneticFieldConnectionResponse.Parser.ParseFrom(message);

                // Replies carrying another MessageId are ignored. A null response still completes
                // the wait, with a null result.
                if (response != null && response.MessageId != request.MessageId)
                    return;
           
                tcs.TrySetResult(response);
            }))
            {
                await _webServiceController.PubSubClient.PublishAsync(_requestTopic, request.ToByteArray());
                
                var result = await Task.WhenAny(tcs.Task, Task.Delay(timeout)); // Wait for the matching response or timeout

                // The task has already completed here, so reading Result does not block.
                if (result == tcs.Task)
                    return tcs.Task.Result;
                else 
                    request.ErrorMessage = $"Timeout waiting for response after {timeout.TotalSeconds} seconds.";
            }
        }
        catch (Exception exception)
        {
            request.ErrorMessage = exception.Message;
        }

        // Null means a timeout or an error, and request.ErrorMessage holds the reason.
        return null;
    }

    protected override void OnCleanup()
    {
        _webServiceController.PubSubClient.Unsubscribe(_remoteMagneticFieldConnection.Id);
        _remoteMagneticFieldConnection.RemoveRemoteRequestHandler(this);
    }
}
