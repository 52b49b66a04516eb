/*
 * Keeps a fixed table of density units, all defined against kg/m3, and offers conversion, symbol
 * parsing and lookup over it. Most members index the Units array directly by the enum value, so
 * each row's position must equal its Code and the DensityUnit enum must match those codes. ToUnit
 * instead searches by Code. The static constructor fills the table before any member runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Units
{
    public static class DensityUnits
    {
        public static Unit[] Units;

        static DensityUnits()
        {
            InitUnits();
        }
        private static void InitUnits()
        {
            Units = new[] {
                    new Unit(0, CatalogName.POSC, "kilogram/cubic metre", "kg/m3", "kg/m3", 0, 1, 1, 0),
                    new Unit(1, CatalogName.POSC, "ten thousand kilograms per cubic metre", "10Mg/m3", "kg/m3", 0, 10000, 1, 0),
                    new Unit(2, CatalogName.POSC, "grams/cubic centimetre", "g/cm3", "kg/m3", 0, 1000, 1, 0),
                    new Unit(3, CatalogName.POSC, "grams/cubic decimetre", "g/dm3", "kg/m3", 0, 1, 1, 0),
                    new Unit(4, CatalogName.POSC, "grams/cubic metre", "g/m3", "kg/m3", 0, 0.001, 1, 0),
                    new Unit(5, CatalogName.POSC, "grams/litre", "g/L", "kg/m3", 0, 1, 1, 0),
                    new Unit(6, CatalogName.POSC, "grams/US gallon", "g/galUS", "kg/m3", 0, 0.264172, 1, 0),
                    new Unit(7, CatalogName.POSC, "grams/UK gallon", "g/galUK", "kg/m3", 0, 0.2199692, 1, 0 ),
                };
        }

        /// <summary>
        /// Converts by multiplying by the source unit's FactorB/FactorC ratio and dividing by the
        /// target's. For example, if g/cm3 has a ratio of 1000 and kg/m3 a ratio of 1, then 2 g/cm3
        /// becomes 2 * 1000 / 1 = 2000 kg/m3. When the units are equal, the input is returned as
        /// is.
        /// </summary>
        public static Density ToUnitType(Density density, DensityUnit newUom)
        {
            if (density.Units == newUom) return density;

            return new Density(density.Value * ((Units[(int)density.Units].FactorB / Units[(int)density.Units].FactorC) / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)), newUom);
        }

        public static Density ToUnitType(Density density, Unit newUom)
        {
            // The Unit's Code is cast straight to the enum, so a Unit from another table would be
            // read by its position in this one.
            return ToUnitType(density, (DensityUnit)newUom.Code);
        }

        public static Unit ToUnit(this DensityUnit unit)
        {
            // First throws InvalidOperationException when no row carries that code.
            return Units.First(i => i.Code == (int)unit);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, checking the symbol before the aliases, row by row
        /// in table order, so the first row that matches wins. On failure, units is set to the
        /// preference default and false is returned.
        /// </summary>
        public static bool TryParseDensityUnit(string symbol, out DensityUnit units)
        {
            foreach (var unit in Units)
            {
                if (unit.Symbol == symbol)
                {
                    units = (DensityUnit)unit.Code;
                    return true;
                }
                if (unit.Aliases != null)
                {
                    foreach (var alias in unit.Aliases)
                    {
                        if (alias == symbol)
                        {
                            units = (DensityUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }
            units = DensityPreferences.DefaultDisplayDensityUoM;
            return false;
        }

        public static DensityUnit ParseDensityUnit(string symbol)
        {
            DensityUnit units;
            if (!TryParseDensityUnit(symbol, out units))
            {
                throw new NotSupportedException(symbol);
            }
            return units;
        }

        public static IEnumerable<Tuple<DensityUnit, string, string>> DensityUnitOfMeasureOptions
        {
            get
            {
                foreach (var unit in Units)
                    yield return new Tuple<DensityUnit, string, string>((DensityUnit)unit.Code, unit.Symbol, unit.Name);
            }
        }

        /// <summary>
        /// Lists only kg/m3 and g/cm3, taken by position from rows 0 and 2.
        /// </summary>
        public static IEnumerable<Tuple<DensityUnit, string, string>> CommonDensityUnitOfMeasureOptions
        {
            get
            {
                yield return new Tuple<DensityUnit, string, string>(DensityUnit.KGM3, Units[0].Symbol, Units[0].Name);
                yield return new Tuple<DensityUnit, string, string>(DensityUnit.GCM3, Units[2].Symbol, Units[2].Name);
            }
        }

        public static string GetUnitOfMeasureSymbol(DensityUnit densityUnit)
        {
            return Units[(int)densityUnit].Symbol;
        }

        public static string GetUnitOfMeasureName(DensityUnit densityUnit)
        {
            return Units[(int)densityUnit].Name;
        }
    }
}
