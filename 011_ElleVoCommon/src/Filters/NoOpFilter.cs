/*
 * Pass-through filter: Filter returns each input unchanged and remembers it for LastValue, and
 * Reset does nothing. Period is only stored and written to or read from XML, so the element has
 * the same shape as the period-based filters.
 */
using System.Xml.Linq;

namespace ElleVo.Common.Filters
{

    /// <summary>
    /// NO Operation filter is a.... NO OP filter.
    /// </summary>
    public class NoOpFilter : IFilterStrategy
    {
        #region Private Variables
        private int period;
        private double lastValue;
        #endregion

        #region Constructor
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("FilterType", "NoOp"),
                new XAttribute("Period",this.Period));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // Unlike in the other strategies, Period is not raised to a minimum, so 0 or negative
            // values are kept as given. A missing attribute gives 10.
            this.Period = (int?)element.Attribute("Period") ?? 10;
        }
        #endregion

        #region IFilterStrategy Members

        public int Period 
        {
            get
            {
                return period;
            }
            set
            {
                period = value;
            }
        }

        public double Filter(double newValue)
        {
            lastValue = newValue;
            return newValue;
        }

        public double LastValue()
        {
            return lastValue;
        }

        public void Reset()
        {
            // Ignore.
        }

        public FilterStrategyType FilterType
        {
            get { return FilterStrategyType.NoOp; }
        }
        #endregion
    }
}
