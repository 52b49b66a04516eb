/*
 * Keeps a list of serial service clients, saves and restores their settings as XML, and runs
 * queued jobs on its own task factory. AddService builds a client through a factory, blocks until
 * it has loaded, forwards its ConfigChanged, adds it and then applies the matching Service element
 * from the configuration given at construction. ToXElement writes Id-tagged Service elements of
 * the same shape the loader searches for. Jobs from AddJob go through a scheduler built with a
 * concurrency level of 1 and share one cancellation source, which Cleanup cancels before it
 * unloads every client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common.Threading;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
	/// <summary>
	/// Generic Telemetry that sends "Commands" and listens for "Broadcast".  This
	///  pattern is the [MASTER]
	/// </summary>
	public class MasterTelemetryController : ITelemetryController, IJobRunner
	{
		private ITelemetryControl telemetryControl;

		/// <summary>
		/// Settings XML given at construction; when it is null, AddService applies no saved
		/// settings to any service.
		/// </summary>
		private XElement configElement;

		TaskFactory factory;
		CancellationTokenSource cancellationTokenSource;

		List<SerialNetworkServiceClient> services;

		#region Constructor

		public MasterTelemetryController( ITelemetryControl telemetryControl, XElement configElement = null )
		{
			if (telemetryControl == null)
			{
				throw new ArgumentNullException();
			}

			this.telemetryControl = telemetryControl;
			this.configElement = configElement;

			services = new List<SerialNetworkServiceClient>();

			var scheduler = new LimitedConcurrencyLevelTaskScheduler( 1 );
			cancellationTokenSource = new CancellationTokenSource();
			// Every task started here takes the source's token by default, so the Cancel in
			// Cleanup stops jobs not yet started and also signals the token handed to Job.DoWork.
			factory = new TaskFactory( cancellationTokenSource.Token, 
										TaskCreationOptions.None,
										TaskContinuationOptions.None, 
										scheduler );
		}

		#endregion

		#region ITelemetryController

		/// <summary>
		/// Separate from the internal source: it only bounds the blocking wait in AddService, and
		/// the default None lets that wait last until loading ends.
		/// </summary>
		public CancellationToken CancellationToken { get; set; } = CancellationToken.None;

		public XElement ToXElement( XName name )
		{
			var result = new XElement( name );

			if (Services.Any())
			{
				var servicesElement = new XElement( "Services" );

				foreach (var service in Services)
				{
					try
					{
						var element = service.ToXElement( "Service" );
						element.Add( new XAttribute( "Id", service.Id ), new XAttribute( "Name", service.Name ) );
						servicesElement.Add( element );
					}
					catch { /*Ignore*/ }
				}

				result.Add( servicesElement );
			}

			return result;
		}

		private void LoadServiceConfiguration( SerialNetworkServiceClient service )
		{
			if (service != null && configElement != null)
			{
				// Takes the first Service element at any depth whose Id attribute converts to a
				// Guid equal to the service's Id; the explicit conversion throws if an Id value is
				// not a Guid.
				var serviceElement = configElement.Descendants( "Service" )
					.FirstOrDefault( el => el.Attribute( "Id" ) != null && ( Guid )el.Attribute( "Id" ) == service.Id );

				if (serviceElement != null)
				{
					service.FromXElement( serviceElement );
				}
			}
		}

		public IReadOnlyCollection<SerialNetworkServiceClient> Services => services;

		public event EventHandler ConfigChanged;

		#region NotifyConfigChanged

		public void NotifyConfigChanged()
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

		public void AddService( IMasterServiceFactory factory )
		{
			// Here factory is the parameter, which hides the task factory field of the same name.
			SerialNetworkServiceClient service = factory.CreateService( telemetryControl, this );

			if (service == null)
			{
				return;
			}

			// If CancellationToken is cancelled first, Wait throws OperationCanceledException and
			// the service is neither subscribed nor added.
			service.LoadAsync().Wait( CancellationToken );

			service.ConfigChanged += OnServiceConfigChanged;

			services.Add( service );
			LoadServiceConfiguration( service );
		}

		private void OnServiceConfigChanged( object sender, EventArgs e )
		{
			NotifyConfigChanged();
		}

		public void AddJob( Job job )
		{
			if (job == null)
			{
				throw new ArgumentNullException();
			}

			factory.StartNew( () => job.DoWork( factory.CancellationToken ) );
		}

		public void Cleanup()
		{
			ConfigChanged = null;

			// Cancelling before the unload loop stops queued jobs from starting while the clients
			// are being taken down.
			cancellationTokenSource.Cancel();

			foreach (SerialNetworkServiceClient service in services)
			{
				service.ConfigChanged -= OnServiceConfigChanged;
				service.UnloadAsync().Wait();
			}
		}

		#endregion
	}
}
