/*
 * Simple moving average over the last Period samples. The samples are kept in a circular buffer
 * already divided by Period, so each step costs one addition and one subtraction. The first Period
 * outputs are the running mean of the samples seen so far.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Common.Filters
{
    public class SMAFilterStrategy : ElleVo.Common.Filters.IFilterStrategy
    {
        #region Private variables
        private int period;
        private int i;
        private double sma;
        private double[] buffer;

        #endregion

        #region Constructor

        public SMAFilterStrategy(int period)
        {
            this.Period = period;
            this.Reset();
        }

        #endregion

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("FilterType", "SMA"),
                new XAttribute("Period", this.Period));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            this.Period = (int?)element.Attribute("Period") ?? 10;
        }

        #region Public Properties
        public int Period
        {
            get
            {
                return period;
            }
            set
            {
                period = System.Math.Max(1, value);
                // The buffer is reallocated when Period changes so the modulo index stays within
                // bounds. Reset does not clear the buffer, because warm-up overwrites every slot
                // before any slot is read back.
                buffer = new double[period];
                Reset();
            }
        }
        #endregion

        #region Public Methods
        public double Filter(double newValue)
        {
            double filterValue = (newValue / this.period);
            // This is the slot of the oldest sample; once warm-up is done, it holds the value that
            // is leaving the window.
            int index = i % period;

            if (i < this.period)
            {
                sma = ((sma * i) + newValue) / (i + 1.0);
            }
            else
            {
                // Removes the share of the sample from Period steps ago and adds the share of the
                // new one. Example: with Period 2, inputs 2,4,6 give 2, 3, and then 3 + 3 − 1 = 5.
                sma = sma + filterValue - buffer[index];
            }

            buffer[index] = filterValue;
            i += 1;

            return sma;
        }

        public double LastValue()
        {
            return this.sma;
        }

        public void Reset()
        {
            this.i = 0;
            this.sma = 0.0;
        }
        #endregion

        #region IFilterStrategy Members

        public FilterStrategyType FilterType
        {
            get 
            { 
                return FilterStrategyType.SMA; 
            }
        }
        #endregion
    }
}
