/*
 * Turns a nullable port-availability flag into status text: null gives the unknown message, true
 * the available one and false the unavailable one.
 */
using ElleVo.Framework.Converters;
using ElleVo.ResourceLibrary.Fonts;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ElleVo.IODevice.IO.ViewModels
{
  public class TriBoolToPortStatusStringConverter : IValueConverter
  {
    public object Convert( object value, System.Type targetType,
        object parameter, System.Globalization.CultureInfo culture )
    {
      var statusValue = value as bool?;
      if( value == null )
        return "Unknown port status";
      if( statusValue.Value )
        return "Port is available";
      else
        return "Port is unavailable";
    }

    public object ConvertBack( object value, System.Type targetType,
        object parameter, System.Globalization.CultureInfo culture )
    {
      // One-way converter; converting back throws.
      throw new System.NotImplementedException();
    }
  }
}
