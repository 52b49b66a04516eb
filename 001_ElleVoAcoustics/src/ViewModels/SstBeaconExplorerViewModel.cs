/*
 * Wraps an SstBeaconViewModel in a screen that offers only a Cancel button. Change checks, saving
 * and reverting are all passed to that inner view model, which is built with no buttons of its
 * own.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class SstBeaconExplorerViewModel : SaveableScreen
    {
        public SstBeaconExplorerViewModel(SstBeacon beacon) : base(DialogButtons.Cancel)
        {
            SstBeaconViewModel = new SstBeaconViewModel(beacon, DialogButtons.None);
        }

        public SstBeaconViewModel SstBeaconViewModel { get; set; }

        public override bool HasChanges() => SstBeaconViewModel.HasChanges();

        public override void SaveChanges() => SstBeaconViewModel.SaveChanges();

        public override void RevertChanges() => SstBeaconViewModel.RevertChanges();
    }
}
