/*
 * Shared base for EM decode strategies. It owns a stale-data monitor whose timer restarts whenever
 * ExpectedUpdateFrequency changes, and IsStale is read from that monitor. Latency and
 * ExpectedUpdateFrequency are saved as child elements of a Version 1.0 element and read back.
 * Subclasses supply Decode; EmDecodeStrategy pets the monitor after each good packet.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Kongsberg.Em.Models
{
    public abstract class EmStrategyBase : DataSentenceStrategy
    {
        protected EmStrategyBase(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            StaleDataMonitor = new StaleMonitor();
            // This starts the timer: the field begins at 0 and the setter only restarts it on a
            // change.
            ExpectedUpdateFrequency = 5.0;
        }

        public TimeSpan Latency { get; internal set; }
        public StaleMonitor StaleDataMonitor { get; }

        private double expectedUpdateFrequency;
        public double ExpectedUpdateFrequency {
            get => expectedUpdateFrequency;
            set {
                // Assigning the current value, for example 5.0 again, leaves the running timer
                // alone.
                if (value != expectedUpdateFrequency) {
                    expectedUpdateFrequency = value;
                    StaleDataMonitor.StartTimer(expectedUpdateFrequency);
                }
            }
        }

        public bool IsStale => StaleDataMonitor?.IsStale ?? false;

        public abstract bool Decode(TimeSpan systemTime, byte[] data);
        
        public override void Dispose()
        {
            StaleDataMonitor?.Dispose();
        }

        public override XElement ToXElement(XName name) {
            var nodeConfig = new XElement(name, new XAttribute("Version", "1.0"));
            nodeConfig.Add(new XElement("Latency", Latency));
            nodeConfig.Add(new XElement("ExpectedUpdateFrequency", ExpectedUpdateFrequency));

            return nodeConfig;
        }

        public override void FromXElement(XElement element) {
            if (element == null) { return; }
            // The nullable casts give null for an absent element, so missing values keep their
            // current settings; a malformed value makes the cast throw.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            ExpectedUpdateFrequency = (double?)element.Element("ExpectedUpdateFrequency") ?? ExpectedUpdateFrequency;
        }
    }
}
