/*
 * Chooses how pressure is converted to depth. UNESCO is an alias of Unesco.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.SeaWaterCalcs
{    
    public enum PressureToDepthMethod
    {
        Unesco,
        UNESCO = Unesco,
        Density,
        Dynamic
    }
   
}
