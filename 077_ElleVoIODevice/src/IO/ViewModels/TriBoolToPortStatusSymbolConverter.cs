/*
 * Turns a nullable port-availability flag into an icon element obtained from IconTextBlock, so a
 * binding can show the port's state as a glyph.
 */
using ElleVo.Framework.Converters;
using ElleVo.ResourceLibrary.Fonts;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ElleVo.IODevice.IO.ViewModels
{
  public class TriBoolToPortStatusSymbolConverter : IValueConverter
  {
    public object Convert( object value, System.Type targetType,
        object parameter, System.Globalization.CultureInfo culture )
    {
      var statusValue = value as bool?;
      // Null means the status is unknown; true (available) shows the correct glyph and false
      // (unavailable) shows the danger glyph.
      if( value == null )
        return IconTextBlock.GetIconTextBlock( IconSymbol.PortAvailabilityQuestion_16x );
      if( statusValue.Value )
        return IconTextBlock.GetIconTextBlock( IconSymbol.CorrectGlyph_16x );
      else
        return IconTextBlock.GetIconTextBlock( IconSymbol.DangerGlyph_16x );
    }

    public object ConvertBack( object value, System.Type targetType,
        object parameter, System.Globalization.CultureInfo culture )
    {
      // Only the flag-to-icon direction is supported; a binding that writes back throws
      // NotImplementedException.
      throw new System.NotImplementedException();
    }
  }
}
