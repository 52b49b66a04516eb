/*
 * Defines the catalog of time units (the second, and the year as a fixed multiple of the second)
 * and helpers that look them up, map them to EPSG unit codes and convert Time values. Conversions
 * resolve both units through the shared Units array and hand the arithmetic to Unit.ConvertUnit.
 */
using System;
using System.Linq;

namespace ElleVo.Common.Units {
  public static class TimeUnits {
    /// <summary>
    /// GetUnit indexes this array by the enum's integer value, so each entry must sit at the
    /// position equal to its Code.
    /// </summary>
    public static Unit[] Units = {
      new Unit(
        (int)TimeUnit.Second,
        CatalogName.EPSG,
        "second",
        "s",
        "second",
        0,
        1,
        1,
        0,
        EpsgUomSecond,
        null
      ) {
        Description = "SI base unit for time."
      },
      new Unit(
        (int)TimeUnit.Year,
        CatalogName.EPSG,
        "year",
        "yr",
        "second",
        0,
        AngularVelocityUnits.SecondsPerYear,
        1,
        0,
        EpsgUomYear,
        null
      ) {
        Description = "The year as a defined multiple of the second that minimizes time-dependent inaccuracy."
      }
    };

    #region extension methods

    public static Unit GetUnit(this TimeUnit unit) => Units[(int)unit];

    /// <summary>
    /// Any TimeUnit other than Second or Year throws ArgumentOutOfRangeException.
    /// </summary>
    public static int GetTimeEpsgCode(TimeUnit unit) {
      switch (unit) {
        case TimeUnit.Second: {
            return EpsgUomSecond;
          }
        case TimeUnit.Year: {
            return EpsgUomYear;
          }
        default: throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Returns the input unchanged when its unit already matches; otherwise converts its value from
    /// the current unit to newUom.
    /// </summary>
    public static Time ToUnitType(Time length, TimeUnit newUom) {
      return (length.Units != newUom)
        ? new Time(
          Unit.ConvertUnit(length.Value, GetUnit(length.Units), GetUnit(newUom)),
          newUom
        )
        : length;
    }

    public static Time ToUnitType(Time length, Unit newUom) {
      // Matching compares the enum's integer value with the target unit's Code.
      return ((int)length.Units != newUom.Code)
        ? new Time(
          Unit.ConvertUnit(length.Value, GetUnit(length.Units), newUom),
          newUom
        )
        : length;
    }

    public static Unit ToUnit(this TimeUnit unit)
      => Units.First(i => i.Code == (int)unit);

    public static Unit ParseUnit(string symbolOrName)
      => Units.ParseUnit(symbolOrName);

    #endregion extension methods

    #region constants

    public const int EpsgUomSecond = 1040;

    public const int EpsgUomYear = 1029;

    #endregion constants
  }
}
