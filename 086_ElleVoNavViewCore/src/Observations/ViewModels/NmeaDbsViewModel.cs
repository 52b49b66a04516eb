/*
 * Exposes a depth-below-surface sentence as three read-only string properties for a property grid,
 * under the Data category. Update swaps in a new sentence only when it is the same sentence type.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels;

[DisplayName("NMEA DBS")]
class NmeaDbsViewModel : NmeaDataSentenceViewModel
{
    public NmeaDbsViewModel(NmeaDbs nmeaDbs)
        : base(nmeaDbs)
    {
    }

    /// <summary>
    /// A sentence of any other type is ignored, so the displayed values keep their previous state.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is NmeaDbs nmeaDbs)
        {
            DataSentence = nmeaDbs;
        }
    }

    [Browsable(false)]
    public override string Name => "NMEA DBS";

    /// <summary>
    /// The data properties read through this cast on every access, so each one shows the latest
    /// sentence assigned by Update.
    /// </summary>
    private NmeaDbs NmeaDbs => DataSentence as NmeaDbs;

    [Category("Data")]
    [DisplayName("Depth Feet")]
    [Description("Depth below surface")]
    public string DepthFeet => NmeaDbs.DepthFeet.ToString();

    [Category("Data")]
    [DisplayName("Depth Metres")]
    [Description("Depth below surface")]
    public string DepthMetres => NmeaDbs.DepthMetres.ToString();

    [Category("Data")]
    [DisplayName("Depth Fathoms")]
    [Description("Depth below surface")]
    public string DepthFathoms => NmeaDbs.DepthFathoms.ToString();
}
