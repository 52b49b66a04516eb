/*
 * View model type returned by NmeaCV.ViewModel; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    class NmeaCVViewModel : DataSentenceViewModel
    {
        public NmeaCVViewModel(DataSentences.NmeaCV sentence) : base(null)
        {
        }
    }
}
