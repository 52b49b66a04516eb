/*
 * Holds the sound-velocity aiding page, where the aiding method and the enabled flag are written
 * straight into the shared SvsAidingConfig. The method decides which section view model
 * SvsAidingSectionViewModel.CreateViewModel builds. Each time a section is assigned its
 * EnsureValid runs, so switching to NavSystem at once rewrites the sound-velocity port and type.
 * Change checks and saving are handed to the current section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Primitives;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.ViewModels
{
	internal sealed class SvsAidingConfigViewModel : AidingSectionViewModel
	{
		private readonly LodestarSystem lodestarSystem;
		private SvsAidingSectionViewModel svsAidingSectionViewModel;

		public SvsAidingConfigViewModel(LodestarAidingConfig config, LodestarSystem lodestarSystem)
			: base(config)
		{
			DisplayName = "Sound Velocity";
			this.lodestarSystem = lodestarSystem;
			SvsAidingSectionViewModel = SvsAidingSectionViewModel.CreateViewModel(SvsAidingConfig, lodestarSystem);
		}

		public SvsAidingConfig SvsAidingConfig => this.Config.SvsAidingConfig;

		public SvsAidingSectionViewModel SvsAidingSectionViewModel
		{
			get => svsAidingSectionViewModel;
			set
			{
				if (svsAidingSectionViewModel == value) return;
				svsAidingSectionViewModel = value;
				svsAidingSectionViewModel?.EnsureValid();
				NotifyOfPropertyChange(nameof(SvsAidingSectionViewModel));
			}
		}

		/// <summary>
		/// Value/label pairs for the method selector, in display order.
		/// </summary>
		public IEnumerable<Tuple<SvsAidingMethodType, string>> AidingMethodOptions
		{
			get
			{
				yield return Tuple.Create(SvsAidingMethodType.Direct, "Direct Connection");
				yield return Tuple.Create(SvsAidingMethodType.NavSystem, "Navigation System");
			}
		}

		public SvsAidingMethodType AidingMethod
		{
			get => SvsAidingConfig.AidingMethodType;
			set
			{
				SvsAidingConfig.AidingMethodType = value;
				// The config is written first because the factory chooses the subclass from
				// AidingMethodType; for example, NavSystem yields a NavSystemSvsAidingViewModel.
				SvsAidingSectionViewModel = SvsAidingSectionViewModel.CreateViewModel(SvsAidingConfig, lodestarSystem);
			}
		}

		public bool IsEnabled
		{
			get => SvsAidingConfig.IsEnabled;
			set
			{
				if (value == SvsAidingConfig.IsEnabled) return;
				SvsAidingConfig.IsEnabled = value;
				NotifyOfPropertyChange(nameof(IsEnabled));
			}
		}
		
		public bool HasChanges()
		{
			return this.SvsAidingSectionViewModel.HasChanges();
		}

		/// <summary>
		/// Declared with new, so it runs only when called through this type. The section already
		/// catches its own save errors; this catch also covers a HasChanges that throws.
		/// </summary>
		public new async Task SaveChangesAsync()
		{
			try
			{
				if (this.SvsAidingSectionViewModel.HasChanges())
				{
					await this.SvsAidingSectionViewModel.SaveChangesAsync();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
