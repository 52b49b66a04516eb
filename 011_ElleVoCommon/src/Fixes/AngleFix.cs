/*
 * Averages angles on the circle rather than on the number line. Each item's angle in radians feeds
 * running sums of its cosine and sine, kept next to the linear sums of the base Fix. The mean
 * direction is atan2 of the mean sine and mean cosine, wrapped to the chosen range and converted
 * back through the caller's value-from-radian function. The spread is the circular standard
 * deviation from the same sums. Both overrides run under the base lock, and the sums change only
 * through the hooks the base calls while holding that lock, so every add, reject or accept keeps
 * them in step.
 */
using System;

namespace ElleVo.Common.Fixes
{
    public class AngleFix<T> : Fix<T>
    {
        private readonly Func<T, double> radianSelector;

        private readonly Func<double, double> valueFromRadianSelector;

        private Normalization normalizationStyle;

        private double sumCos;

        private double sumSin;

        /// <summary>
        /// The plain selector goes to the base, which uses it for median, histogram and accepted
        /// values. radianSelector feeds only the circular sums. valueFromRadianSelector converts
        /// the radian results of Average and StandardDeviation back to the caller's unit.
        /// </summary>
        public AngleFix(Func<T, double> selector, Func<T, double> radianSelector, Func<double, double> valueFromRadianSelector, Normalization normalizationStyle)
            : base(selector)
        {
            this.normalizationStyle = normalizationStyle;
            this.radianSelector = radianSelector;
            this.valueFromRadianSelector = valueFromRadianSelector;
        }

        protected override void AddToStatistics(T item)
        {
            base.AddToStatistics(item);
            // Summing cosines and sines instead of raw angles lets angles across the wrap point
            // average correctly. For example, 350° and 10° give a sine sum of 0 and a positive
            // cosine sum, so atan2 yields 0° rather than the arithmetic 180°.
            sumCos += Math.Cos(radianSelector.Invoke(item));
            sumSin += Math.Sin(radianSelector.Invoke(item));
        }

        protected override void RemoveFromStatistics(T item)
        {
            base.RemoveFromStatistics(item);
            // Subtracting the same terms undoes the earlier add, so the radian selector must
            // return the same value for an item each time it is called.
            sumCos -= Math.Cos(radianSelector.Invoke(item));
            sumSin -= Math.Sin(radianSelector.Invoke(item));
        }

        public override double Average()
        {
            lock (syncLock)
            {
                // With no accepted items count is 0, so both means are NaN and so is the result.
                double meanSin = sumSin / count;
                double meanCos = sumCos / count;
                double radians = Math.Atan2(meanSin, meanCos);
                double normalized = NormalizeRadians(radians);
                return valueFromRadianSelector.Invoke(normalized);
            }
        }

        private double NormalizeRadians(double radians)
        {
            // Any style other than Positive takes the signed range.
            if (normalizationStyle == Normalization.Positive)
            {
                return NormalizeRadiansPositive(radians);
            }

            return NormalizeRadiansPositiveOrNegative(radians);
        }

        private double NormalizeRadiansPositive(double radians)
        {
            // C#'s % keeps the sign of the dividend, so −π/2 stays −π/2 here and the next step
            // lifts it to 3π/2, giving a result in [0, 2π).
            double normalized = ModRadiansToOneCircle(radians);
            if (normalized < 0.0)
            {
                normalized += 2.0 * Math.PI;
            }

            if (2.0 * Math.PI - normalized <= double.Epsilon)
            {
                normalized = 0.0;
            }

            return normalized;
        }

        private double NormalizeRadiansPositiveOrNegative(double radians)
        {
            // The sign of the remainder picks the half. A positive angle above π has one circle
            // subtracted (3π/2 becomes −π/2), and a negative one below −π has one added. A single
            // shift is enough for input within one circle either side, which covers atan2's
            // output.
            if (IsPositive(ModRadiansToOneCircle(radians)))
            {
                return NormalizePositiveHalf(radians);
            }

            return NormalizeNegativeHalf(radians);
        }

        private double NormalizePositiveHalf(double radians)
        {
            if (IsHalfCircleOrSmaller(radians))
            {
                return radians;
            }

            return SubtractOneCircle(radians);
        }

        private double NormalizeNegativeHalf(double radians)
        {
            if (IsNegativeHalfCircleOrSmaller(radians))
            {
                return radians;
            }

            return AddOneCircle(radians);
        }

        private double ModRadiansToOneCircle(double radians)
        {
            return radians % (2.0 * Math.PI);
        }

        private bool IsPositive(double radians)
        {
            return radians >= 0.0;
        }

        private bool IsHalfCircleOrSmaller(double radians)
        {
            return radians <= Math.PI;
        }

        private bool IsNegativeHalfCircleOrSmaller(double radians)
        {
            return radians >= 0.0 - Math.PI;
        }

        private double SubtractOneCircle(double radians)
        {
            return radians - 2.0 * Math.PI;
        }

        private double AddOneCircle(double radians)
        {
            return radians + 2.0 * Math.PI;
        }

        public override double StandardDeviation()
        {
            lock (syncLock)
            {
                double meanSin = sumSin / count;
                double meanCos = sumCos / count;
                // The mean resultant length R is 1 when all angles agree and falls toward 0 as
                // they spread. sqrt(−ln R²) equals sqrt(−2 ln R), the circular standard deviation,
                // which is 0 for identical angles.
                double resultantLengthSquared = meanSin * meanSin + meanCos * meanCos;
                // Rounding can leave R² just above 1, where the log would be negative and the
                // square root NaN, so that case is reported as no spread.
                if (resultantLengthSquared > 1.0)
                {
                    return 0.0;
                }

                double radians = Math.Sqrt(-Math.Log(resultantLengthSquared));
                return valueFromRadianSelector.Invoke(radians);
            }
        }

        public override double Variance()
        {
            // This squares the converted deviation, so the variance is in the caller's unit
            // squared, not radians squared.
            return Math.Pow(StandardDeviation(), 2.0);
        }
    }
}
