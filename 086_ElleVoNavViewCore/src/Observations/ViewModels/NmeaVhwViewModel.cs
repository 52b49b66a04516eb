/*
 * Constructed from an NmeaVhw, but passes only the default DataToStringConverterStrategy to its
 * base class.
 */
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    internal class NmeaVhwViewModel : DataSentenceViewModel
    {
        public NmeaVhwViewModel(DataSentences.NmeaVhw vhw) : base(default(DataToStringConverterStrategy))
        {
        }
    }
}
