/*
 * Base for remote services with do-nothing defaults: no view model, and each message handler
 * returns false, so a controller passes the message on to the next service.
 */
using ElleVo.Framework;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	public abstract class RemoteSerialService : RemoteDataLink, IRemoteService
	{
		protected RemoteSerialService()
			: base()
		{
		}

		public virtual SaveableScreen CreateViewModel()
		{
			return null;
		}

		public virtual bool HandleBroadcastMessage( string msg )
		{
			return false;
		}

		public virtual bool HandleCommandMessage( string msg, out IMessageBody response )
		{
			response = null;
			return false;
		}

		public virtual bool HandleResponseMessage( string msg )
		{
			return false;
		}
	}
}
