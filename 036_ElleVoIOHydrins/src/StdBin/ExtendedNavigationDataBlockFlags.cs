/*
 * [Flags] bits marking which extended navigation blocks are present; combine them with OR.
 */
using System;

namespace ElleVo.IO.Hydrins.StdBin
{
   [Flags]
   internal enum ExtendedNavigationDataBlockFlags
   {
      RotationAccelerationsInVesselFrame = 1,
      RotationAccelerationsInVesselFrameStdDev = 2,
      RawRotationRateInVesselFrame = 4,
   }
}
