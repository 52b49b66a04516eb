/*
 * Holds one observation made of a marker identifier string, an integer trust value and twelve
 * optional doubles named for position, orientation and their standard deviations, and converts it
 * to and from the protobuf binary format. The optional doubles are kept as nullable values, so
 * "not set" (null) is different from 0, and each one is encoded through its own static wrapper
 * codec. Writing runs WriteTo into InternalWriteTo, and CalculateSize must count exactly the
 * fields InternalWriteTo emits. Reading runs Parser or MergeFrom(CodedInputStream) into
 * InternalMergeFrom, which keeps unrecognised tags in _unknownFields. Equals, GetHashCode, the
 * copy constructor and both merge paths each cover every field plus _unknownFields, so a new field
 * has to be added to all of them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Grpc {

  /// <summary>
  /// Implementing IBufferMessage lets the protobuf runtime call the span-based InternalWriteTo and
  /// InternalMergeFrom below instead of stream-based code.
  /// </summary>
  public sealed class VisualPositionObs : pb::IMessage<VisualPositionObs>
      , pb::IBufferMessage
  {
    /// <summary>Field number for the "markerId" field.</summary>
    public const int MarkerIdFieldNumber = 2;
    /// <summary>
    /// Starts as the empty string, never null, so MarkerId.Length can be read in GetHashCode,
    /// InternalWriteTo, CalculateSize and MergeFrom without a null check.
    /// </summary>
    private string markerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string MarkerId {
      get { return markerId_; }
      set {
        // Assigning null throws instead of storing it, which keeps the non-null rule that the
        // Length checks elsewhere rely on.
        markerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "trust" field.</summary>
    public const int TrustFieldNumber = 3;
    /// <summary>
    /// A plain int with no presence tracking: 0 counts as "unset", so a trust of 0 is never written
    /// and is never copied by MergeFrom(VisualPositionObs).
    /// </summary>
    private int trust_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Trust {
      get { return trust_; }
      set {
        trust_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 4;
    /// <summary>
    /// Null means the field is absent from the message; a stored 0 is still present and is still
    /// serialized, unlike Trust.
    /// </summary>
    private double? x_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? X {
      get { return x_; }
      set {
        x_ = value;
      }
    }

    /// <summary>Field number for the "y" field.</summary>
    public const int YFieldNumber = 5;
    private double? y_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Y {
      get { return y_; }
      set {
        y_ = value;
      }
    }

    /// <summary>Field number for the "z" field.</summary>
    public const int ZFieldNumber = 6;
    private double? z_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Z {
      get { return z_; }
      set {
        z_ = value;
      }
    }

    /// <summary>Field number for the "roll" field.</summary>
    public const int RollFieldNumber = 7;
    private double? roll_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Roll {
      get { return roll_; }
      set {
        roll_ = value;
      }
    }

    /// <summary>Field number for the "pitch" field.</summary>
    public const int PitchFieldNumber = 8;
    private double? pitch_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Pitch {
      get { return pitch_; }
      set {
        pitch_ = value;
      }
    }

    /// <summary>Field number for the "yaw" field.</summary>
    public const int YawFieldNumber = 9;
    private double? yaw_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Yaw {
      get { return yaw_; }
      set {
        yaw_ = value;
      }
    }

    /// <summary>Field number for the "xStdDev" field.</summary>
    public const int XStdDevFieldNumber = 10;
    private double? xStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? XStdDev {
      get { return xStdDev_; }
      set {
        xStdDev_ = value;
      }
    }

    /// <summary>Field number for the "yStdDev" field.</summary>
    public const int YStdDevFieldNumber = 11;
    private double? yStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? YStdDev {
      get { return yStdDev_; }
      set {
        yStdDev_ = value;
      }
    }

    /// <summary>Field number for the "zStdDev" field.</summary>
    public const int ZStdDevFieldNumber = 12;
    private double? zStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? ZStdDev {
      get { return zStdDev_; }
      set {
        zStdDev_ = value;
      }
    }

    /// <summary>Field number for the "rollStdDev" field.</summary>
    public const int RollStdDevFieldNumber = 13;
    private double? rollStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? RollStdDev {
      get { return rollStdDev_; }
      set {
        rollStdDev_ = value;
      }
    }

    /// <summary>Field number for the "pitchStdDev" field.</summary>
    public const int PitchStdDevFieldNumber = 14;
    private double? pitchStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? PitchStdDev {
      get { return pitchStdDev_; }
      set {
        pitchStdDev_ = value;
      }
    }

    /// <summary>Field number for the "yawStdDev" field.</summary>
    public const int YawStdDevFieldNumber = 15;
    private double? yawStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? YawStdDev {
      get { return yawStdDev_; }
      set {
        yawStdDev_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A non-VisualPositionObs argument becomes null through the "as" cast and falls into the
      // null branch of the typed overload, which returns false.
      return Equals(other as VisualPositionObs);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(VisualPositionObs other) {
      // The null check comes before any field access, so comparing against null never dereferences
      // other.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String equality here is ordinal and by value. Trust is compared as a plain int.
      if (MarkerId != other.MarkerId) return false;
      if (Trust != other.Trust) return false;
      // Uses bit patterns instead of ==, so NaN equals a NaN with the same bits, 0.0 and -0.0 are
      // unequal, and two nulls are equal. A null and a 0.0 are unequal, which matches the presence
      // rule.
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Y, other.Y)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Z, other.Z)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Roll, other.Roll)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Pitch, other.Pitch)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Yaw, other.Yaw)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(XStdDev, other.XStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(YStdDev, other.YStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(ZStdDev, other.ZStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(RollStdDev, other.RollStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(PitchStdDev, other.PitchStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(YawStdDev, other.YawStdDev)) return false;
      // Unknown fields take part in equality, so two messages with the same known fields but
      // different unrecognised data from the wire are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only fields that are set or non-default. An all-default message
      // with no unknown fields therefore hashes to 1, matching Equals, which treats all such
      // messages as equal.
      int hash = 1;
      if (MarkerId.Length != 0) hash ^= MarkerId.GetHashCode();
      if (Trust != 0) hash ^= Trust.GetHashCode();
      // Hashes through the same bitwise comparer as Equals, so values that Equals treats as equal,
      // such as matching NaN bit patterns, also hash the same.
      if (x_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(X);
      if (y_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Y);
      if (z_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Z);
      if (roll_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Roll);
      if (pitch_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Pitch);
      if (yaw_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Yaw);
      if (xStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(XStdDev);
      if (yStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(YStdDev);
      if (zStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(ZStdDev);
      if (rollStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(RollStdDev);
      if (pitchStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(PitchStdDev);
      if (yawStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(YawStdDev);
      // Included so the hash stays consistent with Equals, which also compares _unknownFields.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the diagnostic JSON form of the message rather than the binary encoding. It is
      // meant for logs and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the runtime, which ends up in InternalWriteTo below through the
      // IBufferMessage interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order (2 to 15), with unknown fields last. An
      // empty MarkerId and a zero Trust are skipped entirely, so they cost no bytes.
      if (MarkerId.Length != 0) {
        // 18 is the wire tag for field 2 with the length-delimited wire type: (2 << 3) | 2. The
        // string follows as a length prefix and its UTF-8 bytes.
        output.WriteRawTag(18);
        output.WriteString(MarkerId);
      }
      if (Trust != 0) {
        // 24 is field 3 with the varint wire type: (3 << 3) | 0. A negative Trust is written as a
        // 10-byte varint because int32 is sign-extended.
        output.WriteRawTag(24);
        output.WriteInt32(Trust);
      }
      if (x_ != null) {
        // The codec writes tag 34 ((4 << 3) | 2) followed by a nested wrapper message holding the
        // double. For a non-zero X that is 1 tag byte, 1 length byte (9), 1 inner tag byte and 8
        // value bytes, 11 bytes in all.
        _single_x_codec.WriteTagAndValue(ref output, X);
      }
      if (y_ != null) {
        _single_y_codec.WriteTagAndValue(ref output, Y);
      }
      if (z_ != null) {
        _single_z_codec.WriteTagAndValue(ref output, Z);
      }
      if (roll_ != null) {
        _single_roll_codec.WriteTagAndValue(ref output, Roll);
      }
      if (pitch_ != null) {
        _single_pitch_codec.WriteTagAndValue(ref output, Pitch);
      }
      if (yaw_ != null) {
        _single_yaw_codec.WriteTagAndValue(ref output, Yaw);
      }
      if (xStdDev_ != null) {
        _single_xStdDev_codec.WriteTagAndValue(ref output, XStdDev);
      }
      if (yStdDev_ != null) {
        _single_yStdDev_codec.WriteTagAndValue(ref output, YStdDev);
      }
      if (zStdDev_ != null) {
        _single_zStdDev_codec.WriteTagAndValue(ref output, ZStdDev);
      }
      if (rollStdDev_ != null) {
        _single_rollStdDev_codec.WriteTagAndValue(ref output, RollStdDev);
      }
      if (pitchStdDev_ != null) {
        _single_pitchStdDev_codec.WriteTagAndValue(ref output, PitchStdDev);
      }
      if (yawStdDev_ != null) {
        _single_yawStdDev_codec.WriteTagAndValue(ref output, YawStdDev);
      }
      // Re-emits bytes for tags this type did not recognise when reading, so passing a message
      // through this type does not drop those fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Has to agree exactly with InternalWriteTo, both in which fields are counted and in the
      // conditions used to skip them. The runtime uses this size for length prefixes and buffer
      // sizing.
      int size = 0;
      if (MarkerId.Length != 0) {
        // The leading 1 is the single byte for tag 18, since any tag below 128 fits in one varint
        // byte. For MarkerId "A1" this adds 1 + (1 length byte + 2 data bytes) = 4.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MarkerId);
      }
      if (Trust != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Trust);
      }
      if (x_ != null) {
        // Includes the tag, the wrapper length prefix and the inner encoded double, for example 11
        // for a non-zero value, as traced in InternalWriteTo.
        size += _single_x_codec.CalculateSizeWithTag(X);
      }
      if (y_ != null) {
        size += _single_y_codec.CalculateSizeWithTag(Y);
      }
      if (z_ != null) {
        size += _single_z_codec.CalculateSizeWithTag(Z);
      }
      if (roll_ != null) {
        size += _single_roll_codec.CalculateSizeWithTag(Roll);
      }
      if (pitch_ != null) {
        size += _single_pitch_codec.CalculateSizeWithTag(Pitch);
      }
      if (yaw_ != null) {
        size += _single_yaw_codec.CalculateSizeWithTag(Yaw);
      }
      if (xStdDev_ != null) {
        size += _single_xStdDev_codec.CalculateSizeWithTag(XStdDev);
      }
      if (yStdDev_ != null) {
        size += _single_yStdDev_codec.CalculateSizeWithTag(YStdDev);
      }
      if (zStdDev_ != null) {
        size += _single_zStdDev_codec.CalculateSizeWithTag(ZStdDev);
      }
      if (rollStdDev_ != null) {
        size += _single_rollStdDev_codec.CalculateSizeWithTag(RollStdDev);
      }
      if (pitchStdDev_ != null) {
        size += _single_pitchStdDev_codec.CalculateSizeWithTag(PitchStdDev);
      }
      if (yawStdDev_ != null) {
        size += _single_yawStdDev_codec.CalculateSizeWithTag(YawStdDev);
      }
      // Adds the raw size of the unrecognised data kept from reading, which InternalWriteTo writes
      // back out.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(VisualPositionObs other) {
      // Merging a null message does nothing and does not throw.
      if (other == null) {
        return;
      }
      // An empty string in other is treated as unset and does not replace this message's MarkerId.
      // Likewise, a zero Trust in other leaves this Trust unchanged.
      if (other.MarkerId.Length != 0) {
        MarkerId = other.MarkerId;
      }
      if (other.Trust != 0) {
        Trust = other.Trust;
      }
      if (other.x_ != null) {
        // A present value in other is copied when this field is absent or when the incoming value
        // is non-zero. For example, this X = 5 merged with other X = 0 keeps 5, but this X = null
        // merged with other X = 0 becomes 0. The same rule repeats for every nullable double
        // below.
        if (x_ == null || other.X != 0D) {
          X = other.X;
        }
      }
      if (other.y_ != null) {
        if (y_ == null || other.Y != 0D) {
          Y = other.Y;
        }
      }
      if (other.z_ != null) {
        if (z_ == null || other.Z != 0D) {
          Z = other.Z;
        }
      }
      if (other.roll_ != null) {
        if (roll_ == null || other.Roll != 0D) {
          Roll = other.Roll;
        }
      }
      if (other.pitch_ != null) {
        if (pitch_ == null || other.Pitch != 0D) {
          Pitch = other.Pitch;
        }
      }
      if (other.yaw_ != null) {
        if (yaw_ == null || other.Yaw != 0D) {
          Yaw = other.Yaw;
        }
      }
      if (other.xStdDev_ != null) {
        if (xStdDev_ == null || other.XStdDev != 0D) {
          XStdDev = other.XStdDev;
        }
      }
      if (other.yStdDev_ != null) {
        if (yStdDev_ == null || other.YStdDev != 0D) {
          YStdDev = other.YStdDev;
        }
      }
      if (other.zStdDev_ != null) {
        if (zStdDev_ == null || other.ZStdDev != 0D) {
          ZStdDev = other.ZStdDev;
        }
      }
      if (other.rollStdDev_ != null) {
        if (rollStdDev_ == null || other.RollStdDev != 0D) {
          RollStdDev = other.RollStdDev;
        }
      }
      if (other.pitchStdDev_ != null) {
        if (pitchStdDev_ == null || other.PitchStdDev != 0D) {
          PitchStdDev = other.PitchStdDev;
        }
      }
      if (other.yawStdDev_ != null) {
        if (yawStdDev_ == null || other.YawStdDev != 0D) {
          YawStdDev = other.YawStdDev;
        }
      }
      // Combines both sets of unrecognised data instead of replacing this message's set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // The runtime reads from the stream and drives InternalMergeFrom below. Fields already set
      // on this instance are merged, not cleared first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // A tag of 0 means the end of the input, which ends the loop. A tag that repeats is handled
      // again, so for MarkerId and Trust the last occurrence wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Any tag not listed, including a known field number sent with a different wire type, is
          // stored in _unknownFields rather than rejected, and is written back out by
          // InternalWriteTo.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 18 is field 2, length-delimited. The value read goes through the MarkerId setter,
          // which rejects null.
          case 18: {
            MarkerId = input.ReadString();
            break;
          }
          case 24: {
            // Unlike MergeFrom(VisualPositionObs), this assigns unconditionally, so a Trust of 0
            // read from the wire overwrites an earlier non-zero value.
            Trust = input.ReadInt32();
            break;
          }
          case 34: {
            // Tag 34 is field 4 as a length-delimited wrapper message, which the codec unpacks
            // into a double.
            double? value = _single_x_codec.Read(ref input);
            // Applies the same rule as MergeFrom(VisualPositionObs): a decoded 0 does not
            // overwrite a value already present, but it does set a field that was absent. The
            // cases for tags 42 through 122 follow this pattern for fields 5 through 15.
            if (x_ == null || value != 0D) {
              X = value;
            }
            break;
          }
          case 42: {
            double? value = _single_y_codec.Read(ref input);
            if (y_ == null || value != 0D) {
              Y = value;
            }
            break;
          }
          case 50: {
            double? value = _single_z_codec.Read(ref input);
            if (z_ == null || value != 0D) {
              Z = value;
            }
            break;
          }
          case 58: {
            double? value = _single_roll_codec.Read(ref input);
            if (roll_ == null || value != 0D) {
              Roll = value;
            }
            break;
          }
          case 66: {
            double? value = _single_pitch_codec.Read(ref input);
            if (pitch_ == null || value != 0D) {
              Pitch = value;
            }
            break;
          }
          case 74: {
            double? value = _single_yaw_codec.Read(ref input);
            if (yaw_ == null || value != 0D) {
              Yaw = value;
            }
            break;
          }
          case 82: {
            double? value = _single_xStdDev_codec.Read(ref input);
            if (xStdDev_ == null || value != 0D) {
              XStdDev = value;
            }
            break;
          }
          case 90: {
            double? value = _single_yStdDev_codec.Read(ref input);
            if (yStdDev_ == null || value != 0D) {
              YStdDev = value;
            }
            break;
          }
          case 98: {
            double? value = _single_zStdDev_codec.Read(ref input);
            if (zStdDev_ == null || value != 0D) {
              ZStdDev = value;
            }
            break;
          }
          case 106: {
            double? value = _single_rollStdDev_codec.Read(ref input);
            if (rollStdDev_ == null || value != 0D) {
              RollStdDev = value;
            }
            break;
          }
          case 114: {
            double? value = _single_pitchStdDev_codec.Read(ref input);
            if (pitchStdDev_ == null || value != 0D) {
              PitchStdDev = value;
            }
            break;
          }
          case 122: {
            double? value = _single_yawStdDev_codec.Read(ref input);
            if (yawStdDev_ == null || value != 0D) {
              YawStdDev = value;
            }
            break;
          }
        }
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<VisualPositionObs> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the descriptor by its position in the ObservationsReflection file descriptor's
      // message list. That index has to match where this message sits in the descriptor data.
      get { return global::ElleVo.NavViewCore.Grpc.ObservationsReflection.Descriptor.MessageTypes[34]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// The factory creates a fresh empty instance for each parse, and the single parser is shared
    /// through the static Parser property.
    /// </summary>
    private static readonly pb::MessageParser<VisualPositionObs> _parser = new pb::MessageParser<VisualPositionObs>(() => new VisualPositionObs());
    /// <summary>
    /// Stays null until an unrecognised tag is read or a merge brings one in. Every user in this
    /// class checks for null or passes it to UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VisualPositionObs() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VisualPositionObs(VisualPositionObs other) : this() {
      // Copying the string reference is enough because .NET strings are immutable. Trust is a
      // plain value copy.
      markerId_ = other.markerId_;
      trust_ = other.trust_;
      // Nullable doubles are value types, so each assignment copies the value and presence
      // together, and later changes to either message do not affect the other.
      X = other.X;
      Y = other.Y;
      Z = other.Z;
      Roll = other.Roll;
      Pitch = other.Pitch;
      Yaw = other.Yaw;
      XStdDev = other.XStdDev;
      YStdDev = other.YStdDev;
      ZStdDev = other.ZStdDev;
      RollStdDev = other.RollStdDev;
      PitchStdDev = other.PitchStdDev;
      YawStdDev = other.YawStdDev;
      // The unknown-field set is cloned rather than shared, so merging more data into the copy
      // leaves the source untouched.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VisualPositionObs Clone() {
      // Returns a separate instance through the copy constructor; see the copy constructor for how
      // each field is copied.
      return new VisualPositionObs(this);
    }

    /// <summary>
    /// Each codec is tied to one tag, here 34 = (4 &lt;&lt; 3) | 2 for X. The number passed in must
    /// agree with the matching case in InternalMergeFrom and with XFieldNumber.
    /// </summary>
    private static readonly pb::FieldCodec<double?> _single_x_codec = pb::FieldCodec.ForStructWrapper<double>(34);
    private static readonly pb::FieldCodec<double?> _single_y_codec = pb::FieldCodec.ForStructWrapper<double>(42);
    private static readonly pb::FieldCodec<double?> _single_z_codec = pb::FieldCodec.ForStructWrapper<double>(50);
    private static readonly pb::FieldCodec<double?> _single_roll_codec = pb::FieldCodec.ForStructWrapper<double>(58);
    private static readonly pb::FieldCodec<double?> _single_pitch_codec = pb::FieldCodec.ForStructWrapper<double>(66);
    private static readonly pb::FieldCodec<double?> _single_yaw_codec = pb::FieldCodec.ForStructWrapper<double>(74);
    private static readonly pb::FieldCodec<double?> _single_xStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(82);
    private static readonly pb::FieldCodec<double?> _single_yStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(90);
    private static readonly pb::FieldCodec<double?> _single_zStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(98);
    /// <summary>
    /// Tags rise by 8 per field number because the low three bits hold the wire type: RollStdDev,
    /// field 13, gets (13 &lt;&lt; 3) | 2 = 106.
    /// </summary>
    private static readonly pb::FieldCodec<double?> _single_rollStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(106);
    private static readonly pb::FieldCodec<double?> _single_pitchStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(114);
    private static readonly pb::FieldCodec<double?> _single_yawStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(122);
  }

}

#endregion Designer generated code
