using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.IxseaOctans
{
    /// <summary>
    /// Default IO Device factory for MEF plugin framework 
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(IxseaOctans), "IXSEA OCTANS")]
    public class IxseaOctansFactory : IDeviceFactory
    {
        /// <summary>
        /// Each call builds a separate device bound to the given id; the factory keeps no state.
        /// </summary>
        public Device CreateDevice(Guid id)
        {
            return new IxseaOctans(id);
        }
    }
}
