/*
 * Exported through MEF as an IDeviceFactory that builds a RouteExport device with the requested
 * id.
 */
using ElleVo.IODevice;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.IO.RouteExport
{
	[Export(typeof(IDeviceFactory))]
	[DeviceMetadata(typeof(RouteExport), "Route Export")]
	public class NmeaOutputFactory : IDeviceFactory
	{
		public Device CreateDevice(Guid id)
		{
			return new RouteExport(id);
		}
	}
}
