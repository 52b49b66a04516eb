/*
 * Numbers each observation type explicitly, so reordering members keeps their values. No member
 * has 7, so casting 7 to this type yields an unnamed value.
 */
namespace ElleVo.DataArchive.DataModels
{
  public enum DbObservationType
  {
    Geographic2DObs = 1,
    ElevationObs = 2,
    HeadingObs = 3,
    PitchRollObs = 4,
    VelocityHorizontalObs = 5,
    VelocityVerticalObs = 6,
    SurgeSwayObs = 8,
    HeaveObs = 9,
    ForceObs = 10,
    OnePpsObs = 11,
    DistanceObs = 12,
    AngleObs = 13,
    PressureObs = 14,
    YawObs = 15,
    TemperatureObs = 16,
    IntegerObs = 17,
    DoubleObs = 18,
    UsblObs = 19,
    TotalStationObs = 20,
    SpeedObs = 21,
    ConductivityObs = 22,
    RelativePositionObs = 23,
    TorqueObs = 24,
    BooleanObs = 25,
    LinearVelocityObs = 26,
    LinearAccelerationObs = 27,
    AngularVelocityObs = 28,
    AngularAccelerationObs = 29,
    LeverArmObs = 30,
    DensityObs = 31,
    StringObs = 32,
    TimeSpanObs = 33,
    DistanceAngleObs = 34,
    EventObs = 35
  }
}
