using ElleVo.Acoustics.IO;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics
{
    public interface I6GDevice : IUniqueName
    {
        // Hex formatted... 
        // ex.
        // Sub-system Identification Code (Transceiver = "23"),Serial Communication Interface Code ("2"), Address ("1"): = 2 2311
        string Address { get; }

        FixedStatus FixedStatus { get; set; }
        VolatileStatus VolatileStatus { get; set; }
        ConfigurationStatus6G ConfigurationStatus { get; set; }
    }
}
