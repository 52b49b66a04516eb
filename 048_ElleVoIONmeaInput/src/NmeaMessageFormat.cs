/*
 * Flags enum of NMEA message formats in which each member is a single bit, so formats combine with
 * bitwise OR. No member uses bit 3: GLL is 4 and ROV is 16.
 */
using System;

namespace ElleVo.IO.NmeaInput
{
  [Flags]
  public enum NmeaMessageFormat
  {
    None = 0,
    HDT = 1 << 0,
    GGA = 1 << 1,
    GLL = 1 << 2,
    ROV = 1 << 4,
    ZDA = 1 << 5,
    SONDEP = 1 << 6,
    RMC = 1 << 7,
    PPS = 1 << 8,
    PTNL = 1 << 9,
    VTG = 1 << 10,
    GSA = 1 << 11,
    GSV = 1 << 12,
    GST = 1 << 13,
    PSONNAV = 1 << 14,
    GRS = 1 << 15,
    THS = 1 << 16,
    PSXN = 1 << 17,
    AIS = 1 << 18,
    DBT = 1 << 19,
    CYDARIX = 1 << 20,
    MWD = 1 << 21,
    MTW = 1 << 22,
    DWA = 1 << 23,
    VBW = 1 << 24,
    DRU = 1 << 25,
    DPT = 1 << 26
  }
}
