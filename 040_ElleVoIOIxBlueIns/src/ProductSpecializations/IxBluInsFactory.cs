namespace ElleVo.IO.IxBlueIns.ProductSpecializations
{
    using System;
    using System.ComponentModel.Composition;
    using IODevice;



    /// <summary>
    /// Factory class for the IxBlue Ins
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(IxBlueIns), "IXBLUE INS")]
    public class IxBluInsFactory : IDeviceFactory
    {
        /// <summary>
        /// Creates a new INS device.
        /// </summary>
        /// <param name="id">Unique id of the instrument produced.</param>
        /// <returns>
        /// Instrument driver
        /// </returns>
        public Device CreateDevice(Guid id)
        {
            return new IxBlueIns(id);
        }
    }
}
