/*
 * Dialog screen that hands change tracking, saving and reverting to one server-configuration child
 * view model built from the web service controller. Both the synchronous and the async save run
 * only when the child reports changes.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;
using ElleVo.Framework.Framework.ViewModels;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.ViewModels
{
	class ConfigureNavViewNetworkServiceViewModel : AsyncSaveableScreen
	{
		private readonly WebServiceController navViewNetworkService;

		private PolyglotServerConfigViewModel serverConfigViewModel;

		public ConfigureNavViewNetworkServiceViewModel( WebServiceController navViewNetworkService, DialogButtons dialogButtons = DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel )
			: base( dialogButtons )
		{
			this.navViewNetworkService = navViewNetworkService;

			serverConfigViewModel = new PolyglotServerConfigViewModel( navViewNetworkService );

			DisplayName = "Configure Network Services";

			// Loads the child's fields from current settings; the override is sealed, so this call
			// from the constructor cannot reach an override in a derived class.
			RevertChanges();
		}

		/// <summary>
		/// Editing is allowed only for administrators.
		/// </summary>
		public bool UserRoleAllowsEditing => Security.IsAdministrator;

		public PolyglotServerConfigViewModel ServerConfigViewModel => serverConfigViewModel;

		public override bool HasChanges()
		{
			return serverConfigViewModel.HasChanges();
		}

		public override void SaveChanges()
		{
			if (serverConfigViewModel.HasChanges())
			{
				serverConfigViewModel.SaveChanges();
			}
		}

		public sealed override void RevertChanges()
		{
			serverConfigViewModel.RevertChanges();
		}

		public override async Task SaveChangesAsync()
		{
			if (serverConfigViewModel.HasChanges())
			{
				await serverConfigViewModel.SaveChangesAsync();
            }
        }
	}
}
