/*
 * Shows a PsimLbpDataSentenceRadians under the PSIMLBP category. It reads UsblDataX as latitude
 * and UsblDataY as longitude, both in radians.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;

namespace ElleVo.IO.Usbl.ViewModels
{
  public class PsimLbpDataSentenceRadiansViewModel : PsimLbpDataSentenceViewModel
  {
    public PsimLbpDataSentenceRadiansViewModel(PsimLbpDataSentenceRadians psimLbpDataSentence) : base(psimLbpDataSentence)
    {
    }

    [Browsable(false)]
    public override string Name => "PSIMLBP";

    private PsimLbpDataSentenceRadians PsimLbpDataSentenceRadians =>
      DataSentence as PsimLbpDataSentenceRadians;

    [Category("PSIMLBP")]
    [DisplayName("Latitude")]
    [Description("Measured Latitude in radians")]
    public string Latitude =>
      PsimLbpDataSentenceRadians == null ? "N/A" : PsimLbpDataSentenceRadians.UsblData.UsblDataX.ToString();

    [Category("PSIMLBP")]
    [DisplayName("Longitude")]
    [Description("Measured Longitude in radians")]
    public string Longitude =>
      PsimLbpDataSentenceRadians == null ? "N/A" : PsimLbpDataSentenceRadians.UsblData.UsblDataY.ToString();
  }
}
