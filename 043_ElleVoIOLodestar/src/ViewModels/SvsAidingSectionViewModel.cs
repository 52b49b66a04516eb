/*
 * Base for the per-method sound-velocity aiding sections. The static factory picks the subclass
 * from the config's AidingMethodType, and each section owns a SoundVelocityViewModel built from
 * the system. Change detection and saving go to that child, and subclasses may override
 * EnsureValid to force settings for their method.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.ViewModels
{
    abstract class SvsAidingSectionViewModel : Screen
	{
		private SoundVelocityViewModel soundVelocityViewModel;

		public static SvsAidingSectionViewModel CreateViewModel(SvsAidingConfig config, LodestarSystem lodestarSystem)
		{
			switch (config.AidingMethodType)
			{
				case SvsAidingMethodType.Direct:
					return new DirectSvsAidingViewModel(config, lodestarSystem);
				case SvsAidingMethodType.NavSystem:
					return new NavSystemSvsAidingViewModel(config, lodestarSystem);
				default:
					// Any method other than Direct or NavSystem throws, so a new enum value needs
					// a case here.
					throw new ArgumentOutOfRangeException();
			}
		}

		protected SvsAidingSectionViewModel(SvsAidingConfig config, LodestarSystem lodestarSystem)
		{
			Config = config;
			LodestarSystem = lodestarSystem;
			this.SoundVelocityViewModel = new SoundVelocityViewModel(lodestarSystem);
		}

		public SvsAidingConfig Config { get; }
		
		public LodestarSystem LodestarSystem { get; }

		public SoundVelocityViewModel SoundVelocityViewModel
		{
			get => soundVelocityViewModel;
			// Replacing the child closes the old one and activates the new one before the view is
			// notified.
			private set
			{
				if (soundVelocityViewModel == value) return;
				soundVelocityViewModel.TryDeactivate(close: true);
				soundVelocityViewModel = value;
				soundVelocityViewModel.TryActivate();
				NotifyOfPropertyChange(nameof(SoundVelocityViewModel));
			}
		}

		public virtual void EnsureValid()
		{}

		public virtual bool HasChanges()
		{
			return this.SoundVelocityViewModel.HasChanges();
		}

		/// <summary>
		/// Saves only when the child reports changes; a failure is shown in a message box and not
		/// rethrown, so callers never see it.
		/// </summary>
		public virtual async Task SaveChangesAsync()
		{
			try
			{
				if (this.SoundVelocityViewModel.HasChanges())
				{
					await this.SoundVelocityViewModel.SaveChangesAsync();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
