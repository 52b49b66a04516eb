/*
 * Holds one UsblObs record, a string Code, a UsblReferenceFrame value and eleven optional doubles,
 * and converts it to and from the protocol buffer wire format. Each double is nullable and encoded
 * as a wrapped double message, so null means absent; Code and ReferenceFrame use plain scalar
 * encoding and are left out when empty or zero. Writing goes WriteTo then InternalWriteTo, and
 * reading goes MergeFrom(CodedInputStream) then InternalMergeFrom. CalculateSize repeats the
 * writer's presence checks so the computed size matches the bytes written. Tags the reader does
 * not recognise are kept in _unknownFields and written back out, so a read-then-write round trip
 * preserves them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using System;
using System.Diagnostics;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Grpc {
  /// <summary>
  /// Sealed message type whose members all work on the same private fields. The property setters,
  /// the copy constructor, MergeFrom and the wire reader are the only places that change them.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed class UsblObs : pb::IMessage<UsblObs>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser that makes a fresh empty UsblObs for each parse and then fills it through
    /// MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<UsblObs> _parser = new pb::MessageParser<UsblObs>(() => new UsblObs());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not handle. It stays null until
    /// the first such field arrives, and each consumer checks for null before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<UsblObs> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 31 selects this message from the message types of the Observations file descriptor,
      // so it has to match this message's position in that file.
      get { return global::ElleVo.NavViewCore.Grpc.ObservationsReflection.Descriptor.MessageTypes[31]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public UsblObs() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public UsblObs(UsblObs other) : this() {
      // Strings are immutable and the other fields are enums or nullable doubles, so plain
      // assignment gives an independent copy. Only the unknown-field set needs an explicit clone
      // so that the two instances do not share it.
      code_ = other.code_;
      referenceFrame_ = other.referenceFrame_;
      x_ = other.X;
      y_ = other.Y;
      z_ = other.Z;
      accuracy_ = other.Accuracy;
      xStdDev_ = other.XStdDev;
      yStdDev_ = other.YStdDev;
      zStdDev_ = other.ZStdDev;
      pitch_ = other.Pitch;
      roll_ = other.Roll;
      heading_ = other.Heading;
      heave_ = other.Heave;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public UsblObs Clone() {
      // Deep copy through the copy constructor. Changing the clone leaves the original untouched.
      return new UsblObs(this);
    }

    /// <summary>Field number for the "code" field.</summary>
    public const int CodeFieldNumber = 2;
    /// <summary>
    /// Defaults to the empty string, which is the value treated as unset. An empty Code is neither
    /// written nor hashed, and it does not overwrite anything during a merge.
    /// </summary>
    private string code_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Code {
      get { return code_; }
      set {
        // Null is rejected with an exception, so Code is never null and the Length checks
        // elsewhere need no null guard.
        code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "reference_frame" field.</summary>
    public const int ReferenceFrameFieldNumber = 3;
    /// <summary>
    /// Zero is the default and means unset. A zero value is skipped when writing, hashing and
    /// merging.
    /// </summary>
    private global::ElleVo.NavViewCore.Grpc.UsblReferenceFrame referenceFrame_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ElleVo.NavViewCore.Grpc.UsblReferenceFrame ReferenceFrame {
      get { return referenceFrame_; }
      set {
        referenceFrame_ = value;
      }
    }

    /// <summary>Field number for the "x" field.</summary>
    public const int XFieldNumber = 4;
    /// <summary>
    /// Null means the field is absent. This differs from 0, which is written out as a present
    /// wrapped value. The same rule holds for each nullable double below.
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

    /// <summary>Field number for the "accuracy" field.</summary>
    public const int AccuracyFieldNumber = 7;
    private double? accuracy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Accuracy {
      get { return accuracy_; }
      set {
        accuracy_ = value;
      }
    }

    /// <summary>Field number for the "x_std_dev" field.</summary>
    public const int XStdDevFieldNumber = 8;
    private double? xStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? XStdDev {
      get { return xStdDev_; }
      set {
        xStdDev_ = value;
      }
    }

    /// <summary>Field number for the "y_std_dev" field.</summary>
    public const int YStdDevFieldNumber = 9;
    private double? yStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? YStdDev {
      get { return yStdDev_; }
      set {
        yStdDev_ = value;
      }
    }

    /// <summary>Field number for the "z_std_dev" field.</summary>
    public const int ZStdDevFieldNumber = 10;
    private double? zStdDev_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? ZStdDev {
      get { return zStdDev_; }
      set {
        zStdDev_ = value;
      }
    }

    /// <summary>Field number for the "pitch" field.</summary>
    public const int PitchFieldNumber = 11;
    private double? pitch_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Pitch {
      get { return pitch_; }
      set {
        pitch_ = value;
      }
    }

    /// <summary>Field number for the "roll" field.</summary>
    public const int RollFieldNumber = 12;
    private double? roll_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Roll {
      get { return roll_; }
      set {
        roll_ = value;
      }
    }

    /// <summary>Field number for the "heading" field.</summary>
    public const int HeadingFieldNumber = 13;
    private double? heading_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Heading {
      get { return heading_; }
      set {
        heading_ = value;
      }
    }

    /// <summary>Field number for the "heave" field.</summary>
    public const int HeaveFieldNumber = 14;
    private double? heave_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double? Heave {
      get { return heave_; }
      set {
        heave_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A null argument, or an object of another type, becomes null through the as cast, and the
      // typed overload then returns false.
      return Equals(other as UsblObs);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(UsblObs other) {
      // Null is never equal, and the same instance is always equal, so the field comparisons that
      // follow run only for two distinct objects.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Code != other.Code) return false;
      if (ReferenceFrame != other.ReferenceFrame) return false;
      // The bitwise comparer matches nullable doubles by their bit pattern. Two nulls are equal,
      // null never equals a value, NaN equals NaN, and 0.0 is not equal to -0.0.
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(X, other.X)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Y, other.Y)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Z, other.Z)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Accuracy, other.Accuracy)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(XStdDev, other.XStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(YStdDev, other.YStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(ZStdDev, other.ZStdDev)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Pitch, other.Pitch)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Roll, other.Roll)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Heading, other.Heading)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(Heave, other.Heave)) return false;
      // Unknown fields take part in equality too, so two messages with the same known fields but
      // different extra wire data compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each present field. An unset field leaves the hash
      // unchanged, so a default message hashes to 1.
      int hash = 1;
      if (Code.Length != 0) hash ^= Code.GetHashCode();
      if (ReferenceFrame != 0) hash ^= ReferenceFrame.GetHashCode();
      // Uses the same bitwise comparer as Equals, which keeps hashing consistent with equality for
      // NaN and negative zero.
      if (x_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(X);
      if (y_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Y);
      if (z_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Z);
      if (accuracy_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Accuracy);
      if (xStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(XStdDev);
      if (yStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(YStdDev);
      if (zStdDev_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(ZStdDev);
      if (pitch_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Pitch);
      if (roll_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Roll);
      if (heading_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Heading);
      if (heave_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(Heave);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces a JSON-style diagnostic string through the library formatter, which is meant for
      // logging rather than for parsing back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the stream to the library, which calls InternalWriteTo below with a write context.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order, and only those that are set are
      // written.
      if (Code.Length != 0) {
        // The tag is (field number << 3) | wire type. Field 2 with length-delimited type 2 gives
        // 2*8+2 = 18.
        output.WriteRawTag(18);
        output.WriteString(Code);
      }
      if (ReferenceFrame != 0) {
        // Field 3 with varint type 0 gives the tag 3*8+0 = 24. The enum is written as its integer
        // value.
        output.WriteRawTag(24);
        output.WriteEnum((int) ReferenceFrame);
      }
      if (x_ != null) {
        // The codec writes tag 34 (field 4, length-delimited) followed by a nested wrapper message
        // that holds the double. The later codecs follow the same pattern for fields 5 to 14.
        _single_x_codec.WriteTagAndValue(ref output, X);
      }
      if (y_ != null) {
        _single_y_codec.WriteTagAndValue(ref output, Y);
      }
      if (z_ != null) {
        _single_z_codec.WriteTagAndValue(ref output, Z);
      }
      if (accuracy_ != null) {
        _single_accuracy_codec.WriteTagAndValue(ref output, Accuracy);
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
      if (pitch_ != null) {
        _single_pitch_codec.WriteTagAndValue(ref output, Pitch);
      }
      if (roll_ != null) {
        _single_roll_codec.WriteTagAndValue(ref output, Roll);
      }
      if (heading_ != null) {
        _single_heading_codec.WriteTagAndValue(ref output, Heading);
      }
      if (heave_ != null) {
        _single_heave_codec.WriteTagAndValue(ref output, Heave);
      }
      // Unknown fields are appended after the known ones, so unrecognised data read earlier
      // survives re-serialisation.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each check mirrors InternalWriteTo, so a change to one method's presence rules has to be
      // made in the other as well.
      int size = 0;
      if (Code.Length != 0) {
        // The 1 counts the single tag byte, since tags 18 and 24 are below 128 and fit in one
        // varint byte. ComputeStringSize adds the length prefix and the UTF-8 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Code);
      }
      if (ReferenceFrame != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ReferenceFrame);
      }
      if (x_ != null) {
        // The codec's size includes the tag, the length prefix and the wrapped double. For a value
        // of 0 the wrapper is empty, so this comes to 2 bytes.
        size += _single_x_codec.CalculateSizeWithTag(X);
      }
      if (y_ != null) {
        size += _single_y_codec.CalculateSizeWithTag(Y);
      }
      if (z_ != null) {
        size += _single_z_codec.CalculateSizeWithTag(Z);
      }
      if (accuracy_ != null) {
        size += _single_accuracy_codec.CalculateSizeWithTag(Accuracy);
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
      if (pitch_ != null) {
        size += _single_pitch_codec.CalculateSizeWithTag(Pitch);
      }
      if (roll_ != null) {
        size += _single_roll_codec.CalculateSizeWithTag(Roll);
      }
      if (heading_ != null) {
        size += _single_heading_codec.CalculateSizeWithTag(Heading);
      }
      if (heave_ != null) {
        size += _single_heave_codec.CalculateSizeWithTag(Heave);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(UsblObs other) {
      // Merging null is a no-op. Otherwise only fields that are set in other are copied, and
      // fields unset there leave this instance unchanged.
      if (other == null) {
        return;
      }
      // An empty Code in other does not clear a Code that is already set here.
      if (other.Code.Length != 0) {
        Code = other.Code;
      }
      if (other.ReferenceFrame != 0) {
        ReferenceFrame = other.ReferenceFrame;
      }
      if (other.x_ != null) {
        // A present value in other is copied unless it is 0 and this field already has a value.
        // For example, this X = 5 merged with other X = 0 keeps 5, while this X = null merged with
        // other X = 0 becomes 0.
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
      if (other.accuracy_ != null) {
        if (accuracy_ == null || other.Accuracy != 0D) {
          Accuracy = other.Accuracy;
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
      if (other.pitch_ != null) {
        if (pitch_ == null || other.Pitch != 0D) {
          Pitch = other.Pitch;
        }
      }
      if (other.roll_ != null) {
        if (roll_ == null || other.Roll != 0D) {
          Roll = other.Roll;
        }
      }
      if (other.heading_ != null) {
        if (heading_ == null || other.Heading != 0D) {
          Heading = other.Heading;
        }
      }
      if (other.heave_ != null) {
        if (heave_ == null || other.Heave != 0D) {
          Heave = other.Heave;
        }
      }
      // The unknown-field sets are combined rather than replaced, so extra data from both messages
      // is kept.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands the stream to the library, which calls InternalMergeFrom below with a parse context.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads tags until ReadTag returns 0, which marks the end of the input or of the enclosing
      // message. A repeated tag updates the same field again.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed, including a known field number with an unexpected wire type, is
            // stored as an unknown field instead of causing an error.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // A later occurrence of tag 18 replaces the earlier Code, so the last value on the
            // wire wins.
            Code = input.ReadString();
            break;
          }
          case 24: {
            // The integer is cast without a range check, so a number with no named
            // UsblReferenceFrame member is still stored as is.
            ReferenceFrame = (global::ElleVo.NavViewCore.Grpc.UsblReferenceFrame) input.ReadEnum();
            break;
          }
          case 34: {
            double? value = _single_x_codec.Read(ref input);
            // Same rule as MergeFrom: a decoded 0 fills an absent X but does not overwrite one
            // already read. For example, tags 34 carrying 3.5 and then 0 leave X at 3.5.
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
            double? value = _single_accuracy_codec.Read(ref input);
            if (accuracy_ == null || value != 0D) {
              Accuracy = value;
            }
            break;
          }
          case 66: {
            double? value = _single_xStdDev_codec.Read(ref input);
            if (xStdDev_ == null || value != 0D) {
              XStdDev = value;
            }
            break;
          }
          case 74: {
            double? value = _single_yStdDev_codec.Read(ref input);
            if (yStdDev_ == null || value != 0D) {
              YStdDev = value;
            }
            break;
          }
          case 82: {
            double? value = _single_zStdDev_codec.Read(ref input);
            if (zStdDev_ == null || value != 0D) {
              ZStdDev = value;
            }
            break;
          }
          case 90: {
            double? value = _single_pitch_codec.Read(ref input);
            if (pitch_ == null || value != 0D) {
              Pitch = value;
            }
            break;
          }
          case 98: {
            double? value = _single_roll_codec.Read(ref input);
            if (roll_ == null || value != 0D) {
              Roll = value;
            }
            break;
          }
          case 106: {
            double? value = _single_heading_codec.Read(ref input);
            if (heading_ == null || value != 0D) {
              Heading = value;
            }
            break;
          }
          case 114: {
            double? value = _single_heave_codec.Read(ref input);
            if (heave_ == null || value != 0D) {
              Heave = value;
            }
            break;
          }
        }
      }
    }

    /// <summary>
    /// One codec per nullable double, each built with its full wire tag, from 34 for field 4 up to
    /// 114 for field 14. These codecs handle the wrapper encoding when reading, writing and sizing,
    /// so their tags must match the case labels in InternalMergeFrom.
    /// </summary>
    private static readonly pb::FieldCodec<double?> _single_x_codec = pb::FieldCodec.ForStructWrapper<double>(34);
    private static readonly pb::FieldCodec<double?> _single_y_codec = pb::FieldCodec.ForStructWrapper<double>(42);
    private static readonly pb::FieldCodec<double?> _single_z_codec = pb::FieldCodec.ForStructWrapper<double>(50);
    private static readonly pb::FieldCodec<double?> _single_accuracy_codec = pb::FieldCodec.ForStructWrapper<double>(58);
    private static readonly pb::FieldCodec<double?> _single_xStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(66);
    private static readonly pb::FieldCodec<double?> _single_yStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(74);
    private static readonly pb::FieldCodec<double?> _single_zStdDev_codec = pb::FieldCodec.ForStructWrapper<double>(82);
    private static readonly pb::FieldCodec<double?> _single_pitch_codec = pb::FieldCodec.ForStructWrapper<double>(90);
    private static readonly pb::FieldCodec<double?> _single_roll_codec = pb::FieldCodec.ForStructWrapper<double>(98);
    private static readonly pb::FieldCodec<double?> _single_heading_codec = pb::FieldCodec.ForStructWrapper<double>(106);
    private static readonly pb::FieldCodec<double?> _single_heave_codec = pb::FieldCodec.ForStructWrapper<double>(114);
  }

}
#endregion Designer generated code
