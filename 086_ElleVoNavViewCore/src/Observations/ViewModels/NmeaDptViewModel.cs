/*
 * Shows a depth-below-transducer sentence in a property grid. Update keeps the latest sentence of
 * this type, and the getters format its depth, water depth, seafloor elevation and maximum range
 * as strings.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels;

[DisplayName("NMEA DPT")]
class NmeaDptViewModel : NmeaDataSentenceViewModel
{
    public NmeaDptViewModel(NmeaDpt nmeaDpt)
        : base(nmeaDpt)
    {
    }

    /// <summary>
    /// Only a sentence of the matching type replaces the current one. Any other type leaves the
    /// view unchanged.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        if (dataSentence is NmeaDpt nmeaDptSentence)
        {
            DataSentence = nmeaDptSentence;
        }
    }

    [Browsable(false)]
    public override string Name => "NMEA DPT";

    /// <summary>
    /// Each data getter below reads through this cast.
    /// </summary>
    private NmeaDpt NmeaDpt => DataSentence as NmeaDpt;

    [Category("Data")]
    [DisplayName("Depth")]
    [Description("Depth below transducer")]
    public string Depth => NmeaDpt.DepthBelowTdcr.ToString();

    [Category("Data")]
    [DisplayName("Water Depth")]
    [Description("Water depth calculated from Depth and Offset")]
    public string WaterDepth => NmeaDpt.WaterDepth.ToString();

    [Category("Data")]
    [DisplayName("Seafloor Elevation")]
    [Description("Seabed elevation calculated from Depth and Offset")]
    public string Seafloor => NmeaDpt.WaterDepth.Inverse().ToString();

    [Category("Data")]
    [DisplayName("Max Range")]
    [Description("Maximum range scale")]
    public string MaxRange => NmeaDpt.MaxRangeScale.ToString();
}
