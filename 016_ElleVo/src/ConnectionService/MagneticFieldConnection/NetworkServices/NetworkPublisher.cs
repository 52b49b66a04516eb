/*
 * Publishes a local magnetic-field connection's state over pub/sub and serves commands sent to it.
 * A timer ticks every UpdateInterval (2 s by default) into OnStateChanged. That method throttles
 * by lastUpdateTime and hands PublishData to the base class's AddJob. PublishData fetches state
 * from the connection, passing the sensor versions it last published, and publishes it on a topic
 * keyed by the connection Id. Requests arrive on a "req" namespace topic built from the same Id,
 * run on the thread pool, and are acknowledged on the "res" topic with the request's MessageId.
 * OnCleanup unsubscribes and disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.NavViewCore.Protobuf.State;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using Google.Protobuf;

namespace ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices;

internal class NetworkPublisher : PublishingDataLink
{
    private static readonly TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(2);

    private readonly IWebServiceController              _webServiceController;
    private readonly LocalMagneticFieldConnection       _localMagneticFieldConnection;
    private readonly Timer                              _timer;
    private readonly string                             _requestTopic;
    private readonly string                             _responseTopic;

    /// <summary>
    /// NetworkSubscriber calls these same helpers, so both ends derive identical request and
    /// response topic names from the connection Id.
    /// </summary>
    internal static string EncodeRequestTopic(Guid id, IWebServiceController controller)
        => controller.GetNamespace(GuidEncoder.Encode(id), "req");
    internal static string EncodeResponseTopic(Guid id, IWebServiceController controller)
        => controller.GetNamespace(GuidEncoder.Encode(id), "res");

    public NetworkPublisher(LocalMagneticFieldConnection localMagneticFieldConnection, IWebServiceController webServiceController)
        : base(webServiceController.JobRunner)
    {
        _webServiceController          = webServiceController;
        _localMagneticFieldConnection  = localMagneticFieldConnection;
        _requestTopic                  = EncodeRequestTopic(localMagneticFieldConnection.Id, webServiceController);
        _responseTopic                 = EncodeResponseTopic(localMagneticFieldConnection.Id, webServiceController);
        // Starting from zero means the first timer tick already passes the interval check and
        // publishes.
        lastUpdateTime                 = TimeSpan.Zero;
        _timer                         = new Timer(OnTimerCallback, null, DefaultMinPublishInterval, DefaultMinPublishInterval);
        UpdateInterval                 = DefaultMinPublishInterval;
        webServiceController.PubSubClient.Subscribe(_requestTopic, OnCommandRequest);
    }

    private void OnCommandRequest(string topic, byte[] args)
    {
        MagneticFieldConnectionRequest request;

        try
        {
            // A payload that fails to parse is dropped without a reply, so a waiting
            // NetworkSubscriber sees a timeout.
            request = MagneticFieldConnectionRequest.Parser.ParseFrom(args);

            // Handling runs on the thread pool so that long connection operations do not run
            // inside the pub/sub callback.
            Task.Run(() => HandleRequest(request));
        }
        catch (Exception)
        {
        }
    }

    private async Task HandleRequest(MagneticFieldConnectionRequest request)
    {
        // Each command awaits its connection action and then jumps to the None case, which sends
        // the acknowledgement. If the action throws, or the command case is unknown, no reply is
        // published.
        switch (request.CommandCase)
        {
            case MagneticFieldConnectionRequest.CommandOneofCase.None:
                await _webServiceController.PubSubClient.PublishAsync(_responseTopic, new MagneticFieldConnectionResponse()
                {
                    MessageId = request.MessageId                        
                }.ToByteArray());
                return;
            case MagneticFieldConnectionRequest.CommandOneofCase.BeginComp:
                await _localMagneticFieldConnection.BeginCompensationAsync(request.BeginComp.Suffix).ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.EndComp:
                await _localMagneticFieldConnection.EndCompensationAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.Save:
                await _localMagneticFieldConnection.SaveAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.Reset:
                await _localMagneticFieldConnection.ResetAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.Stop:
                await _localMagneticFieldConnection.StopAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.Restart:
                await _localMagneticFieldConnection.RestartAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.NewDataFile:
                await _localMagneticFieldConnection.NewDataFileAsync(request.NewDataFile.LineNumber, request.NewDataFile.LineTag).ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.NewLoggingPath:
                await _localMagneticFieldConnection.NewLoggingPathAsync(request.NewLoggingPath.Path).ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.StartCapture:
                await _localMagneticFieldConnection.StartCaptureAsync(request.StartCapture.LineNumber, request.StartCapture.LineTag).ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.EndCapture:
                await _localMagneticFieldConnection.EndCaptureAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            case MagneticFieldConnectionRequest.CommandOneofCase.ClearCapture:
                await _localMagneticFieldConnection.ClearCaptureAsync().ConfigureAwait(false);
                goto case MagneticFieldConnectionRequest.CommandOneofCase.None;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public override Guid Id => _localMagneticFieldConnection.Id;

    public override string Name => _localMagneticFieldConnection.Name;

    public override string Description => _localMagneticFieldConnection.Description;

    protected override void OnUpdateIntervalChanged()
    {
        // Keeps the timer period equal to UpdateInterval whenever the interval is changed.
        _timer.Change(UpdateInterval, UpdateInterval);

        base.OnUpdateIntervalChanged();
    }

    private void OnTimerCallback(object state)
    {
        OnStateChanged(this, EventArgs.Empty);
    }

    public void OnStateChanged(object sender, EventArgs e)
    {
        var currentTime = TimeController.SystemNow;

        // Both the timer and outside callers come through here. A call less than UpdateInterval
        // after the last accepted one is ignored; with the 2 s default, a call 0.5 s later does
        // nothing.
        if (!((currentTime - lastUpdateTime) >= UpdateInterval))
            return;

        AddJob(PublishData);

        lastMessage    = "Publish state.";
        lastUpdateTime = currentTime;
        // Only the publish bookkeeping is updated here; the job itself runs later through AddJob.
        nextUpdateTime = currentTime + UpdateInterval;
    }

    /// <summary>
    /// Maps each sensor Id to the last version published for it. It is updated only when a
    /// non-empty state is published.
    /// </summary>
    private readonly Dictionary<Guid, long> _previousVersions = [];

    private void PublishData(CancellationToken token)
    {
        var state = _localMagneticFieldConnection.GetState(_previousVersions);
        // Nothing is sent when there are no sensor states, and the recorded versions stay
        // unchanged.
        if (state == null || state.SensorStates.Count == 0)
            return;

        foreach (var state2 in state.SensorStates)
        {
            // Versions are recorded before publishing, so the next GetState call receives what
            // this message contains.
            _previousVersions[state2.Id] = state2.Version;
        }
            
        // Published on the Id-keyed topic that NetworkSubscriber subscribes to.
        _webServiceController.PubSubClient.Publish(_localMagneticFieldConnection.Id, state.ToDto().ToByteArray());
    }

    protected override void OnCleanup()
    {
        _webServiceController.PubSubClient.Unsubscribe(_requestTopic);
        _timer.Dispose();
    }
}
