/*
 * Base editor for the settings every GNSS strategy shares: sentence time, manual latency, checksum
 * and the latency value. Create picks the subclass matching the strategy's runtime type. Edits
 * live only in this object's fields until SaveChanges writes them to the strategy. RevertChanges
 * copies them back from the strategy.
 */
using System;
using ElleVo.Framework;
using ElleVo.IO.Gnss.MHI;
using ElleVo.IO.Gnss.MHI.ViewModels;
using ElleVo.IO.Gnss.SymmetricomXli;
using ElleVo.IO.Gnss.WesternGecoTrinav;
using ElleVo.IO.Gnss.Wrn6;
using ElleVo.IO.Gnss.Wrn6.ViewModels;


namespace ElleVo.IO.Gnss.ViewModels {
	internal class GnssStrategyViewModel : SaveableScreen {
		/// <summary>
		/// Type checks run in order and the first match wins; any other strategy type throws
		/// NotImplementedException.
		/// </summary>
		public static GnssStrategyViewModel Create(GnssStrategy strat) {
			WesternGecoTrinavStrategy wcsTrinav = strat as WesternGecoTrinavStrategy;
			if (wcsTrinav != null) {
				return new WesternGecoTrinavStrategyViewModel(wcsTrinav);
			}
			SymmetricomXliStrategy symComXli = strat as SymmetricomXliStrategy;
			if (symComXli != null) {
				return new SymmetricomXliViewModel(symComXli);
			}
			MhiNavGpsDataSentenceStrategy symMhiNav = strat as MhiNavGpsDataSentenceStrategy;
			if (symMhiNav != null) {
				return new MhiViewModel(symMhiNav);
			}
			Wrn6DataSentenceStrategy symWrn6 = strat as Wrn6DataSentenceStrategy;
			if (symWrn6 != null) {
				return new Wrn6ViewModel(symWrn6);
			}
			throw new NotImplementedException();
		}

		public GnssStrategyViewModel(GnssStrategy gnssStrat) : base(DialogButtons.OK | DialogButtons.Cancel) {
			this.strat = gnssStrat;
			// RevertChanges is virtual and runs here, before a subclass constructor body, so
			// overrides may see their own fields still null.
			this.RevertChanges();
		}

		public bool UseSentenceTime {
			get {
				return this.useSentenceTime;
			}
			set {
				this.useSentenceTime = value;
				base.NotifyOfPropertyChange("UseSentenceTime");
				// NotUsingSentenceTime and CanEditLatency derive from this flag, so bound views
				// are told they changed too.
				base.NotifyOfPropertyChange("NotUsingSentenceTime");
				base.NotifyOfPropertyChange("CanEditLatency");
			}
		}

		public bool NotUsingSentenceTime {
			get {
				return !this.UseSentenceTime;
			}
		}

		public bool UseManualLatency {
			get {
				return this.useManualLatency;
			}
			set {
				this.useManualLatency = value;
				base.NotifyOfPropertyChange("UseManualLatency");
				base.NotifyOfPropertyChange("CanEditLatency");
			}
		}

		public bool UseChecksum {
			get {
				return this.useChecksum;
			}
			set {
				this.useChecksum = value;
				base.NotifyOfPropertyChange("UseChecksum");
				base.NotifyOfPropertyChange("CanEditLatency");
			}
		}

		public TimeSpan Latency {
			get {
				return this.latency;
			}
			set {
				this.latency = value;
				base.NotifyOfPropertyChange("Latency");
			}
		}

		/// <summary>
		/// Depends only on UseSentenceTime, even though the manual-latency and checksum setters
		/// also raise its notification.
		/// </summary>
		public bool CanEditLatency {
			get {
				return this.NotUsingSentenceTime;
			}
		}

		public override bool HasChanges() {
			// Latency counts as changed only while manual latency is on; a different value with
			// manual latency off is not a change.
			return this.UseSentenceTime != this.strat.UseSentenceTime || this.UseManualLatency != this.strat.UseManualLatency || (this.UseManualLatency && this.Latency != this.strat.Latency) || this.UseChecksum != this.strat.UseChecksum;
		}

		public override void SaveChanges() {
			this.strat.UseSentenceTime = this.UseSentenceTime;
			this.strat.UseManualLatency = this.UseManualLatency;
			this.strat.UseChecksum = this.UseChecksum;
			// Without manual latency the strategy's own latency is left as it is.
			if (this.UseManualLatency) {
				this.strat.Latency = this.Latency;
			}
		}

		public override void RevertChanges() {
			this.UseSentenceTime = this.strat.UseSentenceTime;
			this.UseManualLatency = this.strat.UseManualLatency;
			this.UseChecksum = this.strat.UseChecksum;
			// With manual latency off the local latency keeps its previous value, zero on first
			// construction.
			if (this.UseManualLatency) {
				this.Latency = this.strat.Latency;
			}
		}

		protected GnssStrategy strat;

		private bool useSentenceTime;

		private bool useManualLatency;

		private bool useChecksum;

		private TimeSpan latency;
	}
}
