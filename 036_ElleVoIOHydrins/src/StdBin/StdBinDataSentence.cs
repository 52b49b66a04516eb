/*
 * Parses one binary navigation sentence into optional data blocks, after a CRC check, and turns
 * those blocks into typed observations. The constructor detects the header layout from the raw
 * bytes. It then reads navigation blocks, plus extended blocks for the V3 layout, in sequence from
 * one big-endian reader, setting a property only when its header flag is set. Each Create method
 * reads one or two of those properties and converts the raw numbers into unit types. It returns an
 * observation stamped with ActualSystemTime, or null when the block is absent or a value is
 * invalid. Standard deviations come from a companion block when present and from the observation
 * type's default otherwise.
 */
using System;
using System.IO;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Hydrins.StdBin.DataBlocks;
using ElleVo.IO.Hydrins.StdBin.Util;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

using StdBin = ElleVo.IO.Hydrins.StdBin;
using ElleVo.IO.Hydrins.ViewModels;

namespace ElleVo.IO.Hydrins.StdBin
{
  /// <summary>
  /// Holds the blocks decoded from one sentence. A property whose flag was not set stays null, and
  /// that null is how every Create method tells that a block is missing.
  /// </summary>
  internal class StdBinDataSentence : DataSentence
  {
    /// <summary>
    /// Holds the external sensor block flags copied from whichever header layout was parsed in the
    /// constructor.
    /// </summary>
    private SensorDataBlockFlags externalSensorDataBlockFlags;

    /// <summary>
    /// The data, offset and count arguments mark out one sentence inside a possibly larger buffer.
    /// The systemTime argument goes to the base class, and the Create methods stamp their
    /// observations with ActualSystemTime from that base.
    /// </summary>
    public StdBinDataSentence(TimeSpan systemTime, byte[] data, int offset, int count) :
      base(systemTime)
    {
      // The CRC is checked over the exact slice before any parsing, so a corrupt sentence makes
      // the constructor throw ArgumentException and no instance is produced.
      if (!StdBinHeader.IsCrcValid(data, offset, count))
      {
        throw new ArgumentException("Invalid CRC");
      }
      // The MemoryStream covers only the given slice, so the reader starts at the first header
      // byte and cannot read past count.
      using (BigEndianReader br = new BigEndianReader(new MemoryStream(data, offset, count)))
      {
        // IsV2 inspects the raw byte array rather than the reader, so the stream position is still
        // at zero when the header constructor below reads it.
        if (StdBinV2OutputHeader.IsV2(data, offset, count))
        {
          // Constructing the header consumes its bytes from the reader, which leaves the stream at
          // the first data block.
          StdBinV2OutputHeader header = new StdBinV2OutputHeader(br);
          this.externalSensorDataBlockFlags = header.ExternalSensorDataBlockFlags;
          // For this layout only the navigation block set is read, directly after the header.
          this.ReadNavigationDataBlocks(br, header.NavigationDataBlockFlags);
        }
        // This check is separate from the V2 check, not an else branch. If neither layout matches,
        // the sentence still passes the CRC, every block property stays null, and each Create
        // method returns null.
        if (StdBinV3OutputHeader.IsV3(data, offset, count))
        {
          StdBinV3OutputHeader header = new StdBinV3OutputHeader(br);
          this.externalSensorDataBlockFlags = header.ExternalSensorDataBlockFlags;
          this.ReadNavigationDataBlocks(br, header.NavigationDataBlockFlags);
          // Extended blocks are read only after all navigation blocks, because both use the same
          // reader position. Swapping these two calls would make each block parse bytes meant for
          // another.
          this.ReadExtendedNavigationDataBlocks(br, header.ExtendedNavigationDataBlockFlags);
        }
      }
    }

    /// <summary>
    /// Set only when the AttitudeHeading flag is present. Heading, roll and pitch are treated as
    /// degrees by the heading and pitch/roll observation methods.
    /// </summary>
    public AttitudeAndHeading AttitudeAndHeading { get; private set; }

    /// <summary>
    /// Optional companion block. When it is null, the heading and pitch/roll observations fall back
    /// to their type's default sigma instead of returning null.
    /// </summary>
    public AttitudeAndHeadingStdDev AttitudeAndHeadingStdDev { get; private set; }

    /// <summary>
    /// Feeds three observation methods: heave without lever arm, heave at lever arm, and surge/sway
    /// at lever arm. Each reads its own fields from this one block.
    /// </summary>
    public RealTimeHeaveSurgeSway RealTimeHeaveSurgeSway { get; private set; }

    public SmartHeave SmartHeave { get; private set; }

    public HeadingRollPitchRate HeadingRollPitchRate { get; private set; }

    /// <summary>
    /// The property name differs from its block type, RotationRateVesselFrame. It is the source for
    /// the angular velocity observation.
    /// </summary>
    public RotationRateVesselFrame RotationRateInVesselFrame { get; private set; }

