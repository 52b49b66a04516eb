/*
 * Exposes an SADataSentence's pitch, roll and heading as formatted angle strings for a
 * property-grid style view, grouped and labelled through ComponentModel attributes. Each getter
 * reads the currently held sentence, so the values follow whatever Update last stored.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels;

[DisplayName("System Attitude")]
public class SADataSentenceViewModel : DataSentenceViewModel
{
    public SADataSentenceViewModel(SADataSentence model) : base(model)
    {
    }

    [Category("Data")]
    [DisplayName("Pitch")]
    [Description("DVL Pitch")]
    public string Pitch => saDataSentence.Pitch.ToDisplayAngleString();

    [Category("Data")]
    [DisplayName("Roll")]
    [Description("DVL Roll")]
    public string Roll => saDataSentence.Roll.ToDisplayAngleString();

    [Category("Data")]
    [DisplayName("Heading")]
    [Description("DVL Heading")]
    public string Heading => saDataSentence.Heading.ToDisplayAngleString();

    private SADataSentence saDataSentence => DataSentence as SADataSentence;

    /// <summary>
    /// Replaces the held sentence only when the input is an SADataSentence; any other type is
    /// ignored, which keeps the cast in saDataSentence finding a match.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is SADataSentence model)
        {
            DataSentence = model;
        }
    }

    public override string Name => "System Attitude";
}
