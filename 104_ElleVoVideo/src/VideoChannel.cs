/*
 * Wraps one Player and attaches a QR-code processor and a recorder that are both built on that
 * same Player. Configuration arrives from XML or from callers, is stored in Config, is pushed to
 * the Player's media settings and to the QR processor, and then ConfigChanged is raised. Starting,
 * stopping, frame requests, screen grabs and recording all go through the Player or Recorder and
 * raise matching events so listeners can refresh. IsInUse blocks starting a recording and is
 * passed inverted into frame subscriptions.
 */
namespace ElleVo.Video;

using MathEx.Video;

using Models;

using Common.Time;
using Common.VideoCommon;
using Common.Interfaces;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

using Common;

using MathEx;
using MathEx.Geometry;

using Common.ViewModel;

using Microsoft.WindowsAPICodePack.Shell;
using System.Collections.Generic;

internal class VideoChannel : BindableObject, IFrameSource, IVideoChannel, IConfigChanged
{
    #region Construction

    /// <summary>
    /// Backing field for IsInUse; it is changed only through the property so that InUseChanged
    /// stays in step.
    /// </summary>
    private bool isInuse;

    public VideoChannel()
    {
        Config = new VideoChannelConfig();
        // The Player has to exist before the next two lines, because the QR processor and recorder
        // are constructed around this same instance.
        Player = new Player();
        QrCodeProcessor = new QrCodeProcessor(Player);
        Recorder = new Recorder(Player);
    }

    #endregion
    #region Properties
    #region XElement Elements

    public XElement ToXElement(XName name)
    {
        return Config.ToXElement(name);
    }

    public void FromXElement(XElement element)
    {
        // A null element leaves the current configuration untouched and raises no ConfigChanged.
        if (element == null)
        {
            return;
        }
        Config.FromXElement(element);
        // Config already holds the loaded values, but this call is what pushes them to the Player
        // and QR processor and notifies listeners.
        UpdateConfig(Config);
    }

    public VideoChannelConfig Config { get; private set; }

    public Guid Id => Config.Id;

    public string Name => Config.Name;

    public Player Player { get; }

    QrCodeProcessor QrCodeProcessor { get; }

    Recorder Recorder { get; }

    public bool IsRunning => Player.IsActive;

    public bool IsRecording => Recorder?.IsRecording ?? false;

    public bool IsActive => IsRunning;

    public bool ShowRegionOfInterest => Config.ShowRegionOfInterest;

    public int RoiX => Config.RoiX;
    
    public int RoiY => Config.RoiY;

    public int RoiH => Config.RoiH;

    public int RoiW => Config.RoiW;

    public double Rotation => Config.Rotation;

    public void StopIfActive()
    {
        if (Player.IsActive)
        {
            Player.Stop();
        }
    }