    /// <summary>
    /// Backed by the AccelerationVesselFrame block and read by
    /// CreateLinearAccelerationObservationVesselFrame.
    /// </summary>
    public AccelerationVesselFrame AccelerationsInVesselFrame { get; private set; }

    /// <summary>
    /// Latitude and longitude are read as degrees and altitude as metres by the WGS84 position and
    /// elevation methods.
    /// </summary>
    public Position Position { get; private set; }

    /// <summary>
    /// North, east and altitude spreads in metres. They are used as sigmas only when this block was
    /// present in the same sentence as Position.
    /// </summary>
    public PositionStdDev PositionStdDev { get; private set; }

    /// <summary>
    /// North, east and up velocities in metres per second. Both geographic velocity methods read
    /// this block.
    /// </summary>
    public SpeedInGeographical SpeedInGeographical { get; private set; }

    public SpeedInGeographicalStdDev SpeedInGeographicalStdDev { get; private set; }

    public CurrentInGeographical CurrentInGeographical { get; private set; }

    public CurrentInGeographicalStdDev CurrentInGeographicalStdDev { get; private set; }

    public SystemDate SystemDate { get; private set; }

    public InsAhrsSensorStatus InsAhrsSensorStatus { get; private set; }

    public InsAlgorithmStatus InsAlgorithmStatus { get; private set; }

    public InsSystemStatus InsSystemStatus { get; private set; }

    public InsUserStatus InsUserStatus { get; private set; }

    public QuadransAlgorithmStatus QuadransAlgorithmStatus { get; private set; }

    public QuadransSystemStatus QuadransSystemStatus { get; private set; }

    public QuadransUserStatus QuadransUserStatus { get; private set; }

    public RealTimeHeaveSurgeSwaySpeed RealTimeHeaveSurgeSwaySpeed { get; private set; }

    /// <summary>
    /// XV1, XV2 and XV3 velocities in metres per second. The two vessel-frame velocity methods
    /// treat the XV2 sign differently, as shown in those methods.
    /// </summary>
    public SpeedInVesselFrame SpeedInVesselFrame { get; private set; }

    public AccelerationInGeographicalFrame AccelerationInGeographicalFrame { get; private set; }

    public CourseAndSpeedOverGround CourseAndSpeedOverGround { get; private set; }

    public Temperatures Temperatures { get; private set; }

    public AttitudeQuaternion AttitudeQuaternion { get; private set; }

    public AttitudeQuaternionStdDev AttitudeQuaternionStdDev { get; private set; }

    /// <summary>
    /// Filled from the RawAccelerationsInVesselFrame flag. Its sigmas come from
    /// AccelerationsInVesselFrameStdDev, the same block used for the non-raw accelerations.
    /// </summary>
    public RawAccelerationsInVesselFrame RawAccelerationsInVesselFrame { get; private set; }

    /// <summary>
    /// Filled from the RawAccelerationsInVesselFrameStdDev flag. Both vessel-frame acceleration
    /// methods share it as their sigma source.
    /// </summary>
    public AccelerationsInVesselFrameStdDev AccelerationsInVesselFrameStdDev { get; private set; }

    public RotationRateInVesselFrameStdDev RotationRateInVesselFrameStdDev { get; private set; }

    /// <summary>
    /// Filled only by the extended block set, which is read for the V3 header alone, so it stays
    /// null for V2 sentences.
    /// </summary>
    public RotationAccelerationsInVesselFrame RotationAccelerationsInVesselFrame { get; private set; }

    /// <summary>
    /// Also extended-only. When null, the angular acceleration sigmas use
    /// AngularAccelerationObservation.DefaultSigma.
    /// </summary>
    public RotationAccelerationsInVesselFrameStdDev RotationAccelerationsInVesselFrameStdDev { get; private set; }

    /// <summary>
    /// Extended-only, filled from the RawRotationRateInVesselFrame extended flag.
    /// </summary>
    public RawRotationRateInVesselFrame RawRotationRateInVesselFrame { get; private set; }

    /// <summary>
    /// Builds a new view model over this sentence on every access, so two reads return two separate
    /// instances.
    /// </summary>
    public override DataSentenceViewModel ViewModel
    {
      get
      {
        return new StdBinDataSentenceViewModel(this);
      }
    }

    /// <summary>
    /// Returns null when the attitude block is missing or the heading is not a valid angle.
    /// Otherwise it returns a heading observation whose sigma comes from the std-dev block or the
    /// default.
    /// </summary>
    public HeadingObservation CreateHeadingObservation()
    {
      if (this.AttitudeAndHeading != null)
      {
        Angle heading = Angle.FromDegrees(this.AttitudeAndHeading.Heading);
        // Validity is judged by Angle.IsValid on the converted value. A failing heading gives null
        // rather than an observation with a bad angle.
        if (heading.IsValid)
        {
          // For example, a heading of 45.0 with a std-dev block heading of 0.05 gives 45° with a
          // 0.05° sigma. Without the block, the sigma is HeadingObservation.SigmaHeadingDefault.
          Angle sigmaHeading = this.AttitudeAndHeadingStdDev != null ? Angle.FromDegrees(this.AttitudeAndHeadingStdDev.Heading) : HeadingObservation.SigmaHeadingDefault;
          return new HeadingObservation(this.ActualSystemTime, heading, sigmaHeading);
        }
      }
      return null;
    }

