/*
 * Parses one fixed-layout binary attitude and motion record into scaled angles, heave,
 * accelerations, angular speeds and a status byte, and offers factory methods that wrap each group
 * in an observation. The constructor does all decoding. The record is two header bytes (0x00,
 * 0x90), ten signed 16-bit values at offset+2 through offset+21, and a status byte at offset+22,
 * 23 bytes in all. Each Create* method for measured values returns null when its values are not
 * IsValid, while the two status observations are always built.
 */
using System;

using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using static System.Math;
using static ElleVo.Common.Units.Angle;
using static ElleVo.Common.Units.AngularVelocity;
using static ElleVo.Common.Units.Length;
using static ElleVo.Common.Units.LinearAcceleration;

namespace ElleVo.IO.Hydrins.DataSentences
{
   /// <summary>
   /// The status byte is cast straight to this enum. A byte other than 0xFF, 0xAA or 0 becomes an
   /// unnamed value, so IsOk and IsAlignment are both false for it.
   /// </summary>
   enum ImbatStatus
   {
      Ok = 0xFF,
      Alignment = 0xAA,
      Error = 0
   }

   class TmsCcvImbatDataSentence : DataSentence
   {
      internal const byte Hdr1 = 0;
      internal const byte Hdr2 = 0x90;

      public TmsCcvImbatDataSentence(TimeSpan systemTime, byte[] data, int offset, int count)
         : base(systemTime)
      {
         // If the array holds fewer than 23 bytes past offset, the indexing below throws
         // IndexOutOfRangeException.
         int i = offset;
         byte hdr1 = data[i++];
         byte hdr2 = data[i++];
         if (hdr1 != Hdr1 || hdr2 != Hdr2)
         {
            throw new ArgumentException("Invalid TMS CCV Imbat Message");
         }

         // BitConverter.ToInt16 uses the machine's byte order, so on a little-endian host the
         // first byte of each pair is the low byte.
         short roll = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short pitch = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short heave = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short heading = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short accx = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short accy = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short accz = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short rspd = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short pspd = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         short hspd = BitConverter.ToInt16(new byte[] { data[i], data[i + 1] }, 0);
         i += 2;
         byte status = data[i];

         // Roll and pitch use 180/2^15 degrees per count: raw 16384 gives 90°.
         Pitch = FromDegrees(pitch * angleMultiplier);
         Roll = FromDegrees(roll * angleMultiplier);
         // Heave uses 327/32768 m per count: raw 32767 gives about 326.99 m.
         Heave = FromMetres(heave * heaveMultiplier);
         // Heading uses 360/2^16 degrees per count, so raw 16384 gives 90°. The result then goes
         // through NormalizePositive().
         Heading = FromDegrees(heading * headingMultiplier).NormalizePositive();
         // Accelerations are 0.5/32768 g per count, converted to m/s² with standard gravity: raw
         // 32767 gives about 4.9 m/s². Y and Z have their signs flipped.
         LinearAccelerationX = FromMetresPerSecond2(accx * standardGravity * accelerationMultiplier);
         LinearAccelerationY = FromMetresPerSecond2(-accy * standardGravity * accelerationMultiplier);
         LinearAccelerationZ = FromMetresPerSecond2(-accz * standardGravity * accelerationMultiplier);
         // Angular speeds use 20/32768 °/s per count: raw 16384 gives 10 °/s.
         RollSpeed = FromDegreesPerSecond(rspd * angularSpeedMultiplier);
         PitchSpeed = FromDegreesPerSecond(pspd * angularSpeedMultiplier);
         HeadingSpeed = FromDegreesPerSecond(hspd * angularSpeedMultiplier);
         Status = (ImbatStatus)status;
      }
      public Angle Roll { get; private set; }
      public Angle Pitch { get; private set; }
      public Angle Heading { get; private set; }
      public Length Heave { get; private set; }
      public LinearAcceleration LinearAccelerationX { get; private set; }
      public LinearAcceleration LinearAccelerationY { get; private set; }
      public LinearAcceleration LinearAccelerationZ { get; private set; }

      public AngularVelocity RollSpeed { get; private set; }
      public AngularVelocity PitchSpeed { get; private set; }
      public AngularVelocity HeadingSpeed { get; private set; }

      public ImbatStatus Status { get; private set; }
      public bool IsOk { get { return Status == ImbatStatus.Ok; } }
      public bool IsAlignment { get { return Status == ImbatStatus.Alignment; } }

      public HeaveObservation CreateHeaveObservation()
      {
         if (Heave.IsValid)
         {
            return new HeaveObservation(ActualSystemTime, Heave);
         }
         return null;
      }

      public HeadingObservation CreateHeadingObservation()
      {
         if (Heading.IsValid)
         {
            return new HeadingObservation(ActualSystemTime, Heading);
         }
         return null;
      }

      public PitchRollObservation CreatePitchRollObservation()
      {
         if (Pitch.IsValid && Roll.IsValid)
         {
            return new PitchRollObservation(ActualSystemTime, Pitch, Roll);
         }
         return null;
      }

      public LinearAccelerationObservation CreateLinearAccelerationObservation()
      {
         if (LinearAccelerationX.IsValid && LinearAccelerationY.IsValid && LinearAccelerationZ.IsValid)
         {
            // Accelerations and angular velocities are reported in the sensor frame.
            return new LinearAccelerationObservation(ActualSystemTime,
                                                     ReferenceFrame.Sensor,
                                                     LinearAccelerationX,
                                                     LinearAccelerationY,
                                                     LinearAccelerationZ);
         }
         return null;
      }

      public AngularVelocityObservation CreateAngularVelocityObservation()
      {
         if (RollSpeed.IsValid && PitchSpeed.IsValid && HeadingSpeed.IsValid)
         {
            return new AngularVelocityObservation(ActualSystemTime,
                                                  ReferenceFrame.Sensor,
                                                  RollSpeed,
                                                  PitchSpeed,
                                                  HeadingSpeed);
         }
         return null;
      }

      public BooleanObservation CreateOkStatusObservation()
      {
         return new BooleanObservation(ActualSystemTime, IsOk);
      }

      public BooleanObservation CreateAlignmentStatusObservation()
      {
         return new BooleanObservation(ActualSystemTime, IsAlignment);
      }

      /// <summary>
      /// The static divisors are set before any instance exists, and the instance multipliers below
      /// are set before the constructor body runs, so the scaling in the constructor sees their
      /// values.
      /// </summary>
      static double divisor = Pow(2, 15);
      static double hdgDivisor = Pow(2, 16);
      double angleMultiplier = 180 / divisor;
      double headingMultiplier = 360 / hdgDivisor;
      double heaveMultiplier = 327 / divisor; //  (-327 -> 327 meters)
      double accelerationMultiplier = 0.5 / divisor; // -0.5-0.5 units of gravity
      double standardGravity = Common.SeaWaterCalcs.Iso80000Gravity.StandardGravity;  // meters per second per second
      double angularSpeedMultiplier = 20 / divisor;
   }
}
