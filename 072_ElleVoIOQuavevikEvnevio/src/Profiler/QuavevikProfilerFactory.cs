/*
 * Registers the profiler with MEF as an IDeviceFactory, tagged with its device type and display
 * name, and builds a new profiler for each requested id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(QuavevikProfiler), "Quavevik Profiler")]
    public class QuavevikProfilerFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new QuavevikProfiler(id);
        }
    }
}
