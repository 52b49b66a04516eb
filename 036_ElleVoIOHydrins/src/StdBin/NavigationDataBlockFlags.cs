/*
 * [Flags] bits, one per navigation data block, so a single int can say which blocks are present.
 * AttitudeHeading | Position gives 1 + 128 = 129.
 */
using System;

namespace ElleVo.IO.Hydrins.StdBin
{
   [Flags]
   internal enum NavigationDataBlockFlags
   {
      /// <summary>
      /// The bits run from 0 to 30 with no gaps, so any combination stays a non-negative int.
      /// </summary>
      AttitudeHeading = 1 << 0,
      AttitudeHeadingStdDev = 1 << 1,
      RealTimeHeaveSurgeSway = 1 << 2,
      SmartHeave = 1 << 3,
      HeadingRollPitchRate = 1 << 4,
      RotationRateVesselFrame = 1 << 5,
      AccelerationVesselFrame = 1 << 6,
      Position = 1 << 7,
      PositionStdDev = 1 << 8,
      SpeedInGeographicalFrame = 1 << 9,
      SpeedInGeographicalFrameStdDev = 1 << 10,
      CurrentInGeographicalFrame = 1 << 11,
      CurrentInGeographicalFrameStdDev = 1 << 12,
      SystemDate = 1 << 13,
      InsAhrsSensorStatus = 1 << 14,
      InsAlgorithmStatus = 1 << 15,
      InsSystemStatus = 1 << 16,
      InsUserStatus = 1 << 17,
      AhrsAlgorithmStatus = 1 << 18,
      AhrsSystemStatus = 1 << 19,
      AhrsUserStatus = 1 << 20,
      /// <summary>
      /// A standard-deviation flag sits in the bit right after its base block, for example bits 7
      /// and 8 for position.
      /// </summary>
      HeaveSurgeSwaySpeeds = 1 << 21,
      SpeedInVesselFrame = 1 << 22,
      AccelerationInGeographicalFrame = 1 << 23,
      CourseAndSpeedOverGround = 1 << 24,
      Temperatures = 1 << 25,
      AttitudeQuaternionData = 1 << 26,
      AttitudeQuaternionDataStdDev = 1 << 27,
      RawAccelerationsInVesselFrame = 1 << 28,
      RawAccelerationsInVesselFrameStdDev = 1 << 29,
      RotationRateStdDev = 1 << 30
   }
}
