#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Protobuf.State {

  /// <summary>Holder for reflection information generated from State/State.proto</summary>
  public static partial class StateReflection {

    #region Descriptor
    /// <summary>File descriptor for State/State.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before this getter first executes, so callers never observe
      // the field before it is assigned. If the constructor threw, this access and every later one
      // raise TypeInitializationException rather than returning null. Each call returns the same
      // instance, so descriptors obtained here can be compared by reference.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, at the end of the static constructor, and never reassigned anywhere in this
    /// class. It stays null only if building the descriptor fails, and in that case the whole type
    /// is unusable rather than returning a null descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime executes this type initializer at most once and blocks other threads that touch
    /// the class until it finishes, so concurrent first calls to Descriptor do not build two
    /// descriptors. The order of steps matters. The bytes must exist before FromGeneratedCode is
    /// called, and reading each imported descriptor while building the dependency array triggers
    /// that class's own static constructor first.
    /// </summary>
    static StateReflection() {
      // The concatenated fragments form one base64 string holding the serialized descriptor for
      // the schema; the split into pieces only keeps lines short, and the decoded bytes are the
      // same either way. Editing any fragment by hand corrupts the data, so changes belong in the
      // schema followed by regeneration. A malformed string makes FromBase64String throw
      // FormatException, which callers see as TypeInitializationException on their first use of
      // the class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFTdGF0ZS9TdGF0ZS5wcm90bxofZ29vZ2xlL3Byb3RvYnVmL3RpbWVzdGFt",
            "cC5wcm90bxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGh9PYnNl",
            "cnZhdGlvbnMvT2JzZXJ2YXRpb25zLnByb3RvIvQBCglCb2R5U3RhdGUSLgoK",
            "cG9zaXhfdGltZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAS",
            "EAoIY3JzX2NvZGUYAiABKAUSEAoIbGF0aXR1ZGUYAyABKAESEQoJbG9uZ2l0",
            "dWRlGAQgASgBEhEKCWVsZXZhdGlvbhgFIAEoARIPCgdoZWFkaW5nGAYgASgB",
            "Eg0KBXBpdGNoGAcgASgBEgwKBHJvbGwYCCABKAESFAoMdmVsb2NpdHlFYXN0",
            "GAkgASgBEhUKDXZlbG9jaXR5Tm9ydGgYCiABKAESEgoKdmVsb2NpdHlVcBgL",
            "IAEoASJcChJQaXBlRGV0ZWN0aW9uU3RhdGUSEAoIY2VudGVyX1gYASABKAIS",
            "EAoIY2VudGVyX1kYAiABKAISEAoIY2VudGVyX1oYAyABKAISEAoIZGlhbWV0",
            "ZXIYBCABKAIilgEKDFByb2ZpbGVTdGF0ZRIOCgZzb3VyY2UYASABKAkSJQoT",
            "aW1hZ2luZ19vYnNlcnZhdGlvbhgCIAEoCzIILkltYWdpbmcSHgoKYm9keV9z",
            "dGF0ZRgDIAEoCzIKLkJvZHlTdGF0ZRIvChJwaXBlRGV0ZWN0aW9uU3RhdGUY",
            "BCABKAsyEy5QaXBlRGV0ZWN0aW9uU3RhdGUisAEKFVByb2Nlc3NlZFByb2Zp",
            "bGVTdGF0ZRIOCgZzb3VyY2UYASABKAkSEQoJcHJvZmlsZV9YGAIgAygCEhEK",
            "CXByb2ZpbGVfWRgDIAMoAhIRCglwcm9maWxlX1oYBCADKAISHQoJYm9keVN0",
            "YXRlGAUgASgLMgouQm9keVN0YXRlEi8KEnBpcGVEZXRlY3Rpb25TdGF0ZRgG",
            "IAEoCzITLlBpcGVEZXRlY3Rpb25TdGF0ZSLGAgoOVG93ZWRCb2R5U3RhdGUS",
            "MAoMbGFzdE1vZGlmaWVkGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVz",
            "dGFtcBIZChFyZWZlcmVuY2VMYXRpdHVkZRgCIAEoARIaChJyZWZlcmVuY2VM",
            "b25naXR1ZGUYAyABKAESGgoScmVmZXJlbmNlRWxldmF0aW9uGAQgASgCEhgK",
            "EHJlZmVyZW5jZUhlYWRpbmcYBSABKAISDwoHek9mZnNldBgGIAEoAhINCgVk",
            "ZXB0aBgHIAEoAhITCgtjYWJsZUxlbmd0aBgIIAEoAhIWCg5jYXRlbmFyeUZh",
            "Y3RvchgJIAEoAhIWCg50YXJnZXRMYXRpdHVkZRgKIAEoARIXCg90YXJnZXRM",
            "b25naXR1ZGUYCyABKAESFwoPdGFyZ2V0RWxldmF0aW9uGAwgASgCIk0KGlRv",
            "d2VkQm9keUluaXRpYWxpemVIZWFkaW5nEhYKDnRhcmdldExhdGl0dWRlGAEg",
            "ASgBEhcKD3RhcmdldExvbmdpdHVkZRgCIAEoASL2AgoKRGl0R29TdGF0ZRIw",
            "CgxsYXN0TW9kaWZpZWQYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEjcKEWN1cnJlbnRDYWJsZUNvdW50GAIgASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLkRvdWJsZVZhbHVlEjcKEWN1cnJlbnRDYWJsZVNwZWVkGAMgASgLMhwu",
            "Z29vZ2xlLnByb3RvYnVmLkRvdWJsZVZhbHVlEhoKEm5leHRDYWJsZUJvZHlJ",
            "bmRleBgEIAEoBRIwCgpkaXN0YW5jZVRvGAUgASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLkRvdWJsZVZhbHVlEiwKBnRpbWVUbxgGIAEoCzIcLmdvb2dsZS5wcm90",
            "b2J1Zi5Eb3VibGVWYWx1ZRIqCgZ0aW1lT2YYByABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wEhwKFGlzTWFya1RyaWdnZXJFbmFibGVkGAggASgI",
            "IuQCChJFbnZpcm9ubWVudGFsU3RhdGUSMAoMbGFzdE1vZGlmaWVkGAEgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI3ChFyZWZlcmVuY2VMYXRp",
            "dHVkZRgCIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5Eb3VibGVWYWx1ZRI4ChJy",
            "ZWZlcmVuY2VMb25naXR1ZGUYAyABKAsyHC5nb29nbGUucHJvdG9idWYuRG91",
            "YmxlVmFsdWUSNgoQcmVmZXJlbmNlSGVhZGluZxgEIAEoCzIcLmdvb2dsZS5w",
            "cm90b2J1Zi5Eb3VibGVWYWx1ZRI4ChJ0cnVlV2luZFNwZWVkTm9ydGgYBSAB",
            "KAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUSNwoRdHJ1ZVdpbmRT",
            "cGVlZEVhc3QYBiABKAsyHC5nb29nbGUucHJvdG9idWYuRG91YmxlVmFsdWUi",
            "cAoYTWFnbmV0aWNGaWVsZFNlbnNvclN0YXRlEgoKAmlkGAEgASgJEg8KB3Zl",
            "cnNpb24YCiABKAMSEAoIcmFuZ2VNaW4YCyABKAISEAoIcmFuZ2VNYXgYDCAB",
            "KAISEwoLaGVhdE1hcERhdGEYDSABKAwiXAocTWFnbmV0aWNGaWVsZENvbm5l",
            "Y3Rpb25TdGF0ZRI8ChltYWduZXRpY0ZpZWxkU2Vuc29yU3RhdGVzGAogAygL",
            "MhkuTWFnbmV0aWNGaWVsZFNlbnNvclN0YXRlIkIKIE1hZ25ldGljRmllbGRD",
            "b25uZWN0aW9uQmVnaW5Db21wEhMKBnN1ZmZpeBgBIAEoCUgAiAEBQgkKB19z",
            "dWZmaXgiIAoeTWFnbmV0aWNGaWVsZENvbm5lY3Rpb25FbmRDb21wIm4KIk1h",
            "Z25ldGljRmllbGRDb25uZWN0aW9uTmV3RGF0YUZpbGUSFwoKbGluZU51bWJl",
            "chgBIAEoCUgAiAEBEhQKB2xpbmVUYWcYAiABKAlIAYgBAUINCgtfbGluZU51",
            "bWJlckIKCghfbGluZVRhZyI1CiVNYWduZXRpY0ZpZWxkQ29ubmVjdGlvbk5l",
            "d0xvZ2dpbmdQYXRoEgwKBHBhdGgYASABKAkiHQobTWFnbmV0aWNGaWVsZENv",
            "bm5lY3Rpb25TYXZlIh4KHE1hZ25ldGljRmllbGRDb25uZWN0aW9uUmVzZXQi",
            "HQobTWFnbmV0aWNGaWVsZENvbm5lY3Rpb25TdG9wIiAKHk1hZ25ldGljRmll",
            "bGRDb25uZWN0aW9uUmVzdGFydCJvCiNNYWduZXRpY0ZpZWxkQ29ubmVjdGlv",
            "blN0YXJ0Q2FwdHVyZRIXCgpsaW5lTnVtYmVyGAEgASgJSACIAQESFAoHbGlu",
            "ZVRhZxgCIAEoCUgBiAEBQg0KC19saW5lTnVtYmVyQgoKCF9saW5lVGFnIiMK",
            "IU1hZ25ldGljRmllbGRDb25uZWN0aW9uRW5kQ2FwdHVyZSIlCiNNYWduZXRp",
            "Y0ZpZWxkQ29ubmVjdGlvbkNsZWFyQ2FwdHVyZSK0BQoeTWFnbmV0aWNGaWVs",
            "ZENvbm5lY3Rpb25SZXF1ZXN0EhEKCW1lc3NhZ2VJZBgBIAEoBRIUCgxlcnJv",
            "ck1lc3NhZ2UYBSABKAkSNgoJYmVnaW5Db21wGAogASgLMiEuTWFnbmV0aWNG",
            "aWVsZENvbm5lY3Rpb25CZWdpbkNvbXBIABIyCgdlbmRDb21wGAsgASgLMh8u",
            "TWFnbmV0aWNGaWVsZENvbm5lY3Rpb25FbmRDb21wSAASOgoLbmV3RGF0YUZp",
            "bGUYDCABKAsyIy5NYWduZXRpY0ZpZWxkQ29ubmVjdGlvbk5ld0RhdGFGaWxl",
            "SAASQAoObmV3TG9nZ2luZ1BhdGgYDSABKAsyJi5NYWduZXRpY0ZpZWxkQ29u",
            "bmVjdGlvbk5ld0xvZ2dpbmdQYXRoSAASLAoEc2F2ZRgUIAEoCzIcLk1hZ25l",
            "dGljRmllbGRDb25uZWN0aW9uU2F2ZUgAEi4KBXJlc2V0GBUgASgLMh0uTWFn",
            "bmV0aWNGaWVsZENvbm5lY3Rpb25SZXNldEgAEiwKBHN0b3AYFiABKAsyHC5N",
            "YWduZXRpY0ZpZWxkQ29ubmVjdGlvblN0b3BIABIyCgdyZXN0YXJ0GBcgASgL",
            "Mh8uTWFnbmV0aWNGaWVsZENvbm5lY3Rpb25SZXN0YXJ0SAASPAoMc3RhcnRD",
            "YXB0dXJlGB4gASgLMiQuTWFnbmV0aWNGaWVsZENvbm5lY3Rpb25TdGFydENh",
            "cHR1cmVIABI4CgplbmRDYXB0dXJlGB8gASgLMiIuTWFnbmV0aWNGaWVsZENv",
            "bm5lY3Rpb25FbmRDYXB0dXJlSAASPAoMY2xlYXJDYXB0dXJlGCAgASgLMiQu",
            "TWFnbmV0aWNGaWVsZENvbm5lY3Rpb25DbGVhckNhcHR1cmVIAEIJCgdjb21t",
            "YW5kIjQKH01hZ25ldGljRmllbGRDb25uZWN0aW9uUmVzcG9uc2USEQoJbWVz",
            "c2FnZUlkGAEgASgFQiaqAiNGb3VyRE5hdi5OYXZWaWV3Q29yZS5Qcm90b2J1",
            "Zi5TdGF0ZWIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes, resolves imports against the three descriptors passed
      // in, and attaches the CLR mapping. The dependency array must follow the import order
      // recorded in the bytes, and a mismatch makes building fail. The outer info's two nulls mean
      // no top-level enums or extensions. Inner entries are matched by position to top-level
      // messages, so their order must follow the data. Each name array maps fields in declaration
      // order to C# properties; for example, BodyState lists 11 names. The second array names
      // oneofs, such as "Command" on MagneticFieldConnectionRequest. Null name arrays mark
      // messages without fields, and the trailing nulls mean no nested enums, extensions or
      // messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::ElleVo.NavViewCore.Protobuf.Observations.ObservationsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.BodyState), global::ElleVo.NavViewCore.Protobuf.State.BodyState.Parser, new[]{ "PosixTime", "CrsCode", "Latitude", "Longitude", "Elevation", "Heading", "Pitch", "Roll", "VelocityEast", "VelocityNorth", "VelocityUp" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.PipeDetectionState), global::ElleVo.NavViewCore.Protobuf.State.PipeDetectionState.Parser, new[]{ "CenterX", "CenterY", "CenterZ", "Diameter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.ProfileState), global::ElleVo.NavViewCore.Protobuf.State.ProfileState.Parser, new[]{ "Source", "ImagingObservation", "BodyState", "PipeDetectionState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.ProcessedProfileState), global::ElleVo.NavViewCore.Protobuf.State.ProcessedProfileState.Parser, new[]{ "Source", "ProfileX", "ProfileY", "ProfileZ", "BodyState", "PipeDetectionState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.TowedBodyState), global::ElleVo.NavViewCore.Protobuf.State.TowedBodyState.Parser, new[]{ "LastModified", "ReferenceLatitude", "ReferenceLongitude", "ReferenceElevation", "ReferenceHeading", "ZOffset", "Depth", "CableLength", "CatenaryFactor", "TargetLatitude", "TargetLongitude", "TargetElevation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.TowedBodyInitializeHeading), global::ElleVo.NavViewCore.Protobuf.State.TowedBodyInitializeHeading.Parser, new[]{ "TargetLatitude", "TargetLongitude" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.DitGoState), global::ElleVo.NavViewCore.Protobuf.State.DitGoState.Parser, new[]{ "LastModified", "CurrentCableCount", "CurrentCableSpeed", "NextCableBodyIndex", "DistanceTo", "TimeTo", "TimeOf", "IsMarkTriggerEnabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.EnvironmentalState), global::ElleVo.NavViewCore.Protobuf.State.EnvironmentalState.Parser, new[]{ "LastModified", "ReferenceLatitude", "ReferenceLongitude", "ReferenceHeading", "TrueWindSpeedNorth", "TrueWindSpeedEast" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldSensorState), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldSensorState.Parser, new[]{ "Id", "Version", "RangeMin", "RangeMax", "HeatMapData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionState), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionState.Parser, new[]{ "MagneticFieldSensorStates" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionBeginComp), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionBeginComp.Parser, new[]{ "Suffix" }, new[]{ "Suffix" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionEndComp), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionEndComp.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionNewDataFile), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionNewDataFile.Parser, new[]{ "LineNumber", "LineTag" }, new[]{ "LineNumber", "LineTag" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionNewLoggingPath), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionNewLoggingPath.Parser, new[]{ "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionSave), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionSave.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionReset), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionReset.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionStop), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionStop.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionRestart), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionRestart.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionStartCapture), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionStartCapture.Parser, new[]{ "LineNumber", "LineTag" }, new[]{ "LineNumber", "LineTag" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionEndCapture), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionEndCapture.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionClearCapture), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionClearCapture.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionRequest), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionRequest.Parser, new[]{ "MessageId", "ErrorMessage", "BeginComp", "EndComp", "NewDataFile", "NewLoggingPath", "Save", "Reset", "Stop", "Restart", "StartCapture", "EndCapture", "ClearCapture" }, new[]{ "Command" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionResponse), global::ElleVo.NavViewCore.Protobuf.State.MagneticFieldConnectionResponse.Parser, new[]{ "MessageId" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
