/*
 * View model type built from an NmeaI1 sentence; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    class NmeaI1ViewModel : DataSentenceViewModel
    {
        public NmeaI1ViewModel(DataSentences.NmeaI1 sentence) : base(null)
        {
        }
    }
}
