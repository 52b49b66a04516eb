/*
 * Adds expected accuracy, riser pitch and riser roll from a NautronixAsciiDataSentence to the
 * shared USBL row fields, copying them once in the constructor.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;

namespace ElleVo.IO.Usbl.ViewModels
{
  internal class NautronixSentenceViewModel : UsblDataSentenceViewModel
  {
    public NautronixSentenceViewModel(NautronixAsciiDataSentence datasentence) : base(datasentence)
    {
      ExpectedAccuracy = datasentence.ExpectedAccuracy;
      RiserPitch = datasentence.RiserPitch;
      RiserRoll = datasentence.RiserRoll;
    }

    public Length ExpectedAccuracy { get; }
    public Angle RiserPitch { get; }
    public Angle RiserRoll { get; }
  }
}
