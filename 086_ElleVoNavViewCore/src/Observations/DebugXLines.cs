/*
 * Field positions for a record about a port and a starboard cable engine, and the engine mode
 * values.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.Common.Events;


namespace ElleVo.NavViewCore.Observations {
    /// <summary>
    /// Members count up from Prefix at 0, so the port fields take positions 1 to 5 and the
    /// starboard fields 6 to 10.
    /// </summary>
    internal enum Fields {
        Prefix = 0,
        PortCableEngineTime,
        PortCableEngineCountCm,
        PortCableEngineSpeedCMperSec,
        PortCableEngineTensioninKn,
        PortCableEngineMode,
        StbdCableEngineTime,
        StbdCableEngineCountCm,
        StbdCableEngineSpeedCMperSec,
        StbdCableEngineTensioninKn,
        StbdCableEngineMode,

    };

    public enum EngineMode {
        Automatic = 0,
        Manual
    };
}
