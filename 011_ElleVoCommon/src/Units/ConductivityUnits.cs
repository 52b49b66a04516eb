/*
 * Defines the table of conductivity units (siemens and mhos per metre and their milli forms) and
 * the helpers that convert a Conductivity between them, parse a unit from its symbol or aliases,
 * and list unit symbols and names. Conversions index Units by the ConductivityUnit value, so the
 * array order must match the enum codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Common.Units
{
  public static class ConductivityUnits
  {
    public static Unit[] Units;

    static ConductivityUnits()
    {
      InitUnits();
    }

    private static void InitUnits()
    {
      // ToUnitType reads each entry's FactorB and FactorC. Their ratio is the size of one unit in
      // Sm: 1 for siemens and mhos per metre, 0.001 for the milli forms.
      Units = new Unit[]
      {
        new Unit((int)ConductivityUnit.SM, CatalogName.POSC, "siemens/metre", "Sm", "Sm", 0.0, 1, 1, 0.0, null, new string[]{"sm", "Sm", "SM", "sM"}),
        new Unit((int)ConductivityUnit.MHOM, CatalogName.POSC, "mhos/metre", "mhom", "Sm", 0.0, 1, 1, 0.0, null, new string[]{"mhom", "MHOM"}),
        new Unit((int)ConductivityUnit.MMHOM, CatalogName.POSC, "millimhos/metre", "mmhom", "Sm", 0.0, 0.001, 1, 0.0, null, new string[]{"mmhom", "mmhom"}),
        new Unit((int)ConductivityUnit.MSM, CatalogName.POSC, "millisiems/metre", "mSm", "Sm", 0.0, 0.001, 1, 0.0, null, new string[]{"msm", "MSM"}),
      };
    }

    public static Conductivity ToUnitType(Conductivity conductivity, ConductivityUnit newUom)
    {
      if (conductivity.Units == newUom)
        return conductivity;
      // Scales by the ratio FactorB/FactorC of each unit: value × source ratio ÷ target ratio. For
      // 5 mSm to Sm that is 5 × 0.001 ÷ 1 = 0.005. The A and D factors are not used.
      return new Conductivity(conductivity.Value * (Units[(int)conductivity.Units].FactorB / Units[(int)conductivity.Units].FactorC / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)), newUom);
    }

    public static Conductivity ToUnitType(Conductivity conductivity, Unit newUom)
    {
      if (conductivity.Units == (ConductivityUnit)newUom.Code)
        return conductivity;
      // This overload applies the same scaling but takes the target factors from the given Unit;
      // that Unit's Code becomes the result's unit.
      return new Conductivity(conductivity.Value * (Units[(int)conductivity.Units].FactorB / Units[(int)conductivity.Units].FactorC / (newUom.FactorB / newUom.FactorC)), (ConductivityUnit)newUom.Code);
    }

    public static Unit ToUnit(this ConductivityUnit unit)
    {
      return Units.First(i => i.Code == (int)unit);
    }

    /// <summary>
    /// The first exact, case-sensitive match on symbol or alias wins, in array order. On failure,
    /// units is set to the default display unit from ConductivityPreferences and false is returned.
    /// </summary>
    public static bool TryParseConductivityUnit(string symbol, out ConductivityUnit units)
    {
      foreach (Unit unit in Units)
      {
        if (unit.Symbol == symbol)
        {
          units = (ConductivityUnit)unit.Code;
          return true;
        }
        if (unit.Aliases != null)
          foreach (string alias in unit.Aliases)
            if (alias == symbol)
            {
              units = (ConductivityUnit)unit.Code;
              return true;
            }
      }
      units = ConductivityPreferences.DefaultDisplayConductivityUoM;
      return false;
    }

    public static ConductivityUnit ParseConductivityUnit(string symbol)
    {
      if (!TryParseConductivityUnit(symbol, out ConductivityUnit units))
        throw new NotSupportedException(symbol);
      return units;
    }

    /// <returns>Item 1 - The unit enumeration.  Item 2 - The unit symbol.  Item 3 - The unit full name.</returns>
    public static IEnumerable<Tuple<ConductivityUnit, string, string>> ConductivityUnitOfMeasureOptions
    {
      get
      {
        foreach (Unit unit in Units)
          yield return Tuple.Create((ConductivityUnit)unit.Code, unit.Symbol, unit.Name);
      }
    }

    /// <returns>Item 1 - The unit enumeration.  Item 2 - The unit symbol.  Item 3 - The unit full name.</returns>
    public static IEnumerable<Tuple<ConductivityUnit, string, string>> CommonConductivityUnitOfMeasureOptions
    {
      // Yields only the SM and MSM entries, a shorter list than ConductivityUnitOfMeasureOptions.
      get
      {
        yield return Tuple.Create(ConductivityUnit.SM, Units[(int)ConductivityUnit.SM].Symbol, Units[(int)ConductivityUnit.SM].Name);
        yield return Tuple.Create(ConductivityUnit.MSM, Units[(int)ConductivityUnit.MSM].Symbol, Units[(int)ConductivityUnit.MSM].Name);
      }
    }

    public static string GetUnitOfMeasureSymbol(ConductivityUnit conductivityUnit)
    {
      return Units[(int)conductivityUnit].Symbol;
    }

    public static string GetUnitOfMeasureName(ConductivityUnit conductivityUnit)
    {
      return Units[(int)conductivityUnit].Name;
    }
  }
}
