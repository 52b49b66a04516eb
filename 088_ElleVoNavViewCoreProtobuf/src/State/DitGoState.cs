/*
 * Holds one protobuf message of eight optional fields: two Timestamps, four wrapped doubles that
 * can be null, an int and a bool, plus any fields that were read but not recognised. Reading goes
 * through InternalMergeFrom, writing through InternalWriteTo, and CalculateSize must predict the
 * exact byte count that InternalWriteTo produces. Both MergeFrom overloads share the rule that a
 * wrapped double is replaced unless the incoming value is zero and a value is already present.
 * Equality and hashing look only at set or non-default fields, so two messages that would encode
 * to the same bytes compare equal.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace ElleVo.NavViewCore.Protobuf.State {

    public sealed class DitGoState : pb::IMessage<DitGoState>, pb::IBufferMessage {
        /// <summary>
        /// Shared parser whose factory builds an empty instance, which parsing then fills through
        /// MergeFrom.
        /// </summary>
        private static readonly pb::MessageParser<DitGoState> _parser = new pb::MessageParser<DitGoState>(() => new DitGoState());
        /// <summary>
        /// Keeps tags that InternalMergeFrom did not recognise, so they are written back out and
        /// take part in Equals and GetHashCode; stays null until such a tag appears.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<DitGoState> Parser { get { return _parser; } }

        /// <summary>
        /// Looks up the reflection descriptor by position: index 6 is the seventh message type in
        /// StateReflection.Descriptor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
            get { return StateReflection.Descriptor.MessageTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public DitGoState() {
        }

        /// <summary>
        /// Copy constructor. Both Timestamps are cloned, so changing the copy's LastModified or
        /// TimeOf leaves the source untouched; nullable doubles, the int and the bool are value
        /// types and are copied directly.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public DitGoState(DitGoState other) : this() {
            lastModified_ = other.lastModified_ != null ? other.lastModified_.Clone() : null;
            CurrentCableCount = other.CurrentCableCount;
            CurrentCableSpeed = other.CurrentCableSpeed;
            nextCableBodyIndex_ = other.nextCableBodyIndex_;
            DistanceTo = other.DistanceTo;
            TimeTo = other.TimeTo;
            timeOf_ = other.timeOf_ != null ? other.timeOf_.Clone() : null;
            isMarkTriggerEnabled_ = other.isMarkTriggerEnabled_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public DitGoState Clone() {
            return new DitGoState(this);
        }

        public const int LastModifiedFieldNumber = 1;
        private global::Google.Protobuf.WellKnownTypes.Timestamp lastModified_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::Google.Protobuf.WellKnownTypes.Timestamp LastModified {
            get { return lastModified_; }
            set {
                lastModified_ = value;
            }
        }

        public const int CurrentCableCountFieldNumber = 2;
        /// <summary>
        /// The codec writes a double as a nested wrapper message, so null means absent and is never
        /// written. The value 18 is the full tag: (2 &lt;&lt; 3) | 2, meaning field 2 with the
        /// length-delimited wire type.
        /// </summary>
        private static readonly pb::FieldCodec<double?> _single_currentCableCount_codec = pb::FieldCodec.ForStructWrapper<double>(18);
        private double? currentCableCount_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public double? CurrentCableCount {
            get { return currentCableCount_; }
            set {
                currentCableCount_ = value;
            }
        }

        public const int CurrentCableSpeedFieldNumber = 3;
        /// <summary>
        /// Tag 26 = (3 &lt;&lt; 3) | 2: field 3, length-delimited wrapper.
        /// </summary>
        private static readonly pb::FieldCodec<double?> _single_currentCableSpeed_codec = pb::FieldCodec.ForStructWrapper<double>(26);
        private double? currentCableSpeed_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public double? CurrentCableSpeed {
            get { return currentCableSpeed_; }
            set {
                currentCableSpeed_ = value;
            }
        }

        public const int NextCableBodyIndexFieldNumber = 4;
        /// <summary>
        /// A plain int with no wrapper, so 0 cannot be told apart from not set and is never
        /// written.
        /// </summary>
        private int nextCableBodyIndex_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int NextCableBodyIndex {
            get { return nextCableBodyIndex_; }
            set {
                nextCableBodyIndex_ = value;
            }
        }

        public const int DistanceToFieldNumber = 5;
        /// <summary>
        /// Tag 42 = (5 &lt;&lt; 3) | 2: field 5, length-delimited wrapper.
        /// </summary>
        private static readonly pb::FieldCodec<double?> _single_distanceTo_codec = pb::FieldCodec.ForStructWrapper<double>(42);
        private double? distanceTo_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public double? DistanceTo {
            get { return distanceTo_; }
            set {
                distanceTo_ = value;
            }
        }

        public const int TimeToFieldNumber = 6;
        /// <summary>
        /// Tag 50 = (6 &lt;&lt; 3) | 2: field 6, length-delimited wrapper.
        /// </summary>
        private static readonly pb::FieldCodec<double?> _single_timeTo_codec = pb::FieldCodec.ForStructWrapper<double>(50);
        private double? timeTo_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public double? TimeTo {
            get { return timeTo_; }
            set {
                timeTo_ = value;
            }
        }

        public const int TimeOfFieldNumber = 7;
        private global::Google.Protobuf.WellKnownTypes.Timestamp timeOf_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::Google.Protobuf.WellKnownTypes.Timestamp TimeOf {
            get { return timeOf_; }
            set {
                timeOf_ = value;
            }
        }

        public const int IsMarkTriggerEnabledFieldNumber = 8;
        /// <summary>
        /// A plain bool, so false is the default and is never written.
        /// </summary>
        private bool isMarkTriggerEnabled_;
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsMarkTriggerEnabled {
            get { return isMarkTriggerEnabled_; }
            set {
                isMarkTriggerEnabled_ = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as DitGoState);
        }

        /// <summary>
        /// Compares field by field in field-number order and returns false at the first difference;
        /// known fields are compared first, then the unknown-field sets.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(DitGoState other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (!object.Equals(LastModified, other.LastModified)) return false;
            // The bitwise comparer compares raw bit patterns, so NaN equals NaN but 0.0 and -0.0
            // differ. A null value equals only another null.
            if (!pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(CurrentCableCount, other.CurrentCableCount)) return false;
            if (!pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(CurrentCableSpeed, other.CurrentCableSpeed)) return false;
            if (NextCableBodyIndex != other.NextCableBodyIndex) return false;
            if (!pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(DistanceTo, other.DistanceTo)) return false;
            if (!pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(TimeTo, other.TimeTo)) return false;
            if (!object.Equals(TimeOf, other.TimeOf)) return false;
            if (IsMarkTriggerEnabled != other.IsMarkTriggerEnabled) return false;
            // Two messages that differ only in their unrecognised fields are not equal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // XORs in only the fields that InternalWriteTo would emit, so messages that are equal
            // under Equals get the same hash.
            int hash = 1;
            if (lastModified_ != null) hash ^= LastModified.GetHashCode();
            if (currentCableCount_ != null) hash ^= pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(CurrentCableCount);
            if (currentCableSpeed_ != null) hash ^= pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(CurrentCableSpeed);
            if (NextCableBodyIndex != 0) hash ^= NextCableBodyIndex.GetHashCode();
            if (distanceTo_ != null) hash ^= pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(DistanceTo);
            if (timeTo_ != null) hash ^= pb::Collections.ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(TimeTo);
            if (timeOf_ != null) hash ^= TimeOf.GetHashCode();
            if (IsMarkTriggerEnabled != false) hash ^= IsMarkTriggerEnabled.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            // Gives a JSON rendering meant for diagnostics and logs, not for wire exchange.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            // Hands off to the buffer-based path, which calls InternalWriteTo below.
            output.WriteRawMessage(this);
        }

        /// <summary>
        /// Writes fields in ascending field-number order and skips null Timestamps, null doubles, a
        /// zero int and a false bool. Any field added here must also be added to CalculateSize, or
        /// the length prefixes written by enclosing messages will be wrong.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output) {
            if (lastModified_ != null) {
                // Tag 10 = (1 << 3) | 2. WriteMessage writes the Timestamp's length, then its
                // bytes.
                output.WriteRawTag(10);
                output.WriteMessage(LastModified);
            }
            if (currentCableCount_ != null) {
                _single_currentCableCount_codec.WriteTagAndValue(ref output, CurrentCableCount);
            }
            if (currentCableSpeed_ != null) {
                _single_currentCableSpeed_codec.WriteTagAndValue(ref output, CurrentCableSpeed);
            }
            if (NextCableBodyIndex != 0) {
                // Tag 32 = (4 << 3) | 0: field 4 as a varint.
                output.WriteRawTag(32);
                output.WriteInt32(NextCableBodyIndex);
            }
            if (distanceTo_ != null) {
                _single_distanceTo_codec.WriteTagAndValue(ref output, DistanceTo);
            }
            if (timeTo_ != null) {
                _single_timeTo_codec.WriteTagAndValue(ref output, TimeTo);
            }
            if (timeOf_ != null) {
                // Tag 58 = (7 << 3) | 2.
                output.WriteRawTag(58);
                output.WriteMessage(TimeOf);
            }
            if (IsMarkTriggerEnabled != false) {
                // Tag 64 = (8 << 3) | 0: field 8 as a varint.
                output.WriteRawTag(64);
                output.WriteBool(IsMarkTriggerEnabled);
            }
            if (_unknownFields != null) {
                // Unknown fields are written last, in the order they were read.
                _unknownFields.WriteTo(ref output);
            }
        }

        /// <summary>
        /// Mirrors InternalWriteTo field by field. Every tag takes one byte because each field
        /// number is below 16.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (lastModified_ != null) {
                // 1 tag byte plus ComputeMessageSize, which already counts the length prefix.
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastModified);
            }
            if (currentCableCount_ != null) {
                // The codec sizes the tag, the length and the wrapper body together.
                size += _single_currentCableCount_codec.CalculateSizeWithTag(CurrentCableCount);
            }
            if (currentCableSpeed_ != null) {
                size += _single_currentCableSpeed_codec.CalculateSizeWithTag(CurrentCableSpeed);
            }
            if (NextCableBodyIndex != 0) {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(NextCableBodyIndex);
            }
            if (distanceTo_ != null) {
                size += _single_distanceTo_codec.CalculateSizeWithTag(DistanceTo);
            }
            if (timeTo_ != null) {
                size += _single_timeTo_codec.CalculateSizeWithTag(TimeTo);
            }
            if (timeOf_ != null) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(TimeOf);
            }
            if (IsMarkTriggerEnabled != false) {
                // One tag byte and one byte for the bool, which is always encoded as a single
                // varint byte.
                size += 1 + 1;
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        /// <summary>
        /// Combines other into this one. A null argument is ignored. Each field of other that is
        /// set or non-default is applied on top of this one; fields that are unset in other leave
        /// this one unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(DitGoState other) {
            if (other == null) {
                return;
            }
            if (other.lastModified_ != null) {
                // Allocates a Timestamp only when none exists, then merges into it, so later
                // fields of other overwrite and earlier ones stay.
                if (lastModified_ == null) {
                    LastModified = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                }
                LastModified.MergeFrom(other.LastModified);
            }
            if (other.currentCableCount_ != null) {
                // An incoming zero replaces only a null value. For example, if this one has 5.0
                // and other has 0.0, the value stays 5.0; if this one has null, it becomes 0.0.
                // Any non-zero incoming value always replaces the current one.
                if (currentCableCount_ == null || other.CurrentCableCount != 0D) {
                    CurrentCableCount = other.CurrentCableCount;
                }
            }
            if (other.currentCableSpeed_ != null) {
                if (currentCableSpeed_ == null || other.CurrentCableSpeed != 0D) {
                    CurrentCableSpeed = other.CurrentCableSpeed;
                }
            }
            // A zero index in other is treated as not set and never overwrites.
            if (other.NextCableBodyIndex != 0) {
                NextCableBodyIndex = other.NextCableBodyIndex;
            }
            if (other.distanceTo_ != null) {
                if (distanceTo_ == null || other.DistanceTo != 0D) {
                    DistanceTo = other.DistanceTo;
                }
            }
            if (other.timeTo_ != null) {
                if (timeTo_ == null || other.TimeTo != 0D) {
                    TimeTo = other.TimeTo;
                }
            }
            if (other.timeOf_ != null) {
                if (timeOf_ == null) {
                    TimeOf = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                }
                TimeOf.MergeFrom(other.TimeOf);
            }
            // Only true is carried over, so a merge can never reset the flag to false.
            if (other.IsMarkTriggerEnabled != false) {
                IsMarkTriggerEnabled = other.IsMarkTriggerEnabled;
            }
            // Appends other's unknown fields to this message's own set.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            // Reads through the buffer-based path, which calls InternalMergeFrom below.
            input.ReadRawMessage(this);
        }

        /// <summary>
        /// Reads tags until ReadTag returns 0 at the end of input and dispatches on the full tag,
        /// wire type included. A known field number arriving with another wire type therefore falls
        /// to the default branch and is stored as unknown.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
                switch (tag) {
                    default:
                        // Keeps the unrecognised field, so a round trip does not drop data from
                        // newer senders.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10: {
                        // If the field appears more than once, each occurrence merges into the
                        // same Timestamp instead of replacing it.
                        if (lastModified_ == null) {
                            LastModified = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                        }
                        input.ReadMessage(LastModified);
                        break;
                    }
                    case 18: {
                        double? value = _single_currentCableCount_codec.Read(ref input);
                        // Same zero rule as MergeFrom: a decoded 0 replaces only a null value.
                        // Repeated occurrences otherwise take the last non-zero value.
                        if (currentCableCount_ == null || value != 0D) {
                            CurrentCableCount = value;
                        }
                        break;
                    }
                    case 26: {
                        double? value = _single_currentCableSpeed_codec.Read(ref input);
                        if (currentCableSpeed_ == null || value != 0D) {
                            CurrentCableSpeed = value;
                        }
                        break;
                    }
                    case 32: {
                        // Unlike MergeFrom, a decoded value is assigned even when it is 0, so the
                        // last occurrence in the input wins.
                        NextCableBodyIndex = input.ReadInt32();
                        break;
                    }
                    case 42: {
                        double? value = _single_distanceTo_codec.Read(ref input);
                        if (distanceTo_ == null || value != 0D) {
                            DistanceTo = value;
                        }
                        break;
                    }
                    case 50: {
                        double? value = _single_timeTo_codec.Read(ref input);
                        if (timeTo_ == null || value != 0D) {
                            TimeTo = value;
                        }
                        break;
                    }
                    case 58: {
                        // Same merge-into-existing behaviour as LastModified, for field 7.
                        if (timeOf_ == null) {
                            TimeOf = new global::Google.Protobuf.WellKnownTypes.Timestamp();
                        }
                        input.ReadMessage(TimeOf);
                        break;
                    }
                    case 64: {
                        // Assigned as read, so an explicit false on the wire clears a flag set by
                        // earlier input.
                        IsMarkTriggerEnabled = input.ReadBool();
                        break;
                    }
                }
            }
        }

    }
}
