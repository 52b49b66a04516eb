using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Units
{
  /// <summary>
  /// Unit table for angular accelerations, all expressed against the base unit rad/s2, with
  /// extension lookups, conversion and symbol parsing.
  /// </summary>
  public static class AngularAccelerationUnits
  {
    public static Unit[] Units;

    static AngularAccelerationUnits()
    {
      InitUnits();
    }

    private static void InitUnits()
    {
      // Index lookups below read Units[(int)unit], so each entry must sit at the index equal to
      // its enum value. FactorB / FactorC gives rad/s2 per unit; a minute squared is 3600 s2 and an
      // hour squared 3600 * 3600 s2.
      Units = new Unit[]
      {
        new Unit((int)AngularAccelerationUnit.RAD_PER_S2, CatalogName.POSC, "radians/second^2", "rad/s2", "rad/s2", 0.0, 1, 1, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.RAD_PER_M2, CatalogName.POSC, "radians/minute^2", "rad/m2", "rad/s2", 0.0, 1, 60.0*60.0, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.RAD_PER_H2, CatalogName.POSC, "radians/hour^2", "rad/h2", "rad/s2", 0.0, 1, 3600.0*3600.0, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.DEG_PER_S2, CatalogName.POSC, "degrees/second^2", "°/s2", "rad/s2", 0.0, Math.PI, 180, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.DEG_PER_M2, CatalogName.POSC, "degrees/minute^2", "°/m2", "rad/s2", 0.0, Math.PI, 180*60.0*60.0, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.DEG_PER_H2, CatalogName.POSC, "degrees/hour^2", "°/h2", "rad/s2", 0.0, Math.PI, 180*3600.0*3600.0, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.REV_PER_S2, CatalogName.POSC, "revolutions/second^2", "rev/s2", "rad/s2", 0.0, 2*Math.PI, 1, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.REV_PER_M2, CatalogName.POSC, "revolutions/minute^2", "rev/m2", "rad/s2", 0.0, 2*Math.PI, 60.0*60.0, 0.0, null, null),
        new Unit((int)AngularAccelerationUnit.REV_PER_H2, CatalogName.POSC, "revolutions/hour^2", "rev/h2", "rad/s2", 0.0, 2*Math.PI, 3600.0*3600.0, 0.0, null, null),
      };
    }

    /// <summary>
    /// Indexes the table directly, so it relies on the table order matching the enum.
    /// </summary>
    public static Unit GetUnit(this AngularAccelerationUnit unit)
    {
      return Units[(int)unit];
    }

    /// <summary>
    /// Searches by Code; throws InvalidOperationException when no entry has the code.
    /// </summary>
    public static Unit ToUnit(this AngularAccelerationUnit unit)
    {
      return Units.First(s => s.Code == (int)unit);
    }

    /// <summary>
    /// Returns the input unchanged when the unit already matches.
    /// </summary>
    public static AngularAcceleration ToUnitType(AngularAcceleration angularAcceleration, AngularAccelerationUnit newUom)
    {
      if (angularAcceleration.Units == newUom)
        return angularAcceleration;
      return new AngularAcceleration(Unit.ConvertUnit(angularAcceleration.Value, angularAcceleration.Units.GetUnit(), newUom.GetUnit()), newUom);
    }

    public static AngularAcceleration ToUnitType(AngularAcceleration angularAcceleration, Unit newUom)
    {
      if (angularAcceleration.Units == (AngularAccelerationUnit)newUom.Code)
        return angularAcceleration;
      return new AngularAcceleration(Unit.ConvertUnit(angularAcceleration.Value, angularAcceleration.Units.GetUnit(), newUom), (AngularAccelerationUnit)newUom.Code);
    }

    /// <summary>
    /// Exact, case-sensitive match on the symbol first, then on the aliases; the first table entry
    /// that matches wins. On failure the out value is the display unit.
    /// </summary>
    public static bool TryParseAngularAccelerationUnit(string symbol, out AngularAccelerationUnit units)
    {
      foreach (Unit unit in Units)
      {
        if (unit.Symbol == symbol)
        {
          units = (AngularAccelerationUnit)unit.Code;
          return true;
        }
        if (unit.Aliases != null)
          foreach (string alias in unit.Aliases)
            if (alias == symbol)
            {
              units = (AngularAccelerationUnit)unit.Code;
              return true;
            }
      }
      units = AngularAcceleration.DisplayUoM;
      return false;
    }

    /// <summary>
    /// Throws NotSupportedException carrying the unrecognised symbol.
    /// </summary>
    public static AngularAccelerationUnit ParseAngularAccelerationUnit(string symbol)
    {
      if (!TryParseAngularAccelerationUnit(symbol, out AngularAccelerationUnit units))
        throw new NotSupportedException(symbol);
      return units;
    }

    /// <returns>Item 1 - The unit enumeration.  Item 2 - The unit symbol.  Item 3 - The unit full name.</returns>
    public static IEnumerable<Tuple<AngularAccelerationUnit, string, string>> AngularAccelerationUnitOfMeasureOptions
    {
      get
      {
        foreach (Unit unit in Units)
          yield return Tuple.Create((AngularAccelerationUnit)unit.Code, unit.Symbol, unit.Name);
      }
    }

    public static string GetUnitOfMeasureSymbol(AngularAccelerationUnit unit)
    {
      return Units[(int)unit].Symbol;
    }

    public static string GetUnitOfMeasureName(AngularAccelerationUnit unit)
    {
      return Units[(int)unit].Name;
    }

    public static Unit ParseUnit(string symbolOrName)
    {
      return UnitExtensions.ParseUnit(Units, symbolOrName);
    }
  }
}
