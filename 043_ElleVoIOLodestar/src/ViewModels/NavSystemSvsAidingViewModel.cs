/*
 * Provides the sound-velocity aiding section used when sound velocity comes through the navigation
 * system. It adds a provider view model over the config's SvsProviderConfig. On EnsureValid it
 * points the inherited sound-velocity settings at the multiplex port with type PSONSS.
 */
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal class NavSystemSvsAidingViewModel : SvsAidingSectionViewModel
	{
		private SvsProviderConfigViewModel svsProviderViewModel;

		public NavSystemSvsAidingViewModel(SvsAidingConfig config,
								LodestarSystem lodestarSystem) : base(config, lodestarSystem)
		{
			SvsProviderViewModel = new SvsProviderConfigViewModel(this.Config.SvsProviderConfig);
		}

		public SvsProviderConfigViewModel SvsProviderViewModel
		{
			get => svsProviderViewModel;
			private set
			{
				if (svsProviderViewModel == value) return;
				svsProviderViewModel.TryDeactivate(close: true);
				svsProviderViewModel = value;
				svsProviderViewModel.TryActivate();
				NotifyOfPropertyChange(nameof(SvsProviderViewModel));
			}
		}

		public override void EnsureValid()
		{
			// Acts only when NavSystem is the selected method; Refresh then re-reads every bound
			// property so the forced port and type appear in the view.
			if (this.Config.AidingMethodType != SvsAidingMethodType.NavSystem) return;
			this.SoundVelocityViewModel.Config.SvsPort = LodestarSystem.Config.PortManager.MultiplexPort;
			this.SoundVelocityViewModel.Config.SvsType = SvsType.PSONSS;
			this.SoundVelocityViewModel.Refresh();
		}
	}
}
