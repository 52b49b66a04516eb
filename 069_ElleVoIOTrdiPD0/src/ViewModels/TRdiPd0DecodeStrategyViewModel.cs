/*
 * Base editor view model for a decode strategy that holds an editable copy of the strategy's
 * Latency. The constructor and Revert load Latency from the strategy through the
 * TRdiDecodeStrategy setter. Edits stay local and clamped, and Save writes them back only when
 * they differ.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.IO.TrdiPd0.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO.ViewModels;


namespace ElleVo.IO.TrdiPd0.ViewModels
{
    public abstract class TRdiPd0DecodeStrategyViewModel : ViewModelBase
    {
        private TRdiPd0DecodeStrategy tRdiDecodeStrategy;
        private TimeSpan latency;
        
        public static TRdiPd0DecodeStrategyViewModel Create(TRdiPd0DecodeStrategy decodeStrategy)
        {
            // Any other type, including null, throws ArgumentOutOfRangeException.
            if (decodeStrategy is Pd0DecodeStrategy)
            {
                return new Pd0DecodeStrategyViewModel(decodeStrategy as Pd0DecodeStrategy);
            }
            throw new ArgumentOutOfRangeException();
        }

        public TRdiPd0DecodeStrategyViewModel(TRdiPd0DecodeStrategy tRdiDecodeStrategy)
        {
            TRdiDecodeStrategy = tRdiDecodeStrategy;
        }

        public TRdiPd0DecodeStrategy TRdiDecodeStrategy
        {
            get { return tRdiDecodeStrategy; }
            protected set
            {
                tRdiDecodeStrategy = value;
                // Reassigning the strategy, even the same one, reloads Latency from it, which
                // Revert relies on to drop unsaved edits.
                Latency = tRdiDecodeStrategy.Latency;
            }
        }

        public TimeSpan Latency
        {
            get { return latency; }
            set
            {
                if (value != latency)
                {
                    // The change check uses the unclamped value, then stores the value clamped to
                    // the Device latency limits.
                    latency = MathHelpers.Clamp(value, Device.MinimumLatency, Device.MaximumLatency);
                    OnPropertyChanged(nameof(Latency));
                }
            }
        }
        
        public virtual bool IsValid()
        {
            return true;
        }

        public virtual void Save()
        {
            if (tRdiDecodeStrategy.Latency != Latency)
            {
                tRdiDecodeStrategy.Latency = Latency;
            }

        }

        public virtual void Revert()
        {
            TRdiDecodeStrategy = tRdiDecodeStrategy;
        }
    }
}
