using System.Collections.Generic;
using System.Diagnostics;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Describes one unit and its conversion to the base unit as (A + B * value) / (C + D * value).
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class Unit
    {
        public Unit(
            int code, 
            CatalogName catalogName, 
            string name, 
            string symbol, 
            string baseUnit, 
            double factorA, 
            double factorB, 
            double factorC = 1, 
            double factorD = 0, 
            int? epsgCode = null,
            IEnumerable<string> aliases = null)
        {
            Code = code;
            CatalogName = catalogName;
            Name = name;
            Symbol = symbol;
            BaseUnit = baseUnit;
            FactorA = factorA;
            FactorB = factorB;
            FactorC = factorC;
            FactorD = factorD;
            EpsgCode = epsgCode;
            Aliases = aliases;
        }

        /// <summary>
        /// Describes a unit by its EPSG code and the ratio to the base unit: base value =
        /// (conv + value * dmult) / mult. For example ppm per year to unity per second has dmult 1 and
        /// mult 3.1556925445e13 (seconds per year times 1e6).
        /// </summary>
        public Unit(
            int unitCode,
            CatalogName catalogName,
            string name,
            string symbol,
            string baseUnit,
            int? code,
            double? dmult,
            double? mult,
            double? conv,
            IEnumerable<string> aliases = null)
            : this(unitCode, catalogName, name, symbol, baseUnit, conv ?? 0, dmult ?? 1, mult ?? 1, 0, code, aliases)
        {
        }

        public int Code { get; private set; }
        public CatalogName CatalogName { get; private set; }
        public string Name { get; private set; }
        public string Symbol { get; private set; }
        public string BaseUnit { get; private set; }
        public double FactorA { get; private set; }
        public double FactorB { get; private set; }
        public double FactorC { get; private set; }
        public double FactorD { get; private set; }
        public int? EpsgCode { get; }
        public string Description { get; internal set; }
        public IEnumerable<string> Aliases { get; internal set; }

        /** Public calls */

        /// <summary>
        /// Base value = (A + B * value) / (C + D * value)
        /// Assume that values are valid.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="fromUnit">Unit of value.</param>
        /// <param name="toUnit">Output unit of measure.</param>
        /// <returns>Value in the output unit.</returns>
        public static double ConvertUnit(double value, Unit fromUnit, Unit toUnit)
        {
            // When both units have zero A and D the formula is a plain ratio, e.g. kN.m to N.m is
            // (1000/1)/(1/1) * value = 1000 * value.
            if (fromUnit.FactorA == 0 && fromUnit.FactorD == 0 && toUnit.FactorA == 0 && toUnit.FactorD == 0)
            {
                var baseUnitScaleTo = fromUnit.FactorB / fromUnit.FactorC;
                var baseUnitScaleFrom = toUnit.FactorB / toUnit.FactorC;

                var result = (baseUnitScaleTo / baseUnitScaleFrom) * value;


                return result;
            }

            // Otherwise the value goes to base units with fromUnit's factors, and toUnit's formula
            // is inverted: x = (A - C*base) / (D*base - B).
            double numerator = toUnit.FactorA - (toUnit.FactorC * ((fromUnit.FactorA + fromUnit.FactorB * value) / (fromUnit.FactorC + fromUnit.FactorD * value)));
            double denominator = toUnit.FactorD * ((fromUnit.FactorA + fromUnit.FactorB * value) / (fromUnit.FactorC + fromUnit.FactorD * value)) - toUnit.FactorB;
            double result1 = numerator / denominator;
            return result1;
        }

        /// <summary>
        /// Converts one of this unit to the given unit.
        /// </summary>
        /// <param name="toUnit">Output unit of measure.</param>
        /// <returns>The scale factor.</returns>
        public double ToScaleFactor(Unit toUnit)
        {
            // Result is how many toUnit equal one of this unit; for kN.m to N.m that is 1000.
            double result = ConvertUnit(1, this, toUnit);
            return result;
        }


    }
}
