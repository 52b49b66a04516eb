/*
 * Passes an MhiRovDataSentence to the DataSentenceViewModel base so the generic sentence display
 * can show it, under the label set by the DisplayName attribute.
 */
using System.ComponentModel;
using ElleVo.Acoustics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
  [DisplayName("MHI ROV")]
  public class MhiRovDataSentenceViewModel : DataSentenceViewModel
  {
    public MhiRovDataSentenceViewModel(DataSentences.MhiRovDataSentence sentence)
      : base(sentence)
    {
    }
  }
}
