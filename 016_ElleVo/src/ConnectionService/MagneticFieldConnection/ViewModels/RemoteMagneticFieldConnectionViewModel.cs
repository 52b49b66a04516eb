/*
 * View model for a remote magnetic field connection that reuses the base connection view model and
 * adds a configuration sub-view, rebuilt each time the model is reloaded.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    internal class RemoteMagneticFieldConnectionViewModel : MagneticFieldConnectionViewModel
    {
        private readonly RemoteMagneticFieldConnection _remoteMagneticFieldConnection;

        public RemoteMagneticFieldConnectionViewModel(RemoteMagneticFieldConnection remoteMagneticFieldConnection, DialogButtons dialogButtons)
            : base(remoteMagneticFieldConnection, dialogButtons)
        {
            _remoteMagneticFieldConnection = remoteMagneticFieldConnection;
        }

        public Screen ConfigViewModel { get; private set; }

        public override void UpdateFromModel()
        {
            base.UpdateFromModel();

            // A new instance replaces the old one on each reload; the private setter raises no
            // change event, so the next line notifies bindings explicitly.
            ConfigViewModel = new MagneticFieldCalculationConfigViewModel(Config, false);
            NotifyOfPropertyChange("ConfigViewModel");
        }
    }
}
