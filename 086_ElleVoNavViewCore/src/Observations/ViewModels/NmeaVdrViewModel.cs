/*
 * Constructed from an NmeaVdr, but passes only the default DataToStringConverterStrategy to its
 * base class.
 */
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    internal class NmeaVdrViewModel : DataSentenceViewModel
    {
        public NmeaVdrViewModel(DataSentences.NmeaVdr vdr) : base(default(DataToStringConverterStrategy))
        {
        }
    }
}
