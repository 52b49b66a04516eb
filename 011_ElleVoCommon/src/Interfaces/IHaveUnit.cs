/*
 * Exposes a Unit value and a method that returns that unit's symbol as text.
 */
using ElleVo.Common.Units;

namespace ElleVo.Common.Interfaces
{
    public interface IHaveUnit
    {
        Unit Units { get; }
        string GetUnitSymbol();
    }
}
