/*
 * Exponential moving average filter that returns the plain arithmetic mean for the first Period
 * samples and then switches to exponential smoothing with alpha = 2/(1+Period). It saves its
 * period to XML attributes and reads it back from them.
 */
using System.Xml.Linq;

namespace ElleVo.Common.Filters
{
    public class EMAFilterStrategy : IFilterStrategy
    {
        #region Private Fields
        private int period;
        private int i;
        private double ema;
        private double alpha;
        #endregion

        #region Constructor

        public EMAFilterStrategy(int period)
        {
            this.Period = period;
            this.Reset();
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("FilterType", "EMA"),
                new XAttribute("Period",this.Period));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // A missing Period attribute falls back to 10, and the setter raises any value below 1
            // to 1.
            this.Period = (int?)element.Attribute("Period") ?? 10;
            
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
                period = System.Math.Max(1, value);
                // Example: Period 9 gives alpha 0.2, while Period 1 gives alpha 1, so after the
                // first sample the output simply follows the input.
                alpha = 2.0 / (1.0 + period);
                // Changing the period restarts the warm-up and drops the current average.
                this.Reset();
            }
        }
        #endregion

        #region Public Methods
        public double Filter(double newValue)
        {

            if (i < period)
            {
                // During warm-up this is a running mean (inputs 4 then 6 give 4 then 5), so the
                // start value of zero does not bias the result.
                ema = (ema * i + newValue)  / (i + 1); 
                i += 1;
            }
            else
            {
                ema = ema + alpha * (newValue - ema);
            }
        return ema;
}

public double LastValue()
{
    return ema;
}

public void Reset()
{
    i = 0;
    ema = 0.0;
}

public FilterStrategyType FilterType
{
    get
    {
        return FilterStrategyType.EMA;
    }
}
#endregion
}
}
