/*
 * Holds one imaging observation as a protocol buffer message: two optional timestamps, an optional
 * rigid body transform, six repeated float lists named for Cartesian and spherical components, and
 * two double scalars for azimuth start and step. Values enter through the property setters, the
 * returned lists, MergeFrom or the static Parser, and leave through WriteTo, which hands off to
 * the library and comes back into InternalWriteTo. CalculateSize must count exactly the bytes
 * InternalWriteTo emits, so both test the same null and zero conditions in the same field order.
 * Fields whose tags the parser does not match are kept in _unknownFields and written back out
 * last.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace ElleVo.NavViewCore.Protobuf.Observations
{

    /// <summary>
    /// Implements IBufferMessage as well as IMessage so that the library's WriteRawMessage and
    /// ReadRawMessage calls below can reach InternalWriteTo and InternalMergeFrom.
    /// </summary>
    public sealed class Imaging : pb::IMessage<Imaging>
        , pb::IBufferMessage
    {
        /// <summary>
        /// Shared parser whose factory yields a new empty Imaging for each parse, which the parse
        /// then fills through InternalMergeFrom.
        /// </summary>
        private static readonly pb::MessageParser<Imaging> _parser = new pb::MessageParser<Imaging>(() => new Imaging());
        /// <summary>
        /// Holds fields read with tags that InternalMergeFrom does not match; it stays null until
        /// the first such field, which is why every use checks for null first.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Imaging> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
            // Looks up this message's descriptor by its position in the observations file's
            // message list, so the index has to follow that file's message order.
            get { return global::ElleVo.NavViewCore.Protobuf.Observations.ObservationsReflection.Descriptor.MessageTypes[38]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

        /// <summary>
        /// Each codec carries its field's packed tag; for field 4 that is (4 &lt;&lt; 3) | 2 = 34,
        /// the length-delimited wire type, and the list writes all its values in one packed block
        /// under it. The same rule gives 42, 50, 58, 66 and 74 for fields 5 through 9.
        /// </summary>
        private static readonly pb::FieldCodec<float> _repeated_cartesianX_codec
            = pb::FieldCodec.ForFloat(34);
        /// <summary>
        /// The lists are readonly and exposed only through getters, so callers change them in
        /// place; within this class only the copy constructor replaces them.
        /// </summary>
        private readonly pbc::RepeatedField<float> cartesianX_ = new pbc::RepeatedField<float>();

        private static readonly pb::FieldCodec<float> _repeated_cartesianY_codec
            = pb::FieldCodec.ForFloat(42);
        private readonly pbc::RepeatedField<float> cartesianY_ = new pbc::RepeatedField<float>();

        private static readonly pb::FieldCodec<float> _repeated_cartesianZ_codec
            = pb::FieldCodec.ForFloat(50);
        private readonly pbc::RepeatedField<float> cartesianZ_ = new pbc::RepeatedField<float>();

        private static readonly pb::FieldCodec<float> _repeated_sphericalRange_codec
            = pb::FieldCodec.ForFloat(58);
        private readonly pbc::RepeatedField<float> sphericalRange_ = new pbc::RepeatedField<float>();

        private static readonly pb::FieldCodec<float> _repeated_sphericalAzimuth_codec
            = pb::FieldCodec.ForFloat(66);
        private readonly pbc::RepeatedField<float> sphericalAzimuth_ = new pbc::RepeatedField<float>();

        private static readonly pb::FieldCodec<float> _repeated_sphericalElevation_codec
            = pb::FieldCodec.ForFloat(74);
        private readonly pbc::RepeatedField<float> sphericalElevation_ = new pbc::RepeatedField<float>();

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Imaging() {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Imaging(Imaging other) : this() {
            // Submessages are copied through their own Clone so the copy does not hold the same
            // instances as other; null stays null rather than becoming an empty message, which
            // keeps the field absent in the copy.
            acquisitionStartTime_ = other.acquisitionStartTime_ != null ? other.acquisitionStartTime_.Clone() : null;
            acquisitionEndTime_ = other.acquisitionEndTime_ != null ? other.acquisitionEndTime_.Clone() : null;
            rigidBodyTransform_ = other.rigidBodyTransform_ != null ? other.rigidBodyTransform_.Clone() : null;
            // Lists are cloned rather than shared, so adding to one message's list leaves the
            // other's untouched.
            cartesianX_ = other.cartesianX_.Clone();
            cartesianY_ = other.cartesianY_.Clone();
            cartesianZ_ = other.cartesianZ_.Clone();
            sphericalRange_ = other.sphericalRange_.Clone();
            sphericalAzimuth_ = other.sphericalAzimuth_.Clone();
            sphericalElevation_ = other.sphericalElevation_.Clone();
            // Doubles are value types and are copied directly.
            sphericalAzimuthStart_ = other.sphericalAzimuthStart_;
            sphericalAzimuthStep_ = other.sphericalAzimuthStep_;
            // Unknown fields are cloned as well, so writing the copy reproduces them.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Imaging Clone() {
            return new Imaging(this);
        }

        /// <summary>Field number for the "acquisition_start_time" field.</summary>
        public const int AcquisitionStartTimeFieldNumber = 1;
        /// <summary>
        /// Null means the field is absent: InternalWriteTo and CalculateSize skip it and Equals
        /// treats two nulls as equal. The setter stores whatever it is given, so assigning null
        /// clears the field.
        /// </summary>
        private global::Google.Protobuf.WellKnownTypes.Timestamp acquisitionStartTime_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Google.Protobuf.WellKnownTypes.Timestamp AcquisitionStartTime {
            get { return acquisitionStartTime_; }
            set {
                acquisitionStartTime_ = value;
            }
        }

        /// <summary>Field number for the "acquisition_end_time" field.</summary>
        public const int AcquisitionEndTimeFieldNumber = 2;
        private global::Google.Protobuf.WellKnownTypes.Timestamp acquisitionEndTime_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Google.Protobuf.WellKnownTypes.Timestamp AcquisitionEndTime {
            get { return acquisitionEndTime_; }
            set {
                acquisitionEndTime_ = value;
            }
        }

        /// <summary>Field number for the "rigid_body_transform" field.</summary>
        public const int RigidBodyTransformFieldNumber = 3;
        /// <summary>
        /// Same presence rule as the timestamps: null is absent and nothing is written for it.
        /// </summary>
        private global::ElleVo.NavViewCore.Protobuf.Observations.RigidBodyTransform rigidBodyTransform_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::ElleVo.NavViewCore.Protobuf.Observations.RigidBodyTransform RigidBodyTransform {
            get { return rigidBodyTransform_; }
            set {
                rigidBodyTransform_ = value;
            }
        }

        /// <summary>Field number for the "cartesian_x" field.</summary>
        public const int CartesianXFieldNumber = 4;
        /// <summary>
        /// Getter only; callers add, remove or clear values on the returned list. An empty list
        /// writes nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<float> CartesianX {
            get { return cartesianX_; }
        }

        /// <summary>Field number for the "cartesian_y" field.</summary>
        public const int CartesianYFieldNumber = 5;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<float> CartesianY {
            get { return cartesianY_; }
        }

        /// <summary>Field number for the "cartesian_z" field.</summary>
        public const int CartesianZFieldNumber = 6;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<float> CartesianZ {
            get { return cartesianZ_; }
        }

        /// <summary>Field number for the "spherical_range" field.</summary>
        public const int SphericalRangeFieldNumber = 7;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<float> SphericalRange {
            get { return sphericalRange_; }
        }

        /// <summary>Field number for the "spherical_azimuth" field.</summary>
        public const int SphericalAzimuthFieldNumber = 8;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<float> SphericalAzimuth {
            get { return sphericalAzimuth_; }
        }

        /// <summary>Field number for the "spherical_elevation" field.</summary>
        public const int SphericalElevationFieldNumber = 9;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<float> SphericalElevation {
            get { return sphericalElevation_; }
        }

        /// <summary>Field number for the "spherical_azimuth_start" field.</summary>
        public const int SphericalAzimuthStartFieldNumber = 10;
        /// <summary>
        /// Plain double with no presence flag: 0 counts as unset, so it is neither written nor
        /// merged, and a parsed message without field 10 reads back 0.
        /// </summary>
        private double sphericalAzimuthStart_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public double SphericalAzimuthStart {
            get { return sphericalAzimuthStart_; }
            set {
                sphericalAzimuthStart_ = value;
            }
        }

        /// <summary>Field number for the "spherical_azimuth_step" field.</summary>
        public const int SphericalAzimuthStepFieldNumber = 11;
        private double sphericalAzimuthStep_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public double SphericalAzimuthStep {
            get { return sphericalAzimuthStep_; }
            set {
                sphericalAzimuthStep_ = value;
            }
        }

        /// <summary>
        /// Routes through the typed overload; the as cast gives null for any other type, so
        /// non-Imaging objects compare unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
            return Equals(other as Imaging);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Imaging other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // object.Equals treats two nulls as equal and exactly one null as unequal, and
            // otherwise uses the submessage's own Equals.
            if (!object.Equals(AcquisitionStartTime, other.AcquisitionStartTime)) return false;
            if (!object.Equals(AcquisitionEndTime, other.AcquisitionEndTime)) return false;
            if (!object.Equals(RigidBodyTransform, other.RigidBodyTransform)) return false;
            // List equality compares count and then elements in order, so the same values in a
            // different order make the messages unequal.
            if(!cartesianX_.Equals(other.cartesianX_)) return false;
            if(!cartesianY_.Equals(other.cartesianY_)) return false;
            if(!cartesianZ_.Equals(other.cartesianZ_)) return false;
            if(!sphericalRange_.Equals(other.sphericalRange_)) return false;
            if(!sphericalAzimuth_.Equals(other.sphericalAzimuth_)) return false;
            if(!sphericalElevation_.Equals(other.sphericalElevation_)) return false;
            // Compares the doubles by bit pattern, so two NaNs with identical bits are equal while
            // 0.0 and -0.0 are not.
            if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SphericalAzimuthStart, other.SphericalAzimuthStart)) return false;
            if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(SphericalAzimuthStep, other.SphericalAzimuthStep)) return false;
            // Unknown fields take part too: two messages that differ only in an unmatched field
            // are unequal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
            // XOR-combines field hashes starting from 1; absent submessages and zero doubles add
            // nothing, matching the write rules. Example: with only SphericalAzimuthStep set, the
            // result is 1 XOR the six list hashes XOR that double's bit hash.
            int hash = 1;
            if (acquisitionStartTime_ != null) hash ^= AcquisitionStartTime.GetHashCode();
            if (acquisitionEndTime_ != null) hash ^= AcquisitionEndTime.GetHashCode();
            if (rigidBodyTransform_ != null) hash ^= RigidBodyTransform.GetHashCode();
            hash ^= cartesianX_.GetHashCode();
            hash ^= cartesianY_.GetHashCode();
            hash ^= cartesianZ_.GetHashCode();
            hash ^= sphericalRange_.GetHashCode();
            hash ^= sphericalAzimuth_.GetHashCode();
            hash ^= sphericalElevation_.GetHashCode();
            // -0.0 compares equal to 0D here and is skipped, so it hashes like 0.0 even though
            // Equals tells them apart; equal hashes do not require equal messages, so the contract
            // still holds.
            if (SphericalAzimuthStart != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SphericalAzimuthStart);
            if (SphericalAzimuthStep != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(SphericalAzimuthStep);
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
            // Renders the message as JSON text for display.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
        // Hands the stream to the library, which calls back into InternalWriteTo below.
        output.WriteRawMessage(this);
        }

        /// <summary>
        /// Writes fields in ascending field-number order. Each submessage is written only when
        /// present, after its tag: 10 = (1 &lt;&lt; 3) | 2 for field 1, 18 for field 2 and 26 for
        /// field 3, with WriteMessage adding the length prefix.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            if (acquisitionStartTime_ != null) {
                output.WriteRawTag(10);
                output.WriteMessage(AcquisitionStartTime);
            }
            if (acquisitionEndTime_ != null) {
                output.WriteRawTag(18);
                output.WriteMessage(AcquisitionEndTime);
            }
            if (rigidBodyTransform_ != null) {
                output.WriteRawTag(26);
                output.WriteMessage(RigidBodyTransform);
            }
            // Empty lists write nothing; each non-empty list writes one packed block under its
            // codec's tag.
            cartesianX_.WriteTo(ref output, _repeated_cartesianX_codec);
            cartesianY_.WriteTo(ref output, _repeated_cartesianY_codec);
            cartesianZ_.WriteTo(ref output, _repeated_cartesianZ_codec);
            sphericalRange_.WriteTo(ref output, _repeated_sphericalRange_codec);
            sphericalAzimuth_.WriteTo(ref output, _repeated_sphericalAzimuth_codec);
            sphericalElevation_.WriteTo(ref output, _repeated_sphericalElevation_codec);
            // Tag 81 is (10 << 3) | 1, the fixed 64-bit wire type; 89 is the same for field 11.
            // The != 0D test also skips -0.0, so a negative zero is not written and parses back as
            // 0.0.
            if (SphericalAzimuthStart != 0D) {
                output.WriteRawTag(81);
                output.WriteDouble(SphericalAzimuthStart);
            }
            if (SphericalAzimuthStep != 0D) {
                output.WriteRawTag(89);
                output.WriteDouble(SphericalAzimuthStep);
            }
            // Unknown fields go out after all known ones, so a parse followed by a write keeps
            // them, though their position may move.
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
            // Must agree byte for byte with InternalWriteTo, since the length prefix written for
            // this message when nested comes from it; changing a condition in one means changing
            // it in the other.
            int size = 0;
            if (acquisitionStartTime_ != null) {
                // 1 is the single tag byte; ComputeMessageSize adds the length prefix and the
                // body.
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(AcquisitionStartTime);
            }
            if (acquisitionEndTime_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(AcquisitionEndTime);
            }
            if (rigidBodyTransform_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(RigidBodyTransform);
            }
            size += cartesianX_.CalculateSize(_repeated_cartesianX_codec);
            size += cartesianY_.CalculateSize(_repeated_cartesianY_codec);
            size += cartesianZ_.CalculateSize(_repeated_cartesianZ_codec);
            size += sphericalRange_.CalculateSize(_repeated_sphericalRange_codec);
            size += sphericalAzimuth_.CalculateSize(_repeated_sphericalAzimuth_codec);
            size += sphericalElevation_.CalculateSize(_repeated_sphericalElevation_codec);
            if (SphericalAzimuthStart != 0D) {
                // One tag byte (81 or 89) plus eight bytes for the fixed 64-bit double.
                size += 1 + 8;
            }
            if (SphericalAzimuthStep != 0D) {
                size += 1 + 8;
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Imaging other) {
            // Merging from null leaves this message unchanged.
            if (other == null) {
                return;
            }
            // A present submessage is merged field by field into this one, creating an empty
            // target first if absent, rather than replacing it.
            if (other.acquisitionStartTime_ != null) {
                if (acquisitionStartTime_ == null) {
                    AcquisitionStartTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                }
                AcquisitionStartTime.MergeFrom(other.AcquisitionStartTime);
            }
            if (other.acquisitionEndTime_ != null) {
                if (acquisitionEndTime_ == null) {
                    AcquisitionEndTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                }
                AcquisitionEndTime.MergeFrom(other.AcquisitionEndTime);
            }
            if (other.rigidBodyTransform_ != null) {
                if (rigidBodyTransform_ == null) {
                    RigidBodyTransform = new global::ElleVo.NavViewCore.Protobuf.Observations.RigidBodyTransform();
                }
                RigidBodyTransform.MergeFrom(other.RigidBodyTransform);
            }
            // Lists append other's values after the existing ones, with no deduplication. Example:
            // [1, 2] merged with [2, 3] gives [1, 2, 2, 3].
            cartesianX_.Add(other.cartesianX_);
            cartesianY_.Add(other.cartesianY_);
            cartesianZ_.Add(other.cartesianZ_);
            sphericalRange_.Add(other.sphericalRange_);
            sphericalAzimuth_.Add(other.sphericalAzimuth_);
            sphericalElevation_.Add(other.sphericalElevation_);
            // Scalars overwrite only when other's value is non-zero, so merging cannot reset a
            // value to 0.
            if (other.SphericalAzimuthStart != 0D) {
                SphericalAzimuthStart = other.SphericalAzimuthStart;
            }
            if (other.SphericalAzimuthStep != 0D) {
                SphericalAzimuthStep = other.SphericalAzimuthStep;
            }
            // Combines both sets of unknown fields; the result stays null when both sides are
            // null.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
        // Reads through the library's buffer path, which ends up in InternalMergeFrom; values
        // merge into the current state, which is not cleared first.
        input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            // Reads tags until ReadTag returns 0 at the end of the input or of the enclosing
            // length-limited message.
            while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
                    default:
                        // Any tag not listed below, including a known field number with an
                        // unexpected wire type, is kept as an unknown field rather than dropped.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // A submessage seen more than once is merged into the existing instance, so
                    // later occurrences update it instead of replacing it.
                    case 10: {
                        if (acquisitionStartTime_ == null) {
                            AcquisitionStartTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                        }
                        input.ReadMessage(AcquisitionStartTime);
                        break;
                    }
                    case 18: {
                        if (acquisitionEndTime_ == null) {
                            AcquisitionEndTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                        }
                        input.ReadMessage(AcquisitionEndTime);
                        break;
                    }
                    case 26: {
                        if (rigidBodyTransform_ == null) {
                            RigidBodyTransform = new global::ElleVo.NavViewCore.Protobuf.Observations.RigidBodyTransform();
                        }
                        input.ReadMessage(RigidBodyTransform);
                        break;
                    }
                    // Each float list accepts two tags: 34 for the packed form and 37 = (4 << 3) |
                    // 5 for a single fixed 32-bit value, so both encodings parse, and
                    // AddEntriesFrom appends in either case.
                    case 34:
                    case 37: {
                        cartesianX_.AddEntriesFrom(ref input, _repeated_cartesianX_codec);
                        break;
                    }
                    case 42:
                    case 45: {
                        cartesianY_.AddEntriesFrom(ref input, _repeated_cartesianY_codec);
                        break;
                    }
                    case 50:
                    case 53: {
                        cartesianZ_.AddEntriesFrom(ref input, _repeated_cartesianZ_codec);
                        break;
                    }
                    case 58:
                    case 61: {
                        sphericalRange_.AddEntriesFrom(ref input, _repeated_sphericalRange_codec);
                        break;
                    }
                    case 66:
                    case 69: {
                        sphericalAzimuth_.AddEntriesFrom(ref input, _repeated_sphericalAzimuth_codec);
                        break;
                    }
                    case 74:
                    case 77: {
                        sphericalElevation_.AddEntriesFrom(ref input, _repeated_sphericalElevation_codec);
                        break;
                    }
                    // If the tag appears more than once, only the last value read is kept.
                    case 81: {
                        SphericalAzimuthStart = input.ReadDouble();
                        break;
                    }
                    case 89: {
                        SphericalAzimuthStep = input.ReadDouble();
                        break;
                    }
                }
            }
        }

    }

}

#endregion Designer generated code
