using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.SeaWaterCalcs
{
    /// <summary>
    /// Interface for calculating geopotential from CTD data
    /// </summary>
    public interface IGeopotentialCtdMethod :IGeopotentialMethod
    {
        /// <summary>
        /// Computes geopotential at the given pressure by working through the supplied pressure and
        /// density profile.
        /// </summary>
        double GetGeopotentialValue(Pressure pressure, IEnumerable<SeaWaterCalcs.PressureDensityValue> profile);
    }
}
