/*
 * Decodes the sensor 1 and sensor 2 data groups, 102 and 103, which share one payload layout.
 * Group102 is a ref struct view that reads each field from a fixed payload offset on every access.
 * Group102103DecodeStrategy creates one child data source per quantity in its constructor, so all
 * of them exist before the first Decode. Decode builds a Packet and a Group102 over the raw bytes,
 * picks a timestamp, publishes one observation to each child source and then raises a time data
 * sentence.
 */
using System;
using System.Buffers.Binary;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Microsoft.Extensions.Logging;

namespace ElleVo.IO.PosMv.Models;

public ref struct Group102
{
    /// <summary>
    /// The last field is a 4-byte float at offset 92, so the payload must hold at least 96 bytes
    /// for every getter to read.
    /// </summary>
    ReadOnlySpan<byte> _data;
    private int _crsCode;

    public Group102(Packet packet, int crsCode)
    {
        _crsCode = crsCode;
        Packet = packet;
        _data = packet.Payload;
    }
    
    public Packet Packet { get; }

    internal double LatitudeDegrees => _data.ReadDoubleLittleEndian();
    internal double LongitudeDegrees => _data.Slice(8).ReadDoubleLittleEndian();
    public Geographic2D Geographic2D => new Geographic2D(Latitude.FromDegrees(LatitudeDegrees), Longitude.FromDegrees(LongitudeDegrees), _crsCode);
    internal double AltitudeMetre => _data.Slice(16).ReadDoubleLittleEndian();
    public Length Altitude => Length.FromMetres(AltitudeMetre);

    /// <summary>
    /// Unlike in Group1, offsets 24 to 32 carry along-track, across-track and down velocity rather
    /// than north, east and down.
    /// </summary>
    internal float AlongTrackVelocityMetresPerSecond => _data.Slice(24).ReadFloatLittleEndian();
    internal float AcrossTrackVelocityMetresPerSecond => _data.Slice(28).ReadFloatLittleEndian();
    internal float VelDownMetresPerSecond => _data.Slice(32).ReadFloatLittleEndian();

    public Speed AlongTrackVelocity => Speed.FromMetersPerSecond(AlongTrackVelocityMetresPerSecond);
    public Speed AcrossTrackVelocity => Speed.FromMetersPerSecond(AcrossTrackVelocityMetresPerSecond);
    public Speed DownVelocity => Speed.FromMetersPerSecond(VelDownMetresPerSecond);

    internal double RollDegrees => _data.Slice(36).ReadDoubleLittleEndian();
    public Angle Roll => Angle.FromDegrees(RollDegrees);
    internal double PitchDegrees => _data.Slice(44).ReadDoubleLittleEndian();
    public Angle Pitch => Angle.FromDegrees(PitchDegrees);
    internal double HeadingDegrees => _data.Slice(52).ReadDoubleLittleEndian();
    public Angle Heading => Angle.FromDegrees(HeadingDegrees);
    internal double WanderAngleDegrees => _data.Slice(60).ReadDoubleLittleEndian();
    public Angle WanderAngle => Angle.FromDegrees(WanderAngleDegrees);

    /// <summary>
    /// Heave takes the float at 68, where Group1 has track angle. As a result, the angular rates
    /// and accelerations sit 4 bytes earlier than in Group1.
    /// </summary>
    internal float HeaveMetres => _data.Slice(68).ReadFloatLittleEndian();
    public Length Heave => Length.FromMetres(HeaveMetres);

    internal float AngularRateAboutLongitudinalAxisDegreesPerSecond => _data.Slice(72).ReadFloatLittleEndian();
    internal float AngularRateAboutTransverseAxisDegreesPerSecond => _data.Slice(76).ReadFloatLittleEndian();
    internal float AngularRateAboutDownAxisDegreesPerSecond => _data.Slice(80).ReadFloatLittleEndian();

    public AngularVelocity AngularRateAboutLongitudinalAxis => AngularVelocity.FromDegreesPerSecond(AngularRateAboutLongitudinalAxisDegreesPerSecond);
    public AngularVelocity AngularRateAboutTransverseAxis => AngularVelocity.FromDegreesPerSecond(AngularRateAboutTransverseAxisDegreesPerSecond);
    public AngularVelocity AngularRateAboutDownAxis => AngularVelocity.FromDegreesPerSecond(AngularRateAboutDownAxisDegreesPerSecond);


    internal float LongitudinalAccelerationMetresPerSecondSquared => _data.Slice(84).ReadFloatLittleEndian();
    internal float TransverseAccelerationMetresPerSecondSquared => _data.Slice(88).ReadFloatLittleEndian();
    internal float DownAccelerationMetresPerSecondSquared => _data.Slice(92).ReadFloatLittleEndian();

    public LinearAcceleration LongitudinalAcceleration => LinearAcceleration.FromMetresPerSecond2(LongitudinalAccelerationMetresPerSecondSquared);
    public LinearAcceleration TransverseAcceleration => LinearAcceleration.FromMetresPerSecond2(TransverseAccelerationMetresPerSecondSquared);
    /// <summary>
    /// Negates the down axis, so a down acceleration of 2 m/s² becomes an up acceleration of -2
    /// m/s².
    /// </summary>
    public LinearAcceleration UpAcceleration => LinearAcceleration.FromMetresPerSecond2(-DownAccelerationMetresPerSecondSquared);

    public TimeDataSentence GetTimeDataSentence(TimeSpan systemTime)
    {
        return new TimeDataSentence(systemTime) { MessageUtc = Packet.MessageUtcTime };
    }
}

