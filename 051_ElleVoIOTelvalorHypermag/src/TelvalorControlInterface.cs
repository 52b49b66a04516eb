/*
 * Exposes the device's begin and end compensation commands by forwarding to the single instances
 * that HypermagDevice creates on first access.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Telvalor.Hypermag
{
    internal class TelvalorControlInterface
    {
        private readonly HypermagDevice _hypermagDevice;

        public TelvalorControlInterface(HypermagDevice hypermagDevice)
        {
            _hypermagDevice = hypermagDevice;
        }

        public AsyncDelegateCommand StartCompensationCommand => _hypermagDevice.StartCompensationCommand;
        public AsyncDelegateCommand EndCompensationCommand => _hypermagDevice.EndCompensationCommand;
    }
}
