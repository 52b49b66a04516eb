/*
 * Exposes an estimated time of arrival as separate unsigned month, day, hour and minute values.
 */
namespace ElleVo.Common.Ais
{
    public interface IHaveETA
    {
        uint EtaMonth { get; }
        uint EtaDay { get; }
        uint EtaHour { get; }
        uint EtaMinute { get; }
    }
}
