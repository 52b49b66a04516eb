/*
 * Defines a protocol-buffer message that carries one measurement: an integer DataSourceId plus a
 * single payload chosen from 33 observation message types held in the "Data" oneof. Every payload
 * property reads and writes the same two fields, data_ and dataCase_, so setting one case replaces
 * whichever case was active before, and the getters return null for any case that is not active.
 * Binary output goes through WriteTo and InternalWriteTo, and CalculateSize predicts the same byte
 * count. Input goes through Parser or MergeFrom into InternalMergeFrom, which dispatches on wire
 * tags and keeps unrecognised tags in _unknownFields. Clone, Equals, GetHashCode and the
 * object-merging MergeFrom all look at dataCase_, so they touch only the active payload.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace ElleVo.NavViewCore.Protobuf.Observations {

  #region Messages
  /// <summary>
  /// Represents an Observation from various types of measurement devices.
  /// </summary>
  public sealed class ObservationDto : pb::IMessage<ObservationDto>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory hands each parse a new empty ObservationDto, so every parse
    /// starts from DataSourceId 0, case None and no unknown fields before the input is merged in.
    /// </summary>
    private static readonly pb::MessageParser<ObservationDto> _parser = new pb::MessageParser<ObservationDto>(() => new ObservationDto());
    /// <summary>
    /// Holds fields read from the wire whose tags InternalMergeFrom has no case for, such as field
    /// 7 or a known field number arriving with another wire type. It stays null until the first
    /// such field appears. It is written back out, sized, hashed, compared, cloned and merged, so
    /// unrecognised data survives a parse-and-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Public entry point for parsing, for example ObservationDto.Parser.ParseFrom(bytes), which
    /// runs the shared parser above.
    /// </summary>
    public static pb::MessageParser<ObservationDto> Parser { get { return _parser; } }

    /// <summary>
    /// Schema descriptor used by reflection and by the JSON formatter in ToString. It is read as
    /// entry 0 of the message types in ObservationsReflection.Descriptor, so this index has to stay
    /// in step with the order of messages in that descriptor.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::ElleVo.NavViewCore.Protobuf.Observations.ObservationsReflection.Descriptor.MessageTypes[0]; }
    }

    /// <summary>
    /// Explicit interface implementation that forwards to the static Descriptor, so instance-based
    /// and type-based lookups return the same descriptor object.
    /// </summary>
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Creates an empty message: DataSourceId is 0, DataCase is None and _unknownFields is null.
    /// This is the state the parser factory starts from.
    /// </summary>
    public ObservationDto() {
    }

    /// <summary>
    /// Copy constructor behind Clone. It copies the integer, then clones only the payload of the
    /// active oneof case, so the copy holds its own payload object instead of a reference to
    /// other's. If other's case is None, no switch branch matches and the copy's case stays None.
    /// </summary>
    public ObservationDto(ObservationDto other) : this() {
      // DataSourceId is a plain int, so it is copied by value.
      dataSourceId_ = other.dataSourceId_;
      // Each branch assigns through the case property rather than data_ directly, so the setter
      // also records the matching dataCase_ on the copy.
      switch (other.DataCase) {
        case DataOneofCase.Geographic2DObs:
          Geographic2DObs = other.Geographic2DObs.Clone();
          break;
        case DataOneofCase.ElevationObs:
          ElevationObs = other.ElevationObs.Clone();
          break;
        case DataOneofCase.HeadingObs:
          HeadingObs = other.HeadingObs.Clone();
          break;
        case DataOneofCase.PitchRollObs:
          PitchRollObs = other.PitchRollObs.Clone();
          break;
        case DataOneofCase.VelocityHorizontalObs:
          VelocityHorizontalObs = other.VelocityHorizontalObs.Clone();
          break;
        case DataOneofCase.VelocityVerticalObs:
          VelocityVerticalObs = other.VelocityVerticalObs.Clone();
          break;
        case DataOneofCase.SurgeSwayObs:
          SurgeSwayObs = other.SurgeSwayObs.Clone();
          break;
        case DataOneofCase.HeaveObs:
          HeaveObs = other.HeaveObs.Clone();
          break;
        case DataOneofCase.ForceObs:
          ForceObs = other.ForceObs.Clone();
          break;
        case DataOneofCase.OnePpsObs:
          OnePpsObs = other.OnePpsObs.Clone();
          break;
        case DataOneofCase.DistanceObs:
          DistanceObs = other.DistanceObs.Clone();
          break;
        case DataOneofCase.AngleObs:
          AngleObs = other.AngleObs.Clone();
          break;
        case DataOneofCase.PressureObs:
          PressureObs = other.PressureObs.Clone();
          break;
        case DataOneofCase.YawObs:
          YawObs = other.YawObs.Clone();
          break;
        case DataOneofCase.TemperatureObs:
          TemperatureObs = other.TemperatureObs.Clone();
          break;
        case DataOneofCase.IntegerObs:
          IntegerObs = other.IntegerObs.Clone();
          break;
        case DataOneofCase.DoubleObs:
          DoubleObs = other.DoubleObs.Clone();
          break;
        case DataOneofCase.UsblObs:
          UsblObs = other.UsblObs.Clone();
          break;
        case DataOneofCase.TotalStationObs:
          TotalStationObs = other.TotalStationObs.Clone();
          break;
        case DataOneofCase.SpeedObs:
          SpeedObs = other.SpeedObs.Clone();
          break;
        case DataOneofCase.ConductivityObs:
          ConductivityObs = other.ConductivityObs.Clone();
          break;
        case DataOneofCase.RelativePositionObs:
          RelativePositionObs = other.RelativePositionObs.Clone();
          break;
        case DataOneofCase.TorqueObs:
          TorqueObs = other.TorqueObs.Clone();
          break;
        case DataOneofCase.BooleanObs:
          BooleanObs = other.BooleanObs.Clone();
          break;
        case DataOneofCase.LinearVelocityObs:
          LinearVelocityObs = other.LinearVelocityObs.Clone();
          break;
        case DataOneofCase.LinearAccelerationObs:
          LinearAccelerationObs = other.LinearAccelerationObs.Clone();
          break;
        case DataOneofCase.AngularVelocityObs:
          AngularVelocityObs = other.AngularVelocityObs.Clone();
          break;
        case DataOneofCase.AngularAccelerationObs:
          AngularAccelerationObs = other.AngularAccelerationObs.Clone();
          break;
        case DataOneofCase.LeverArmObs:
          LeverArmObs = other.LeverArmObs.Clone();
          break;
        case DataOneofCase.DensityObs:
          DensityObs = other.DensityObs.Clone();
          break;
        case DataOneofCase.StringObs:
          StringObs = other.StringObs.Clone();
          break;
        case DataOneofCase.TimeSpanObs:
          TimeSpanObs = other.TimeSpanObs.Clone();
          break;
        case DataOneofCase.DistanceAngleObs:
          DistanceAngleObs = other.DistanceAngleObs.Clone();
          break;
      }

      // Unknown fields are carried over through UnknownFieldSet.Clone, so writing the copy
      // reproduces the same unrecognised bytes as the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a new ObservationDto built by the copy constructor. Changing the clone's
    /// DataSourceId or switching its case leaves this instance unchanged.
    /// </summary>
    public ObservationDto Clone() {
      return new ObservationDto(this);
    }

    /// <summary>Field number for the "DataSourceId" field.</summary>
    public const int DataSourceIdFieldNumber = 1000;
    /// <summary>
    /// Backing store for DataSourceId. 0 is the proto3 default, and the writer, sizer and hasher
    /// all skip it when it is 0, so an explicit 0 and an unset value cannot be told apart after a
    /// round trip.
    /// </summary>
    private int dataSourceId_;

    /// <summary>Field number for the "Geographic2DObs" field.</summary>
    public const int Geographic2DObsFieldNumber = 1;

    /// <summary>Field number for the "ElevationObs" field.</summary>
    public const int ElevationObsFieldNumber = 2;

    /// <summary>Field number for the "HeadingObs" field.</summary>
    public const int HeadingObsFieldNumber = 3;

    /// <summary>Field number for the "PitchRollObs" field.</summary>
    public const int PitchRollObsFieldNumber = 4;

    /// <summary>Field number for the "VelocityHorizontalObs" field.</summary>
    public const int VelocityHorizontalObsFieldNumber = 5;

    /// <summary>Field number for the "VelocityVerticalObs" field.</summary>
    public const int VelocityVerticalObsFieldNumber = 6;

    /// <summary>Field number for the "SurgeSwayObs" field.</summary>
    public const int SurgeSwayObsFieldNumber = 8;

    /// <summary>Field number for the "HeaveObs" field.</summary>
    public const int HeaveObsFieldNumber = 9;

    /// <summary>Field number for the "ForceObs" field.</summary>
    public const int ForceObsFieldNumber = 10;

    /// <summary>Field number for the "OnePpsObs" field.</summary>
    public const int OnePpsObsFieldNumber = 11;

    /// <summary>Field number for the "DistanceObs" field.</summary>
    public const int DistanceObsFieldNumber = 12;

    /// <summary>Field number for the "AngleObs" field.</summary>
    public const int AngleObsFieldNumber = 13;

    /// <summary>Field number for the "PressureObs" field.</summary>
    public const int PressureObsFieldNumber = 14;

    /// <summary>Field number for the "YawObs" field.</summary>
    public const int YawObsFieldNumber = 15;

    /// <summary>Field number for the "TemperatureObs" field.</summary>
    public const int TemperatureObsFieldNumber = 16;

    /// <summary>Field number for the "IntegerObs" field.</summary>
    public const int IntegerObsFieldNumber = 17;

    /// <summary>Field number for the "DoubleObs" field.</summary>
    public const int DoubleObsFieldNumber = 18;

    /// <summary>Field number for the "UsblObs" field.</summary>
    public const int UsblObsFieldNumber = 19;

    /// <summary>Field number for the "TotalStationObs" field.</summary>
    public const int TotalStationObsFieldNumber = 20;

    /// <summary>Field number for the "SpeedObs" field.</summary>
    public const int SpeedObsFieldNumber = 21;

    /// <summary>Field number for the "ConductivityObs" field.</summary>
    public const int ConductivityObsFieldNumber = 22;

    /// <summary>Field number for the "RelativePositionObs" field.</summary>
    public const int RelativePositionObsFieldNumber = 23;

    /// <summary>Field number for the "TorqueObs" field.</summary>
    public const int TorqueObsFieldNumber = 24;

    /// <summary>Field number for the "BooleanObs" field.</summary>
    public const int BooleanObsFieldNumber = 25;

    /// <summary>Field number for the "LinearVelocityObs" field.</summary>
    public const int LinearVelocityObsFieldNumber = 26;

    /// <summary>Field number for the "LinearAccelerationObs" field.</summary>
    public const int LinearAccelerationObsFieldNumber = 27;

    /// <summary>Field number for the "AngularVelocityObs" field.</summary>
    public const int AngularVelocityObsFieldNumber = 28;

    /// <summary>Field number for the "AngularAccelerationObs" field.</summary>
    public const int AngularAccelerationObsFieldNumber = 29;

    /// <summary>Field number for the "LeverArmObs" field.</summary>
    public const int LeverArmObsFieldNumber = 30;

    /// <summary>Field number for the "DensityObs" field.</summary>
    public const int DensityObsFieldNumber = 31;

    /// <summary>Field number for the "StringObs" field.</summary>
    public const int StringObsFieldNumber = 32;

    /// <summary>Field number for the "TimeSpanObs" field.</summary>
    public const int TimeSpanObsFieldNumber = 33;

    /// <summary>Field number for the "DistanceAngleObs" field.</summary>
    public const int DistanceAngleObsFieldNumber = 34;

    /// <summary>
    /// Identifies the device that made the measurement
    /// </summary>
    public int DataSourceId {
      get { return dataSourceId_; }
      // Any int is accepted, including negatives. A negative value still serialises, but as a
      // ten-byte varint (see CalculateSize).
      set {
        dataSourceId_ = value;
      }
    }

    /// <summary>
    /// First of the 33 oneof properties, which are all built the same way. The getter casts data_
    /// only when dataCase_ names this case and otherwise returns null, so reading an inactive case
    /// gives null rather than a cast failure.
    /// </summary>
    public global::ElleVo.NavViewCore.Protobuf.Observations.Geographic2D Geographic2DObs {
      get { return dataCase_ == DataOneofCase.Geographic2DObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Geographic2D) data_ : null; }
      set {
        // Setting a value overwrites data_ whatever case was active, so the previous payload is
        // dropped. Setting null clears the whole oneof, not just this case. For example, with
        // HeadingObs set, assigning ElevationObs = null leaves data_ null and DataCase None, so
        // HeadingObs is lost as well.
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.Geographic2DObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Elevation ElevationObs {
      get { return dataCase_ == DataOneofCase.ElevationObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Elevation) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.ElevationObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Heading HeadingObs {
      get { return dataCase_ == DataOneofCase.HeadingObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Heading) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.HeadingObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.PitchRoll PitchRollObs {
      get { return dataCase_ == DataOneofCase.PitchRollObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.PitchRoll) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.PitchRollObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.VelocityHorizontal VelocityHorizontalObs {
      get { return dataCase_ == DataOneofCase.VelocityHorizontalObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.VelocityHorizontal) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.VelocityHorizontalObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.VelocityVertical VelocityVerticalObs {
      get { return dataCase_ == DataOneofCase.VelocityVerticalObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.VelocityVertical) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.VelocityVerticalObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.SurgeSway SurgeSwayObs {
      get { return dataCase_ == DataOneofCase.SurgeSwayObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.SurgeSway) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.SurgeSwayObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Heave HeaveObs {
      get { return dataCase_ == DataOneofCase.HeaveObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Heave) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.HeaveObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Force ForceObs {
      get { return dataCase_ == DataOneofCase.ForceObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Force) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.ForceObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.OnePps OnePpsObs {
      get { return dataCase_ == DataOneofCase.OnePpsObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.OnePps) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.OnePpsObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Distance DistanceObs {
      get { return dataCase_ == DataOneofCase.DistanceObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Distance) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.DistanceObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Angle AngleObs {
      get { return dataCase_ == DataOneofCase.AngleObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Angle) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.AngleObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Pressure PressureObs {
      get { return dataCase_ == DataOneofCase.PressureObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Pressure) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.PressureObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Yaw YawObs {
      get { return dataCase_ == DataOneofCase.YawObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Yaw) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.YawObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Temperature TemperatureObs {
      get { return dataCase_ == DataOneofCase.TemperatureObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Temperature) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.TemperatureObs;
      }
    }

    /// <summary>
    /// The case holds an IntegerValue message rather than a bare int, so an inactive or unset case
    /// reads as null, not as a number.
    /// </summary>
    public global::ElleVo.NavViewCore.Protobuf.Observations.IntegerValue IntegerObs {
      get { return dataCase_ == DataOneofCase.IntegerObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.IntegerValue) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.IntegerObs;
      }
    }

    /// <summary>
    /// As with IntegerObs, the DoubleValue wrapper lets a reader tell "no double observation"
    /// (null) apart from a present value.
    /// </summary>
    public global::ElleVo.NavViewCore.Protobuf.Observations.DoubleValue DoubleObs {
      get { return dataCase_ == DataOneofCase.DoubleObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.DoubleValue) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.DoubleObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Usbl UsblObs {
      get { return dataCase_ == DataOneofCase.UsblObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Usbl) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.UsblObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.TotalStation TotalStationObs {
      get { return dataCase_ == DataOneofCase.TotalStationObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.TotalStation) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.TotalStationObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Speed SpeedObs {
      get { return dataCase_ == DataOneofCase.SpeedObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Speed) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.SpeedObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Conductivity ConductivityObs {
      get { return dataCase_ == DataOneofCase.ConductivityObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Conductivity) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.ConductivityObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.RelativePosition RelativePositionObs {
      get { return dataCase_ == DataOneofCase.RelativePositionObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.RelativePosition) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.RelativePositionObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Torque TorqueObs {
      get { return dataCase_ == DataOneofCase.TorqueObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Torque) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.TorqueObs;
      }
    }

    /// <summary>
    /// Held as a BooleanValue message, so absence (null) is distinct from a present false value.
    /// </summary>
    public global::ElleVo.NavViewCore.Protobuf.Observations.BooleanValue BooleanObs {
      get { return dataCase_ == DataOneofCase.BooleanObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.BooleanValue) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.BooleanObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.LinearVelocity LinearVelocityObs {
      get { return dataCase_ == DataOneofCase.LinearVelocityObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.LinearVelocity) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.LinearVelocityObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.LinearAcceleration LinearAccelerationObs {
      get { return dataCase_ == DataOneofCase.LinearAccelerationObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.LinearAcceleration) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.LinearAccelerationObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.AngularVelocity AngularVelocityObs {
      get { return dataCase_ == DataOneofCase.AngularVelocityObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.AngularVelocity) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.AngularVelocityObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.AngularAcceleration AngularAccelerationObs {
      get { return dataCase_ == DataOneofCase.AngularAccelerationObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.AngularAcceleration) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.AngularAccelerationObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.LeverArm LeverArmObs {
      get { return dataCase_ == DataOneofCase.LeverArmObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.LeverArm) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.LeverArmObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.Density DensityObs {
      get { return dataCase_ == DataOneofCase.DensityObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.Density) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.DensityObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.StringValue StringObs {
      get { return dataCase_ == DataOneofCase.StringObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.StringValue) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.StringObs;
      }
    }

    public global::ElleVo.NavViewCore.Protobuf.Observations.TimeSpanValue TimeSpanObs {
      get { return dataCase_ == DataOneofCase.TimeSpanObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.TimeSpanValue) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.TimeSpanObs;
      }
    }

    /// <summary>
    /// Last oneof property, field 34. Its two-byte tag (146, 2) is the largest tag among the oneof
    /// cases.
    /// </summary>
    public global::ElleVo.NavViewCore.Protobuf.Observations.DistanceAngle DistanceAngleObs {
      get { return dataCase_ == DataOneofCase.DistanceAngleObs ? (global::ElleVo.NavViewCore.Protobuf.Observations.DistanceAngle) data_ : null; }
      set {
        data_ = value;
        dataCase_ = value == null ? DataOneofCase.None : DataOneofCase.DistanceAngleObs;
      }
    }

    /// <summary>
    /// The single slot shared by every oneof case. Its runtime type always matches dataCase_,
    /// because the case setters and ClearData write both fields together, and the copy constructor,
    /// both MergeFrom methods and InternalMergeFrom only go through those setters.
    /// </summary>
    private object data_;
    /// <summary>Enum of possible cases for the "Data" oneof.</summary>
    public enum DataOneofCase {
      /// <summary>
      /// Enum values equal the protobuf field numbers of the cases, and None is 0. GetHashCode
      /// mixes the numeric value into the hash, and the copy constructor and MergeFrom switch on
      /// it.
      /// </summary>
      None = 0,
      Geographic2DObs = 1,
      ElevationObs = 2,
      HeadingObs = 3,
      PitchRollObs = 4,
      VelocityHorizontalObs = 5,
      VelocityVerticalObs = 6,
      /// <summary>
      /// There is no member 7, matching the absence of field 7 among the field constants. A field-7
      /// payload on the wire (tag 58) falls through to the unknown-field branch when parsing.
      /// </summary>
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
    }
    /// <summary>
    /// Starts at None, so a new instance reports no payload until a case property is assigned or a
    /// matching tag is parsed.
    /// </summary>
    private DataOneofCase dataCase_ = DataOneofCase.None;
    /// <summary>Gets which Data oneof field is set.</summary>
    public DataOneofCase DataCase {
      get { return dataCase_; }
    }

    /// <summary>Clears the Data oneof field.</summary>
    public void ClearData() {
      // Resets only the oneof; DataSourceId and unknown fields are kept. This has the same effect
      // as assigning null to whichever case property is active.
      dataCase_ = DataOneofCase.None;
      // The old payload is no longer reached through this message. Any caller still holding that
      // object keeps it, detached from this message.
      data_ = null;
    }

    /// <summary>
    /// The object override delegates to the typed overload. The as cast yields null for any
    /// argument that is not an ObservationDto, and that overload reports null as unequal.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as ObservationDto);
    }

    /// <summary>
    /// Field-by-field value equality. Null is unequal, and the same reference is equal without any
    /// further checks.
    /// </summary>
    public bool Equals(ObservationDto other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // DataSourceId compares by value, so 0 on both sides matches even though neither side would
      // write it.
      if (DataSourceId != other.DataSourceId) return false;
      // Each case is compared through its getter, which is null for inactive cases, so only active
      // payloads take part. Two messages with different active cases differ at the first getter
      // where one side is null and the other is not. When both are non-null, object.Equals calls
      // the payload type's own Equals.
      if (!object.Equals(Geographic2DObs, other.Geographic2DObs)) return false;
      if (!object.Equals(ElevationObs, other.ElevationObs)) return false;
      if (!object.Equals(HeadingObs, other.HeadingObs)) return false;
      if (!object.Equals(PitchRollObs, other.PitchRollObs)) return false;
      if (!object.Equals(VelocityHorizontalObs, other.VelocityHorizontalObs)) return false;
      if (!object.Equals(VelocityVerticalObs, other.VelocityVerticalObs)) return false;
      if (!object.Equals(SurgeSwayObs, other.SurgeSwayObs)) return false;
      if (!object.Equals(HeaveObs, other.HeaveObs)) return false;
      if (!object.Equals(ForceObs, other.ForceObs)) return false;
      if (!object.Equals(OnePpsObs, other.OnePpsObs)) return false;
      if (!object.Equals(DistanceObs, other.DistanceObs)) return false;
      if (!object.Equals(AngleObs, other.AngleObs)) return false;
      if (!object.Equals(PressureObs, other.PressureObs)) return false;
      if (!object.Equals(YawObs, other.YawObs)) return false;
      if (!object.Equals(TemperatureObs, other.TemperatureObs)) return false;
      if (!object.Equals(IntegerObs, other.IntegerObs)) return false;
      if (!object.Equals(DoubleObs, other.DoubleObs)) return false;
      if (!object.Equals(UsblObs, other.UsblObs)) return false;
      if (!object.Equals(TotalStationObs, other.TotalStationObs)) return false;
      if (!object.Equals(SpeedObs, other.SpeedObs)) return false;
      if (!object.Equals(ConductivityObs, other.ConductivityObs)) return false;
      if (!object.Equals(RelativePositionObs, other.RelativePositionObs)) return false;
      if (!object.Equals(TorqueObs, other.TorqueObs)) return false;
      if (!object.Equals(BooleanObs, other.BooleanObs)) return false;
      if (!object.Equals(LinearVelocityObs, other.LinearVelocityObs)) return false;
      if (!object.Equals(LinearAccelerationObs, other.LinearAccelerationObs)) return false;
      if (!object.Equals(AngularVelocityObs, other.AngularVelocityObs)) return false;
      if (!object.Equals(AngularAccelerationObs, other.AngularAccelerationObs)) return false;
      if (!object.Equals(LeverArmObs, other.LeverArmObs)) return false;
      if (!object.Equals(DensityObs, other.DensityObs)) return false;
      if (!object.Equals(StringObs, other.StringObs)) return false;
      if (!object.Equals(TimeSpanObs, other.TimeSpanObs)) return false;
      if (!object.Equals(DistanceAngleObs, other.DistanceAngleObs)) return false;
      // After the payload checks, the case numbers are compared as well.
      if (DataCase != other.DataCase) return false;
      // Unknown fields count toward equality. Two messages with identical known fields, parsed
      // from bytes carrying different unrecognised fields, are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Hash that starts at 1 and XOR-combines each non-default part, so it agrees with Equals:
    /// DataSourceId 0 and inactive cases contribute nothing, just as they compare equal.
    /// </summary>
    public override int GetHashCode() {
      // An empty message hashes to 1: no branch fires, and XOR with None (0) leaves the value
      // unchanged.
      int hash = 1;
      // Example: DataSourceId 5 with no case and no unknown fields gives 1 ^ 5 = 4, then ^ 0 for
      // None leaves 4.
      if (DataSourceId != 0) hash ^= DataSourceId.GetHashCode();
      // At most one of these branches fires, because dataCase_ holds a single value. The active
      // payload's own hash is folded in.
      if (dataCase_ == DataOneofCase.Geographic2DObs) hash ^= Geographic2DObs.GetHashCode();
      if (dataCase_ == DataOneofCase.ElevationObs) hash ^= ElevationObs.GetHashCode();
      if (dataCase_ == DataOneofCase.HeadingObs) hash ^= HeadingObs.GetHashCode();
      if (dataCase_ == DataOneofCase.PitchRollObs) hash ^= PitchRollObs.GetHashCode();
      if (dataCase_ == DataOneofCase.VelocityHorizontalObs) hash ^= VelocityHorizontalObs.GetHashCode();
      if (dataCase_ == DataOneofCase.VelocityVerticalObs) hash ^= VelocityVerticalObs.GetHashCode();
      if (dataCase_ == DataOneofCase.SurgeSwayObs) hash ^= SurgeSwayObs.GetHashCode();
      if (dataCase_ == DataOneofCase.HeaveObs) hash ^= HeaveObs.GetHashCode();
      if (dataCase_ == DataOneofCase.ForceObs) hash ^= ForceObs.GetHashCode();
      if (dataCase_ == DataOneofCase.OnePpsObs) hash ^= OnePpsObs.GetHashCode();
      if (dataCase_ == DataOneofCase.DistanceObs) hash ^= DistanceObs.GetHashCode();
      if (dataCase_ == DataOneofCase.AngleObs) hash ^= AngleObs.GetHashCode();
      if (dataCase_ == DataOneofCase.PressureObs) hash ^= PressureObs.GetHashCode();
      if (dataCase_ == DataOneofCase.YawObs) hash ^= YawObs.GetHashCode();
      if (dataCase_ == DataOneofCase.TemperatureObs) hash ^= TemperatureObs.GetHashCode();
      if (dataCase_ == DataOneofCase.IntegerObs) hash ^= IntegerObs.GetHashCode();
      if (dataCase_ == DataOneofCase.DoubleObs) hash ^= DoubleObs.GetHashCode();
      if (dataCase_ == DataOneofCase.UsblObs) hash ^= UsblObs.GetHashCode();
      if (dataCase_ == DataOneofCase.TotalStationObs) hash ^= TotalStationObs.GetHashCode();
      if (dataCase_ == DataOneofCase.SpeedObs) hash ^= SpeedObs.GetHashCode();
      if (dataCase_ == DataOneofCase.ConductivityObs) hash ^= ConductivityObs.GetHashCode();
      if (dataCase_ == DataOneofCase.RelativePositionObs) hash ^= RelativePositionObs.GetHashCode();
      if (dataCase_ == DataOneofCase.TorqueObs) hash ^= TorqueObs.GetHashCode();
      if (dataCase_ == DataOneofCase.BooleanObs) hash ^= BooleanObs.GetHashCode();
      if (dataCase_ == DataOneofCase.LinearVelocityObs) hash ^= LinearVelocityObs.GetHashCode();
      if (dataCase_ == DataOneofCase.LinearAccelerationObs) hash ^= LinearAccelerationObs.GetHashCode();
      if (dataCase_ == DataOneofCase.AngularVelocityObs) hash ^= AngularVelocityObs.GetHashCode();
      if (dataCase_ == DataOneofCase.AngularAccelerationObs) hash ^= AngularAccelerationObs.GetHashCode();
      if (dataCase_ == DataOneofCase.LeverArmObs) hash ^= LeverArmObs.GetHashCode();
      if (dataCase_ == DataOneofCase.DensityObs) hash ^= DensityObs.GetHashCode();
      if (dataCase_ == DataOneofCase.StringObs) hash ^= StringObs.GetHashCode();
      if (dataCase_ == DataOneofCase.TimeSpanObs) hash ^= TimeSpanObs.GetHashCode();
      if (dataCase_ == DataOneofCase.DistanceAngleObs) hash ^= DistanceAngleObs.GetHashCode();
      // The case number is XORed in too; a HeadingObs case, for example, adds ^ 3 on top of its
      // payload hash.
      hash ^= (int) dataCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Renders the message as JSON through the protobuf diagnostic formatter. The output is meant
    /// for logging and debugging, not as a wire format.
    /// </summary>
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Public binary writer. WriteRawMessage routes back into InternalWriteTo below with a write
    /// context over the stream.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Emits the wire bytes. Each raw tag is the varint of (field number × 8) + wire type, with
    /// wire type 2 for length-delimited messages. Only one oneof branch can match, so at most one
    /// payload is written. The order is payload, then DataSourceId, then unknown fields.
    /// </summary>
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (dataCase_ == DataOneofCase.Geographic2DObs) {
        // Field 1 as a message: 1 × 8 + 2 = 10, which fits in one byte.
        output.WriteRawTag(10);
        output.WriteMessage(Geographic2DObs);
      }
      if (dataCase_ == DataOneofCase.ElevationObs) {
        output.WriteRawTag(18);
        output.WriteMessage(ElevationObs);
      }
      if (dataCase_ == DataOneofCase.HeadingObs) {
        output.WriteRawTag(26);
        output.WriteMessage(HeadingObs);
      }
      if (dataCase_ == DataOneofCase.PitchRollObs) {
        output.WriteRawTag(34);
        output.WriteMessage(PitchRollObs);
      }
      if (dataCase_ == DataOneofCase.VelocityHorizontalObs) {
        output.WriteRawTag(42);
        output.WriteMessage(VelocityHorizontalObs);
      }
      if (dataCase_ == DataOneofCase.VelocityVerticalObs) {
        output.WriteRawTag(50);
        output.WriteMessage(VelocityVerticalObs);
      }
      if (dataCase_ == DataOneofCase.SurgeSwayObs) {
        // Field 8 gives 8 × 8 + 2 = 66. Field 7 (tag 58) has no branch here.
        output.WriteRawTag(66);
        output.WriteMessage(SurgeSwayObs);
      }
      if (dataCase_ == DataOneofCase.HeaveObs) {
        output.WriteRawTag(74);
        output.WriteMessage(HeaveObs);
      }
      if (dataCase_ == DataOneofCase.ForceObs) {
        output.WriteRawTag(82);
        output.WriteMessage(ForceObs);
      }
      if (dataCase_ == DataOneofCase.OnePpsObs) {
        output.WriteRawTag(90);
        output.WriteMessage(OnePpsObs);
      }
      if (dataCase_ == DataOneofCase.DistanceObs) {
        output.WriteRawTag(98);
        output.WriteMessage(DistanceObs);
      }
      if (dataCase_ == DataOneofCase.AngleObs) {
        output.WriteRawTag(106);
        output.WriteMessage(AngleObs);
      }
      if (dataCase_ == DataOneofCase.PressureObs) {
        output.WriteRawTag(114);
        output.WriteMessage(PressureObs);
      }
      if (dataCase_ == DataOneofCase.YawObs) {
        // Field 15 is the last field with a one-byte tag: 15 × 8 + 2 = 122, still below 128.
        output.WriteRawTag(122);
        output.WriteMessage(YawObs);
      }
      if (dataCase_ == DataOneofCase.TemperatureObs) {
        // From field 16 the tag needs two varint bytes. 16 × 8 + 2 = 130, whose low seven bits are
        // 2, so the first byte is 2 | 128 = 130 with the continuation bit set, and the second is
        // 130 >> 7 = 1.
        output.WriteRawTag(130, 1);
        output.WriteMessage(TemperatureObs);
      }
      if (dataCase_ == DataOneofCase.IntegerObs) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(IntegerObs);
      }
      if (dataCase_ == DataOneofCase.DoubleObs) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(DoubleObs);
      }
      if (dataCase_ == DataOneofCase.UsblObs) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(UsblObs);
      }
      if (dataCase_ == DataOneofCase.TotalStationObs) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(TotalStationObs);
      }
      if (dataCase_ == DataOneofCase.SpeedObs) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(SpeedObs);
      }
      if (dataCase_ == DataOneofCase.ConductivityObs) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(ConductivityObs);
      }
      if (dataCase_ == DataOneofCase.RelativePositionObs) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(RelativePositionObs);
      }
      if (dataCase_ == DataOneofCase.TorqueObs) {
        output.WriteRawTag(194, 1);
        output.WriteMessage(TorqueObs);
      }
      if (dataCase_ == DataOneofCase.BooleanObs) {
        output.WriteRawTag(202, 1);
        output.WriteMessage(BooleanObs);
      }
      if (dataCase_ == DataOneofCase.LinearVelocityObs) {
        output.WriteRawTag(210, 1);
        output.WriteMessage(LinearVelocityObs);
      }
      if (dataCase_ == DataOneofCase.LinearAccelerationObs) {
        output.WriteRawTag(218, 1);
        output.WriteMessage(LinearAccelerationObs);
      }
      if (dataCase_ == DataOneofCase.AngularVelocityObs) {
        output.WriteRawTag(226, 1);
        output.WriteMessage(AngularVelocityObs);
      }
      if (dataCase_ == DataOneofCase.AngularAccelerationObs) {
        output.WriteRawTag(234, 1);
        output.WriteMessage(AngularAccelerationObs);
      }
      if (dataCase_ == DataOneofCase.LeverArmObs) {
        output.WriteRawTag(242, 1);
        output.WriteMessage(LeverArmObs);
      }
      if (dataCase_ == DataOneofCase.DensityObs) {
        output.WriteRawTag(250, 1);
        output.WriteMessage(DensityObs);
      }
      if (dataCase_ == DataOneofCase.StringObs) {
        // Field 32: 32 × 8 + 2 = 258. The low seven bits are 2, and adding the continuation bit
        // gives 130; 258 >> 7 = 2, hence (130, 2).
        output.WriteRawTag(130, 2);
        output.WriteMessage(StringObs);
      }
      if (dataCase_ == DataOneofCase.TimeSpanObs) {
        output.WriteRawTag(138, 2);
        output.WriteMessage(TimeSpanObs);
      }
      if (dataCase_ == DataOneofCase.DistanceAngleObs) {
        // Field 34: 34 × 8 + 2 = 274. 274 & 127 = 18, plus 128 gives 146, and 274 >> 7 = 2.
        output.WriteRawTag(146, 2);
        output.WriteMessage(DistanceAngleObs);
      }
      // Zero is skipped, following the proto3 rule that default scalars are not sent; a reader
      // then sees 0 anyway.
      if (DataSourceId != 0) {
        // Field 1000 as a varint (wire type 0) has tag 8000. 8000 & 127 = 64, 64 | 128 = 192, and
        // 8000 >> 7 = 62, giving the two bytes (192, 62). InternalMergeFrom matches the same tag
        // as case 8000.
        output.WriteRawTag(192, 62);
        output.WriteInt32(DataSourceId);
      }
      // Unrecognised fields captured during parsing are appended last, in their stored form.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Predicts the exact byte count InternalWriteTo will produce, so each branch here must mirror
    /// a branch there. The constant added is the tag length in bytes, and ComputeMessageSize adds
    /// the payload's length prefix plus its body.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (DataSourceId != 0) {
        // Two bytes for tag 8000, plus the varint length of the value. A value from 0 to 127 takes
        // 1 byte; DataSourceId 300 costs 2 + 2 = 4 bytes. A negative value is sign-extended to 10
        // bytes, giving 12.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(DataSourceId);
      }
      if (dataCase_ == DataOneofCase.Geographic2DObs) {
        // Fields 1 to 15 have one-byte tags, so the tag adds 1.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Geographic2DObs);
      }
      if (dataCase_ == DataOneofCase.ElevationObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ElevationObs);
      }
      if (dataCase_ == DataOneofCase.HeadingObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HeadingObs);
      }
      if (dataCase_ == DataOneofCase.PitchRollObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PitchRollObs);
      }
      if (dataCase_ == DataOneofCase.VelocityHorizontalObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(VelocityHorizontalObs);
      }
      if (dataCase_ == DataOneofCase.VelocityVerticalObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(VelocityVerticalObs);
      }
      if (dataCase_ == DataOneofCase.SurgeSwayObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SurgeSwayObs);
      }
      if (dataCase_ == DataOneofCase.HeaveObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HeaveObs);
      }
      if (dataCase_ == DataOneofCase.ForceObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ForceObs);
      }
      if (dataCase_ == DataOneofCase.OnePpsObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnePpsObs);
      }
      if (dataCase_ == DataOneofCase.DistanceObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DistanceObs);
      }
      if (dataCase_ == DataOneofCase.AngleObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AngleObs);
      }
      if (dataCase_ == DataOneofCase.PressureObs) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PressureObs);
      }
      if (dataCase_ == DataOneofCase.YawObs) {
        // Field 15 is the last case priced with a one-byte tag, matching the single-byte tag 122
        // in InternalWriteTo.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(YawObs);
      }
      if (dataCase_ == DataOneofCase.TemperatureObs) {
        // From field 16 onward the tag takes two bytes, matching the two-argument WriteRawTag
        // calls.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TemperatureObs);
      }
      if (dataCase_ == DataOneofCase.IntegerObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(IntegerObs);
      }
      if (dataCase_ == DataOneofCase.DoubleObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DoubleObs);
      }
      if (dataCase_ == DataOneofCase.UsblObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UsblObs);
      }
      if (dataCase_ == DataOneofCase.TotalStationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TotalStationObs);
      }
      if (dataCase_ == DataOneofCase.SpeedObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SpeedObs);
      }
      if (dataCase_ == DataOneofCase.ConductivityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ConductivityObs);
      }
      if (dataCase_ == DataOneofCase.RelativePositionObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RelativePositionObs);
      }
      if (dataCase_ == DataOneofCase.TorqueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TorqueObs);
      }
      if (dataCase_ == DataOneofCase.BooleanObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BooleanObs);
      }
      if (dataCase_ == DataOneofCase.LinearVelocityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LinearVelocityObs);
      }
      if (dataCase_ == DataOneofCase.LinearAccelerationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LinearAccelerationObs);
      }
      if (dataCase_ == DataOneofCase.AngularVelocityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngularVelocityObs);
      }
      if (dataCase_ == DataOneofCase.AngularAccelerationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngularAccelerationObs);
      }
      if (dataCase_ == DataOneofCase.LeverArmObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LeverArmObs);
      }
      if (dataCase_ == DataOneofCase.DensityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DensityObs);
      }
      if (dataCase_ == DataOneofCase.StringObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StringObs);
      }
      if (dataCase_ == DataOneofCase.TimeSpanObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TimeSpanObs);
      }
      if (dataCase_ == DataOneofCase.DistanceAngleObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DistanceAngleObs);
      }
      // Unknown fields report their own size, covering both their tags and their values.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges another message into this one with proto3 semantics. A non-zero DataSourceId
    /// overwrites, a set case in other is merged into this one, and unknown fields are combined.
    /// </summary>
    public void MergeFrom(ObservationDto other) {
      // A null argument leaves this message untouched.
      if (other == null) {
        return;
      }
      // A zero DataSourceId in other is treated as unset and leaves this value alone.
      if (other.DataSourceId != 0) {
        DataSourceId = other.DataSourceId;
      }
      // When other's case is None, nothing in the oneof changes here.
      switch (other.DataCase) {
        case DataOneofCase.Geographic2DObs:
          // The getter returns null both when this message has no case and when it holds a
          // different case. In either situation a new empty payload is assigned, which switches
          // dataCase_ and drops the previous payload. If the same case is already active, its
          // payload is kept and merged into.
          if (Geographic2DObs == null) {
            Geographic2DObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Geographic2D();
          }
          // The payload type's own MergeFrom then combines other's payload into the local one.
          // Other's payload object itself is not stored here.
          Geographic2DObs.MergeFrom(other.Geographic2DObs);
          break;
        case DataOneofCase.ElevationObs:
          if (ElevationObs == null) {
            ElevationObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Elevation();
          }
          ElevationObs.MergeFrom(other.ElevationObs);
          break;
        case DataOneofCase.HeadingObs:
          if (HeadingObs == null) {
            HeadingObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Heading();
          }
          HeadingObs.MergeFrom(other.HeadingObs);
          break;
        case DataOneofCase.PitchRollObs:
          if (PitchRollObs == null) {
            PitchRollObs = new global::ElleVo.NavViewCore.Protobuf.Observations.PitchRoll();
          }
          PitchRollObs.MergeFrom(other.PitchRollObs);
          break;
        case DataOneofCase.VelocityHorizontalObs:
          if (VelocityHorizontalObs == null) {
            VelocityHorizontalObs = new global::ElleVo.NavViewCore.Protobuf.Observations.VelocityHorizontal();
          }
          VelocityHorizontalObs.MergeFrom(other.VelocityHorizontalObs);
          break;
        case DataOneofCase.VelocityVerticalObs:
          if (VelocityVerticalObs == null) {
            VelocityVerticalObs = new global::ElleVo.NavViewCore.Protobuf.Observations.VelocityVertical();
          }
          VelocityVerticalObs.MergeFrom(other.VelocityVerticalObs);
          break;
        case DataOneofCase.SurgeSwayObs:
          if (SurgeSwayObs == null) {
            SurgeSwayObs = new global::ElleVo.NavViewCore.Protobuf.Observations.SurgeSway();
          }
          SurgeSwayObs.MergeFrom(other.SurgeSwayObs);
          break;
        case DataOneofCase.HeaveObs:
          if (HeaveObs == null) {
            HeaveObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Heave();
          }
          HeaveObs.MergeFrom(other.HeaveObs);
          break;
        case DataOneofCase.ForceObs:
          if (ForceObs == null) {
            ForceObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Force();
          }
          ForceObs.MergeFrom(other.ForceObs);
          break;
        case DataOneofCase.OnePpsObs:
          if (OnePpsObs == null) {
            OnePpsObs = new global::ElleVo.NavViewCore.Protobuf.Observations.OnePps();
          }
          OnePpsObs.MergeFrom(other.OnePpsObs);
          break;
        case DataOneofCase.DistanceObs:
          if (DistanceObs == null) {
            DistanceObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Distance();
          }
          DistanceObs.MergeFrom(other.DistanceObs);
          break;
        case DataOneofCase.AngleObs:
          if (AngleObs == null) {
            AngleObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Angle();
          }
          AngleObs.MergeFrom(other.AngleObs);
          break;
        case DataOneofCase.PressureObs:
          if (PressureObs == null) {
            PressureObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Pressure();
          }
          PressureObs.MergeFrom(other.PressureObs);
          break;
        case DataOneofCase.YawObs:
          if (YawObs == null) {
            YawObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Yaw();
          }
          YawObs.MergeFrom(other.YawObs);
          break;
        case DataOneofCase.TemperatureObs:
          if (TemperatureObs == null) {
            TemperatureObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Temperature();
          }
          TemperatureObs.MergeFrom(other.TemperatureObs);
          break;
        case DataOneofCase.IntegerObs:
          if (IntegerObs == null) {
            IntegerObs = new global::ElleVo.NavViewCore.Protobuf.Observations.IntegerValue();
          }
          IntegerObs.MergeFrom(other.IntegerObs);
          break;
        case DataOneofCase.DoubleObs:
          if (DoubleObs == null) {
            DoubleObs = new global::ElleVo.NavViewCore.Protobuf.Observations.DoubleValue();
          }
          DoubleObs.MergeFrom(other.DoubleObs);
          break;
        case DataOneofCase.UsblObs:
          if (UsblObs == null) {
            UsblObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Usbl();
          }
          UsblObs.MergeFrom(other.UsblObs);
          break;
        case DataOneofCase.TotalStationObs:
          if (TotalStationObs == null) {
            TotalStationObs = new global::ElleVo.NavViewCore.Protobuf.Observations.TotalStation();
          }
          TotalStationObs.MergeFrom(other.TotalStationObs);
          break;
        case DataOneofCase.SpeedObs:
          if (SpeedObs == null) {
            SpeedObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Speed();
          }
          SpeedObs.MergeFrom(other.SpeedObs);
          break;
        case DataOneofCase.ConductivityObs:
          if (ConductivityObs == null) {
            ConductivityObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Conductivity();
          }
          ConductivityObs.MergeFrom(other.ConductivityObs);
          break;
        case DataOneofCase.RelativePositionObs:
          if (RelativePositionObs == null) {
            RelativePositionObs = new global::ElleVo.NavViewCore.Protobuf.Observations.RelativePosition();
          }
          RelativePositionObs.MergeFrom(other.RelativePositionObs);
          break;
        case DataOneofCase.TorqueObs:
          if (TorqueObs == null) {
            TorqueObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Torque();
          }
          TorqueObs.MergeFrom(other.TorqueObs);
          break;
        case DataOneofCase.BooleanObs:
          if (BooleanObs == null) {
            BooleanObs = new global::ElleVo.NavViewCore.Protobuf.Observations.BooleanValue();
          }
          BooleanObs.MergeFrom(other.BooleanObs);
          break;
        case DataOneofCase.LinearVelocityObs:
          if (LinearVelocityObs == null) {
            LinearVelocityObs = new global::ElleVo.NavViewCore.Protobuf.Observations.LinearVelocity();
          }
          LinearVelocityObs.MergeFrom(other.LinearVelocityObs);
          break;
        case DataOneofCase.LinearAccelerationObs:
          if (LinearAccelerationObs == null) {
            LinearAccelerationObs = new global::ElleVo.NavViewCore.Protobuf.Observations.LinearAcceleration();
          }
          LinearAccelerationObs.MergeFrom(other.LinearAccelerationObs);
          break;
        case DataOneofCase.AngularVelocityObs:
          if (AngularVelocityObs == null) {
            AngularVelocityObs = new global::ElleVo.NavViewCore.Protobuf.Observations.AngularVelocity();
          }
          AngularVelocityObs.MergeFrom(other.AngularVelocityObs);
          break;
        case DataOneofCase.AngularAccelerationObs:
          if (AngularAccelerationObs == null) {
            AngularAccelerationObs = new global::ElleVo.NavViewCore.Protobuf.Observations.AngularAcceleration();
          }
          AngularAccelerationObs.MergeFrom(other.AngularAccelerationObs);
          break;
        case DataOneofCase.LeverArmObs:
          if (LeverArmObs == null) {
            LeverArmObs = new global::ElleVo.NavViewCore.Protobuf.Observations.LeverArm();
          }
          LeverArmObs.MergeFrom(other.LeverArmObs);
          break;
        case DataOneofCase.DensityObs:
          if (DensityObs == null) {
            DensityObs = new global::ElleVo.NavViewCore.Protobuf.Observations.Density();
          }
          DensityObs.MergeFrom(other.DensityObs);
          break;
        case DataOneofCase.StringObs:
          if (StringObs == null) {
            StringObs = new global::ElleVo.NavViewCore.Protobuf.Observations.StringValue();
          }
          StringObs.MergeFrom(other.StringObs);
          break;
        case DataOneofCase.TimeSpanObs:
          if (TimeSpanObs == null) {
            TimeSpanObs = new global::ElleVo.NavViewCore.Protobuf.Observations.TimeSpanValue();
          }
          TimeSpanObs.MergeFrom(other.TimeSpanObs);
          break;
        case DataOneofCase.DistanceAngleObs:
          if (DistanceAngleObs == null) {
            DistanceAngleObs = new global::ElleVo.NavViewCore.Protobuf.Observations.DistanceAngle();
          }
          DistanceAngleObs.MergeFrom(other.DistanceAngleObs);
          break;
      }
      // Unknown fields from both messages are combined, and the result replaces this message's
      // set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Parses from a coded stream; ReadRawMessage hands a parse context to InternalMergeFrom below.
    /// Fields already set stay unless the input overwrites them, so parsing into a non-empty
    /// instance merges with it.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Decoding loop that dispatches each tag to its field. Reading a tag, its value and the next
    /// tag must happen in that order, since each read advances the context.
    /// </summary>
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length-limited message, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any tag without a case, including field 7 and known field numbers sent with an
          // unexpected wire type, is kept in _unknownFields instead of being dropped or rejected.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 10 is field 1 as a length-delimited message, the same tag InternalWriteTo writes.
          case 10: {
            // A new payload is built for each occurrence of the tag.
            global::ElleVo.NavViewCore.Protobuf.Observations.Geographic2D subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Geographic2D();
            // If this case is already active, its current contents are merged into the builder
            // first, so repeated occurrences of the same message field combine rather than replace
            // each other, as protobuf requires.
            if (dataCase_ == DataOneofCase.Geographic2DObs) {
              subBuilder.MergeFrom(Geographic2DObs);
            }
            // ReadMessage reads the length prefix, then parses that many bytes into the builder.
            input.ReadMessage(subBuilder);
            // Assigning through the property sets dataCase_. If another case was active it is
            // replaced, so when several different cases appear in the input, the last one wins.
            Geographic2DObs = subBuilder;
            break;
          }
          case 18: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Elevation subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Elevation();
            if (dataCase_ == DataOneofCase.ElevationObs) {
              subBuilder.MergeFrom(ElevationObs);
            }
            input.ReadMessage(subBuilder);
            ElevationObs = subBuilder;
            break;
          }
          case 26: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Heading subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Heading();
            if (dataCase_ == DataOneofCase.HeadingObs) {
              subBuilder.MergeFrom(HeadingObs);
            }
            input.ReadMessage(subBuilder);
            HeadingObs = subBuilder;
            break;
          }
          case 34: {
            global::ElleVo.NavViewCore.Protobuf.Observations.PitchRoll subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.PitchRoll();
            if (dataCase_ == DataOneofCase.PitchRollObs) {
              subBuilder.MergeFrom(PitchRollObs);
            }
            input.ReadMessage(subBuilder);
            PitchRollObs = subBuilder;
            break;
          }
          case 42: {
            global::ElleVo.NavViewCore.Protobuf.Observations.VelocityHorizontal subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.VelocityHorizontal();
            if (dataCase_ == DataOneofCase.VelocityHorizontalObs) {
              subBuilder.MergeFrom(VelocityHorizontalObs);
            }
            input.ReadMessage(subBuilder);
            VelocityHorizontalObs = subBuilder;
            break;
          }
          case 50: {
            global::ElleVo.NavViewCore.Protobuf.Observations.VelocityVertical subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.VelocityVertical();
            if (dataCase_ == DataOneofCase.VelocityVerticalObs) {
              subBuilder.MergeFrom(VelocityVerticalObs);
            }
            input.ReadMessage(subBuilder);
            VelocityVerticalObs = subBuilder;
            break;
          }
          // Tag 66 is field 8. There is no case 58, so field 7 goes to the default branch.
          case 66: {
            global::ElleVo.NavViewCore.Protobuf.Observations.SurgeSway subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.SurgeSway();
            if (dataCase_ == DataOneofCase.SurgeSwayObs) {
              subBuilder.MergeFrom(SurgeSwayObs);
            }
            input.ReadMessage(subBuilder);
            SurgeSwayObs = subBuilder;
            break;
          }
          case 74: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Heave subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Heave();
            if (dataCase_ == DataOneofCase.HeaveObs) {
              subBuilder.MergeFrom(HeaveObs);
            }
            input.ReadMessage(subBuilder);
            HeaveObs = subBuilder;
            break;
          }
          case 82: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Force subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Force();
            if (dataCase_ == DataOneofCase.ForceObs) {
              subBuilder.MergeFrom(ForceObs);
            }
            input.ReadMessage(subBuilder);
            ForceObs = subBuilder;
            break;
          }
          case 90: {
            global::ElleVo.NavViewCore.Protobuf.Observations.OnePps subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.OnePps();
            if (dataCase_ == DataOneofCase.OnePpsObs) {
              subBuilder.MergeFrom(OnePpsObs);
            }
            input.ReadMessage(subBuilder);
            OnePpsObs = subBuilder;
            break;
          }
          case 98: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Distance subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Distance();
            if (dataCase_ == DataOneofCase.DistanceObs) {
              subBuilder.MergeFrom(DistanceObs);
            }
            input.ReadMessage(subBuilder);
            DistanceObs = subBuilder;
            break;
          }
          case 106: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Angle subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Angle();
            if (dataCase_ == DataOneofCase.AngleObs) {
              subBuilder.MergeFrom(AngleObs);
            }
            input.ReadMessage(subBuilder);
            AngleObs = subBuilder;
            break;
          }
          case 114: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Pressure subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Pressure();
            if (dataCase_ == DataOneofCase.PressureObs) {
              subBuilder.MergeFrom(PressureObs);
            }
            input.ReadMessage(subBuilder);
            PressureObs = subBuilder;
            break;
          }
          // Tag 122 is field 15, the highest field number whose tag fits in one byte.
          case 122: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Yaw subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Yaw();
            if (dataCase_ == DataOneofCase.YawObs) {
              subBuilder.MergeFrom(YawObs);
            }
            input.ReadMessage(subBuilder);
            YawObs = subBuilder;
            break;
          }
          // From here on, tags exceed 127. The switch compares the decoded tag value (130 for
          // field 16), not the two raw bytes written by InternalWriteTo.
          case 130: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Temperature subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Temperature();
            if (dataCase_ == DataOneofCase.TemperatureObs) {
              subBuilder.MergeFrom(TemperatureObs);
            }
            input.ReadMessage(subBuilder);
            TemperatureObs = subBuilder;
            break;
          }
          case 138: {
            global::ElleVo.NavViewCore.Protobuf.Observations.IntegerValue subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.IntegerValue();
            if (dataCase_ == DataOneofCase.IntegerObs) {
              subBuilder.MergeFrom(IntegerObs);
            }
            input.ReadMessage(subBuilder);
            IntegerObs = subBuilder;
            break;
          }
          case 146: {
            global::ElleVo.NavViewCore.Protobuf.Observations.DoubleValue subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.DoubleValue();
            if (dataCase_ == DataOneofCase.DoubleObs) {
              subBuilder.MergeFrom(DoubleObs);
            }
            input.ReadMessage(subBuilder);
            DoubleObs = subBuilder;
            break;
          }
          case 154: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Usbl subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Usbl();
            if (dataCase_ == DataOneofCase.UsblObs) {
              subBuilder.MergeFrom(UsblObs);
            }
            input.ReadMessage(subBuilder);
            UsblObs = subBuilder;
            break;
          }
          case 162: {
            global::ElleVo.NavViewCore.Protobuf.Observations.TotalStation subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.TotalStation();
            if (dataCase_ == DataOneofCase.TotalStationObs) {
              subBuilder.MergeFrom(TotalStationObs);
            }
            input.ReadMessage(subBuilder);
            TotalStationObs = subBuilder;
            break;
          }
          case 170: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Speed subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Speed();
            if (dataCase_ == DataOneofCase.SpeedObs) {
              subBuilder.MergeFrom(SpeedObs);
            }
            input.ReadMessage(subBuilder);
            SpeedObs = subBuilder;
            break;
          }
          case 178: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Conductivity subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Conductivity();
            if (dataCase_ == DataOneofCase.ConductivityObs) {
              subBuilder.MergeFrom(ConductivityObs);
            }
            input.ReadMessage(subBuilder);
            ConductivityObs = subBuilder;
            break;
          }
          case 186: {
            global::ElleVo.NavViewCore.Protobuf.Observations.RelativePosition subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.RelativePosition();
            if (dataCase_ == DataOneofCase.RelativePositionObs) {
              subBuilder.MergeFrom(RelativePositionObs);
            }
            input.ReadMessage(subBuilder);
            RelativePositionObs = subBuilder;
            break;
          }
          case 194: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Torque subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Torque();
            if (dataCase_ == DataOneofCase.TorqueObs) {
              subBuilder.MergeFrom(TorqueObs);
            }
            input.ReadMessage(subBuilder);
            TorqueObs = subBuilder;
            break;
          }
          case 202: {
            global::ElleVo.NavViewCore.Protobuf.Observations.BooleanValue subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.BooleanValue();
            if (dataCase_ == DataOneofCase.BooleanObs) {
              subBuilder.MergeFrom(BooleanObs);
            }
            input.ReadMessage(subBuilder);
            BooleanObs = subBuilder;
            break;
          }
          case 210: {
            global::ElleVo.NavViewCore.Protobuf.Observations.LinearVelocity subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.LinearVelocity();
            if (dataCase_ == DataOneofCase.LinearVelocityObs) {
              subBuilder.MergeFrom(LinearVelocityObs);
            }
            input.ReadMessage(subBuilder);
            LinearVelocityObs = subBuilder;
            break;
          }
          case 218: {
            global::ElleVo.NavViewCore.Protobuf.Observations.LinearAcceleration subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.LinearAcceleration();
            if (dataCase_ == DataOneofCase.LinearAccelerationObs) {
              subBuilder.MergeFrom(LinearAccelerationObs);
            }
            input.ReadMessage(subBuilder);
            LinearAccelerationObs = subBuilder;
            break;
          }
          case 226: {
            global::ElleVo.NavViewCore.Protobuf.Observations.AngularVelocity subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.AngularVelocity();
            if (dataCase_ == DataOneofCase.AngularVelocityObs) {
              subBuilder.MergeFrom(AngularVelocityObs);
            }
            input.ReadMessage(subBuilder);
            AngularVelocityObs = subBuilder;
            break;
          }
          case 234: {
            global::ElleVo.NavViewCore.Protobuf.Observations.AngularAcceleration subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.AngularAcceleration();
            if (dataCase_ == DataOneofCase.AngularAccelerationObs) {
              subBuilder.MergeFrom(AngularAccelerationObs);
            }
            input.ReadMessage(subBuilder);
            AngularAccelerationObs = subBuilder;
            break;
          }
          case 242: {
            global::ElleVo.NavViewCore.Protobuf.Observations.LeverArm subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.LeverArm();
            if (dataCase_ == DataOneofCase.LeverArmObs) {
              subBuilder.MergeFrom(LeverArmObs);
            }
            input.ReadMessage(subBuilder);
            LeverArmObs = subBuilder;
            break;
          }
          case 250: {
            global::ElleVo.NavViewCore.Protobuf.Observations.Density subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.Density();
            if (dataCase_ == DataOneofCase.DensityObs) {
              subBuilder.MergeFrom(DensityObs);
            }
            input.ReadMessage(subBuilder);
            DensityObs = subBuilder;
            break;
          }
          // Field 32: 32 × 8 + 2 = 258.
          case 258: {
            global::ElleVo.NavViewCore.Protobuf.Observations.StringValue subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.StringValue();
            if (dataCase_ == DataOneofCase.StringObs) {
              subBuilder.MergeFrom(StringObs);
            }
            input.ReadMessage(subBuilder);
            StringObs = subBuilder;
            break;
          }
          case 266: {
            global::ElleVo.NavViewCore.Protobuf.Observations.TimeSpanValue subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.TimeSpanValue();
            if (dataCase_ == DataOneofCase.TimeSpanObs) {
              subBuilder.MergeFrom(TimeSpanObs);
            }
            input.ReadMessage(subBuilder);
            TimeSpanObs = subBuilder;
            break;
          }
          // Field 34: 34 × 8 + 2 = 274, the last oneof case.
          case 274: {
            global::ElleVo.NavViewCore.Protobuf.Observations.DistanceAngle subBuilder = new global::ElleVo.NavViewCore.Protobuf.Observations.DistanceAngle();
            if (dataCase_ == DataOneofCase.DistanceAngleObs) {
              subBuilder.MergeFrom(DistanceAngleObs);
            }
            input.ReadMessage(subBuilder);
            DistanceAngleObs = subBuilder;
            break;
          }
          // Field 1000 as a varint: 1000 × 8 + 0 = 8000, the value written as bytes (192, 62).
          case 8000: {
            // ReadInt32 decodes the varint, so a value written as a ten-byte negative varint comes
            // back as the same negative int. Each occurrence overwrites the previous one, so the
            // last DataSourceId in the input wins.
            DataSourceId = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  #endregion

}
