/*
 * Keeps one static table of tesla and gauss units with metric prefixes, and uses it to convert
 * MagneticField values between units, map symbols to MagneticFieldUnit values and list unit
 * choices. The static constructor fills the table, and every method below reads it. Most lookups
 * index the array by the enum's integer value, while ToUnit matches each row's Code instead.
 */
namespace ElleVo.Common.Units
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    public static class MagneticFieldUnits
    {
        /// <summary>
        /// Runs once, before the first use of any member, so Units is set before any method below
        /// reads it.
        /// </summary>
        static MagneticFieldUnits()
        {
            InitUnits();
        }

        public static Unit[] Units { get; private set; }

        private static void InitUnits()
        {
            Units = new Unit[]
            {
            new Unit((int)MagneticFieldUnit.Tesla, CatalogName.NIST_SI, "tesla", "T", "T", 0, 1, 1, 0, null, null),
            new Unit((int)MagneticFieldUnit.MilliTesla, CatalogName.NIST_SI, "milliTesla", "mT", "T", 0, 0.001, 1, 0, null, null),
            new Unit((int)MagneticFieldUnit.MicroTesla, CatalogName.NIST_SI, "microTesla", "uT", "T", 0, 0.000001, 1, 0, null, null),
            new Unit((int)MagneticFieldUnit.NanoTesla, CatalogName.NIST_SI, "nanoTesla", "nT", "T", 0,  0.000000001, 1, 0, null, null),
            new Unit((int)MagneticFieldUnit.PicoTesla, CatalogName.NIST_SI, "picoTesla", "pT", "T", 0,  0.000000000001, 1, 0, null, null),
            new Unit((int)MagneticFieldUnit.KiloTesla, CatalogName.NIST_SI, "kiloTesla", "kT", "T", 0, 1000, 1, 0, null, null),
            new Unit((int)MagneticFieldUnit.MegaTesla, CatalogName.NIST_SI, "megaTesla", "MT", "T", 0, 1000000, 1, 0, null, null),

            new Unit((int)MagneticFieldUnit.Gauss, CatalogName.NIST_SI, "gauss", "G", "T", 0, 0.0001, 1, 0,    null, null),
            new Unit((int)MagneticFieldUnit.MilliGauss, CatalogName.NIST_SI, "milliGauss", "mG", "T", 0, 0.0000001, 1, 0,   null, null),
            new Unit((int)MagneticFieldUnit.MicroGauss, CatalogName.NIST_SI, "microGauss", "uG", "T", 0, 0.0000000001, 1, 0,   null, null),
            new Unit((int)MagneticFieldUnit.NanoGauss, CatalogName.NIST_SI, "nanoGauss", "nG", "T", 0,  0.0000000000001, 1, 0,    null, null),
            };
        }

        /// <summary>
        /// Reads the row at the enum's integer position, so the result is right only while each
        /// enum value equals its row's index in Units.
        /// </summary>
        public static Unit GetUnit(this MagneticFieldUnit unit)
        {
            return Units[(int)unit];
        }

        public static Unit ToUnit(this MagneticFieldUnit unit)
        {
            // Matches on Code regardless of row order, and throws InvalidOperationException when
            // no row matches.
            return Units.First(s => s.Code == (int)unit);
        }

        public static MagneticField ToUnitType(MagneticField magneticField, MagneticFieldUnit newUom)
        {
            if (magneticField.Units == newUom)
            {
                return magneticField;
            }

            // Multiplies by the old unit's FactorB/FactorC ratio and divides by the new unit's; if
            // those ratios were 0.001 and 0.0001, a value of 5 would become 5 * 0.001 / 0.0001 =
            // 50.
            return new MagneticField(magneticField.Value * (Units[(int)magneticField.Units].FactorB / Units[(int)magneticField.Units].FactorC /
                (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)), newUom);
        }

        public static MagneticField ToUnitType(MagneticField value, Unit newUom)
        {
            // Matching codes return the same value; otherwise Unit.ConvertUnit converts the number
            // from the value's current row to newUom.
            if ((MagneticFieldUnit)newUom.Code != value.Units)
            {
                return (MagneticField.FromUnit(Unit.ConvertUnit(value.Value, value.Units.GetUnit(), newUom), newUom));
            }

            return value;
        }

        public static bool TryParseMagneticFieldUnit(string symbol, out MagneticFieldUnit units)
        {
            // Scans rows in table order and tests each row's Symbol, then its aliases, with exact
            // case-sensitive comparison; the first match wins, so "mT" and "MT" resolve to
            // different units.
            foreach (var unit in Units)
            {
                if (unit.Symbol == symbol)
                {
                    units = (MagneticFieldUnit)unit.Code;
                    return true;
                }

                if (unit.Aliases != null)
                {
                    foreach (var v in unit.Aliases)
                    {
                        if (v == symbol)
                        {
                            units = (MagneticFieldUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }

            // With no match, the out value falls back to MagneticField.DisplayUoM, so callers must
            // check the returned flag.
            units = MagneticField.DisplayUoM;
            return false;
        }

        public static MagneticFieldUnit ParseMagneticFieldUnit(string symbol)
        {
            if (!TryParseMagneticFieldUnit(symbol, out var speedUnit))
            {
                // The unmatched symbol becomes the exception message.
                throw new NotSupportedException(symbol);
            }

            return speedUnit;
        }

        public static IEnumerable<Tuple<MagneticFieldUnit, string, string>> MagneticFieldUnitOfMeasureOptions
        {
            get
            {
                // Yields code, symbol and name lazily in table order, reading Units again on each
                // enumeration.
                foreach (var unit in Units)
                {
                    yield return Tuple.Create((MagneticFieldUnit)unit.Code, unit.Symbol, unit.Name);
                }
            }
        }

        public static string GetSymbol(MagneticFieldUnit magneticFieldUnit)
        {
            return Units[(int)magneticFieldUnit].Symbol;
        }

        public static string GetName(MagneticFieldUnit magneticFieldUnit)
        {
            return Units[(int)magneticFieldUnit].Name;
        }
    }
}
