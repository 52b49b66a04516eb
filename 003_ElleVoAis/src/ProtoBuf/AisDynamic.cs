/*
 * Holds a message of twelve scalar fields and reads and writes it in the protobuf binary format.
 * Data usually arrives through Parser, which calls MergeFrom(CodedInputStream); that method
 * dispatches on each wire tag and keeps any unrecognized field in _unknownFields. WriteTo and
 * CalculateSize walk the same fields in the same field-number order, so they must agree byte for
 * byte. Each field is written, hashed or merged only when it differs from its zero default, so a
 * zero value and an absent one look the same. Equals compares doubles by bit pattern.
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
    /// Sealed class whose whole state is twelve value-type fields plus the unknown-field set, the
    /// only member that needs more than assignment to copy.
    /// </summary>
    public sealed class AisDynamic : pb::IMessage<AisDynamic>
    {
        /// <summary>
        /// Shared by all callers; its factory makes an empty AisDynamic, which the library then
        /// fills by calling MergeFrom(CodedInputStream).
        /// </summary>
        private static readonly pb::MessageParser<AisDynamic> _parser = new pb::MessageParser<AisDynamic>(() => new AisDynamic());
        /// <summary>
        /// Stays null until an unrecognized tag is read or merged in; GetHashCode, WriteTo and
        /// CalculateSize test for null before using it.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static pb::MessageParser<AisDynamic> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static pbr::MessageDescriptor Descriptor {
          // Index 0 ties this class to the first message type in the descriptor's list, so that
          // list's order must not change.
          get { return global::ElleVo.Ais.ProtoBuf.AisReflection.Descriptor.MessageTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AisDynamic() {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AisDynamic(AisDynamic other) : this() {
          // Every field is a value type or enum, so plain assignment gives an independent copy;
          // only the unknown-field set is cloned rather than shared.
          mmsi_ = other.mmsi_;
          lat_ = other.lat_;
          lon_ = other.lon_;
          heading_ = other.heading_;
          altitude_ = other.altitude_;
          cog_ = other.cog_;
          sog_ = other.sog_;
          accuracy_ = other.accuracy_;
          utcTimeStamp_ = other.utcTimeStamp_;
          navigationStatus_ = other.navigationStatus_;
          rot_ = other.rot_;
          staticHash_ = other.staticHash_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public AisDynamic Clone() {
          // Built on the copy constructor, so later changes to the clone leave this instance
          // untouched.
          return new AisDynamic(this);
        }

        /// <summary>Field number for the "mmsi" field.</summary>
        public const int MmsiFieldNumber = 1;
        private uint mmsi_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public uint Mmsi {
          get { return mmsi_; }
          // Setters store any value without checks; setting 0 makes the field vanish from the
          // encoded output.
          set {
            mmsi_ = value;
          }
        }

        /// <summary>Field number for the "lat" field.</summary>
        public const int LatFieldNumber = 2;
        private double lat_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Lat {
          get { return lat_; }
          set {
            // Lat and the other double fields use wire type 1, a fixed eight bytes whatever the
            // value.
            lat_ = value;
          }
        }

        /// <summary>Field number for the "lon" field.</summary>
        public const int LonFieldNumber = 3;
        private double lon_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Lon {
          get { return lon_; }
          set {
            lon_ = value;
          }
        }

        /// <summary>Field number for the "heading" field.</summary>
        public const int HeadingFieldNumber = 4;
        private double heading_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Heading {
          get { return heading_; }
          set {
            heading_ = value;
          }
        }

        /// <summary>Field number for the "altitude" field.</summary>
        public const int AltitudeFieldNumber = 5;
        private double altitude_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Altitude {
          get { return altitude_; }
          set {
            altitude_ = value;
          }
        }

        /// <summary>Field number for the "cog" field.</summary>
        public const int CogFieldNumber = 6;
        private double cog_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Cog {
          get { return cog_; }
          set {
            cog_ = value;
          }
        }

        /// <summary>Field number for the "sog" field.</summary>
        public const int SogFieldNumber = 7;
        private double sog_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Sog {
          get { return sog_; }
          set {
            sog_ = value;
          }
        }

        /// <summary>Field number for the "accuracy" field.</summary>
        public const int AccuracyFieldNumber = 8;
        /// <summary>
        /// Encoded as a one-byte varint under tag 64 (field 8, wire type 0), and only when true.
        /// </summary>
        private bool accuracy_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool Accuracy {
          get { return accuracy_; }
          set {
            accuracy_ = value;
          }
        }

        /// <summary>Field number for the "utc_time_stamp" field.</summary>
        public const int UtcTimeStampFieldNumber = 9;
        private double utcTimeStamp_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double UtcTimeStamp {
          get { return utcTimeStamp_; }
          set {
            utcTimeStamp_ = value;
          }
        }

        /// <summary>Field number for the "navigation_status" field.</summary>
        public const int NavigationStatusFieldNumber = 10;
        /// <summary>
        /// Takes whatever int arrives on the wire, cast without a range check, so it can hold a
        /// number that names no NavigationStatus member.
        /// </summary>
        private global::ElleVo.Ais.ProtoBuf.NavigationStatus navigationStatus_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::ElleVo.Ais.ProtoBuf.NavigationStatus NavigationStatus {
          get { return navigationStatus_; }
          set {
            navigationStatus_ = value;
          }
        }

        /// <summary>Field number for the "rot" field.</summary>
        public const int RotFieldNumber = 11;
        private double rot_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double Rot {
          get { return rot_; }
          set {
            rot_ = value;
          }
        }

        /// <summary>Field number for the "static_hash" field.</summary>
        public const int StaticHashFieldNumber = 12;
        /// <summary>
        /// Like Mmsi, a varint under tag 96 (12 &lt;&lt; 3); a value of 0 is never written.
        /// </summary>
        private uint staticHash_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public uint StaticHash {
          get { return staticHash_; }
          set {
            staticHash_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override bool Equals(object other) {
          // The as cast yields null for any other type, which the typed overload turns into false.
          return Equals(other as AisDynamic);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool Equals(AisDynamic other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Mmsi != other.Mmsi) return false;
          // Bitwise comparison makes a NaN equal to a NaN with the same bits and tells 0.0 apart
          // from -0.0, unlike the == operator.
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Lat, other.Lat)) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Lon, other.Lon)) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Heading, other.Heading)) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Altitude, other.Altitude)) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Cog, other.Cog)) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Sog, other.Sog)) return false;
          if (Accuracy != other.Accuracy) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(UtcTimeStamp, other.UtcTimeStamp)) return false;
          if (NavigationStatus != other.NavigationStatus) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Rot, other.Rot)) return false;
          if (StaticHash != other.StaticHash) return false;
          // Static object.Equals treats two null unknown-field sets as equal, so messages that
          // never met unknown fields compare on the twelve known fields alone.
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetHashCode() {
          // Seeded with 1 and combined by XOR; zero-valued fields are skipped, so an all-default
          // message with no unknown fields hashes to 1. Fields equal under Equals contribute the
          // same way, so equal messages hash alike.
          int hash = 1;
          if (Mmsi != 0) hash ^= Mmsi.GetHashCode();
          if (Lat != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Lat);
          if (Lon != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Lon);
          if (Heading != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Heading);
          if (Altitude != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Altitude);
          if (Cog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Cog);
          if (Sog != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Sog);
          if (Accuracy != false) hash ^= Accuracy.GetHashCode();
          if (UtcTimeStamp != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(UtcTimeStamp);
          if (NavigationStatus != 0) hash ^= NavigationStatus.GetHashCode();
          if (Rot != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Rot);
          if (StaticHash != 0) hash ^= StaticHash.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override string ToString() {
            // Produces JSON text for debugging through the library's diagnostic formatter.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void WriteTo(pb::CodedOutputStream output) {
          // Each tag is the field number shifted left three bits, ORed with the wire type: 8 is
          // field 1 as varint (1<<3|0), 17 is field 2 as fixed 64-bit (2<<3|1). These values must
          // match the cases in MergeFrom(CodedInputStream).
          if (Mmsi != 0) {
            output.WriteRawTag(8);
            output.WriteUInt32(Mmsi);
          }
          // A negative zero compares equal to 0D, so -0.0 is not written and reads back as 0.0;
          // NaN fails the test and is written.
          if (Lat != 0D) {
            output.WriteRawTag(17);
            output.WriteDouble(Lat);
          }
          if (Lon != 0D) {
            output.WriteRawTag(25);
            output.WriteDouble(Lon);
          }
          if (Heading != 0D) {
            output.WriteRawTag(33);
            output.WriteDouble(Heading);
          }
          if (Altitude != 0D) {
            output.WriteRawTag(41);
            output.WriteDouble(Altitude);
          }
          if (Cog != 0D) {
            output.WriteRawTag(49);
            output.WriteDouble(Cog);
          }
          if (Sog != 0D) {
            output.WriteRawTag(57);
            output.WriteDouble(Sog);
          }
          if (Accuracy != false) {
            output.WriteRawTag(64);
            output.WriteBool(Accuracy);
          }
          if (UtcTimeStamp != 0D) {
            output.WriteRawTag(73);
            output.WriteDouble(UtcTimeStamp);
          }
          // Tag 80 is 10<<3 with wire type 0; the enum goes out as its int value, so an
          // out-of-range number read earlier is written back unchanged.
          if (NavigationStatus != 0) {
            output.WriteRawTag(80);
            output.WriteEnum((int) NavigationStatus);
          }
          if (Rot != 0D) {
            output.WriteRawTag(89);
            output.WriteDouble(Rot);
          }
          if (StaticHash != 0) {
            output.WriteRawTag(96);
            output.WriteUInt32(StaticHash);
          }
          // Unknown fields follow the known ones, so they pass through a read-write round trip
          // even though this class never interprets them.
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int CalculateSize() {
          // Must mirror WriteTo exactly: each present field adds one tag byte (every tag here is
          // below 128) plus its payload. Example: Mmsi 300 needs a two-byte varint, giving 3, and
          // a set Lat adds 1 + 8 = 9, so a message with only those two fields is 12 bytes.
          int size = 0;
          if (Mmsi != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Mmsi);
          }
          if (Lat != 0D) {
            // Doubles always take 8 bytes on the wire, so no size computation is needed.
            size += 1 + 8;
          }
          if (Lon != 0D) {
            size += 1 + 8;
          }
          if (Heading != 0D) {
            size += 1 + 8;
          }
          if (Altitude != 0D) {
            size += 1 + 8;
          }
          if (Cog != 0D) {
            size += 1 + 8;
          }
          if (Sog != 0D) {
            size += 1 + 8;
          }
          if (Accuracy != false) {
            size += 1 + 1;
          }
          if (UtcTimeStamp != 0D) {
            size += 1 + 8;
          }
          if (NavigationStatus != 0) {
            // A negative enum value costs ten bytes, because negative ints are sign-extended to 64
            // bits when written as varints.
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NavigationStatus);
          }
          if (Rot != 0D) {
            size += 1 + 8;
          }
          if (StaticHash != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(StaticHash);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void MergeFrom(AisDynamic other) {
          // A null source is ignored rather than thrown on.
          if (other == null) {
            return;
          }
          // Only non-zero source values overwrite, so a merge can set a field but never reset it
          // to its default.
          if (other.Mmsi != 0) {
            Mmsi = other.Mmsi;
          }
          if (other.Lat != 0D) {
            Lat = other.Lat;
          }
          if (other.Lon != 0D) {
            Lon = other.Lon;
          }
          if (other.Heading != 0D) {
            Heading = other.Heading;
          }
          if (other.Altitude != 0D) {
            Altitude = other.Altitude;
          }
          if (other.Cog != 0D) {
            Cog = other.Cog;
          }
          if (other.Sog != 0D) {
            Sog = other.Sog;
          }
          if (other.Accuracy != false) {
            Accuracy = other.Accuracy;
          }
          if (other.UtcTimeStamp != 0D) {
            UtcTimeStamp = other.UtcTimeStamp;
          }
          if (other.NavigationStatus != 0) {
            NavigationStatus = other.NavigationStatus;
          }
          if (other.Rot != 0D) {
            Rot = other.Rot;
          }
          if (other.StaticHash != 0) {
            StaticHash = other.StaticHash;
          }
          // Combines both unknown-field sets rather than replacing this one.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          // Reads tags until ReadTag returns 0, which marks the end of the input; a field that
          // appears twice ends with the later value.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              // Unrecognized tags, including a known field number with another wire type (for
              // example Lat sent as tag 16, 2<<3|0), are kept in _unknownFields instead of being
              // dropped.
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 8: {
                Mmsi = input.ReadUInt32();
                break;
              }
              case 17: {
                Lat = input.ReadDouble();
                break;
              }
              case 25: {
                Lon = input.ReadDouble();
                break;
              }
              case 33: {
                Heading = input.ReadDouble();
                break;
              }
              case 41: {
                Altitude = input.ReadDouble();
                break;
              }
              case 49: {
                Cog = input.ReadDouble();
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
                UtcTimeStamp = input.ReadDouble();
                break;
              }
              case 80: {
                // Assigns the backing field directly instead of going through the property as the
                // other cases do; the result is the same because the setter only assigns.
                navigationStatus_ = (global::ElleVo.Ais.ProtoBuf.NavigationStatus) input.ReadEnum();
                break;
              }
              case 89: {
                Rot = input.ReadDouble();
                break;
              }
              case 96: {
                StaticHash = input.ReadUInt32();
                break;
              }
            }
          }
        }

    }
#endregion

}

#endregion Designer generated code
