/*
 * Presents a 1 PPS data sentence as read-only display properties. Update swaps in a new sentence
 * only when it is a OnePps, and every property reads the current sentence on each access, so shown
 * values follow the latest update.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;


namespace ElleVo.NavViewCore.Observations.ViewModels;


[DisplayName("1 PPS")]
public class OnePpsViewModel : DataSentenceViewModel
{
  public OnePpsViewModel(OnePps onPps) :
    base(onPps)
  { }

  public override void Update(DataSentence dataSentence)
  {
    // Sentences of any other type are ignored, keeping the previous pulse.
    if (dataSentence is OnePps onePps)
    {
      DataSentence = onePps;
    }
  }

  #region Properties

  [Browsable(false)]
  public override string Name => "1 PPS";


  private OnePps OnePps => DataSentence as OnePps;


  [Category("1 PPS Pulse")]
  [DisplayName("System Time")]
  [Description("The system time of the 1 PPS pulse")]
  public string PulseSystemTime => OnePps.SystemTime.ToUtcToTimeUserString();

  [Category("1 PPS Message")]
  [DisplayName("System Time")]
  [Description("The system time of the 1 PPS message")]
  public string MessageSystemTime => OnePps.MessageUtc.SystemTime.ToUtcToTimeUserString();


  /// <summary>
  /// Has no Category, so it is not grouped under either category above.
  /// </summary>
  [DisplayName("UTC Time")]
  [Description("The UTC time extracted from the 1 PPS message")]
  public string MessageUtcTime => OnePps.MessageUtc.MessageUtc.TimeOfDay.ToString();

  #endregion
}
