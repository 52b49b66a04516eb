/*
 * Shows a Valeport sound-velocity sentence as UTC time of day and sound velocity in a
 * property-grid style view, reading from whichever sentence Update last stored.
 */
using System.ComponentModel;
using System.Windows;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations.ViewModels;

[DisplayName("VALEPORT SV")]
public class ValeportSoundVelocityViewModel : DataSentenceViewModel
{
    public ValeportSoundVelocityViewModel(ValeportSoundVelocitySentence sv) : base(sv)
    {
    }

    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is ValeportSoundVelocitySentence model)
        {
            DataSentence = model;
        }
    }

    /// <summary>
    /// Browsable(false) hides Name from property-grid listings while code can still read it.
    /// </summary>
    [Browsable(false)]
    public override string Name => "VALEPORT SV";

    private ValeportSoundVelocitySentence ValeportSoundVelocity => DataSentence as ValeportSoundVelocitySentence;

    [Category("Data")]
    [DisplayName("UTC Time of Day")]
    public string UtcTimeOfDay => ValeportSoundVelocity.UtcTime.ToTimeUserString();

    /// <summary>
    /// Uses plain ToString instead of the sound-velocity display helper used for the TS sentence.
    /// </summary>
    [Category("Data")]
    [DisplayName("Sound Velocity")]
    [Description("Sound Velocity")]
    public string SoundSpeed => ValeportSoundVelocity.SoundVelocity.ToString();
}
