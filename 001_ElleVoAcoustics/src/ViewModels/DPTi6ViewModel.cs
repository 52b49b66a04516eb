/*
 * Reuses the Compatt6 view model for a DPTi6 beacon, adding no behaviour of its own.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class DPTi6ViewModel : Compatt6ViewModel
    {
        public DPTi6ViewModel(DPTi6 beacon, DialogButtons buttons) : base(beacon, buttons) { }
    }
}
