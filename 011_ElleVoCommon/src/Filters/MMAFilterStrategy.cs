/*
 * Modified moving average filter that returns the arithmetic mean of the first Period samples as a
 * warm-up. After that, each sample moves the average by 1/Period of the difference. Changing
 * Period recomputes the smoothing factor and restarts the warm-up, and the period is stored in XML
 * attributes.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Common.Filters
{
    public class MMAFilterStrategy : IFilterStrategy
    {
        #region Private Fields
        private int period;
        private int i;
        private double mma;
        private double alpha;
        #endregion

        #region Public Constructors

        public MMAFilterStrategy(int period)
        {
            Period = period;
            Reset();
        }
        #endregion

        #region Public Properties

        public int Period
        {
            get
            {
                return period;
            }
            set
            {
                // Zero not allowed. 
                period = System.Math.Max(1, value);
                // Example: Period 4 gives alpha 0.25, so after warm-up an average of 8 and an
                // input of 12 give 9.
                alpha = 1.0 / period;
               
                // Reset the values when the number of elements is changed;
                Reset();
            }
        }
        #endregion

        #region Public Methods

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                                new XAttribute("FilterType", "MMA"),
                                new XAttribute("Period",Period));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            
            // A missing Period attribute defaults to 10, and the setter raises values below 1 to
            // 1.
            Period = (int?)element.Attribute("Period") ?? 10;

        }

        public double Filter(double newValue)
        {
            // The counter stops at period once warm-up ends, so it never grows on long input
            // streams.
            if (i < period)
            {
                // Seeding with the mean avoids the start-up bias that a recursive update starting
                // from 0 would have.
                mma = (mma * i + newValue) / (i + 1);
                i += 1;
            }
            else
            {
                mma = mma + alpha * (newValue - mma);
            }

            return mma;
        }

        public double LastValue()
        {
            return mma;
        }

        public void Reset()
        {
            // Reset clears only the running state; period and alpha keep their values.
            i = 0;
            mma = 0.0;
        }
        #endregion

        #region IFilterStrategy Members

        public FilterStrategyType FilterType
        {
            get 
            { 
                return FilterStrategyType.MMA; 
            }
        }
        #endregion
    }
}
