/*
 * View model type returned by NmeaC1.ViewModel; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    class NmeaC1ViewModel : DataSentenceViewModel
    {
        public NmeaC1ViewModel(DataSentences.NmeaC1 sentence) : base(null)
        {
        }
    }
}
