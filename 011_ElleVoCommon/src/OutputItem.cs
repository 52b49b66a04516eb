namespace ElleVo.Common;

/// <summary>
/// The quantity shown in one column of a formatted output or export (FormattableItem.Type). The
/// name is what settings files store, so members must not be renamed; numbers are not stored.
/// FormattableItemFactory picks the item class (and so the unit choice) from the member.
/// </summary>
public enum OutputItem
{
    HEADER = 0,

    // Positions
    Latitude,
    Longitude,
    GeographicLatitude,
    GeographicLongitude,
    Geographic2D_Latitude,
    Geographic2D_Longitude,
    Geographic2D_Easting,
    Geographic2D_Northing,
    Easting,
    Northing,
    ProjectedEasting,
    ProjectedNorthing,
    XValue,
    YValue,
    ZValue,
    Station,
    Distance,
    Radius,
    Surge,
    Sway,
    LeverArmX,
    LeverArmY,
    LeverArmZ,
    LeverArmSigmaX,
    LeverArmSigmaY,
    LeverArmSigmaZ,
    Accuracy,
    AccuracyX,
    AccuracyY,
    AccuracyZ,

    // Angles and total station observations
    Angle,
    Pitch,
    Roll,
    HorizontalAngle,
    VerticalAngle,
    HorizontalAccuracy,
    VerticalAccuracy,
    HorizontalAngleAccuracy,
    VerticalAngleAccuracy,
    SlopeDistance,
    SlopeDistanceAccuracy,
    HGDG,

    // Codes and counts
    UsblCode,
    Code,
    Count,

    // Linear velocities
    SOG,
    VelocityXY,
    VelocityX,
    VelocityY,
    VelocityZ,
    XVelocitySigma,
    YVelocitySigma,
    ZVelocitySigma,

    // Linear accelerations
    XAcceleration,
    YAcceleration,
    ZAcceleration,
    XAccelerationSigma,
    YAccelerationSigma,
    ZAccelerationSigma,
    LinearAccelerationX,
    LinearAccelerationY,
    LinearAccelerationZ,
    LinearAccelerationSigmaX,
    LinearAccelerationSigmaY,
    LinearAccelerationSigmaZ,

    // Angular velocities
    PitchVelocity,
    RollVelocity,
    HeadingVelocity,
    PitchVelocitySigma,
    RollVelocitySigma,
    HeadingVelocitySigma,
    HEADING_VELOCITY_PITCH,
    HEADING_VELOCITY_ROLL,
    HEADING_VELOCITY_HEADING,
    HEADING_VELOCITY_SIG_PITCH,
    HEADING_VELOCITY_SIG_ROLL,
    HEADING_VELOCITY_SIG_HEADING,

    // Angular accelerations
    PitchAcceleration,
    RollAcceleration,
    HeadingAcceleration,
    PitchAccelerationSigma,
    RollAccelerationSigma,
    HeadingAccelerationSigma,
    HEADING_ACCELERATION_PITCH,
    HEADING_ACCELERATION_ROLL,
    HEADING_ACCELERATION_HEADING,
    HEADING_ACCELERATION_SIG_PITCH,
    HEADING_ACCELERATION_SIG_ROLL,
    HEADING_ACCELERATION_SIG_HEADING,
}
