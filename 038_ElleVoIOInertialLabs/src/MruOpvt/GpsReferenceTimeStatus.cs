/*
 * Lists the validity states of the GPS reference time, each with readable Description text. Values
 * run from 0 (Unknown) to 3 (Fine) in declaration order.
 */
using System.ComponentModel;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal enum GpsReferenceTimeStatus
    {
        [Description("Time validity is unknown")]
        Unknown,

        [Description("Time is coarse set and is being steered")]
        Coarse,

        [Description("Position is lost and the range bias cannot be calculated")]
        PositionLost,

        [Description("Time is fine set and is being steered")]
        Fine
    }
}
