/*
 * Wraps a decode strategy for editing: the protected setter copies its latency, mounting angle,
 * heading correction, scale correction and message-time flag into bindable properties that raise
 * change notifications. HasChanges compares those edits with the strategy, Save writes back only
 * the values that differ, and Revert reloads them through the same setter. A static factory picks
 * the subclass matching the strategy's concrete type, and subclasses may override validation,
 * saving and reverting.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Trdi.Models;
using ElleVo.IODevice;

namespace ElleVo.IO.Trdi.ViewModels
{
    public abstract class TRdiDecodeStrategyViewModel : ViewModelBase
    {
        #region Fields
        private TRdiDecodeStrategy tRdiDecodeStrategy;
        private TimeSpan latency;
        private bool useMessageTime;
        private Angle mountingAngle;
        private Angle headingCorrection;
        private double scaleCorrection;
        #endregion

        /// <summary>
        /// Chooses the view model subclass by testing the concrete type in a fixed order; a null
        /// strategy matches no test and reaches the throw.
        /// </summary>
        public static TRdiDecodeStrategyViewModel Create(TRdiDecodeStrategy decodeStrategy)
        {
            if (decodeStrategy is Pd4DecodeStrategy)
            {
                return new Pd4DecodeStrategyViewModel(decodeStrategy as Pd4DecodeStrategy);
            }

            if (decodeStrategy is Pd3DecodeStrategy)
            {
                return new Pd3DecodeStrategyViewModel(decodeStrategy as Pd3DecodeStrategy);
            }

            if (decodeStrategy is Pd0DecodeStrategy)
            {
                return new Pd0DecodeStrategyViewModel(decodeStrategy as Pd0DecodeStrategy);
            }

            if (decodeStrategy is Pd5DecodeStrategy)
            {
                return new Pd5DecodeStrategyViewModel(decodeStrategy as Pd5DecodeStrategy);
            }

            if (decodeStrategy is AsciiEnsembleStrategy)
            {
                return new AsciiEnsembleDecodeStrategyViewModel(decodeStrategy as AsciiEnsembleStrategy);
            }

            // Any strategy type not tested above, or null, ends here, so each new decode strategy
            // type needs its own branch in this method.
            throw new ArgumentOutOfRangeException();
        }
        #region Constructors
        public TRdiDecodeStrategyViewModel(TRdiDecodeStrategy tRdiDecodeStrategy)
        {
            TRdiDecodeStrategy = tRdiDecodeStrategy;
        }
        #endregion

        #region Properties

        public TRdiDecodeStrategy TRdiDecodeStrategy
        {
            get => tRdiDecodeStrategy;
            // Assigning through the public setters rather than the fields means the latency is
            // clamped and every property raises a change notification, so a bound view refreshes
            // after construction or Revert.
            protected set
            {
                tRdiDecodeStrategy = value;
                Latency = tRdiDecodeStrategy.Latency;
                MountingAngle = tRdiDecodeStrategy.MountingAngle;
                HeadingCorrection = tRdiDecodeStrategy.HeadingCorrection;
                ScaleCorrection = tRdiDecodeStrategy.ScaleCorrection;
                UseMessageTime = tRdiDecodeStrategy.UseMessageTime;
            }
        }

        public TimeSpan Latency
        {
            get => latency;
            set
            {
                // The comparison uses the raw value and only then clamps: if the maximum were 10
                // s, setting 15 s stores 10 s, and a strategy loaded with 15 s shows 10 s, so
                // HasChanges reports a change straight away.
                if (value != latency)
                {
                    latency = MathHelpers.Clamp(value, Device.MinimumLatency, Device.MaximumLatency);
                    OnPropertyChanged(nameof(Latency));
                }
            }
        }

        public bool UseMessageTime
        {
            get => useMessageTime;
            set
            {
                // Unlike Latency, these setters notify even when the value is unchanged.
                useMessageTime = value;
                RaisePropertyChanged(nameof(UseMessageTime));
            }
        }

        public Angle MountingAngle
        {
            get => mountingAngle;
            set
            {
                mountingAngle = value;
                RaisePropertyChanged(nameof(MountingAngle));
            }
        }

        public Angle HeadingCorrection
        {
            get => headingCorrection;
            set
            {
                headingCorrection = value;
                RaisePropertyChanged(nameof(HeadingCorrection));
            }
        }

        public double ScaleCorrection
        {
            get => scaleCorrection;
            set
            {
                scaleCorrection = value;
                RaisePropertyChanged(nameof(ScaleCorrection));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Base validity check that accepts any values; subclasses may override it.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Every value that Save writes, latency included, is compared with the stored strategy.
        /// </summary>
        public bool HasChanges()
        {
            // Stops at the first differing value; the order of the checks does not affect the
            // result.
            if (tRdiDecodeStrategy.Latency != Latency)
            {
                return true;
            }

            if (tRdiDecodeStrategy.MountingAngle != MountingAngle)
            {
                return true;
            }

            if (tRdiDecodeStrategy.HeadingCorrection != HeadingCorrection)
            {
                return true;
            }

            if (tRdiDecodeStrategy.ScaleCorrection != ScaleCorrection)
            {
                return true;
            }

            if (tRdiDecodeStrategy.UseMessageTime != UseMessageTime)
            {
                return true;
            }

            return false;
        }

        public virtual void Save()
        {
            // Each value is written only when it differs from the strategy, so an unchanged
            // setting is never reassigned on the model.
            if (tRdiDecodeStrategy.Latency != Latency)
            {
                tRdiDecodeStrategy.Latency = Latency;
            }

            if (tRdiDecodeStrategy.MountingAngle != MountingAngle)
            {
                // The strategy receives a newly constructed Angle built from the edited value
                // rather than the property itself.
                tRdiDecodeStrategy.MountingAngle = new Angle(MountingAngle);
            }

            if (tRdiDecodeStrategy.HeadingCorrection != HeadingCorrection)
            {
                tRdiDecodeStrategy.HeadingCorrection = new Angle(HeadingCorrection);
            }

            if (tRdiDecodeStrategy.ScaleCorrection != ScaleCorrection)
            {
                tRdiDecodeStrategy.ScaleCorrection = scaleCorrection;
            }

            if (tRdiDecodeStrategy.UseMessageTime != UseMessageTime)
            {
                tRdiDecodeStrategy.UseMessageTime = UseMessageTime;
            }
        }

        public virtual void Revert()
        {
            // Re-running the setter with the same strategy discards edits by copying its stored
            // values back into every property.
            TRdiDecodeStrategy = tRdiDecodeStrategy;
        }
        #endregion
    }
}
