/*
 * Holds one AIS class A position report as a protobuf message with seventeen scalar fields, and
 * moves it to and from the protobuf binary wire format. Reading goes through Parser or
 * MergeFrom(CodedInputStream), which dispatches on each tag and keeps unrecognised fields in
 * _unknownFields. Writing uses CalculateSize for the byte count and WriteTo for the bytes, and the
 * two must include and skip exactly the same fields. A field at its starting value (zero, false,
 * UnderwayUsingEngine or NotAvailable) is never written, counted, hashed or merged, so it cannot
 * be told apart from an absent one. Equals and GetHashCode follow the same rule, so equal messages
 * hash alike.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.Ais.ProtoBuf {

#region Messages
/// <summary>
///  Position report class A
/// </summary>
public sealed partial class PositionReportClassA : pb::IMessage<PositionReportClassA>
{
  /// <summary>
  /// The parser builds each message through this factory, so every parse starts from a fresh
  /// instance with all fields at their starting values before MergeFrom fills them in.
  /// </summary>
  private static readonly pb::MessageParser<PositionReportClassA> _parser = new pb::MessageParser<PositionReportClassA>(() => new PositionReportClassA());
  /// <summary>
  /// Holds fields read from the wire whose tags this class does not handle. It stays null until the
  /// first such field arrives, and WriteTo, CalculateSize and GetHashCode test for null before
  /// using it.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<PositionReportClassA> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 picks the third message type in the schema described by AisReflection, so this holds
    // only while the message keeps that position in the declaration order.
    get { return global::ElleVo.Ais.ProtoBuf.AisReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PositionReportClassA() {
    // Runs any OnConstruction body supplied in another part of this partial class; when none
    // exists the call does nothing.
    OnConstruction();
  }

  partial void OnConstruction();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PositionReportClassA(PositionReportClassA other) : this() {
    id_ = other.id_;
    messageType_ = other.messageType_;
    repeatIndicator_ = other.repeatIndicator_;
    mmsi_ = other.mmsi_;
    navigationStatus_ = other.navigationStatus_;
    rot_ = other.rot_;
    sog_ = other.sog_;
    accuracy_ = other.accuracy_;
    longitude_ = other.longitude_;
    latitude_ = other.latitude_;
    cog_ = other.cog_;
    hdg_ = other.hdg_;
    timeStamp_ = other.timeStamp_;
    maneuverIndicator_ = other.maneuverIndicator_;
    raim_ = other.raim_;
    radioStatus_ = other.radioStatus_;
    posixTime_ = other.posixTime_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PositionReportClassA Clone() {
    // Goes through the copy constructor, so later edits to the clone, including its unknown
    // fields, do not reach this instance.
    return new PositionReportClassA(this);
  }

  /// <summary>Field number for the "id" field.</summary>
  public const int IdFieldNumber = 1;
  private uint id_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Id {
    get { return id_; }
    set {
      id_ = value;
    }
  }

  /// <summary>Field number for the "message_type" field.</summary>
  public const int MessageTypeFieldNumber = 2;
  private uint messageType_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint MessageType {
    get { return messageType_; }
    set {
      messageType_ = value;
    }
  }

  /// <summary>Field number for the "repeat_indicator" field.</summary>
  public const int RepeatIndicatorFieldNumber = 3;
  private uint repeatIndicator_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint RepeatIndicator {
    get { return repeatIndicator_; }
    set {
      repeatIndicator_ = value;
    }
  }

  /// <summary>Field number for the "mmsi" field.</summary>
  public const int MmsiFieldNumber = 4;
  private uint mmsi_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Mmsi {
    get { return mmsi_; }
    set {
      mmsi_ = value;
    }
  }

  /// <summary>Field number for the "navigation_status" field.</summary>
  public const int NavigationStatusFieldNumber = 5;
  /// <summary>
  /// Starts at UnderwayUsingEngine because that member is what every check below treats as unset. A
  /// report whose status really is UnderwayUsingEngine therefore sends no navigation status bytes
  /// at all, and a reader sees the same value as when the field is missing.
  /// </summary>
  private global::ElleVo.Ais.ProtoBuf.NavigationStatus navigationStatus_ = global::ElleVo.Ais.ProtoBuf.NavigationStatus.UnderwayUsingEngine;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ElleVo.Ais.ProtoBuf.NavigationStatus NavigationStatus {
    get { return navigationStatus_; }
    set {
      navigationStatus_ = value;
    }
  }

  /// <summary>Field number for the "rot" field.</summary>
  public const int RotFieldNumber = 6;
  private double rot_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Rot {
    get { return rot_; }
    set {
      rot_ = value;
    }
  }

  /// <summary>Field number for the "sog" field.</summary>
  public const int SogFieldNumber = 7;
  private double sog_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Sog {
    get { return sog_; }
    set {
      sog_ = value;
    }
  }

  /// <summary>Field number for the "accuracy" field.</summary>
  public const int AccuracyFieldNumber = 8;
  private bool accuracy_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Accuracy {
    get { return accuracy_; }
    set {
      accuracy_ = value;
    }
  }

  /// <summary>Field number for the "longitude" field.</summary>
  public const int LongitudeFieldNumber = 9;
  private double longitude_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Longitude {
    get { return longitude_; }
    set {
      longitude_ = value;
    }
  }

  /// <summary>Field number for the "latitude" field.</summary>
  public const int LatitudeFieldNumber = 10;
  private double latitude_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Latitude {
    get { return latitude_; }
    set {
      latitude_ = value;
    }
  }

  /// <summary>Field number for the "cog" field.</summary>
  public const int CogFieldNumber = 11;
  private double cog_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Cog {
    get { return cog_; }
    set {
      cog_ = value;
    }
  }

  /// <summary>Field number for the "hdg" field.</summary>
  public const int HdgFieldNumber = 12;
  private double hdg_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Hdg {
    get { return hdg_; }
    set {
      hdg_ = value;
    }
  }

  /// <summary>Field number for the "time_stamp" field.</summary>
  public const int TimeStampFieldNumber = 13;
  private uint timeStamp_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint TimeStamp {
    get { return timeStamp_; }
    set {
      timeStamp_ = value;
    }
  }

  /// <summary>Field number for the "maneuver_indicator" field.</summary>
  public const int ManeuverIndicatorFieldNumber = 14;
  /// <summary>
  /// NotAvailable is the starting value and the one the writer, sizer, hasher and merger all skip,
  /// so a report reading NotAvailable may have sent the field or omitted it.
  /// </summary>
  private global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver maneuverIndicator_ = global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver.NotAvailable;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver ManeuverIndicator {
    get { return maneuverIndicator_; }
    set {
      maneuverIndicator_ = value;
    }
  }

  /// <summary>Field number for the "raim" field.</summary>
  public const int RaimFieldNumber = 15;
  private bool raim_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Raim {
    get { return raim_; }
    set {
      raim_ = value;
    }
  }

  /// <summary>Field number for the "radio_status" field.</summary>
  public const int RadioStatusFieldNumber = 16;
  private uint radioStatus_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint RadioStatus {
    get { return radioStatus_; }
    set {
      radioStatus_ = value;
    }
  }

  /// <summary>Field number for the "posix_time" field.</summary>
  public const int PosixTimeFieldNumber = 17;
  private double posixTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double PosixTime {
    get { return posixTime_; }
    set {
      posixTime_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as cast turns null or an object of another type into null, which the typed overload
    // below rejects with false.
    return Equals(other as PositionReportClassA);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(PositionReportClassA other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // The same instance returns true at once, before any field is compared.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Id != other.Id) return false;
    if (MessageType != other.MessageType) return false;
    if (RepeatIndicator != other.RepeatIndicator) return false;
    if (Mmsi != other.Mmsi) return false;
    if (NavigationStatus != other.NavigationStatus) return false;
    // Doubles are compared by bit pattern rather than with ==, so two NaN values with the same
    // bits count as equal and 0.0 differs from -0.0; this keeps Equals reflexive even for NaN.
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Rot, other.Rot)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Sog, other.Sog)) return false;
    if (Accuracy != other.Accuracy) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Longitude, other.Longitude)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Latitude, other.Latitude)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Cog, other.Cog)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Hdg, other.Hdg)) return false;
    if (TimeStamp != other.TimeStamp) return false;
    if (ManeuverIndicator != other.ManeuverIndicator) return false;
    if (Raim != other.Raim) return false;
    if (RadioStatus != other.RadioStatus) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PosixTime, other.PosixTime)) return false;
    // Unknown fields take part too, so two reports with identical known fields but different
    // unrecognised data are unequal; object.Equals handles either or both sets being null.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each field not at its starting value, so default fields
    // add nothing. For example, a message with only Mmsi set hashes to 1 ^ Mmsi.GetHashCode(), and
    // XOR makes the order of the steps irrelevant.
    int hash = 1;
    if (Id != 0) hash ^= Id.GetHashCode();
    if (MessageType != 0) hash ^= MessageType.GetHashCode();
    if (RepeatIndicator != 0) hash ^= RepeatIndicator.GetHashCode();
    if (Mmsi != 0) hash ^= Mmsi.GetHashCode();
    if (NavigationStatus != global::ElleVo.Ais.ProtoBuf.NavigationStatus.UnderwayUsingEngine) hash ^= NavigationStatus.GetHashCode();
    // Hashing doubles with the same bitwise comparer that Equals uses keeps equal values, NaN
    // included, on equal hashes.
    if (Rot != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Rot);
    if (Sog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Sog);
    if (Accuracy != false) hash ^= Accuracy.GetHashCode();
    if (Longitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Longitude);
    if (Latitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Latitude);
    if (Cog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Cog);
    if (Hdg != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Hdg);
    if (TimeStamp != 0) hash ^= TimeStamp.GetHashCode();
    if (ManeuverIndicator != global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver.NotAvailable) hash ^= ManeuverIndicator.GetHashCode();
    if (Raim != false) hash ^= Raim.GetHashCode();
    if (RadioStatus != 0) hash ^= RadioStatus.GetHashCode();
    if (PosixTime != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PosixTime);
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Gives JSON text meant for logging and debugging, not the binary wire form.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields are written in ascending field-number order and only when they differ from their
    // starting value. Tag 8 is field 1 shifted left three bits with wire type 0, a varint.
    if (Id != 0) {
      output.WriteRawTag(8);
      output.WriteUInt32(Id);
    }
    if (MessageType != 0) {
      output.WriteRawTag(16);
      output.WriteUInt32(MessageType);
    }
    if (RepeatIndicator != 0) {
      output.WriteRawTag(24);
      output.WriteUInt32(RepeatIndicator);
    }
    if (Mmsi != 0) {
      output.WriteRawTag(32);
      output.WriteUInt32(Mmsi);
    }
    if (NavigationStatus != global::ElleVo.Ais.ProtoBuf.NavigationStatus.UnderwayUsingEngine) {
      // Tag 40 is field 5 with wire type 0; the enum goes out as its integer value in varint form.
      output.WriteRawTag(40);
      output.WriteEnum((int) NavigationStatus);
    }
    if (Rot != 0D) {
      // Tag 49 is field 6 shifted left three bits plus wire type 1, the fixed 64-bit form, so each
      // double takes eight bytes after its tag.
      output.WriteRawTag(49);
      output.WriteDouble(Rot);
    }
    if (Sog != 0D) {
      output.WriteRawTag(57);
      output.WriteDouble(Sog);
    }
    if (Accuracy != false) {
      // Tag 64 is field 8 with wire type 0; the bool is a one-byte varint, and only true is ever
      // written.
      output.WriteRawTag(64);
      output.WriteBool(Accuracy);
    }
    if (Longitude != 0D) {
      output.WriteRawTag(73);
      output.WriteDouble(Longitude);
    }
    if (Latitude != 0D) {
      output.WriteRawTag(81);
      output.WriteDouble(Latitude);
    }
    if (Cog != 0D) {
      output.WriteRawTag(89);
      output.WriteDouble(Cog);
    }
    if (Hdg != 0D) {
      output.WriteRawTag(97);
      output.WriteDouble(Hdg);
    }
    if (TimeStamp != 0) {
      output.WriteRawTag(104);
      output.WriteUInt32(TimeStamp);
    }
    if (ManeuverIndicator != global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver.NotAvailable) {
      output.WriteRawTag(112);
      output.WriteEnum((int) ManeuverIndicator);
    }
    if (Raim != false) {
      output.WriteRawTag(120);
      output.WriteBool(Raim);
    }
    if (RadioStatus != 0) {
      // Field 16 with wire type 0 gives tag value 128, which needs two varint bytes: 128 (low
      // seven bits zero with the continuation bit set) and then 1.
      output.WriteRawTag(128, 1);
      output.WriteUInt32(RadioStatus);
    }
    if (PosixTime != 0D) {
      // Field 17 with wire type 1 gives tag value 137; its low seven bits are 9, so the first byte
      // is 9 plus the continuation bit, 137, followed by 1.
      output.WriteRawTag(137, 1);
      output.WriteDouble(PosixTime);
    }
    if (_unknownFields != null) {
      // Unrecognised fields read earlier are appended after the known ones, so they survive a
      // read-then-write round trip.
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Must mirror WriteTo field by field: one tag byte for fields 1 to 15, two for fields 16 and
    // 17, plus the value's size. For example, Id = 300 needs a two-byte varint and adds 1 + 2 = 3.
    int size = 0;
    if (Id != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Id);
    }
    if (MessageType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MessageType);
    }
    if (RepeatIndicator != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RepeatIndicator);
    }
    if (Mmsi != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Mmsi);
    }
    if (NavigationStatus != global::ElleVo.Ais.ProtoBuf.NavigationStatus.UnderwayUsingEngine) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NavigationStatus);
    }
    if (Rot != 0D) {
      // A double always takes eight bytes on the wire whatever its value, so no compute call is
      // needed.
      size += 1 + 8;
    }
    if (Sog != 0D) {
      size += 1 + 8;
    }
    if (Accuracy != false) {
      size += 1 + 1;
    }
    if (Longitude != 0D) {
      size += 1 + 8;
    }
    if (Latitude != 0D) {
      size += 1 + 8;
    }
    if (Cog != 0D) {
      size += 1 + 8;
    }
    if (Hdg != 0D) {
      size += 1 + 8;
    }
    if (TimeStamp != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(TimeStamp);
    }
    if (ManeuverIndicator != global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver.NotAvailable) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ManeuverIndicator);
    }
    if (Raim != false) {
      size += 1 + 1;
    }
    if (RadioStatus != 0) {
      // The 2 matches the two tag bytes WriteTo emits for field 16.
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(RadioStatus);
    }
    if (PosixTime != 0D) {
      size += 2 + 8;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(PositionReportClassA other) {
    // A null source leaves this message unchanged.
    if (other == null) {
      return;
    }
    // Only values that differ from the starting value overwrite, so merging can never reset a
    // field. If this Sog is 12.5 and other.Sog is 0, Sog stays 12.5, while any nonzero other.Sog
    // replaces it.
    if (other.Id != 0) {
      Id = other.Id;
    }
    if (other.MessageType != 0) {
      MessageType = other.MessageType;
    }
    if (other.RepeatIndicator != 0) {
      RepeatIndicator = other.RepeatIndicator;
    }
    if (other.Mmsi != 0) {
      Mmsi = other.Mmsi;
    }
    if (other.NavigationStatus != global::ElleVo.Ais.ProtoBuf.NavigationStatus.UnderwayUsingEngine) {
      NavigationStatus = other.NavigationStatus;
    }
    if (other.Rot != 0D) {
      Rot = other.Rot;
    }
    if (other.Sog != 0D) {
      Sog = other.Sog;
    }
    if (other.Accuracy != false) {
      Accuracy = other.Accuracy;
    }
    if (other.Longitude != 0D) {
      Longitude = other.Longitude;
    }
    if (other.Latitude != 0D) {
      Latitude = other.Latitude;
    }
    if (other.Cog != 0D) {
      Cog = other.Cog;
    }
    if (other.Hdg != 0D) {
      Hdg = other.Hdg;
    }
    if (other.TimeStamp != 0) {
      TimeStamp = other.TimeStamp;
    }
    if (other.ManeuverIndicator != global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver.NotAvailable) {
      ManeuverIndicator = other.ManeuverIndicator;
    }
    if (other.Raim != false) {
      Raim = other.Raim;
    }
    if (other.RadioStatus != 0) {
      RadioStatus = other.RadioStatus;
    }
    if (other.PosixTime != 0D) {
      PosixTime = other.PosixTime;
    }
    // Unknown fields from the other message are combined into this message's set, which is created
    // if it is still null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 once the input is exhausted, which ends the loop. Each nonzero tag is
    // matched against the exact field-and-wire-type values that WriteTo emits.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed, including a known field number arriving with a different wire
          // type, is stored whole in the unknown field set rather than dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 8: {
          // A later occurrence of the same tag overwrites the earlier value, so when a field
          // appears twice in the input the last one wins.
          Id = input.ReadUInt32();
          break;
        }
        case 16: {
          MessageType = input.ReadUInt32();
          break;
        }
        case 24: {
          RepeatIndicator = input.ReadUInt32();
          break;
        }
        case 32: {
          Mmsi = input.ReadUInt32();
          break;
        }
        case 40: {
          // The raw integer is cast straight to the enum and stored in the backing field, so a
          // number with no named member is kept as that number instead of failing the read.
          navigationStatus_ = (global::ElleVo.Ais.ProtoBuf.NavigationStatus) input.ReadEnum();
          break;
        }
        case 49: {
          Rot = input.ReadDouble();
          break;
        }
        case 57: {
          Sog = input.ReadDouble();
          break;
        }
        case 64: {
          Accuracy = input.ReadBool();
          break;
        }
        case 73: {
          Longitude = input.ReadDouble();
          break;
        }
        case 81: {
          Latitude = input.ReadDouble();
          break;
        }
        case 89: {
          Cog = input.ReadDouble();
          break;
        }
        case 97: {
          Hdg = input.ReadDouble();
          break;
        }
        case 104: {
          TimeStamp = input.ReadUInt32();
          break;
        }
        case 112: {
          maneuverIndicator_ = (global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver) input.ReadEnum();
          break;
        }
        case 120: {
          Raim = input.ReadBool();
          break;
        }
        case 128: {
          // ReadTag hands back the tag already decoded from its two varint bytes, so the case
          // value is 128, not the first byte alone.
          RadioStatus = input.ReadUInt32();
          break;
        }
        case 137: {
          // Likewise 137 is the decoded tag for field 17 in fixed 64-bit form, matching what
          // WriteTo emits.
          PosixTime = input.ReadDouble();
          break;
        }
      }
    }
  }

  #region Nested types
  /// <summary>Container for nested types declared in the PositionReportClassA message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static partial class Types {
    /// <summary>
    /// Maneuver indicator
    /// </summary>
    public enum Maneuver {
      /// <summary>
      /// NotAvailable holds 0, so it is the value a report keeps when this field is missing from
      /// the input.
      /// </summary>
      [pbr::OriginalName("not_available")] NotAvailable = 0,
      [pbr::OriginalName("no_special_maneuver")] NoSpecialManeuver = 1,
      [pbr::OriginalName("special_maneuver")] SpecialManeuver = 2,
    }

  }
  #endregion

}

#endregion Messages

}

#endregion Designer generated code
