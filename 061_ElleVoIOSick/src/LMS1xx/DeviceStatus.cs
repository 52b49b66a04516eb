/*
 * Ushort device status codes from Undefined 0 up to MeasurementActive 7.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum DeviceStatus : ushort
    {
        Undefined = 0,
        Initialization = 1,
        Configuration = 2,
        Idle = 3,
        Rotating = 4,
        InPreparation = 5,
        Ready = 6,
        MeasurementActive = 7
    }
}