    /// <summary>
    /// Both pitch and roll must be valid, otherwise nothing is returned. One invalid axis discards
    /// the other as well.
    /// </summary>
    public PitchRollObservation CreatePitchRollObservation()
    {
      if (this.AttitudeAndHeading != null)
      {
        // Pitch is negated on conversion, so a raw pitch of 2.5 becomes -2.5° in the observation.
        // Roll keeps its sign.
        Angle pitch = Angle.FromDegrees(-this.AttitudeAndHeading.Pitch);
        Angle roll = Angle.FromDegrees(this.AttitudeAndHeading.Roll);
        if (pitch.IsValid && roll.IsValid)
        {
          // Sigmas are taken as read and not negated, because a spread has no sign. Pitch and roll
          // each fall back to PitchRollObservation.SigmaDefault separately.
          Angle sigmaPitch = this.AttitudeAndHeadingStdDev != null ? Angle.FromDegrees(this.AttitudeAndHeadingStdDev.Pitch) : PitchRollObservation.SigmaDefault;
          Angle sigmaRoll = this.AttitudeAndHeadingStdDev != null ? Angle.FromDegrees(this.AttitudeAndHeadingStdDev.Roll) : PitchRollObservation.SigmaDefault;
          return new PitchRollObservation(this.ActualSystemTime, pitch, roll, sigmaPitch, sigmaRoll);
        }
      }
      return null;
    }

    /// <summary>
    /// Builds a 2D WGS84 position from the Position block. Altitude is handled separately by
    /// CreateElevationObservation, so a caller wanting 3D must call both.
    /// </summary>
    public Geographic2DObservation CreateWgs84Geographic2DObservation()
    {
      if (this.Position != null)
      {
        Latitude latitude = Latitude.FromDegrees(this.Position.Latitude);
        Longitude longitude = Longitude.FromDegrees(this.Position.Longitude);
        // Both coordinates must pass their IsValid check. A valid latitude with an invalid
        // longitude still yields null.
        if (latitude.IsValid && longitude.IsValid)
        {
          // The north spread in metres becomes the northing sigma. Without PositionStdDev, both
          // horizontal sigmas use Geographic2DObservation.SigmaDefault.
          Length sigmaNorthing = this.PositionStdDev != null ? Length.FromMetres(this.PositionStdDev.NorthStdDev) : Geographic2DObservation.SigmaDefault;
          Length sigmaEasting = this.PositionStdDev != null ? Length.FromMetres(this.PositionStdDev.EastStdDev) : Geographic2DObservation.SigmaDefault;
          // The coordinate is tagged with the WGS84 CRS code from Geodesy.Instance, so later
          // conversions know its datum.
          return new Geographic2DObservation(this.ActualSystemTime, new Geographic2D(latitude, longitude, Geodesy.Instance.WGS84.CrsCode), sigmaNorthing, sigmaEasting);
        }
      }
      return null;
    }

    /// <summary>
    /// Reads the same Position block as the 2D method, but checks only altitude validity. An
    /// elevation can therefore be returned even when latitude or longitude is invalid.
    /// </summary>
    public ElevationObservation CreateElevationObservation()
    {
      if (this.Position != null)
      {
        Length elevation = Length.FromMetres(this.Position.Altitude);
        if (elevation.IsValid)
        {
          // Altitude spread in metres. For example, an AltitudeStdDev of 0.3 gives a 0.3 m sigma.
          Length sigmaElevation = this.PositionStdDev != null ? Length.FromMetres(this.PositionStdDev.AltitudeStdDev) : ElevationObservation.SigmaDefault;
          return new ElevationObservation(this.ActualSystemTime, elevation, sigmaElevation);
        }
      }
      return null;
    }

    /// <summary>
    /// Uses the heave value without lever arm. The observation carries no sigma argument, unlike
    /// the attitude and position methods.
    /// </summary>
    public HeaveObservation CreateRealTimeHeaveObservationWithOutLeverArm()
    {
      if (this.RealTimeHeaveSurgeSway != null)
      {
        Length heaveWithoutLeverArm = Length.FromMetres(this.RealTimeHeaveSurgeSway.RealTimeHeaveWoLeverArm);
        if (heaveWithoutLeverArm.IsValid)
        {
          return new HeaveObservation(this.ActualSystemTime, heaveWithoutLeverArm);
        }
      }
      return null;
    }

