/*
 * Defines a protobuf message holding a vessel's identifiers, call sign, name, ship type, hull
 * dimensions, position-fix type, ETA parts, draught, destination, a flag and a time value, and
 * converts it to and from the protobuf binary wire format. Each value lives in a private field
 * behind a property, and the string setters reject null, so strings are never null and code tests
 * them for emptiness with Length. WriteTo and CalculateSize go through the fields in the same
 * order with the same skip-if-default tests, so the reported size matches the bytes written.
 * GetHashCode and MergeFrom(other) apply those same default tests. MergeFrom from a stream reads
 * tags until it gets 0 and keeps unrecognised fields in _unknownFields, which WriteTo writes back
 * out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.Ais.ProtoBuf {

#region Messages
/// <summary>
/// Message representing static vessel data, such as name, type, length, beam, etc.
/// </summary>
public sealed class MessageType5 : pb::IMessage<MessageType5>
{
  /// <summary>
  /// Shared parser whose factory makes a new empty MessageType5 for each parse, so parsed results
  /// never share state with each other.
  /// </summary>
  private static readonly pb::MessageParser<MessageType5> _parser = new pb::MessageParser<MessageType5>(() => new MessageType5());

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<MessageType5> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Looks up the fourth message type (index 3) in the file descriptor that AisReflection owns;
    // the index must follow the order of message declarations in that descriptor, or reflection
    // and JSON formatting would describe the wrong message.
    get { return global::ElleVo.Ais.ProtoBuf.AisReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// Holds fields read from input whose tags this class does not know; it stays null until one is
  /// met, and every method that touches it checks for null first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public MessageType5() {
  }

  /// <summary>
  /// Copy constructor that copies every field value; strings are immutable, so the copy can share
  /// them.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public MessageType5(MessageType5 other) : this() {
    id_ = other.id_;
    messageType_ = other.messageType_;
    repeatIndicator_ = other.repeatIndicator_;
    mmsi_ = other.mmsi_;
    aisVersion_ = other.aisVersion_;
    imoNumber_ = other.imoNumber_;
    callSign_ = other.callSign_;
    vesselName_ = other.vesselName_;
    shipType_ = other.shipType_;
    dimensionToBow_ = other.dimensionToBow_;
    dimensionToStern_ = other.dimensionToStern_;
    dimensionToPort_ = other.dimensionToPort_;
    dimensionToStbd_ = other.dimensionToStbd_;
    fixType_ = other.fixType_;
    etaMonth_ = other.etaMonth_;
    etaDay_ = other.etaDay_;
    etaHour_ = other.etaHour_;
    etaMinute_ = other.etaMinute_;
    draught_ = other.draught_;
    destination_ = other.destination_;
    dte_ = other.dte_;
    posixTime_ = other.posixTime_;
    // The unknown-field set is cloned rather than shared, so merging into the copy later leaves
    // the source's set unchanged.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public MessageType5 Clone() {
    // Produces an independent copy through the copy constructor; changing the clone's properties
    // does not affect this instance.
    return new MessageType5(this);
  }

  /// <summary>Field number for the "ID" field.</summary>
  public const int IdFieldNumber = 1;
  private uint id_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Id {
    get { return id_; }
    set {
      id_ = value;
    }
  }

  /// <summary>Field number for the "MessageType" field.</summary>
  public const int MessageTypeFieldNumber = 2;
  private uint messageType_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint MessageType {
    get { return messageType_; }
    set {
      messageType_ = value;
    }
  }

  /// <summary>Field number for the "RepeatIndicator" field.</summary>
  public const int RepeatIndicatorFieldNumber = 3;
  private uint repeatIndicator_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint RepeatIndicator {
    get { return repeatIndicator_; }
    set {
      repeatIndicator_ = value;
    }
  }

  /// <summary>Field number for the "MMSI" field.</summary>
  public const int MmsiFieldNumber = 4;
  private uint mmsi_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Mmsi {
    get { return mmsi_; }
    set {
      mmsi_ = value;
    }
  }

  /// <summary>Field number for the "AisVersion" field.</summary>
  public const int AisVersionFieldNumber = 5;
  private uint aisVersion_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint AisVersion {
    get { return aisVersion_; }
    set {
      aisVersion_ = value;
    }
  }

  /// <summary>Field number for the "ImoNumber" field.</summary>
  public const int ImoNumberFieldNumber = 6;
  private uint imoNumber_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint ImoNumber {
    get { return imoNumber_; }
    set {
      imoNumber_ = value;
    }
  }

  /// <summary>Field number for the "CallSign" field.</summary>
  public const int CallSignFieldNumber = 7;
  /// <summary>
  /// Starts as the empty string, which is also the value treated as unset: WriteTo, CalculateSize
  /// and GetHashCode skip the field while Length is 0.
  /// </summary>
  private string callSign_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CallSign {
    get { return callSign_; }
    set {
      // CheckNotNull throws ArgumentNullException for null, which keeps the invariant that
      // CallSign is never null; code elsewhere calls CallSign.Length without a null check.
      callSign_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "VesselName" field.</summary>
  public const int VesselNameFieldNumber = 8;
  private string vesselName_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string VesselName {
    get { return vesselName_; }
    set {
      vesselName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "ShipType" field.</summary>
  public const int ShipTypeFieldNumber = 9;
  /// <summary>
  /// NotAvailable is this field's default, and every skip test below compares against it, so a
  /// vessel set to NotAvailable is not put on the wire and reads back as NotAvailable.
  /// </summary>
  private global::ElleVo.Ais.ProtoBuf.ShipType shipType_ = global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ElleVo.Ais.ProtoBuf.ShipType ShipType {
    get { return shipType_; }
    set {
      shipType_ = value;
    }
  }

  /// <summary>Field number for the "DimensionToBow" field.</summary>
  public const int DimensionToBowFieldNumber = 10;
  private uint dimensionToBow_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint DimensionToBow {
    get { return dimensionToBow_; }
    set {
      dimensionToBow_ = value;
    }
  }

  /// <summary>Field number for the "DimensionToStern" field.</summary>
  public const int DimensionToSternFieldNumber = 11;
  private uint dimensionToStern_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint DimensionToStern {
    get { return dimensionToStern_; }
    set {
      dimensionToStern_ = value;
    }
  }

  /// <summary>Field number for the "DimensionToPort" field.</summary>
  public const int DimensionToPortFieldNumber = 12;
  private uint dimensionToPort_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint DimensionToPort {
    get { return dimensionToPort_; }
    set {
      dimensionToPort_ = value;
    }
  }

  /// <summary>Field number for the "DimensionToStbd" field.</summary>
  public const int DimensionToStbdFieldNumber = 13;
  private uint dimensionToStbd_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint DimensionToStbd {
    get { return dimensionToStbd_; }
    set {
      dimensionToStbd_ = value;
    }
  }

  /// <summary>Field number for the "FixType" field.</summary>
  public const int FixTypeFieldNumber = 14;
  /// <summary>
  /// Undefined is the default for the fix type; like ShipType, the field is written only when its
  /// value differs from this.
  /// </summary>
  private global::ElleVo.Ais.ProtoBuf.Epfd fixType_ = global::ElleVo.Ais.ProtoBuf.Epfd.Undefined;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::ElleVo.Ais.ProtoBuf.Epfd FixType {
    get { return fixType_; }
    set {
      fixType_ = value;
    }
  }

  /// <summary>Field number for the "EtaMonth" field.</summary>
  public const int EtaMonthFieldNumber = 15;
  private uint etaMonth_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint EtaMonth {
    get { return etaMonth_; }
    set {
      etaMonth_ = value;
    }
  }

  /// <summary>Field number for the "EtaDay" field.</summary>
  public const int EtaDayFieldNumber = 16;
  private uint etaDay_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint EtaDay {
    get { return etaDay_; }
    set {
      etaDay_ = value;
    }
  }

  /// <summary>Field number for the "EtaHour" field.</summary>
  public const int EtaHourFieldNumber = 17;
  private uint etaHour_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint EtaHour {
    get { return etaHour_; }
    set {
      etaHour_ = value;
    }
  }

  /// <summary>Field number for the "EtaMinute" field.</summary>
  public const int EtaMinuteFieldNumber = 18;
  private uint etaMinute_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint EtaMinute {
    get { return etaMinute_; }
    set {
      etaMinute_ = value;
    }
  }

  /// <summary>Field number for the "Draught" field.</summary>
  public const int DraughtFieldNumber = 19;
  /// <summary>
  /// Stored as a double and written as a fixed 8-byte value under wire type 1, so its encoded size
  /// does not depend on its value.
  /// </summary>
  private double draught_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public double Draught {
    get { return draught_; }
    set {
      draught_ = value;
    }
  }

  /// <summary>Field number for the "Destination" field.</summary>
  public const int DestinationFieldNumber = 20;
  private string destination_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Destination {
    get { return destination_; }
    set {
      destination_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "Dte" field.</summary>
  public const int DteFieldNumber = 21;
  /// <summary>
  /// A bool is written only when true; false is the default and is left out of the output.
  /// </summary>
  private bool dte_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Dte {
    get { return dte_; }
    set {
      dte_ = value;
    }
  }

  /// <summary>Field number for the "PosixTime" field.</summary>
  public const int PosixTimeFieldNumber = 22;
  /// <summary>
  /// Encoded like Draught, as a fixed 8-byte double.
  /// </summary>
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
    // The cast yields null for any object that is not a MessageType5, and the typed overload then
    // returns false.
    return Equals(other as MessageType5);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(MessageType5 other) {
    // A null argument is never equal; a reference to this same instance is equal without comparing
    // any fields.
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
    if (AisVersion != other.AisVersion) return false;
    if (ImoNumber != other.ImoNumber) return false;
    // String comparison uses the == operator, which compares characters in order, so two
    // separately built strings with the same text are equal.
    if (CallSign != other.CallSign) return false;
    if (VesselName != other.VesselName) return false;
    if (ShipType != other.ShipType) return false;
    if (DimensionToBow != other.DimensionToBow) return false;
    if (DimensionToStern != other.DimensionToStern) return false;
    if (DimensionToPort != other.DimensionToPort) return false;
    if (DimensionToStbd != other.DimensionToStbd) return false;
    if (FixType != other.FixType) return false;
    if (EtaMonth != other.EtaMonth) return false;
    if (EtaDay != other.EtaDay) return false;
    if (EtaHour != other.EtaHour) return false;
    if (EtaMinute != other.EtaMinute) return false;
    // Doubles are compared by bit pattern rather than with ==, so two NaN values with identical
    // bits are equal and 0.0 and -0.0 are not, which keeps Equals consistent with the hash below.
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Draught, other.Draught)) return false;
    if (Destination != other.Destination) return false;
    if (Dte != other.Dte) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PosixTime, other.PosixTime)) return false;
    // Unknown fields also take part, so two messages with the same known values but different
    // unrecognised data are not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Begins at 1 and XORs in the hash of each field that is not at its default, so default fields
    // add nothing, and any two instances Equals treats as equal get the same hash.
    int hash = 1;
    if (Id != 0) hash ^= Id.GetHashCode();
    if (MessageType != 0) hash ^= MessageType.GetHashCode();
    if (RepeatIndicator != 0) hash ^= RepeatIndicator.GetHashCode();
    if (Mmsi != 0) hash ^= Mmsi.GetHashCode();
    if (AisVersion != 0) hash ^= AisVersion.GetHashCode();
    if (ImoNumber != 0) hash ^= ImoNumber.GetHashCode();
    if (CallSign.Length != 0) hash ^= CallSign.GetHashCode();
    if (VesselName.Length != 0) hash ^= VesselName.GetHashCode();
    if (ShipType != global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable) hash ^= ShipType.GetHashCode();
    if (DimensionToBow != 0) hash ^= DimensionToBow.GetHashCode();
    if (DimensionToStern != 0) hash ^= DimensionToStern.GetHashCode();
    if (DimensionToPort != 0) hash ^= DimensionToPort.GetHashCode();
    if (DimensionToStbd != 0) hash ^= DimensionToStbd.GetHashCode();
    if (FixType != global::ElleVo.Ais.ProtoBuf.Epfd.Undefined) hash ^= FixType.GetHashCode();
    if (EtaMonth != 0) hash ^= EtaMonth.GetHashCode();
    if (EtaDay != 0) hash ^= EtaDay.GetHashCode();
    if (EtaHour != 0) hash ^= EtaHour.GetHashCode();
    if (EtaMinute != 0) hash ^= EtaMinute.GetHashCode();
    // Uses the same bitwise comparer as Equals so that the hash and equality agree on NaN and
    // signed zero.
    if (Draught != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Draught);
    if (Destination.Length != 0) hash ^= Destination.GetHashCode();
    if (Dte != false) hash ^= Dte.GetHashCode();
    if (PosixTime != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PosixTime);
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Renders the message as diagnostic JSON through the protobuf JsonFormatter, which relies on
    // the Descriptor above for field names.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Each tag byte is the field number shifted left by three, ORed with the wire type; for Id,
    // field 1 with varint type 0 gives 1*8+0 = 8.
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
    if (AisVersion != 0) {
      output.WriteRawTag(40);
      output.WriteUInt32(AisVersion);
    }
    if (ImoNumber != 0) {
      output.WriteRawTag(48);
      output.WriteUInt32(ImoNumber);
    }
    if (CallSign.Length != 0) {
      // Field 7 with length-delimited type 2 gives 7*8+2 = 58; WriteString then writes the UTF-8
      // byte length followed by the bytes.
      output.WriteRawTag(58);
      output.WriteString(CallSign);
    }
    if (VesselName.Length != 0) {
      output.WriteRawTag(66);
      output.WriteString(VesselName);
    }
    if (ShipType != global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable) {
      output.WriteRawTag(72);
      // The enum is written as its int value; a value read from input that has no named member is
      // written back unchanged.
      output.WriteEnum((int) ShipType);
    }
    if (DimensionToBow != 0) {
      output.WriteRawTag(80);
      output.WriteUInt32(DimensionToBow);
    }
    if (DimensionToStern != 0) {
      output.WriteRawTag(88);
      output.WriteUInt32(DimensionToStern);
    }
    if (DimensionToPort != 0) {
      output.WriteRawTag(96);
      output.WriteUInt32(DimensionToPort);
    }
    if (DimensionToStbd != 0) {
      output.WriteRawTag(104);
      output.WriteUInt32(DimensionToStbd);
    }
    if (FixType != global::ElleVo.Ais.ProtoBuf.Epfd.Undefined) {
      output.WriteRawTag(112);
      output.WriteEnum((int) FixType);
    }
    if (EtaMonth != 0) {
      output.WriteRawTag(120);
      output.WriteUInt32(EtaMonth);
    }
    if (EtaDay != 0) {
      // Field 16 varint gives 16*8 = 128, which needs two varint bytes: the low seven bits with
      // the high bit set (128) and then 1.
      output.WriteRawTag(128, 1);
      output.WriteUInt32(EtaDay);
    }
    if (EtaHour != 0) {
      output.WriteRawTag(136, 1);
      output.WriteUInt32(EtaHour);
    }
    if (EtaMinute != 0) {
      output.WriteRawTag(144, 1);
      output.WriteUInt32(EtaMinute);
    }
    if (Draught != 0D) {
      // Field 19 with 64-bit type 1 gives 19*8+1 = 153, encoded as the bytes 153 and 1, followed
      // by eight bytes of the double.
      output.WriteRawTag(153, 1);
      output.WriteDouble(Draught);
    }
    if (Destination.Length != 0) {
      // Field 20 length-delimited gives 20*8+2 = 162, encoded as 162 and 1.
      output.WriteRawTag(162, 1);
      output.WriteString(Destination);
    }
    if (Dte != false) {
      output.WriteRawTag(168, 1);
      output.WriteBool(Dte);
    }
    if (PosixTime != 0D) {
      // Field 22 with 64-bit type gives 22*8+1 = 177, encoded as 177 and 1.
      output.WriteRawTag(177, 1);
      output.WriteDouble(PosixTime);
    }
    // Unknown fields go last, after all known fields, in the order they were read.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Id != 0) {
      // One byte covers the tag for fields 1 to 15, plus the varint length of the value; for
      // example, Id 300 takes 2 value bytes, so the field adds 3.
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
    if (AisVersion != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(AisVersion);
    }
    if (ImoNumber != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ImoNumber);
    }
    if (CallSign.Length != 0) {
      // ComputeStringSize includes the length prefix as well as the UTF-8 bytes, so a 5-character
      // ASCII call sign adds 1 + (1 + 5) = 7.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(CallSign);
    }
    if (VesselName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(VesselName);
    }
    if (ShipType != global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ShipType);
    }
    if (DimensionToBow != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToBow);
    }
    if (DimensionToStern != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToStern);
    }
    if (DimensionToPort != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToPort);
    }
    if (DimensionToStbd != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DimensionToStbd);
    }
    if (FixType != global::ElleVo.Ais.ProtoBuf.Epfd.Undefined) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) FixType);
    }
    if (EtaMonth != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(EtaMonth);
    }
    if (EtaDay != 0) {
      // Fields 16 and above need a two-byte tag, which is why the constant becomes 2 from here on,
      // matching the two-byte tags WriteTo emits.
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(EtaDay);
    }
    if (EtaHour != 0) {
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(EtaHour);
    }
    if (EtaMinute != 0) {
      size += 2 + pb::CodedOutputStream.ComputeUInt32Size(EtaMinute);
    }
    if (Draught != 0D) {
      // 2 tag bytes plus 8 bytes of fixed 64-bit double gives 10, whatever the value.
      size += 10;
    }
    if (Destination.Length != 0) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(Destination);
    }
    if (Dte != false) {
      // 2 tag bytes plus a single byte for the bool, since it is only written when true.
      size += 2 + 1;
    }
    if (PosixTime != 0D) {
      size += 10;
    }
    if (_unknownFields != null) {
      // Adds the encoded size of the unknown fields so that the total matches what WriteTo emits.
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(MessageType5 other) {
    // Merging from null leaves this instance unchanged.
    if (other == null) {
      return;
    }
    // Only values that differ from the default are copied, so a field set to zero, empty or false
    // in other can never clear a value already held here.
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
    if (other.AisVersion != 0) {
      AisVersion = other.AisVersion;
    }
    if (other.ImoNumber != 0) {
      ImoNumber = other.ImoNumber;
    }
    if (other.CallSign.Length != 0) {
      CallSign = other.CallSign;
    }
    if (other.VesselName.Length != 0) {
      VesselName = other.VesselName;
    }
    if (other.ShipType != global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable) {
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
    if (other.FixType != global::ElleVo.Ais.ProtoBuf.Epfd.Undefined) {
      FixType = other.FixType;
    }
    if (other.EtaMonth != 0) {
      EtaMonth = other.EtaMonth;
    }
    if (other.EtaDay != 0) {
      EtaDay = other.EtaDay;
    }
    if (other.EtaHour != 0) {
      EtaHour = other.EtaHour;
    }
    if (other.EtaMinute != 0) {
      EtaMinute = other.EtaMinute;
    }
    if (other.Draught != 0D) {
      Draught = other.Draught;
    }
    if (other.Destination.Length != 0) {
      Destination = other.Destination;
    }
    if (other.Dte != false) {
      Dte = other.Dte;
    }
    if (other.PosixTime != 0D) {
      PosixTime = other.PosixTime;
    }
    // Unknown fields from other are combined with this instance's own rather than replacing them.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
    // loop; each case value is the full decoded tag, matching the raw tag bytes used in WriteTo.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed, including a known field number arriving with an unexpected wire
          // type, is saved in the unknown-field set so it survives a later WriteTo.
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
        case 40: {
          AisVersion = input.ReadUInt32();
          break;
        }
        case 48: {
          ImoNumber = input.ReadUInt32();
          break;
        }
        case 58: {
          CallSign = input.ReadString();
          break;
        }
        case 66: {
          VesselName = input.ReadString();
          break;
        }
        case 72: {
          // Assigns the backing field directly with a cast, so an enum number with no named member
          // is kept as its int value rather than being rejected.
          shipType_ = (global::ElleVo.Ais.ProtoBuf.ShipType) input.ReadEnum();
          break;
        }
        case 80: {
          DimensionToBow = input.ReadUInt32();
          break;
        }
        case 88: {
          DimensionToStern = input.ReadUInt32();
          break;
        }
        case 96: {
          DimensionToPort = input.ReadUInt32();
          break;
        }
        case 104: {
          DimensionToStbd = input.ReadUInt32();
          break;
        }
        case 112: {
          fixType_ = (global::ElleVo.Ais.ProtoBuf.Epfd) input.ReadEnum();
          break;
        }
        case 120: {
          EtaMonth = input.ReadUInt32();
          break;
        }
        // Tag 128 is the decoded form of the two bytes 128 and 1 that WriteTo emits for EtaDay.
        case 128: {
          EtaDay = input.ReadUInt32();
          break;
        }
        case 136: {
          EtaHour = input.ReadUInt32();
          break;
        }
        case 144: {
          EtaMinute = input.ReadUInt32();
          break;
        }
        case 153: {
          // When a field number appears more than once in the input, each read overwrites the
          // earlier value, so the last one wins.
          Draught = input.ReadDouble();
          break;
        }
        case 162: {
          Destination = input.ReadString();
          break;
        }
        case 168: {
          Dte = input.ReadBool();
          break;
        }
        case 177: {
          // Reads eight bytes as a double under tag 177, the decoded form of the bytes 177 and 1.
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
