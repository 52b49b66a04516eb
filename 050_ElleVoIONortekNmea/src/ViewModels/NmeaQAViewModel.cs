/*
 * View model type built from an NmeaQA sentence; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    class NmeaQAViewModel : DataSentenceViewModel
    {
        public NmeaQAViewModel(DataSentences.NmeaQA sentence) : base(null)
        {
        }
    }
}
