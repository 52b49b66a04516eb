/*
 * Base for KMALL decode strategies, matching the EM base except that Decode takes a
 * KmallPacketMemory instead of a byte array. It holds a stale-data monitor and restarts its timer
 * whenever ExpectedUpdateFrequency changes. IsStale is reported from that monitor. Latency and
 * ExpectedUpdateFrequency are saved as XML children under a Version 1.0 element.
 */
using System;
using System.Xml.Linq;
using ElleVo.IO.Kongsberg.Kmall.Protocol.Kmall;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Kongsberg.Kmall.Models
{
    public abstract class KmallStrategyBase : DataSentenceStrategy
    {
        protected KmallStrategyBase(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            StaleDataMonitor = new StaleMonitor();
            // The field starts at 0, so assigning 5.0 passes the change check and starts the
            // monitor timer.
            ExpectedUpdateFrequency = 5.0;
        }

        public TimeSpan Latency { get; internal set; }
        public StaleMonitor StaleDataMonitor { get; }

        private double expectedUpdateFrequency;
        public double ExpectedUpdateFrequency {
            get => expectedUpdateFrequency;
            set {
                // Only a different value restarts the timer; setting 5.0 while it is already 5.0
                // does nothing.
                if (value != expectedUpdateFrequency) {
                    expectedUpdateFrequency = value;
                    StaleDataMonitor.StartTimer(expectedUpdateFrequency);
                }
            }
        }

        public bool IsStale => StaleDataMonitor?.IsStale ?? false;

        public abstract bool Decode(TimeSpan systemTime, KmallPacketMemory data);
        
        /// <summary>
        /// Disposal stops the monitor; the base Dispose is not called here.
        /// </summary>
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
            // Absent elements cast to null and keep the current values; a present but malformed
            // value throws from the cast.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            ExpectedUpdateFrequency = (double?)element.Element("ExpectedUpdateFrequency") ?? ExpectedUpdateFrequency;
        }
    }
}
