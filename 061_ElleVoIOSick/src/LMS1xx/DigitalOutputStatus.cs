/*
 * Byte-backed digital output status with named values only for 0 and 7.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum DigitalOutputStatus : byte
    {
        AllLow = 0, //0b00000000
        AllHigh = 7 //0b00000111
    }
}
