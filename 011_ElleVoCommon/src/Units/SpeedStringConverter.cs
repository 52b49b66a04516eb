/*
 * WPF value converters that turn a Speed into display text or a number and parse edited text back
 * into a Speed, plus a small three-axis velocity type. Most converters follow one pattern: take
 * the unit and format from SpeedPreferences, let a string ConverterParameter override one of them,
 * then call Speed.ToUnitType and Speed.ToString. A value that is not a Speed yields
 * DependencyProperty.UnsetValue, so WPF falls back to the binding's fallback or default value.
 * ConvertBack calls Speed.Parse and hands back the unchanged input if parsing throws.
 * LinearVelocity3D holds X, Y and Z speeds and rotates them through a rotation matrix built from
 * heading, pitch and roll.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.Common.Helpers;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Shows a speed in the preferred display unit; a ConverterParameter replaces the preferred
    /// display format but never the unit.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class SpeedStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                // Converting before formatting makes the text use SpeedPreferences.DisplaySpeedUoM
                // rather than whatever unit the bound Speed carries.
                var converted = speed.ToUnitType(SpeedPreferences.DisplaySpeedUoM);
                if (parameter != null)
                {
                    // The parameter must be a format string; a parameter of any other type makes
                    // this cast throw, and Convert does not catch it.
                    var format = (string)parameter;
                    return converted.ToString(format);
                }
                else
                {
                    return converted.ToString(SpeedPreferences.DisplaySpeedFormat);
                }
            }
            return DependencyProperty.UnsetValue;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // No unit is passed here, so the unit of the result depends only on the text and
                // Speed.Parse.
                return Speed.Parse((string)value, culture);
            }
            catch (Exception)
            {

            }
            // On a parse failure the raw string goes back to the binding, which cannot store it in
            // a Speed property, so the source keeps its old value.
            return value;
        }
    }

    /// <summary>
    /// Formats the speed in its own unit, with no conversion to the display unit.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class SpeedAsEnteredStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Speed speed;
            if (value is Speed)
                speed = (Speed)value;
            else return DependencyProperty.UnsetValue;

            // A null parameter falls back to Speed.ToString(), not to the preferred display format
            // used by the other converters.
            if (parameter == null)
                return speed.ToString();
            var format = (string)parameter;
            return speed.ToString(format);
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                return Speed.Parse((string)value, culture);
            }
            catch (Exception)
            {

            }
            return value;
        }
    }

    /// <summary>
    /// Uses the preferred display format like SpeedStringConverter but keeps the speed's own unit.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class SpeedUserStringConverter : IValueConverter
    {

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                if (parameter == null)
                    return speed.ToString(SpeedPreferences.DisplaySpeedFormat);
                return speed.ToString((string)parameter);
            }
            return DependencyProperty.UnsetValue;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                return Speed.Parse((string)value, culture);
            }
            catch (Exception)
            {

            }
            return value;
        }
    }

    /// <summary>
    /// The parameter chooses the unit and the text uses DisplaySpeedValueFormat; ConvertBack
    /// resolves the unit the same way, so display and parsing use one unit.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class SpeedValueUnitStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                SpeedUnit uom = SpeedPreferences.DisplaySpeedUoM;
                // A parameter that is not a string is ignored, and the preferred display unit is
                // kept.
                if (parameter is string s)
                {
                    // The string must match a SpeedUnit member name exactly, since Enum.Parse is
                    // case-sensitive here; an unknown name throws, and Convert does not catch it.
                    uom = (SpeedUnit)Enum.Parse(typeof(SpeedUnit), s);
                }
                Speed converted = speed.ToUnitType(uom);
                return converted.ToString(SpeedPreferences.DisplaySpeedValueFormat);
            }
            return DependencyProperty.UnsetValue;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                SpeedUnit uom = SpeedPreferences.DisplaySpeedUoM;
                if (parameter is string s)
                {
                    uom = (SpeedUnit)Enum.Parse(typeof(SpeedUnit), s);
                }
                // The unit chosen above is passed to Speed.Parse, so text typed against this
                // binding is read in the same unit it was shown in.
                return Speed.Parse((string)value, culture, uom);
            }
            catch (Exception)
            {

            }
            return value;
        }
    }

    /// <summary>
    /// Same unit selection as SpeedValueUnitStringConverter, but formatted with DisplaySpeedFormat
    /// instead of DisplaySpeedValueFormat.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class SpeedUnitStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                SpeedUnit uom = SpeedPreferences.DisplaySpeedUoM;
                if (parameter is string s)
                {
                    uom = (SpeedUnit)Enum.Parse(typeof(SpeedUnit), s);
                    
                }
                Speed converted = speed.ToUnitType(uom);
                return converted.ToString(SpeedPreferences.DisplaySpeedFormat);
            }
            return DependencyProperty.UnsetValue;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                SpeedUnit uom = SpeedPreferences.DisplaySpeedUoM;
                if (parameter is string s)
                {
                    uom = (SpeedUnit)Enum.Parse(typeof(SpeedUnit), s);
                }
                return Speed.Parse((string)value, culture, uom);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }

    /// <summary>
    /// Exposes Speed.DisplayValue as a number, for controls that need a double rather than text.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(Double))]
    public class SpeedDisplayValueConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                return speed.DisplayValue;
            }
            return DependencyProperty.UnsetValue;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // One-way only: a TwoWay binding through this converter throws as soon as the target
            // value changes.
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// Uses the sound-velocity unit and format preferences instead of the general speed ones; a
    /// parameter overrides only the format.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class SoundVelocityStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                var converted = speed.ToUnitType(SpeedPreferences.DisplaySoundVelocityUoM);
                if (parameter != null)
                {
                    var format = (string)parameter;
                    return converted.ToString(format);
                }
                else
                {
                    return converted.ToString(SpeedPreferences.DisplaySoundVelocityFormat);
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                // Parsing here does not use DisplaySoundVelocityUoM, so the unit comes from the
                // text and Speed.Parse alone.
                return Speed.Parse((string)value, culture);
            }
            catch (Exception)
            {

            }
            return value;
        }
    }

    /// <summary>
    /// Shows the speed through Speed.ToMatchDistanceUnits; with no parameter it uses that result's
    /// default ToString.
    /// </summary>
    [ValueConversion(typeof(Speed), typeof(String))]
    public class MatchDistanceStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Speed speed)
            {
                var converted = speed.ToMatchDistanceUnits();
                if (parameter != null)
                {
                    var format = (string)parameter;
                    return converted.ToString(format);
                }
                else
                {
                    return converted.ToString();
                }
            }
            return DependencyProperty.UnsetValue;
        }
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            try
            {
                return Speed.Parse((string)value, culture);
            }
            catch (Exception)
            {

            }
            return value;
        }
    }

    /// <summary>
    /// Three speed components with shared Zero and Invalid values; the operators and Rotate3D
    /// return new instances and do not change their operands.
    /// </summary>
    public class LinearVelocity3D
    {
        private Speed x;
        private Speed y;
        private Speed z;

        /// <summary>
        /// Zero and Invalid are static instances that every caller shares; no member shown here
        /// changes them.
        /// </summary>
        public static readonly LinearVelocity3D Zero = new LinearVelocity3D(Speed.Zero, Speed.Zero, Speed.Zero);
        public static readonly LinearVelocity3D Invalid = new LinearVelocity3D(Speed.Invalid, Speed.Invalid, Speed.Invalid);

        public LinearVelocity3D(Speed x, Speed y, Speed z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Speed X
        {
            get
            {
                return x;
            }
        }

        public Speed Y
        {
            get
            {
                return y;
            }
        }

        public Speed Z
        {
            get
            {
                return z;
            }
        }

        public static LinearVelocity3D operator -(LinearVelocity3D left, LinearVelocity3D right)
        {
            // Works component by component using Speed's own subtraction, so X is left.X - right.X
            // and likewise for Y and Z.
            return new LinearVelocity3D(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static LinearVelocity3D operator +(LinearVelocity3D left, LinearVelocity3D right)
        {
            return new LinearVelocity3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }
        public LinearVelocity3D Rotate3D(Angle heading, Angle pitch, Angle roll)
        {
            //if any angle is undefined, we assume Heading,Pitch,Roll 0.0, 0.0, 0.0
            if (heading.IsInvalid) heading = Angle.Empty;
            if (pitch.IsInvalid) pitch = Angle.Empty;
            if (roll.IsInvalid) roll = Angle.Empty;


            // Each component is read in metres per second, so the rotation works on plain numbers
            // whatever unit each Speed was built with.
            var testPos = new System.Windows.Media.Media3D.Vector3D(X.MetresPerSecond, Y.MetresPerSecond, Z.MetresPerSecond);
            // The angles are passed in roll, pitch, heading order, which
            // Matrix3DHelpers.GetRotationMatrix expects.
            var xform = Common.Helpers.Matrix3DHelpers.GetRotationMatrix(roll, pitch, heading);
            // Transforming a Vector3D applies only the rotation part of the matrix and ignores any
            // translation.
            var rotatedPos = xform.Transform(testPos);
            // The result is rebuilt in metres per second; a caller that needs another unit must
            // convert it afterwards.
            return new LinearVelocity3D(Speed.FromMetersPerSecond(rotatedPos.X), Speed.FromMetersPerSecond(rotatedPos.Y), Speed.FromMetersPerSecond(rotatedPos.Z));
        }

        public override String ToString()
        {
            // Each component uses its default Speed.ToString, giving text in the form "X:a, Y:b,
            // Z:c".
            return String.Format("X:{0}, Y:{1}, Z:{2}", x.ToString(), y.ToString(), z.ToString());
        }
    }
}
