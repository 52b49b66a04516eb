/*
 * View model type built from an NmeaVL sentence; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    class NmeaVLViewModel : DataSentenceViewModel
    {
        public NmeaVLViewModel(DataSentences.NmeaVL sentence) : base(null)
        {
        }
    }
}
