/*
 * Shows live and averaged inclination from an InclinationMonitor that this view model creates and
 * owns. Each StateChanged event goes through UpdateState, which drops samples while paused, feeds
 * pitch and roll into two SimpleFix accumulators, builds an averaged state from their means and
 * standard deviations, and enqueues current, history and average TiltData on the dispatcher. The
 * display strings are not refreshed per sample: UpdateData, the periodic override started with
 * Start(1000), raises their change notifications. Commands edit the config, clear the gathered
 * data, pause or resume intake, and write a report folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Collections;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Fixes;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.QcWidgets.Models;
using ElleVo.QcWidgets.Views;
using Microsoft.Extensions.Logging;

namespace ElleVo.QcWidgets.ViewModels;

[Export]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class InclinationMonitorViewModel : DispatchPeriodicTool
{
    private readonly InclinationMonitor inclinationMonitor;
    /// <summary>
    /// Captured at construction so that queue changes made from event handlers run on the thread
    /// that created the view model.
    /// </summary>
    private readonly Dispatcher dispatcher;

    /// <summary>
    /// Latest accepted raw sample, also compared in UpdateState to drop a repeat of the same state.
    /// </summary>
    private InclinationState inclinationState;
    /// <summary>
    /// Built from the pitch and roll accumulators rather than received from the monitor; null until
    /// the first sample is accepted.
    /// </summary>
    private InclinationState averageInclinationState;
    private bool isPaused;
    /// <summary>
    /// Each accumulates one angle, in decimal degrees, from every accepted state; their Average and
    /// StandardDeviation feed averageInclinationState, and ClearAsync resets both.
    /// </summary>
    private readonly SimpleFix<InclinationState> pitchFix = new(i => i.Pitch.DecimalDegrees);
    private readonly SimpleFix<InclinationState> rollFix = new(i => i.Roll.DecimalDegrees);

    [ImportingConstructor]
    public InclinationMonitorViewModel(ILoggerFactory loggerFactory)
    {
        // Dispatcher.CurrentDispatcher returns the calling thread's dispatcher, so queue updates
        // go to whichever thread constructs this object.
        dispatcher = Dispatcher.CurrentDispatcher;
        DisplayName = "Inclination Monitor";
        inclinationMonitor = new InclinationMonitor(loggerFactory.CreateLogger<InclinationMonitor>());
        TiltHistoryItems = new ObservableQueue<TiltData>();
        TiltCurrentItems = new SingleItemObservableQueue<TiltData>();
        TiltAverageItems = new SingleItemObservableQueue<TiltData>();
    }

    /// <summary>For testing.</summary>
    public InclinationMonitorViewModel(InclinationMonitor inclinationMonitor)
    {
        // Uses the supplied monitor instead of building one from a logger factory.
        this.inclinationMonitor = inclinationMonitor;
    }

    public override PaneLocation PreferredLocation => PaneLocation.Right;

    public ObservableQueue<TiltData> TiltHistoryItems { get; }

    public SingleItemObservableQueue<TiltData> TiltCurrentItems { get; }

    public SingleItemObservableQueue<TiltData> TiltAverageItems { get; }

    /// <summary>
    /// Two lines: the current pitch, then its running mean (x̄) and standard deviation (σ); each
    /// part is an empty string before the first sample.
    /// </summary>
    public string PitchTitle => "Pitch " + Pitch + Environment.NewLine
                                + "x̄ " + PitchAvg + " σ " + PitchAvgStdDev;

    public string Pitch => inclinationState?.Pitch.ToDisplayAngleString() ?? string.Empty;

    public string PitchAvg => averageInclinationState?.Pitch.ToDisplayAngleString() ?? string.Empty;

    public string PitchAvgStdDev => averageInclinationState?.PitchStdDev.ToDisplayAngleString() ?? string.Empty;

    /// <summary>
    /// NaN, not zero, before the first sample, which keeps "no data" distinct from a level reading.
    /// </summary>
    public double PitchValue => inclinationState?.Pitch.DecimalDegrees ?? double.NaN;
    public string RollTitle => "Roll " + Roll + Environment.NewLine
                               + "x̄ " + RollAvg + " σ " + RollAvgStdDev;

    public string Roll => inclinationState?.Roll.ToDisplayAngleString() ?? string.Empty;

    public string RollAvg => averageInclinationState?.Roll.ToDisplayAngleString() ?? string.Empty;

    public string RollAvgStdDev => averageInclinationState?.RollStdDev.ToDisplayAngleString() ?? string.Empty;

    public double RollValue => inclinationState?.Roll.DecimalDegrees ?? double.NaN;

    /// <summary>
    /// Magnitude @ direction for the current sample, above the same pair for the averaged state.
    /// </summary>
    public string TiltTitle => "Tilt " + TiltMagnitude + " @ " + TiltDirection + Environment.NewLine
                               + "x̄ " + TiltAvgMagnitude + " @ " + TiltAvgDirection;

    public string TiltMagnitude => inclinationState?.TiltMagnitude.ToDisplayAngleString() ?? string.Empty;

    public string TiltDirection => inclinationState?.TiltDirection.ToDisplayAngleString() ?? string.Empty;

    public string TiltAvgMagnitude => averageInclinationState?.TiltMagnitude.ToDisplayAngleString() ?? string.Empty;

    public string TiltAvgDirection => averageInclinationState?.TiltDirection.ToDisplayAngleString() ?? string.Empty;

    /// <summary>
    /// Reuses the tilt magnitude but shows the direction converted by FromTiltToLevelBubble.
    /// </summary>
    public string LevelTitle => "Level " + TiltMagnitude + " @ " + LevelAzimuth + Environment.NewLine
                                + "x̄ " + TiltAvgMagnitude + " @ " + LevelAvgAzimuth;

    public string LevelAzimuth => inclinationState?.TiltDirection.FromTiltToLevelBubble().ToDisplayAngleString() ??
                                  string.Empty;

    public string LevelAvgAzimuth =>
        averageInclinationState?.TiltDirection.FromTiltToLevelBubble().ToDisplayAngleString() ?? string.Empty;

    public Visibility TiltChartVisibility =>
        inclinationMonitor.Config.ChartDisplayType == ChartDisplayType.Tilt ? Visibility.Visible : Visibility.Collapsed;

    public Visibility LevelChartVisibility => inclinationMonitor.Config.ChartDisplayType == ChartDisplayType.Level
        ? Visibility.Visible
        : Visibility.Collapsed;

    /// <summary>
    /// Any ChartDisplayType other than Tilt yields the level title.
    /// </summary>
    public string ChartTitle => inclinationMonitor.Config.ChartDisplayType == ChartDisplayType.Tilt
        ? TiltTitle
        : LevelTitle;

    /// <summary>
    /// Persists only the monitor config under a Config child; queued samples and the pause flag are
    /// not saved.
    /// </summary>
    public override XElement SaveState(XName name)
    {
        return new XElement(name, inclinationMonitor.Config.ToXElement("Config"));
    }

    public override void LoadState(XElement element)
    {
        // A null element leaves the current config untouched.
        if (element == null)
        {
            return;
        }

        var config = InclinationMonitorConfig.Create(element.Element("Config"));
        inclinationMonitor.UpdateConfig(config);
    }

    #region ICommand

    public ICommand ConfigureCommand => new AsyncDelegateCommand(EditConfigAsync);

    private async Task EditConfigAsync()
    {
        var editViewModel = new ConfigureInclinationMonitorViewModel(inclinationMonitor);

        try
        {
            // The editor opens owned by the main window, hidden from the taskbar and sized to its
            // content; a TaskCanceledException from the dialog is swallowed, so cancelling ends
            // the command without error.
            await Show
                .Dialog(editViewModel, null, new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize },
                    { "SizeToContent", SizeToContent.WidthAndHeight }, { "Owner", Application.Current.MainWindow }
                }).ExecuteAsync();
        }
        catch (TaskCanceledException)
        {
            // noop
        }
    }

    public ICommand ClearCommand => new AsyncDelegateCommand(ClearAsync);

    /// <summary>
    /// Pause and Resume exclude each other through their can-execute checks on isPaused.
    /// </summary>
    public ICommand PauseCommand => new AsyncDelegateCommand(PauseAsync, () => !isPaused);

    public ICommand ResumeCommand => new AsyncDelegateCommand(ResumeAsync, () => isPaused);

    public ICommand SaveReportCommand => new AsyncDelegateCommand(SaveReportAsync);

    #endregion

    #region Command Implementation

    private Task ClearAsync()
    {
        // Queues and accumulators are cleared on the dispatcher, and the next accepted sample
        // starts a new average; inclinationState and averageInclinationState keep their last
        // values.
        dispatcher.InvokeWithoutBlocking(() =>
        {
            TiltHistoryItems.Clear();
            TiltCurrentItems.Clear();
            TiltAverageItems.Clear();
            pitchFix.Clear();
            rollFix.Clear();
        });
        return Task.CompletedTask;
    }

    private Task PauseAsync()
    {
        // Only blocks intake in UpdateState; the monitor keeps running.
        isPaused = true;
        return Task.CompletedTask;
    }

    private Task ResumeAsync()
    {
        isPaused = false;
        return Task.CompletedTask;
    }

    private async Task SaveReportAsync()
    {
        // Each report gets its own folder named by UTC time to the second; the time part has no
        // colons, so it is usable as a folder name.
        var baseDir = Path.Combine(Config.SharedDataProjectFolder, "Inclination Monitor",
            TimeController.UtcNow.ToString("yyyy-MM-ddTHHmmss"));
        Directory.CreateDirectory(baseDir);
        // The PNG capture and CSV need the attached view; without one, only config.xml is written.
        if (this.GetView() is InclinationMonitorView view)
        {
            var bytes = view.CopyAsBitmap().Encode(new PngBitmapEncoder());
            File.WriteAllBytes(Path.Combine(baseDir, "capture.png"), bytes);
            using var sw = new StreamWriter(Path.Combine(baseDir, "data.csv"));
            // One row per history item, in queue order, with angles to three decimals and a
            // millisecond UTC time converted from the state's system time.
            await sw.WriteLineAsync("#UTC, Pitch °, Roll °,Tilt Magnitude °,Tilt Direction °");
            foreach (var tiltData in TiltHistoryItems)
            {
                var utc = TimeController.UtcFromSystem(tiltData.State.SystemTime);
                await sw.WriteLineAsync(
                    $"{utc:yyyy-MM-dd HH:mm:ss.fff},{tiltData.State.Pitch.DecimalDegrees:F3},{tiltData.State.Roll.DecimalDegrees:F3},{tiltData.State.TiltMagnitude.DecimalDegrees:F3},{tiltData.State.TiltDirection.DecimalDegrees:F3}");
            }
        }

        // The config is saved whether or not a view was found, then the folder path is passed to
        // Process.Start.
        inclinationMonitor.Config.ToXElement("Config").Save(Path.Combine(baseDir, "config.xml"));
        Process.Start(baseDir);
    }

    #endregion

    protected override void OnInitialize()
    {
        // Handlers are attached before the monitor starts so its first events are not missed;
        // StartAsync runs on the thread pool and is not awaited.
        inclinationMonitor.StateChanged += OnInclinationMonitorOnStateChanged;
        inclinationMonitor.ConfigChanged += OnInclinationMonitorOnConfigChanged;
        Task.Run(() => inclinationMonitor.StartAsync(CancellationToken.None));
        Start(1000);

        base.OnInitialize();
    }

    protected override void OnDeactivate(bool close)
    {
        if (close)
        {
            inclinationMonitor.StateChanged -= OnInclinationMonitorOnStateChanged;
            inclinationMonitor.ConfigChanged -= OnInclinationMonitorOnConfigChanged;
            // Handlers are detached before StopAsync, which is not awaited, so late events no
            // longer reach this view model.
            inclinationMonitor.StopAsync(CancellationToken.None);
        }

        base.OnDeactivate(close);
    }

    private void OnInclinationMonitorOnStateChanged(object sender, InclinationStateEventArgs e)
    {
        // A null argument becomes a null state, which UpdateState ignores.
        UpdateState(e?.InclinationState);
    }

    private void OnInclinationMonitorOnConfigChanged(object sender, EventArgs e)
    {
        NotifyOfPropertyChange(nameof(TiltChartVisibility));
        NotifyOfPropertyChange(nameof(LevelChartVisibility));

        // Falls back to the default title when the config has no name.
        DisplayName = inclinationMonitor.Config.Name ?? "Inclination Monitor";
    }

    private void UpdateState(InclinationState state)
    {
        // Skips samples while paused, null states, and a state equal to the one last accepted.
        if (isPaused || state == null || inclinationState == state)
        {
            return;
        }

        inclinationState = state;

        pitchFix.Add(inclinationState);
        var pitch = Angle.FromDegrees(pitchFix.Average());
        var pitchStdDev = Angle.FromDegrees(pitchFix.StandardDeviation());

        rollFix.Add(inclinationState);
        var roll = Angle.FromDegrees(rollFix.Average());
        var rollStdDev = Angle.FromDegrees(rollFix.StandardDeviation());

        // The averaged pitch and roll are wrapped in an observation stamped with the current
        // sample's SystemTime, and InclinationState.Create turns it into the state behind the
        // average displays.
        var obs = new NavViewCore.Observations.PitchRollObservation(state.SystemTime, pitch, roll, pitchStdDev,
            rollStdDev);
        averageInclinationState = InclinationState.Create(obs);
        // The locals state and averageState are captured instead of the fields, so a later sample
        // replacing the fields before the dispatcher runs cannot change what this call enqueues.
        var averageState = averageInclinationState;

        dispatcher.InvokeWithoutBlocking(() =>
        {
            TiltCurrentItems.Enqueue(new TiltData(state));
            TiltHistoryItems.Enqueue(new TiltData(state));
            TiltAverageItems.Enqueue(new TiltData(averageState));
        });
    }

    protected override void UpdateData()
    {
        // Raised on each periodic tick, not from UpdateState, so the shown text changes at the
        // tick rate however fast samples arrive.
        NotifyOfPropertyChange(nameof(PitchValue));
        NotifyOfPropertyChange(nameof(RollValue));
        NotifyOfPropertyChange(nameof(PitchTitle));
        NotifyOfPropertyChange(nameof(RollTitle));
        NotifyOfPropertyChange(nameof(TiltTitle));
        NotifyOfPropertyChange(nameof(ChartTitle));
    }
}

/// <summary>
/// Wraps one InclinationState for chart binding; each marker rotation subtracts 90 degrees, so a
/// direction of 90 gives a rotation of 0.
/// </summary>
internal class TiltData : PropertyChangedBase
{
    private double opacity;

    public TiltData(InclinationState obs)
    {
        State = obs;
        Opacity = 1;
    }

    public InclinationState State { get; }

    public double Magnitude => State.TiltMagnitude.DecimalDegrees;

    public double TiltDirection => State.TiltDirection.DecimalDegrees;

    public double TiltMarkerRotation => TiltDirection - 90;

    public double LevelAzimuth => State.TiltDirection.FromTiltToLevelBubble().DecimalDegrees;

    public double LevelMarkerRotation => LevelAzimuth - 90;

    public double Opacity
    {
        get => opacity;
        set
        {
            // Exact comparison skips the notification when the value is unchanged.
            if (opacity != value)
            {
                opacity = value;
                NotifyOfPropertyChange(nameof(Opacity));
            }
        }
    }

    public void UpdateOpacity(double halfLife)
    {
        // Opacity halves every halfLife seconds of the state's age: an age of 10 s with halfLife 5
        // gives 2^(-10/5) = 0.25.
        Opacity = 1 * Math.Pow(2, -State.Age.TotalSeconds / halfLife);
    }
}