    /// <summary>
    /// Same block and time as the method above, but with the heave at lever arm. A caller chooses
    /// between the two depending on which reference point it needs.
    /// </summary>
    public HeaveObservation CreateRealTimeHeaveObservationAtLeverArm()
    {
      if (this.RealTimeHeaveSurgeSway != null)
      {
        Length heaveAtLeverArm = Length.FromMetres(this.RealTimeHeaveSurgeSway.RealTimeHeaveAtLeverArm);
        if (heaveAtLeverArm.IsValid)
        {
          return new HeaveObservation(this.ActualSystemTime, heaveAtLeverArm);
        }
      }
      return null;
    }

    /// <summary>
    /// Surge and sway must both be valid. They are paired into one observation with no sigmas.
    /// </summary>
    public SurgeSwayObservation CreateRealTimeSurgeSwayObservationAtLeverArm()
    {
      if (this.RealTimeHeaveSurgeSway != null)
      {
        Length surgeAtLeverArm = Length.FromMetres(this.RealTimeHeaveSurgeSway.RealTimeSurgeAtLeverArm);
        Length swayAtLeverArm = Length.FromMetres(this.RealTimeHeaveSurgeSway.RealTimeSwayAtLeverArm);
        if (surgeAtLeverArm.IsValid && swayAtLeverArm.IsValid)
        {
          return new SurgeSwayObservation(this.ActualSystemTime, surgeAtLeverArm, swayAtLeverArm);          
        }
      }
      return null;
    }

    public HeaveObservation CreateSmartHeaveObservationWithOutLeverArm()
    {
      if (this.SmartHeave != null)
      {
        TimeSpan smartHeaveTime = TimeSpan.FromSeconds(this.SmartHeave.SmartHeaveTime * 0.0001);
        Length smartHeaveAtLeverArm = Length.FromMetres(this.SmartHeave.SmartHeaveAtLeverArm);        
      }
      return null;
    }

    /// <summary>
    /// Builds a three-axis velocity in the Local frame. All three speeds must be valid before any
    /// sigma is computed.
    /// </summary>
    public LinearVelocityObservation CreateLinearVelocityObservationGeographicalFrame()
    {
      if (this.SpeedInGeographical != null)
      {
        Speed northSpeed = Speed.FromMetersPerSecond(this.SpeedInGeographical.NorthVelocity);
        Speed eastSpeed = Speed.FromMetersPerSecond(this.SpeedInGeographical.EastVelocity);
        Speed upSpeed = Speed.FromMetersPerSecond(this.SpeedInGeographical.UpVelocity);
        if (northSpeed.IsValid && eastSpeed.IsValid && upSpeed.IsValid)
        {
          // Each axis falls back on its own to LinearVelocityObservation.DefaultSigma when the
          // std-dev block is absent.
          Speed northStdDev = this.SpeedInGeographicalStdDev != null ? Speed.FromMetersPerSecond(this.SpeedInGeographicalStdDev.NorthVelocityStdDev) : LinearVelocityObservation.DefaultSigma;
          Speed eastStdDev = this.SpeedInGeographicalStdDev != null ? Speed.FromMetersPerSecond(this.SpeedInGeographicalStdDev.EastVelocityStdDev) : LinearVelocityObservation.DefaultSigma;
          Speed upStdDev = this.SpeedInGeographicalStdDev != null ? Speed.FromMetersPerSecond(this.SpeedInGeographicalStdDev.UpVelocityStdDev) : LinearVelocityObservation.DefaultSigma;
          // Arguments are ordered east, north, up, not in the north, east, up order in which they
          // were read. Keep this order if the constructor call is edited.
          return new LinearVelocityObservation(this.ActualSystemTime, ReferenceFrame.Local, eastSpeed, northSpeed, upSpeed, eastStdDev, northStdDev, upStdDev);
        }
      }
      return null;
    }

    /// <summary>
    /// Horizontal-only version of the method above, reading the same blocks. The vertical component
    /// is ignored, so an invalid up speed does not stop a result here.
    /// </summary>
    public VelocityHorizontalObservation CreateVelocityHorizontalObservationGeographicFrame()
    {
      if (this.SpeedInGeographical != null)
      {
        Speed northSpeed = Speed.FromMetersPerSecond(this.SpeedInGeographical.NorthVelocity);
        Speed eastSpeed = Speed.FromMetersPerSecond(this.SpeedInGeographical.EastVelocity);
        if (northSpeed.IsValid && eastSpeed.IsValid)
        {
          Speed northStdDev = this.SpeedInGeographicalStdDev != null ? Speed.FromMetersPerSecond(this.SpeedInGeographicalStdDev.NorthVelocityStdDev) : LinearVelocityObservation.DefaultSigma;
          Speed eastStdDev = this.SpeedInGeographicalStdDev != null ? Speed.FromMetersPerSecond(this.SpeedInGeographicalStdDev.EastVelocityStdDev) : LinearVelocityObservation.DefaultSigma;
          // Uses the same east-then-north order as the three-axis call, with DefaultSigma taken
          // from LinearVelocityObservation.
          return new VelocityHorizontalObservation(this.ActualSystemTime, ReferenceFrame.Local, eastSpeed, northSpeed, eastStdDev, northStdDev);
        }
      }
      return null;
    }

