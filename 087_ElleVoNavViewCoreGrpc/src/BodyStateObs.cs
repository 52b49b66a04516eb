/*
 * Defines BodyStateObs, a protobuf message grouping six observation sub-messages (geographic 2D,
 * elevation, heading, pitch/roll, linear and angular velocity), each paired with its own
 * Timestamp, plus three optional float covariances and a string-to-string map. Outgoing data flows
 * WriteTo → InternalWriteTo, which must emit exactly the bytes CalculateSize predicts. Incoming
 * data flows through Parser or MergeFrom(CodedInputStream) → InternalMergeFrom, which dispatches
 * on wire tags. The covariance properties, GetHashCode, InternalWriteTo, CalculateSize and
 * MergeFrom share the _hasBits0 presence mask, while a sub-message counts as present when its
 * reference is non-null. Unrecognised tags are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Grpc {
  #region Messages
  /// <summary>
  /// Sealed message type implementing IMessage&lt;T&gt; for the stream-based API and
  /// IBufferMessage, so the library can call the ref-struct InternalWriteTo and InternalMergeFrom
  /// paths directly.
  /// </summary>
  public sealed class BodyStateObs : pb::IMessage<BodyStateObs>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory returns a fresh empty instance for each parse, so parsed
    /// messages never share state through this field.
    /// </summary>
    private static readonly pb::MessageParser<BodyStateObs> _parser = new pb::MessageParser<BodyStateObs>(() => new BodyStateObs());
    /// <summary>
    /// Holds fields read from the wire whose tags match no case in InternalMergeFrom. It stays null
    /// until the first such field arrives, and every method here checks it for null or hands it to
    /// UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence mask for the three float covariances: bit 1 is covariance_xy, bit 2 covariance_xz,
    /// bit 4 covariance_yz. A float whose bit is clear reads as 0 and is neither written nor
    /// hashed, so the bit, not the stored value, decides whether the field exists.
    /// </summary>
    private int _hasBits0;
    /// <summary>Field number for the "geographic_2d_obs_timestamp" field.</summary>
    public const int Geographic2DObsTimestampFieldNumber = 10;
    /// <summary>
    /// Each observation below is stored beside its own Timestamp as a separate nullable field, and
    /// null means absent. The two members of a pair are tracked independently, so a message may
    /// carry an observation without its timestamp, or the reverse.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp geographic2DObsTimestamp_;
    /// <summary>Field number for the "geographic_2d_obs" field.</summary>
    public const int Geographic2DObsFieldNumber = 11;
    private global::ElleVo.NavViewCore.Grpc.Geographic2DObs geographic2DObs_;
    /// <summary>Field number for the "elevation_obs_timestamp" field.</summary>
    public const int ElevationObsTimestampFieldNumber = 12;
    private global::Google.Protobuf.WellKnownTypes.Timestamp elevationObsTimestamp_;
    /// <summary>Field number for the "elevation_obs" field.</summary>
    public const int ElevationObsFieldNumber = 13;
    private global::ElleVo.NavViewCore.Grpc.ElevationObs elevationObs_;
    /// <summary>Field number for the "heading_obs_timestamp" field.</summary>
    public const int HeadingObsTimestampFieldNumber = 14;
    private global::Google.Protobuf.WellKnownTypes.Timestamp headingObsTimestamp_;
    /// <summary>Field number for the "heading_obs" field.</summary>
    public const int HeadingObsFieldNumber = 15;
    private global::ElleVo.NavViewCore.Grpc.HeadingObs headingObs_;
    /// <summary>Field number for the "pitch_roll_obs_timestamp" field.</summary>
    public const int PitchRollObsTimestampFieldNumber = 16;
    private global::Google.Protobuf.WellKnownTypes.Timestamp pitchRollObsTimestamp_;
    /// <summary>Field number for the "pitch_roll_obs" field.</summary>
    public const int PitchRollObsFieldNumber = 17;
    private global::ElleVo.NavViewCore.Grpc.PitchRollObs pitchRollObs_;
    /// <summary>Field number for the "linear_velocity_obs_timestamp" field.</summary>
    public const int LinearVelocityObsTimestampFieldNumber = 18;
    private global::Google.Protobuf.WellKnownTypes.Timestamp linearVelocityObsTimestamp_;
    /// <summary>Field number for the "linear_velocity_obs" field.</summary>
    public const int LinearVelocityObsFieldNumber = 19;
    private global::ElleVo.NavViewCore.Grpc.LinearVelocityObs linearVelocityObs_;
    /// <summary>Field number for the "angular_velocity_obs_timestamp" field.</summary>
    public const int AngularVelocityObsTimestampFieldNumber = 20;
    private global::Google.Protobuf.WellKnownTypes.Timestamp angularVelocityObsTimestamp_;
    /// <summary>Field number for the "angular_velocity_obs" field.</summary>
    public const int AngularVelocityObsFieldNumber = 21;
    private global::ElleVo.NavViewCore.Grpc.AngularVelocityObs angularVelocityObs_;
    /// <summary>Field number for the "covariance_xy" field.</summary>
    public const int CovarianceXYFieldNumber = 30;
    /// <summary>
    /// Backing value for CovarianceXY. It is meaningful only while bit 1 of _hasBits0 is set,
    /// because ClearCovarianceXY drops the bit but leaves this value in place.
    /// </summary>
    private float covarianceXY_;
    /// <summary>Field number for the "covariance_xz" field.</summary>
    public const int CovarianceXZFieldNumber = 31;
    private float covarianceXZ_;
    /// <summary>Field number for the "covariance_yz" field.</summary>
    public const int CovarianceYZFieldNumber = 32;
    private float covarianceYZ_;
    /// <summary>Field number for the "additional_data" field.</summary>
    public const int AdditionalDataFieldNumber = 40;
    /// <summary>
    /// Codec for the additional_data map. Each entry is a nested record with key tag 10 (field 1,
    /// length-delimited) and value tag 18 (field 2, length-delimited). The whole entry is framed by
    /// tag 322, which is field 40 times 8 plus wire type 2 (40 × 8 + 2 = 322).
    /// </summary>
    private static readonly pbc::MapField<string, string>.Codec _map_additionalData_codec
        = new pbc::MapField<string, string>.Codec(pb::FieldCodec.ForString(10U, ""), pb::FieldCodec.ForString(18U, ""), 322U);
    /// <summary>
    /// Readonly map instance owned by this message. Callers edit it through AdditionalData rather
    /// than replacing it, and the copy constructor is the only place that assigns a different
    /// instance.
    /// </summary>
    private readonly pbc::MapField<string, string> additionalData_ = new pbc::MapField<string, string>();

    /// <summary>
    /// Entry point for decoding: the parser creates an empty BodyStateObs and fills it through the
    /// MergeFrom paths below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<BodyStateObs> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Returns entry 42 of the message types listed by ObservationsReflection.Descriptor.
      // JsonFormatter in ToString reads field names through this descriptor.
      get { return global::ElleVo.NavViewCore.Grpc.ObservationsReflection.Descriptor.MessageTypes[42]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BodyStateObs() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BodyStateObs(BodyStateObs other) : this() {
      // Copies the presence mask first, so the three covariances keep their set or unset state.
      // The float values below are copied raw, including any value a Clear call left behind under
      // a cleared bit.
      _hasBits0 = other._hasBits0;
      // Each sub-message and Timestamp is deep-copied with Clone when present, so later edits to
      // the copy never reach other's nested objects. A null stays null, keeping the field absent
      // in the copy.
      geographic2DObsTimestamp_ = other.geographic2DObsTimestamp_ != null ? other.geographic2DObsTimestamp_.Clone() : null;
      geographic2DObs_ = other.geographic2DObs_ != null ? other.geographic2DObs_.Clone() : null;
      elevationObsTimestamp_ = other.elevationObsTimestamp_ != null ? other.elevationObsTimestamp_.Clone() : null;
      elevationObs_ = other.elevationObs_ != null ? other.elevationObs_.Clone() : null;
      headingObsTimestamp_ = other.headingObsTimestamp_ != null ? other.headingObsTimestamp_.Clone() : null;
      headingObs_ = other.headingObs_ != null ? other.headingObs_.Clone() : null;
      pitchRollObsTimestamp_ = other.pitchRollObsTimestamp_ != null ? other.pitchRollObsTimestamp_.Clone() : null;
      pitchRollObs_ = other.pitchRollObs_ != null ? other.pitchRollObs_.Clone() : null;
      linearVelocityObsTimestamp_ = other.linearVelocityObsTimestamp_ != null ? other.linearVelocityObsTimestamp_.Clone() : null;
      linearVelocityObs_ = other.linearVelocityObs_ != null ? other.linearVelocityObs_.Clone() : null;
      angularVelocityObsTimestamp_ = other.angularVelocityObsTimestamp_ != null ? other.angularVelocityObsTimestamp_.Clone() : null;
      angularVelocityObs_ = other.angularVelocityObs_ != null ? other.angularVelocityObs_.Clone() : null;
      covarianceXY_ = other.covarianceXY_;
      covarianceXZ_ = other.covarianceXZ_;
      covarianceYZ_ = other.covarianceYZ_;
      // The map is cloned rather than shared, so adding or removing entries on the copy does not
      // change other.
      additionalData_ = other.additionalData_.Clone();
      // Unknown fields are copied too, so fields this type does not recognise survive cloning and
      // a later re-serialisation.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public BodyStateObs Clone() {
      // Deep copy built by the copy constructor above; changing the result leaves this instance
      // untouched.
      return new BodyStateObs(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Geographic2DObsTimestamp {
      get { return geographic2DObsTimestamp_; }
      // The setter stores the reference as given, with no copy, so the message shares the
      // Timestamp object with the caller. Assigning null makes the field absent, and
      // InternalWriteTo then skips it. The other sub-message properties below follow the same
      // rule.
      set {
        geographic2DObsTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.Geographic2DObs Geographic2DObs {
      get { return geographic2DObs_; }
      set {
        geographic2DObs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp ElevationObsTimestamp {
      get { return elevationObsTimestamp_; }
      set {
        elevationObsTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.ElevationObs ElevationObs {
      get { return elevationObs_; }
      set {
        elevationObs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp HeadingObsTimestamp {
      get { return headingObsTimestamp_; }
      set {
        headingObsTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.HeadingObs HeadingObs {
      get { return headingObs_; }
      set {
        headingObs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp PitchRollObsTimestamp {
      get { return pitchRollObsTimestamp_; }
      set {
        pitchRollObsTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.PitchRollObs PitchRollObs {
      get { return pitchRollObs_; }
      set {
        pitchRollObs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LinearVelocityObsTimestamp {
      get { return linearVelocityObsTimestamp_; }
      set {
        linearVelocityObsTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.LinearVelocityObs LinearVelocityObs {
      get { return linearVelocityObs_; }
      set {
        linearVelocityObs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp AngularVelocityObsTimestamp {
      get { return angularVelocityObsTimestamp_; }
      set {
        angularVelocityObsTimestamp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.AngularVelocityObs AngularVelocityObs {
      get { return angularVelocityObs_; }
      set {
        angularVelocityObs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float CovarianceXY {
      // Returns 0 whenever bit 1 is clear, even if covarianceXY_ still holds an older value. An
      // unset field and one explicitly set to 0 therefore read the same, and HasCovarianceXY is
      // the only way to tell them apart.
      get { if ((_hasBits0 & 1) != 0) { return covarianceXY_; } else { return 0F; } }
      set {
        // Any assignment, including 0, marks the field present. It will then be written under tag
        // 245 and counted as 6 bytes by CalculateSize.
        _hasBits0 |= 1;
        covarianceXY_ = value;
      }
    }
    /// <summary>Gets whether the "covariance_xy" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasCovarianceXY {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "covariance_xy" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCovarianceXY() {
      // Clears only bit 1 and leaves covarianceXY_ holding its old value. That value stays hidden
      // because the getter, InternalWriteTo, CalculateSize and GetHashCode all test the bit first.
      _hasBits0 &= ~1;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float CovarianceXZ {
      // Uses bit 2 of _hasBits0 exactly as CovarianceXY uses bit 1, with the same zero-when-unset
      // reading.
      get { if ((_hasBits0 & 2) != 0) { return covarianceXZ_; } else { return 0F; } }
      set {
        _hasBits0 |= 2;
        covarianceXZ_ = value;
      }
    }
    /// <summary>Gets whether the "covariance_xz" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasCovarianceXZ {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "covariance_xz" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCovarianceXZ() {
      _hasBits0 &= ~2;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float CovarianceYZ {
      // Uses bit 4. The three masks must stay distinct, or clearing one covariance would also
      // erase another's presence.
      get { if ((_hasBits0 & 4) != 0) { return covarianceYZ_; } else { return 0F; } }
      set {
        _hasBits0 |= 4;
        covarianceYZ_ = value;
      }
    }
    /// <summary>Gets whether the "covariance_yz" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasCovarianceYZ {
      get { return (_hasBits0 & 4) != 0; }
    }
    /// <summary>Clears the value of the "covariance_yz" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCovarianceYZ() {
      _hasBits0 &= ~4;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::MapField<string, string> AdditionalData {
      // Getter only, so the map can be edited in place but never replaced. Entries added here are
      // written under field 40 by InternalWriteTo.
      get { return additionalData_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any object that is not a BodyStateObs becomes null through the as cast and therefore
      // compares unequal.
      return Equals(other as BodyStateObs);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(BodyStateObs other) {
      // A null argument is never equal, and the same reference is always equal without any field
      // comparison.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and otherwise calls the sub-message's own Equals,
      // so value equality reaches nested messages. The first mismatch returns false.
      if (!object.Equals(Geographic2DObsTimestamp, other.Geographic2DObsTimestamp)) return false;
      if (!object.Equals(Geographic2DObs, other.Geographic2DObs)) return false;
      if (!object.Equals(ElevationObsTimestamp, other.ElevationObsTimestamp)) return false;
      if (!object.Equals(ElevationObs, other.ElevationObs)) return false;
      if (!object.Equals(HeadingObsTimestamp, other.HeadingObsTimestamp)) return false;
      if (!object.Equals(HeadingObs, other.HeadingObs)) return false;
      if (!object.Equals(PitchRollObsTimestamp, other.PitchRollObsTimestamp)) return false;
      if (!object.Equals(PitchRollObs, other.PitchRollObs)) return false;
      if (!object.Equals(LinearVelocityObsTimestamp, other.LinearVelocityObsTimestamp)) return false;
      if (!object.Equals(LinearVelocityObs, other.LinearVelocityObs)) return false;
      if (!object.Equals(AngularVelocityObsTimestamp, other.AngularVelocityObsTimestamp)) return false;
      if (!object.Equals(AngularVelocityObs, other.AngularVelocityObs)) return false;
      // Floats compare by bit pattern: two NaNs with identical bits are equal, while 0.0 and -0.0
      // are not, unlike with the == operator.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CovarianceXY, other.CovarianceXY)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CovarianceXZ, other.CovarianceXZ)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CovarianceYZ, other.CovarianceYZ)) return false;
      // The maps are compared by their key/value contents.
      if (!AdditionalData.Equals(other.AdditionalData)) return false;
      // Unknown fields are compared as well, so two messages that differ only in unrecognised tags
      // are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each present field. Absent sub-messages and unset
      // covariances contribute nothing, and XOR makes the result independent of the order of these
      // steps.
      int hash = 1;
      if (geographic2DObsTimestamp_ != null) hash ^= Geographic2DObsTimestamp.GetHashCode();
      if (geographic2DObs_ != null) hash ^= Geographic2DObs.GetHashCode();
      if (elevationObsTimestamp_ != null) hash ^= ElevationObsTimestamp.GetHashCode();
      if (elevationObs_ != null) hash ^= ElevationObs.GetHashCode();
      if (headingObsTimestamp_ != null) hash ^= HeadingObsTimestamp.GetHashCode();
      if (headingObs_ != null) hash ^= HeadingObs.GetHashCode();
      if (pitchRollObsTimestamp_ != null) hash ^= PitchRollObsTimestamp.GetHashCode();
      if (pitchRollObs_ != null) hash ^= PitchRollObs.GetHashCode();
      if (linearVelocityObsTimestamp_ != null) hash ^= LinearVelocityObsTimestamp.GetHashCode();
      if (linearVelocityObs_ != null) hash ^= LinearVelocityObs.GetHashCode();
      if (angularVelocityObsTimestamp_ != null) hash ^= AngularVelocityObsTimestamp.GetHashCode();
      if (angularVelocityObs_ != null) hash ^= AngularVelocityObs.GetHashCode();
      // Covariances are hashed only while their presence bit is set, using the same bitwise
      // comparer that Equals uses.
      if (HasCovarianceXY) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CovarianceXY);
      if (HasCovarianceXZ) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CovarianceXZ);
      if (HasCovarianceYZ) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CovarianceYZ);
      // The map is always hashed, whether or not it holds entries.
      hash ^= AdditionalData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as diagnostic JSON, using the descriptor's field names.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage hands this message to InternalWriteTo below through the buffer-based write
      // path.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, each only if present. Every tag is
      // field number × 8 + wire type: 82 is field 10 with wire type 2 (length-delimited), 90 is
      // field 11, and so on in steps of 8 up to 122 for field 15.
      if (geographic2DObsTimestamp_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Geographic2DObsTimestamp);
      }
      if (geographic2DObs_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(Geographic2DObs);
      }
      if (elevationObsTimestamp_ != null) {
        output.WriteRawTag(98);
        output.WriteMessage(ElevationObsTimestamp);
      }
      if (elevationObs_ != null) {
        output.WriteRawTag(106);
        output.WriteMessage(ElevationObs);
      }
      if (headingObsTimestamp_ != null) {
        output.WriteRawTag(114);
        output.WriteMessage(HeadingObsTimestamp);
      }
      if (headingObs_ != null) {
        output.WriteRawTag(122);
        output.WriteMessage(HeadingObs);
      }
      if (pitchRollObsTimestamp_ != null) {
        // From field 16 on, the tag no longer fits in one varint byte. 16 × 8 + 2 = 130 is encoded
        // as the bytes 130 and 1: the low seven bits (2) with the continuation bit set, then 1 ×
        // 128. This is why CalculateSize adds 2 rather than 1 for these fields.
        output.WriteRawTag(130, 1);
        output.WriteMessage(PitchRollObsTimestamp);
      }
      if (pitchRollObs_ != null) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(PitchRollObs);
      }
      if (linearVelocityObsTimestamp_ != null) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(LinearVelocityObsTimestamp);
      }
      if (linearVelocityObs_ != null) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(LinearVelocityObs);
      }
      if (angularVelocityObsTimestamp_ != null) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(AngularVelocityObsTimestamp);
      }
      if (angularVelocityObs_ != null) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(AngularVelocityObs);
      }
      if (HasCovarianceXY) {
        // Covariances use wire type 5 (fixed 32-bit). 30 × 8 + 5 = 245, which is 117 + 128 and so
        // encodes as the bytes 245, 1. WriteFloat then emits exactly four payload bytes.
        output.WriteRawTag(245, 1);
        output.WriteFloat(CovarianceXY);
      }
      if (HasCovarianceXZ) {
        output.WriteRawTag(253, 1);
        output.WriteFloat(CovarianceXZ);
      }
      if (HasCovarianceYZ) {
        // Likewise 31 × 8 + 5 = 253 for XZ above. For YZ, 32 × 8 + 5 = 261 = 5 + 2 × 128, which
        // encodes as the bytes 133, 2.
        output.WriteRawTag(133, 2);
        output.WriteFloat(CovarianceYZ);
      }
      // Each map entry is written as its own length-delimited record under tag 322; an empty map
      // writes nothing.
      additionalData_.WriteTo(ref output, _map_additionalData_codec);
      // Unrecognised fields read earlier are re-emitted after the known ones, so they survive a
      // parse-and-write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must agree with InternalWriteTo byte for byte. When this message is nested, the value
      // becomes its length prefix, so a mismatch would corrupt the bytes that follow.
      int size = 0;
      if (geographic2DObsTimestamp_ != null) {
        // 1 is the one-byte tag used for fields 10 to 15. ComputeMessageSize adds the varint
        // length prefix to the nested message's own size.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Geographic2DObsTimestamp);
      }
      if (geographic2DObs_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Geographic2DObs);
      }
      if (elevationObsTimestamp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ElevationObsTimestamp);
      }
      if (elevationObs_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ElevationObs);
      }
      if (headingObsTimestamp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HeadingObsTimestamp);
      }
      if (headingObs_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HeadingObs);
      }
      if (pitchRollObsTimestamp_ != null) {
        // 2 bytes of tag for fields 16 and above, matching two-byte tags such as 130, 1 in
        // InternalWriteTo.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PitchRollObsTimestamp);
      }
      if (pitchRollObs_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PitchRollObs);
      }
      if (linearVelocityObsTimestamp_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LinearVelocityObsTimestamp);
      }
      if (linearVelocityObs_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LinearVelocityObs);
      }
      if (angularVelocityObsTimestamp_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngularVelocityObsTimestamp);
      }
      if (angularVelocityObs_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AngularVelocityObs);
      }
      if (HasCovarianceXY) {
        // A 2-byte tag plus 4 bytes of fixed32 payload, so each set covariance adds 6 bytes
        // whatever its value.
        size += 2 + 4;
      }
      if (HasCovarianceXZ) {
        size += 2 + 4;
      }
      if (HasCovarianceYZ) {
        size += 2 + 4;
      }
      // The map codec sizes every entry, including its tag and length prefix; an empty map adds 0.
      size += additionalData_.CalculateSize(_map_additionalData_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(BodyStateObs other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      if (other.geographic2DObsTimestamp_ != null) {
        // When other has a sub-message, this side gets an empty instance if it has none and then
        // merges into it. Fields set on both sides are therefore combined recursively rather than
        // replaced wholesale, and this message never holds a reference into other. A field absent
        // in other leaves this side unchanged.
        if (geographic2DObsTimestamp_ == null) {
          Geographic2DObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Geographic2DObsTimestamp.MergeFrom(other.Geographic2DObsTimestamp);
      }
      if (other.geographic2DObs_ != null) {
        if (geographic2DObs_ == null) {
          Geographic2DObs = new global::ElleVo.NavViewCore.Grpc.Geographic2DObs();
        }
        Geographic2DObs.MergeFrom(other.Geographic2DObs);
      }
      if (other.elevationObsTimestamp_ != null) {
        if (elevationObsTimestamp_ == null) {
          ElevationObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        ElevationObsTimestamp.MergeFrom(other.ElevationObsTimestamp);
      }
      if (other.elevationObs_ != null) {
        if (elevationObs_ == null) {
          ElevationObs = new global::ElleVo.NavViewCore.Grpc.ElevationObs();
        }
        ElevationObs.MergeFrom(other.ElevationObs);
      }
      if (other.headingObsTimestamp_ != null) {
        if (headingObsTimestamp_ == null) {
          HeadingObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        HeadingObsTimestamp.MergeFrom(other.HeadingObsTimestamp);
      }
      if (other.headingObs_ != null) {
        if (headingObs_ == null) {
          HeadingObs = new global::ElleVo.NavViewCore.Grpc.HeadingObs();
        }
        HeadingObs.MergeFrom(other.HeadingObs);
      }
      if (other.pitchRollObsTimestamp_ != null) {
        if (pitchRollObsTimestamp_ == null) {
          PitchRollObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        PitchRollObsTimestamp.MergeFrom(other.PitchRollObsTimestamp);
      }
      if (other.pitchRollObs_ != null) {
        if (pitchRollObs_ == null) {
          PitchRollObs = new global::ElleVo.NavViewCore.Grpc.PitchRollObs();
        }
        PitchRollObs.MergeFrom(other.PitchRollObs);
      }
      if (other.linearVelocityObsTimestamp_ != null) {
        if (linearVelocityObsTimestamp_ == null) {
          LinearVelocityObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LinearVelocityObsTimestamp.MergeFrom(other.LinearVelocityObsTimestamp);
      }
      if (other.linearVelocityObs_ != null) {
        if (linearVelocityObs_ == null) {
          LinearVelocityObs = new global::ElleVo.NavViewCore.Grpc.LinearVelocityObs();
        }
        LinearVelocityObs.MergeFrom(other.LinearVelocityObs);
      }
      if (other.angularVelocityObsTimestamp_ != null) {
        if (angularVelocityObsTimestamp_ == null) {
          AngularVelocityObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        AngularVelocityObsTimestamp.MergeFrom(other.AngularVelocityObsTimestamp);
      }
      if (other.angularVelocityObs_ != null) {
        if (angularVelocityObs_ == null) {
          AngularVelocityObs = new global::ElleVo.NavViewCore.Grpc.AngularVelocityObs();
        }
        AngularVelocityObs.MergeFrom(other.AngularVelocityObs);
      }
      // Covariances are copied only when set in other, and the property setter marks them present
      // here too. A covariance unset in other never clears one that is set here.
      if (other.HasCovarianceXY) {
        CovarianceXY = other.CovarianceXY;
      }
      if (other.HasCovarianceXZ) {
        CovarianceXZ = other.CovarianceXZ;
      }
      if (other.HasCovarianceYZ) {
        CovarianceYZ = other.CovarianceYZ;
      }
      // Entries from other's map are added into this message's map.
      additionalData_.Add(other.additionalData_);
      // Unknown fields from both messages are combined into this message's set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage runs InternalMergeFrom. Calling it on a message that already holds data
      // merges the input into it rather than resetting it, following the rules below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0, which marks the end of this message's input.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag with no case below is stored as an unknown field rather than rejected. This
            // includes a known field number arriving with an unexpected wire type, because that
            // produces a different tag value.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 82: {
            // A repeated occurrence of the same sub-message tag merges into the instance already
            // present instead of replacing it. The same applies to every message case below.
            if (geographic2DObsTimestamp_ == null) {
              Geographic2DObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Geographic2DObsTimestamp);
            break;
          }
          case 90: {
            if (geographic2DObs_ == null) {
              Geographic2DObs = new global::ElleVo.NavViewCore.Grpc.Geographic2DObs();
            }
            input.ReadMessage(Geographic2DObs);
            break;
          }
          case 98: {
            if (elevationObsTimestamp_ == null) {
              ElevationObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(ElevationObsTimestamp);
            break;
          }
          case 106: {
            if (elevationObs_ == null) {
              ElevationObs = new global::ElleVo.NavViewCore.Grpc.ElevationObs();
            }
            input.ReadMessage(ElevationObs);
            break;
          }
          case 114: {
            if (headingObsTimestamp_ == null) {
              HeadingObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(HeadingObsTimestamp);
            break;
          }
          case 122: {
            if (headingObs_ == null) {
              HeadingObs = new global::ElleVo.NavViewCore.Grpc.HeadingObs();
            }
            input.ReadMessage(HeadingObs);
            break;
          }
          // ReadTag returns the full decoded varint, so the two bytes 130, 1 written for field 16
          // arrive here as 130 (16 × 8 + 2). Every case label is therefore a plain field × 8 +
          // wire type value.
          case 130: {
            if (pitchRollObsTimestamp_ == null) {
              PitchRollObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(PitchRollObsTimestamp);
            break;
          }
          case 138: {
            if (pitchRollObs_ == null) {
              PitchRollObs = new global::ElleVo.NavViewCore.Grpc.PitchRollObs();
            }
            input.ReadMessage(PitchRollObs);
            break;
          }
          case 146: {
            if (linearVelocityObsTimestamp_ == null) {
              LinearVelocityObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LinearVelocityObsTimestamp);
            break;
          }
          case 154: {
            if (linearVelocityObs_ == null) {
              LinearVelocityObs = new global::ElleVo.NavViewCore.Grpc.LinearVelocityObs();
            }
            input.ReadMessage(LinearVelocityObs);
            break;
          }
          case 162: {
            if (angularVelocityObsTimestamp_ == null) {
              AngularVelocityObsTimestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(AngularVelocityObsTimestamp);
            break;
          }
          case 170: {
            if (angularVelocityObs_ == null) {
              AngularVelocityObs = new global::ElleVo.NavViewCore.Grpc.AngularVelocityObs();
            }
            input.ReadMessage(AngularVelocityObs);
            break;
          }
          // Setting through the property also sets the presence bit. If the tag appears more than
          // once, the last value read wins.
          case 245: {
            CovarianceXY = input.ReadFloat();
            break;
          }
          case 253: {
            CovarianceXZ = input.ReadFloat();
            break;
          }
          // 261 = 32 × 8 + 5, the tag for covariance_yz.
          case 261: {
            CovarianceYZ = input.ReadFloat();
            break;
          }
          case 322: {
            // Each occurrence of tag 322 carries one key/value entry, decoded with the same codec
            // used for writing.
            additionalData_.AddEntriesFrom(ref input, _map_additionalData_codec);
            break;
          }
        }
      }
    }

  }

}
#endregion


#endregion Designer generated code
