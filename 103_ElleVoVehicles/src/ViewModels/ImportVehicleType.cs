/*
 * Internal enum naming three import kinds: real-time, remote and telemetry.
 */
namespace ElleVo.Vehicles.ViewModels
{
    internal enum ImportVehicleType
    {
        RealTime,

        Remote,

        Telemetry
    }
}
