/*
 * Edits a PsxnStrategy on an OK/Cancel page. It covers update frequency, latency, heading,
 * pitch-roll and heave sigmas, and the Psxn20, Psxn23 and configurable usage flags. The
 * PsxnStrategy setter loads a cache from the strategy, the bound properties normalise, clamp and
 * notify, SaveChanges writes changed values back and RevertChanges reloads from the held strategy.
 * Derived IsAllowed properties make the configurable flag and the 20/23 flags exclude each other.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IODevice;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigurePsxnViewModel : ConfigurationPageViewModelBase
    {
        private PsxnStrategy psxnStrategy;
        private Angle sigmaHeading;
        private Angle sigmaPitchRoll;
        private Length sigmaHeave;
        bool psxn20IsUsed;
        bool psxn23IsUsed;
        bool psxnConfigurableIsUsed;

        // Cached values
        double expectedUpdateFrequency;
        TimeSpan latency;

        public ConfigurePsxnViewModel(PsxnStrategy psxnStrategy, string displayName) : base(DialogButtons.OkCancel)
        {
            DisplayName = displayName;
            this.PsxnStrategy = psxnStrategy;
        }

        public PsxnStrategy PsxnStrategy
        {
            get { return psxnStrategy; }
            protected set
            {
                this.psxnStrategy = value;
                this.expectedUpdateFrequency = psxnStrategy.ExpectedUpdateFrequency;
                this.latency = psxnStrategy.Latency;
                // Frequency and latency go straight to fields. Sigmas and flags pass through their
                // setters, so loaded sigmas are normalised and clamped and flag changes refresh
                // the IsAllowed properties.
                this.SigmaHeading = psxnStrategy.SigmaHeading;
                this.SigmaPitchRoll = psxnStrategy.SigmaPitchRoll;
                this.SigmaHeave = psxnStrategy.SigmaHeave;
                this.Psxn20IsUsed = psxnStrategy.Psxn20IsUsed;
                this.Psxn23IsUsed = psxnStrategy.Psxn23IsUsed;
                this.PsxnConfigurableIsUsed = psxnStrategy.PsxnConfigurableIsUsed;
            }
        }

        public Angle SigmaHeading
        {
            get { return sigmaHeading; }
            set
            {
                // The angle is normalised, then clamped to 0–180°, so the stored sigma always lies
                // in that range.
                sigmaHeading = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                NotifyOfPropertyChange(() => SigmaHeading);
            }
        }

        public Angle SigmaPitchRoll
        {
            get { return sigmaPitchRoll; }
            set
            {
                sigmaPitchRoll = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                NotifyOfPropertyChange(() => SigmaPitchRoll);
            }
        }

        public Length SigmaHeave
        {
            get { return sigmaHeave; }
            set
            {
                // Heave sigma has no upper bound; only the sign is dropped, so -0.2 m is stored as
                // 0.2 m.
                sigmaHeave = value.Absolute();
                NotifyOfPropertyChange(() => SigmaHeave);
            }
        }

        public bool Psxn20IsUsed
        {
            get { return psxn20IsUsed; }
            set
            {
                if (psxn20IsUsed != value)
                {
                    psxn20IsUsed = value;
                    NotifyOfPropertyChange(() => Psxn20IsUsed);
                    // Every usage flag notifies all three IsAllowed properties, since they read
                    // the flags.
                    NotifyOfPropertyChange(() => IsPsxnConfigurableAllowed);
                    NotifyOfPropertyChange(() => IsPsxn23Allowed);
                    NotifyOfPropertyChange(() => IsPsxn20Allowed);
                }
            }
        }

        /// <summary>
        /// False while the configurable flag is on; the same rule drives IsPsxn23Allowed.
        /// </summary>
        public bool IsPsxn20Allowed
        {
            get { return !PsxnConfigurableIsUsed; }
        }

        public bool Psxn23IsUsed
        {
            get { return psxn23IsUsed; }
            set
            {
                if (psxn23IsUsed != value)
                {
                    psxn23IsUsed = value;
                    NotifyOfPropertyChange(() => Psxn23IsUsed);
                    NotifyOfPropertyChange(() => IsPsxnConfigurableAllowed);
                    NotifyOfPropertyChange(() => IsPsxn23Allowed);
                    NotifyOfPropertyChange(() => IsPsxn20Allowed);
                }
            }
        }

        public bool IsPsxn23Allowed
        {
            get { return !PsxnConfigurableIsUsed; }
        }

        public bool PsxnConfigurableIsUsed
        {
            get { return psxnConfigurableIsUsed; }
            set
            {
                if (psxnConfigurableIsUsed != value)
                {
                    psxnConfigurableIsUsed = value;
                    NotifyOfPropertyChange(() => PsxnConfigurableIsUsed);
                    NotifyOfPropertyChange(() => IsPsxnConfigurableAllowed);
                    NotifyOfPropertyChange(() => IsPsxn23Allowed);
                    NotifyOfPropertyChange(() => IsPsxn20Allowed);
                }
            }
        }

        /// <summary>
        /// True only when neither 20 nor 23 is used. For example, with Psxn20IsUsed on this is
        /// false, while IsPsxn23Allowed stays true as long as PsxnConfigurableIsUsed is off. The
        /// setters accept any combination; these properties express the exclusion.
        /// </summary>
        public bool IsPsxnConfigurableAllowed
        {
            get { return !Psxn20IsUsed && !Psxn23IsUsed; }
        }

        public string ExpectedUpdateFrequency
        {
            get { return expectedUpdateFrequency.ToString("0.000 Hz"); }
            set
            {
                var num = value.ExtractNumber();
                // Input that fails IsValid or equals the cache is ignored. A valid non-positive
                // number is not stored, but the notification makes the view show the old frequency
                // again.
                if (num.IsValid() && num != expectedUpdateFrequency)
                {
                    if (num > 0) expectedUpdateFrequency = num;
                    NotifyOfPropertyChange(() => ExpectedUpdateFrequency);
                }
            }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != latency)
                {
                    // Unparseable text changes nothing; parsed values are clamped between
                    // Device.MinimumLatency and Device.MaximumLatency.
                    latency = timeSpan.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    NotifyOfPropertyChange(() => Latency);
                }
            }
        }

        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Each value is written back only when it differs from the strategy's current one.
        /// </summary>
        public override void SaveChanges()
        {
            if (psxnStrategy.ExpectedUpdateFrequency != expectedUpdateFrequency)
                psxnStrategy.ExpectedUpdateFrequency = expectedUpdateFrequency;

            if (psxnStrategy.Latency != latency)
                psxnStrategy.Latency = latency;

            if (psxnStrategy.SigmaHeading != SigmaHeading)
                psxnStrategy.SigmaHeading = SigmaHeading;

            if (psxnStrategy.SigmaPitchRoll != SigmaPitchRoll)
                psxnStrategy.SigmaPitchRoll = SigmaPitchRoll;

            if (psxnStrategy.SigmaHeave != SigmaHeave)
                psxnStrategy.SigmaHeave = SigmaHeave;

            if (psxnStrategy.Psxn20IsUsed != Psxn20IsUsed)
                psxnStrategy.Psxn20IsUsed = Psxn20IsUsed;

            if (psxnStrategy.Psxn23IsUsed != Psxn23IsUsed)
                psxnStrategy.Psxn23IsUsed = Psxn23IsUsed;

            if (psxnStrategy.PsxnConfigurableIsUsed != PsxnConfigurableIsUsed)
                psxnStrategy.PsxnConfigurableIsUsed = PsxnConfigurableIsUsed;
        }

        public override void RevertChanges()
        {
            // Reassigning the held strategy reruns the setter, reloading the cache and dropping
            // unsaved edits.
            PsxnStrategy = psxnStrategy;
        }
    }
}
