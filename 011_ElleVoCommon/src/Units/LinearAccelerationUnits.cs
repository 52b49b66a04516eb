/*
 * Holds a fixed table of linear acceleration units and converts, parses and names units through
 * it. The static constructor fills Units once, and the other members either index that array by
 * the integer value of a LinearAccelerationUnit or scan it in order. Conversion scales a value by
 * the ratio of the source and target units' FactorB/FactorC, and parsing matches symbols and
 * aliases in table order. TypeHelper only forwards a name to Type.GetType.
 */
using System;
using System.Collections.Generic;


namespace ElleVo.Common.Units {
    public static class TypeHelper {
        public static Type GetType(string typeName) {
            Type theType = Type.GetType(typeName);
            return theType;
        }
    }

    public static class LinearAccelerationUnits {
        #region Fields

        /// <summary>
        /// Conversion and name lookups index this array by the cast enum value, so entry order has
        /// to line up with the enum's numbering.
        /// </summary>
        public static Unit[] Units;

        #endregion

        #region Constructors

        static LinearAccelerationUnits() {
            InitUnits();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Per the inline comments, FactorB expresses a unit in metres per second squared, so one
        /// cm/s2 is 0.01 / 1.0 = 0.01 m/s2.
        /// </summary>
        private static void InitUnits() {
            Units = new[] {
                new Unit((int)LinearAccelerationUnit.MetersPerSecondSquared, CatalogName.POSC, "metres/second^2", // name
                    "m/s2", // symbol
                    "m/s2",
                    0.0, // constant offset (2.1), 273.15 for degrees C
                    1.0, // factor B (2.2)  values are in terms of m/s2
                    1.0,
                    0.0,
                    null,
                    null),
                new Unit((int)LinearAccelerationUnit.CentimetersPerSecondSquared, CatalogName.POSC, // catalog
                    "centimetres/second^2", // name
                    "cm/s2", // symbol
                    "cm/s2",
                    0.0, // constant offset (2.1), 273.15 for degrees C
                    .01, // factor B (2.2)  values are in terms of m/s2
                    1.0,
                    0.0,
                    null,
                    null),
            };
        }

        public static LinearAcceleration ToUnitType(
            LinearAcceleration speed,
            LinearAccelerationUnit newUom) {
            // When the unit is unchanged, the same value is returned and the arithmetic is
            // skipped.
            if (speed.Units == newUom) {
                return speed;
            }

            // Goes through the base unit: value times source B/C, divided by target B/C. For
            // example, 250 cm/s2 to m/s2 is 250 * (0.01 / 1.0) / (1.0 / 1.0) = 2.5.
            return new LinearAcceleration(
                speed.Value
                    *
                    (Units[(int)speed.Units].FactorB / Units[(int)speed.Units].FactorC
                     / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)),
                newUom);
        }

        public static bool TryParseLinearAccelerationUnit(
            string symbol,
            out LinearAccelerationUnit units) {
            // The first entry whose symbol, or one of whose aliases, equals the input wins, using
            // case-sensitive ordinal string equality. Each entry's symbol is tested before its
            // aliases.
            foreach (var unit in Units) {
                if (unit.Symbol == symbol) {
                    units = (LinearAccelerationUnit)unit.Code;
                    return true;
                }

                if (unit.Aliases != null) {
                    foreach (var alias in unit.Aliases) {
                        if (alias == symbol) {
                            units = (LinearAccelerationUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }

            // Default does not exist
            units = LinearAcceleration.DisplayUoM;
            // With no match, units still receives DisplayUoM, so callers must rely on the return
            // value rather than the out value.
            return false;
        }

        public static LinearAccelerationUnit ParseLinearAccelerationUnit(string symbol) {
            LinearAccelerationUnit linearAccelerationUnits;
            if (TryParseLinearAccelerationUnit(symbol, out linearAccelerationUnits)) {
                return linearAccelerationUnits;
            }

            // An unknown symbol throws, with the symbol itself as the message.
            throw new NotSupportedException(symbol);
        }

        /// <summary>
        /// Supports creating option lists for property display.
        /// </summary>
        public static IEnumerable<Tuple<LinearAccelerationUnit, string, string>>
            LinearAccelerationUnitOfMeasureOptions {
            // Lazily yields one (code, symbol, name) tuple per table entry in table order, reading
            // Units afresh on each enumeration.
            get {
                foreach (var unit in Units) {
                    yield return
                        Tuple.Create(
                            (LinearAccelerationUnit)unit.Code,
                            unit.Symbol,
                            unit.Name);
                }
            }
        }

        public static string GetUnitOfMeasureSymbol(LinearAccelerationUnit speedUnit) {
            // An enum value with no matching array slot throws IndexOutOfRangeException.
            return Units[(int)speedUnit].Symbol;
        }

        public static string GetUnitOfMeasureName(LinearAccelerationUnit speedUnit) {
            return Units[(int)speedUnit].Name;
        }

        #endregion
    }
} // end of namespace ElleVo.Common.Units
