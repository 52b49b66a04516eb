/*
 * Turns angular velocity observations into body-frame angular acceleration by differencing each
 * accepted sample against the last accepted one and smoothing each axis with its own filter. The
 * three filters are always created with the same type and parameter, so the X filter stands for
 * all of them when saving or reporting the type. UpdateFilter, called directly or from
 * FromXElement, replaces all three filters and raises ConfigChanged. The previous accepted
 * observation is the state carried between calls to Add.
 */
using System;
using ElleVo.Common.Filters;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.RemoteMotion.Models
{
    class AngularAccelerationFromFilteredVelocityCalculation : IAngularAccelerationFromVelocityCalculation
    {
        /// <summary>
        /// One filter per axis so each axis keeps its own smoothing history.
        /// </summary>
        IFilterStrategy xFilter;
        IFilterStrategy yFilter;
        IFilterStrategy zFilter;

        /// <summary>
        /// A sample must come more than this long after the last accepted one to produce a result.
        /// </summary>
        static TimeSpan MinimumInterval = TimeSpan.FromMilliseconds(40);

        AngularVelocityObservation previousAngularVelocityObservation;

        public AngularAccelerationFromFilteredVelocityCalculation()
        {
            // Default before any configuration: exponential moving average with period 10 on every
            // axis.
            xFilter = new EMAFilterStrategy(10);
            yFilter = new EMAFilterStrategy(10);
            zFilter = new EMAFilterStrategy(10);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, GetFilterStrategy().ToXElement("Filter"));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the current filters unchanged.
            if (element == null)
            {
                return;
            }
            // If the factory returns null, UpdateFilter finds no matching type and throws
            // ArgumentException.
            var filterStrategy = FilterStrategyFactory.Create(element.Element("Filter"));
            UpdateFilter(filterStrategy);
        }

        public event EventHandler ConfigChanged;
        void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public FilterStrategyType GetFilterStrategyType()
        {
            var filterStrategy = GetFilterStrategy();
            if (filterStrategy is EMAFilterStrategy)
            {
                return FilterStrategyType.EMA;
            }
            if (filterStrategy is MMAFilterStrategy)
            {
                return FilterStrategyType.MMA;
            }
            if (filterStrategy is SMAFilterStrategy)
            {
                return FilterStrategyType.SMA;
            }
            // Anything that is not EMA, MMA or SMA is reported as FM.
            return FilterStrategyType.FM;
        }

        public IFilterStrategy GetFilterStrategy()
        {
            return xFilter;
        }

        /// <summary>
        /// Only the period or gain is taken from the argument; each axis gets a new instance, so
        /// earlier smoothing state is dropped, while the stored previous observation is kept.
        /// </summary>
        public void UpdateFilter(IFilterStrategy filterStrategy)
        {
            if (filterStrategy is EMAFilterStrategy)
            {
                var newFilter = filterStrategy as EMAFilterStrategy;
                xFilter = new EMAFilterStrategy(newFilter.Period);
                yFilter = new EMAFilterStrategy(newFilter.Period);
                zFilter = new EMAFilterStrategy(newFilter.Period);
            }
            else if (filterStrategy is MMAFilterStrategy)
            {
                var newFilter = filterStrategy as MMAFilterStrategy;
                xFilter = new MMAFilterStrategy(newFilter.Period);
                yFilter = new MMAFilterStrategy(newFilter.Period);
                zFilter = new MMAFilterStrategy(newFilter.Period);
            }
            else if (filterStrategy is SMAFilterStrategy)
            {
                var newFilter = filterStrategy as SMAFilterStrategy;
                xFilter = new SMAFilterStrategy(newFilter.Period);
                yFilter = new SMAFilterStrategy(newFilter.Period);
                zFilter = new SMAFilterStrategy(newFilter.Period);
            }
            else if (filterStrategy is FMFilterStrategy)
            {
                var newFilter = filterStrategy as FMFilterStrategy;
                xFilter = new FMFilterStrategy(newFilter.Gain);
                yFilter = new FMFilterStrategy(newFilter.Gain);
                zFilter = new FMFilterStrategy(newFilter.Gain);
            }
            else
            {
                throw new ArgumentException();
            }
            NotifyConfigChanged();
        }

        /// <summary>
        /// The first call only stores the sample and returns null. A later sample is used only if
        /// strictly more than 40 ms after the stored one; otherwise null is returned and the stored
        /// sample stays, so the next difference spans the skipped ones. Example: stored at 0 ms,
        /// one at 30 ms skipped, then at 50 ms the X rate rises from 0.1 to 0.2 rad/s, giving 0.1 /
        /// 0.05 s = 2 rad/s² before the X filter.
        /// </summary>
        public AngularAccelerationObservation Add(AngularVelocityObservation observation)
        {
            AngularAccelerationObservation angularAccelerationObservation = null;

            if (previousAngularVelocityObservation == null)
            {
                previousAngularVelocityObservation = observation;
            }
            else if (observation.SystemTime > previousAngularVelocityObservation.SystemTime + MinimumInterval)
            {
                var aa3d = ((observation.AngularVelocity3D - previousAngularVelocityObservation.AngularVelocity3D) /
                    (observation.SystemTime - previousAngularVelocityObservation.SystemTime));
                angularAccelerationObservation = new AngularAccelerationObservation(observation.SystemTime, ReferenceFrame.Body,
                    AngularAcceleration.FromRadiansPerSecond2(xFilter.Filter(aa3d.X.RadiansPerSecond2)),
                    AngularAcceleration.FromRadiansPerSecond2(yFilter.Filter(aa3d.Y.RadiansPerSecond2)),
                    AngularAcceleration.FromRadiansPerSecond2(zFilter.Filter(aa3d.Z.RadiansPerSecond2)));
                previousAngularVelocityObservation = observation;
            }
            return angularAccelerationObservation;
        }

    }
}
