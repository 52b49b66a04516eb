/*
 * First-order smoothing filter in which each output moves a fraction (1 − Gain) of the way toward
 * the new input. The first sample after a reset is passed through unchanged. Gain is saved as an
 * XML attribute, and setting it restarts the filter. Period is stored but never read by the
 * filtering.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.Common.Filters
{
    public class FMFilterStrategy : IFilterStrategy
    {
        #region Private variables
        private double gain;
        private bool reset = false;
        private double lastValue;
        #endregion

        #region Constructor

        public FMFilterStrategy(double gain = 0.1)
        {
            this.Gain = gain;
            this.Reset();
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("FilterType", "FM"),
                new XAttribute("Gain", this.Gain));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // A missing Gain attribute falls back to 0.1, which is also the constructor default.
            this.Gain = (double?)element.Attribute("Gain") ?? 0.1;           
        }
        #endregion

        #region Properties
        /// <summary>
        /// Strategy does not use period
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Gain ranges from 0 (no filter) to 1 (single pole filter - max filtering)
        /// </summary>
        public double Gain 
        {
            get
            {
                return gain; 
            }
            set
            {
                // Gain is passed through MathHelpers.Clamp with bounds 0 and 0.95, and the filter
                // is then restarted.
                gain = MathHelpers.Clamp(value, 0.0, 0.95);
                Reset();
            }
        }
        #endregion

        #region Public Methods
        public double Filter(double newValue)
        {
            if (reset)
            {
                // The first sample seeds the state, so the output does not ramp up from a stale or
                // zero value.
                lastValue = newValue; 
                reset = false;
            }
            else
            {
                // Example: with Gain 0.1, a last value of 10 and a new input of 20, the output is
                // 10 + 0.9×10 = 19. With Gain 0 the input is returned unchanged.
                lastValue = lastValue + (1 - gain) * (newValue - lastValue);
            }

            return lastValue;
        }

        public double LastValue()
        {
            return lastValue;
        }

        public void Reset()
        {
            // Reset only sets a flag, so LastValue still returns the old value until the next
            // Filter call reseeds it.
            reset = true;
        }
        #endregion

        #region Public Properties
        public FilterStrategyType FilterType
        {
            get
            {
                return FilterStrategyType.FM;
            }
        }
        #endregion
    }
}
