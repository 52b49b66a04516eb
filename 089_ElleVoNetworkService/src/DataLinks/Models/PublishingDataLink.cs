/*
 * Adds a configurable update interval to a self-updating link and saves it as an UpdateInterval
 * XML element. The interval is kept between MinimumUpdateInterval and MaximumUpdateInterval unless
 * it is Constants.Never. Each change of the interval calls OnUpdateIntervalChanged and then raises
 * ConfigChanged.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using System;
using System.Timers;
using System.Xml.Linq;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public abstract class PublishingDataLink : MasterDataLink
    {
        protected PublishingDataLink(IJobRunner jobRunner)
            : base(jobRunner)
        {
            updateInterval = TimeSpan.FromSeconds(2.5); // initial default
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // Constants.Never is left out of the XML, and when loading, a missing element keeps
            // the current interval.
            if (UpdateInterval != Constants.Never)
                element.Add(
                    new XElement("UpdateInterval", UpdateInterval));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;
            base.FromXElement(element);

            // Goes through the setter, so a loaded value is clamped and triggers the change hooks;
            // the base applies IsEnabled first.
            UpdateInterval = (TimeSpan?)element.Element("UpdateInterval") ?? UpdateInterval;
        }

        public virtual TimeSpan MinimumUpdateInterval
        {
            get { return TimeSpan.FromSeconds(1); }
        }
        public virtual TimeSpan MaximumUpdateInterval
        {
            get { return TimeSpan.FromHours(1); }
        }

        protected TimeSpan updateInterval;
        public TimeSpan UpdateInterval
        {
            get { return updateInterval; }
            set
            {
                if (value == updateInterval)
                    return;
                // With the default bounds, 0.2 s is stored as 1 s, 2 h as 1 h, and 30 s unchanged.
                if (value == Constants.Never)
                {
                    updateInterval = Constants.Never; // auto updates are disabled
                }
                else
                {
                    // Clamp value
                    updateInterval = MathHelpers.Clamp(value, MinimumUpdateInterval, MaximumUpdateInterval);

                }
                // Trigger event
                OnUpdateIntervalChanged();
                NotifyConfigChanged();
            }
        }

        protected virtual void OnUpdateIntervalChanged()
        {
        }

        public override void UpdateNow()
        {
            lastUpdateTime = null;
        }
    }
}
