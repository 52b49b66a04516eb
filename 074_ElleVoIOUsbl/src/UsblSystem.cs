using System;
using System.Linq;

namespace ElleVo.IO.Usbl
{
    /// <summary>
    /// Each of the systems might support a different set of parameters and formats
    /// </summary>
    [Flags]
    public enum UsblSystem
    {
        /// <summary>
        /// Pretty old protocol, from Kongsberg
        /// </summary>
        HiPAP,
        Ixsea,
        Nautronix,
        /// <summary>
        /// From Ixmebex, no parameters to control as far as the user is concerned
        /// </summary>
        Soardyne,
        /// <summary>
        /// LinkQuest TrackPoint 
        /// </summary> 
        TrackPoint,
        /// <summary>
        /// LinkQuest TrackLink 
        /// </summary>
        TrackLink,

    }
}
