/*
 * A protobuf message class holding twenty scalar fields: unsigned integers, doubles and bools.
 * Parser builds a fresh instance and fills it through MergeFrom(CodedInputStream), which matches
 * each wire tag to a property setter. The reverse path is CalculateSize and WriteTo, which emit
 * the same fields in field-number order. Every path skips a field holding its default (0, 0D or
 * false), so a default value and an absent field cannot be told apart. Any tags the reader does
 * not recognise are kept in _unknownFields, which then travels through cloning, merging, equality,
 * hashing and writing.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.Ais.ProtoBuf {
  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class MessageType18 : pb::IMessage<MessageType18>
      , global::System.IEquatable<MessageType18>, pb::IDeepCloneable<MessageType18>
  {
    /// <summary>
    /// One shared parser, whose factory hands out a new empty instance per parse, so parsing never
    /// reuses or mutates an existing message.
    /// </summary>
    private static readonly pb::MessageParser<MessageType18> _parser = new pb::MessageParser<MessageType18>(() => new MessageType18());
    /// <summary>
    /// Stays null until MergeFrom meets an unrecognised tag or merges a message that carried some,
    /// which is why every method below tests it for null before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<MessageType18> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Chosen by position, index 4, among the message types of AisReflection.Descriptor;
      // IMessage.Descriptor and the JSON formatting used by ToString reach the field metadata
      // through it.
      get { return global::ElleVo.Ais.ProtoBuf.AisReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public MessageType18() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public MessageType18(MessageType18 other) : this() {
      // Every field here is a value type, so plain assignment gives the copy its own values; only
      // the unknown-field set needs an explicit clone so the two messages do not share it.
      id_ = other.id_;
      messageType_ = other.messageType_;
      repeatIndicator_ = other.repeatIndicator_;
      mmsi_ = other.mmsi_;
      sog_ = other.sog_;
      accuracy_ = other.accuracy_;
      longitude_ = other.longitude_;
      latitude_ = other.latitude_;
      cog_ = other.cog_;
      hdg_ = other.hdg_;
      timeStamp_ = other.timeStamp_;
      csUnit_ = other.csUnit_;
      display_ = other.display_;
      dsc_ = other.dsc_;
      band_ = other.band_;
      msg22_ = other.msg22_;
      assigned_ = other.assigned_;
      raim_ = other.raim_;
      radioStatus_ = other.radioStatus_;
      posixTime_ = other.posixTime_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public MessageType18 Clone() {
      // Deep copy through the copy constructor; changing the clone's properties leaves this
      // instance untouched.
      return new MessageType18(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Setters here and below store any value as given, with no range check; e.g. Id = 0 is
    /// accepted, but it is then treated as unset and WriteTo omits it.
    /// </summary>
    private uint id_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "message_type" field.</summary>
    public const int MessageTypeFieldNumber = 2;
    private uint messageType_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint MessageType {
      get { return messageType_; }
      set {
        messageType_ = value;
      }
    }

    /// <summary>Field number for the "repeat_indicator" field.</summary>
    public const int RepeatIndicatorFieldNumber = 3;
    private uint repeatIndicator_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint RepeatIndicator {
      get { return repeatIndicator_; }
      set {
        repeatIndicator_ = value;
      }
    }

    /// <summary>Field number for the "mmsi" field.</summary>
    public const int MmsiFieldNumber = 4;
    private uint mmsi_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint Mmsi {
      get { return mmsi_; }
      set {
        mmsi_ = value;
      }
    }

    /// <summary>Field number for the "sog" field.</summary>
    public const int SogFieldNumber = 5;
    /// <summary>
    /// Doubles are carried as fixed 8-byte values on the wire, unlike the uint fields, which are
    /// variable-length.
    /// </summary>
    private double sog_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public double Sog {
      get { return sog_; }
      set {
        sog_ = value;
      }
    }

    /// <summary>Field number for the "accuracy" field.</summary>
    public const int AccuracyFieldNumber = 6;
    /// <summary>
    /// Bools only reach the wire when true; a false here is indistinguishable from a field never
    /// set.
    /// </summary>
    private bool accuracy_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Accuracy {
      get { return accuracy_; }
      set {
        accuracy_ = value;
      }
    }

    /// <summary>Field number for the "longitude" field.</summary>
    public const int LongitudeFieldNumber = 7;
    private double longitude_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public double Longitude {
      get { return longitude_; }
      set {
        longitude_ = value;
      }
    }

    /// <summary>Field number for the "latitude" field.</summary>
    public const int LatitudeFieldNumber = 8;
    private double latitude_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public double Latitude {
      get { return latitude_; }
      set {
        latitude_ = value;
      }
    }

    /// <summary>Field number for the "cog" field.</summary>
    public const int CogFieldNumber = 9;
    private double cog_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public double Cog {
      get { return cog_; }
      set {
        cog_ = value;
      }
    }

    /// <summary>Field number for the "hdg" field.</summary>
    public const int HdgFieldNumber = 10;
    private double hdg_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public double Hdg {
      get { return hdg_; }
      set {
        hdg_ = value;
      }
    }

    /// <summary>Field number for the "time_stamp" field.</summary>
    public const int TimeStampFieldNumber = 11;
    private uint timeStamp_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint TimeStamp {
      get { return timeStamp_; }
      set {
        timeStamp_ = value;
      }
    }

    /// <summary>Field number for the "cs_unit" field.</summary>
    public const int CsUnitFieldNumber = 12;
    private bool csUnit_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool CsUnit {
      get { return csUnit_; }
      set {
        csUnit_ = value;
      }
    }

    /// <summary>Field number for the "display" field.</summary>
    public const int DisplayFieldNumber = 13;
    private bool display_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Display {
      get { return display_; }
      set {
        display_ = value;
      }
    }

    /// <summary>Field number for the "dsc" field.</summary>
    public const int DscFieldNumber = 14;
    private bool dsc_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Dsc {
      get { return dsc_; }
      set {
        dsc_ = value;
      }
    }

    /// <summary>Field number for the "band" field.</summary>
    public const int BandFieldNumber = 15;
    private bool band_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Band {
      get { return band_; }
      set {
        band_ = value;
      }
    }

    /// <summary>Field number for the "msg22" field.</summary>
    public const int Msg22FieldNumber = 16;
    /// <summary>
    /// Field number 16 is the first that does not fit in a one-byte tag, so this and every later
    /// field costs two tag bytes in WriteTo and CalculateSize.
    /// </summary>
    private bool msg22_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Msg22 {
      get { return msg22_; }
      set {
        msg22_ = value;
      }
    }

    /// <summary>Field number for the "assigned" field.</summary>
    public const int AssignedFieldNumber = 17;
    private bool assigned_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Assigned {
      get { return assigned_; }
      set {
        assigned_ = value;
      }
    }

    /// <summary>Field number for the "raim" field.</summary>
    public const int RaimFieldNumber = 18;
    private bool raim_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Raim {
      get { return raim_; }
      set {
        raim_ = value;
      }
    }

    /// <summary>Field number for the "radio_status" field.</summary>
    public const int RadioStatusFieldNumber = 19;
    private uint radioStatus_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint RadioStatus {
      get { return radioStatus_; }
      set {
        radioStatus_ = value;
      }
    }

    /// <summary>Field number for the "posix_time" field.</summary>
    public const int PosixTimeFieldNumber = 20;
    private double posixTime_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public double PosixTime {
      get { return posixTime_; }
      set {
        posixTime_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      // A null argument or an object of another type turns into null through "as", so the typed
      // overload returns false for it.
      return Equals(other as MessageType18);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(MessageType18 other) {
      // Null is never equal; the same reference short-circuits to true without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (MessageType != other.MessageType) return false;
      if (RepeatIndicator != other.RepeatIndicator) return false;
      if (Mmsi != other.Mmsi) return false;
      // Doubles are compared by bit pattern, not by ==. So two NaN values with identical bits
      // count as equal, while 0.0 and -0.0 count as different.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Sog, other.Sog)) return false;
      if (Accuracy != other.Accuracy) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Longitude, other.Longitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Latitude, other.Latitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Cog, other.Cog)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Hdg, other.Hdg)) return false;
      if (TimeStamp != other.TimeStamp) return false;
      if (CsUnit != other.CsUnit) return false;
      if (Display != other.Display) return false;
      if (Dsc != other.Dsc) return false;
      if (Band != other.Band) return false;
      if (Msg22 != other.Msg22) return false;
      if (Assigned != other.Assigned) return false;
      if (Raim != other.Raim) return false;
      if (RadioStatus != other.RadioStatus) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PosixTime, other.PosixTime)) return false;
      // Unknown fields take part in equality, so two messages with the same known values still
      // differ if one carried extra unrecognised tags.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, so default fields add nothing;
      // e.g. Id = 5 with everything else default gives 1 ^ 5 = 4.
      int hash = 1;
      if (Id != 0) hash ^= Id.GetHashCode();
      if (MessageType != 0) hash ^= MessageType.GetHashCode();
      if (RepeatIndicator != 0) hash ^= RepeatIndicator.GetHashCode();
      if (Mmsi != 0) hash ^= Mmsi.GetHashCode();
      // Uses the same bitwise comparer as Equals, so values that Equals treats as equal also hash
      // alike.
      if (Sog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Sog);
      if (Accuracy != false) hash ^= Accuracy.GetHashCode();
      if (Longitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Longitude);
      if (Latitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Latitude);
      if (Cog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Cog);
      if (Hdg != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Hdg);
      if (TimeStamp != 0) hash ^= TimeStamp.GetHashCode();
      if (CsUnit != false) hash ^= CsUnit.GetHashCode();
      if (Display != false) hash ^= Display.GetHashCode();
      if (Dsc != false) hash ^= Dsc.GetHashCode();
      if (Band != false) hash ^= Band.GetHashCode();
      if (Msg22 != false) hash ^= Msg22.GetHashCode();
      if (Assigned != false) hash ^= Assigned.GetHashCode();
      if (Raim != false) hash ^= Raim.GetHashCode();
      if (RadioStatus != 0) hash ^= RadioStatus.GetHashCode();
      if (PosixTime != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PosixTime);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      // Renders the message as diagnostic JSON via the descriptor, for debugging output such as
      // the DebuggerDisplay attribute on the class.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each field is written as a tag, computed as field number shifted left 3 bits ORed with the
      // wire type, followed by its value; fields holding defaults are skipped entirely.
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
      if (Sog != 0D) {
        // 41 is field 5 shifted left 3 (40) ORed with wire type 1, the fixed 64-bit form used for
        // doubles.
        output.WriteRawTag(41);
        output.WriteDouble(Sog);
      }
      if (Accuracy != false) {
        output.WriteRawTag(48);
        output.WriteBool(Accuracy);
      }
      if (Longitude != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(Longitude);
      }
      if (Latitude != 0D) {
        output.WriteRawTag(65);
        output.WriteDouble(Latitude);
      }
      if (Cog != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(Cog);
      }
      if (Hdg != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(Hdg);
      }
      if (TimeStamp != 0) {
        output.WriteRawTag(88);
        output.WriteUInt32(TimeStamp);
      }
      if (CsUnit != false) {
        output.WriteRawTag(96);
        output.WriteBool(CsUnit);
      }
      if (Display != false) {
        output.WriteRawTag(104);
        output.WriteBool(Display);
      }
      if (Dsc != false) {
        output.WriteRawTag(112);
        output.WriteBool(Dsc);
      }
      if (Band != false) {
        output.WriteRawTag(120);
        output.WriteBool(Band);
      }
      if (Msg22 != false) {
        // Tag 128 is field 16 shifted left 3 with wire type 0; as a varint it needs two bytes, low
        // seven bits with the continuation bit (128) and then 1.
        output.WriteRawTag(128, 1);
        output.WriteBool(Msg22);
      }
      if (Assigned != false) {
        output.WriteRawTag(136, 1);
        output.WriteBool(Assigned);
      }
      if (Raim != false) {
        output.WriteRawTag(144, 1);
        output.WriteBool(Raim);
      }
      if (RadioStatus != 0) {
        output.WriteRawTag(152, 1);
        output.WriteUInt32(RadioStatus);
      }
      if (PosixTime != 0D) {
        // Field 20 shifted left 3 ORed with 1 gives 161, whose varint form is 161 then 1, because
        // 161 minus 128 is 33 and 33 with the continuation bit set is again 161.
        output.WriteRawTag(161, 1);
        output.WriteDouble(PosixTime);
      }
      // Unrecognised tags are emitted after all known fields, so a message read and written back
      // keeps data this class does not model.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      // Adds tag length plus value length for each non-default field, in step with WriteTo field
      // by field. E.g. Mmsi = 300 needs a two-byte varint, since 300 is at least 128 but below
      // 16384, giving 1 + 2 = 3 bytes.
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
      if (Sog != 0D) {
        // One tag byte plus a fixed 8 bytes, whatever the double's value.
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
      if (CsUnit != false) {
        size += 1 + 1;
      }
      if (Display != false) {
        size += 1 + 1;
      }
      if (Dsc != false) {
        size += 1 + 1;
      }
      if (Band != false) {
        size += 1 + 1;
      }
      if (Msg22 != false) {
        // Two tag bytes for field numbers 16 to 20, plus one byte for a true bool.
        size += 2 + 1;
      }
      if (Assigned != false) {
        size += 2 + 1;
      }
      if (Raim != false) {
        size += 2 + 1;
      }
      if (RadioStatus != 0) {
        // Still variable length: RadioStatus = 1 costs 2 + 1 = 3 bytes, while a value of 128 or
        // more costs at least 2 + 2.
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(RadioStatus);
      }
      if (PosixTime != 0D) {
        size += 2 + 8;
      }
      if (_unknownFields != null) {
        // Includes the retained unknown tags so the total matches what WriteTo will emit.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(MessageType18 other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite; e.g. if this.Id is 7 and other.Id is 0, Id stays 7.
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
      if (other.Sog != 0D) {
        Sog = other.Sog;
      }
      // For bools this means merging can only turn a flag on: a true here stays true when the
      // other message holds false.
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
      if (other.CsUnit != false) {
        CsUnit = other.CsUnit;
      }
      if (other.Display != false) {
        Display = other.Display;
      }
      if (other.Dsc != false) {
        Dsc = other.Dsc;
      }
      if (other.Band != false) {
        Band = other.Band;
      }
      if (other.Msg22 != false) {
        Msg22 = other.Msg22;
      }
      if (other.Assigned != false) {
        Assigned = other.Assigned;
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
      // Unknown fields from both sides are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; each tag is matched
      // against the full tag value, wire type included.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed is stored whole in the unknown-field set. That includes a known
            // field number sent with another wire type, e.g. tag 40 (field 5 as a varint), which
            // is kept as unknown and not read into Sog.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // A field that appears twice is assigned twice, so the last occurrence in the input
            // wins.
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
          case 41: {
            Sog = input.ReadDouble();
            break;
          }
          case 48: {
            Accuracy = input.ReadBool();
            break;
          }
          case 57: {
            Longitude = input.ReadDouble();
            break;
          }
          case 65: {
            Latitude = input.ReadDouble();
            break;
          }
          case 73: {
            Cog = input.ReadDouble();
            break;
          }
          case 81: {
            Hdg = input.ReadDouble();
            break;
          }
          case 88: {
            TimeStamp = input.ReadUInt32();
            break;
          }
          case 96: {
            CsUnit = input.ReadBool();
            break;
          }
          case 104: {
            Display = input.ReadBool();
            break;
          }
          case 112: {
            Dsc = input.ReadBool();
            break;
          }
          case 120: {
            Band = input.ReadBool();
            break;
          }
          case 128: {
            // ReadTag decodes the two-byte varint that WriteTo emits, so the case label is the
            // single value 128.
            Msg22 = input.ReadBool();
            break;
          }
          case 136: {
            Assigned = input.ReadBool();
            break;
          }
          case 144: {
            Raim = input.ReadBool();
            break;
          }
          case 152: {
            RadioStatus = input.ReadUInt32();
            break;
          }
          case 161: {
            // Reads the fixed 8-byte value that WriteTo wrote under tag 161 for field 20.
            PosixTime = input.ReadDouble();
            break;
          }
        }
      }
    }

  }

  #endregion


}

#endregion Designer generated code
