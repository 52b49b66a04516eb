/*
 * Gives each observation kind one bit of an int, so a set of kinds fits in one value, and tags
 * each single-bit member through ObservationObjectType with the observation class it stands for.
 * The members after Dictionary are OR-ed groups or aliases of those bits, not new kinds, and carry
 * no attribute, so code reading the attribute off a group value finds none. Several names share
 * one value, so Enum.ToString or Enum.Parse on such a value may yield either name.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common;

namespace ElleVo.NavViewCore.Observations
{
    [Flags]
    public enum ObservationType
    {
        /// <summary>
        /// None is 0, so value.HasFlag(None) is true for every value; test a kind with (value &amp;
        /// kind) != 0 instead.
        /// </summary>
        None                    = 0,
        /// <summary>
        /// The 31 single-bit members use every bit but bit 6, so that is the only free bit left for
        /// a new kind.
        /// </summary>
        [ObservationObjectType(typeof(Geographic2DObservation))]
        Geographic2D            = 1 << 0,
        [ObservationObjectType(typeof(ElevationObservation))]
        Elevation               = 1 << 1,
        [ObservationObjectType(typeof(HeadingObservation))]
        Heading                 = 1 << 2,
        [ObservationObjectType(typeof(PitchRollObservation))]
        PitchRoll               = 1 << 3,
        [ObservationObjectType(typeof(VelocityHorizontalObservation))]
        VelocityHorizontal      = 1 << 4,
        [ObservationObjectType(typeof(VelocityVerticalObservation))]
        VelocityVertical        = 1 << 5,
        /// <summary>
        /// Bit 6 (value 64) belongs to no member, so SurgeSway starts at 1 &lt;&lt; 7 = 128.
        /// </summary>
        [ObservationObjectType(typeof(SurgeSwayObservation))]
        SurgeSway               = 1 << 7,
        [ObservationObjectType(typeof(HeaveObservation))]
        Heave                   = 1 << 8,
        [ObservationObjectType(typeof(ForceObservation))]
        Force                   = 1 << 9,
        [ObservationObjectType(typeof(OnePpsObservation))]
        OnePps                  = 1 << 10,
        [ObservationObjectType(typeof(DistanceObservation))]
        Distance                = 1 << 11,
        [ObservationObjectType(typeof(AngleObservation))]
        Angle                   = 1 << 12,
        [ObservationObjectType(typeof(PointTrackObservation))]
        PointTrack              = 1 << 13,
        [ObservationObjectType(typeof(RouteTrackObservation))]
        RouteTrack              = 1 << 14,
        [ObservationObjectType(typeof(SegmentTrackObservation))]
        SegmentTrack            = 1 << 15,
        [ObservationObjectType(typeof(UsblObservation))]
        Usbl                    = 1 << 16,
        [ObservationObjectType(typeof(TimeTriggerObservation))]
        TimeTrigger             = 1 << 17,
        [ObservationObjectType(typeof(TotalStationObservation))]
        TotalStation            = 1 << 18,
        [ObservationObjectType(typeof(SpeedObservation))]
        Speed                   = 1 << 19,
        [ObservationObjectType(typeof(Segment3DToSegment3DObservation))]
        Segment3DTrack          = 1 << 20,
        [ObservationObjectType(typeof(BodyRouteTrackObservation))]
        BodyRouteTrack          = 1 << 21,
        [ObservationObjectType(typeof(PressureObservation))]
        Pressure                = 1 << 22,
        [ObservationObjectType(typeof(YawObservation))]
        Yaw                     = 1 << 23,
        [ObservationObjectType(typeof(TwoWayTravelTimeObservation))]
        TwoWayTravelTime        = 1 << 24,
        [ObservationObjectType(typeof(ConductivityObservation))]
        Conductivity            = 1 << 25,
        [ObservationObjectType(typeof(TemperatureObservation))]
        Temperature             = 1 << 26,
        [ObservationObjectType(typeof(IntegerObservation))]
        Integer                = 1 << 27,
        [ObservationObjectType(typeof(DoubleObservation))]
        Double                 = 1 << 28,
        [ObservationObjectType(typeof(TorqueObservation))]
        Torque                = 1 << 29,
        [ObservationObjectType(typeof(BooleanObservation))]
        Boolean              = 1 << 30,
        /// <summary>
        /// 1 &lt;&lt; 31 is int.MinValue, so Dictionary is negative and sorts below None in any
        /// ordered or range comparison.
        /// </summary>
        [ObservationObjectType(typeof(DictionaryObservation))]
        Dictionary         = 1 << 31,
        /// <summary>
        /// Thirteen kinds OR-ed together; a value v holds them all only when (v &amp; AllScalar) ==
        /// AllScalar, while (v &amp; AllScalar) != 0 means at least one.
        /// </summary>
        AllScalar               = Angle | Conductivity | Distance
                                | Double | Elevation | Force | Heading
                                | Integer | Pressure | Yaw
                                | Temperature | VelocityVertical | Torque,
        /// <summary>
        /// A sentence that gives heading together with pitch and roll.
        /// </summary>
        HeadingRollPitch        = Heading | PitchRoll,
        /// <summary>
        /// Group names of motion sensor records: Motion the linear motion (surge, sway and heave),
        /// Attitude pitch and roll, PositionGyro the gyro heading.
        /// </summary>
        Motion                  = SurgeSway | Heave,
        /// <summary>
        /// Attitude equals PitchRoll (8) and PositionGyro equals Heading (4), so they add no bits.
        /// </summary>
        Attitude                = PitchRoll,
        PositionGyro            = Heading,
        /// <summary>
        /// The inputs that the current profile logging calculation republishes with each sample.
        /// </summary>
        CurrentProfileLogging   = Elevation | Heading | VelocityHorizontal,
        /// <summary>
        /// The simulation's groups: the fishing gear force, and the superimposed motion (pitch/roll,
        /// heave, surge/sway and yaw).
        /// </summary>
        FishingGear             = Force,
        /// <summary>
        /// PitchRoll 8 + SurgeSway 128 + Heave 256 + Yaw 8388608 gives 8389000; it contains Motion
        /// (384) and adds pitch/roll and yaw.
        /// </summary>
        AllMotion               = PitchRoll | Heave | SurgeSway | Yaw,
        /// <summary>
        /// ~0 is -1, every bit set including bit 6; value.HasFlag(All) is true only when value is
        /// All itself.
        /// </summary>
        All                     = ~0
    }
}
