/*
 * Maps values linearly between a value range and a scale range, with an optional inversion, in
 * both directions.
 */
using System;

namespace ElleVo.Maps
{
    public class RangeScaler
    {
        private double _scaleStartValue;
        private double _scaleEndValue;
        private double _minimumValue;
        private double _maximumValue;
        private bool _isScaleInverted;

        public RangeScaler(
            double minimumValue,
            double maximumValue,
            double scaleStartValue,
            double scaleEndValue,
            bool isScaleInverted)
        {
            _scaleStartValue = scaleStartValue;
            _scaleEndValue = scaleEndValue;
            _isScaleInverted = isScaleInverted;

            _minimumValue = minimumValue;
            _maximumValue = maximumValue;
        }

        public double Scale(double value)
        {
            // Example with min 0, max 10, scale 0..100: Scale(2.5) gives a fraction of 0.25 and
            // returns 25; when inverted, it returns 75. Equal min and max divide by zero, which
            // gives NaN or infinity.
            var scale = (value - _minimumValue) / (_maximumValue - _minimumValue);

            if (_isScaleInverted)
            {
                scale = 1 - scale;
            }

            // Multiplying by 100, rounding, then dividing keeps two decimal places. Unscale does
            // no rounding.
            return Math.Round(((_scaleStartValue + ((_scaleEndValue - _scaleStartValue) * scale)) * 100.0)) / 100.0;
        }

        public double Unscale(double value)
        {
            // The inverse of Scale, without rounding. With the numbers above, Unscale(25) returns
            // 2.5.
            var scale = (value - _scaleStartValue) / (_scaleEndValue - _scaleStartValue);

            if (_isScaleInverted)
            {
                scale = 1 - scale;
            }

            return _minimumValue + ((_maximumValue - _minimumValue) * scale);
        }
    }
}
