/*
 * Byte-backed digital input status with named values only for 0 and 3.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum DigitalInputStatus : byte
    {
        AllLow = 0, //0b00000000
        AllHigh = 3 //0b00000011
    }
}
