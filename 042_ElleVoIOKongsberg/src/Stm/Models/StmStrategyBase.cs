/*
 * Base for STM decode strategies. It owns a stale-data monitor whose timer follows
 * ExpectedUpdateFrequency, holds a latency, and saves both settings to XML. On load, it keeps
 * current values for any elements that are absent.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Kongsberg.Stm.Models
{
    public abstract class StmStrategyBase : DataSentenceStrategy, IAsciiSplitDecodeDataSentence
    {
        private double expectedUpdateFrequency;

        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);

        protected StmStrategyBase(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            // The monitor must exist before ExpectedUpdateFrequency is set, because that setter
            // starts its timer.
            StaleDataMonitor = new StaleMonitor();
            // The backing field starts at 0, so this counts as a change and starts the timer with
            // 5.
            ExpectedUpdateFrequency = 5;
        }

        #region Serialization

        public override XElement ToXElement(XName name)
        {
            var xml = new XElement(name, new XAttribute("Version", "1.0"));
            xml.Add(new XElement("Latency", Latency));
            xml.Add(new XElement("ExpectedUpdateFrequency", ExpectedUpdateFrequency));

            return xml;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null) return;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            ExpectedUpdateFrequency = (double?)element.Element("ExpectedUpdateFrequency") ?? ExpectedUpdateFrequency;
        }

        #endregion

        public TimeSpan Latency { get; internal set; }
        public StaleMonitor StaleDataMonitor { get; }
        public double ExpectedUpdateFrequency
        {
            get => expectedUpdateFrequency;
            set
            {
                // Setting the current value again does not restart the timer.
                if (value != expectedUpdateFrequency)
                {
                    expectedUpdateFrequency = value;
                    StaleDataMonitor.StartTimer(expectedUpdateFrequency);
                }
            }
        }

        /// <summary>
        /// Reports not stale when there is no monitor.
        /// </summary>
        public bool IsStale => StaleDataMonitor?.IsStale ?? false;

        /// <summary>
        /// Only the monitor is disposed here.
        /// </summary>
        public override void Dispose()
        {
            StaleDataMonitor?.Dispose();
        }
    }
}
