/*
 * Holds editable copies of a decode strategy's latency, sentence-time and IEC-time settings for
 * the configuration dialog. The copies are loaded when NortekNmeaDecodeStrategy is set, and they
 * change through the bound properties without touching the strategy. Only Save writes them back,
 * and Revert reloads them from the strategy and raises a change notification for all properties.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

using System;
using ElleVo.Common.Time;
using ElleVo.IODevice;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    public class NortekNmeaDecodeStrategyViewModel : ViewModelBase
    {
        NortekNmeaV1DecodeStrategy nortekNmeaDecodeStrategy;

        bool useIec;
        bool useSentenceTime;

        TimeSpan latency;

        public NortekNmeaDecodeStrategyViewModel(NortekNmeaV1DecodeStrategy nortekNmeaDecodeStrategy)
        {
            NortekNmeaDecodeStrategy = nortekNmeaDecodeStrategy;
        }

        public NortekNmeaV1DecodeStrategy NortekNmeaDecodeStrategy
        {
            get => nortekNmeaDecodeStrategy;
            protected set
            {
                nortekNmeaDecodeStrategy = value;
                // Taking the snapshot here is what lets Revert discard edits by reassigning the
                // same strategy.
                useSentenceTime = nortekNmeaDecodeStrategy.UseSentenceTime;
                useIec = nortekNmeaDecodeStrategy.UseIecTime;
                latency = nortekNmeaDecodeStrategy.Latency;
            }
        }

        public bool UseIEcTime
        {
            get => useIec;
            set
            {
                useIec = value;
                RaisePropertyChanged("UseIEcTime");
            }
        }

        public bool UseSentenceTime
        {
            get => useSentenceTime;
            set
            {
                if (value != useSentenceTime)
                {
                    useSentenceTime = value;
                    OnPropertyChanged("UseSentenceTime");
                    // UseSentenceTimeNot is derived from this flag, so its binding is refreshed as
                    // well.
                    OnPropertyChanged("UseSentenceTimeNot");
                    OnPropertyChanged("Latency");
                }
            }
        }

        public bool UseSentenceTimeNot
        {
            get => !UseSentenceTime;
        }

        public string Latency
        {
            get => latency.ToAgeSecondsString(3);
            set
            {
                // A null parse result leaves latency unchanged.
                var result = value.ParseStringToTimeSpan();
                if (result != null && result != latency)
                {
                    // The comparison above is made before clamping, so a value outside
                    // Device.MinimumLatency to Device.MaximumLatency is stored as the nearest
                    // limit.
                    latency = result.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    OnPropertyChanged("Latency");
                }
            }
        }

        public virtual bool IsValid()
        {
            return true;
        }

        public virtual void Save()
        {
            // Each setting is written only when it differs, so unchanged values never reach the
            // strategy's setters.
            if (nortekNmeaDecodeStrategy.Latency != latency)
            {
                nortekNmeaDecodeStrategy.Latency = latency;
            }
            
            if (nortekNmeaDecodeStrategy.UseSentenceTime != useSentenceTime)
            {
                nortekNmeaDecodeStrategy.UseSentenceTime = useSentenceTime;
            }

            if (nortekNmeaDecodeStrategy.UseIecTime != useIec)
            {
                nortekNmeaDecodeStrategy.UseIecTime = useIec;
            }
        }

        public virtual void Revert()
        {
            NortekNmeaDecodeStrategy = nortekNmeaDecodeStrategy;
            // An empty property name tells bindings that every property may have changed.
            RaisePropertyChanged("");
        }
    }
}
