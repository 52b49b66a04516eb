/*
 * Routes broadcasts, commands and responses arriving through a telemetry control to a list of
 * remote services. The TelemetryControl setter points the control's three callbacks at this
 * controller and clears them on the previous control, so Cleanup detaches by assigning null. Each
 * handler offers the payload to the services in the order they were added and stops at the first
 * that returns true. Config changes from any service are re-raised as this controller's
 * ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	/// <summary>
	/// Bi-directional Telemetry that can send "Send" or "Respond"s to remote
	/// clients.   This is a "Child" controller 
	/// </summary>
	public class RemoteTelemetryController : ITelemetryController
	{
		private ITelemetryControl telemetryControl;

		private readonly List<IRemoteService> services;

		public RemoteTelemetryController( ITelemetryControl telemetryControl )
		{
			// Assigning through the property hooks the callbacks at once; a null argument throws
			// before any state is set.
			TelemetryControl = telemetryControl ?? throw new ArgumentNullException();

			services = new List<IRemoteService>();
        }

		/// <summary>
		/// Only an empty element is written; no per-service settings are saved.
		/// </summary>
		public XElement ToXElement( XName name )
		{
			return new XElement( name );
		}

		public ITelemetryControl TelemetryControl
		{
			get => telemetryControl;
			private set
			{
				// Assigning the same control again does nothing, so callbacks are not re-hooked.
				if (value != telemetryControl)
				{
					if (telemetryControl != null)
					{
						// The callbacks are plain assignments, not events, so setting null drops
						// whatever handler the control held, not just this controller's.
						telemetryControl.OnBroadcastReceived = null;
						telemetryControl.OnCommandReceived = null;
						telemetryControl.OnResponseReceived = null;
                    }

					telemetryControl = value;

					if (telemetryControl != null)
					{
						telemetryControl.OnBroadcastReceived = OnBroadcastReceived;
						telemetryControl.OnCommandReceived = OnCommandReceived;
						telemetryControl.OnResponseReceived = OnResponseReceived;
                    }
                }
			}
        }

		public IReadOnlyList<IRemoteService> Services => services;

		public event EventHandler ConfigChanged;

		#region NotifyConfigChanged

		public virtual void NotifyConfigChanged()
		{
			var handler = ConfigChanged;

			if (handler != null)
			{
				try
				{
					handler.Invoke( this, EventArgs.Empty );
				}
				catch { /* Ignore */ }
			}
		}

		#endregion
		protected void OnBroadcastReceived( TelemetryBroadcast message )
		{
			foreach (IRemoteService service in services)
			{
				if ( service.HandleBroadcastMessage( message.MessageBodyPayload ) )
					return;
			}
		}

		/// <summary>
		/// The first service that returns true ends the search; if it left response null the result
		/// is null, the same as when no service claims the command.
		/// </summary>
		protected TelemetryResponse OnCommandReceived( TelemetryCommand message )
		{
			foreach (IRemoteService service in services)
			{
				IMessageBody response;

				if ( service.HandleCommandMessage( message.MessageBodyPayload, out response ) )
				{
					if (response != null)
						return new TelemetryResponse( response );

					return null;
				}
			}

			return null;
		}

		protected void OnResponseReceived( TelemetryResponse message )
		{
			foreach (IRemoteService service in services)
			{
				if (service.HandleResponseMessage( message.MessageBodyPayload) )
					return;
			}
        }

		public void AddService( IRemoteServiceFactory factory )
		{
			IRemoteService service = factory.CreateService();

			if (service == null)
			{
				return;
			}

			// Add order is priority order: an earlier service that claims a message hides it from
			// later ones.
			services.Add( service );

			service.ConfigChanged += OnServiceConfigChanged;
		}

		private void OnServiceConfigChanged( object sender, EventArgs e )
		{
			NotifyConfigChanged();
		}

		public void Cleanup()
		{
			foreach (IRemoteService service in services)
			{
				service.ConfigChanged -= OnServiceConfigChanged;
				service.Cleanup();
			}

			// Runs after the services are cleaned up, so the control's callbacks are cleared last.
			TelemetryControl = null;
		}
	}
}
