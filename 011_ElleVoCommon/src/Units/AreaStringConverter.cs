/*
 * Converts Area values to display strings for WPF data binding and parses edited strings back into
 * an Area using the binding's culture. A string converter parameter becomes a format applied to
 * the display form; without one, the Area's own ToString is used.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units {
    [ValueConversion(typeof (Area), typeof (string))]
    public class AreaStringConverter : IValueConverter {
        #region IValueConverter Members

        public object Convert(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            if (value is Area) {
                var area = (Area)value;
                if (parameter != null) {
                    var format = (string)parameter;
                    return area.ToDisplay().ToString(format);
                }

                return area.ToString();
            }
            else {
                // Anything that is not an Area yields UnsetValue, which the binding treats as no
                // value produced.
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            try {
                return Area.Parse((string)value, culture);
            }
            catch (Exception) {
                return value;
            }
        }


        #endregion
    }
} // end of namespace ElleVo.Common.Units