internal class Group102103DecodeStrategy : DataSentenceStrategy
{
    public const ushort GroupCode102 = 102;
    public const ushort GroupCode103 = 103;
    private readonly Geographic2DDataSource geo2DDataSource;
    private readonly DataSource<ElevationObservation> altitudeDataSource;
    private readonly DataSource<PitchRollObservation> pitchRollDataSource;
    private readonly DataSource<HeadingObservation> headingDataSource;
    private readonly DataSource<LinearVelocityObservation> linearVelocityDataSource;
    private readonly DataSource<AngleObservation> wanderAngleDataSource;
    private readonly DataSource<AngularVelocityObservation> angularVelocityDataSource;
    private readonly DataSource<LinearAccelerationObservation> linearAccelerationDataSource;
    private readonly DataSource<HeaveObservation> heaveDataSource;
    /// <summary>
    /// Group number given at construction, 102 or 103; ThisIsMe compares incoming frames against
    /// it.
    /// </summary>
    private readonly int _group;

    /// <summary>
    /// Maps the group to its display name. Any group other than 102 or 103 throws
    /// ArgumentOutOfRangeException, and because this runs inside the base constructor call,
    /// constructing the strategy fails.
    /// </summary>
    private static string FormatDataSourceName(int group)
    {
        return group switch
        {
            GroupCode102 => "102-Sensor 1 Data",
            GroupCode103 => "103-Sensor 2 Data",
            _ => throw new ArgumentOutOfRangeException()
        };
    }
    private readonly IHaveConfig _parent;
    /// <summary>
    /// The id string embeds the raw group number; for example, group 103 gives "103-Sensor-Info".
    /// </summary>
    public Group102103DecodeStrategy(IHaveConfig parent, int group) : base(parent.Id, $"{group}-Sensor-Info", FormatDataSourceName(group), typeof(TimeDataSentence))
    {
        _parent = parent;
        _group = group;

        // Position goes through a Geographic2DDataSource given lambdas for
        // Geodesy.Instance.Working and WGS84. Those values are looked up whenever the source
        // invokes the lambdas, not fixed here.
        geo2DDataSource = Geographic2DDataSource.Create(DataSource.Id, "Position",
            () => Geodesy.Instance.Working, "Working", null, () => Geodesy.Instance.WGS84);
        // Every other quantity gets a plain typed child through AddChild. The fields keep these
        // references so Decode can publish without looking them up.
        DataSource.AddChild(geo2DDataSource);
        altitudeDataSource = DataSource.AddChild<ElevationObservation>("Altitude");
        pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
        headingDataSource = DataSource.AddChild<HeadingObservation>("Heading");
        linearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("Linear Velocity");
        wanderAngleDataSource = DataSource.AddChild<AngleObservation>("Wander Angle");
        angularVelocityDataSource = DataSource.AddChild<AngularVelocityObservation>("Angular Velocity");
        linearAccelerationDataSource = DataSource.AddChild<LinearAccelerationObservation>("Linear Acceleration");
        heaveDataSource = DataSource.AddChild<HeaveObservation>("Heave");
    }

