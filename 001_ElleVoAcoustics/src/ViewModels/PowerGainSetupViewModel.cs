/*
 * Edits the maximum baseline length and the maximum transceiver-to-transponder distance for two
 * PowerGainSetup objects, one for compatts and one for the transceiver. Each distance change runs
 * Update, which asks PowerGainService for the compatt power levels, gain, receive wait and
 * blocking period. Update then asks separately for the transceiver receive wait and sets the range
 * warning. RevertChanges reloads the distances from the compatt setup only. SaveChanges writes the
 * distances and derived values to both setups, which share every value except the receive wait.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace ElleVo.Acoustics.ViewModels;

/// <summary>
/// Power Gain setup view model.
/// </summary>
public class PowerGainSetupViewModel : SaveableScreen
{
  /// <summary>
  /// The fields are assigned before RevertChanges, which reads powerGainSetup and fills every
  /// derived value through Update.
  /// </summary>
  public PowerGainSetupViewModel(
    PowerGainSetup powerGainSetup
    , PowerGainSetup transceiverPowerGainSetup
    , DialogButtons buttons = DialogButtons.Ok | DialogButtons.Cancel) : base(buttons)
  {
    this.powerGainSetup = powerGainSetup;
    this.transceiverPowerGainSetup = transceiverPowerGainSetup;
    RevertChanges();
  }

  #region Properties

  public bool IsEnabled
  {
    get => isEnabled;
    set
    {
      isEnabled = value;
      NotifyOfPropertyChange();
    }

  }

  /// <summary>
  /// Computed from the stored setup, not from the values being edited, so it shows the saved state
  /// until SaveChanges runs.
  /// </summary>
  public PowerGain CompattPowerGain => powerGainSetup.GetPowerGain();

  public PowerGain TransceiverPowerGain => transceiverPowerGainSetup.GetPowerGain();

  /// <summary>
  /// Ten fixed choices from 25 m to 6000 m, rebuilt on each enumeration.
  /// </summary>
  public IEnumerable<Length> PossibleDistanceValues
  {
    get
    {
      yield return Length.FromMetres(25);
      yield return Length.FromMetres(50);
      yield return Length.FromMetres(100);
      yield return Length.FromMetres(500);
      yield return Length.FromMetres(1000);
      yield return Length.FromMetres(2000);
      yield return Length.FromMetres(3000);
      yield return Length.FromMetres(4000);
      yield return Length.FromMetres(5000);
      yield return Length.FromMetres(6000);
    }
  }

  public Length MaxBaselineLength
  {
    get => maxBaselineLength;
    set
    {
      maxBaselineLength = value;
      NotifyOfPropertyChange();

      // Update runs on every assignment, even when the value is equal.
      Update();
    }
  }

  public Length MaxTransceiverTransponderLength
  {
    get => maxTransceiverTransponderLength;
    set
    {
      maxTransceiverTransponderLength = value;
      NotifyOfPropertyChange();

      Update();
    }
  }

  public TimeSpan ReceiverWait
  {
    get => receiverWait;
    // Written only by Update; the millisecond text is announced with it.
    private set
    {
      receiverWait = value;
      NotifyOfPropertyChange();
      NotifyOfPropertyChange(nameof(ReceiverWaitMilliseconds));
    }
  }

  public TimeSpan TransceiverReceiverWait
  {
    get => transceiverReceiverWait;
    set
    {
      transceiverReceiverWait = value;
      // Only the millisecond text is announced; TransceiverReceiverWait raises no change of its
      // own.
      NotifyOfPropertyChange(nameof(TransceiverReceiverWaitMilliseconds));
    }
  }

  /// <summary>
  /// Shown to one decimal place, so 1234.56 ms appears as 1234.6 ms.
  /// </summary>
  public string ReceiverWaitMilliseconds => $"{receiverWait.TotalMilliseconds:0.0} ms";
  public string TransceiverReceiverWaitMilliseconds => $"{transceiverReceiverWait.TotalMilliseconds:0.0} ms";

  public TimeSpan BlockingPeriod
  {
    get => blockingPeriod;
    private set
    {
      blockingPeriod = value;
      NotifyOfPropertyChange();
      NotifyOfPropertyChange(nameof(BlockingPeriodMilliseconds));
    }
  }

  public string BlockingPeriodMilliseconds => $"{blockingPeriod.TotalMilliseconds:0.0} ms";

  public int NavigationPowerLevel
  {
    get => navigationPowerLevel;
    private set
    {
      navigationPowerLevel = value;
      NotifyOfPropertyChange();
    }
  }

  public int TelemetryStartPowerLevel
  {
    get => telemetryStartPowerLevel;
    private set
    {
      telemetryStartPowerLevel = value;
      NotifyOfPropertyChange();
    }
  }

  public int TelemetryDataPowerLevel
  {
    get => telemetryDataPowerLevel;
    private set
    {
      telemetryDataPowerLevel = value;
      NotifyOfPropertyChange();
    }
  }

  public int LinearGain
  {
    get => linearGain;
    private set
    {
      linearGain = value;
      NotifyOfPropertyChange();
    }
  }

  public bool ShowRangeWarning
  {
    get => showRangeWarning;
    set
    {
      showRangeWarning = value;
      // RangeWarning is announced too, since its text embeds both current distances.
      NotifyOfPropertyChange(nameof(RangeWarning));
      NotifyOfPropertyChange(nameof(ShowRangeWarning));
    }
  }

  public string RangeWarning => $"Warning: Maximum Distance Transceiver to Transponder ({MaxTransceiverTransponderLength.ToDistanceString()}) is longer than Maximum Baseline Length ({MaxBaselineLength.ToDistanceString()}). This could result in failure to communicate with compatts as the transceiver receive wait time is set based on the baseline length.";

  /// <summary>
  /// Loaded on first read and reused after that.
  /// </summary>
  public ImageSource ErrorImageSource => errorImageSource ??= ImageHelpers.GetImage(@"/ElleVo.ResourceLibrary;component/Images/Img16_16/Error.png");

  #endregion

  #region Methods

  private void Update()
  {
    // Both distances feed each calculation, so when only one distance is set, the calculation uses
    // whatever the other holds at that time.
    var powerGain = PowerGainService.PowerGainFromMaxDistances6GOmni(MaxBaselineLength, MaxTransceiverTransponderLength);

    NavigationPowerLevel = powerGain.NavigationPowerLevel;
    TelemetryStartPowerLevel = powerGain.TelemetryStartPowerLevel;
    TelemetryDataPowerLevel = powerGain.TelemetryDataPowerLevel;
    LinearGain = powerGain.LinearGain;
    ReceiverWait = powerGain.ReceiveWaitTime;
    BlockingPeriod = powerGain.BlockingPeriod;

    var transceiverPowerGain = PowerGainService.PowerGainFromMaxDistancesTransceiver(MaxBaselineLength, MaxTransceiverTransponderLength);

    TransceiverReceiverWait = transceiverPowerGain.ReceiveWaitTime;

    // Warns only when the transponder distance exceeds the baseline and also exceeds 101 m: a 50 m
    // baseline with 100 m gives no warning, while a 100 m baseline with 500 m warns.
    ShowRangeWarning = (MaxTransceiverTransponderLength > MaxBaselineLength) && (MaxTransceiverTransponderLength > Length.FromMetres(101));
  }

  /// <summary>
  /// Compares derived values as well as distances. It is therefore also true when the stored power
  /// levels differ from what PowerGainService yields for the stored distances. It is also true when
  /// the transceiver setup's distances differ from the compatt setup's, which RevertChanges loaded.
  /// </summary>
  public override bool HasChanges()
  {
    if (powerGainSetup.MaxBaselineLength != MaxBaselineLength)
      return true;

    if (powerGainSetup.MaxTransceiverTransponderLength != MaxTransceiverTransponderLength)
      return true;

    if (powerGainSetup.NavigationPowerLevel != NavigationPowerLevel)
      return true;

    if (powerGainSetup.TelemetryStartPowerLevel != TelemetryStartPowerLevel)
      return true;

    if (powerGainSetup.TelemetryDataPowerLevel != TelemetryDataPowerLevel)
      return true;

    if (powerGainSetup.LinearGain != LinearGain)
      return true;

    if (powerGainSetup.BlockingPeriod != BlockingPeriod)
      return true;

    if (powerGainSetup.ReceiverWait != ReceiverWait)
      return true;

    if (transceiverPowerGainSetup.MaxBaselineLength != MaxBaselineLength)
      return true;

    if (transceiverPowerGainSetup.MaxTransceiverTransponderLength != MaxTransceiverTransponderLength)
      return true;

    if (transceiverPowerGainSetup.NavigationPowerLevel != NavigationPowerLevel)
      return true;

    if (transceiverPowerGainSetup.TelemetryStartPowerLevel != TelemetryStartPowerLevel)
      return true;

    if (transceiverPowerGainSetup.TelemetryDataPowerLevel != TelemetryDataPowerLevel)
      return true;

    if (transceiverPowerGainSetup.LinearGain != LinearGain)
      return true;

    if (transceiverPowerGainSetup.BlockingPeriod != BlockingPeriod)
      return true;

    // Only the transceiver receive wait has its own value; every other transceiver value is
    // compared against the compatt results.
    if (transceiverPowerGainSetup.ReceiverWait != TransceiverReceiverWait)
      return true;

    return false;
  }

  public override void SaveChanges()
  {
    powerGainSetup.MaxBaselineLength = MaxBaselineLength;
    powerGainSetup.MaxTransceiverTransponderLength = MaxTransceiverTransponderLength;

    transceiverPowerGainSetup.MaxBaselineLength = MaxBaselineLength;
    transceiverPowerGainSetup.MaxTransceiverTransponderLength = MaxTransceiverTransponderLength;


    // Recomputes from the distances just written, so the derived values saved below match them.
    Update();

    powerGainSetup.NavigationPowerLevel = NavigationPowerLevel;
    powerGainSetup.TelemetryStartPowerLevel = TelemetryStartPowerLevel;
    powerGainSetup.TelemetryDataPowerLevel = TelemetryDataPowerLevel;
    powerGainSetup.LinearGain = LinearGain;
    powerGainSetup.ReceiverWait = ReceiverWait;
    powerGainSetup.BlockingPeriod = BlockingPeriod;

    transceiverPowerGainSetup.NavigationPowerLevel = NavigationPowerLevel;
    transceiverPowerGainSetup.TelemetryStartPowerLevel = TelemetryStartPowerLevel;
    transceiverPowerGainSetup.TelemetryDataPowerLevel = TelemetryDataPowerLevel;
    transceiverPowerGainSetup.LinearGain = LinearGain;
    transceiverPowerGainSetup.BlockingPeriod = BlockingPeriod;
    transceiverPowerGainSetup.ReceiverWait = TransceiverReceiverWait;

    // Only the compatt setup is notified here.
    powerGainSetup.NotifyChanged();
  }

  public sealed override void RevertChanges()
  {
    // Setting the baseline first runs Update with the old transponder distance. The next
    // assignment runs it again with both loaded values, and that is the state left behind.
    MaxBaselineLength = powerGainSetup.MaxBaselineLength;
    MaxTransceiverTransponderLength = powerGainSetup.MaxTransceiverTransponderLength;
  }

  #endregion

  #region Fields

  private bool isEnabled;
  private readonly PowerGainSetup powerGainSetup;
  private readonly PowerGainSetup transceiverPowerGainSetup;
  private Length maxBaselineLength;
  private Length maxTransceiverTransponderLength;
  private TimeSpan receiverWait;
  private TimeSpan transceiverReceiverWait;
  private TimeSpan blockingPeriod;
  private int navigationPowerLevel;
  private int telemetryStartPowerLevel;
  private int telemetryDataPowerLevel;
  private int linearGain;
  private bool showRangeWarning;
  private ImageSource errorImageSource;
  #endregion
}
