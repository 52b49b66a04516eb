/*
 * Shows a PsimLbpDataSentenceCartesian in a property grid as X and Y lengths under the PSIMLBP
 * category. The Name override is hidden from browsing.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;

namespace ElleVo.IO.Usbl.ViewModels
{
  public class PsimLbpDataSentenceCartesianViewModel : PsimLbpDataSentenceViewModel
  {
    public PsimLbpDataSentenceCartesianViewModel(PsimLbpDataSentenceCartesian psimLbpDataSentence) : base(
      psimLbpDataSentence)
    {
    }

    [Browsable(false)]
    public override string Name => "PSIMLBP";

    /// <summary>
    /// The base DataSentence is re-cast on every read. If it holds another type, the cast gives
    /// null and X and Y return Length.Invalid.
    /// </summary>
    private PsimLbpDataSentenceCartesian PsimLbpDataSentenceCartesian =>
      DataSentence as PsimLbpDataSentenceCartesian;

    [Category("PSIMLBP")]
    [DisplayName("X")]
    [Description("Measured X value")]
    public Length X =>
      PsimLbpDataSentenceCartesian == null
        ? Length.Invalid
        : new Length(PsimLbpDataSentenceCartesian.UsblData.UsblDataX,
          PsimLbpDataSentenceCartesian.UsblData.LengthUnit);

    [Category("PSIMLBP")]
    [DisplayName("Y")]
    [Description("Measured Y value")]
    public Length Y =>
      PsimLbpDataSentenceCartesian == null
        ? Length.Invalid
        : new Length(PsimLbpDataSentenceCartesian.UsblData.UsblDataY,
          PsimLbpDataSentenceCartesian.UsblData.LengthUnit);
  }
}
