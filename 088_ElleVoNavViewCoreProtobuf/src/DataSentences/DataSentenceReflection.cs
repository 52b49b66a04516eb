/*
 * Builds, once, the reflection descriptor for DataSentences/DataSentence.proto and hands it out
 * through the read-only Descriptor property. The static constructor joins a series of Base64
 * chunks and decodes them into serialized descriptor bytes. It passes those bytes to
 * FileDescriptor.FromGeneratedCode together with a type table that binds nine message classes to
 * their Parser and property names. The only shared state is the private descriptor field: the
 * constructor writes it and the property reads it, and the runtime finishes the constructor before
 * the first read.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Protobuf.DataSentences {

  /// <summary>Holder for reflection information generated from DataSentences/DataSentence.proto</summary>
  public static partial class DataSentenceReflection {

    #region Descriptor
    /// <summary>File descriptor for DataSentences/DataSentence.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the value cached by the static constructor, so every caller gets the same
      // FileDescriptor instance and no decoding happens after the first access.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only in the static constructor and never reassigned; it is already set whenever
    /// Descriptor can be read, because the type initializer runs first.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once per application domain, before the first use of this class. If decoding or
    /// descriptor building throws here, the runtime wraps the error in a
    /// TypeInitializationException and rethrows it on every later access, so Descriptor stays
    /// unusable for the life of the process.
    /// </summary>
    static DataSentenceReflection() {
      // The chunks are concatenated and decoded as one string, and an invalid character or length
      // raises FormatException. The resulting bytes are a serialized descriptor, and the messages
      // it describes must stay in step with the nine type entries below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiBEYXRhU2VudGVuY2VzL0RhdGFTZW50ZW5jZS5wcm90byLdAQoHUGttc2xs",
            "ZBIKCgJpZBgBIAEoBRISCgpwb3NpeF90aW1lGAIgASgBEhAKCGxhdGl0dWRl",
            "GAMgASgBEhEKCWxvbmdpdHVkZRgEIAEoARINCgVkZXB0aBgFIAEoARIYChBs",
            "YXRpdHVkZV9zdGRfZGV2GAYgASgBEhkKEWxvbmdpdHVkZV9zdGRfZGV2GAcg",
            "ASgBEhUKDWRlcHRoX3N0ZF9kZXYYCCABKAESFgoOZGVwdGhfcmVmZXJlY2UY",
            "CSABKAkSGgoSbWVhc3VyZW1lbnRfc291cmNlGAogASgJIrsBCgdQa21zYWF2",
            "EgoKAmlkGAEgASgFEhIKCnBvc2l4X3RpbWUYAiABKAESDwoHaGVhZGluZxgD",
            "IAEoARIaChJjb3Vyc2Vfb3Zlcl9ncm91bmQYBCABKAESDQoFcGl0Y2gYBSAB",
            "KAESDAoEcm9sbBgGIAEoARIQCghhbHRpdHVkZRgHIAEoARIYChBmb3J3YXJk",
            "X3ZlbG9jaXR5GAggASgBEhoKEnN0YXJib2FyZF92ZWxvY2l0eRgJIAEoASL3",
            "AgoHUGttc2NzchIKCgJpZBgBIAEoBRISCgpwb3NpeF90aW1lGAIgASgBEiAK",
            "GG1pc3Npb25fcGxhbl9saW5lX251bWJlchgDIAEoBRIXCg9kZXB0aF9yZWZl",
            "cmVuY2UYBCABKAESGgoSYWx0aXR1ZGVfcmVmZXJlbmNlGAUgASgBEhoKEmRl",
            "cHRoX2NvbnRyb2xfbW9kZRgGIAEoCRIXCg9zcGVlZF9yZWZlcmVuY2UYByAB",
            "KAESGgoSc3BlZWRfY29udHJvbF9tb2RlGAggASgJEhgKEGNvdXJzZV9yZWZl",
            "cmVuY2UYCSABKAESHQoVZ3VpZGFuY2VfY29udHJvbF9tb2RlGAogASgJEhoK",
            "EnJlbWFpbmluZ19kdXJhdGlvbhgLIAEoBRIaChJyZW1haW5pbmdfRGlzdGFu",
            "Y2UYDCABKAUSFQoNbWlzc2lvbl9zdGF0ZRgNIAEoCRIcChRwYXlsb2FkX3Jl",
            "bGF5X3N0YXR1cxgOIAEoBSK1AQoHUGttc3dwdBIKCgJpZBgBIAEoBRISCgpw",
            "b3NpeF90aW1lGAIgASgBEhcKD29yaWdpbl9sYXRpdHVkZRgDIAEoARIYChBv",
            "cmlnaW5fbG9uZ2l0dWRlGAQgASgBEhwKFGRlc3RpbmF0aW9uX2xhdGl0dWRl",
            "GAUgASgBEh0KFWRlc3RpbmF0aW9uX2xvbmdpdHVkZRgGIAEoARIaChJjcm9z",
            "c190cmFja19vZmZzZXQYByABKAEizwEKB1BrbXNzdXASCgoCaWQYASABKAUS",
            "EgoKcG9zaXhfdGltZRgCIAEoARISCgphdXZfc3RhdHVzGAMgASgJEhsKE21h",
            "c3Rlcl90cmlnZ2VyX21vZGUYBCABKAkSGwoTbWFzdGVyX3RyaWdnZXJfcmF0",
            "ZRgFIAEoARIeChZzZWNvbmRhcnlfdHJpZ2dlcl9yYXRlGAYgASgBEhYKDnN5",
            "c3RlbV92b2x0YWdlGAcgASgBEh4KFnJlbWFpbmluZ19iYXR0ZXJ5X2xpZmUY",
            "CCABKAUi3AEKB1BrbXN0c2kSCgoCaWQYASABKAUSEgoKcG9zaXhfdGltZRgC",
            "IAEoARISCgpvc192ZXJzaW9uGAMgASgJEhEKCWhpcGFwX2FnZRgEIAEoBRIP",
            "CgdhY2xfYWdlGAUgASgFEg8KB2FkbF9hZ2UYBiABKAUSEgoKcmZsaW5rX2Fn",
            "ZRgHIAEoBRIVCg1zYXRlbGxpdGVfYWdlGAggASgFEhMKC25ldHdvcmtfYWdl",
            "GAkgASgFEhAKCHV0bV96b25lGAogASgFEhYKDnRpbWVfcmVtYWluaW5nGAsg",
            "ASgFIrsBCgdQa21zb3NpEgoKAmlkGAEgASgFEhIKCnBvc2l4X3RpbWUYAiAB",
            "KAESEQoJc2hpcF9uYW1lGAMgASgJEhcKD2Rpc3RhbmNlX3RvX2JvdxgEIAEo",
            "ARIZChFkaXN0YW5jZV90b19zdGVybhgFIAEoARIYChBkaXN0YW5jZV90b19w",
            "b3J0GAYgASgBEhgKEGRpc3RhbmNlX3RvX3N0YmQYByABKAESFQoNb3B0aW9u",
            "YWxfaW5mbxgIIAEoCSKVAQoHUGttc3JzdhIKCgJpZBgBIAEoBRISCgpwb3Np",
            "eF90aW1lGAIgASgBEhAKCGxhdGl0dWRlGAQgASgBEhEKCWxvbmdpdHVkZRgF",
            "IAEoARIPCgdoZWFkaW5nGAYgASgBEg4KBmNvdXJzZRgHIAEoARINCgVzcGVl",
            "ZBgIIAEoARIVCg1vcHRpb25hbF9pbmZvGAkgASgJIswBCgdQa21zdGd0EgoK",
            "AmlkGAEgASgFEhQKDG1lc3NhZ2VfdGltZRgCIAEoARIYChBhY3F1aXNpdGlv",
            "bl90aW1lGAMgASgBEhUKDXRhcmdldF9udW1iZXIYBCABKAUSEAoIbGF0aXR1",
            "ZGUYBSABKAESEQoJbG9uZ2l0dWRlGAYgASgBEg0KBWRlcHRoGAcgASgBEhMK",
            "C3RhcmdldF9uYW1lGAggASgJEg4KBnN0YXR1cxgJIAEoCRIVCg1vcHRpb25h",
            "bF9pbmZvGAogASgJQi6qAitGb3VyRE5hdi5OYXZWaWV3Q29yZS5Qcm90b2J1",
            "Zi5EYXRhU2VudGVuY2VzYgZwcm90bzM="));
      // The empty FileDescriptor array declares no imported proto files. The outer
      // GeneratedClrTypeInfo has no type or parser of its own and only lists the top-level
      // messages. Google.Protobuf pairs these entries with the descriptor's messages by position,
      // and each property-name array with that message's fields by position, so reordering either
      // side breaks the binding. The three trailing nulls in each entry mean no oneofs, no nested
      // enums and no nested messages; for example, Pkmsaav lists nine names, from Id to
      // StarboardVelocity, one per field.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmslld), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmslld.Parser, new[]{ "Id", "PosixTime", "Latitude", "Longitude", "Depth", "LatitudeStdDev", "LongitudeStdDev", "DepthStdDev", "DepthReferece", "MeasurementSource" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmsaav), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmsaav.Parser, new[]{ "Id", "PosixTime", "Heading", "CourseOverGround", "Pitch", "Roll", "Altitude", "ForwardVelocity", "StarboardVelocity" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmscsr), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmscsr.Parser, new[]{ "Id", "PosixTime", "MissionPlanLineNumber", "DepthReference", "AltitudeReference", "DepthControlMode", "SpeedReference", "SpeedControlMode", "CourseReference", "GuidanceControlMode", "RemainingDuration", "RemainingDistance", "MissionState", "PayloadRelayStatus" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmswpt), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmswpt.Parser, new[]{ "Id", "PosixTime", "OriginLatitude", "OriginLongitude", "DestinationLatitude", "DestinationLongitude", "CrossTrackOffset" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmssup), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmssup.Parser, new[]{ "Id", "PosixTime", "AuvStatus", "MasterTriggerMode", "MasterTriggerRate", "SecondaryTriggerRate", "SystemVoltage", "RemainingBatteryLife" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmstsi), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmstsi.Parser, new[]{ "Id", "PosixTime", "OsVersion", "HipapAge", "AclAge", "AdlAge", "RflinkAge", "SatelliteAge", "NetworkAge", "UtmZone", "TimeRemaining" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmsosi), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmsosi.Parser, new[]{ "Id", "PosixTime", "ShipName", "DistanceToBow", "DistanceToStern", "DistanceToPort", "DistanceToStbd", "OptionalInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmsrsv), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmsrsv.Parser, new[]{ "Id", "PosixTime", "Latitude", "Longitude", "Heading", "Course", "Speed", "OptionalInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmstgt), global::ElleVo.NavViewCore.Protobuf.DataSentences.Pkmstgt.Parser, new[]{ "Id", "MessageTime", "AcquisitionTime", "TargetNumber", "Latitude", "Longitude", "Depth", "TargetName", "Status", "OptionalInfo" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
