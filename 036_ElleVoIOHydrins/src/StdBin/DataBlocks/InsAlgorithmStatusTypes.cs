/*
 * Names the bits of four 32-bit algorithm status words as [Flags] enums, so several states can be
 * held in one value and tested with & or HasFlag. Many aided sensors take a run of four bits in
 * the order RECEIVED, VALID, WAITING, REJECTED. Some bit positions are left without a name, such
 * as 8–11 in Status2 and 16, 24–26 and 29–31 in Status3.
 */
using System;

namespace ElleVo.IO.Hydrins.StdBin.DataBlocks
{
   internal static class InsAlgorithmStatusTypes
   {
      [Flags]
      public enum Status1 : uint
      {
         /// <summary>
         /// Example: a word of 0x2001 has NAVIGATION (bit 0) and GPS_VALID (bit 13) set.
         /// </summary>
         NAVIGATION = (1 << 0),
         ALIGNMENT = (1 << 1),
         FINE_ALIGNMENT = (1 << 2),
         DEAD_RECKONING = (1 << 3),
         GPS_ALTITUDE = (1 << 4),
         DEPTHSENSOR_ALTITUDE = (1 << 5),
         ZERO_ALTITUDE = (1 << 6),
         HYDRO_ALTITUDE = (1 << 7),
         LOG_RECEIVED = (1 << 8),
         LOG_VALID = (1 << 9),
         LOG_WAITING = (1 << 10),
         LOG_REJECTED = (1 << 11),
         GPS_RECEIVED = (1 << 12),
         GPS_VALID = (1 << 13),
         GPS_WAITING = (1 << 14),
         GPS_REJECTED = (1 << 15),
         USBL_RECEIVED = (1 << 16),
         USBL_VALID = (1 << 17),
         USBL_WAITING = (1 << 18),
         USBL_REJECTED = (1 << 19),
         DEPTH_RECEIVED = (1 << 20),
         DEPTH_VALID = (1 << 21),
         DEPTH_WAITING = (1 << 22),
         DEPTH_REJECTED = (1 << 23),
         LBL_RECEIVED = (1 << 24),
         LBL_VALID = (1 << 25),
         LBL_WAITING = (1 << 26),
         LBL_REJECTED = (1 << 27),
         ALTITUDE_SATURATION = (1 << 28),
         SPEED_SATURATION = (1 << 29),
         INTERPOLATION_MISSED = (1 << 30),
         /// <summary>
         /// The top bit needs 1u, because 1 &lt;&lt; 31 is a negative int constant and cannot be
         /// converted to a uint member.
         /// </summary>
         HEAVE_INITIALISATION = (1u << 31)
      }
      [Flags]
      public enum Status2 : uint
      {
         /// <summary>
         /// GPS2 takes bits 4–7 and the next group starts at bit 12, so bits 8–11 have no name.
         /// </summary>
         WATERTRACK_RECEIVED = (1 << 0),
         WATERTRACK_VALID = (1 << 1),
         WATERTRACK_WAITING = (1 << 2),
         WATERTRACK_REJECTED = (1 << 3),
         GPS2_RECEIVED = (1 << 4),
         GPS2_VALID = (1 << 5),
         GPS2_WAITING = (1 << 6),
         GPS2_REJECTED = (1 << 7),
         ALTITUDE_RECEIVED = (1 << 12),
         ALTITUDE_VALID = (1 << 13),
         ALTITUDE_WAITING = (1 << 14),
         ALTITUDE_REJECTED = (1 << 15),
         ZUPT_MODE_ACTIVATED = (1 << 16),
         ZUPT_MODE_VALID = (1 << 17),
         AUTOSTATICBENCH_ZUPT_MODE = (1 << 18),
         AUTOSTATICBENCH_ZUPT_VALID = (1 << 19),
         STATIC_CONVERGENCE_ON = (1 << 20),
         STATIC_CONV_GO_TO_NAV = (1 << 21),
         FAST_ALIGNEMENT = (1 << 22),
         EMULATION_MODE = (1 << 23),
         EMLOG_RECEIVED = (1 << 24),
         EMLOG_VALID = (1 << 25),
         EMLOG_WAITING = (1 << 26),
         EMLOG_REJECTED = (1 << 27),
         MANUALGPS_RECEIVED = (1 << 28),
         MANUALGPS_VALID = (1 << 29),
         MANUALGPS_WAITING = (1 << 30),
         MANUALGPS_REJECTED = (1u << 31)
      }
      [Flags]
      public enum Status3 : uint
      {
         /// <summary>
         /// The second and third USBL take bits 8–15, and CALCHK at bit 17 leaves bit 16 without a
         /// name.
         /// </summary>
         SVL_RECEIVED = (1 << 0),
         SVL_VALID = (1 << 1),
         SVL_WAITING = (1 << 2),
         SVL_REJECTED = (1 << 3),
         EMLOG2_RECEIVED = (1 << 4),
         EMLOG2_VALID = (1 << 5),
         EMLOG2_WAITING = (1 << 6),
         EMLOG2_REJECTED = (1 << 7),
         USBL2_RECEIVED = (1 << 8),
         USBL2_VALID = (1 << 9),
         USBL2_WAITING = (1 << 10),
         USBL2_REJECTED = (1 << 11),
         USBL3_RECEIVED = (1 << 12),
         USBL3_VALID = (1 << 13),
         USBL3_WAITING = (1 << 14),
         USBL3_REJECTED = (1 << 15),
         CALCHK = (1 << 17),
         RESTORE_ATTITUDE_FAILED = (1 << 18),
         REL_SPD_ZUP_ACTIVATED = (1 << 19),
         REL_SPD_ZUP_VALID = (1 << 20),
         EXT_SENSOR_OUTDATED = (1 << 21),
         SENSOR_USED_BEFORE_CALIB = (1 << 22),
         RESTORE_ATTITUDE_REJECTED = (1 << 23),
         POLAR_VALIDITY = (1 << 27),
         FIRM_INCOMPATIBLES = (1 << 28)
      }
      [Flags]
      public enum Status4 : uint
      {
         /// <summary>
         /// Only bits 0–12 are named in this word.
         /// </summary>
         LOG2_RECEIVED = (1 << 0),
         LOG2_VALID = (1 << 1),
         LOG2_WAITING = (1 << 2),
         LOG2_REJECTED = (1 << 3),
         WATERTRACK2_RECEIVED = (1 << 4),
         WATERTRACK2_VALID = (1 << 5),
         WATERTRACK2_WAITING = (1 << 6),
         WATERTRACK2_REJECTED = (1 << 7),
         DVL_DIST_TRAVELLED_VALID = (1 << 8),
         DVL_CALIBRATION_NONE = (1 << 9),
         DVL_ROUGH_CALIBRATION = (1 << 10),
         DVL_FINE_CALIBRATION = (1 << 11),
         DVL_CHECK_CALIBRATION = (1 << 12),
      }
   }
}
