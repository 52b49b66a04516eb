/*
 * Exports a MEF device factory that creates an InertialLabsMru for a given device id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.InertialLabs
{
        [Export(typeof(IDeviceFactory))]
        [DeviceMetadata(typeof(InertialLabsMru), "Inertial Labs MRU")]
        public class InertialLabsMruFactory : IDeviceFactory
        {
            public Device CreateDevice(Guid id)
            {
                return new InertialLabsMru(id);
            }
        }
    
}
