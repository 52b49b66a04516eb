/*
 * Edit buffers for an Octans decode strategy. Assigning a strategy copies its settings into local
 * fields, bindings then change those copies through clamping, notifying setters, and Save writes
 * them back while Revert reloads them. Create maps a strategy to its view model and builds the
 * Std1 subclass, which adds ZDA, PHROT and heading-status flags. ConfigureIxseaOctansViewModel
 * builds that view model when a device is assigned. Its OK command saves the view model into the
 * strategy and sets DialogResult to true.
 */
using System;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;

namespace ElleVo.IO.IxseaOctans.ViewModels
{
    public class IxseaOctansStd1DecodeStrategyViewModel : IxseaOctansDecodeStrategyViewModel
    {
        private IxseaOctansStd1DecodeStrategy ixseaOctansStd1DecodeStrategy;
        private bool zdaMessageIsIncluded;
        private bool hasPHROT;
        private bool overrideHeadingStatusFlag;

        /// <summary>
        /// The base constructor loads the common settings first. The property below then loads the
        /// Std1 flags, and this works because the backing field is still null at that point, so the
        /// inequality check passes.
        /// </summary>
        public IxseaOctansStd1DecodeStrategyViewModel(IxseaOctansStd1DecodeStrategy ixseaOctansStd1DecodeStrategy)
            : base(ixseaOctansStd1DecodeStrategy)
        {
            this.IxseaOctansStd1DecodeStrategy = ixseaOctansStd1DecodeStrategy;
        }

        public IxseaOctansStd1DecodeStrategy IxseaOctansStd1DecodeStrategy
        {
            get { return this.ixseaOctansStd1DecodeStrategy; }
            set
            {
                // Flags are copied only when a different instance arrives. The copies go through
                // the property setters, so they raise change notifications.
                if (value != ixseaOctansStd1DecodeStrategy)
                {
                    ixseaOctansStd1DecodeStrategy = value;
                    ZdaMessageIsIncluded = ixseaOctansStd1DecodeStrategy.ZdaMessageIsIncluded;
                    OverrideHeadingStatusFlag = ixseaOctansStd1DecodeStrategy.OverrideHeadingStatusFlag;
                    HasPHROT = ixseaOctansStd1DecodeStrategy.HasPHROT;
                }
            }
        }

        public bool ZdaMessageIsIncluded
        {
            get { return this.zdaMessageIsIncluded; }
            set
            {
                if (value != zdaMessageIsIncluded)
                {
                    this.zdaMessageIsIncluded = value;
                    // Turning ZDA off also clears UseSentenceTime. Turning it on leaves
                    // UseSentenceTime as it was.
                    if (!zdaMessageIsIncluded)
                        UseSentenceTime = false;
                    // Both sentence-time properties are announced even when UseSentenceTime did
                    // not change, because the assignment above is skipped when ZDA is switched on.
                    OnPropertyChanged(nameof(ZdaMessageIsIncluded));
                    OnPropertyChanged(nameof(UseSentenceTime));
                    OnPropertyChanged(nameof(UseSentenceTimeNot));
                }
            }
        }
        public bool HasPHROT
        {
            get { return this.hasPHROT; }
            set
            {
                // There is no equality check, so every assignment raises a notification, including
                // the reloads in Revert.
                hasPHROT = value;
                OnPropertyChanged(nameof(HasPHROT));
            }
        }
        public bool OverrideHeadingStatusFlag
        {
            get { return this.overrideHeadingStatusFlag; }
            set
            {
                overrideHeadingStatusFlag = value;
                RaisePropertyChanged(nameof(OverrideHeadingStatusFlag));
            }
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void Save()
        {
            base.Save();
            // base.Save runs first, so latency, sentence time and the sigmas are written before
            // the Std1 flags. ZDA is written only when it differs, while HasPHROT and the override
            // are written every time.
            if (ixseaOctansStd1DecodeStrategy.ZdaMessageIsIncluded != zdaMessageIsIncluded)
                ixseaOctansStd1DecodeStrategy.ZdaMessageIsIncluded = zdaMessageIsIncluded;
            ixseaOctansStd1DecodeStrategy.HasPHROT = HasPHROT;
            ixseaOctansStd1DecodeStrategy.OverrideHeadingStatusFlag = OverrideHeadingStatusFlag;
        }

        public override void Revert()
        {
            // base.Revert reloads latency, sentence time and the sigmas and announces all
            // properties before the Std1 flags are restored.
            base.Revert();
            // The strategy setter returns early for the same instance. This line therefore reloads
            // nothing, which is why ZDA, HasPHROT and the heading-status override are copied
            // explicitly below.
            this.IxseaOctansStd1DecodeStrategy = ixseaOctansStd1DecodeStrategy;
            // ZDA is restored after the base values. If the buffer had ZDA on and the strategy has
            // it off, this clears UseSentenceTime again right after base just reloaded it.
            ZdaMessageIsIncluded = ixseaOctansStd1DecodeStrategy.ZdaMessageIsIncluded;
            HasPHROT = ixseaOctansStd1DecodeStrategy.HasPHROT;
            OverrideHeadingStatusFlag = ixseaOctansStd1DecodeStrategy.OverrideHeadingStatusFlag;

        }
    }

