/*
 * Adds bay ID and update interval editing to the shared strategy settings. Those two values are
 * edited on a separate output-config object built from the strategy's config, and handed to the
 * strategy through UpdateConfig on save.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.IO.Gnss.SymmetricomXli;


namespace ElleVo.IO.Gnss.ViewModels {
	internal class SymmetricomXliViewModel : GnssStrategyViewModel {
		public SymmetricomXliViewModel(SymmetricomXliStrategy gnssStrat) : base(gnssStrat) {
			this.xliStrategy = gnssStrat;
			// Edits go to this separate object until SaveChanges passes it to the strategy.
			this.localConfig = new SymmetricomXliOutputConfig(gnssStrat.OutputConfig);
		}

		public string BayId {
			get {
				return this.localConfig.BayId;
			}
			set {
				this.localConfig.BayId = value;
				base.NotifyOfPropertyChange("BayId");
			}
		}

		public TimeSpan UpdateInterval {
			get {
				return this.localConfig.UpdateInterval;
			}
			set {
				// Limits the interval to 0.5 to 60 seconds, so 0.2 seconds is stored as 0.5.
				this.localConfig.UpdateInterval = value.Clamp(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(60.0));
				base.NotifyOfPropertyChange("UpdateInterval");
			}
		}

		public override bool HasChanges() {
			return !this.localConfig.Equals(this.xliStrategy.OutputConfig) || base.HasChanges();
		}

		public override void SaveChanges() {
			this.xliStrategy.UpdateConfig(this.localConfig);
			base.SaveChanges();
		}

		public override void RevertChanges() {
			// Null when reached from the base constructor, which calls RevertChanges before this
			// constructor assigns the field.
			if (this.localConfig != null) {
				this.localConfig.UpdateFrom(this.xliStrategy.OutputConfig);
			}
			base.RevertChanges();
			// BayId and UpdateInterval changed without their setters, so all bound properties are
			// refreshed.
			this.Refresh();
		}

		private SymmetricomXliOutputConfig localConfig;

		private readonly SymmetricomXliStrategy xliStrategy;
	}
}
