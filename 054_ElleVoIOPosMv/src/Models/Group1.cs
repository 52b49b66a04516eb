/*
 * Decodes a navigation-solution payload in place. Group1 wraps a Packet's payload span, and each
 * property reads its field from a fixed byte offset on every access, with nothing cached. Internal
 * properties expose the raw little-endian numbers. Public properties wrap those numbers in unit
 * types such as Angle, Speed and Length. Being a ref struct, Group1 can only live on the stack and
 * cannot outlive the payload span it views.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.IO.PosMv.Models;

public ref struct Group1
{
    /// <summary>
    /// View over packet.Payload. Fields run up to byte offset 100, so a payload shorter than 101
    /// bytes makes the later getters throw when read, not the constructor.
    /// </summary>
    ReadOnlySpan<byte> _data;
    /// <summary>
    /// CRS code stamped onto every Geographic2D this instance builds; it is not read from the
    /// payload.
    /// </summary>
    private int _crsCode;

    public Group1(Packet packet, int crsCode)
    {
        _crsCode = crsCode;
        Packet = packet;
        _data = packet.Payload;
    }

    public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime)
    {
        // Pairs the caller's system time with the packet's own UTC time; neither value is derived
        // from the other here.
        return new TimeDataSentence(systemTime) { MessageUtc = Packet.MessageUtcTime };
    }

    public Packet Packet { get; }
    internal double LatitudeDegrees => _data.ReadDoubleLittleEndian();
    internal double LongitudeDegrees => _data.Slice(8).ReadDoubleLittleEndian();
    public Geographic2D Geographic2D => new Geographic2D(Latitude.FromDegrees(LatitudeDegrees), Longitude.FromDegrees(LongitudeDegrees), _crsCode);
    internal double AltitudeMetre => _data.Slice(16).ReadDoubleLittleEndian();
    public Length Altitude => Length.FromMetres(AltitudeMetre);

    internal float VelNorthMetresPerSecond => _data.Slice(24).ReadFloatLittleEndian();
    internal float VelEastMetresPerSecond => _data.Slice(28).ReadFloatLittleEndian();
    internal float VelDownMetresPerSecond => _data.Slice(32).ReadFloatLittleEndian();

    /// <summary>
    /// Reorders the payload's north, east, down triple into east, north, up. For example, a down
    /// velocity of 1.5 m/s becomes an up component of -1.5 m/s.
    /// </summary>
    public LinearVelocity3D LinearVelocity =>
        new LinearVelocity3D(
            Speed.FromMetersPerSecond(VelEastMetresPerSecond),
            Speed.FromMetersPerSecond(VelNorthMetresPerSecond),
            Speed.FromMetersPerSecond(-VelDownMetresPerSecond));

    /// <summary>
    /// Roll, pitch, heading and wander angle are four consecutive 8-byte doubles at offsets 36, 44,
    /// 52 and 60, so the float at 68 starts right after the wander angle.
    /// </summary>
    internal double RollDegrees => _data.Slice(36).ReadDoubleLittleEndian();
    public Angle Roll => Angle.FromDegrees(RollDegrees);
    internal double PitchDegrees => _data.Slice(44).ReadDoubleLittleEndian();
    public Angle Pitch => Angle.FromDegrees(PitchDegrees);
    internal double HeadingDegrees => _data.Slice(52).ReadDoubleLittleEndian();
    public Angle Heading => Angle.FromDegrees(HeadingDegrees);
    internal double WanderAngleDegrees => _data.Slice(60).ReadDoubleLittleEndian();
    public Angle WanderAngle => Angle.FromDegrees(WanderAngleDegrees);

    internal float TrackAngleDegrees => _data.Slice(68).ReadFloatLittleEndian();
    public Angle TrackAngle => Angle.FromDegrees(TrackAngleDegrees);
    internal float VesselSpeedMetresPerSecond => _data.Slice(72).ReadFloatLittleEndian();
    public Speed VesselSpeed => Speed.FromMetersPerSecond(VesselSpeedMetresPerSecond);

    internal float AngularRateAboutLongitudinalAxisDegreesPerSecond => _data.Slice(76).ReadFloatLittleEndian();
    internal float AngularRateAboutTransverseAxisDegreesPerSecond => _data.Slice(80).ReadFloatLittleEndian();
    internal float AngularRateAboutDownAxisDegreesPerSecond => _data.Slice(84).ReadFloatLittleEndian();

    public AngularVelocity AngularRateAboutLongitudinalAxis => AngularVelocity.FromDegreesPerSecond(AngularRateAboutLongitudinalAxisDegreesPerSecond);
    public AngularVelocity AngularRateAboutTransverseAxis => AngularVelocity.FromDegreesPerSecond(AngularRateAboutTransverseAxisDegreesPerSecond);
    public AngularVelocity AngularRateAboutDownAxis => AngularVelocity.FromDegreesPerSecond(AngularRateAboutDownAxisDegreesPerSecond);


    internal float LongitudinalAccelerationMetresPerSecondSquared => _data.Slice(88).ReadFloatLittleEndian();
    internal float TransverseAccelerationMetresPerSecondSquared => _data.Slice(92).ReadFloatLittleEndian();
    internal float DownAccelerationMetresPerSecondSquared => _data.Slice(96).ReadFloatLittleEndian();

    public LinearAcceleration LongitudinalAcceleration => LinearAcceleration.FromMetresPerSecond2(LongitudinalAccelerationMetresPerSecondSquared);
    public LinearAcceleration TransverseAcceleration => LinearAcceleration.FromMetresPerSecond2(TransverseAccelerationMetresPerSecondSquared);
    /// <summary>
    /// Negated like the velocity so the third axis points up; a down acceleration of 9.8 m/s²
    /// becomes an up acceleration of -9.8 m/s².
    /// </summary>
    public LinearAcceleration UpAcceleration => LinearAcceleration.FromMetresPerSecond2(-DownAccelerationMetresPerSecondSquared);

    public byte AlignmentStatusByte => _data[100];
    /// <summary>
    /// Casts the raw byte without checking it, so a byte with no matching AlignmentStatus member
    /// still comes through as that number.
    /// </summary>
    public AlignmentStatus AlignmentStatus => (AlignmentStatus)AlignmentStatusByte;
}
