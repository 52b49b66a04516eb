using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Converts a Mass to text in the display unit and parses text back into a Mass for two-way
    /// bindings.
    /// </summary>
    [ValueConversion( typeof( Mass ), typeof( string ) )]
    public class MassStringConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert( Object value, Type targetType, Object parameter, CultureInfo culture )
        {
            if ( value is Mass )
            {
                // The value is always shown in Mass.DisplayUoM, whatever unit it was stored in.
                Mass mass = ( (Mass)value ).ToUnitType( Mass.DisplayUoM );
                if ( parameter != null )
                {
                    //The parameter that is passed doesn't always get converted to string properly.
                    //As a workaround the string is passed as a casted object
                    //and then cast back to string.
                    string formatString = (string)parameter;
                    return mass.ToString( formatString );
                }
                return mass.ToString( Mass.DisplayFormat );
            }
            // UnsetValue makes the binding fall back to its default value instead of showing a
            // wrong type.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack( Object value, Type targetType, object parameter, CultureInfo culture )
        {
            try
            {
                // Uses the binding culture, so the decimal and group separators follow the UI
                // language.
                return Mass.Parse( (string)value, culture );
            }
            catch ( Exception )
            {
            }
            // On a parse failure the raw text is handed back unchanged, so the binding sees a
            // string and not a Mass.
            return value;
        }
        #endregion
    }
}
