/*
 * Base for NMEA decoding strategies. Subclasses say which split sentences they match and how to
 * decode them. This base holds the shared latency, the stale-data monitor with its expected update
 * rate, XML settings and the stale-data alarm. The monitor is created in the constructor and its
 * timer restarts whenever the expected frequency changes. After Dispose the monitor is null and
 * IsStale reports false. TimeStampedNmeaStrategy adds a saved flag for taking latency from
 * sentence time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    public abstract class NmeaStrategy : DataSentenceStrategy, IAsciiSplitDecodeDataSentence, INmeaStrategy
    {
        private double expectedUpdateFrequency = 0.0;

        public abstract bool IsMatch(string[] fields);
        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);

        protected NmeaStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            StaleDataMonitor = new StaleMonitor();
            // Setting 1 differs from the 0.0 field default, so the setter starts the monitor's
            // timer.
            ExpectedUpdateFrequency = 1;
        }

        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));
            element.Add(new XElement("Latency", Latency));
            element.Add(new XElement("ExpectedUpdateFrequency", ExpectedUpdateFrequency));
            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            Latency = (TimeSpan?)xElement.Element("Latency") ?? Latency;
            // Unlike Latency, a missing ExpectedUpdateFrequency element resets the rate to 1
            // rather than keeping the current one.
            ExpectedUpdateFrequency = xElement.GetElementValue("ExpectedUpdateFrequency", 1.0);
        }

        /// <summary>
        /// Only code in this assembly can set the latency; the decoders shown copy it onto each
        /// sentence.
        /// </summary>
        public TimeSpan Latency { get; internal set; } = TimeSpan.Zero;
        public StaleMonitor StaleDataMonitor { get; set; }

        public double ExpectedUpdateFrequency
        {
            get => expectedUpdateFrequency;
            set
            {
                // Assigning the current value does not restart the timer.
                if (value != expectedUpdateFrequency)
                {
                    expectedUpdateFrequency = value;
                    StaleDataMonitor.StartTimer(expectedUpdateFrequency);
                }
            }
        }

        public bool IsStale
        {
            get
            {
                if (StaleDataMonitor == null)
                    return false;
                return StaleDataMonitor.IsStale;
            }
        }

        public override void Dispose()
        {
            if (StaleDataMonitor != null)
            {
                StaleDataMonitor.Dispose();
                StaleDataMonitor = null;
            }
        }

        public void AddAlarms(ICommonAlarmService service)
        {
            if (service == null)
                return;

            // Without a data source no alarms are added, since every alarm is keyed by the data
            // source id.
            if (DataSource == null)
                return;

            var list = GetAlarmConfigs();
            foreach (var config in list)
            {
                service.AddEmbedded(config);
            }
        }

        public void RemoveAlarms(ICommonAlarmService service)
        {
            if (service == null)
                return;

            var list = GetAlarmConfigs();
            foreach (var config in list)
            {
                service.RemoveEmbedded(config.Id);
            }

            // Also removes any alarm registered under the data source id itself, beyond the
            // per-config ids.
            service.RemoveEmbedded(DataSource.Id);
        }

        protected virtual List<EmbeddedAlarmConfig> GetAlarmConfigs()
        {
            // One Error-level Stale Data alarm, named Timeout under the data source id, which is
            // raised while the stale monitor reports stale; subclasses may override this to add
            // more.
            var list = new List<EmbeddedAlarmConfig>
            {
                new EmbeddedAlarmConfig(
                    UniqueName.CreateForNamespace(DataSource.Id, "Timeout"),
                    () => StaleDataMonitor.IsStale,
                    new EmbeddedAlarmResult(AlarmLevel.Error, "Stale Data"),
                    DataSource.Id)
            };
            return list;
        }
    }


    public abstract class TimeStampedNmeaStrategy : NmeaStrategy
    {
        protected TimeStampedNmeaStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("UseSentenceTime", UseSentenceTime));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            base.FromXElement(element);

            // A missing UseSentenceTime element keeps the current setting.
            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? UseSentenceTime;
        }

        public bool UseSentenceTime { get; set; }
    }
}
