/*
 * Descriptive metadata for a geopotential method. IGeopotentialCtdMethod extends it with the
 * calculation over a pressure-density profile.
 */
using System.ComponentModel.Composition;
using ElleVo.Common.Units;

namespace ElleVo.Common.SeaWaterCalcs
{
    public interface IGeopotentialMethod
    {
        string Name{ get; }
        string Code{ get; }
        string DisplayName { get; }
        string ConversionType { get; }
        string Notes { get; }
    }
}
