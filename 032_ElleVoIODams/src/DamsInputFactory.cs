/*
 * Exported through MEF as an IDeviceFactory labelled "Dams Input". CreateDevice builds a new
 * DamsInput with the supplied id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IO.Dams.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.Dams
{
	[Export( typeof( IDeviceFactory ) )]
	[DeviceMetadata( typeof( DamsInput ), "Dams Input" )]
	public class DamsInputFactory : IDeviceFactory
	{
		public Device CreateDevice( Guid id )
		{
			return new DamsInput( id );
		}
	}
}