    /// <summary>
    /// Body-frame velocity from the vessel-frame block, with no sigmas. XV2 is negated on
    /// conversion, so a raw XV2 of 1.2 becomes -1.2 m/s.
    /// </summary>
    public LinearVelocityObservation CreateLinearVelocityObservationVesselFrame()
    {
      if (this.SpeedInVesselFrame != null)
      {
        Speed xv1Speed = Speed.FromMetersPerSecond(this.SpeedInVesselFrame.XV1Velocity);
        Speed xv2Speed = Speed.FromMetersPerSecond(-this.SpeedInVesselFrame.XV2Velocity);
        Speed xv3Speed = Speed.FromMetersPerSecond(this.SpeedInVesselFrame.XV3Velocity);
        if (xv1Speed.IsValid && xv2Speed.IsValid && xv3Speed.IsValid)
        {
          // The negated XV2 goes in the first velocity slot and XV1 in the second, the slots that
          // take east and north in the Local-frame call.
          return new LinearVelocityObservation(this.ActualSystemTime, ReferenceFrame.Body, xv2Speed, xv1Speed, xv3Speed);
        }
      }
      return null;
    }

    /// <summary>
    /// Horizontal body-frame velocity from the same block. Here XV1 and XV2 are passed as read, XV1
    /// first, with no sigmas.
    /// </summary>
    public VelocityHorizontalObservation CreateVelocityHorizontalObservationVesselFrame()
    {
      if (this.SpeedInVesselFrame != null)
      {
        Speed xv1Speed = Speed.FromMetersPerSecond(this.SpeedInVesselFrame.XV1Velocity);
        Speed xv2Speed = Speed.FromMetersPerSecond(this.SpeedInVesselFrame.XV2Velocity);
        if (xv1Speed.IsValid && xv2Speed.IsValid)
        {
          return new VelocityHorizontalObservation(this.ActualSystemTime, ReferenceFrame.Body, xv1Speed, xv2Speed);
        }
      }
      return null;
    }

    /// <summary>
    /// Local-frame acceleration. The vertical acceleration field fills the up component, and no
    /// sigmas are passed.
    /// </summary>
    public LinearAccelerationObservation CreateLinearAccelerationObservationGeographicalFrame()
    {
      if (this.AccelerationInGeographicalFrame != null)
      {
        LinearAcceleration northAcceleration = LinearAcceleration.FromMetresPerSecond2(this.AccelerationInGeographicalFrame.NorthAcceleration);
        LinearAcceleration eastAcceleration = LinearAcceleration.FromMetresPerSecond2(this.AccelerationInGeographicalFrame.EastAcceleration);
        LinearAcceleration upAcceleration = LinearAcceleration.FromMetresPerSecond2(this.AccelerationInGeographicalFrame.VerticalAcceleration);
        if (eastAcceleration.IsValid && northAcceleration.IsValid && upAcceleration.IsValid)
        {
          // Same east, north, up slot order as the geographic velocity observation.
          return new LinearAccelerationObservation(this.ActualSystemTime, ReferenceFrame.Local, eastAcceleration, northAcceleration, upAcceleration);
        }
      }
      return null;
    }

