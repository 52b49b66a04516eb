/*
 * Edits an NmeaPositionStrategy on an OK/Cancel page, holding every setting in cached fields until
 * saved. The NmeaPositionStrategy setter loads the settings shared by any position strategy. Only
 * for an NmeaGgaStrategy does it also load the HDOP, differential age, satellite count and
 * fix-quality range filters and the custom position sigmas, and it sets IsNmeaGgaConfiguration to
 * match. Bound properties parse, clamp and notify dependent properties. SaveChanges copies changed
 * values back, touching GGA settings only for a GGA strategy, and RevertChanges reloads the cache
 * from the held strategy.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigurePositionViewModel : ConfigurationPageViewModelBase
    {
        /// <summary>
        /// The instance being edited; every save and revert goes back to it.
        /// </summary>
        private NmeaPositionStrategy nmeaPositionStrategy;

        // Cached values
        private double expectedUpdateFrequency;
        private bool useSentenceTime;
        private TimeSpan latency;
        bool applyHdopCriteria;
        double hdopCriteria;
        bool applySolutionStatusCriteria;
        private FixQuality solutionStatusMinCriteria;
        private FixQuality solutionStatusMaxCriteria;
        bool applyNumSvsCriteria;
        int numSvsCriteria;
        bool applyDiffAgeCriteria;
        TimeSpan diffAgeCriteria;
        bool useCustomErrors;
        Length sigmaLatitude;
        Length sigmaLongitude;
        Length sigmaAltitude;

        public ConfigurePositionViewModel(NmeaPositionStrategy nmeaPositionStrategy, string displayName) : base(DialogButtons.OkCancel)
        {
            DisplayName = displayName;
            NmeaPositionStrategy = nmeaPositionStrategy;
        }

        public NmeaPositionStrategy NmeaPositionStrategy
        {
            get { return nmeaPositionStrategy; }
            protected set
            {
                nmeaPositionStrategy = value;
                expectedUpdateFrequency = nmeaPositionStrategy.ExpectedUpdateFrequency;
                UseSentenceTime = nmeaPositionStrategy.UseSentenceTime;
                latency = nmeaPositionStrategy.Latency;
                // Assigned through an auto-property that raises no change notification.
                GeographicCRS = nmeaPositionStrategy.InputGeographic2DCrs;

                // For any other position strategy the GGA-only cached fields keep whatever they
                // held before, and IsNmeaGgaConfiguration records which case applies.
                if (nmeaPositionStrategy is NmeaGgaStrategy)
                {
                    var nmeaGgaStrategy = (nmeaPositionStrategy as NmeaGgaStrategy);

                    // Values pass through the public setters so their notifications fire; each
                    // Apply flag also refreshes its criterion and IsChecked properties when it
                    // changes.
                    ApplyHdopCriteria = nmeaGgaStrategy.ApplyHdopCriteria;
                    HdopCriteria = nmeaGgaStrategy.HdopCriteria;
                    ApplyDiffAgeCriteria = nmeaGgaStrategy.ApplyDiffAgeCriteria;
                    // The age goes straight to the field, bypassing the parser and zero clamp in
                    // DiffAgeCriteria and raising no notification of its own.
                    diffAgeCriteria = nmeaGgaStrategy.DiffAgeCriteria;
                    ApplyNumSvsCriteria = nmeaGgaStrategy.ApplyNumSvsCriteria;
                    NumSvsCriteria = nmeaGgaStrategy.NumSvsCriteria;
                    ApplySolutionStatusCriteria = nmeaGgaStrategy.ApplySolutionStatusCriteria;
                    // Min is set before max. If the loaded min is above the cached max, the min
                    // setter first lifts max to it. The max assignment then sets the loaded max
                    // and pulls min down if the loaded pair is inverted, so the cache ends with
                    // min no higher than max.
                    SolutionStatusMinCriteria = nmeaGgaStrategy.SolutionStatusMinCriteria;
                    SolutionStatusMaxCriteria = nmeaGgaStrategy.SolutionStatusMaxCriteria;
                    UseCustomErrors = nmeaGgaStrategy.UseCustomErrors;
                    SigmaLatitude = nmeaGgaStrategy.SigmaLatitude;
                    SigmaLongitude = nmeaGgaStrategy.SigmaLongitude;
                    SigmaAltitude = nmeaGgaStrategy.SigmaAltitude;
                    IsNmeaGgaConfiguration = true;
                }
                else
                    IsNmeaGgaConfiguration = false;
            }
        }

        public string ExpectedUpdateFrequency
        {
            get { return expectedUpdateFrequency.ToString("0.000 Hz"); }
            set
            {
                // Input that fails IsValid or equals the cache is ignored. A valid non-positive
                // number is not stored, but the notification still fires, so the view re-reads and
                // shows the old frequency in 0.000 Hz form.
                var num = value.ExtractNumber();
                if (num.IsValid() && num != expectedUpdateFrequency)
                {
                    if (num > 0) expectedUpdateFrequency = num;
                    NotifyOfPropertyChange(() => ExpectedUpdateFrequency);
                }
            }
        }

        public bool UseSentenceTime
        {
            get { return useSentenceTime; }
            set
            {
                if (value != useSentenceTime)
                {
                    useSentenceTime = value;
                    NotifyOfPropertyChange(() => UseSentenceTime);
                    // UseSentenceTimeNot is derived from this flag, so it is notified alongside
                    // it.
                    NotifyOfPropertyChange(() => UseSentenceTimeNot);
                }
            }
        }

        /// <summary>
        /// Negated UseSentenceTime, refreshed only through that property's setter.
        /// </summary>
        public bool UseSentenceTimeNot
        {
            get { return !UseSentenceTime; }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != latency)
                {
                    // Unparseable text changes nothing. A parsed value is clamped to the device
                    // latency range, so one above Device.MaximumLatency is stored as that maximum.
                    latency = timeSpan.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    NotifyOfPropertyChange(() => Latency);
                }
            }
        }

        /// <summary>
        /// Choices for GeographicCRS, read from the Geodesy singleton on every access.
        /// </summary>
        public IEnumerable<IGeographic2DCrs> AvailableGeographicCRSs
        {
            get { return Geodesy.Instance.Geographic2DSystems; }
        }

        public IGeographic2DCrs GeographicCRS
        {
            get; set;
        }

        /// <summary>
        /// Set only by the NmeaPositionStrategy setter: true when the strategy is an
        /// NmeaGgaStrategy; it raises no notification.
        /// </summary>
        public bool IsNmeaGgaConfiguration
        {
            get; set;
        }

        public bool ApplyHdopCriteria
        {
            get { return applyHdopCriteria; }
            set
            {
                if (value != applyHdopCriteria)
                {
                    applyHdopCriteria = value;
                    NotifyOfPropertyChange(() => ApplyHdopCriteria);
                    // Turning the filter on or off also notifies the criterion and IsChecked
                    // properties, so bindings that depend on the flag re-read them.
                    NotifyOfPropertyChange(() => HdopCriteria);
                    NotifyOfPropertyChange(() => ApplyHdopCriteriaIsChecked);
                }
            }
        }

        /// <summary>
        /// Read-only copy of ApplyHdopCriteria, refreshed by that property's setter.
        /// </summary>
        public bool ApplyHdopCriteriaIsChecked
        {
            get { return applyHdopCriteria; }
        }

        public double HdopCriteria
        {
            get { return hdopCriteria; }
            set
            {
                // No range check: any changed double is stored and notified.
                if (value != hdopCriteria)
                {
                    hdopCriteria = value;
                    NotifyOfPropertyChange(() => HdopCriteria);
                }
            }
        }

        /// <summary>
        /// Yields ten fix-quality choices, from Invalid to Special in that order, each paired with
        /// a display label. The sequence is rebuilt on each enumeration.
        /// </summary>
        public IEnumerable<Tuple<FixQuality, string>> AvailableSolutionStatusStates
        {
            get
            {
                yield return Tuple.Create(FixQuality.Invalid, "(0) Invalid");
                yield return Tuple.Create(FixQuality.SPS, "(1) SPS");
                yield return Tuple.Create(FixQuality.DGPS, "(2) DGPS");
                yield return Tuple.Create(FixQuality.PPS, "(3) PPS");
                yield return Tuple.Create(FixQuality.RTK, "(4) RTK");
                yield return Tuple.Create(FixQuality.FloatRTK, "(5) Float RTK");
                yield return Tuple.Create(FixQuality.Estimated, "(6) Estimated");
                yield return Tuple.Create(FixQuality.ManualInput, "(7) Manual Input");
                yield return Tuple.Create(FixQuality.Simulation, "(8) Simulation");
                yield return Tuple.Create(FixQuality.Special, "(9) Special");

            }
        }

        public bool ApplySolutionStatusCriteria
        {
            get { return applySolutionStatusCriteria; }
            set
            {
                if (value != applySolutionStatusCriteria)
                {
                    applySolutionStatusCriteria = value;
                    // Changing the flag refreshes both range ends and the IsChecked mirror.
                    NotifyOfPropertyChange(() => ApplySolutionStatusCriteria);
                    NotifyOfPropertyChange(() => SolutionStatusMinCriteria);
                    NotifyOfPropertyChange(() => SolutionStatusMaxCriteria);
                    NotifyOfPropertyChange(() => ApplySolutionStatusCriteriaIsChecked);
                }
            }
        }

        public bool ApplySolutionStatusCriteriaIsChecked
        {
            get { return applySolutionStatusCriteria; }
        }

        public FixQuality SolutionStatusMinCriteria
        {
            get { return solutionStatusMinCriteria; }
            set
            {
                if (value != solutionStatusMinCriteria)
                {
                    solutionStatusMinCriteria = value;
                    NotifyOfPropertyChange(() => SolutionStatusMinCriteria);
                    // Keeps min no greater than max. Setting min above the current max moves max
                    // up to the same value. The max setter then finds max not below min and stops,
                    // so the pair does not recurse further.
                    if (solutionStatusMinCriteria > solutionStatusMaxCriteria)
                        SolutionStatusMaxCriteria = solutionStatusMinCriteria;
                }
            }
        }

        public FixQuality SolutionStatusMaxCriteria
        {
            get { return solutionStatusMaxCriteria; }
            set
            {
                if (value != solutionStatusMaxCriteria)
                {
                    solutionStatusMaxCriteria = value;
                    NotifyOfPropertyChange(() => SolutionStatusMaxCriteria);
                    // Mirror of the min rule: lowering max below min pulls min down to it, and the
                    // min setter then stops because min is no longer above max.
                    if (solutionStatusMaxCriteria < solutionStatusMinCriteria)
                        SolutionStatusMinCriteria = solutionStatusMaxCriteria;
                }
            }
        }

        public bool ApplyNumSvsCriteria
        {
            get { return applyNumSvsCriteria; }
            set
            {
                if (value != applyNumSvsCriteria)
                {
                    applyNumSvsCriteria = value;
                    NotifyOfPropertyChange(() => ApplyNumSvsCriteria);
                    NotifyOfPropertyChange(() => NumSvsCriteria);
                    NotifyOfPropertyChange(() => ApplyNumSvsCriteriaIsChecked);
                }
            }
        }

        public bool ApplyNumSvsCriteriaIsChecked
        {
            get { return applyNumSvsCriteria; }
        }

        public int NumSvsCriteria
        {
            get { return numSvsCriteria; }
            set
            {
                // No range check: any changed count is stored.
                if (value != numSvsCriteria)
                {
                    numSvsCriteria = value;
                    NotifyOfPropertyChange(() => NumSvsCriteria);
                }
            }
        }

        public bool ApplyDiffAgeCriteria
        {
            get { return applyDiffAgeCriteria; }
            set
            {
                if (value != applyDiffAgeCriteria)
                {
                    applyDiffAgeCriteria = value;
                    NotifyOfPropertyChange(() => ApplyDiffAgeCriteria);
                    NotifyOfPropertyChange(() => DiffAgeCriteria);
                    NotifyOfPropertyChange(() => ApplyDiffAgeCriteriaIsChecked);
                }
            }
        }

        public bool ApplyDiffAgeCriteriaIsChecked
        {
            get { return applyDiffAgeCriteria; }
        }

        public string DiffAgeCriteria
        {
            // Shown with argument 1 to ToAgeSecondsString, where Latency uses 3.
            get { return diffAgeCriteria.ToAgeSecondsString(1); }
            set
            {
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != diffAgeCriteria)
                {
                    // The only bound is zero, so a negative parsed age is stored as TimeSpan.Zero.
                    // Unparseable text changes nothing.
                    diffAgeCriteria = timeSpan.Value.Clamp(TimeSpan.Zero, TimeSpan.MaxValue);
                    NotifyOfPropertyChange(() => DiffAgeCriteria);
                }
            }
        }

        public bool UseCustomErrors
        {
            get { return useCustomErrors; }
            set
            {
                // Unlike the other flags, this stores and notifies even when the value is
                // unchanged.
                useCustomErrors = value;
                NotifyOfPropertyChange(() => UseCustomErrors);
            }
        }

        public Length SigmaLatitude
        {
            get { return sigmaLatitude; }
            set
            {
                // Each sigma is clamped to 0–100 m, so 150 m is stored as 100 m and a negative
                // length as 0 m; the loader in the strategy setter goes through these same clamps.
                sigmaLatitude = value.Clamp(Length.FromMetres(0), Length.FromMetres(100));
                NotifyOfPropertyChange(() => SigmaLatitude);
            }
        }

        public Length SigmaLongitude
        {
            get { return sigmaLongitude; }
            set
            {
                sigmaLongitude = value.Clamp(Length.FromMetres(0), Length.FromMetres(100));
                NotifyOfPropertyChange(() => SigmaLongitude);
            }
        }

        public Length SigmaAltitude
        {
            get { return sigmaAltitude; }
            set
            {
                sigmaAltitude = value.Clamp(Length.FromMetres(0), Length.FromMetres(100));
                NotifyOfPropertyChange(() => SigmaAltitude);
            }
        }

        /// <summary>
        /// Always reports valid; bounds are applied in the setters as values are entered.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Each compared value is written back only when it differs, so the strategy's setters fire
        /// just for real changes.
        /// </summary>
        public override void SaveChanges()
        {
            if (nmeaPositionStrategy.UseSentenceTime != UseSentenceTime)
                nmeaPositionStrategy.UseSentenceTime = UseSentenceTime;

            if (nmeaPositionStrategy.Latency != latency)
                nmeaPositionStrategy.Latency = latency;

            if (nmeaPositionStrategy.ExpectedUpdateFrequency != expectedUpdateFrequency)
                nmeaPositionStrategy.ExpectedUpdateFrequency = expectedUpdateFrequency;

            // The coordinate system is assigned without the comparison used for the other values.
            nmeaPositionStrategy.InputGeographic2DCrs = GeographicCRS;

            // GGA settings are saved only for a GGA strategy, matching how the setter loaded them.
            if (nmeaPositionStrategy is NmeaGgaStrategy)
            {
                var nmeaGgaStrategy = (nmeaPositionStrategy as NmeaGgaStrategy);

                if (nmeaGgaStrategy.ApplyHdopCriteria != ApplyHdopCriteria)
                    nmeaGgaStrategy.ApplyHdopCriteria = ApplyHdopCriteria;

                if (nmeaGgaStrategy.HdopCriteria != HdopCriteria)
                    nmeaGgaStrategy.HdopCriteria = HdopCriteria;

                if (nmeaGgaStrategy.ApplyDiffAgeCriteria != ApplyDiffAgeCriteria)
                    nmeaGgaStrategy.ApplyDiffAgeCriteria = ApplyDiffAgeCriteria;

                // Compares the raw TimeSpan field, because the DiffAgeCriteria property is text.
                if (nmeaGgaStrategy.DiffAgeCriteria != diffAgeCriteria)
                    nmeaGgaStrategy.DiffAgeCriteria = diffAgeCriteria;

                if (nmeaGgaStrategy.ApplyNumSvsCriteria != ApplyNumSvsCriteria)
                    nmeaGgaStrategy.ApplyNumSvsCriteria = ApplyNumSvsCriteria;

                if (nmeaGgaStrategy.NumSvsCriteria != NumSvsCriteria)
                    nmeaGgaStrategy.NumSvsCriteria = NumSvsCriteria;

                if (nmeaGgaStrategy.ApplySolutionStatusCriteria != ApplySolutionStatusCriteria)
                    nmeaGgaStrategy.ApplySolutionStatusCriteria = ApplySolutionStatusCriteria;

                if (nmeaGgaStrategy.SolutionStatusMinCriteria != SolutionStatusMinCriteria)
                    nmeaGgaStrategy.SolutionStatusMinCriteria = SolutionStatusMinCriteria;

                if (nmeaGgaStrategy.SolutionStatusMaxCriteria != SolutionStatusMaxCriteria)
                    nmeaGgaStrategy.SolutionStatusMaxCriteria = SolutionStatusMaxCriteria;

                if (nmeaGgaStrategy.UseCustomErrors != UseCustomErrors)
                    nmeaGgaStrategy.UseCustomErrors = UseCustomErrors;

                if (nmeaGgaStrategy.SigmaLatitude != SigmaLatitude)
                    nmeaGgaStrategy.SigmaLatitude = SigmaLatitude;

                if (nmeaGgaStrategy.SigmaLongitude != SigmaLongitude)
                    nmeaGgaStrategy.SigmaLongitude = SigmaLongitude;

                if (nmeaGgaStrategy.SigmaAltitude != SigmaAltitude)
                    nmeaGgaStrategy.SigmaAltitude = SigmaAltitude;
            }
        }

        public override void RevertChanges()
        {
            // Reassigning the held strategy reruns the setter, which reloads every cached value
            // and drops unsaved edits.
            NmeaPositionStrategy = nmeaPositionStrategy;
        }
    }
}