    public class ConfigureIxseaOctansViewModel : ViewModelBase
    {
        private IxseaOctans ixseaOctans;

        public ConfigureIxseaOctansViewModel(IxseaOctans ixseaOctans)
        {
            this.IxseaOctans = ixseaOctans;
        }

        public IxseaOctans IxseaOctans
        {
            get { return this.ixseaOctans; }
            set
            {
                // A new decode-strategy view model is built only for a different device instance.
                // DecodeStrategyVM has no change notification of its own.
                if (ixseaOctans != value)
                {
                    ixseaOctans = value;
                    DecodeStrategyVM = IxseaOctansDecodeStrategyViewModel.Create(ixseaOctans.IxseaOctansDecodeStrategy);
                }
            }
        }

        public IxseaOctansDecodeStrategyViewModel DecodeStrategyVM { get; set; }

        private RelayCommand okCommand;
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                // The command is created on first access and then reused. Its can-execute check
                // always returns true.
                if (okCommand == null)
                {
                    okCommand = new RelayCommand(param => OnOk(), param => true);
                }
                return okCommand;
            }
        }

        /// <summary>
        /// Save only updates the strategy object. Persisting the device is done by
        /// ConfigureDeviceSettings once the dialog returns true.
        /// </summary>
        private void OnOk()
        {
            DecodeStrategyVM.Save();

            DialogResult = true;
        }
    }

    /// <summary>
    /// Holds the settings shared by all decode strategies. Values stay in the fields below until
    /// Save copies them to the strategy, and Revert reloads them from it.
    /// </summary>
    public class IxseaOctansDecodeStrategyViewModel : ViewModelBase
    {
        private IxseaOctansDecodeStrategy ixseaOctansDecodeStrategy;
        private bool useSentenceTime;
        private TimeSpan latency;

        private Angle sigmaHeading;
        private Angle sigmaPitch;
        private Angle sigmaRoll;

        private Length sigmaHeave;
        private Length sigmaSurge;
        private Length sigmaSway;

        private Speed sigmaHeaveSpeed;
        private Speed sigmaSurgeSpeed;
        private Speed sigmaSwaySpeed;
        /// <summary>
        /// Only Std1 strategies are mapped. Any other type throws ArgumentOutOfRangeException, and
        /// so does null, which fails the is test.
        /// </summary>
        public static IxseaOctansDecodeStrategyViewModel Create(IxseaOctansDecodeStrategy decodeStrategy)
        {
            if (decodeStrategy is IxseaOctansStd1DecodeStrategy)
            {
                return new IxseaOctansStd1DecodeStrategyViewModel(decodeStrategy as IxseaOctansStd1DecodeStrategy);
            }

            throw new ArgumentOutOfRangeException();
        }

        public IxseaOctansDecodeStrategyViewModel(IxseaOctansDecodeStrategy ixseaOctansDecodeStrategy)
        {
            this.IxseaOctansDecodeStrategy = ixseaOctansDecodeStrategy;
        }

        public IxseaOctansDecodeStrategy IxseaOctansDecodeStrategy
        {
            get { return this.ixseaOctansDecodeStrategy; }
            // This setter has no equality check, so reassigning the same strategy reloads
            // everything, which Revert relies on. A null value throws on the first member access.
            // Sentence time and latency go straight to fields without notification, while the
            // sigmas pass through their setters and are clamped on load.
            protected set
            {
                ixseaOctansDecodeStrategy = value;
                useSentenceTime = ixseaOctansDecodeStrategy.UseSentenceTime;
                latency = ixseaOctansDecodeStrategy.Latency;

                SigmaHeading = ixseaOctansDecodeStrategy.SigmaHeading;
                SigmaPitch = ixseaOctansDecodeStrategy.SigmaPitch;
                SigmaRoll = ixseaOctansDecodeStrategy.SigmaRoll;

                SigmaHeave = ixseaOctansDecodeStrategy.SigmaHeave;
                SigmaSurge = ixseaOctansDecodeStrategy.SigmaSurge;
                SigmaSway = ixseaOctansDecodeStrategy.SigmaSway;

                SigmaHeaveSpeed = ixseaOctansDecodeStrategy.SigmaHeaveSpeed;
                SigmaSurgeSpeed = ixseaOctansDecodeStrategy.SigmaSurgeSpeed;
                SigmaSwaySpeed = ixseaOctansDecodeStrategy.SigmaSwaySpeed;

            }
        }
        public bool UseSentenceTime
        {
            get { return this.useSentenceTime; }
            set
            {
                // Latency is announced as well, so its binding refreshes along with the toggle.
                // UseSentenceTimeNot is derived and has no field.
                if (value != useSentenceTime)
                {
                    useSentenceTime = value;
                    OnPropertyChanged(nameof(UseSentenceTime));
                    OnPropertyChanged(nameof(UseSentenceTimeNot));
                    OnPropertyChanged(nameof(Latency));
                }
            }
        }
        public bool UseSentenceTimeNot
        {
            get { return !UseSentenceTime; }
        }
        public string Latency
        {
            // The stored TimeSpan is shown as the text that ToAgeSecondsString produces with
            // argument 3.
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                // Unparsable text yields null and is ignored without a notification, so the old
                // latency is kept.
                var t = value.ParseStringToTimeSpan();
                if (t != null)
                {
                    // The comparison uses the unclamped value. Input above Device.MaximumLatency,
                    // while latency already equals that maximum, still stores the maximum again
                    // and raises a notification.
                    if (t != latency)
                    {
                        latency = t.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                        OnPropertyChanged(nameof(Latency));
                    }
                }
            }
        }

        public Angle SigmaHeading
        {
            get { return this.sigmaHeading; }
            set
            {
                // The value is normalized first and then clamped to 0–180 degrees. Every
                // assignment raises a notification, even when the value is unchanged.
                sigmaHeading = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                RaisePropertyChanged(nameof(SigmaHeading));
            }
        }
        public Angle SigmaPitch
        {
            get { return this.sigmaPitch; }
            set
            {
                sigmaPitch = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                RaisePropertyChanged(nameof(SigmaPitch));
            }
        }
        public Angle SigmaRoll
        {
            get { return this.sigmaRoll; }
            set
            {
                sigmaRoll = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                RaisePropertyChanged(nameof(SigmaRoll));
            }
        }
        public Length SigmaHeave
        {
            get { return this.sigmaHeave; }
            set
            {
                // The value is clamped between Length.FromElevation(0) and
                // Length.FromElevation(1000). It notifies on every assignment.
                sigmaHeave = value.Clamp(Length.FromElevation(0), Length.FromElevation(1000));
                RaisePropertyChanged(nameof(SigmaHeave));
            }
        }
        public Length SigmaSurge
        {
            get { return this.sigmaSurge; }
            set
            {
                sigmaSurge = value.Clamp(Length.FromElevation(0), Length.FromElevation(1000));
                RaisePropertyChanged(nameof(SigmaSurge));
            }
        }
        public Length SigmaSway
        {
            get { return this.sigmaSway; }
            set
            {
                sigmaSway = value.Clamp(Length.FromElevation(0), Length.FromElevation(1000));
                RaisePropertyChanged(nameof(SigmaSway));
            }
        }
        public Speed SigmaHeaveSpeed
        {
            get { return this.sigmaHeaveSpeed; }
            set
            {
                // The value is clamped between default(Speed) and new Speed(100d). It notifies on
                // every assignment.
                sigmaHeaveSpeed = value.Clamp(default(Speed), new Speed(100d));
                RaisePropertyChanged(nameof(SigmaHeaveSpeed));
            }
        }
        public Speed SigmaSurgeSpeed
        {
            get { return this.sigmaSurgeSpeed; }
            set
            {
                sigmaSurgeSpeed = value.Clamp(default(Speed), new Speed(100d));
                RaisePropertyChanged(nameof(SigmaSurgeSpeed));
            }
        }
        public Speed SigmaSwaySpeed
        {
            get { return this.sigmaSwaySpeed; }
            set
            {
                sigmaSwaySpeed = value.Clamp(default(Speed), new Speed(100d));
                RaisePropertyChanged(nameof(SigmaSwaySpeed));
            }
        }
        /// <summary>
        /// This always returns true, here and in the Std1 override. Range limits are applied by the
        /// setters instead.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }

        public virtual void Save()
        {
            // Latency and sentence time are written only when they differ from the strategy. The
            // sigmas are written on every save.
            if (ixseaOctansDecodeStrategy.Latency != latency)
                ixseaOctansDecodeStrategy.Latency = latency;
            if (ixseaOctansDecodeStrategy.UseSentenceTime != useSentenceTime)
            {
                ixseaOctansDecodeStrategy.UseSentenceTime = useSentenceTime;
                (ixseaOctansDecodeStrategy as IxseaOctansStd1DecodeStrategy).UseSentenceTime = useSentenceTime;
            }
            ixseaOctansDecodeStrategy.SigmaHeading = SigmaHeading;
            ixseaOctansDecodeStrategy.SigmaPitch = SigmaPitch;
            ixseaOctansDecodeStrategy.SigmaRoll = SigmaRoll;
            ixseaOctansDecodeStrategy.SigmaHeave = SigmaHeave;
            ixseaOctansDecodeStrategy.SigmaSurge = SigmaSurge;
            ixseaOctansDecodeStrategy.SigmaSway = SigmaSway;
            ixseaOctansDecodeStrategy.SigmaHeaveSpeed = SigmaHeaveSpeed;
            ixseaOctansDecodeStrategy.SigmaSurgeSpeed = SigmaSurgeSpeed;
            ixseaOctansDecodeStrategy.SigmaSwaySpeed = SigmaSwaySpeed;
        }

        public virtual void Revert()
        {
            // Reassigning the same instance reloads every field from the strategy, which discards
            // unsaved edits.
            this.IxseaOctansDecodeStrategy = ixseaOctansDecodeStrategy;
            // By INotifyPropertyChanged convention, an empty property name signals that all
            // properties changed. This covers useSentenceTime and latency, which the setter writes
            // without notifying.
            RaisePropertyChanged("");
        }
    }
}
