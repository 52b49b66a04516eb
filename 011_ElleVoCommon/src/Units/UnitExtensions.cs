/*
 * Looks up a Unit in any sequence by name, symbol or alias, ignoring case under invariant-culture
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Units
{
    internal static class UnitExtensions
    {
        /// <summary>
        /// Returns true only when ParseUnit found a match; otherwise unit is null.
        /// </summary>
        public static bool TryParseUnit(this IEnumerable<Unit> units, string symbol, out Unit unit)
        {
            unit = ParseUnit(units, symbol);

            return unit != null;
        }


        /// <summary>
        /// Checks each unit's Name, then Symbol, then Aliases before moving on, so the first unit
        /// in sequence order that matches any of them wins. Returns null when none match.
        /// </summary>
        public static Unit ParseUnit(this IEnumerable<Unit> units, string symbol)
        {
            foreach (var unit in units)
            {
                if (string.Equals(unit.Name, symbol, StringComparison.InvariantCultureIgnoreCase))
                {
                    return unit;
                }

                if (string.Equals(unit.Symbol, symbol, StringComparison.InvariantCultureIgnoreCase))
                {
                    return unit;
                }

                if (unit.Aliases != null)
                {
                    if (unit.Aliases.Any(alias => string.Equals(alias, symbol, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return unit;
                    }
                }
            }
            return null;
        }
    }
}
