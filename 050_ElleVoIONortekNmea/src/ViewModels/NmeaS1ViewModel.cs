/*
 * View model type built from an NmeaS1 sentence; its constructor hands null to
 * DataSentenceViewModel.
 */
using ElleVo.Common.Helpers;

using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.ViewModels
{
	class NmeaS1ViewModel : DataSentenceViewModel
    {
        public NmeaS1ViewModel(DataSentences.NmeaS1 sentence) : base(null)
        {
        }
    }
}