    public override XElement ToXElement(XName name)
    {
        return new XElement(name);
    }

    public override void FromXElement(XElement xElement)
    {
    }

    /// <summary>
    /// Compares the frame's group id at bytes 4 and 5 against the stored group, so one class serves
    /// both 102 and 103.
    /// </summary>
    public bool ThisIsMe(ReadOnlySpan<byte> data) => BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(4)) == _group;

    public bool Decode(TimeSpan systemTime, ReadOnlySpan<byte> data)
    {
        // Decode does not check the group number. It parses the frame as the 102/103 layout and
        // uses the configured CRS code for the position.
        var posMvGroup102 = new Group102(new Packet(data), _parent.Config.CrsCode);
        var systemFromPackedTime = TimeController.SystemFromUtc(posMvGroup102.Packet.MessageUtcTime);

        // UseMessageTime picks the packet's UTC converted to the system clock; otherwise the
        // caller's arrival time stamps every observation below.
        var TimeToUse = _parent.Config.UseMessageTime ? systemFromPackedTime : systemTime;

        geo2DDataSource.Publish(new Geographic2DObservation(TimeToUse, posMvGroup102.Geographic2D));
        altitudeDataSource.Publish(new ElevationObservation(TimeToUse, posMvGroup102.Altitude));
        pitchRollDataSource.Publish(new PitchRollObservation(TimeToUse, posMvGroup102.Pitch, posMvGroup102.Roll));
        headingDataSource.Publish(new HeadingObservation(TimeToUse, posMvGroup102.Heading));
        // Ship-frame velocity is passed as across-track, along-track, then the down speed passed
        // through Inverse(). That third slot is where Group1 puts a negated down speed.
        linearVelocityDataSource.Publish(new LinearVelocityObservation(TimeToUse, ReferenceFrame.Ship, posMvGroup102.AcrossTrackVelocity, posMvGroup102.AlongTrackVelocity,
            posMvGroup102.DownVelocity.Inverse()));
        wanderAngleDataSource.Publish(new AngleObservation(TimeToUse, posMvGroup102.WanderAngle));
        // Angular rates are passed in the order transverse, longitudinal, down, in the Relative
        // frame, and the down rate is not negated.
        angularVelocityDataSource.Publish(new AngularVelocityObservation(TimeToUse, ReferenceFrame.Relative,
            posMvGroup102.AngularRateAboutTransverseAxis, posMvGroup102.AngularRateAboutLongitudinalAxis, posMvGroup102.AngularRateAboutDownAxis));
        linearAccelerationDataSource.Publish(new LinearAccelerationObservation(TimeToUse, ReferenceFrame.Ship, posMvGroup102.TransverseAcceleration,
            posMvGroup102.LongitudinalAcceleration, posMvGroup102.UpAcceleration));
        heaveDataSource.Publish(new HeaveObservation(TimeToUse, posMvGroup102.Heave));
        // Raised last, after all observations. It is stamped with the caller's system time
        // whatever UseMessageTime says, and the packet's UTC goes in MessageUtc.
        NotifyNewDataSentence(posMvGroup102.GetTimeDataSentence(systemTime));
        return true;
    }


}
