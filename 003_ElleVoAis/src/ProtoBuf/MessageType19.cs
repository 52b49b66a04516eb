/*
 * Holds a record of 22 scalar fields (identifiers, coordinates, vessel name and type, four
 * dimensions, several flags and two time values) as a Protocol Buffers message, and moves it to
 * and from the protobuf binary wire format. Readers get an instance through Parser, which builds
 * an empty object and fills it with MergeFrom(CodedInputStream). Writers call CalculateSize when
 * they need the length ahead of time and WriteTo for the bytes. Both directions follow proto3
 * rules: a field at its default (zero, false or empty string) is skipped on write and so reads
 * back exactly like an unset field. Tags this class does not list are kept in _unknownFields and
 * written after the known fields, so a read-then-write round trip keeps them.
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
  /// Mutable and not synchronized, so one instance should not be written from several threads at
  /// once; Clone gives an independent copy to hand out instead.
  /// </summary>
  public sealed class MessageType19 : pb::IMessage<MessageType19>
      , pb::IDeepCloneable<MessageType19>
  {
    /// <summary>
    /// Starts out null and stays null until a stream holds a tag the switch in MergeFrom does not
    /// know, or until a merged message brings unknown fields with it; every user checks for null
    /// first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Shared by all callers; its factory makes an empty MessageType19 on each parse, which
    /// MergeFrom then fills from the input.
    /// </summary>
    private static readonly pb::MessageParser<MessageType19> _parser = new pb::MessageParser<MessageType19>(() => new MessageType19());

    /// <summary>
    /// Entry point for reading: for example, Parser.ParseFrom(bytes) gives a new instance built
    /// from the bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<MessageType19> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the schema up by position in AisReflection's list of message types, so this index
      // must change if messages are added or reordered ahead of this one there.
      get { return AisReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member so that code holding only an IMessage reaches the same static
      // descriptor.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public MessageType19() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public MessageType19(MessageType19 other) : this() {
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
      vesselName_ = other.vesselName_;
      shipType_ = other.shipType_;
      dimensionToBow_ = other.dimensionToBow_;
      dimensionToStern_ = other.dimensionToStern_;
      dimensionToPort_ = other.dimensionToPort_;
      dimensionToStbd_ = other.dimensionToStbd_;
      fixType_ = other.fixType_;
      raim_ = other.raim_;
      dte_ = other.dte_;
      assigned_ = other.assigned_;
      posixTime_ = other.posixTime_;
      // Unknown fields are cloned, not shared, so merging into the copy later leaves the source's
      // set untouched.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public MessageType19 Clone() {
      // Deep copy through the copy constructor; after Clone, a.Equals(a.Clone()) holds and
      // changing one does not affect the other.
      return new MessageType19(this);
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Zero means unset: WriteTo omits it and MergeFrom(MessageType19) does not copy it, so a value
    /// of 0 cannot be sent or merged in over a nonzero one.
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
    /// Doubles go on the wire as 8 fixed bytes, and Equals compares them bit by bit rather than
    /// with ==.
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

    /// <summary>Field number for the "vessel_name" field.</summary>
    public const int VesselNameFieldNumber = 12;
    /// <summary>
    /// Starts as the empty string instead of null, so Length checks elsewhere never meet a null
    /// reference.
    /// </summary>
    private string vesselName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    public string VesselName {
      get { return vesselName_; }
      set {
        // Rejects null with an ArgumentNullException; use "" to clear the name, which then counts
        // as unset and is not written.
        vesselName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ship_type" field.</summary>
    public const int ShipTypeFieldNumber = 13;
    /// <summary>
    /// Enum field whose zero value is the default; numbers outside the declared members can still
    /// be stored, because MergeFrom casts whatever integer it reads.
    /// </summary>
    private global::ElleVo.Ais.ProtoBuf.ShipType shipType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public ShipType ShipType {
      get { return shipType_; }
      set {
        shipType_ = value;
      }
    }

    /// <summary>Field number for the "dimension_to_bow" field.</summary>
    public const int DimensionToBowFieldNumber = 14;
    private uint dimensionToBow_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint DimensionToBow {
      get { return dimensionToBow_; }
      set {
        dimensionToBow_ = value;
      }
    }

    /// <summary>Field number for the "dimension_to_stern" field.</summary>
    public const int DimensionToSternFieldNumber = 15;
    private uint dimensionToStern_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint DimensionToStern {
      get { return dimensionToStern_; }
      set {
        dimensionToStern_ = value;
      }
    }

    /// <summary>Field number for the "dimension_to_port" field.</summary>
    public const int DimensionToPortFieldNumber = 16;
    private uint dimensionToPort_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint DimensionToPort {
      get { return dimensionToPort_; }
      set {
        dimensionToPort_ = value;
      }
    }

    /// <summary>Field number for the "dimension_to_stbd" field.</summary>
    public const int DimensionToStbdFieldNumber = 17;
    private uint dimensionToStbd_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public uint DimensionToStbd {
      get { return dimensionToStbd_; }
      set {
        dimensionToStbd_ = value;
      }
    }

    /// <summary>Field number for the "fix_type" field.</summary>
    public const int FixTypeFieldNumber = 18;
    /// <summary>
    /// Same handling as ShipType: zero counts as unset, and any integer read from the stream is
    /// cast in without range checks.
    /// </summary>
    private global::ElleVo.Ais.ProtoBuf.Epfd fixType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public Epfd FixType {
      get { return fixType_; }
      set {
        fixType_ = value;
      }
    }

    /// <summary>Field number for the "raim" field.</summary>
    public const int RaimFieldNumber = 19;
    private bool raim_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Raim {
      get { return raim_; }
      set {
        raim_ = value;
      }
    }

    /// <summary>Field number for the "dte" field.</summary>
    public const int DteFieldNumber = 20;
    private bool dte_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Dte {
      get { return dte_; }
      set {
        dte_ = value;
      }
    }

    /// <summary>Field number for the "assigned" field.</summary>
    public const int AssignedFieldNumber = 21;
    private bool assigned_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Assigned {
      get { return assigned_; }
      set {
        assigned_ = value;
      }
    }

    /// <summary>Field number for the "posix_time" field.</summary>
    public const int PosixTimeFieldNumber = 22;
    /// <summary>
    /// Last field, numbered 22, so its tag takes two bytes on the wire like every field from 16
    /// upward.
    /// </summary>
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
      // The as-cast gives null for any object that is not a MessageType19, and the typed overload
      // turns that into false.
      return Equals(other as MessageType19);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(MessageType19 other) {
      // A null argument is never equal, even when both sides hold only default values.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same reference skips the per-field comparisons.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in field-number order and the first difference returns false.
      if (Id != other.Id) return false;
      if (MessageType != other.MessageType) return false;
      if (RepeatIndicator != other.RepeatIndicator) return false;
      if (Mmsi != other.Mmsi) return false;
      // Bitwise comparison makes NaN equal to NaN with the same bits, but 0.0 unequal to -0.0,
      // unlike the == operator.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Sog, other.Sog)) return false;
      if (Accuracy != other.Accuracy) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Longitude, other.Longitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Latitude, other.Latitude)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Cog, other.Cog)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Hdg, other.Hdg)) return false;
      if (TimeStamp != other.TimeStamp) return false;
      // String == compares content with ordinal rules, so different instances holding the same
      // characters are equal.
      if (VesselName != other.VesselName) return false;
      if (ShipType != other.ShipType) return false;
      if (DimensionToBow != other.DimensionToBow) return false;
      if (DimensionToStern != other.DimensionToStern) return false;
      if (DimensionToPort != other.DimensionToPort) return false;
      if (DimensionToStbd != other.DimensionToStbd) return false;
      if (FixType != other.FixType) return false;
      if (Raim != other.Raim) return false;
      if (Dte != other.Dte) return false;
      if (Assigned != other.Assigned) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PosixTime, other.PosixTime)) return false;
      // Static object.Equals, so two null unknown-field sets count as equal, and a null set is
      // never equal to a non-null one.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default, so equal
      // messages get equal hashes as Equals requires.
      int hash = 1;
      // Skipping default fields leaves a fresh instance with a hash of 1, since nothing is XORed
      // in.
      if (Id != 0) hash ^= Id.GetHashCode();
      if (MessageType != 0) hash ^= MessageType.GetHashCode();
      if (RepeatIndicator != 0) hash ^= RepeatIndicator.GetHashCode();
      if (Mmsi != 0) hash ^= Mmsi.GetHashCode();
      // Hashes the same bits that Equals compares, keeping the two consistent for double fields.
      if (Sog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Sog);
      if (Accuracy != false) hash ^= Accuracy.GetHashCode();
      if (Longitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Longitude);
      if (Latitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Latitude);
      if (Cog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Cog);
      if (Hdg != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Hdg);
      if (TimeStamp != 0) hash ^= TimeStamp.GetHashCode();
      // An empty name adds nothing, the same as every other default value.
      if (VesselName.Length != 0) hash ^= VesselName.GetHashCode();
      if (ShipType != 0) hash ^= ShipType.GetHashCode();
      if (DimensionToBow != 0) hash ^= DimensionToBow.GetHashCode();
      if (DimensionToStern != 0) hash ^= DimensionToStern.GetHashCode();
      if (DimensionToPort != 0) hash ^= DimensionToPort.GetHashCode();
      if (DimensionToStbd != 0) hash ^= DimensionToStbd.GetHashCode();
      if (FixType != 0) hash ^= FixType.GetHashCode();
      if (Raim != false) hash ^= Raim.GetHashCode();
      if (Dte != false) hash ^= Dte.GetHashCode();
      if (Assigned != false) hash ^= Assigned.GetHashCode();
      if (PosixTime != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PosixTime);
      // Unknown fields take part in the hash because Equals also compares them.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      // Returns the message as JSON text for logs and debugging; this is not the binary form that
      // WriteTo produces.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each tag is (field number << 3) | wire type; for Id that is (1 << 3) | 0 = 8, where 0
      // marks a varint.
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
        // Wire type 1 marks a fixed 64-bit value: (5 << 3) | 1 = 41, followed by 8 bytes.
        output.WriteRawTag(41);
        output.WriteDouble(Sog);
      }
      if (Accuracy != false) {
        output.WriteRawTag(48);
        output.WriteBool(Accuracy);
      }
      // The != 0D test also treats -0.0 as zero, so a negative zero is not written, just like a
      // positive one.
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
      if (VesselName.Length != 0) {
        // Wire type 2 marks length-delimited data: (12 << 3) | 2 = 98, then the UTF-8 byte count
        // and the bytes.
        output.WriteRawTag(98);
        output.WriteString(VesselName);
      }
      if (ShipType != 0) {
        // Enums go out as their integer value in varint form, tag (13 << 3) | 0 = 104.
        output.WriteRawTag(104);
        output.WriteEnum((int) ShipType);
      }
      if (DimensionToBow != 0) {
        output.WriteRawTag(112);
        output.WriteUInt32(DimensionToBow);
      }
      if (DimensionToStern != 0) {
        output.WriteRawTag(120);
        output.WriteUInt32(DimensionToStern);
      }
      if (DimensionToPort != 0) {
        // Field 16 gives tag 16 << 3 = 128, which needs two varint bytes: 0x80 (low seven bits 0
        // plus a continuation bit) and then 0x01.
        output.WriteRawTag(128, 1);
        output.WriteUInt32(DimensionToPort);
      }
      if (DimensionToStbd != 0) {
        output.WriteRawTag(136, 1);
        output.WriteUInt32(DimensionToStbd);
      }
      if (FixType != 0) {
        output.WriteRawTag(144, 1);
        output.WriteEnum((int) FixType);
      }
      if (Raim != false) {
        output.WriteRawTag(152, 1);
        output.WriteBool(Raim);
      }
      if (Dte != false) {
        output.WriteRawTag(160, 1);
        output.WriteBool(Dte);
      }
      if (Assigned != false) {
        output.WriteRawTag(168, 1);
        output.WriteBool(Assigned);
      }
      if (PosixTime != 0D) {
        // (22 << 3) | 1 = 177, which is also over 127, so it is written as 177 and then 1.
        output.WriteRawTag(177, 1);
        output.WriteDouble(PosixTime);
      }
      // Unknown fields are written last, after all known fields, in the form in which they were
      // read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      // Must count exactly what WriteTo writes, field for field under the same default checks, or
      // a preallocated buffer will not match.
      int size = 0;
      if (Id != 0) {
        // One byte for a tag below 128, plus the varint length of the value: for example Id = 300
        // takes 2 bytes, giving 3 in total.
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
        // Tag byte plus 8 fixed bytes, whatever the double's value.
        size += 1 + 8;
      }
      if (Accuracy != false) {
        // A bool is written as a single varint byte.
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
      if (VesselName.Length != 0) {
        // ComputeStringSize counts both the length prefix and the UTF-8 bytes, so a 5-letter ASCII
        // name gives 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(VesselName);
      }
      if (ShipType != 0) {
        // Enums are sized as varints of their integer value, which is why ShipType is cast to int.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ShipType);
      }
      if (DimensionToBow != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToBow);
      }
      if (DimensionToStern != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToStern);
      }
      if (DimensionToPort != 0) {
        // Fields 16 to 22 carry two-byte tags, so the constant is 2 rather than 1.
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToPort);
      }
      if (DimensionToStbd != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToStbd);
      }
      if (FixType != 0) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) FixType);
      }
      if (Raim != false) {
        size += 2 + 1;
      }
      if (Dte != false) {
        size += 2 + 1;
      }
      if (Assigned != false) {
        size += 2 + 1;
      }
      if (PosixTime != 0D) {
        // Two tag bytes plus 8 fixed bytes, 10 in all.
        size += 2 + 8;
      }
      if (_unknownFields != null) {
        // Adds the exact number of bytes the stored unknown fields will take in WriteTo.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Field-by-field merge: every field of other that is not at its default overwrites the
    /// matching field here, and the rest stay as they are.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(MessageType19 other) {
      // A null source is ignored, leaving this message unchanged.
      if (other == null) {
        return;
      }
      // Merging cannot reset a field to zero, because a zero in other is treated as unset.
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
      // A nonempty name replaces the current one; an empty name in other keeps this one.
      if (other.VesselName.Length != 0) {
        VesselName = other.VesselName;
      }
      if (other.ShipType != 0) {
        ShipType = other.ShipType;
      }
      if (other.DimensionToBow != 0) {
        DimensionToBow = other.DimensionToBow;
      }
      if (other.DimensionToStern != 0) {
        DimensionToStern = other.DimensionToStern;
      }
      if (other.DimensionToPort != 0) {
        DimensionToPort = other.DimensionToPort;
      }
      if (other.DimensionToStbd != 0) {
        DimensionToStbd = other.DimensionToStbd;
      }
      if (other.FixType != 0) {
        FixType = other.FixType;
      }
      if (other.Raim != false) {
        Raim = other.Raim;
      }
      if (other.Dte != false) {
        Dte = other.Dte;
      }
      if (other.Assigned != false) {
        Assigned = other.Assigned;
      }
      if (other.PosixTime != 0D) {
        PosixTime = other.PosixTime;
      }
      // Combines both unknown-field sets, so fields from other are added to any this message
      // already holds.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tag and value pairs until the stream ends, assigning each known field as it comes;
    /// when a tag repeats, the last value wins.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a message may be empty,
      // leaving all fields at their defaults.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Catches tags this class does not list, including a known field number that arrives
          // with a different wire type, such as tag 9 for field 1.
          default:
            // Reads the whole field from the stream and stores it, so the stream stays in step and
            // the field is written out again later.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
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
          case 98: {
            VesselName = input.ReadString();
            break;
          }
          case 104: {
            // Assigns the backing field directly with an unchecked cast, so an integer the enum
            // does not define is kept as read.
            shipType_ = (global::ElleVo.Ais.ProtoBuf.ShipType) input.ReadEnum();
            break;
          }
          case 112: {
            DimensionToBow = input.ReadUInt32();
            break;
          }
          case 120: {
            DimensionToStern = input.ReadUInt32();
            break;
          }
          case 128: {
            // Tag 128 comes back from ReadTag already decoded from its two bytes, matching what
            // WriteTo writes for field 16.
            DimensionToPort = input.ReadUInt32();
            break;
          }
          case 136: {
            DimensionToStbd = input.ReadUInt32();
            break;
          }
          case 144: {
            // Same unchecked cast as ShipType, stored straight into the field.
            fixType_ = (global::ElleVo.Ais.ProtoBuf.Epfd) input.ReadEnum();
            break;
          }
          case 152: {
            Raim = input.ReadBool();
            break;
          }
          case 160: {
            Dte = input.ReadBool();
            break;
          }
          case 168: {
            Assigned = input.ReadBool();
            break;
          }
          // Tag 177 is field 22 as a fixed 64-bit value: 8 bytes read as a double.
          case 177: {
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
