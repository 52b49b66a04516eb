/*
 * Exported through MEF as the device factory for "Schilling UHD". Each device receives all
 * guidance services from the IoC container, so its AutoTrack can find calculations.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Guidance.Models;
using ElleVo.IODevice;

namespace ElleVo.IO.Schilling
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(SchillingUhd), "Schilling UHD")]
    public class SchillingUhdFactory : IDeviceFactory
    {
        public Device CreateDevice(System.Guid id)
        {
            var guidanceServices = IoC.GetAll<IGuidanceServiceEx>();
            return new SchillingUhd(id, guidanceServices);
        }
    }
}
