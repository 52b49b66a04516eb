/*
 * Temperature scales in which a value may be given. K is the zero default.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum TemperatureUnit
    {
        K,
        DEGC,
        DEGF,
        DEGR
    }
}