    /// <summary>
    /// Raw vessel-frame accelerations paired with the AccelerationsInVesselFrameStdDev sigmas,
    /// falling back to LinearAccelerationObservation.DefaultSigma.
    /// </summary>
    public LinearAccelerationObservation CreateRawLinearAccelerationObservationVesselFrame()
    {
      if (this.RawAccelerationsInVesselFrame != null)
      {
        LinearAcceleration xv1Acceleration = LinearAcceleration.FromMetresPerSecond2(this.RawAccelerationsInVesselFrame.AccelerationXV1);
        LinearAcceleration xv2Acceleration = LinearAcceleration.FromMetresPerSecond2(this.RawAccelerationsInVesselFrame.AccelerationXV2);
        LinearAcceleration xv3Acceleration = LinearAcceleration.FromMetresPerSecond2(this.RawAccelerationsInVesselFrame.AccelerationXV3);
        if (xv2Acceleration.IsValid && xv1Acceleration.IsValid && xv3Acceleration.IsValid)
        {
          LinearAcceleration sigmaAccelerationXV1StdDev = this.AccelerationsInVesselFrameStdDev != null ? LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrameStdDev.AccelerationXV1StdDev) : LinearAccelerationObservation.DefaultSigma;
          LinearAcceleration sigmaAccelerationXV2StdDev = this.AccelerationsInVesselFrameStdDev != null ? LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrameStdDev.AccelerationXV2StdDev) : LinearAccelerationObservation.DefaultSigma;
          LinearAcceleration sigmaAccelerationXV3StdDev = this.AccelerationsInVesselFrameStdDev != null ? LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrameStdDev.AccelerationXV3StdDev) : LinearAccelerationObservation.DefaultSigma;
          // XV2 fills the first slot and XV1 the second, for both values and sigmas. No sign is
          // flipped here, unlike the vessel-frame velocity and rotation methods.
          return new LinearAccelerationObservation(this.ActualSystemTime, ReferenceFrame.Body, xv2Acceleration, xv1Acceleration, xv3Acceleration, sigmaAccelerationXV2StdDev, sigmaAccelerationXV1StdDev, sigmaAccelerationXV3StdDev);
        }
      }
      return null;
    }

    /// <summary>
    /// Same construction as the raw method, but sourced from the AccelerationsInVesselFrame block.
    /// Both methods share one std-dev block.
    /// </summary>
    public LinearAccelerationObservation CreateLinearAccelerationObservationVesselFrame()
    {
      if (this.AccelerationsInVesselFrame != null)
      {
        LinearAcceleration xv1Acceleration = LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrame.AccelerationXV1);
        LinearAcceleration xv2Acceleration = LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrame.AccelerationXV2);
        LinearAcceleration xv3Acceleration = LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrame.AccelerationXV3);
        if (xv2Acceleration.IsValid && xv1Acceleration.IsValid && xv3Acceleration.IsValid)
        {
          LinearAcceleration sigmaAccelerationXV1StdDev = this.AccelerationsInVesselFrameStdDev != null ? LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrameStdDev.AccelerationXV1StdDev) : LinearAccelerationObservation.DefaultSigma;
          LinearAcceleration sigmaAccelerationXV2StdDev = this.AccelerationsInVesselFrameStdDev != null ? LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrameStdDev.AccelerationXV2StdDev) : LinearAccelerationObservation.DefaultSigma;
          LinearAcceleration sigmaAccelerationXV3StdDev = this.AccelerationsInVesselFrameStdDev != null ? LinearAcceleration.FromMetresPerSecond2(this.AccelerationsInVesselFrameStdDev.AccelerationXV3StdDev) : LinearAccelerationObservation.DefaultSigma;
          return new LinearAccelerationObservation(this.ActualSystemTime, ReferenceFrame.Body, xv2Acceleration, xv1Acceleration, xv3Acceleration, sigmaAccelerationXV2StdDev, sigmaAccelerationXV1StdDev, sigmaAccelerationXV3StdDev);
        }
      }
      return null;
    }

    /// <summary>
    /// Body-frame rotation rates in degrees per second. XV2 and XV3 are negated and XV1 is not, so
    /// raw rates of 1, 2, 3 become 1, -2, -3 °/s.
    /// </summary>
    public AngularVelocityObservation CreateAngularVelocityInVesselFrame()
    {
      if (this.RotationRateInVesselFrame != null)
      {
        AngularVelocity rotationRateXV1 = AngularVelocity.FromDegreesPerSecond(this.RotationRateInVesselFrame.RotationRateXV1);
        AngularVelocity rotationRateXV2 = AngularVelocity.FromDegreesPerSecond(-this.RotationRateInVesselFrame.RotationRateXV2);
        AngularVelocity rotationRateXV3 = AngularVelocity.FromDegreesPerSecond(-this.RotationRateInVesselFrame.RotationRateXV3);
        if (rotationRateXV1.IsValid && rotationRateXV2.IsValid && rotationRateXV3.IsValid)
        {
          // Sigmas keep their sign as read. Each axis falls back on its own to
          // AngularVelocityObservation.DefaultSigma.
          AngularVelocity sigmaRotationRateXV1StdDev = this.RotationRateInVesselFrameStdDev != null ? AngularVelocity.FromDegreesPerSecond(this.RotationRateInVesselFrameStdDev.RotationRateXV1StdDev) : AngularVelocityObservation.DefaultSigma;
          AngularVelocity sigmaRotationRateXV2StdDev = this.RotationRateInVesselFrameStdDev != null ? AngularVelocity.FromDegreesPerSecond(this.RotationRateInVesselFrameStdDev.RotationRateXV2StdDev) : AngularVelocityObservation.DefaultSigma;
          AngularVelocity sigmaRotationRateXV3StdDev = this.RotationRateInVesselFrameStdDev != null ? AngularVelocity.FromDegreesPerSecond(this.RotationRateInVesselFrameStdDev.RotationRateXV3StdDev) : AngularVelocityObservation.DefaultSigma;
          // As with the accelerations, XV2 goes first and XV1 second, both for the rates and for
          // the sigmas.
          return new AngularVelocityObservation(this.ActualSystemTime, ReferenceFrame.Body, rotationRateXV2, rotationRateXV1, rotationRateXV3, sigmaRotationRateXV2StdDev, sigmaRotationRateXV1StdDev, sigmaRotationRateXV3StdDev);
        }
      }
      return null;
    }

    /// <summary>
    /// Uses extended blocks, so for a V2 sentence the property is null and this returns null. XV2
    /// and XV3 are negated, matching the rotation-rate method.
    /// </summary>
    public AngularAccelerationObservation CreateAngularAccelerationInVesselFrame()
    {
      if (this.RotationAccelerationsInVesselFrame != null)
      {
        AngularAcceleration rawRotationAccelerationXV1 = AngularAcceleration.FromDegreesPerSecond2(this.RotationAccelerationsInVesselFrame.RawRotationAccelerationXV1);
        AngularAcceleration rawRotationAccelerationXV2 = AngularAcceleration.FromDegreesPerSecond2(-this.RotationAccelerationsInVesselFrame.RawRotationAccelerationXV2);
        AngularAcceleration rawRotationAccelerationXV3 = AngularAcceleration.FromDegreesPerSecond2(-this.RotationAccelerationsInVesselFrame.RawRotationAccelerationXV3);
        if (rawRotationAccelerationXV1.IsValid && rawRotationAccelerationXV2.IsValid && rawRotationAccelerationXV3.IsValid)
        {
          AngularAcceleration sigmaRotationAccelerationXV1StdDev = this.RotationAccelerationsInVesselFrameStdDev != null ? AngularAcceleration.FromDegreesPerSecond2(this.RotationAccelerationsInVesselFrameStdDev.RawRotationAccelerationXV1StdDev) : AngularAccelerationObservation.DefaultSigma;
          AngularAcceleration sigmaRotationAccelerationXV2StdDev = this.RotationAccelerationsInVesselFrameStdDev != null ? AngularAcceleration.FromDegreesPerSecond2(this.RotationAccelerationsInVesselFrameStdDev.RawRotationAccelerationXV2StdDev) : AngularAccelerationObservation.DefaultSigma;
          AngularAcceleration sigmaRotationAccelerationXV3StdDev = this.RotationAccelerationsInVesselFrameStdDev != null ? AngularAcceleration.FromDegreesPerSecond2(this.RotationAccelerationsInVesselFrameStdDev.RawRotationAccelerationXV3StdDev) : AngularAccelerationObservation.DefaultSigma;
          // Slot order matches the angular velocity observation: XV2, then XV1, then XV3.
          return new AngularAccelerationObservation(this.ActualSystemTime, ReferenceFrame.Body, rawRotationAccelerationXV2, rawRotationAccelerationXV1, rawRotationAccelerationXV3, sigmaRotationAccelerationXV2StdDev, sigmaRotationAccelerationXV1StdDev, sigmaRotationAccelerationXV3StdDev);
        }
      }
      return null;
    }


    /// <summary>
    /// Each block constructor reads from the shared reader at its current position. The flag checks
    /// must therefore stay in this sequence, since skipping or reordering one shifts every later
    /// block onto the wrong bytes.
    /// </summary>
    private void ReadNavigationDataBlocks(BigEndianReader br, NavigationDataBlockFlags flags)
    {
      // A clear flag reads nothing and leaves the property null, so the next present block starts
      // immediately.
      if (flags.HasFlag(NavigationDataBlockFlags.AttitudeHeading))
      {
        this.AttitudeAndHeading = new StdBin.DataBlocks.AttitudeAndHeading(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AttitudeHeadingStdDev))
      {
        this.AttitudeAndHeadingStdDev = new StdBin.DataBlocks.AttitudeAndHeadingStdDev(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.RealTimeHeaveSurgeSway))
      {
        this.RealTimeHeaveSurgeSway = new StdBin.DataBlocks.RealTimeHeaveSurgeSway(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.SmartHeave))
      {
        this.SmartHeave = new StdBin.DataBlocks.SmartHeave(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.HeadingRollPitchRate))
      {
        this.HeadingRollPitchRate = new StdBin.DataBlocks.HeadingRollPitchRate(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.RotationRateVesselFrame))
      {
        this.RotationRateInVesselFrame = new StdBin.DataBlocks.RotationRateVesselFrame(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AccelerationVesselFrame))
      {
        this.AccelerationsInVesselFrame = new StdBin.DataBlocks.AccelerationVesselFrame(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.Position))
      {
        this.Position = new StdBin.DataBlocks.Position(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.PositionStdDev))
      {
        this.PositionStdDev = new StdBin.DataBlocks.PositionStdDev(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.SpeedInGeographicalFrame))
      {
        this.SpeedInGeographical = new StdBin.DataBlocks.SpeedInGeographical(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.SpeedInGeographicalFrameStdDev))
      {
        this.SpeedInGeographicalStdDev = new StdBin.DataBlocks.SpeedInGeographicalStdDev(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.CurrentInGeographicalFrame))
      {
        this.CurrentInGeographical = new StdBin.DataBlocks.CurrentInGeographical(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.CurrentInGeographicalFrameStdDev))
      {
        this.CurrentInGeographicalStdDev = new StdBin.DataBlocks.CurrentInGeographicalStdDev(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.SystemDate))
      {
        this.SystemDate = new StdBin.DataBlocks.SystemDate(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.InsAhrsSensorStatus))
      {
        this.InsAhrsSensorStatus = new StdBin.DataBlocks.InsAhrsSensorStatus(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.InsAlgorithmStatus))
      {
        this.InsAlgorithmStatus = new StdBin.DataBlocks.InsAlgorithmStatus(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.InsSystemStatus))
      {
        this.InsSystemStatus = new StdBin.DataBlocks.InsSystemStatus(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.InsUserStatus))
      {
        this.InsUserStatus = new StdBin.DataBlocks.InsUserStatus(br);
      }
      // The AhrsAlgorithmStatus flag fills the QuadransAlgorithmStatus property, and the next two
      // flags follow the same naming pattern.
      if (flags.HasFlag(NavigationDataBlockFlags.AhrsAlgorithmStatus))
      {
        this.QuadransAlgorithmStatus = new StdBin.DataBlocks.QuadransAlgorithmStatus(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AhrsSystemStatus))
      {
        this.QuadransSystemStatus = new StdBin.DataBlocks.QuadransSystemStatus(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AhrsUserStatus))
      {
        this.QuadransUserStatus = new StdBin.DataBlocks.QuadransUserStatus(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.HeaveSurgeSwaySpeeds))
      {
        this.RealTimeHeaveSurgeSwaySpeed = new StdBin.DataBlocks.RealTimeHeaveSurgeSwaySpeed(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.SpeedInVesselFrame))
      {
        this.SpeedInVesselFrame = new StdBin.DataBlocks.SpeedInVesselFrame(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AccelerationInGeographicalFrame))
      {
        this.AccelerationInGeographicalFrame = new StdBin.DataBlocks.AccelerationInGeographicalFrame(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.CourseAndSpeedOverGround))
      {
        this.CourseAndSpeedOverGround = new StdBin.DataBlocks.CourseAndSpeedOverGround(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.Temperatures))
      {
        this.Temperatures = new StdBin.DataBlocks.Temperatures(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AttitudeQuaternionData))
      {
        this.AttitudeQuaternion = new StdBin.DataBlocks.AttitudeQuaternion(br);
      }
      if (flags.HasFlag(NavigationDataBlockFlags.AttitudeQuaternionDataStdDev))
      {
        this.AttitudeQuaternionStdDev = new StdBin.DataBlocks.AttitudeQuaternionStdDev(br);
      }
      // The raw-acceleration flag fills RawAccelerationsInVesselFrame, which is distinct from the
      // AccelerationVesselFrame block read earlier in this method.
      if (flags.HasFlag(NavigationDataBlockFlags.RawAccelerationsInVesselFrame))
      {
        this.RawAccelerationsInVesselFrame = new StdBin.DataBlocks.RawAccelerationsInVesselFrame(br);
      }
      // The flag carries the Raw prefix but fills AccelerationsInVesselFrameStdDev, the sigma
      // source for both vessel-frame acceleration methods.
      if (flags.HasFlag(NavigationDataBlockFlags.RawAccelerationsInVesselFrameStdDev))
      {
        this.AccelerationsInVesselFrameStdDev = new StdBin.DataBlocks.AccelerationsInVesselFrameStdDev(br);
      }
      // The last navigation block read. Extended blocks, when present, start right after it.
      if (flags.HasFlag(NavigationDataBlockFlags.RotationRateStdDev))
      {
        this.RotationRateInVesselFrameStdDev = new StdBin.DataBlocks.RotationRateInVesselFrameStdDev(br);
      }
    }

    /// <summary>
    /// Called only for V3 sentences, after ReadNavigationDataBlocks, and uses the same sequential
    /// reading with a separate flag set.
    /// </summary>
    private void ReadExtendedNavigationDataBlocks(BigEndianReader br, ExtendedNavigationDataBlockFlags flags)
    {
      // The first extended block. Its std-dev companion follows it only when that flag is also
      // set.
      if (flags.HasFlag(ExtendedNavigationDataBlockFlags.RotationAccelerationsInVesselFrame))
      {
        this.RotationAccelerationsInVesselFrame = new RotationAccelerationsInVesselFrame(br);
      }
      if (flags.HasFlag(ExtendedNavigationDataBlockFlags.RotationAccelerationsInVesselFrameStdDev))
      {
        this.RotationAccelerationsInVesselFrameStdDev = new RotationAccelerationsInVesselFrameStdDev(br);
      }
      if (flags.HasFlag(ExtendedNavigationDataBlockFlags.RawRotationRateInVesselFrame))
      {
        this.RawRotationRateInVesselFrame = new RawRotationRateInVesselFrame(br);
      }      
    }

    private void ReadExternalSensorDataBlocks(BigEndianReader br, SensorDataBlockFlags flags)
    {
      
    }
  }
}
