/*
 * Builds filter strategies either from a strategy type with an optional period or from an XML
 * element that carries a FilterType attribute. It also reads and writes the period of the SMA, MMA
 * and EMA strategies through an IFilterStrategy reference. When building from XML, it first
 * creates a default instance and then lets that instance load its own settings through
 * FromXElement.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Common.Filters
{
    public static class FilterStrategyFactory
    {
        public static IFilterStrategy Create(FilterStrategyType type, int? period = null)
        {
            // Only a period that is actually supplied is checked; null means the default of 10 is
            // used. FM and NoOp ignore the period.
            if (period != null && period < 1)
                throw new ArgumentException("Period must be > 0");

            switch(type)
            {
                case FilterStrategyType.EMA:
                    return new EMAFilterStrategy(period ?? 10);
                case FilterStrategyType.MMA:
                    return new MMAFilterStrategy(period ?? 10);
                case FilterStrategyType.SMA:
                    return new SMAFilterStrategy(period ?? 10);
                case FilterStrategyType.FM:
                    return new FMFilterStrategy();
                case FilterStrategyType.NoOp:
                    return new NoOpFilter();
                default:
                    // Any other enum value, such as an undefined integer cast to the enum, is
                    // rejected.
                    throw new ArgumentException();
            }

        }

        public static IFilterStrategy Create(XElement element)
        {
            // The element itself must not be null, because Attribute is called on it directly. A
            // missing attribute casts to a null string, which reaches the default case.
            var strategy = element.Attribute("FilterType");
            IFilterStrategy filter = null;

            switch((string)strategy)
            {
                case "EMA":
                    filter = new EMAFilterStrategy(10);
                    break;
                case "MMA":
                    filter = new MMAFilterStrategy(10);
                    break;
                case "SMA":
                    filter = new SMAFilterStrategy(10);
                    break;
                case "NoOp":
                    filter = new NoOpFilter();
                    break;
                // An unrecognized or absent FilterType falls through to FM, so this overload never
                // returns null.
                case "FM":
                default:
                    filter = new FMFilterStrategy();
                    break;

            }

            // Applies the element's Period or Gain, replacing the default of 10 or 0.1 chosen
            // above.
            filter.FromXElement(element);
            return filter;
        }

        public static int? GetFilterPeriod(IFilterStrategy value)
        {
            if (value is SMAFilterStrategy sma)
                return sma.Period;

            if (value is MMAFilterStrategy mma)
                return mma.Period;

            if (value is EMAFilterStrategy ema)
                return ema.Period;

            // FM and NoOp also have a Period property, but null is returned for them because it
            // has no effect on their filtering.
            return null;
        }

        public static void SetFilterPeriod(IFilterStrategy value, int period)
        {
            if (value is SMAFilterStrategy sma)
            {
                sma.Period = period;
                return;
            }

            if (value is MMAFilterStrategy mma)
            { 
                mma.Period = period;
                return;
            }

            // Any other strategy type is left untouched. The setters raise the period to at least
            // 1 and restart the filter.
            if (value is EMAFilterStrategy ema)
                ema.Period = period;
        }
    }
   
}
