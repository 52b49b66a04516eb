/*
 * Wraps one acoustic link record for display, exposing its values as read-only properties, with
 * DisplayName attributes supplying readable labels. Each getter reads the wrapped record on every
 * call, so the values follow whatever that object currently holds.
 */
using System;
using System.ComponentModel;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;

namespace ElleVo.Acoustics.ViewModels
{
  public class AcousticLinkDataViewModel : BindableObject
  {
    private readonly AcousticLinkData acousticLinkData;

    /// <summary>
    /// Returns null for null input instead of throwing, while the constructor below throws on null,
    /// so callers holding possibly missing data can use this without a check.
    /// </summary>
    public static AcousticLinkDataViewModel Create(AcousticLinkData data)
    {
      return data != null ? new AcousticLinkDataViewModel(data) : null;
    }

    public AcousticLinkDataViewModel(AcousticLinkData acousticLinkData)
    {
      if (acousticLinkData == null)
        throw new ArgumentNullException();
      this.acousticLinkData = acousticLinkData;
    }

    public string AgeLast
    {
      get
      {
        // Age is TimeController.UtcNow minus the record's UTC timestamp, giving text shaped like
        // "(age) timestamp".
        return String.Format("({0}) {1}",  (TimeController.UtcNow - acousticLinkData.UtcTimeStamp).ToAgeString(), acousticLinkData.UtcTimeStamp.ToDateTimeUserString());
      }
    }

    public string Id
    {
      get
      {
        // Maps the numeric Id to a short label: 0 gives "Header" and 3 gives "HPR", while any
        // other value, such as 4 or -1, gives "--".
        switch (acousticLinkData.Id)
        {
          case 0:
            return "Header";
          case 1:
            return "CIS";
          case 2:
            return "IIS";
          case 3:
            return "HPR";
          default:
            return "--";
        }
      }
    }

    [DisplayName("Detection Element")]
    public int DetectionElement
    {
      get { return acousticLinkData.DetectionElement; }
    }

    [DisplayName("Cross-Correlation")]
    public int CrossCorrelation
    {
      get { return acousticLinkData.CrossCorrelation; }
    }

    [DisplayName("Signal To Noise")]
    public int SignalToNoise
    {
      get { return acousticLinkData.SignalToNoise; }
    }

    public int Amplitude
    {
      get { return acousticLinkData.Amplitude; }
    }

    [DisplayName("Telemetry Sync Confidence")]
    public int TelemetrySyncConfidence
    {
      get { return acousticLinkData.TelemetrySyncConfidence; }
    }

    [DisplayName("Interference Level")]
    public int InterferenceLevel
    {
      get { return acousticLinkData.InterferenceLevel; }
    }

    [DisplayName("Forward Error Correction")]
    public int ForwardErrorCorrection
    {
      get { return acousticLinkData.ForwardErrorCorrection; }
    }
  }
}
