/*
 * Represents a magnetic field connection whose calculation runs on another machine. Commands such
 * as compensation, data files, capture and restart become numbered requests from one
 * RequestBuilder, sent through a request handler that is attached and detached at runtime. State
 * pushed from the remote side enters through UpdateState and is passed to the local calculation
 * mirror. Saving a capture is done locally, from the mirrored heat maps. Most Can* checks only
 * test whether a handler is attached; the capture checks also use IsRunning.
 */
using System;
using System.Threading.Tasks;
using ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices;
using ElleVo.Framework;
using ElleVo.NavViewCore.Protobuf.State;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal class RemoteMagneticFieldConnection : MagneticFieldConnection
{
    internal const string SerializationTypeName = "RemoteMagneticFieldConnection";
    private readonly RemoteMagneticFieldCalculation _magneticFieldCalculation;
    /// <summary>
    /// Set by AddRemoteRequestHandler; while null, requests are skipped and most Can* methods
    /// return false.
    /// </summary>
    private IRemoteRequestHandler? _remoteRequestHandler;
    /// <summary>
    /// Line number and tag of the last started capture, used to build the save path in
    /// SaveCaptureAsync.
    /// </summary>
    private string? _lineNumber;
    private string? _lineTag;
    /// <summary>
    /// One builder per connection, so message ids increase across every request this connection
    /// sends.
    /// </summary>
    private readonly RequestBuilder _requestBuilder = new();

    public RemoteMagneticFieldConnection(
        MagneticFieldCalculationConfig config,
        ILoggerFactory loggerFactory
    ) : base(
        config,
        loggerFactory.CreateLogger<RemoteMagneticFieldConnection>()
    )
    {
        ConnectionViewModelFactory = new RemoteViewModelFactory(this, loggerFactory);
        // The calculation mirror gets the same config as the base connection, and later configs
        // reach it through ApplyConfig.
        _magneticFieldCalculation = new RemoteMagneticFieldCalculation(config, loggerFactory);
    }

    internal void AddRemoteRequestHandler(IRemoteRequestHandler remoteRequestHandler)
    {
        _remoteRequestHandler = remoteRequestHandler;
    }
    
    internal void RemoveRemoteRequestHandler(IRemoteRequestHandler remoteRequestHandler)
    {
        if (remoteRequestHandler == null)
        {
            return;
        }

        // Clears the handler only if it is the one currently attached, so removing a handler that
        // has been replaced leaves the newer one in place.
        if (remoteRequestHandler == _remoteRequestHandler)
        {
            _remoteRequestHandler = null;
        }
    }
    
    public override bool IsLocal => false;

    public bool IsRunning { get; private set; }

    internal override IMagneticFieldCalculation MagneticFieldCalculation =>
        _magneticFieldCalculation;

    internal override string GetSerializationTypeName()
    {
        return SerializationTypeName;
    }

    public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
    {
        return new NetworkSubscriber(this, webController);
    }

    /// <summary>
    /// Forwards configs to the calculation mirror, which reconciles its sensors; a null config is
    /// ignored.
    /// </summary>
    protected override void ApplyConfig(MagneticFieldCalculationConfig config)
    {
        if (config == null)
        {
            return;
        }

        _magneticFieldCalculation.UpdateConfig(config);
    }
    
    public void UpdateState(
        MagneticFieldConnectionState connectionState
    )
    {
        _magneticFieldCalculation.UpdateState(connectionState);
    }
    
    private async Task SendRequest(
        MagneticFieldConnectionRequest? request,
        TimeSpan? timeout = null)
    {
        // With no request or no handler there is nothing to wait for, and the call completes
        // without any message.
        if (request == null || _remoteRequestHandler == null)
        {
            return;
        }
        // The wait is bounded by the given timeout, or by five seconds when none is given.
        var response = await _remoteRequestHandler.SendCommandAndWaitAsync(
            request,
            timeout ?? TimeSpan.FromSeconds(5))!;
        // The request counts as answered only when the response echoes its MessageId; a null or
        // mismatched response shows the request's ErrorMessage.
        if (response?.MessageId == request.MessageId)
        {
            return;
        }

        MessageBox.Show("Error: " + request.ErrorMessage);
    }

    public override async Task BeginCompensationAsync(string suffix)
    {
        await SendRequest(_requestBuilder.CreateBeginCompensationRequest(suffix));
    }

    public override bool CanBeginCompensation()
    {
        return _remoteRequestHandler != null;
    }

    public override Task EndCompensationAsync()
    {
        return SendRequest(_requestBuilder.CreateEndCompensationRequest());
    }

    public override bool CanEndCompensation()
    {
        return _remoteRequestHandler != null;
    }

    public override Task NewDataFileAsync(string? lineNumber = null, string? lineTag = null)
    {
        return SendRequest(_requestBuilder.CreateNewDataFileRequest(lineNumber, lineTag));
    }

    public override bool CanNewDataFile()
    {
        return _remoteRequestHandler != null;
    }

    public override Task NewLoggingPathAsync(string path)
    {
        return SendRequest(_requestBuilder.CreateNewLoggingPathRequest(path));
    }

    public override bool CanNewLoggingPath()
    {
        return _remoteRequestHandler != null;
    }

    public override Task SaveAsync()
    {
        return SendRequest(_requestBuilder.CreateSaveRequest());
    }

    public override bool CanSave()
    {
        return _remoteRequestHandler != null;
    }

    public override Task ResetAsync()
    {
        return SendRequest(_requestBuilder.CreateResetRequest());
    }

    public override bool CanReset()
    {
        return _remoteRequestHandler != null;
    }

    public override Task StopAsync()
    {
        return SendRequest(_requestBuilder.CreateStopRequest());
    }

    public override bool CanStop()
    {
        return _remoteRequestHandler != null;
    }

    public override Task RestartAsync()
    {
        return SendRequest(_requestBuilder.CreateRestartRequest());
    }

    public override bool CanRestart()
    {
        return _remoteRequestHandler != null;
    }

    /// <summary>
    /// Reporting has no remote request: ReportAsync does nothing and CanReport is always false.
    /// </summary>
    public override Task ReportAsync()
    {
        return Task.CompletedTask;
    }

    public override bool CanReport()
    {
        return false;
    }

    public override async Task StartCaptureAsync(
        string? lineNumber = null,
        string? lineTag = null)
    {
        await SendRequest(_requestBuilder.CreateStartCaptureRequest(lineNumber, lineTag));
        // The line values and the running flag are set only after the request has been awaited.
        _lineNumber = lineNumber;
        _lineTag = lineTag;
        IsRunning = true;
    }

    public override bool CanStartCapture()
    {
        // Capture can start only when a handler is attached and no capture is running, and can end
        // only while one is.
        return _remoteRequestHandler != null && !IsRunning;
    }

    public override Task EndCaptureAsync()
    {
        // The running flag is cleared before the request is sent, so CanStartCapture becomes true
        // straight away.
        IsRunning = false;
        return SendRequest(_requestBuilder.CreateEndCaptureRequest());
    }

    public override bool CanEndCapture()
    {
        return _remoteRequestHandler != null && IsRunning;
    }

    public override Task ClearCaptureAsync()
    {
        // After a clear, saving uses empty strings for the line values instead of the values from
        // the last start.
        _lineNumber = string.Empty;
        _lineTag = string.Empty;
        return SendRequest(_requestBuilder.CreateClearCaptureRequest());
    }

    public override bool CanClearCapture()
    {
        return _remoteRequestHandler != null;
    }
    
    public override Task SaveCaptureAsync()
    {
        // The directory and base file name come from the connection name and the line values of
        // the current capture.
        var (directory, fileNameBase) = global::ElleVo.ConnectionService.MagneticFieldConnection.Models.MagneticFieldCalculation.GetDirectoryAndBaseFileName(
            Name,
            _lineNumber,
            _lineTag);

        return _magneticFieldCalculation.SaveCaptureAsync(directory, fileNameBase);
    }

    public override bool CanSaveCapture()
    {
        return _magneticFieldCalculation.CanSaveCapture();
    }
}
