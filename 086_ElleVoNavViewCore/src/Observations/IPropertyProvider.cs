/*
 * Describes a provided property by its runtime type and unit.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations {
    public interface IPropertyProvider {
        Type PropertyType { get; }
        Unit Unit { get; }
    }
}
