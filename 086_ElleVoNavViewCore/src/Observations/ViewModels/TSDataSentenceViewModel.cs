/*
 * Presents a TSDataSentence's salinity, temperature, transducer depth, sound velocity and
 * built-in-test text as display strings, labelled and grouped through ComponentModel attributes.
 * Getters read the held sentence on each access, and Update swaps that sentence only for a newer
 * one of the same type.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels;

[DisplayName("Timing and Scaling")]
public class TSDataSentenceViewModel : DataSentenceViewModel
{
    public TSDataSentenceViewModel(TSDataSentence model) : base(model)
    {
    }

    /// <summary>
    /// Shown as Salinity; the value is formatted with exactly three decimal places, so 35.1 becomes
    /// "35.100", with the decimal separator taken from the current culture.
    /// </summary>
    [Category("Data")]
    [DisplayName("Salinity")]
    [Description("Salinity in parts per thousand")]
    public string Heading => tsDataSentence.SalinityPPT.ToString("0.000");

    [Category("Data")]
    [DisplayName("Temperature")]
    [Description("DVL Temperature")]
    public string Temperature => tsDataSentence.Temperature.ToTemperatureDisplayString();

    [Category("Data")]
    [DisplayName("Depth of Transducer")]
    [Description("DVL Depth of transducer")]
    public string DepthOfTransducer => tsDataSentence.DepthOfTransducer.ToDisplayElevationString();

    [Category("Data")]
    [DisplayName("Sound Velocity")]
    [Description("DVL Sound Velocity")]
    public string SoundVelocity => tsDataSentence.SoundVelocity.ToSoundVelocityDisplayString();

    /// <summary>
    /// Passed through as the sentence holds it, with no formatting.
    /// </summary>
    [Category("Data")]
    [DisplayName("Built in Test")]
    [Description("test info")]
    public string BuiltInTest => tsDataSentence.BuiltInTest;

    private TSDataSentence tsDataSentence => DataSentence as TSDataSentence;

    public override void Update(DataSentence dataSentence)
    {
        // Other sentence types are ignored, leaving the current one in place.
        if (dataSentence is TSDataSentence model)
        {
            DataSentence = model;
        }
    }

    public override string Name => "Timing and Scaling";
}
