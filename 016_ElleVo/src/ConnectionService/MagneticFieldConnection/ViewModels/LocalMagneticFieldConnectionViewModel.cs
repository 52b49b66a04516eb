/*
 * Gives the local connection editor a config sub-view model; each time the base class rebuilds its
 * working copy of the config, a new sub-view model is built over that copy.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.MagneticFieldConnection.ViewModels
{
    /// <summary>
    /// ViewModel for the <see cref="Models.LocalMagneticFieldConnection"/>.
    /// </summary>
    internal class LocalMagneticFieldConnectionViewModel : MagneticFieldConnectionViewModel
    {
        private readonly LocalMagneticFieldConnection _localMagneticFieldConnection;

        public LocalMagneticFieldConnectionViewModel(LocalMagneticFieldConnection localMagneticFieldConnection, DialogButtons dialogButtons) : base(localMagneticFieldConnection, dialogButtons)
        {
            _localMagneticFieldConnection = localMagneticFieldConnection;
        }

        public Screen ConfigViewModel { get; private set; }

        public override void UpdateFromModel()
        {
            base.UpdateFromModel();

            // Must follow the base call, since the sub-view model wraps the copy just made there.
            // Bound views are then told to pick up the new instance.
            ConfigViewModel = new MagneticFieldCalculationConfigViewModel(Config, true);
            NotifyOfPropertyChange(nameof(ConfigViewModel));
        }
    }
}
