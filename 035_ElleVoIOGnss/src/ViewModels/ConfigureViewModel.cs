/*
 * Configuration dialog for choosing a GNSS strategy type and editing its settings. It keeps a
 * working strategy, starting as the device's current one. Picking a different type builds a new
 * strategy and a matching child view model. The device's strategy is only replaced in SaveChanges,
 * which first saves the child's edits into the working strategy, then installs it if it differs,
 * then calls SwitchTransport.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Framework;


namespace ElleVo.IO.Gnss.ViewModels {
	internal class ConfigureViewModel : SaveableScreen {
		public ConfigureViewModel(Gnss gnss) : base(DialogButtons.OK | DialogButtons.Cancel) {
			base.DisplayName = "Configure";
			this.gnss = gnss;
			this.strategy = gnss.Strategy;
			this.GnssStrategyVM = GnssStrategyViewModel.Create(this.strategy);
			this.selectedGnssStrategyType = this.strategy.Type;
		}

		/// <summary>
		/// Each selectable strategy type paired with its display label, yielded in this fixed
		/// order.
		/// </summary>
		public IEnumerable<Tuple<GnssStrategyType, string>> AvailableTypes {
			get {
				yield return Tuple.Create<GnssStrategyType, string>(GnssStrategyType.WesternGecoTrinav, "Western Geco Trinav");
				yield return Tuple.Create<GnssStrategyType, string>(GnssStrategyType.SymmetricomXli, "Symmetricom XLI");
				yield return Tuple.Create<GnssStrategyType, string>(GnssStrategyType.MHI, "MHI Nav GPS");
				yield return Tuple.Create<GnssStrategyType, string>(GnssStrategyType.WRN6, "WRN6 GPS");
			}
		}

		public GnssStrategyType SelectedGnssStrategyType {
			get {
				return this.selectedGnssStrategyType;
			}
			set {
				if (this.selectedGnssStrategyType != value) {
					this.selectedGnssStrategyType = value;
					// The new strategy reuses the device's IoStrategy; only the working copy
					// changes here, not the device.
					this.strategy = GnssStrategy.Create(this.gnss, this.selectedGnssStrategyType, this.gnss.IoStrategy);
					this.GnssStrategyVM = GnssStrategyViewModel.Create(this.strategy);
				}
				// Raised even when the value is unchanged.
				base.NotifyOfPropertyChange("SelectedGnssStrategyType");
			}
		}

		public GnssStrategyViewModel GnssStrategyVM {
			get {
				return this.gnssStrategyVM;
			}
			set {
				if (this.gnssStrategyVM != value) {
					if (this.gnssStrategyVM != null) {
						// The outgoing child screen is deactivated with close set to true before
						// the new one is activated.
						ScreenExtensions.TryDeactivate(this.gnssStrategyVM, true);
					}
					this.gnssStrategyVM = value;
					if (this.gnssStrategyVM != null) {
						ScreenExtensions.TryActivate(this.gnssStrategyVM);
					}
					base.NotifyOfPropertyChange("GnssStrategyVM");
				}
			}
		}

		public override bool HasChanges() {
			// Reference comparison: switching type away and back creates a new strategy object, so
			// it counts as a change even with the original type selected.
			return this.strategy != this.gnss.Strategy || this.GnssStrategyVM.HasChanges();
		}

		public override void SaveChanges() {
			// The child saves first so its settings are in the working strategy before that
			// strategy is installed on the device.
			this.GnssStrategyVM.SaveChanges();
			if (this.gnss.Strategy != this.strategy) {
				this.gnss.Strategy = this.strategy;
			}
			this.gnss.SwitchTransport();
		}

		public override void RevertChanges() {
			if (this.gnss.Strategy != this.strategy) {
				this.SelectedGnssStrategyType = this.strategy.Type;
			}
		}

		private Gnss gnss;

		private GnssStrategy strategy;

		private GnssStrategyType selectedGnssStrategyType;

		private GnssStrategyViewModel gnssStrategyVM;
	}
}
