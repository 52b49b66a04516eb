/*
 * Maps the three scale-velocity units to Unit records and converts ScaleVelocity values between
 * them by looking up both units and passing the value to Unit.ConvertUnit.
 */
using System;
using System.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.Units
{
    public static class ScaleVelocityUnits
    {
        /// <summary>
        /// Entry order must match the ScaleVelocityUnit values, because GetUnit indexes this array
        /// by the enum's integer; the ppb multiplier is 1000 times the ppm one.
        /// </summary>
        public static Unit[] Units = new[]
        {
            new Unit(((int)ScaleVelocityUnit.UnityPerSecond), CatalogName.EPSG, "unity per second", "", "", code : 1036,            dmult: 1        , mult: 1,                              conv: 0),
            new Unit(((int)ScaleVelocityUnit.PpmPerYear), CatalogName.EPSG, "ppm per year", "ppm/a", "unity per second",     code : ScaleUnits.EpsgUomPartsPerMillionPerYear,    dmult: 1        , mult: 3.1556925445e+13,         conv: 0,             aliases : new[]{"ppm/yr", "µm/m/a"}),
            new Unit(((int)ScaleVelocityUnit.PpbPerYear), CatalogName.EPSG, "ppb per year", "ppb/a", "unity per second",     code : ScaleUnits.EpsgUomPartsPerBillionPerYear,    dmult: 1        , mult: 3.1556925445e+16,         conv: 0,             aliases : new[]{"ppb/yr", "nm/m/a"}),
        };

        public static Unit GetUnit(this ScaleVelocityUnit unit)
        {

            // An enum value past the end of the table throws IndexOutOfRangeException here,
            // whereas ToUnit searches by Code instead of by position.
            return Units[(int)unit];
        }

        public static int GetScaleVelocityEpsgCode(ScaleVelocityUnit unit)
        {
            switch (unit)
            {
                case ScaleVelocityUnit.UnityPerSecond:
                    return 1036;
                case ScaleVelocityUnit.PpmPerYear:
                    return ScaleUnits.EpsgUomPartsPerMillionPerYear;
                case ScaleVelocityUnit.PpbPerYear:
                    return ScaleUnits.EpsgUomPartsPerBillionPerYear;
                default:
                    // Returns the same EPSG codes the table entries carry; any other enum value is
                    // rejected with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region Length

        public static ScaleVelocity ToUnitType(ScaleVelocity length, ScaleVelocityUnit newUom)
        {
            // When the units already match, the input is returned unchanged and no conversion
            // arithmetic runs.
            if (length.Units != newUom)
            {
                return ScaleVelocity.FromUnit(Unit.ConvertUnit(length.Value, GetUnit(length.Units), GetUnit(newUom)), newUom);
            }

            return length;
        }

        public static ScaleVelocity ToUnitType(ScaleVelocity length, Unit newUom)
        {
            // The target Unit's Code is cast to ScaleVelocityUnit for this check, so that Code
            // must hold the enum value.
            if (length.Units != (ScaleVelocityUnit)newUom.Code)
            {
                return ScaleVelocity.FromUnit(Unit.ConvertUnit(length.Value, GetUnit(length.Units), newUom), newUom);
            }

            return length;
        }

        public static Unit ToUnit(this ScaleVelocityUnit unit)
        {
            // First throws InvalidOperationException when no table entry has this Code.
            return Units.First(i => i.Code == (int)unit);
        }

        public static Unit ParseUnit(string symbolOrName)
        {
            // Matching is done by the ParseUnit extension on Unit arrays, run over this table.
            return Units.ParseUnit(symbolOrName);
        }
        #endregion
    }
}
