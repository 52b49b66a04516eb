/*
 * Exposes a 6G configuration status for viewing and editing. Timing values are shown as
 * millisecond doubles and converted back to TimeSpan on write, while power levels, gain and
 * channel pass straight through to the wrapped object. DetectionThreshold, the flags and
 * ActivityTime have no setters. No change notifications are raised here, and every write lands
 * directly on the shared status object.
 */
using System;
using System.ComponentModel;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;


namespace ElleVo.Acoustics.ViewModels
{
  [DisplayName("Advanceed")]
  public class Advanced6GDeviceConfigViewModel
  {
    private ConfigurationStatus6G configurationStatus;

    /// <summary>
    /// Returns null for null input, whereas the constructor throws on null.
    /// </summary>
    public static Advanced6GDeviceConfigViewModel Create(ConfigurationStatus6G configurationStatus)
    {
      if (configurationStatus == null)
        return null;
      return new Advanced6GDeviceConfigViewModel(configurationStatus);
    }

    public Advanced6GDeviceConfigViewModel(ConfigurationStatus6G configurationStatus)
    {
      if (configurationStatus == null)
        throw new ArgumentNullException();
      this.configurationStatus = configurationStatus;
    }

    public string AgeLast
    {
      get
      {
        // Age is DateTime.UtcNow minus the status timestamp, giving text shaped like "(age)
        // timestamp".
        return String.Format("({0}) {1}", (DateTime.UtcNow - configurationStatus.UtcTimeStamp).ToAgeString(), configurationStatus.UtcTimeStamp.ToDateTimeUserString());
      }
    }

    public double TurnAroundTime
    {
      // Reads the TimeSpan as total milliseconds, so a 1.5 s value reads as 1500. The setter
      // converts the number back through the TimeSpanFromMilliseconds extension.
      get { return configurationStatus.TurnAroundTime.TotalMilliseconds; }
      set { configurationStatus.TurnAroundTime = value.TimeSpanFromMilliseconds(); }
    }

    public double BlockingDelay
    {
      get { return configurationStatus.BlockingDelay.TotalMilliseconds; }
      set { configurationStatus.BlockingDelay = value.TimeSpanFromMilliseconds(); }
    }

    public double ReceiverWait
    {
      get { return configurationStatus.ReceiverWait.TotalMilliseconds; }
      set { configurationStatus.ReceiverWait = value.TimeSpanFromMilliseconds(); }
    }

    public double TransmitterWait
    {
      get { return configurationStatus.TransmitterWait.TotalMilliseconds; }
      set { configurationStatus.TransmitterWait = value.TimeSpanFromMilliseconds(); }
    }

    /// <summary>
    /// The integer setters do no range checks, so any int value is stored on the status object as
    /// given.
    /// </summary>
    public int NavigationPowerLevel
    {
      get { return configurationStatus.NavigationPowerLevel; }
      set { configurationStatus.NavigationPowerLevel = value; }
    }

    public int TelemetryStartPowerLevel
    {
      get { return configurationStatus.TelemetryStartPowerLevel; }
      set { configurationStatus.TelemetryStartPowerLevel = value; }
    }

    public int TelemetryDataPowerLevel
    {
      get { return configurationStatus.TelemetryDataPowerLevel; }
      set { configurationStatus.TelemetryDataPowerLevel = value; }
    }

    public int LinearGain
    {
      get { return configurationStatus.LinearGain; }
      set { configurationStatus.LinearGain = value; }
    }

    /// <summary>
    /// From here on most properties have only getters (CISChannel is the exception), so they cannot
    /// be changed through this view model.
    /// </summary>
    public int DetectionThreshold
    {
      get { return configurationStatus.DetectionThreshold;}      
    }

    public CIS CISChannel
    {
      get { return configurationStatus.CISChannel; }
      set { configurationStatus.CISChannel = value; }
    }

    public bool EnableHPR400Ranging
    {
        get { return configurationStatus.EnableHPR400Ranging; }
    }

    public bool EnableCommonInterrogateRanging
    {
        get { return configurationStatus.EnableCommonInterrogateRanging; }
    }

    public bool MultiElementSupport
    {
        get { return configurationStatus.MultiElementSupport; }
    }

    public bool ResponderMode
    {
        get { return configurationStatus.ResponderMode; }
    }

    public bool PulsePositionReplies
    {
        get { return configurationStatus.PulsePositionReplies; }
    }

    public bool Off
    {
        // Off is the status object's IsOff value under a shorter name.
        get { return configurationStatus.IsOff; }
    }

    public ActivityTime ActivityTime
    {
      get { return configurationStatus.ActivityTime; }
    }
  }
}
