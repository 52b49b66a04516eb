/*
 * Tool pane listing every data link of every service client, grouped by service name, refreshed on
 * a periodic tick. Add and remove events for clients and links only set a dirty flag; the next
 * UpdateData rebuilds the whole list and then calls Update on each link view model. The
 * constructor hooks the provider and its existing clients, builds the first list and starts the
 * timer; closing unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.DataLinks.ViewModels;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.ViewModels
{
	class NetworkServiceClientProviderViewModel : DispatchPeriodicTool
	{
		private readonly INetworkServiceClientProvider networkServiceClientProvider;

		private ListCollectionView groupedServiceLinks;

		/// <summary>
		/// Set by every add or remove event and cleared in UpdateData, so several changes between
		/// two ticks cause one rebuild.
		/// </summary>
		private bool updateClientList;

		public NetworkServiceClientProviderViewModel(INetworkServiceClientProvider networkServiceClientProvider)
		{
			if (networkServiceClientProvider == null)
			{
				throw new ArgumentNullException();
			}

			ServiceLinks = new AddRangeObservableCollection<DataLinkViewModel>();

			this.networkServiceClientProvider = networkServiceClientProvider;

			this.networkServiceClientProvider.ServiceClientAdded += OnServiceClientAdded;
			this.networkServiceClientProvider.ServiceClientRemoved += OnServiceClientRemoved;

			// Hooks clients that already exist; clients added later are hooked in
			// OnServiceClientAdded.
			foreach (IDataLinkProvider dataLinkProvider in networkServiceClientProvider.ServiceClients)
			{
				dataLinkProvider.DataLinkAdded += OnDataLinkAdded;
				dataLinkProvider.DataLinkRemoved += OnDataLinkRemoved;
			}

			UpdateList();

			Start();
        }

		public AddRangeObservableCollection<DataLinkViewModel> ServiceLinks
		{
			get;
			private set;
        }

		public ListCollectionView GroupedServicesLinks
		{
			get { return groupedServiceLinks; }
			private set
			{
				if (groupedServiceLinks != value)
				{
					groupedServiceLinks = value;
					NotifyOfPropertyChange(nameof(GroupedServicesLinks));
				}
			}
		}

        public override PaneLocation PreferredLocation => PaneLocation.Left;

        /// <summary>
        /// Hooks the new client's link events too, so links it adds later also trigger a rebuild.
        /// </summary>
        private void OnServiceClientAdded( object sender, NetworkServiceClientEventArgs e )
        {
            e.NetworkServiceClient.DataLinkAdded += OnDataLinkAdded;
			e.NetworkServiceClient.DataLinkRemoved += OnDataLinkRemoved;

            updateClientList = true;
        }

        private void OnServiceClientRemoved( object sender, NetworkServiceClientEventArgs e )
        {
            e.NetworkServiceClient.DataLinkAdded -= OnDataLinkAdded;
			e.NetworkServiceClient.DataLinkRemoved -= OnDataLinkRemoved;

			updateClientList = true;
        }

        private void OnDataLinkAdded( object sender, DataLinkEventArgs e )
        {
            updateClientList = true;
        }

        private void OnDataLinkRemoved( object sender, DataLinkEventArgs e )
        {
            updateClientList = true;
        }

        /// <summary>
        /// Builds all view models first and resets the collection once, then makes a fresh grouped
        /// view so bindings receive a new GroupedServicesLinks.
        /// </summary>
        private void UpdateList()
        {
			var temp = new List<DataLinkViewModel>();

            foreach (INetworkServiceClient serviceClient in networkServiceClientProvider.ServiceClients)
            {
                foreach (IDataLink link in serviceClient.DataLinks)
                {
                    temp.Add(DataLinkViewModelFactory.Create(link).WithServiceName(serviceClient.Name));
                }
            }

            ServiceLinks.Reset(temp);

            var notificationLinksView = new ListCollectionView(ServiceLinks);
            // Groups by each view model's ServiceName, the client name set through
            // WithServiceName.
            notificationLinksView.GroupDescriptions.Add(new PropertyGroupDescription("ServiceName"));
            GroupedServicesLinks = notificationLinksView;
        }

		protected override void UpdateData()
		{
			if (updateClientList)
			{
				UpdateList();
				updateClientList = false;
            }

			// Runs on every tick, even when the list was not rebuilt, so each link's displayed
			// values keep refreshing.
			foreach (DataLinkViewModel link in ServiceLinks)
			{
				link.Update();
            }
        }

		protected override void OnActivate()
		{
			base.OnActivate();
        }

		protected override void OnDeactivate( bool close )
		{
			// Only closing unhooks; a plain deactivation keeps receiving events. Only clients
			// present at this moment are unhooked.
			if (close)
			{
				networkServiceClientProvider.ServiceClientAdded -= OnServiceClientAdded;
				networkServiceClientProvider.ServiceClientRemoved -= OnServiceClientRemoved;

				foreach (IDataLinkProvider dataLinkProvider in networkServiceClientProvider.ServiceClients)
				{
					dataLinkProvider.DataLinkAdded -= OnDataLinkAdded;
					dataLinkProvider.DataLinkRemoved -= OnDataLinkRemoved;
				}
			}

            base.OnDeactivate(close);
        }
	}
}
