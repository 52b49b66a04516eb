using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.SimradEM3000Mru.ViewModels
{
    /// <summary>
    /// This is a base decode strategy view model.
    /// </summary>
    class EM3000MruDecodeStrategyViewModel : ViewModelBase, IHaveSigmaHeading, IHaveSigmaPitchRoll
    {
        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <param name="decodeStrategy">The decode strategy.</param>
        /// <returns>EM3000MruDecodeStrategyViewModel.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The decode strategy is not supported.</exception>
        public static EM3000MruDecodeStrategyViewModel Create(MruDecodeStrategy decodeStrategy)
        {
            // Only EM3000MruDecodeStrategy instances are supported; any other strategy, including
            // null, throws.
            if (decodeStrategy is EM3000MruDecodeStrategy)
                return new ConfigureEM3000MruDecodeViewModel(decodeStrategy as EM3000MruDecodeStrategy);
            else
                throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EM3000MruDecodeStrategyViewModel"/> class.
        /// </summary>
        /// <param name="mruDecodeStrategy">The mru decode strategy.</param>
        public EM3000MruDecodeStrategyViewModel(MruDecodeStrategy mruDecodeStrategy)
        {
            // The property setter is used here, not the field, so the editable values start out as
            // copies of the strategy's current settings.
            MruDecodeStrategy = mruDecodeStrategy;
        }
        private MruDecodeStrategy mruDecodeStrategy;
        /// <summary>
        /// Gets or sets the mru decode strategy.
        /// </summary>
        /// <value>The mru decode strategy.</value>
        public MruDecodeStrategy MruDecodeStrategy
        {
            get => mruDecodeStrategy;
            protected set
            {
                mruDecodeStrategy = value;
                // Copying every value from the strategy makes the edited fields match it again;
                // Revert depends on this to throw away unsaved edits.
                Latency = mruDecodeStrategy.Latency;
                SigmaHeading = mruDecodeStrategy.SigmaHeading;
                SigmaPitch = mruDecodeStrategy.SigmaPitch;
                SigmaRoll = mruDecodeStrategy.SigmaRoll;
                SigmaHeave = mruDecodeStrategy.SigmaHeave;
            }
        }
        TimeSpan latency;
        /// <summary>
        /// Gets or sets the latency.
        /// </summary>
        /// <value>The latency.</value>
        public TimeSpan Latency
        {
            get => latency;
            set
            {
                if (value != latency)
                {
                    // Out-of-range values are stored at the nearest device latency limit instead
                    // of being rejected. The change check runs before clamping, so a value that
                    // clamps back to the current latency still raises a notification.
                    latency = value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    OnPropertyChanged("Latency");
                }
            }
        }

        Angle sigmaHeading;
        /// <summary>
        /// Gets or sets the sigma heading.
        /// </summary>
        /// <value>The sigma heading.</value>
        public Angle SigmaHeading
        {
            get => sigmaHeading;
            set
            {
                // Normalizing before clamping brings an angle into its normal range first, and the
                // result is then held between 0 and 180 degrees. Unlike Latency, this setter
                // always raises a change notification, even when the value stays the same.
                sigmaHeading = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                RaisePropertyChanged("SigmaHeading");
            }
        }

        Angle sigmaPitch;
        /// <summary>
        /// Gets or sets the sigma pitch.
        /// </summary>
        /// <value>The sigma pitch.</value>
        public Angle SigmaPitch
        {
            get => sigmaPitch;
            set
            {
                sigmaPitch = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                RaisePropertyChanged("SigmaPitch");
            }
        }

        Angle sigmaRoll;
        /// <summary>
        /// Gets or sets the sigma roll.
        /// </summary>
        /// <value>The sigma roll.</value>
        public Angle SigmaRoll
        {
            get => sigmaRoll;
            set
            {
                sigmaRoll = value.Normalize().Clamp(Angle.FromDegrees(0), Angle.FromDegrees(180));
                RaisePropertyChanged("SigmaRoll");
            }
        }

        Length sigmaHeave;
        /// <summary>
        /// Gets or sets the sigma heave.
        /// </summary>
        /// <value>The sigma heave.</value>
        public Length SigmaHeave
        {
            get => sigmaHeave;
            set
            {
                // Heave sigma is kept between 0 and 1000 by Length.FromElevation, and nothing is
                // normalized because a length has no wraparound.
                sigmaHeave = value.Clamp(Length.FromElevation(0), Length.FromElevation(1000));
                RaisePropertyChanged("SigmaHeave");
            }
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public virtual bool IsValid() => true;

        /// <summary>
        /// Saves changes made to decode strategy. Only a base save is provided.
        /// </summary>
        public virtual void Save()
        {
            // Each field is written only when it differs, so a save with no edits leaves the
            // strategy's setters untouched.
            if (mruDecodeStrategy.Latency != Latency)
            {
                mruDecodeStrategy.Latency = Latency;
            }
            if (mruDecodeStrategy.SigmaHeading != SigmaHeading)
            {
                mruDecodeStrategy.SigmaHeading = SigmaHeading;
            }
            if (mruDecodeStrategy.SigmaPitch != SigmaPitch)
            {
                mruDecodeStrategy.SigmaPitch = SigmaPitch;
            }
            if (mruDecodeStrategy.SigmaRoll != SigmaRoll)
            {
                mruDecodeStrategy.SigmaRoll = SigmaRoll;
            }
            if (mruDecodeStrategy.SigmaHeave != SigmaHeave)
            {
                mruDecodeStrategy.SigmaHeave = SigmaHeave;
            }
        }
        /// <summary>
        /// Reverts any changes made to the decode strategy.
        /// </summary>
        public virtual void Revert() => MruDecodeStrategy = mruDecodeStrategy;
    }

}
