/*
 * Holds one observation record as a Protocol Buffers message: a Timestamp, a data-source string,
 * an optional source-path string, and a oneof that carries at most one of many observation payload
 * messages. The oneof lives in two shared fields: observation_ holds the payload object and
 * observationCase_ records which kind it is. Every typed accessor, Equals, GetHashCode, the copy
 * constructor, both MergeFrom paths, CalculateSize and the wire writer branch on observationCase_.
 * Writing runs WriteTo into InternalWriteTo, and parsing runs MergeFrom(CodedInputStream) into
 * InternalMergeFrom. Tags follow the protobuf rule tag = field number × 8 + wire type, so a
 * changed field number must be updated in the constant, the enum, the writer, the reader and the
 * size code together.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using static ElleVo.NavViewCore.Grpc.ObservationsReflection;
namespace ElleVo.NavViewCore.Grpc {

  /// <summary>
  /// General basic wrapper for any observation
  /// </summary>
  public sealed class ObservationData : pb::IMessage<ObservationData>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory builds an empty ObservationData; parsed bytes are merged into
    /// that fresh instance, so Parser.ParseFrom always starts from default fields and an empty
    /// oneof.
    /// </summary>
    private static readonly pb::MessageParser<ObservationData> _parser = new pb::MessageParser<ObservationData>(() => new ObservationData());
    /// <summary>
    /// Keeps fields read with tags this class does not recognise, so they are written back out
    /// unchanged. It stays null until the first such field arrives, which is why writing, sizing,
    /// hashing and merging all test it for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ObservationData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's descriptor by position 40 in the message types of the
      // ObservationsReflection file descriptor. The index must match this message's place in that
      // list, or reflection and JSON formatting would describe a different message.
      get { return global::ElleVo.NavViewCore.Grpc.ObservationsReflection.Descriptor.MessageTypes[40]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit IMessage member, so code holding only an IMessage reaches the same static
      // descriptor as the typed Descriptor property.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ObservationData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ObservationData(ObservationData other) : this() {
      // Deep copy of the timestamp: cloning keeps later edits to either message's Timestamp from
      // showing in the other, and a null (absent) timestamp stays null.
      timestamp_ = other.timestamp_ != null ? other.timestamp_.Clone() : null;
      // .NET strings are immutable, so sharing the reference is an adequate copy; dataSource_ is
      // never null because its setter and initializer forbid it.
      dataSource_ = other.dataSource_;
      // Copied as is, including null, so an absent source path stays absent and an empty one stays
      // present but empty.
      sourcePath_ = other.sourcePath_;
      // Only the active oneof case is cloned. Assigning through the typed setter also sets
      // observationCase_, so the copy reports the same ObservationCase; when other is at None no
      // branch runs and the copy keeps its default None.
      switch (other.ObservationCase) {
        case ObservationOneofCase.Geographic2DObs:
          Geographic2DObs = other.Geographic2DObs.Clone();
          break;
        case ObservationOneofCase.ElevationObs:
          ElevationObs = other.ElevationObs.Clone();
          break;
        case ObservationOneofCase.HeadingObs:
          HeadingObs = other.HeadingObs.Clone();
          break;
        case ObservationOneofCase.PitchRollObs:
          PitchRollObs = other.PitchRollObs.Clone();
          break;
        case ObservationOneofCase.VelocityHorizontalObs:
          VelocityHorizontalObs = other.VelocityHorizontalObs.Clone();
          break;
        case ObservationOneofCase.VelocityVerticalObs:
          VelocityVerticalObs = other.VelocityVerticalObs.Clone();
          break;
        case ObservationOneofCase.SurgeSwayObs:
          SurgeSwayObs = other.SurgeSwayObs.Clone();
          break;
        case ObservationOneofCase.HeaveObs:
          HeaveObs = other.HeaveObs.Clone();
          break;
        case ObservationOneofCase.ForceObs:
          ForceObs = other.ForceObs.Clone();
          break;
        case ObservationOneofCase.OnePpsObs:
          OnePpsObs = other.OnePpsObs.Clone();
          break;
        case ObservationOneofCase.DistanceObs:
          DistanceObs = other.DistanceObs.Clone();
          break;
        case ObservationOneofCase.AngleObs:
          AngleObs = other.AngleObs.Clone();
          break;
        case ObservationOneofCase.PressureObs:
          PressureObs = other.PressureObs.Clone();
          break;
        case ObservationOneofCase.YawObs:
          YawObs = other.YawObs.Clone();
          break;
        case ObservationOneofCase.TemperatureObs:
          TemperatureObs = other.TemperatureObs.Clone();
          break;
        case ObservationOneofCase.IntegerValueObs:
          IntegerValueObs = other.IntegerValueObs.Clone();
          break;
        case ObservationOneofCase.DoubleValueObs:
          DoubleValueObs = other.DoubleValueObs.Clone();
          break;
        case ObservationOneofCase.UsblObs:
          UsblObs = other.UsblObs.Clone();
          break;
        case ObservationOneofCase.TotalStationObs:
          TotalStationObs = other.TotalStationObs.Clone();
          break;
        case ObservationOneofCase.SpeedObs:
          SpeedObs = other.SpeedObs.Clone();
          break;
        case ObservationOneofCase.ConductivityObs:
          ConductivityObs = other.ConductivityObs.Clone();
          break;
        case ObservationOneofCase.RelativePositionObs:
          RelativePositionObs = other.RelativePositionObs.Clone();
          break;
        case ObservationOneofCase.TorqueObs:
          TorqueObs = other.TorqueObs.Clone();
          break;
        case ObservationOneofCase.BooleanValueObs:
          BooleanValueObs = other.BooleanValueObs.Clone();
          break;
        case ObservationOneofCase.LinearVelocityObs:
          LinearVelocityObs = other.LinearVelocityObs.Clone();
          break;
        case ObservationOneofCase.LinearAccelerationObs:
          LinearAccelerationObs = other.LinearAccelerationObs.Clone();
          break;
        case ObservationOneofCase.AngularVelocityObs:
          AngularVelocityObs = other.AngularVelocityObs.Clone();
          break;
        case ObservationOneofCase.AngularAccelerationObs:
          AngularAccelerationObs = other.AngularAccelerationObs.Clone();
          break;
        case ObservationOneofCase.LeverArmObs:
          LeverArmObs = other.LeverArmObs.Clone();
          break;
        case ObservationOneofCase.DensityObs:
          DensityObs = other.DensityObs.Clone();
          break;
        case ObservationOneofCase.StringValueObs:
          StringValueObs = other.StringValueObs.Clone();
          break;
        case ObservationOneofCase.TimeSpanValueObs:
          TimeSpanValueObs = other.TimeSpanValueObs.Clone();
          break;
        case ObservationOneofCase.DistanceAngleObs:
          DistanceAngleObs = other.DistanceAngleObs.Clone();
          break;
        case ObservationOneofCase.DateTimeValueObs:
          DateTimeValueObs = other.DateTimeValueObs.Clone();
          break;
        case ObservationOneofCase.VisualPositionObs:
          VisualPositionObs = other.VisualPositionObs.Clone();
          break;
        case ObservationOneofCase.MultibeamObs:
          MultibeamObs = other.MultibeamObs.Clone();
          break;
      }

      // Unknown fields are cloned as well, so the copy serializes to the same bytes as the source,
      // including fields this class cannot interpret.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ObservationData Clone() {
      // Returns a deep copy built by the copy constructor; changing the clone, including its
      // timestamp or oneof payload, leaves this instance unchanged.
      return new ObservationData(this);
    }

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 1;
    /// <summary>
    /// Null means the timestamp is absent. It is then skipped by InternalWriteTo, CalculateSize and
    /// GetHashCode, and Equals treats two absent timestamps as equal.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp timestamp_;
    /// <summary>
    /// Timestamp associated with the observation (see google/protobuf/timestamp.proto)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Timestamp {
      get { return timestamp_; }
      set {
        // No null check, unlike DataSource: assigning null is how the timestamp is cleared. The
        // object is stored by reference, so later changes to the assigned Timestamp show through
        // this message.
        timestamp_ = value;
      }
    }

    /// <summary>Field number for the "data_source" field.</summary>
    public const int DataSourceFieldNumber = 2;
    /// <summary>
    /// Starts as the empty string rather than null; an empty value counts as unset, so it is
    /// neither written nor hashed, and MergeFrom(ObservationData) does not copy it over a non-empty
    /// value.
    /// </summary>
    private string dataSource_ = "";
    /// <summary>
    /// data_source identifier
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string DataSource {
      get { return dataSource_; }
      set {
        // ProtoPreconditions.CheckNotNull throws ArgumentNullException on null; assign the empty
        // string to clear the field instead.
        dataSource_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "geographic2d_obs" field.</summary>
    public const int Geographic2DObsFieldNumber = 101;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.Geographic2DObs Geographic2DObs {
      // The payload is returned only while observationCase_ is Geographic2DObs and is null
      // otherwise, so reading it never throws when another case is set. Field 101,
      // length-delimited, gives wire tag 101 × 8 + 2 = 810.
      get { return observationCase_ == ObservationOneofCase.Geographic2DObs ? (global::ElleVo.NavViewCore.Grpc.Geographic2DObs) observation_ : null; }
      set {
        observation_ = value;
        // Setting any payload replaces whatever oneof payload was held before. Setting null resets
        // the case to None even when a different case was active: Geographic2DObs = null while
        // HeadingObs is held drops the HeadingObs.
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.Geographic2DObs;
      }
    }

    /// <summary>Field number for the "elevation_obs" field.</summary>
    public const int ElevationObsFieldNumber = 102;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.ElevationObs ElevationObs {
      // Active only for case ElevationObs; field 102 gives tag 102 × 8 + 2 = 818.
      get { return observationCase_ == ObservationOneofCase.ElevationObs ? (global::ElleVo.NavViewCore.Grpc.ElevationObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.ElevationObs;
      }
    }

    /// <summary>Field number for the "heading_obs" field.</summary>
    public const int HeadingObsFieldNumber = 103;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.HeadingObs HeadingObs {
      // Active only for case HeadingObs; field 103 gives tag 826.
      get { return observationCase_ == ObservationOneofCase.HeadingObs ? (global::ElleVo.NavViewCore.Grpc.HeadingObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.HeadingObs;
      }
    }

    /// <summary>Field number for the "pitch_roll_obs" field.</summary>
    public const int PitchRollObsFieldNumber = 104;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.PitchRollObs PitchRollObs {
      // Active only for case PitchRollObs; field 104 gives tag 834.
      get { return observationCase_ == ObservationOneofCase.PitchRollObs ? (global::ElleVo.NavViewCore.Grpc.PitchRollObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.PitchRollObs;
      }
    }

    /// <summary>Field number for the "velocity_horizontal_obs" field.</summary>
    public const int VelocityHorizontalObsFieldNumber = 105;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.VelocityHorizontalObs VelocityHorizontalObs {
      // Active only for case VelocityHorizontalObs; field 105 gives tag 842.
      get { return observationCase_ == ObservationOneofCase.VelocityHorizontalObs ? (global::ElleVo.NavViewCore.Grpc.VelocityHorizontalObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.VelocityHorizontalObs;
      }
    }

    /// <summary>Field number for the "velocity_vertical_obs" field.</summary>
    public const int VelocityVerticalObsFieldNumber = 106;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.VelocityVerticalObs VelocityVerticalObs {
      // Active only for case VelocityVerticalObs; field 106 gives tag 850.
      get { return observationCase_ == ObservationOneofCase.VelocityVerticalObs ? (global::ElleVo.NavViewCore.Grpc.VelocityVerticalObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.VelocityVerticalObs;
      }
    }

    /// <summary>Field number for the "surge_sway_obs" field.</summary>
    public const int SurgeSwayObsFieldNumber = 108;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.SurgeSwayObs SurgeSwayObs {
      // Active only for case SurgeSwayObs; field 108 gives tag 108 × 8 + 2 = 866.
      get { return observationCase_ == ObservationOneofCase.SurgeSwayObs ? (global::ElleVo.NavViewCore.Grpc.SurgeSwayObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.SurgeSwayObs;
      }
    }

    /// <summary>Field number for the "heave_obs" field.</summary>
    public const int HeaveObsFieldNumber = 109;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.HeaveObs HeaveObs {
      // Active only for case HeaveObs; field 109 gives tag 874.
      get { return observationCase_ == ObservationOneofCase.HeaveObs ? (global::ElleVo.NavViewCore.Grpc.HeaveObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.HeaveObs;
      }
    }

    /// <summary>Field number for the "force_obs" field.</summary>
    public const int ForceObsFieldNumber = 1010;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.ForceObs ForceObs {
      // Active only for case ForceObs; field 1010 gives tag 1010 × 8 + 2 = 8082, which still fits
      // in a two-byte varint.
      get { return observationCase_ == ObservationOneofCase.ForceObs ? (global::ElleVo.NavViewCore.Grpc.ForceObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.ForceObs;
      }
    }

    /// <summary>Field number for the "one_pps_obs" field.</summary>
    public const int OnePpsObsFieldNumber = 1011;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.OnePpsObs OnePpsObs {
      // Active only for case OnePpsObs; field 1011 gives tag 8090.
      get { return observationCase_ == ObservationOneofCase.OnePpsObs ? (global::ElleVo.NavViewCore.Grpc.OnePpsObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.OnePpsObs;
      }
    }

    /// <summary>Field number for the "distance_obs" field.</summary>
    public const int DistanceObsFieldNumber = 1012;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.DistanceObs DistanceObs {
      // Active only for case DistanceObs; field 1012 gives tag 8098.
      get { return observationCase_ == ObservationOneofCase.DistanceObs ? (global::ElleVo.NavViewCore.Grpc.DistanceObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.DistanceObs;
      }
    }

    /// <summary>Field number for the "angle_obs" field.</summary>
    public const int AngleObsFieldNumber = 1013;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.AngleObs AngleObs {
      // Active only for case AngleObs; field 1013 gives tag 8106.
      get { return observationCase_ == ObservationOneofCase.AngleObs ? (global::ElleVo.NavViewCore.Grpc.AngleObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.AngleObs;
      }
    }

    /// <summary>Field number for the "pressure_obs" field.</summary>
    public const int PressureObsFieldNumber = 1014;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.PressureObs PressureObs {
      // Active only for case PressureObs; field 1014 gives tag 8114.
      get { return observationCase_ == ObservationOneofCase.PressureObs ? (global::ElleVo.NavViewCore.Grpc.PressureObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.PressureObs;
      }
    }

    /// <summary>Field number for the "yaw_obs" field.</summary>
    public const int YawObsFieldNumber = 1015;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.YawObs YawObs {
      // Active only for case YawObs; field 1015 gives tag 8122.
      get { return observationCase_ == ObservationOneofCase.YawObs ? (global::ElleVo.NavViewCore.Grpc.YawObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.YawObs;
      }
    }

    /// <summary>Field number for the "temperature_obs" field.</summary>
    public const int TemperatureObsFieldNumber = 1016;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.TemperatureObs TemperatureObs {
      // Active only for case TemperatureObs; field 1016 gives tag 8130.
      get { return observationCase_ == ObservationOneofCase.TemperatureObs ? (global::ElleVo.NavViewCore.Grpc.TemperatureObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.TemperatureObs;
      }
    }

    /// <summary>Field number for the "integer_value_obs" field.</summary>
    public const int IntegerValueObsFieldNumber = 1017;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.IntegerValueObs IntegerValueObs {
      // Active only for case IntegerValueObs; field 1017 gives tag 8138.
      get { return observationCase_ == ObservationOneofCase.IntegerValueObs ? (global::ElleVo.NavViewCore.Grpc.IntegerValueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.IntegerValueObs;
      }
    }

    /// <summary>Field number for the "double_value_obs" field.</summary>
    public const int DoubleValueObsFieldNumber = 1018;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.DoubleValueObs DoubleValueObs {
      // Active only for case DoubleValueObs; field 1018 gives tag 8146.
      get { return observationCase_ == ObservationOneofCase.DoubleValueObs ? (global::ElleVo.NavViewCore.Grpc.DoubleValueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.DoubleValueObs;
      }
    }

    /// <summary>Field number for the "usbl_obs" field.</summary>
    public const int UsblObsFieldNumber = 1019;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.UsblObs UsblObs {
      // Active only for case UsblObs; field 1019 gives tag 8154.
      get { return observationCase_ == ObservationOneofCase.UsblObs ? (global::ElleVo.NavViewCore.Grpc.UsblObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.UsblObs;
      }
    }

    /// <summary>Field number for the "total_station_obs" field.</summary>
    public const int TotalStationObsFieldNumber = 1020;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.TotalStationObs TotalStationObs {
      // Active only for case TotalStationObs; field 1020 gives tag 8162.
      get { return observationCase_ == ObservationOneofCase.TotalStationObs ? (global::ElleVo.NavViewCore.Grpc.TotalStationObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.TotalStationObs;
      }
    }

    /// <summary>Field number for the "speed_obs" field.</summary>
    public const int SpeedObsFieldNumber = 1021;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.SpeedObs SpeedObs {
      // Active only for case SpeedObs; field 1021 gives tag 8170.
      get { return observationCase_ == ObservationOneofCase.SpeedObs ? (global::ElleVo.NavViewCore.Grpc.SpeedObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.SpeedObs;
      }
    }

    /// <summary>Field number for the "conductivity_obs" field.</summary>
    public const int ConductivityObsFieldNumber = 1022;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.ConductivityObs ConductivityObs {
      // Active only for case ConductivityObs; field 1022 gives tag 8178.
      get { return observationCase_ == ObservationOneofCase.ConductivityObs ? (global::ElleVo.NavViewCore.Grpc.ConductivityObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.ConductivityObs;
      }
    }

    /// <summary>Field number for the "relative_position_obs" field.</summary>
    public const int RelativePositionObsFieldNumber = 1023;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.RelativePositionObs RelativePositionObs {
      // Active only for case RelativePositionObs; field 1023 gives tag 8186, the last one whose
      // second varint byte is 63.
      get { return observationCase_ == ObservationOneofCase.RelativePositionObs ? (global::ElleVo.NavViewCore.Grpc.RelativePositionObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.RelativePositionObs;
      }
    }

    /// <summary>Field number for the "torque_obs" field.</summary>
    public const int TorqueObsFieldNumber = 1024;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.TorqueObs TorqueObs {
      // Active only for case TorqueObs; field 1024 gives tag 1024 × 8 + 2 = 8194, the first whose
      // second varint byte becomes 64.
      get { return observationCase_ == ObservationOneofCase.TorqueObs ? (global::ElleVo.NavViewCore.Grpc.TorqueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.TorqueObs;
      }
    }

    /// <summary>Field number for the "boolean_value_obs" field.</summary>
    public const int BooleanValueObsFieldNumber = 1025;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.BooleanValueObs BooleanValueObs {
      // Active only for case BooleanValueObs; field 1025 gives tag 8202.
      get { return observationCase_ == ObservationOneofCase.BooleanValueObs ? (global::ElleVo.NavViewCore.Grpc.BooleanValueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.BooleanValueObs;
      }
    }

    /// <summary>Field number for the "linear_velocity_obs" field.</summary>
    public const int LinearVelocityObsFieldNumber = 1026;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.LinearVelocityObs LinearVelocityObs {
      // Active only for case LinearVelocityObs; field 1026 gives tag 8210.
      get { return observationCase_ == ObservationOneofCase.LinearVelocityObs ? (global::ElleVo.NavViewCore.Grpc.LinearVelocityObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.LinearVelocityObs;
      }
    }

    /// <summary>Field number for the "linear_acceleration_obs" field.</summary>
    public const int LinearAccelerationObsFieldNumber = 1027;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.LinearAccelerationObs LinearAccelerationObs {
      // Active only for case LinearAccelerationObs; field 1027 gives tag 8218.
      get { return observationCase_ == ObservationOneofCase.LinearAccelerationObs ? (global::ElleVo.NavViewCore.Grpc.LinearAccelerationObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.LinearAccelerationObs;
      }
    }

    /// <summary>Field number for the "angular_velocity_obs" field.</summary>
    public const int AngularVelocityObsFieldNumber = 1028;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.AngularVelocityObs AngularVelocityObs {
      // Active only for case AngularVelocityObs; field 1028 gives tag 8226.
      get { return observationCase_ == ObservationOneofCase.AngularVelocityObs ? (global::ElleVo.NavViewCore.Grpc.AngularVelocityObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.AngularVelocityObs;
      }
    }

    /// <summary>Field number for the "angular_acceleration_obs" field.</summary>
    public const int AngularAccelerationObsFieldNumber = 1029;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.AngularAccelerationObs AngularAccelerationObs {
      // Active only for case AngularAccelerationObs; field 1029 gives tag 8234.
      get { return observationCase_ == ObservationOneofCase.AngularAccelerationObs ? (global::ElleVo.NavViewCore.Grpc.AngularAccelerationObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.AngularAccelerationObs;
      }
    }

    /// <summary>Field number for the "lever_arm_obs" field.</summary>
    public const int LeverArmObsFieldNumber = 1030;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.LeverArmObs LeverArmObs {
      // Active only for case LeverArmObs; field 1030 gives tag 8242.
      get { return observationCase_ == ObservationOneofCase.LeverArmObs ? (global::ElleVo.NavViewCore.Grpc.LeverArmObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.LeverArmObs;
      }
    }

    /// <summary>Field number for the "density_obs" field.</summary>
    public const int DensityObsFieldNumber = 1031;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.DensityObs DensityObs {
      // Active only for case DensityObs; field 1031 gives tag 8250.
      get { return observationCase_ == ObservationOneofCase.DensityObs ? (global::ElleVo.NavViewCore.Grpc.DensityObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.DensityObs;
      }
    }

    /// <summary>Field number for the "string_value_obs" field.</summary>
    public const int StringValueObsFieldNumber = 1032;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.StringValueObs StringValueObs {
      // Active only for case StringValueObs; field 1032 gives tag 8258.
      get { return observationCase_ == ObservationOneofCase.StringValueObs ? (global::ElleVo.NavViewCore.Grpc.StringValueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.StringValueObs;
      }
    }

    /// <summary>Field number for the "time_span_value_obs" field.</summary>
    public const int TimeSpanValueObsFieldNumber = 1033;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.TimeSpanValueObs TimeSpanValueObs {
      // Active only for case TimeSpanValueObs; field 1033 gives tag 8266.
      get { return observationCase_ == ObservationOneofCase.TimeSpanValueObs ? (global::ElleVo.NavViewCore.Grpc.TimeSpanValueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.TimeSpanValueObs;
      }
    }

    /// <summary>Field number for the "distance_angle_obs" field.</summary>
    public const int DistanceAngleObsFieldNumber = 1034;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.DistanceAngleObs DistanceAngleObs {
      // Active only for case DistanceAngleObs; field 1034 gives tag 8274.
      get { return observationCase_ == ObservationOneofCase.DistanceAngleObs ? (global::ElleVo.NavViewCore.Grpc.DistanceAngleObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.DistanceAngleObs;
      }
    }

    /// <summary>Field number for the "date_time_value_obs" field.</summary>
    public const int DateTimeValueObsFieldNumber = 1035;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.DateTimeValueObs DateTimeValueObs {
      // Active only for case DateTimeValueObs; field 1035 gives tag 8282.
      get { return observationCase_ == ObservationOneofCase.DateTimeValueObs ? (global::ElleVo.NavViewCore.Grpc.DateTimeValueObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.DateTimeValueObs;
      }
    }

    /// <summary>Field number for the "visual_position_obs" field.</summary>
    public const int VisualPositionObsFieldNumber = 1036;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.VisualPositionObs VisualPositionObs {
      // Active only for case VisualPositionObs; field 1036 gives tag 8290.
      get { return observationCase_ == ObservationOneofCase.VisualPositionObs ? (global::ElleVo.NavViewCore.Grpc.VisualPositionObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.VisualPositionObs;
      }
    }

    /// <summary>Field number for the "multibeam_obs" field.</summary>
    public const int MultibeamObsFieldNumber = 1037;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.MultibeamObs MultibeamObs {
      // Active only for case MultibeamObs; field 1037 gives tag 1037 × 8 + 2 = 8298, the highest
      // tag this message reads.
      get { return observationCase_ == ObservationOneofCase.MultibeamObs ? (global::ElleVo.NavViewCore.Grpc.MultibeamObs) observation_ : null; }
      set {
        observation_ = value;
        observationCase_ = value == null ? ObservationOneofCase.None : ObservationOneofCase.MultibeamObs;
      }
    }

    /// <summary>Field number for the "source_path" field.</summary>
    public const int SourcePathFieldNumber = 3;
    /// <summary>
    /// Codec for field 3 with tag 26 (3 × 8 + 2). ForClassWrapper carries the string inside a
    /// nested wrapper message, so an absent value (null) can be told apart from a present empty
    /// string.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_sourcePath_codec = pb::FieldCodec.ForClassWrapper<string>(26);
    /// <summary>
    /// Null means no source path; unlike dataSource_, it starts as null and the setter accepts
    /// null.
    /// </summary>
    private string sourcePath_;
    /// <summary>
    /// path of source file used for observation playback
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SourcePath {
      get { return sourcePath_; }
      set {
        // No null check: null clears the field, while the empty string is a present value that
        // InternalWriteTo still writes.
        sourcePath_ = value;
      }
    }

    /// <summary>
    /// Holds the single active oneof payload, typed as object. Its meaning comes only from
    /// observationCase_, and the two change together in each setter and in ClearObservation, which
    /// keeps the casts in the getters valid.
    /// </summary>
    private object observation_;
    /// <summary>Enum of possible cases for the "observation" oneof.</summary>
    public enum ObservationOneofCase {
      /// <summary>
      /// None marks an empty oneof. Every other member's value equals the field number of the
      /// payload it names, so (int)ObservationCase yields that field number; UsblObs, for example,
      /// is 1019.
      /// </summary>
      None = 0,
      Geographic2DObs = 101,
      ElevationObs = 102,
      HeadingObs = 103,
      PitchRollObs = 104,
      VelocityHorizontalObs = 105,
      VelocityVerticalObs = 106,
      SurgeSwayObs = 108,
      HeaveObs = 109,
      ForceObs = 1010,
      OnePpsObs = 1011,
      DistanceObs = 1012,
      AngleObs = 1013,
      PressureObs = 1014,
      YawObs = 1015,
      TemperatureObs = 1016,
      IntegerValueObs = 1017,
      DoubleValueObs = 1018,
      UsblObs = 1019,
      TotalStationObs = 1020,
      SpeedObs = 1021,
      ConductivityObs = 1022,
      RelativePositionObs = 1023,
      TorqueObs = 1024,
      BooleanValueObs = 1025,
      LinearVelocityObs = 1026,
      LinearAccelerationObs = 1027,
      AngularVelocityObs = 1028,
      AngularAccelerationObs = 1029,
      LeverArmObs = 1030,
      DensityObs = 1031,
      StringValueObs = 1032,
      TimeSpanValueObs = 1033,
      DistanceAngleObs = 1034,
      DateTimeValueObs = 1035,
      VisualPositionObs = 1036,
      MultibeamObs = 1037,
    }
    /// <summary>
    /// Starts as None, so a new message has no payload and every typed payload getter returns null.
    /// </summary>
    private ObservationOneofCase observationCase_ = ObservationOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ObservationOneofCase ObservationCase {
      // Read-only; the case changes only through the typed setters, ClearObservation and parsing.
      get { return observationCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearObservation() {
      // Resets both halves of the oneof together. Afterwards every payload getter returns null,
      // and nothing from the oneof is written, sized or hashed.
      observationCase_ = ObservationOneofCase.None;
      observation_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for any object that is not an ObservationData, so such a
      // comparison reaches the null test in the typed overload and returns false.
      return Equals(other as ObservationData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ObservationData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals counts two nulls as equal and otherwise calls Timestamp's own Equals, so
      // values are compared, not references.
      if (!object.Equals(Timestamp, other.Timestamp)) return false;
      // Plain string equality; dataSource_ is never null, so an unset source is "" on both sides
      // and compares equal.
      if (DataSource != other.DataSource) return false;
      // Each payload getter returns null for an inactive case, so only the active case compares
      // real objects. When the cases differ, one side's getter yields a payload and the other
      // null, and that line returns false.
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
      if (!object.Equals(IntegerValueObs, other.IntegerValueObs)) return false;
      if (!object.Equals(DoubleValueObs, other.DoubleValueObs)) return false;
      if (!object.Equals(UsblObs, other.UsblObs)) return false;
      if (!object.Equals(TotalStationObs, other.TotalStationObs)) return false;
      if (!object.Equals(SpeedObs, other.SpeedObs)) return false;
      if (!object.Equals(ConductivityObs, other.ConductivityObs)) return false;
      if (!object.Equals(RelativePositionObs, other.RelativePositionObs)) return false;
      if (!object.Equals(TorqueObs, other.TorqueObs)) return false;
      if (!object.Equals(BooleanValueObs, other.BooleanValueObs)) return false;
      if (!object.Equals(LinearVelocityObs, other.LinearVelocityObs)) return false;
      if (!object.Equals(LinearAccelerationObs, other.LinearAccelerationObs)) return false;
      if (!object.Equals(AngularVelocityObs, other.AngularVelocityObs)) return false;
      if (!object.Equals(AngularAccelerationObs, other.AngularAccelerationObs)) return false;
      if (!object.Equals(LeverArmObs, other.LeverArmObs)) return false;
      if (!object.Equals(DensityObs, other.DensityObs)) return false;
      if (!object.Equals(StringValueObs, other.StringValueObs)) return false;
      if (!object.Equals(TimeSpanValueObs, other.TimeSpanValueObs)) return false;
      if (!object.Equals(DistanceAngleObs, other.DistanceAngleObs)) return false;
      if (!object.Equals(DateTimeValueObs, other.DateTimeValueObs)) return false;
      if (!object.Equals(VisualPositionObs, other.VisualPositionObs)) return false;
      if (!object.Equals(MultibeamObs, other.MultibeamObs)) return false;
      // Null (absent) and the empty string are different values here, matching how they serialize
      // differently.
      if (SourcePath != other.SourcePath) return false;
      if (ObservationCase != other.ObservationCase) return false;
      // Two-argument Equals resolves to object.Equals, which treats two null unknown-field sets as
      // equal and otherwise compares their contents. Messages with the same known fields but
      // different unrecognised fields are therefore unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each present part. Parts left at their defaults (null timestamp,
      // empty DataSource, null SourcePath, no unknown fields) are skipped, so messages that Equals
      // calls equal produce the same hash.
      int hash = 1;
      if (timestamp_ != null) hash ^= Timestamp.GetHashCode();
      if (DataSource.Length != 0) hash ^= DataSource.GetHashCode();
      // At most one of these payload lines fires, because each tests observationCase_ against a
      // different case.
      if (observationCase_ == ObservationOneofCase.Geographic2DObs) hash ^= Geographic2DObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.ElevationObs) hash ^= ElevationObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.HeadingObs) hash ^= HeadingObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.PitchRollObs) hash ^= PitchRollObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.VelocityHorizontalObs) hash ^= VelocityHorizontalObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.VelocityVerticalObs) hash ^= VelocityVerticalObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.SurgeSwayObs) hash ^= SurgeSwayObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.HeaveObs) hash ^= HeaveObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.ForceObs) hash ^= ForceObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.OnePpsObs) hash ^= OnePpsObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.DistanceObs) hash ^= DistanceObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.AngleObs) hash ^= AngleObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.PressureObs) hash ^= PressureObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.YawObs) hash ^= YawObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.TemperatureObs) hash ^= TemperatureObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.IntegerValueObs) hash ^= IntegerValueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.DoubleValueObs) hash ^= DoubleValueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.UsblObs) hash ^= UsblObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.TotalStationObs) hash ^= TotalStationObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.SpeedObs) hash ^= SpeedObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.ConductivityObs) hash ^= ConductivityObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.RelativePositionObs) hash ^= RelativePositionObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.TorqueObs) hash ^= TorqueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.BooleanValueObs) hash ^= BooleanValueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.LinearVelocityObs) hash ^= LinearVelocityObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.LinearAccelerationObs) hash ^= LinearAccelerationObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.AngularVelocityObs) hash ^= AngularVelocityObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.AngularAccelerationObs) hash ^= AngularAccelerationObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.LeverArmObs) hash ^= LeverArmObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.DensityObs) hash ^= DensityObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.StringValueObs) hash ^= StringValueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.TimeSpanValueObs) hash ^= TimeSpanValueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.DistanceAngleObs) hash ^= DistanceAngleObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.DateTimeValueObs) hash ^= DateTimeValueObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.VisualPositionObs) hash ^= VisualPositionObs.GetHashCode();
      if (observationCase_ == ObservationOneofCase.MultibeamObs) hash ^= MultibeamObs.GetHashCode();
      if (sourcePath_ != null) hash ^= SourcePath.GetHashCode();
      // Mixes in the case value itself, which is the field number (1019 for UsblObs), so the kind
      // of payload affects the hash as well as its contents.
      hash ^= (int) observationCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text through JsonFormatter.ToDiagnosticString, for logs and
      // debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage hands control to InternalWriteTo through IBufferMessage, so stream and
      // buffer writers share one encoding path.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in the order 1, 2, 3, then the single active oneof payload, then
      // unknown fields. Only present fields are written, so a default message encodes to zero
      // bytes.
      if (timestamp_ != null) {
        // Tag 10 = field 1 × 8 + wire type 2 (length-delimited); WriteMessage puts the Timestamp's
        // byte length before its body.
        output.WriteRawTag(10);
        output.WriteMessage(Timestamp);
      }
      if (DataSource.Length != 0) {
        // Tag 18 = field 2 × 8 + 2; WriteString writes the UTF-8 byte length and then the bytes.
        output.WriteRawTag(18);
        output.WriteString(DataSource);
      }
      if (sourcePath_ != null) {
        // The codec writes tag 26 followed by the wrapper message; an empty string is still
        // written, because only null is skipped.
        _single_sourcePath_codec.WriteTagAndValue(ref output, SourcePath);
      }
      if (observationCase_ == ObservationOneofCase.Geographic2DObs) {
        // The oneof tags take two varint bytes. 810 is 6 × 128 + 42: the low seven bits, 42, are
        // sent with the continuation bit as 170, followed by 6.
        output.WriteRawTag(170, 6);
        output.WriteMessage(Geographic2DObs);
      }
      if (observationCase_ == ObservationOneofCase.ElevationObs) {
        // 818 = 6 × 128 + 50, giving 178 (50 + 128) then 6.
        output.WriteRawTag(178, 6);
        output.WriteMessage(ElevationObs);
      }
      if (observationCase_ == ObservationOneofCase.HeadingObs) {
        // 826 = 6 × 128 + 58, giving 186 then 6.
        output.WriteRawTag(186, 6);
        output.WriteMessage(HeadingObs);
      }
      if (observationCase_ == ObservationOneofCase.PitchRollObs) {
        // 834 = 6 × 128 + 66, giving 194 then 6.
        output.WriteRawTag(194, 6);
        output.WriteMessage(PitchRollObs);
      }
      if (observationCase_ == ObservationOneofCase.VelocityHorizontalObs) {
        // 842 = 6 × 128 + 74, giving 202 then 6.
        output.WriteRawTag(202, 6);
        output.WriteMessage(VelocityHorizontalObs);
      }
      if (observationCase_ == ObservationOneofCase.VelocityVerticalObs) {
        // 850 = 6 × 128 + 82, giving 210 then 6.
        output.WriteRawTag(210, 6);
        output.WriteMessage(VelocityVerticalObs);
      }
      if (observationCase_ == ObservationOneofCase.SurgeSwayObs) {
        // 866 = 6 × 128 + 98, giving 226 then 6.
        output.WriteRawTag(226, 6);
        output.WriteMessage(SurgeSwayObs);
      }
      if (observationCase_ == ObservationOneofCase.HeaveObs) {
        // 874 = 6 × 128 + 106, giving 234 then 6.
        output.WriteRawTag(234, 6);
        output.WriteMessage(HeaveObs);
      }
      if (observationCase_ == ObservationOneofCase.ForceObs) {
        // 8082 = 63 × 128 + 18, giving 146 (18 + 128) then 63.
        output.WriteRawTag(146, 63);
        output.WriteMessage(ForceObs);
      }
      if (observationCase_ == ObservationOneofCase.OnePpsObs) {
        // 8090 = 63 × 128 + 26, giving 154 then 63.
        output.WriteRawTag(154, 63);
        output.WriteMessage(OnePpsObs);
      }
      if (observationCase_ == ObservationOneofCase.DistanceObs) {
        // 8098 = 63 × 128 + 34, giving 162 then 63.
        output.WriteRawTag(162, 63);
        output.WriteMessage(DistanceObs);
      }
      if (observationCase_ == ObservationOneofCase.AngleObs) {
        // 8106 = 63 × 128 + 42, giving 170 then 63.
        output.WriteRawTag(170, 63);
        output.WriteMessage(AngleObs);
      }
      if (observationCase_ == ObservationOneofCase.PressureObs) {
        // 8114 = 63 × 128 + 50, giving 178 then 63.
        output.WriteRawTag(178, 63);
        output.WriteMessage(PressureObs);
      }
      if (observationCase_ == ObservationOneofCase.YawObs) {
        // 8122 = 63 × 128 + 58, giving 186 then 63.
        output.WriteRawTag(186, 63);
        output.WriteMessage(YawObs);
      }
      if (observationCase_ == ObservationOneofCase.TemperatureObs) {
        // 8130 = 63 × 128 + 66, giving 194 then 63.
        output.WriteRawTag(194, 63);
        output.WriteMessage(TemperatureObs);
      }
      if (observationCase_ == ObservationOneofCase.IntegerValueObs) {
        // 8138 = 63 × 128 + 74, giving 202 then 63.
        output.WriteRawTag(202, 63);
        output.WriteMessage(IntegerValueObs);
      }
      if (observationCase_ == ObservationOneofCase.DoubleValueObs) {
        // 8146 = 63 × 128 + 82, giving 210 then 63.
        output.WriteRawTag(210, 63);
        output.WriteMessage(DoubleValueObs);
      }
      if (observationCase_ == ObservationOneofCase.UsblObs) {
        // 8154 = 63 × 128 + 90, giving 218 then 63.
        output.WriteRawTag(218, 63);
        output.WriteMessage(UsblObs);
      }
      if (observationCase_ == ObservationOneofCase.TotalStationObs) {
        // 8162 = 63 × 128 + 98, giving 226 then 63.
        output.WriteRawTag(226, 63);
        output.WriteMessage(TotalStationObs);
      }
      if (observationCase_ == ObservationOneofCase.SpeedObs) {
        // 8170 = 63 × 128 + 106, giving 234 then 63.
        output.WriteRawTag(234, 63);
        output.WriteMessage(SpeedObs);
      }
      if (observationCase_ == ObservationOneofCase.ConductivityObs) {
        // 8178 = 63 × 128 + 114, giving 242 then 63.
        output.WriteRawTag(242, 63);
        output.WriteMessage(ConductivityObs);
      }
      if (observationCase_ == ObservationOneofCase.RelativePositionObs) {
        // 8186 = 63 × 128 + 122, giving 250 then 63.
        output.WriteRawTag(250, 63);
        output.WriteMessage(RelativePositionObs);
      }
      if (observationCase_ == ObservationOneofCase.TorqueObs) {
        // 8194 = 64 × 128 + 2, giving 130 (2 + 128) then 64.
        output.WriteRawTag(130, 64);
        output.WriteMessage(TorqueObs);
      }
      if (observationCase_ == ObservationOneofCase.BooleanValueObs) {
        // 8202 = 64 × 128 + 10, giving 138 then 64.
        output.WriteRawTag(138, 64);
        output.WriteMessage(BooleanValueObs);
      }
      if (observationCase_ == ObservationOneofCase.LinearVelocityObs) {
        // 8210 = 64 × 128 + 18, giving 146 then 64.
        output.WriteRawTag(146, 64);
        output.WriteMessage(LinearVelocityObs);
      }
      if (observationCase_ == ObservationOneofCase.LinearAccelerationObs) {
        // 8218 = 64 × 128 + 26, giving 154 then 64.
        output.WriteRawTag(154, 64);
        output.WriteMessage(LinearAccelerationObs);
      }
      if (observationCase_ == ObservationOneofCase.AngularVelocityObs) {
        // 8226 = 64 × 128 + 34, giving 162 then 64.
        output.WriteRawTag(162, 64);
        output.WriteMessage(AngularVelocityObs);
      }
      if (observationCase_ == ObservationOneofCase.AngularAccelerationObs) {
        // 8234 = 64 × 128 + 42, giving 170 then 64.
        output.WriteRawTag(170, 64);
        output.WriteMessage(AngularAccelerationObs);
      }
      if (observationCase_ == ObservationOneofCase.LeverArmObs) {
        // 8242 = 64 × 128 + 50, giving 178 then 64.
        output.WriteRawTag(178, 64);
        output.WriteMessage(LeverArmObs);
      }
      if (observationCase_ == ObservationOneofCase.DensityObs) {
        // 8250 = 64 × 128 + 58, giving 186 then 64.
        output.WriteRawTag(186, 64);
        output.WriteMessage(DensityObs);
      }
      if (observationCase_ == ObservationOneofCase.StringValueObs) {
        // 8258 = 64 × 128 + 66, giving 194 then 64.
        output.WriteRawTag(194, 64);
        output.WriteMessage(StringValueObs);
      }
      if (observationCase_ == ObservationOneofCase.TimeSpanValueObs) {
        // 8266 = 64 × 128 + 74, giving 202 then 64.
        output.WriteRawTag(202, 64);
        output.WriteMessage(TimeSpanValueObs);
      }
      if (observationCase_ == ObservationOneofCase.DistanceAngleObs) {
        // 8274 = 64 × 128 + 82, giving 210 then 64.
        output.WriteRawTag(210, 64);
        output.WriteMessage(DistanceAngleObs);
      }
      if (observationCase_ == ObservationOneofCase.DateTimeValueObs) {
        // 8282 = 64 × 128 + 90, giving 218 then 64.
        output.WriteRawTag(218, 64);
        output.WriteMessage(DateTimeValueObs);
      }
      if (observationCase_ == ObservationOneofCase.VisualPositionObs) {
        // 8290 = 64 × 128 + 98, giving 226 then 64.
        output.WriteRawTag(226, 64);
        output.WriteMessage(VisualPositionObs);
      }
      if (observationCase_ == ObservationOneofCase.MultibeamObs) {
        // 8298 = 64 × 128 + 106, giving 234 then 64.
        output.WriteRawTag(234, 64);
        output.WriteMessage(MultibeamObs);
      }
      if (_unknownFields != null) {
        // Unknown fields go last, after every known field, in the order they were stored.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The total must equal exactly the bytes InternalWriteTo emits, using the same presence
      // tests. A mismatch would corrupt the length prefix whenever this message is nested inside
      // another.
      int size = 0;
      if (timestamp_ != null) {
        // One tag byte, since 10 fits in a single varint byte, plus ComputeMessageSize, which
        // counts the length prefix and the Timestamp body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Timestamp);
      }
      if (DataSource.Length != 0) {
        // One tag byte for 18 plus the length prefix and UTF-8 bytes; a five-character ASCII
        // source adds 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataSource);
      }
      if (observationCase_ == ObservationOneofCase.Geographic2DObs) {
        // Two tag bytes, because every oneof tag from 810 to 8298 lies between 128 and 16383 and
        // so needs two varint bytes. Only one of these branches runs.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Geographic2DObs);
      }
      if (observationCase_ == ObservationOneofCase.ElevationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ElevationObs);
      }
      if (observationCase_ == ObservationOneofCase.HeadingObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(HeadingObs);
      }
      if (observationCase_ == ObservationOneofCase.PitchRollObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PitchRollObs);
      }
      if (observationCase_ == ObservationOneofCase.VelocityHorizontalObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VelocityHorizontalObs);
      }
      if (observationCase_ == ObservationOneofCase.VelocityVerticalObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VelocityVerticalObs);
      }
      if (observationCase_ == ObservationOneofCase.SurgeSwayObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SurgeSwayObs);
      }
      if (observationCase_ == ObservationOneofCase.HeaveObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(HeaveObs);
      }
      if (observationCase_ == ObservationOneofCase.ForceObs) {
        // Still two tag bytes: 8082 is below 16384, so the four-digit field numbers need no third
        // byte.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ForceObs);
      }
      if (observationCase_ == ObservationOneofCase.OnePpsObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(OnePpsObs);
      }
      if (observationCase_ == ObservationOneofCase.DistanceObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DistanceObs);
      }
      if (observationCase_ == ObservationOneofCase.AngleObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngleObs);
      }
      if (observationCase_ == ObservationOneofCase.PressureObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PressureObs);
      }
      if (observationCase_ == ObservationOneofCase.YawObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(YawObs);
      }
      if (observationCase_ == ObservationOneofCase.TemperatureObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TemperatureObs);
      }
      if (observationCase_ == ObservationOneofCase.IntegerValueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(IntegerValueObs);
      }
      if (observationCase_ == ObservationOneofCase.DoubleValueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DoubleValueObs);
      }
      if (observationCase_ == ObservationOneofCase.UsblObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UsblObs);
      }
      if (observationCase_ == ObservationOneofCase.TotalStationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TotalStationObs);
      }
      if (observationCase_ == ObservationOneofCase.SpeedObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SpeedObs);
      }
      if (observationCase_ == ObservationOneofCase.ConductivityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ConductivityObs);
      }
      if (observationCase_ == ObservationOneofCase.RelativePositionObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RelativePositionObs);
      }
      if (observationCase_ == ObservationOneofCase.TorqueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TorqueObs);
      }
      if (observationCase_ == ObservationOneofCase.BooleanValueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(BooleanValueObs);
      }
      if (observationCase_ == ObservationOneofCase.LinearVelocityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LinearVelocityObs);
      }
      if (observationCase_ == ObservationOneofCase.LinearAccelerationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LinearAccelerationObs);
      }
      if (observationCase_ == ObservationOneofCase.AngularVelocityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngularVelocityObs);
      }
      if (observationCase_ == ObservationOneofCase.AngularAccelerationObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngularAccelerationObs);
      }
      if (observationCase_ == ObservationOneofCase.LeverArmObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LeverArmObs);
      }
      if (observationCase_ == ObservationOneofCase.DensityObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DensityObs);
      }
      if (observationCase_ == ObservationOneofCase.StringValueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StringValueObs);
      }
      if (observationCase_ == ObservationOneofCase.TimeSpanValueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TimeSpanValueObs);
      }
      if (observationCase_ == ObservationOneofCase.DistanceAngleObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DistanceAngleObs);
      }
      if (observationCase_ == ObservationOneofCase.DateTimeValueObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DateTimeValueObs);
      }
      if (observationCase_ == ObservationOneofCase.VisualPositionObs) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VisualPositionObs);
      }
      if (observationCase_ == ObservationOneofCase.MultibeamObs) {
        // Last oneof size check; 8298, the largest tag, still takes two bytes.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(MultibeamObs);
      }
      if (sourcePath_ != null) {
        // The codec counts its own tag byte and the wrapper message, so no separate tag size is
        // added here; a present empty string still adds bytes.
        size += _single_sourcePath_codec.CalculateSizeWithTag(SourcePath);
      }
      if (_unknownFields != null) {
        // Unknown fields add their exact stored size.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ObservationData other) {
      if (other == null) {
        // A null source is ignored rather than throwing.
        return;
      }
      // Merges field by field into the existing Timestamp, creating an empty one first if this
      // message has none, so this message never shares other's Timestamp object.
      if (other.timestamp_ != null) {
        if (timestamp_ == null) {
          Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Timestamp.MergeFrom(other.Timestamp);
      }
      // Only a non-empty source overwrites; merging in a message with an empty DataSource keeps
      // this one's value.
      if (other.DataSource.Length != 0) {
        DataSource = other.DataSource;
      }
      if (other.sourcePath_ != null) {
        // A present path from other replaces this one unless it is empty while this one is already
        // set. A path of "a" merged with "" stays "a", while a null path merged with "" becomes
        // "".
        if (sourcePath_ == null || other.SourcePath != "") {
          SourcePath = other.SourcePath;
        }
      }
      // Only other's active case is merged. If this message holds the same case, the payloads
      // merge field by field. If it holds a different case, the getter returns null, so a fresh
      // payload replaces the old one. When other is at None, this message's oneof is left
      // untouched.
      switch (other.ObservationCase) {
        case ObservationOneofCase.Geographic2DObs:
          // The getter returns null both for an empty oneof and when another case is active, so
          // this test also handles switching cases.
          if (Geographic2DObs == null) {
            Geographic2DObs = new global::ElleVo.NavViewCore.Grpc.Geographic2DObs();
          }
          // Merges into an instance this message owns and never assigns other's object, so the two
          // messages stay independent.
          Geographic2DObs.MergeFrom(other.Geographic2DObs);
          break;
        case ObservationOneofCase.ElevationObs:
          if (ElevationObs == null) {
            ElevationObs = new global::ElleVo.NavViewCore.Grpc.ElevationObs();
          }
          ElevationObs.MergeFrom(other.ElevationObs);
          break;
        case ObservationOneofCase.HeadingObs:
          if (HeadingObs == null) {
            HeadingObs = new global::ElleVo.NavViewCore.Grpc.HeadingObs();
          }
          HeadingObs.MergeFrom(other.HeadingObs);
          break;
        case ObservationOneofCase.PitchRollObs:
          if (PitchRollObs == null) {
            PitchRollObs = new global::ElleVo.NavViewCore.Grpc.PitchRollObs();
          }
          PitchRollObs.MergeFrom(other.PitchRollObs);
          break;
        case ObservationOneofCase.VelocityHorizontalObs:
          if (VelocityHorizontalObs == null) {
            VelocityHorizontalObs = new global::ElleVo.NavViewCore.Grpc.VelocityHorizontalObs();
          }
          VelocityHorizontalObs.MergeFrom(other.VelocityHorizontalObs);
          break;
        case ObservationOneofCase.VelocityVerticalObs:
          if (VelocityVerticalObs == null) {
            VelocityVerticalObs = new global::ElleVo.NavViewCore.Grpc.VelocityVerticalObs();
          }
          VelocityVerticalObs.MergeFrom(other.VelocityVerticalObs);
          break;
        case ObservationOneofCase.SurgeSwayObs:
          if (SurgeSwayObs == null) {
            SurgeSwayObs = new global::ElleVo.NavViewCore.Grpc.SurgeSwayObs();
          }
          SurgeSwayObs.MergeFrom(other.SurgeSwayObs);
          break;
        case ObservationOneofCase.HeaveObs:
          if (HeaveObs == null) {
            HeaveObs = new global::ElleVo.NavViewCore.Grpc.HeaveObs();
          }
          HeaveObs.MergeFrom(other.HeaveObs);
          break;
        case ObservationOneofCase.ForceObs:
          if (ForceObs == null) {
            ForceObs = new global::ElleVo.NavViewCore.Grpc.ForceObs();
          }
          // Same pattern as the other cases: a ForceObs is created or reused, then filled from
          // other's ForceObs.
          ForceObs.MergeFrom(other.ForceObs);
          break;
        case ObservationOneofCase.OnePpsObs:
          if (OnePpsObs == null) {
            OnePpsObs = new global::ElleVo.NavViewCore.Grpc.OnePpsObs();
          }
          OnePpsObs.MergeFrom(other.OnePpsObs);
          break;
        case ObservationOneofCase.DistanceObs:
          if (DistanceObs == null) {
            DistanceObs = new global::ElleVo.NavViewCore.Grpc.DistanceObs();
          }
          DistanceObs.MergeFrom(other.DistanceObs);
          break;
        case ObservationOneofCase.AngleObs:
          if (AngleObs == null) {
            AngleObs = new global::ElleVo.NavViewCore.Grpc.AngleObs();
          }
          AngleObs.MergeFrom(other.AngleObs);
          break;
        case ObservationOneofCase.PressureObs:
          if (PressureObs == null) {
            PressureObs = new global::ElleVo.NavViewCore.Grpc.PressureObs();
          }
          PressureObs.MergeFrom(other.PressureObs);
          break;
        case ObservationOneofCase.YawObs:
          if (YawObs == null) {
            YawObs = new global::ElleVo.NavViewCore.Grpc.YawObs();
          }
          YawObs.MergeFrom(other.YawObs);
          break;
        case ObservationOneofCase.TemperatureObs:
          if (TemperatureObs == null) {
            TemperatureObs = new global::ElleVo.NavViewCore.Grpc.TemperatureObs();
          }
          TemperatureObs.MergeFrom(other.TemperatureObs);
          break;
        case ObservationOneofCase.IntegerValueObs:
          if (IntegerValueObs == null) {
            IntegerValueObs = new global::ElleVo.NavViewCore.Grpc.IntegerValueObs();
          }
          IntegerValueObs.MergeFrom(other.IntegerValueObs);
          break;
        case ObservationOneofCase.DoubleValueObs:
          if (DoubleValueObs == null) {
            DoubleValueObs = new global::ElleVo.NavViewCore.Grpc.DoubleValueObs();
          }
          DoubleValueObs.MergeFrom(other.DoubleValueObs);
          break;
        case ObservationOneofCase.UsblObs:
          if (UsblObs == null) {
            UsblObs = new global::ElleVo.NavViewCore.Grpc.UsblObs();
          }
          UsblObs.MergeFrom(other.UsblObs);
          break;
        case ObservationOneofCase.TotalStationObs:
          if (TotalStationObs == null) {
            TotalStationObs = new global::ElleVo.NavViewCore.Grpc.TotalStationObs();
          }
          TotalStationObs.MergeFrom(other.TotalStationObs);
          break;
        case ObservationOneofCase.SpeedObs:
          if (SpeedObs == null) {
            SpeedObs = new global::ElleVo.NavViewCore.Grpc.SpeedObs();
          }
          SpeedObs.MergeFrom(other.SpeedObs);
          break;
        case ObservationOneofCase.ConductivityObs:
          if (ConductivityObs == null) {
            ConductivityObs = new global::ElleVo.NavViewCore.Grpc.ConductivityObs();
          }
          ConductivityObs.MergeFrom(other.ConductivityObs);
          break;
        case ObservationOneofCase.RelativePositionObs:
          if (RelativePositionObs == null) {
            RelativePositionObs = new global::ElleVo.NavViewCore.Grpc.RelativePositionObs();
          }
          RelativePositionObs.MergeFrom(other.RelativePositionObs);
          break;
        case ObservationOneofCase.TorqueObs:
          if (TorqueObs == null) {
            TorqueObs = new global::ElleVo.NavViewCore.Grpc.TorqueObs();
          }
          TorqueObs.MergeFrom(other.TorqueObs);
          break;
        case ObservationOneofCase.BooleanValueObs:
          if (BooleanValueObs == null) {
            BooleanValueObs = new global::ElleVo.NavViewCore.Grpc.BooleanValueObs();
          }
          BooleanValueObs.MergeFrom(other.BooleanValueObs);
          break;
        case ObservationOneofCase.LinearVelocityObs:
          if (LinearVelocityObs == null) {
            LinearVelocityObs = new global::ElleVo.NavViewCore.Grpc.LinearVelocityObs();
          }
          LinearVelocityObs.MergeFrom(other.LinearVelocityObs);
          break;
        case ObservationOneofCase.LinearAccelerationObs:
          if (LinearAccelerationObs == null) {
            LinearAccelerationObs = new global::ElleVo.NavViewCore.Grpc.LinearAccelerationObs();
          }
          LinearAccelerationObs.MergeFrom(other.LinearAccelerationObs);
          break;
        case ObservationOneofCase.AngularVelocityObs:
          if (AngularVelocityObs == null) {
            AngularVelocityObs = new global::ElleVo.NavViewCore.Grpc.AngularVelocityObs();
          }
          AngularVelocityObs.MergeFrom(other.AngularVelocityObs);
          break;
        case ObservationOneofCase.AngularAccelerationObs:
          if (AngularAccelerationObs == null) {
            AngularAccelerationObs = new global::ElleVo.NavViewCore.Grpc.AngularAccelerationObs();
          }
          AngularAccelerationObs.MergeFrom(other.AngularAccelerationObs);
          break;
        case ObservationOneofCase.LeverArmObs:
          if (LeverArmObs == null) {
            LeverArmObs = new global::ElleVo.NavViewCore.Grpc.LeverArmObs();
          }
          LeverArmObs.MergeFrom(other.LeverArmObs);
          break;
        case ObservationOneofCase.DensityObs:
          if (DensityObs == null) {
            DensityObs = new global::ElleVo.NavViewCore.Grpc.DensityObs();
          }
          DensityObs.MergeFrom(other.DensityObs);
          break;
        case ObservationOneofCase.StringValueObs:
          if (StringValueObs == null) {
            StringValueObs = new global::ElleVo.NavViewCore.Grpc.StringValueObs();
          }
          StringValueObs.MergeFrom(other.StringValueObs);
          break;
        case ObservationOneofCase.TimeSpanValueObs:
          if (TimeSpanValueObs == null) {
            TimeSpanValueObs = new global::ElleVo.NavViewCore.Grpc.TimeSpanValueObs();
          }
          TimeSpanValueObs.MergeFrom(other.TimeSpanValueObs);
          break;
        case ObservationOneofCase.DistanceAngleObs:
          if (DistanceAngleObs == null) {
            DistanceAngleObs = new global::ElleVo.NavViewCore.Grpc.DistanceAngleObs();
          }
          DistanceAngleObs.MergeFrom(other.DistanceAngleObs);
          break;
        case ObservationOneofCase.DateTimeValueObs:
          if (DateTimeValueObs == null) {
            DateTimeValueObs = new global::ElleVo.NavViewCore.Grpc.DateTimeValueObs();
          }
          DateTimeValueObs.MergeFrom(other.DateTimeValueObs);
          break;
        case ObservationOneofCase.VisualPositionObs:
          if (VisualPositionObs == null) {
            VisualPositionObs = new global::ElleVo.NavViewCore.Grpc.VisualPositionObs();
          }
          VisualPositionObs.MergeFrom(other.VisualPositionObs);
          break;
        case ObservationOneofCase.MultibeamObs:
          if (MultibeamObs == null) {
            MultibeamObs = new global::ElleVo.NavViewCore.Grpc.MultibeamObs();
          }
          // Final case; a MultibeamObs merged into an existing MultibeamObs combines with it
          // rather than replacing it.
          MultibeamObs.MergeFrom(other.MultibeamObs);
          break;
      }

      // Unknown fields from other are added to this message's set, which is created if it was
      // null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage runs InternalMergeFrom. Fields already set are kept unless the input
      // overwrites them or merges into them, so call this on a fresh message for a plain parse.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message,
      // which ends the loop. Each pass handles one field occurrence.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed below is kept as an unknown field instead of failing. This
            // includes a known field number sent with an unexpected wire type, such as field 1 as
            // a varint (tag 8).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Repeated occurrences of field 1 merge into the same Timestamp, which is created on
            // first sight.
            if (timestamp_ == null) {
              Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Timestamp);
            break;
          }
          case 18: {
            // The last occurrence wins; here a later empty string does overwrite an earlier value,
            // unlike in MergeFrom(ObservationData).
            DataSource = input.ReadString();
            break;
          }
          case 26: {
            string value = _single_sourcePath_codec.Read(ref input);
            // Same rule as in MergeFrom(ObservationData): an empty path replaces only a null one,
            // so a non-empty path read earlier survives a later empty occurrence.
            if (sourcePath_ == null || value != "") {
              SourcePath = value;
            }
            break;
          }
          case 810: {
            // Builds a new payload first. If this case is already active, the existing payload is
            // merged into it, then the wire bytes are merged on top, and the result is assigned.
            // Two occurrences of field 101 therefore combine, while a field 101 arriving after
            // field 102 discards the ElevationObs.
            global::ElleVo.NavViewCore.Grpc.Geographic2DObs subBuilder = new global::ElleVo.NavViewCore.Grpc.Geographic2DObs();
            if (observationCase_ == ObservationOneofCase.Geographic2DObs) {
              subBuilder.MergeFrom(Geographic2DObs);
            }
            input.ReadMessage(subBuilder);
            // Assigning through the setter changes observation_ and observationCase_ together.
            Geographic2DObs = subBuilder;
            break;
          }
          // Tag 818, field 102 (ElevationObs); same build, merge and assign steps as for field
          // 101.
          case 818: {
            global::ElleVo.NavViewCore.Grpc.ElevationObs subBuilder = new global::ElleVo.NavViewCore.Grpc.ElevationObs();
            if (observationCase_ == ObservationOneofCase.ElevationObs) {
              subBuilder.MergeFrom(ElevationObs);
            }
            input.ReadMessage(subBuilder);
            ElevationObs = subBuilder;
            break;
          }
          // Tag 826, field 103 (HeadingObs).
          case 826: {
            global::ElleVo.NavViewCore.Grpc.HeadingObs subBuilder = new global::ElleVo.NavViewCore.Grpc.HeadingObs();
            if (observationCase_ == ObservationOneofCase.HeadingObs) {
              subBuilder.MergeFrom(HeadingObs);
            }
            input.ReadMessage(subBuilder);
            HeadingObs = subBuilder;
            break;
          }
          // Tag 834, field 104 (PitchRollObs).
          case 834: {
            global::ElleVo.NavViewCore.Grpc.PitchRollObs subBuilder = new global::ElleVo.NavViewCore.Grpc.PitchRollObs();
            if (observationCase_ == ObservationOneofCase.PitchRollObs) {
              subBuilder.MergeFrom(PitchRollObs);
            }
            input.ReadMessage(subBuilder);
            PitchRollObs = subBuilder;
            break;
          }
          // Tag 842, field 105 (VelocityHorizontalObs).
          case 842: {
            global::ElleVo.NavViewCore.Grpc.VelocityHorizontalObs subBuilder = new global::ElleVo.NavViewCore.Grpc.VelocityHorizontalObs();
            if (observationCase_ == ObservationOneofCase.VelocityHorizontalObs) {
              subBuilder.MergeFrom(VelocityHorizontalObs);
            }
            input.ReadMessage(subBuilder);
            VelocityHorizontalObs = subBuilder;
            break;
          }
          // Tag 850, field 106 (VelocityVerticalObs).
          case 850: {
            global::ElleVo.NavViewCore.Grpc.VelocityVerticalObs subBuilder = new global::ElleVo.NavViewCore.Grpc.VelocityVerticalObs();
            if (observationCase_ == ObservationOneofCase.VelocityVerticalObs) {
              subBuilder.MergeFrom(VelocityVerticalObs);
            }
            input.ReadMessage(subBuilder);
            VelocityVerticalObs = subBuilder;
            break;
          }
          // Tag 866, field 108 (SurgeSwayObs).
          case 866: {
            global::ElleVo.NavViewCore.Grpc.SurgeSwayObs subBuilder = new global::ElleVo.NavViewCore.Grpc.SurgeSwayObs();
            if (observationCase_ == ObservationOneofCase.SurgeSwayObs) {
              subBuilder.MergeFrom(SurgeSwayObs);
            }
            input.ReadMessage(subBuilder);
            SurgeSwayObs = subBuilder;
            break;
          }
          // Tag 874, field 109 (HeaveObs).
          case 874: {
            global::ElleVo.NavViewCore.Grpc.HeaveObs subBuilder = new global::ElleVo.NavViewCore.Grpc.HeaveObs();
            if (observationCase_ == ObservationOneofCase.HeaveObs) {
              subBuilder.MergeFrom(HeaveObs);
            }
            input.ReadMessage(subBuilder);
            HeaveObs = subBuilder;
            break;
          }
          // Tag 8082, field 1010 (ForceObs). The case labels are the whole decoded tag value, not
          // the two bytes the writer emits (146, 63).
          case 8082: {
            global::ElleVo.NavViewCore.Grpc.ForceObs subBuilder = new global::ElleVo.NavViewCore.Grpc.ForceObs();
            if (observationCase_ == ObservationOneofCase.ForceObs) {
              subBuilder.MergeFrom(ForceObs);
            }
            input.ReadMessage(subBuilder);
            ForceObs = subBuilder;
            break;
          }
          // Tag 8090, field 1011 (OnePpsObs).
          case 8090: {
            global::ElleVo.NavViewCore.Grpc.OnePpsObs subBuilder = new global::ElleVo.NavViewCore.Grpc.OnePpsObs();
            if (observationCase_ == ObservationOneofCase.OnePpsObs) {
              subBuilder.MergeFrom(OnePpsObs);
            }
            input.ReadMessage(subBuilder);
            OnePpsObs = subBuilder;
            break;
          }
          // Tag 8098, field 1012 (DistanceObs).
          case 8098: {
            global::ElleVo.NavViewCore.Grpc.DistanceObs subBuilder = new global::ElleVo.NavViewCore.Grpc.DistanceObs();
            if (observationCase_ == ObservationOneofCase.DistanceObs) {
              subBuilder.MergeFrom(DistanceObs);
            }
            input.ReadMessage(subBuilder);
            DistanceObs = subBuilder;
            break;
          }
          // Tag 8106, field 1013 (AngleObs).
          case 8106: {
            global::ElleVo.NavViewCore.Grpc.AngleObs subBuilder = new global::ElleVo.NavViewCore.Grpc.AngleObs();
            if (observationCase_ == ObservationOneofCase.AngleObs) {
              subBuilder.MergeFrom(AngleObs);
            }
            input.ReadMessage(subBuilder);
            AngleObs = subBuilder;
            break;
          }
          // Tag 8114, field 1014 (PressureObs).
          case 8114: {
            global::ElleVo.NavViewCore.Grpc.PressureObs subBuilder = new global::ElleVo.NavViewCore.Grpc.PressureObs();
            if (observationCase_ == ObservationOneofCase.PressureObs) {
              subBuilder.MergeFrom(PressureObs);
            }
            input.ReadMessage(subBuilder);
            PressureObs = subBuilder;
            break;
          }
          // Tag 8122, field 1015 (YawObs).
          case 8122: {
            global::ElleVo.NavViewCore.Grpc.YawObs subBuilder = new global::ElleVo.NavViewCore.Grpc.YawObs();
            if (observationCase_ == ObservationOneofCase.YawObs) {
              subBuilder.MergeFrom(YawObs);
            }
            input.ReadMessage(subBuilder);
            YawObs = subBuilder;
            break;
          }
          // Tag 8130, field 1016 (TemperatureObs).
          case 8130: {
            global::ElleVo.NavViewCore.Grpc.TemperatureObs subBuilder = new global::ElleVo.NavViewCore.Grpc.TemperatureObs();
            if (observationCase_ == ObservationOneofCase.TemperatureObs) {
              subBuilder.MergeFrom(TemperatureObs);
            }
            input.ReadMessage(subBuilder);
            TemperatureObs = subBuilder;
            break;
          }
          // Tag 8138, field 1017 (IntegerValueObs).
          case 8138: {
            global::ElleVo.NavViewCore.Grpc.IntegerValueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.IntegerValueObs();
            if (observationCase_ == ObservationOneofCase.IntegerValueObs) {
              subBuilder.MergeFrom(IntegerValueObs);
            }
            input.ReadMessage(subBuilder);
            IntegerValueObs = subBuilder;
            break;
          }
          // Tag 8146, field 1018 (DoubleValueObs).
          case 8146: {
            global::ElleVo.NavViewCore.Grpc.DoubleValueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.DoubleValueObs();
            if (observationCase_ == ObservationOneofCase.DoubleValueObs) {
              subBuilder.MergeFrom(DoubleValueObs);
            }
            input.ReadMessage(subBuilder);
            DoubleValueObs = subBuilder;
            break;
          }
          // Tag 8154, field 1019 (UsblObs).
          case 8154: {
            global::ElleVo.NavViewCore.Grpc.UsblObs subBuilder = new global::ElleVo.NavViewCore.Grpc.UsblObs();
            if (observationCase_ == ObservationOneofCase.UsblObs) {
              subBuilder.MergeFrom(UsblObs);
            }
            input.ReadMessage(subBuilder);
            UsblObs = subBuilder;
            break;
          }
          // Tag 8162, field 1020 (TotalStationObs).
          case 8162: {
            global::ElleVo.NavViewCore.Grpc.TotalStationObs subBuilder = new global::ElleVo.NavViewCore.Grpc.TotalStationObs();
            if (observationCase_ == ObservationOneofCase.TotalStationObs) {
              subBuilder.MergeFrom(TotalStationObs);
            }
            input.ReadMessage(subBuilder);
            TotalStationObs = subBuilder;
            break;
          }
          // Tag 8170, field 1021 (SpeedObs).
          case 8170: {
            global::ElleVo.NavViewCore.Grpc.SpeedObs subBuilder = new global::ElleVo.NavViewCore.Grpc.SpeedObs();
            if (observationCase_ == ObservationOneofCase.SpeedObs) {
              subBuilder.MergeFrom(SpeedObs);
            }
            input.ReadMessage(subBuilder);
            SpeedObs = subBuilder;
            break;
          }
          // Tag 8178, field 1022 (ConductivityObs).
          case 8178: {
            global::ElleVo.NavViewCore.Grpc.ConductivityObs subBuilder = new global::ElleVo.NavViewCore.Grpc.ConductivityObs();
            if (observationCase_ == ObservationOneofCase.ConductivityObs) {
              subBuilder.MergeFrom(ConductivityObs);
            }
            input.ReadMessage(subBuilder);
            ConductivityObs = subBuilder;
            break;
          }
          // Tag 8186, field 1023 (RelativePositionObs).
          case 8186: {
            global::ElleVo.NavViewCore.Grpc.RelativePositionObs subBuilder = new global::ElleVo.NavViewCore.Grpc.RelativePositionObs();
            if (observationCase_ == ObservationOneofCase.RelativePositionObs) {
              subBuilder.MergeFrom(RelativePositionObs);
            }
            input.ReadMessage(subBuilder);
            RelativePositionObs = subBuilder;
            break;
          }
          // Tag 8194, field 1024 (TorqueObs).
          case 8194: {
            global::ElleVo.NavViewCore.Grpc.TorqueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.TorqueObs();
            if (observationCase_ == ObservationOneofCase.TorqueObs) {
              subBuilder.MergeFrom(TorqueObs);
            }
            input.ReadMessage(subBuilder);
            TorqueObs = subBuilder;
            break;
          }
          // Tag 8202, field 1025 (BooleanValueObs).
          case 8202: {
            global::ElleVo.NavViewCore.Grpc.BooleanValueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.BooleanValueObs();
            if (observationCase_ == ObservationOneofCase.BooleanValueObs) {
              subBuilder.MergeFrom(BooleanValueObs);
            }
            input.ReadMessage(subBuilder);
            BooleanValueObs = subBuilder;
            break;
          }
          // Tag 8210, field 1026 (LinearVelocityObs).
          case 8210: {
            global::ElleVo.NavViewCore.Grpc.LinearVelocityObs subBuilder = new global::ElleVo.NavViewCore.Grpc.LinearVelocityObs();
            if (observationCase_ == ObservationOneofCase.LinearVelocityObs) {
              subBuilder.MergeFrom(LinearVelocityObs);
            }
            input.ReadMessage(subBuilder);
            LinearVelocityObs = subBuilder;
            break;
          }
          // Tag 8218, field 1027 (LinearAccelerationObs).
          case 8218: {
            global::ElleVo.NavViewCore.Grpc.LinearAccelerationObs subBuilder = new global::ElleVo.NavViewCore.Grpc.LinearAccelerationObs();
            if (observationCase_ == ObservationOneofCase.LinearAccelerationObs) {
              subBuilder.MergeFrom(LinearAccelerationObs);
            }
            input.ReadMessage(subBuilder);
            LinearAccelerationObs = subBuilder;
            break;
          }
          // Tag 8226, field 1028 (AngularVelocityObs).
          case 8226: {
            global::ElleVo.NavViewCore.Grpc.AngularVelocityObs subBuilder = new global::ElleVo.NavViewCore.Grpc.AngularVelocityObs();
            if (observationCase_ == ObservationOneofCase.AngularVelocityObs) {
              subBuilder.MergeFrom(AngularVelocityObs);
            }
            input.ReadMessage(subBuilder);
            AngularVelocityObs = subBuilder;
            break;
          }
          // Tag 8234, field 1029 (AngularAccelerationObs).
          case 8234: {
            global::ElleVo.NavViewCore.Grpc.AngularAccelerationObs subBuilder = new global::ElleVo.NavViewCore.Grpc.AngularAccelerationObs();
            if (observationCase_ == ObservationOneofCase.AngularAccelerationObs) {
              subBuilder.MergeFrom(AngularAccelerationObs);
            }
            input.ReadMessage(subBuilder);
            AngularAccelerationObs = subBuilder;
            break;
          }
          // Tag 8242, field 1030 (LeverArmObs).
          case 8242: {
            global::ElleVo.NavViewCore.Grpc.LeverArmObs subBuilder = new global::ElleVo.NavViewCore.Grpc.LeverArmObs();
            if (observationCase_ == ObservationOneofCase.LeverArmObs) {
              subBuilder.MergeFrom(LeverArmObs);
            }
            input.ReadMessage(subBuilder);
            LeverArmObs = subBuilder;
            break;
          }
          // Tag 8250, field 1031 (DensityObs).
          case 8250: {
            global::ElleVo.NavViewCore.Grpc.DensityObs subBuilder = new global::ElleVo.NavViewCore.Grpc.DensityObs();
            if (observationCase_ == ObservationOneofCase.DensityObs) {
              subBuilder.MergeFrom(DensityObs);
            }
            input.ReadMessage(subBuilder);
            DensityObs = subBuilder;
            break;
          }
          // Tag 8258, field 1032 (StringValueObs).
          case 8258: {
            global::ElleVo.NavViewCore.Grpc.StringValueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.StringValueObs();
            if (observationCase_ == ObservationOneofCase.StringValueObs) {
              subBuilder.MergeFrom(StringValueObs);
            }
            input.ReadMessage(subBuilder);
            StringValueObs = subBuilder;
            break;
          }
          // Tag 8266, field 1033 (TimeSpanValueObs).
          case 8266: {
            global::ElleVo.NavViewCore.Grpc.TimeSpanValueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.TimeSpanValueObs();
            if (observationCase_ == ObservationOneofCase.TimeSpanValueObs) {
              subBuilder.MergeFrom(TimeSpanValueObs);
            }
            input.ReadMessage(subBuilder);
            TimeSpanValueObs = subBuilder;
            break;
          }
          // Tag 8274, field 1034 (DistanceAngleObs).
          case 8274: {
            global::ElleVo.NavViewCore.Grpc.DistanceAngleObs subBuilder = new global::ElleVo.NavViewCore.Grpc.DistanceAngleObs();
            if (observationCase_ == ObservationOneofCase.DistanceAngleObs) {
              subBuilder.MergeFrom(DistanceAngleObs);
            }
            input.ReadMessage(subBuilder);
            DistanceAngleObs = subBuilder;
            break;
          }
          // Tag 8282, field 1035 (DateTimeValueObs).
          case 8282: {
            global::ElleVo.NavViewCore.Grpc.DateTimeValueObs subBuilder = new global::ElleVo.NavViewCore.Grpc.DateTimeValueObs();
            if (observationCase_ == ObservationOneofCase.DateTimeValueObs) {
              subBuilder.MergeFrom(DateTimeValueObs);
            }
            input.ReadMessage(subBuilder);
            DateTimeValueObs = subBuilder;
            break;
          }
          // Tag 8290, field 1036 (VisualPositionObs).
          case 8290: {
            global::ElleVo.NavViewCore.Grpc.VisualPositionObs subBuilder = new global::ElleVo.NavViewCore.Grpc.VisualPositionObs();
            if (observationCase_ == ObservationOneofCase.VisualPositionObs) {
              subBuilder.MergeFrom(VisualPositionObs);
            }
            input.ReadMessage(subBuilder);
            VisualPositionObs = subBuilder;
            break;
          }
          // Tag 8298, field 1037 (MultibeamObs). Whichever oneof tag is read last decides the
          // final case, because each assignment replaces the previous case.
          case 8298: {
            global::ElleVo.NavViewCore.Grpc.MultibeamObs subBuilder = new global::ElleVo.NavViewCore.Grpc.MultibeamObs();
            if (observationCase_ == ObservationOneofCase.MultibeamObs) {
              subBuilder.MergeFrom(MultibeamObs);
            }
            input.ReadMessage(subBuilder);
            MultibeamObs = subBuilder;
            break;
          }
        }
      }
    }

  }

  #endregion
}
