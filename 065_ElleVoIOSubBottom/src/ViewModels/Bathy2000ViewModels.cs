using System;
using ElleVo.Common.Units;
using ElleVo.IO.SubBottom.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;

namespace ElleVo.IO.SubBottom.ViewModels
{
    public class Bathy2000DecodeStrategyViewModel : DecodeStrategyViewModel
    {
        private Bathy2000DecodeStrategy bathy2000DecodeStrategy;
        
        public Bathy2000DecodeStrategyViewModel(Bathy2000DecodeStrategy decodeStrategy) : base(decodeStrategy)
        {
            Bathy2000DecodeStrategy = decodeStrategy;
        }

        public Bathy2000DecodeStrategy Bathy2000DecodeStrategy
        {
            get { return bathy2000DecodeStrategy; }
            protected set
            {
                bathy2000DecodeStrategy = value;
                RaisePropertyChanged("Bathy2000DecodeStrategy");
            }
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void Save()
        {
            base.Save();
        }

        public override void Revert()
        {
            base.Revert();
            // Reassigning the same strategy reloads latency and message time from it and raises a
            // change notification.
            Bathy2000DecodeStrategy = bathy2000DecodeStrategy;
        }
    }

    /// <summary>
    /// A base class for view models to wrap a <see cref="DecodeStrategy"/> object.
    /// The view model is used to manage the configurable parameters of a driver's decode strategy.
    /// </summary>
    public abstract class DecodeStrategyViewModel : ViewModelBase
    {
        private DecodeStrategy decodeStrategy;

        /// <summary>
        /// Factory method.
        /// </summary>
        public static DecodeStrategyViewModel Create(DecodeStrategy decodeStrategy)
        {
            if (decodeStrategy is Bathy2000DecodeStrategy)
                return new Bathy2000DecodeStrategyViewModel(decodeStrategy as Bathy2000DecodeStrategy);
            
            // Only Bathy2000 strategies have a view model; any other type, or null, throws.
            throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Construct the DecodeStrategyViewModel
        /// </summary>
        public DecodeStrategyViewModel(DecodeStrategy decodeStrategy)
        {
            DecodeStrategy = decodeStrategy;
        }
        
        /// <summary>
        /// Gets or sets the decode strategy associated with this view model.
        /// </summary>
        public DecodeStrategy DecodeStrategy
        {
            get { return decodeStrategy; }
            protected set
            {
                decodeStrategy = value;
                // Editable copies are taken from the strategy, so edits stay local until Save and
                // Revert can reload them.
                Latency = decodeStrategy.Latency;
                UseMessageTime = decodeStrategy.UseMessageTime;
            }
        }
        
        private TimeSpan latency;
        /// <summary>
        /// Gets the decode driver's latency adjustment.
        /// A positive value means the delay time from observation to when it is received.       
        /// A negative value means the lead time from when the observation is received to when it occurs.
        /// </summary>
        public TimeSpan Latency
        {
            get { return latency; }
            set
            {
                // The value is compared before clamping, so a value outside the limits is stored
                // clamped. For example, a value above Device.MaximumLatency becomes that maximum.
                if (value != latency)
                {
                    latency = value.Clamp<TimeSpan>(Device.MinimumLatency, Device.MaximumLatency);
                    OnPropertyChanged("Latency");
                }
            }
        }

        private bool useMessageTime;
        public bool UseMessageTime
        {
            get { return useMessageTime; }
            set
            {
                useMessageTime = value;
                RaisePropertyChanged("UseMessageTime");
            }
        }
       
       /// <summary>
       /// Validate the configuration
       /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }
        public bool HasChanges()
        {
            // Compares the working copies against the wrapped strategy; a sentence-type change is
            // tracked separately by the caller.
            if (decodeStrategy.UseMessageTime != UseMessageTime) return true;

            if (decodeStrategy.Latency != Latency) return true;
            return false;
        }

        public virtual void Save()
        {
            if (decodeStrategy.Latency != Latency)
            {
                decodeStrategy.Latency = Latency;
            }

            if (decodeStrategy.UseMessageTime != UseMessageTime)
            {
                decodeStrategy.UseMessageTime = UseMessageTime;
            }
        }

        public virtual void Revert()
        {
            // Reloads the working copies from the unchanged strategy, discarding edits.
            DecodeStrategy = decodeStrategy;
        }
    }
}
