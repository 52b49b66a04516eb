/*
 * MEF exports this class as an IDeviceFactory, tagged with PSS1 metadata. A host that imports
 * factories can then create PSS1 devices by id.
 */
#region Using Directives

using System;

using System.ComponentModel.Composition;

using ElleVo.Common.Interfaces;

using ElleVo.IODevice;
using ElleVo.IODevice.IO;

using ElleVo.NavViewCore.Observations.DataSentences;

#endregion

namespace ElleVo.IO.PSS1
{
    #region PSS1Factory

    /// <summary>
    /// Factory for PSS1 serial devices.
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(PSS1), "PSS1")]
    public class PSS1Factory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new PSS1(id);
        }
    }

    #endregion
}
