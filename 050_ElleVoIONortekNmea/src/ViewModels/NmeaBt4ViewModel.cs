/*
 * View model type returned by NmeaBt4.ViewModel; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    class NmeaBt4ViewModel : DataSentenceViewModel
    {
        public NmeaBt4ViewModel(DataSentences.NmeaBt4 sentence) : base(null)
        {
        }
    }
}
