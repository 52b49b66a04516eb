/*
 * Three measurement control states: Off 0, On 1, Standby 2.
 */
namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    enum MeasurmentControlState
    {
        Off,
        On,
        Standby
    }
}
