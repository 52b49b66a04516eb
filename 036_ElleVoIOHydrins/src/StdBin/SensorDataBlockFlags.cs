/*
 * [Flags] bits, one per external sensor block, in bits 0–22 of an int. Utc | Depth gives 1 + 512 =
 * 513.
 */
using System;

namespace ElleVo.IO.Hydrins.StdBin
{
   [Flags]
   internal enum SensorDataBlockFlags
   {
      Utc = 1 << 0,
      Gps1 = 1 << 1,
      Gps2 = 1 << 2,
      ManualGps = 1 << 3,
      EmLog1 = 1 << 4,
      EmLog2 = 1 << 5,
      Usbl1 = 1 << 6,
      Usbl2 = 1 << 7,
      Usbl3 = 1 << 8,
      Depth = 1 << 9,
      DvlGroundSpeed = 1 << 10,
      DvlWaterSpeed = 1 << 11,
      SoundVelocity = 1 << 12,
      DMI = 1 << 13,
      /// <summary>
      /// The four LBL blocks take consecutive bits 14–17.
      /// </summary>
      Lbl1 = 1 << 14,
      Lbl2 = 1 << 15,
      Lbl3 = 1 << 16,
      Lbl4 = 1 << 17,
      EventMarkerA = 1 << 18,
      EventMarkerB = 1 << 19,
      EventMarkerC = 1 << 20,
      Dvl2GroundSpeed = 1 << 21,
      Dvl2WaterSpeed = 1 << 22,
   }
}
