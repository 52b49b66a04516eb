/*
 * Protocol Buffers message for a remote-workspace reply: a sequence number, a success flag, an
 * error text and at most one of three payload messages held as a oneof. The payload lives in one
 * object field whose kind is tracked by a case enum, so setting one payload property drops any
 * other. WriteTo and CalculateSize emit only non-default fields, and MergeFrom(CodedInputStream)
 * reads them back tag by tag. Equals, GetHashCode and the copy constructor all cover the same
 * field set.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NetworkServices.RemoteWorkspace.ProtoBuf {

    #region Messages
    public sealed class RemoteResponse : pb::IMessage<RemoteResponse> {
      /// <summary>
      /// Values equal the protobuf field numbers of the payload fields; None means no payload is
      /// set, which is the state after construction or ClearCmd.
      /// </summary>
      public enum CmdOneofCase {
        None = 0,
        GetWorkspaceIdsResponse = 4,
        GetWorkspaceConfigResponse = 5,
        SetWorkspaceConfigResponse = 6,
      }

      /// <summary>
      /// One shared parser serves all reads; its factory gives each parse a fresh empty instance to
      /// merge into.
      /// </summary>
      private static readonly pb::MessageParser<RemoteResponse> _parser = new pb::MessageParser<RemoteResponse>(() => new RemoteResponse());
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public static pb::MessageParser<RemoteResponse> Parser { get { return _parser; } }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public static pbr::MessageDescriptor Descriptor {
        // Looks up this message in the file-level reflection descriptor by position, so the index
        // must match where RemoteResponse sits among that descriptor's message types.
        get { return global::ElleVo.NetworkServices.RemoteWorkspace.ProtoBuf.RemoteWorkspaceReflection.Descriptor.MessageTypes[8]; }
      }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
      }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public RemoteResponse() {
      }

      /// <summary>
      /// Copies the scalars and deep-clones only the active payload, so the copy's payload can
      /// change without touching other; the string is shared, which is harmless because strings are
      /// immutable.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public RemoteResponse(RemoteResponse other) : this() {
        seqNumber_ = other.seqNumber_;
        sucess_ = other.sucess_;
        errorMsg_ = other.errorMsg_;
        switch (other.CmdCase) {
          case CmdOneofCase.GetWorkspaceIdsResponse:
            GetWorkspaceIdsResponse = other.GetWorkspaceIdsResponse.Clone();
            break;
          case CmdOneofCase.GetWorkspaceConfigResponse:
            GetWorkspaceConfigResponse = other.GetWorkspaceConfigResponse.Clone();
            break;
          case CmdOneofCase.SetWorkspaceConfigResponse:
            SetWorkspaceConfigResponse = other.SetWorkspaceConfigResponse.Clone();
            break;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public RemoteResponse Clone() {
        return new RemoteResponse(this);
      }

      /// <summary>Field number for the "seqNumber" field.</summary>
      public const int SeqNumberFieldNumber = 1;
      private int seqNumber_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public int SeqNumber {
        get { return seqNumber_; }
        set {
          seqNumber_ = value;
        }
      }

      /// <summary>Field number for the "sucess" field.</summary>
      public const int SucessFieldNumber = 2;
      private bool sucess_;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public bool Sucess {
        get { return sucess_; }
        set {
          sucess_ = value;
        }
      }

      /// <summary>Field number for the "errorMsg" field.</summary>
      public const int ErrorMsgFieldNumber = 3;
      /// <summary>
      /// Starts as an empty string and the setter rejects null with ArgumentNullException, so
      /// checks such as ErrorMsg.Length never meet null.
      /// </summary>
      private string errorMsg_ = "";
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public string ErrorMsg {
        get { return errorMsg_; }
        set {
          errorMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
      }

      /// <summary>Field number for the "getWorkspaceIdsResponse" field.</summary>
      public const int GetWorkspaceIdsResponseFieldNumber = 4;
      /// <summary>
      /// Returns null unless this is the active case; assigning null clears the case, and assigning
      /// a value replaces whichever payload was set before, as do the two sibling properties.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public GetWorkspaceIdsResponse GetWorkspaceIdsResponse {
        get { return cmdCase_ == CmdOneofCase.GetWorkspaceIdsResponse ? (GetWorkspaceIdsResponse) cmd_ : null; }
        set {
          cmd_ = value;
          cmdCase_ = value == null ? CmdOneofCase.None : CmdOneofCase.GetWorkspaceIdsResponse;
        }
      }

      /// <summary>Field number for the "getWorkspaceConfigResponse" field.</summary>
      public const int GetWorkspaceConfigResponseFieldNumber = 5;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public GetWorkspaceConfigResponse GetWorkspaceConfigResponse {
        get { return cmdCase_ == CmdOneofCase.GetWorkspaceConfigResponse ? (GetWorkspaceConfigResponse) cmd_ : null; }
        set {
          cmd_ = value;
          cmdCase_ = value == null ? CmdOneofCase.None : CmdOneofCase.GetWorkspaceConfigResponse;
        }
      }

      /// <summary>Field number for the "setWorkspaceConfigResponse" field.</summary>
      public const int SetWorkspaceConfigResponseFieldNumber = 6;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public SetWorkspaceConfigResponse SetWorkspaceConfigResponse {
        get { return cmdCase_ == CmdOneofCase.SetWorkspaceConfigResponse ? (SetWorkspaceConfigResponse) cmd_ : null; }
        set {
          cmd_ = value;
          cmdCase_ = value == null ? CmdOneofCase.None : CmdOneofCase.SetWorkspaceConfigResponse;
        }
      }

      /// <summary>
      /// Holds the active payload, whose kind is given by cmdCase_; the two are always changed
      /// together by the setters and ClearCmd.
      /// </summary>
      private object cmd_;
      /// <summary>Enum of possible cases for the "cmd" oneof.</summary>
      private RemoteResponse.CmdOneofCase cmdCase_ = CmdOneofCase.None;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public RemoteResponse.CmdOneofCase CmdCase {
        get { return cmdCase_; }
      }

      /// <summary>
      /// Resets both the case and the stored object so no earlier payload stays reachable.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public void ClearCmd() {
        cmdCase_ = CmdOneofCase.None;
        cmd_ = null;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public override bool Equals(object other) {
        return Equals(other as RemoteResponse);
      }

      /// <summary>
      /// Payload getters yield null for inactive cases, so comparing all three plus CmdCase matches
      /// only when both sides hold the same kind of payload with equal content.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public bool Equals(RemoteResponse other) {
        if (ReferenceEquals(other, null)) {
          return false;
        }
        if (ReferenceEquals(other, this)) {
          return true;
        }
        if (SeqNumber != other.SeqNumber) return false;
        if (Sucess != other.Sucess) return false;
        if (ErrorMsg != other.ErrorMsg) return false;
        if (!object.Equals(GetWorkspaceIdsResponse, other.GetWorkspaceIdsResponse)) return false;
        if (!object.Equals(GetWorkspaceConfigResponse, other.GetWorkspaceConfigResponse)) return false;
        if (!object.Equals(SetWorkspaceConfigResponse, other.SetWorkspaceConfigResponse)) return false;
        if (CmdCase != other.CmdCase) return false;
        return true;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public override int GetHashCode() {
        // Starts at 1 and XORs in only non-default fields plus the case number, so messages Equals
        // treats as equal hash alike; an empty message hashes to 1 ^ 0 = 1.
        int hash = 1;
        if (SeqNumber != 0) hash ^= SeqNumber.GetHashCode();
        if (Sucess != false) hash ^= Sucess.GetHashCode();
        if (ErrorMsg.Length != 0) hash ^= ErrorMsg.GetHashCode();
        if (cmdCase_ == CmdOneofCase.GetWorkspaceIdsResponse) hash ^= GetWorkspaceIdsResponse.GetHashCode();
        if (cmdCase_ == CmdOneofCase.GetWorkspaceConfigResponse) hash ^= GetWorkspaceConfigResponse.GetHashCode();
        if (cmdCase_ == CmdOneofCase.SetWorkspaceConfigResponse) hash ^= SetWorkspaceConfigResponse.GetHashCode();
        hash ^= (int) cmdCase_;
        return hash;
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public override string ToString() {
        // Renders the message as diagnostic JSON through the protobuf JsonFormatter.
        return pb::JsonFormatter.ToDiagnosticString(this);
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public void WriteTo(pb::CodedOutputStream output) {
        // Each raw tag is the field number shifted left three bits plus the wire type: 8 = 1<<3|0
        // for the varint seqNumber, 16 = 2<<3|0 for the bool, 26 = 3<<3|2 for the length-delimited
        // string, and 34, 42, 50 for payload fields 4 to 6. Fields at their default are skipped,
        // so a reader sees them as defaults.
        if (SeqNumber != 0) {
          output.WriteRawTag(8);
          output.WriteInt32(SeqNumber);
        }
        if (Sucess != false) {
          output.WriteRawTag(16);
          output.WriteBool(Sucess);
        }
        if (ErrorMsg.Length != 0) {
          output.WriteRawTag(26);
          output.WriteString(ErrorMsg);
        }
        if (cmdCase_ == CmdOneofCase.GetWorkspaceIdsResponse) {
          output.WriteRawTag(34);
          output.WriteMessage(GetWorkspaceIdsResponse);
        }
        if (cmdCase_ == CmdOneofCase.GetWorkspaceConfigResponse) {
          output.WriteRawTag(42);
          output.WriteMessage(GetWorkspaceConfigResponse);
        }
        if (cmdCase_ == CmdOneofCase.SetWorkspaceConfigResponse) {
          output.WriteRawTag(50);
          output.WriteMessage(SetWorkspaceConfigResponse);
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public int CalculateSize() {
        // Must agree byte for byte with WriteTo: every tag here fits in one byte and a bool takes
        // one byte, so SeqNumber = 300 costs 1 + 2 = 3 bytes, while a negative SeqNumber costs 1 +
        // 10.
        int size = 0;
        if (SeqNumber != 0) {
          size += 1 + pb::CodedOutputStream.ComputeInt32Size(SeqNumber);
        }
        if (Sucess != false) {
          size += 1 + 1;
        }
        if (ErrorMsg.Length != 0) {
          size += 1 + pb::CodedOutputStream.ComputeStringSize(ErrorMsg);
        }
        if (cmdCase_ == CmdOneofCase.GetWorkspaceIdsResponse) {
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(GetWorkspaceIdsResponse);
        }
        if (cmdCase_ == CmdOneofCase.GetWorkspaceConfigResponse) {
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(GetWorkspaceConfigResponse);
        }
        if (cmdCase_ == CmdOneofCase.SetWorkspaceConfigResponse) {
          size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetWorkspaceConfigResponse);
        }
        return size;
      }

      /// <summary>
      /// Overwrites only the fields that are non-default in other, so a zero or empty value there
      /// never clears a value here; a null other leaves this message unchanged.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public void MergeFrom(RemoteResponse other) {
        if (other == null) {
          return;
        }
        if (other.SeqNumber != 0) {
          SeqNumber = other.SeqNumber;
        }
        if (other.Sucess != false) {
          Sucess = other.Sucess;
        }
        if (other.ErrorMsg.Length != 0) {
          ErrorMsg = other.ErrorMsg;
        }
        // The payload is assigned by reference, not cloned, so after the merge this message and
        // other share one payload object.
        switch (other.CmdCase) {
          case CmdOneofCase.GetWorkspaceIdsResponse:
            GetWorkspaceIdsResponse = other.GetWorkspaceIdsResponse;
            break;
          case CmdOneofCase.GetWorkspaceConfigResponse:
            GetWorkspaceConfigResponse = other.GetWorkspaceConfigResponse;
            break;
          case CmdOneofCase.SetWorkspaceConfigResponse:
            SetWorkspaceConfigResponse = other.SetWorkspaceConfigResponse;
            break;
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        // ReadTag returns 0 at the end of input, which ends the loop; unknown tags are skipped
        // with SkipLastField instead of stopping the parse.
        while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
            default:
              input.SkipLastField();
              break;
            case 8: {
              // A scalar seen more than once keeps the last value read.
              SeqNumber = input.ReadInt32();
              break;
            }
            case 16: {
              Sucess = input.ReadBool();
              break;
            }
            case 26: {
              ErrorMsg = input.ReadString();
              break;
            }
            case 34: {
              // If this payload kind is already active, its content is merged into the new
              // instance before reading, so repeated occurrences of field 4 combine; a different
              // active kind is replaced.
              GetWorkspaceIdsResponse sub = new GetWorkspaceIdsResponse();
              if (cmdCase_ == CmdOneofCase.GetWorkspaceIdsResponse) {
                sub.MergeFrom(GetWorkspaceIdsResponse);
              }
              input.ReadMessage(sub);
              GetWorkspaceIdsResponse = sub;
              break;
            }
            case 42: {
              // Same merge-then-replace handling as field 4, applied to field 5.
              GetWorkspaceConfigResponse sub = new GetWorkspaceConfigResponse();
              if (cmdCase_ == CmdOneofCase.GetWorkspaceConfigResponse) {
                sub.MergeFrom(GetWorkspaceConfigResponse);
              }
              input.ReadMessage(sub);
              GetWorkspaceConfigResponse = sub;
              break;
            }
            case 50: {
              // Same merge-then-replace handling as field 4, applied to field 6.
              SetWorkspaceConfigResponse sub = new SetWorkspaceConfigResponse();
              if (cmdCase_ == CmdOneofCase.SetWorkspaceConfigResponse) {
                sub.MergeFrom(SetWorkspaceConfigResponse);
              }
              input.ReadMessage(sub);
              SetWorkspaceConfigResponse = sub;
              break;
            }
          }
        }
      }
    }
  #endregion
}

#endregion Designer generated code