    public bool IsInUse
    {
        get => isInuse;
        set
        {
            // Assigning the current value again raises no event, so repeated sets of true fire
            // InUseChanged only once.
            if (value != isInuse)
            {
                isInuse = value;
                InUseChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public async Task<IDisposable> SubscribeAsync(IObserver<MFORMATSLib.MFFrame> observer)
        => await Player.SubscribeAsync(observer, !IsInUse);

    public async Task<IDisposable> StatSubscribeAsync(IObserver<Dictionary<string, string>> observer)
        => await Player.SubscribeAsync(observer);

    #endregion

    #region Configuration

    /// <summary>
    /// This synchronous path never toggles QR detection, so a change to DetectQRCodes only takes
    /// effect on a later LoadAsync or UpdateConfigAsync.
    /// </summary>
    public void UpdateConfig(VideoChannelConfig config)
    {
        if (config == null) return;

        Config = config;
        Player.UpdateConfig(config.MediaConfig);
        QrCodeProcessor.UpdateConfig(config);
        NotifyConfigChanged();
    }

    public async Task UpdateConfigAsync(VideoChannelConfig config)
    {
        if (config == null) return;
        // Detection is switched off before the swap and then set from the new DetectQRCodes by
        // ToggleItemsAsync. An exception here is not caught and leaves the old Config in place.
        await QrCodeProcessor.ToggleAsync(false);
        Config = config;
        Player.UpdateConfig(config.MediaConfig);
        QrCodeProcessor.UpdateConfig(config);

        await ToggleItemsAsync();
        NotifyConfigChanged();
    }

    private async Task ToggleItemsAsync()
    {
        try
        {
            // Failures are only traced, so callers of LoadAsync and UpdateConfigAsync carry on as
            // if toggling succeeded.
            await QrCodeProcessor.ToggleAsync(Config.DetectQRCodes);
        }
        catch (Exception e)
        {
            Trace.WriteLine(e.Message);
        }
    }

    public async Task LoadAsync()
    {
        try
        {
            await ToggleItemsAsync();
        }
        catch (Exception e)
        {
            Trace.WriteLine(e.Message);
        }
    }

    public void Unload()
    {
        try
        {
            Stop();
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Error unloading video source {Name}. {e.Message}");
        }
    }

    /// <summary>
    /// Sets the camera calibration of this channel. Does not affect other video channels.
    /// </summary>
    public void SetCalibration(SingleCameraCalibration cal)
    {
        // Copies the values into the existing calibration object rather than replacing it, so
        // other holders of Config see the change.
        Config.Calibration.UpdateFrom(cal);
        NotifyConfigChanged();
    }

    #endregion
    #endregion

    #region Frame Access

    public Frame GetFrame(TimeSpan timeout)
    {
        // A stopped channel returns null at once instead of waiting out the timeout.
        if (!Player.IsActive) return null;

        return Player.RequestFrame(timeout);
    }

    public async Task<Frame> GetFrameAsync(TimeSpan timeout)
    {
        if (!Player.IsActive) return null;

        return await Player.RequestFrameAsync(timeout);
    }

    #endregion

    #region QrCodes

    public string GetQr() => QrCodeProcessor?.QrCode;

    public QrResult GetQrResult()
    {
        return QrCodeProcessor.GetQrResult();
    }

    #endregion

    #region Start / Stop

    public async Task StartAsync()
    {
        try
        {
            await Player.StartAsync(Config.MediaConfig);
            // Started fires only when the Player starts without throwing; on failure the error is
            // traced and no event is raised.
            Started?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Failed to start video stream {Name}: {e.Message}");
        }
    }

    public bool CanStart() => !IsRunning;

    public void Stop()
    {
        try
        {
            // Any stop failure is discarded, so the Stopped event below always runs.
            Player.Stop();
        }
        catch (Exception)
        {
        }

        // always fire this event. Better to incorrectlt configure all the Stop buttons (until next update)
        // than to have on that thinks it can be stopped.
        Stopped?.Invoke(this, EventArgs.Empty);
    }

    public bool CanStop() => IsRunning;

    #endregion

    #region Recording

    public async Task StartRecordingAsync()
    {
        // The name is a UTC timestamp, an underscore, the channel name and ".mp4", for example
        // "<timestamp>_Cam1.mp4" for a channel named Cam1.
        var fileName = $"{TimeController.UtcNow.ToSafeFileNameDateTimeString()}_{Name}.mp4";
        var folder = Common.Config.SharedDataProjectFolder;
        // The capture location is used only when it is non-blank and already exists; otherwise
        // files go to the shared project folder.
        if (!string.IsNullOrWhiteSpace(Config.CaptureLocation) && Directory.Exists(Config.CaptureLocation))
        {
            folder = Config.CaptureLocation;
        }

        var outputFilePath = Path.Combine(folder, fileName);
        // The output path is set on the Recorder before it is toggled on.
        Recorder.StartRecording(outputFilePath);
        await Recorder.ToggleAsync(true);
        RecordingStateChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool CanStartRecording()
    {
        if (IsInUse) return false;

        // A recorder that already reports recording cannot be started again.
        return Recorder?.IsRecording == false;
    }

    public async Task StopRecordingAsync()
    {
        if (Recorder != null)
        {
            Recorder.StopRecording();
            await Recorder.ToggleAsync(false);
        }
        // RecordingStateChanged fires even if there is no recorder, so listeners always re-query
        // state.
        RecordingStateChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool CanStopRecording() => Recorder?.IsRecording ?? false;

    #endregion

    #region Playback

    public IPlaybackWrapper GetPlaybackWrapper() => Config.MediaConfig.GetPlaybackWrapper();

    public void NotifyConfigChanged() => ConfigChanged?.Invoke(this, EventArgs.Empty);

    public bool ScreenGrab()
    {
        // Screen grabs are allowed only while the Player is running.
        if (!CanTakeScreengrab()) return false;

        try
        {
            var fileName = $"{TimeController.UtcNow.ToSafeFileNameDateTimeString()}_{Name}.png";
            var folder = Common.Config.SharedDataProjectFolder;
            if (!string.IsNullOrWhiteSpace(Config.CaptureLocation) && Directory.Exists(Config.CaptureLocation))
            {
                folder = Config.CaptureLocation;
            }

            var outputFilePath = Path.Combine(folder, fileName);
            // A true result means only that the capture request reached the Player without
            // throwing.
            Player.RequestScreenCapture(outputFilePath);
        }
        catch (Exception e)
        {
            Trace.WriteLine(e.Message);
            return false;
        }

        return true;
    }

    public bool CanTakeScreengrab() => CanStop();

    #endregion

    public event EventHandler<EventArgs> RecordingStateChanged;
    public event EventHandler<EventArgs> Started;
    public event EventHandler<EventArgs> Stopped;
    public event EventHandler<EventArgs> ConfigChanged;
    public event EventHandler<EventArgs> InUseChanged;
}
