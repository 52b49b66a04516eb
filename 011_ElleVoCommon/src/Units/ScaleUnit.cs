/*
 * Dimensionless scale units: unity, parts per million or per billion, or a coefficient.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum ScaleUnit
    {
        Unity,
        PartsPerMillion,
        Coefficient,
        PartsPerBillion,
    }
}
