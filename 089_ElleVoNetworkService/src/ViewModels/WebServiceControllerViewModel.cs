/*
 * MEF-exported pane, a new instance per import, for the web service controller. On top of the
 * inherited link list it offers a status view model, created when the controller is a
 * WebServiceController with a monitor. It is created on initialize or on ServiceLoaded and cleared
 * on ServiceUnloaded.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.ViewModels
{
	[Export]
	[PartCreationPolicy( CreationPolicy.NonShared )]
	sealed class WebServiceControllerViewModel : NetworkServiceClientProviderViewModel
	{
		private readonly WebServiceController webServiceController;

		private readonly Dispatcher dispatcher;

		private NetworkServiceMonitorViewModel networkServiceMonitorViewModel;

		[ImportingConstructor]
		public WebServiceControllerViewModel( IWebServiceController controller )
			: base( controller )
		{
			DisplayName = "Web Network Services";

			// Any other IWebServiceController gives null here, and the status view model is then
			// never created.
			webServiceController = controller as WebServiceController;
			dispatcher = Dispatcher.CurrentDispatcher;
		}

		public NetworkServiceMonitorViewModel NetworkServiceMonitorViewModel
		{
			get => networkServiceMonitorViewModel;
			set
			{
				if (networkServiceMonitorViewModel == value)
					return;

				networkServiceMonitorViewModel = value;
				NotifyOfPropertyChange( nameof( NetworkServiceMonitorViewModel ) );
			}
		}

		private void OnServiceLoaded( object sender, EventArgs e )
		{
			// Posted to the dispatcher captured at construction rather than run on the raising
			// thread.
			dispatcher.InvokeWithoutBlocking( TryCreateNetworkServiceMonitorViewModel );
		}

		private void OnServiceUnloaded( object sender, EventArgs e )
		{
			// Set directly, not through the dispatcher; the cleared property lets the next
			// ServiceLoaded build a fresh status view model.
			NetworkServiceMonitorViewModel = null;
		}

		protected override void OnInitialize()
		{
			if (webServiceController != null)
			{
				// Runs before subscribing, so a service that is already loaded gets its status
				// view at once.
				TryCreateNetworkServiceMonitorViewModel();

				webServiceController.ServiceLoaded += OnServiceLoaded;
				webServiceController.ServiceUnloaded += OnServiceUnloaded;
			}

			base.OnInitialize();
		}

		protected override void OnDeactivate( bool close )
		{
			if (close && webServiceController != null)
			{
				webServiceController.ServiceLoaded -= OnServiceLoaded;
				webServiceController.ServiceUnloaded -= OnServiceUnloaded;
			}

			base.OnDeactivate( close );
		}

		private void TryCreateNetworkServiceMonitorViewModel()
		{
			// Keeps at most one instance; repeated load events reuse it.
			if (NetworkServiceMonitorViewModel != null)
				return;

			if (webServiceController?.NetworkServiceMonitor == null)
				return;

			NetworkServiceMonitorViewModel = new NetworkServiceMonitorViewModel( webServiceController.NetworkServiceMonitor );
			// Ties the child's activation and deactivation to this screen, so closing this pane
			// also closes the child and lets it unhook its monitor events.
			NetworkServiceMonitorViewModel.ActivateWith( this );
			NetworkServiceMonitorViewModel.DeactivateWith( this );
		}
	}
}
