/*
 * Names the error and warning bits of two 32-bit sensor status words as [Flags] enums, so several
 * states can be combined or tested in one value.
 */
using System;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
   // INS sensor status bitmasks
   internal static class InsSensorStatusTypes
   {
      [Flags]
      public enum Status1 : uint
      {
         /// <summary>
         /// Many checks come as one bit per axis in X, Y, Z order, for example FOG_X/Y/Z_CRC_ERR at
         /// bits 22–24.
         /// </summary>
         DATA_READY_ERR = (1 << 0),
         SOURCE_POWER_CONTROL_ERR = (1 << 1),
         SOURCE_DIODE_ERR = (1 << 2),
         SOURCE_MODE_ERR = (1 << 3),
         ACC_X_SATURATION_ERR = (1 << 4),
         ACC_Y_SATURATION_ERR = (1 << 5),
         ACC_Z_SATURATION_ERR = (1 << 6),
         ACC_X_ACQ_ERR = (1 << 7),
         ACC_Y_ACQ_ERR = (1 << 8),
         ACC_Z_ACQ_ERR = (1 << 9),
         FOG_X_SATURATION_ERR = (1 << 10),
         FOG_Y_SATURATION_ERR = (1 << 11),
         FOG_Z_SATURATION_ERR = (1 << 12),
         FOG_X_VPI_ERR = (1 << 13),
         FOG_Y_VPI_ERR = (1 << 14),
         FOG_Z_VPI_ERR = (1 << 15),
         FOG_X_LOW_POWER = (1 << 16),
         FOG_Y_LOW_POWER = (1 << 17),
         FOG_Z_LOW_POWER = (1 << 18),
         FOG_X_ACQ_ERR = (1 << 19),
         FOG_Y_ACQ_ERR = (1 << 20),
         FOG_Z_ACQ_ERR = (1 << 21),
         FOG_X_CRC_ERR = (1 << 22),
         FOG_Y_CRC_ERR = (1 << 23),
         FOG_Z_CRC_ERR = (1 << 24),
         TEMP_ACQ_ERR = (1 << 25),
         TEMP_THRESHOLD_ERR = (1 << 26),
         DTEMP_THRESHOLD_ERR = (1 << 27),
         SENSOR_DATA_FIFO_WARNING = (1 << 28),
         SENSOR_DATA_FIFO_ERR = (1 << 29),
         SOURCE_POWER_ERR = (1 << 30),
         /// <summary>
         /// The top bit needs 1u, because 1 &lt;&lt; 31 is a negative int constant and cannot
         /// become a uint member.
         /// </summary>
         SOURCE_RECEPTION_ERR = (1u << 31),
      }
      [Flags]
      public enum Status2 : uint
      {
         FOG_X_ERR = (1 << 0),
         FOG_Y_ERR = (1 << 1),
         FOG_Z_ERR = (1 << 2),
         SOURCE_ERR = (1 << 3),
         ACC_X_ERR = (1 << 4),
         ACC_Y_ERR = (1 << 5),
         ACC_Z_ERR = (1 << 6),
         TEMP_ERR = (1 << 7),
         DSP_OVERLOAD = (1 << 8),
         ERR_INIT_CAN_ACC_X = (1 << 9),
         ERR_INIT_CAN_ACC_Y = (1 << 10),
         ERR_INIT_CAN_ACC_Z = (1 << 11),
         /// <summary>
         /// Bits 12–29 of this word have no name. The last two bits mark degraded mode and failure
         /// mode.
         /// </summary>
         DEGRADED_MODE = (1 << 30),
         FAILURE_MODE = (1u << 31)
      }
   }
}
