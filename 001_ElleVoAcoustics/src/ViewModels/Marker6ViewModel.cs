/*
 * Presents a Marker6 beacon through the Compatt6 view model, adding no behaviour of its own.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class Marker6ViewModel : Compatt6ViewModel
    {
        public Marker6ViewModel(Marker6 beacon, DialogButtons buttons) : base(beacon, buttons)
        {

        }
    }
}
