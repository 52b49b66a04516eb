/*
 * Enumerates three activity states: on, standby and off.
 */
namespace ElleVo.Vehicles
{
    public enum ActiveState
    {
        On,

        Standby,

        Off
    }
}
