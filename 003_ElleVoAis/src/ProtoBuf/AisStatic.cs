/*
 * Defines the AisStatic protocol-buffer message. It has 21 scalar fields: unsigned integers,
 * strings, two enums, two doubles and a bool. It also keeps any fields it does not recognise, and
 * provides the serialization, merge, equality and cloning members that Google.Protobuf expects of
 * an IMessage. Reading goes through Parser or MergeFrom(CodedInputStream), which dispatches on
 * each wire tag. Writing pairs CalculateSize with WriteTo, and both handle the same fields in
 * field-number order. Each field follows proto3 rules: a value equal to its default (0, "", false,
 * NotAvailable, Undefined) is not written, hashed or merged, so all these members must agree on
 * what counts as a default.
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
  /// Each property setter writes straight to its backing field, so an instance is mutable after
  /// parsing. Clone is the way to get an independent copy before changing one.
  /// </summary>
  public sealed class AisStatic : pb::IMessage<AisStatic>
  {
    /// <summary>
    /// Shared parser whose factory builds an empty AisStatic for each parse; that instance is then
    /// filled by MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<AisStatic> _parser = new pb::MessageParser<AisStatic>(() => new AisStatic());
    /// <summary>
    /// Holds fields read from the wire whose tags the MergeFrom switch does not match. It stays
    /// null until the first such field arrives, which is why WriteTo, CalculateSize and GetHashCode
    /// test it for null before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>Field number for the "mmsi" field.</summary>
    public const int MmsiFieldNumber = 1;
    /// <summary>
    /// Integer backing fields start at 0, the proto3 default, so a freshly built message serialises
    /// to zero bytes until some field is set.
    /// </summary>
    private uint mmsi_;

    /// <summary>Field number for the "imo_number" field.</summary>
    public const int ImoNumberFieldNumber = 6;
    /// <summary>
    /// The field numbers jump from 1 to 6. A tag carrying any number from 2 to 5 therefore lands in
    /// _unknownFields rather than in a property.
    /// </summary>
    private uint imoNumber_;

    /// <summary>Field number for the "call_sign" field.</summary>
    public const int CallSignFieldNumber = 7;

    /// <summary>Field number for the "vessel_name" field.</summary>
    public const int VesselNameFieldNumber = 8;

    /// <summary>Field number for the "ship_type" field.</summary>
    public const int ShipTypeFieldNumber = 9;
    /// <summary>
    /// The enum fields default to NotAvailable and Undefined. The write, size, hash and merge code
    /// compares against these same members to decide whether the field is present, so changing a
    /// default here means changing it in all four places.
    /// </summary>
    private global::ElleVo.Ais.ProtoBuf.ShipType shipType_ = global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable;

    /// <summary>Field number for the "dimension_to_bow" field.</summary>
    public const int DimensionToBowFieldNumber = 10;
    private uint dimensionToBow_;

    /// <summary>Field number for the "dimension_to_stern" field.</summary>
    public const int DimensionToSternFieldNumber = 11;
    private uint dimensionToStern_;

    /// <summary>Field number for the "dimension_to_port" field.</summary>
    public const int DimensionToPortFieldNumber = 12;
    private uint dimensionToPort_;

    /// <summary>Field number for the "dimension_to_stbd" field.</summary>
    public const int DimensionToStbdFieldNumber = 13;
    private uint dimensionToStbd_;

    /// <summary>Field number for the "fix_type" field.</summary>
    public const int FixTypeFieldNumber = 14;
    private global::ElleVo.Ais.ProtoBuf.Epfd fixType_ = global::ElleVo.Ais.ProtoBuf.Epfd.Undefined;

    /// <summary>Field number for the "eta_month" field.</summary>
    public const int EtaMonthFieldNumber = 15;
    private uint etaMonth_;

    /// <summary>Field number for the "eta_day" field.</summary>
    public const int EtaDayFieldNumber = 16;
    private uint etaDay_;

    /// <summary>Field number for the "eta_hour" field.</summary>
    public const int EtaHourFieldNumber = 17;
    private uint etaHour_;

    /// <summary>Field number for the "eta_minute" field.</summary>
    public const int EtaMinuteFieldNumber = 18;
    private uint etaMinute_;

    /// <summary>Field number for the "draught" field.</summary>
    public const int DraughtFieldNumber = 19;
    /// <summary>
    /// Draught and PosixTime are doubles sent as fixed 8-byte values, so their encoded size does
    /// not depend on magnitude.
    /// </summary>
    private double draught_;

    /// <summary>Field number for the "destination" field.</summary>
    public const int DestinationFieldNumber = 20;

    /// <summary>Field number for the "dte" field.</summary>
    public const int DteFieldNumber = 21;
    private bool dte_;

    /// <summary>Field number for the "posix_time" field.</summary>
    public const int PosixTimeFieldNumber = 22;
    private double posixTime_;

    /// <summary>Field number for the "vendor_id" field.</summary>
    public const int VendorIdFieldNumber = 23;

    /// <summary>Field number for the "model" field.</summary>
    public const int ModelFieldNumber = 24;
    private uint model_;

    /// <summary>Field number for the "serial" field.</summary>
    public const int SerialFieldNumber = 25;
    private uint serial_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<AisStatic> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Returns the entry at index 1 of the MessageTypes list held by AisReflection.Descriptor, so
      // reflection and JSON formatting work from the schema stored there.
      get { return global::ElleVo.Ais.ProtoBuf.AisReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member that forwards to the static Descriptor, so code holding only an
      // IMessage reaches the same descriptor.
      get { return Descriptor; }
    }

    /// <summary>
    /// Leaves every field at its initializer, the all-default state that the Parser factory starts
    /// from.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AisStatic() {
    }

    /// <summary>
    /// Copies each field one by one. Strings are shared by reference, which is harmless because
    /// .NET strings are immutable. The unknown-field set goes through UnknownFieldSet.Clone rather
    /// than plain assignment.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AisStatic(AisStatic other) : this() {
      mmsi_ = other.mmsi_;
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
      vendorId_ = other.vendorId_;
      model_ = other.model_;
      serial_ = other.serial_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AisStatic Clone() {
      // Delegates to the copy constructor, so a field added to the class must also be added there
      // or clones will lack it.
      return new AisStatic(this);
    }

    /// <summary>
    /// Numeric setters accept any value without range checks. A value of 0 is indistinguishable
    /// from "not set" once serialised.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Mmsi {
      get { return mmsi_; }
      set {
        mmsi_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint ImoNumber {
      get { return imoNumber_; }
      set {
        imoNumber_ = value;
      }
    }

    /// <summary>
    /// String fields start as "" so presence tests can use Length != 0 without a null check.
    /// </summary>
    private string callSign_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CallSign {
      get { return callSign_; }
      set {
        // CheckNotNull throws ArgumentNullException on null. That keeps CallSign, VesselName,
        // Destination and VendorId never null, which every Length test in this class relies on.
        callSign_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    private string vesselName_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string VesselName {
      get { return vesselName_; }
      set {
        vesselName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::ElleVo.Ais.ProtoBuf.ShipType ShipType {
      get { return shipType_; }
      set {
        shipType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint DimensionToBow {
      get { return dimensionToBow_; }
      set {
        dimensionToBow_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint DimensionToStern {
      get { return dimensionToStern_; }
      set {
        dimensionToStern_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint DimensionToPort {
      get { return dimensionToPort_; }
      set {
        dimensionToPort_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint DimensionToStbd {
      get { return dimensionToStbd_; }
      set {
        dimensionToStbd_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::ElleVo.Ais.ProtoBuf.Epfd FixType {
      get { return fixType_; }
      set {
        fixType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint EtaMonth {
      get { return etaMonth_; }
      set {
        etaMonth_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint EtaDay {
      get { return etaDay_; }
      set {
        etaDay_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint EtaHour {
      get { return etaHour_; }
      set {
        etaHour_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint EtaMinute {
      get { return etaMinute_; }
      set {
        etaMinute_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double Draught {
      get { return draught_; }
      set {
        draught_ = value;
      }
    }

    /// <summary>
    /// Like the other strings, an empty Destination counts as absent, so it is neither written nor
    /// copied by MergeFrom(AisStatic).
    /// </summary>
    private string destination_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Destination {
      get { return destination_; }
      set {
        destination_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Dte {
      get { return dte_; }
      set {
        dte_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double PosixTime {
      get { return posixTime_; }
      set {
        posixTime_ = value;
      }
    }

    private string vendorId_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string VendorId {
      get { return vendorId_; }
      set {
        vendorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Model {
      get { return model_; }
      set {
        model_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Serial {
      get { return serial_; }
      set {
        serial_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast turns a null or non-AisStatic argument into null, and the typed overload then
      // returns false.
      return Equals(other as AisStatic);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(AisStatic other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in field-number order and the first mismatch returns false. Strings
      // use ==, which compares characters ordinally, not by culture.
      if (Mmsi != other.Mmsi) return false;
      if (ImoNumber != other.ImoNumber) return false;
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
      // Doubles are compared through the bitwise comparer rather than ==, so a NaN equals a
      // bit-identical NaN, which == would report as unequal.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Draught, other.Draught)) return false;
      if (Destination != other.Destination) return false;
      if (Dte != other.Dte) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(PosixTime, other.PosixTime)) return false;
      if (VendorId != other.VendorId) return false;
      if (Model != other.Model) return false;
      if (Serial != other.Serial) return false;
      // Unknown fields take part in equality as well, so two messages with equal known fields but
      // different unrecognised wire data are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. A field set to its default
      // therefore hashes the same as one never set, matching Equals. Example: only Mmsi = 5 gives
      // 1 ^ 5 = 4, since uint.GetHashCode returns the value itself.
      int hash = 1;
      if (Mmsi != 0) hash ^= Mmsi.GetHashCode();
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
      // Doubles hash through the same bitwise comparer that Equals uses, keeping hashing
      // consistent with equality.
      if (Draught != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Draught);
      if (Destination.Length != 0) hash ^= Destination.GetHashCode();
      if (Dte != false) hash ^= Dte.GetHashCode();
      if (PosixTime != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(PosixTime);
      if (VendorId.Length != 0) hash ^= VendorId.GetHashCode();
      if (Model != 0) hash ^= Model.GetHashCode();
      if (Serial != 0) hash ^= Serial.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON via JsonFormatter.ToDiagnosticString, for logs and debugging
      // output.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Emits each non-default field as a tag followed by its value, in ascending field number, then
    /// any unknown fields. For the same state, the bytes written must total what CalculateSize
    /// returns.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Mmsi != 0) {
        // Each raw tag is (field number << 3) | wire type from the protobuf encoding. Mmsi is
        // 1<<3|0 = 8, ImoNumber is 6<<3|0 = 48, and CallSign is 7<<3|2 = 58 because strings are
        // length-delimited.
        output.WriteRawTag(8);
        output.WriteUInt32(Mmsi);
      }
      if (ImoNumber != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(ImoNumber);
      }
      if (CallSign.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(CallSign);
      }
      if (VesselName.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(VesselName);
      }
      if (ShipType != global::ElleVo.Ais.ProtoBuf.ShipType.NotAvailable) {
        output.WriteRawTag(72);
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
        // From field 16 upward the tag exceeds 127 and takes two varint bytes. Field 16 gives
        // 16<<3|0 = 128, written as 128 then 1: the low seven bits with the continuation bit set,
        // then the remaining high bits.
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
        // Draught uses wire type 1 (fixed 64-bit): 19<<3|1 = 153, sent as the varint bytes 153, 1.
        output.WriteRawTag(153, 1);
        output.WriteDouble(Draught);
      }
      if (Destination.Length != 0) {
        output.WriteRawTag(162, 1);
        output.WriteString(Destination);
      }
      if (Dte != false) {
        output.WriteRawTag(168, 1);
        output.WriteBool(Dte);
      }
      if (PosixTime != 0D) {
        // PosixTime is field 22 with wire type 1: 22<<3|1 = 177, sent as bytes 177, 1.
        output.WriteRawTag(177, 1);
        output.WriteDouble(PosixTime);
      }
      if (VendorId.Length != 0) {
        output.WriteRawTag(186, 1);
        output.WriteString(VendorId);
      }
      if (Model != 0) {
        output.WriteRawTag(192, 1);
        output.WriteUInt32(Model);
      }
      if (Serial != 0) {
        output.WriteRawTag(200, 1);
        output.WriteUInt32(Serial);
      }
      // Unrecognised fields collected during parsing are written back after the known ones, so
      // they survive a read-then-write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Adds tag bytes plus encoded value size for each non-default field, using exactly the
      // conditions in WriteTo. If a condition changes in one method but not the other, the
      // computed size no longer matches the bytes written.
      int size = 0;
      if (Mmsi != 0) {
        // Tags for fields 1 to 15 fit in one byte, hence 1 plus the value size. ComputeUInt32Size
        // gives the varint length: an Mmsi of 300 takes 2 bytes, so 3 in total.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Mmsi);
      }
      if (ImoNumber != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ImoNumber);
      }
      if (CallSign.Length != 0) {
        // ComputeStringSize covers the length prefix and the UTF-8 bytes. CallSign "ABC" gives 1 +
        // 3 = 4, plus the tag byte makes 5.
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
        // From field 16 onward the tag needs two bytes, so the constant becomes 2. An EtaDay of 12
        // gives 2 + 1 = 3.
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(EtaDay);
      }
      if (EtaHour != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(EtaHour);
      }
      if (EtaMinute != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(EtaMinute);
      }
      if (Draught != 0D) {
        // A set double costs two tag bytes plus an 8-byte fixed value, 10 bytes whatever the
        // number.
        size += 2 + 8;
      }
      if (Destination.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Destination);
      }
      if (Dte != false) {
        // A true bool is written as a single varint byte, so Dte costs 2 + 1 = 3 bytes when set
        // and nothing when false.
        size += 2 + 1;
      }
      if (PosixTime != 0D) {
        size += 2 + 8;
      }
      if (VendorId.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(VendorId);
      }
      if (Model != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(Model);
      }
      if (Serial != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(Serial);
      }
      // Unknown fields add their own encoded size, matching the trailing write in WriteTo.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Each non-default field of other overwrites the local value, and default fields leave the
    /// local value unchanged. Merging therefore never resets a field to 0, "" or false. A null
    /// other is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(AisStatic other) {
      if (other == null) {
        return;
      }
      if (other.Mmsi != 0) {
        Mmsi = other.Mmsi;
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
      if (other.VendorId.Length != 0) {
        VendorId = other.VendorId;
      }
      if (other.Model != 0) {
        Model = other.Model;
      }
      if (other.Serial != 0) {
        Serial = other.Serial;
      }
      // Unknown fields from other are combined with this message's set through
      // UnknownFieldSet.MergeFrom, and the result replaces _unknownFields.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0, which marks the end of input, and assigns each
    /// recognised field. If a tag repeats, the later value overwrites the earlier one, so the last
    /// occurrence wins.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unmatched tags are handed to UnknownFieldSet.MergeFieldFrom, which stores the field
            // so it can be written out again. Because the case labels match whole tag values, a
            // known field number sent with a different wire type also ends up here.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Mmsi = input.ReadUInt32();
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
            // The enum value is cast and stored straight into the backing field. A number that
            // matches no ShipType member is kept as is and written back unchanged by WriteTo.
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
            // FixType is read the same way; any integer becomes an Epfd value through the cast,
            // with no check against its members.
            fixType_ = (global::ElleVo.Ais.ProtoBuf.Epfd) input.ReadEnum();
            break;
          }
          case 120: {
            EtaMonth = input.ReadUInt32();
            break;
          }
          // Two-byte tags are matched by their decoded value, 128 for field 16, because ReadTag
          // returns the whole varint rather than its raw bytes.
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
          // 153 is field 19 with wire type 1. ReadDouble consumes the 8-byte little-endian value
          // that follows the tag.
          case 153: {
            Draught = input.ReadDouble();
            break;
          }
          case 162: {
            Destination = input.ReadString();
            break;
          }
          // ReadBool reads a varint and treats any nonzero value as true.
          case 168: {
            Dte = input.ReadBool();
            break;
          }
          // 177 is field 22 with wire type 1, so PosixTime is read as another fixed 8-byte double.
          case 177: {
            PosixTime = input.ReadDouble();
            break;
          }
          case 186: {
            VendorId = input.ReadString();
            break;
          }
          case 192: {
            Model = input.ReadUInt32();
            break;
          }
          case 200: {
            Serial = input.ReadUInt32();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
