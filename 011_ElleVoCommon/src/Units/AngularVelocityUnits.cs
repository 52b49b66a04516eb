/*
 * Defines the table of angular velocity units and the lookups built on it: converting an
 * AngularVelocity between units, parsing a unit from a symbol or alias, and listing symbols and
 * names for selection lists. The static constructor fills Units before any member runs. Lookups
 * that index Units by enum value rely on each unit sitting at the array position equal to its
 * code. AngularVelocityStringConverter lets WPF bindings show an AngularVelocity as text and parse
 * edited text back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{

  public static class AngularVelocityUnits
  {
    /// <summary>
    /// This is the length of a year in seconds, used to scale the per-year units to rad/s.
    /// </summary>
    public const double SecondsPerYear = 31556925.445;

    public static Unit[] Units;
    static AngularVelocityUnits()
    {
      InitUnits();
    }

    private static void InitUnits()
    {
      // The four numbers after the base symbol follow the POSC A, B, C, D form. With A and D zero,
      // one unit equals B/C rad/s. For degrees/second that is π/180 ≈ 0.01745 rad/s, and for
      // arcseconds/year it is π/(SecondsPerYear·180·3600). The order must match the
      // AngularVelocityUnit codes.
      Units = new Unit[]
      {
        new Unit((int)AngularVelocityUnit.RadiansPerSecond, CatalogName.POSC, "radians/second", "rad/s", "rad/s", 0.0, 1, 1, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.RadiansPerMinute, CatalogName.POSC, "radians/minute", "rad/m", "rad/s", 0.0, 1, 60, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.RadiansPerHour, CatalogName.POSC, "radians/hour", "rad/h", "rad/s", 0.0, 1, 60*60, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.DegreesPerSecond, CatalogName.POSC, "degrees/second", "°/s", "rad/s", 0.0, Math.PI, 180, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.DegreesPerMinute, CatalogName.POSC, "degrees/minute", "°/m", "rad/s", 0.0, Math.PI, 180*60, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.DegreesPerHour, CatalogName.POSC, "degrees/hour", "°/h", "rad/s", 0.0, Math.PI, 180*60*60, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.RevolutionsPerSecond, CatalogName.POSC, "revolutions/second", "rev/s", "rad/s", 0.0, 2*Math.PI, 1, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.RevolutionsPerMinute, CatalogName.POSC, "revolutions/minute", "rev/m", "rad/s", 0.0, 2*Math.PI, 60, 0.0, null, new string[] { "rpm" }),
        new Unit((int)AngularVelocityUnit.RevolutionsPerHour, CatalogName.POSC, "revolutions/hour", "rev/h", "rad/s", 0.0, 2*Math.PI, 60.0*60.0, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.ArcsecondsPerYear, CatalogName.POSC, "arcsecond/year", "sec/yr", "rad/s", 0.0, Math.PI, SecondsPerYear*180*60*60, 0.0, null, null),
        new Unit((int)AngularVelocityUnit.MilliarcsecondsPerYear, CatalogName.POSC, "milliarcsecond/year", "msec/yr", "rad/s", 0.0, Math.PI, SecondsPerYear*180*60*60*1000, 0.0, null, null),
      };
    }

    /// <summary>
    /// Finds the unit by array position, whereas ToUnit below searches by Code.
    /// </summary>
    public static Unit GetUnit(this AngularVelocityUnit unit)
    {
      return Units[(int)unit];
    }


    public static Unit ToUnit(this AngularVelocityUnit unit)
    {
      return Units.First(s => s.Code == (int)unit);
    }

    public static AngularVelocity ToUnitType(AngularVelocity angularVelocity, AngularVelocityUnit newUom)
    {
      // Returns the value unchanged when it is already in the requested unit, skipping a
      // conversion.
      if (angularVelocity.Units == newUom)
        return angularVelocity;
      return AngularVelocity.FromUnit(Unit.ConvertUnit(angularVelocity.Value, angularVelocity.Units.GetUnit(), newUom.GetUnit()), newUom);
    }

    public static AngularVelocity ToUnitType(AngularVelocity angularVelocity, Unit newUom)
    {
      if (angularVelocity.Units == (AngularVelocityUnit)newUom.Code)
        return angularVelocity;
      return AngularVelocity.FromUnit(Unit.ConvertUnit(angularVelocity.Value, angularVelocity.Units.GetUnit(), newUom), newUom);
    }

    /// <summary>
    /// Scans units in array order and returns the first whose symbol, then aliases, exactly equal
    /// the input; the comparison is case-sensitive. "rpm" matches revolutions/minute only through
    /// its alias. On no match it reports AngularVelocity.DisplayUoM and returns false.
    /// </summary>
    public static bool TryParseAngularVelocityUnit(string symbol, out AngularVelocityUnit units)
    {
      foreach (Unit unit in Units)
      {
        if (unit.Symbol == symbol)
        {
          units = (AngularVelocityUnit)unit.Code;
          return true;
        }
        if (unit.Aliases != null)
          foreach (string alias in unit.Aliases)
            if (alias == symbol)
            {
              units = (AngularVelocityUnit)unit.Code;
              return true;
            }
      }
      units = AngularVelocity.DisplayUoM;
      return false;
    }

    /// <summary>
    /// Throws NotSupportedException carrying the unknown symbol instead of returning the fallback
    /// unit.
    /// </summary>
    public static AngularVelocityUnit ParseAngularVelocityUnit(string symbol)
    {
      if (!TryParseAngularVelocityUnit(symbol, out AngularVelocityUnit units))
        throw new NotSupportedException(symbol);
      return units;
    }

    /// <returns>Item 1 - The unit enumeration.  Item 2 - The unit symbol.  Item 3 - The unit full name.</returns>
    public static IEnumerable<Tuple<AngularVelocityUnit, string, string>> AngularVelocityUnitOfMeasureOptions
    {
      get
      {
        foreach (Unit unit in Units)
          yield return Tuple.Create((AngularVelocityUnit)unit.Code, unit.Symbol, unit.Name);
      }
    }

    public static string GetUnitOfMeasureSymbol(AngularVelocityUnit speedUnit)
    {
      return Units[(int)speedUnit].Symbol;
    }

    public static string GetUnitOfMeasureName(AngularVelocityUnit speedUnit)
    {
      return Units[(int)speedUnit].Name;
    }

    public static Unit ParseUnit(string symbolOrName)
    {
      return UnitExtensions.ParseUnit(Units, symbolOrName);
    }
  }

  [ValueConversion(typeof(AngularVelocity), typeof(string))]
  public class AngularVelocityStringConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is AngularVelocity)
      {
        var angularVelocity = (AngularVelocity)value;
        // A non-null parameter is cast to string and used as the format for the value in its
        // display unit; without one, the value's own ToString is used.
        if (parameter != null)
        {
          var format = (string)parameter;
          return angularVelocity.ToDisplay().ToString(format);
        }
        return angularVelocity.ToString();
      }
      // Anything that is not an AngularVelocity yields UnsetValue, which the binding treats as no
      // value.
      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Any parse failure is swallowed, and the original input is returned unchanged.
      try
      {
        return AngularVelocity.Parse((string)value, culture);
      }
      catch (Exception)
      { }

      return value;
    }

    #endregion
  }
}
