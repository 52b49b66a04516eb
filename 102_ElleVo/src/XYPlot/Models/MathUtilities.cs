using System;
using System.Collections.Generic;
using System.Linq;

namespace XYPlot.Models
{
    public class MathUtilities
    {
        #region Public Methods

        /// <summary>
        /// This is the sample standard deviation, dividing by n - 1. It returns 0 when there are
        /// fewer than two values. For {1, 3} the mean is 2 and the result is sqrt(2 / 1) ≈ 1.414.
        /// The sequence is enumerated several times.
        /// </summary>
        public static double CalculateStdDev(IEnumerable<float> values)
        {
            double ret = 0;
            if (values.Count() > 1)
            {
                //Compute the Average
                double avg = values.Average();
                //Perform the Sum of (value-avg)_2_2
                double sum = values.Sum(d => Math.Pow(d - avg, 2));
                //Put it all together
                ret = Math.Sqrt((sum) / (values.Count() - 1));
            }
            return ret;
        }

        /// <summary>
        /// This double overload follows the same rule as the float one.
        /// </summary>
        public static double CalculateStdDev(IEnumerable<double> values)
        {
            double ret = 0;
            if (values.Count() > 1)
            {
                //Compute the Average
                double avg = values.Average();
                //Perform the Sum of (value-avg)_2_2
                double sum = values.Sum(d => Math.Pow(d - avg, 2));
                //Put it all together
                ret = Math.Sqrt((sum) / (values.Count() - 1));
            }
            return ret;
        }

        #endregion
    }
}
