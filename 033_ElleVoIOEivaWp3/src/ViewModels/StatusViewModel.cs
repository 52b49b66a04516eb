/*
 * Status page view model for the WP3 device; its UpdateData does nothing, so periodic refreshes
 * change nothing.
 */
using ElleVo.Common.ViewModel;
using ElleVo.IO.Eiva.Wp3.Models;

namespace ElleVo.IO.Eiva.Wp3.ViewModels
{
    internal class StatusViewModel : RealTimeUIViewModelBase
    {
        private readonly Wp3Device device;

        public StatusViewModel(Wp3Device device)
        {
            this.device = device;
        }

        protected override void UpdateData()
        {
        }
    }
}
