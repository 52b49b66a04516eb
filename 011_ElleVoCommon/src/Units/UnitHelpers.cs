/*
 * Copies the units that UnitConverter returns for a unit type into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ElleVo.Common.Units
{
    public static class UnitHelpers
    {
        public static List<Unit> GetUnits(Type unitType) => UnitConverter.GetUnits(unitType).ToList();
    }
}
