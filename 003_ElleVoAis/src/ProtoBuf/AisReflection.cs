#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.Ais.ProtoBuf {

  /// <summary>Holder for reflection information generated from Ais.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  public static partial class AisReflection {
    #region Descriptor
    /// <summary>File descriptor for Ais.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set by the static constructor. That constructor runs before the first
      // access completes, so callers never see a null here in normal use. If building the
      // descriptor threw, every access to this property afterwards throws a
      // TypeInitializationException instead of returning a value.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only inside the static constructor in this code. It is shared by every caller for
    /// the lifetime of the process, so code that changes it would change how all these message
    /// types are described everywhere at once.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// A static constructor runs at most once per application domain, and the runtime guards it
    /// against concurrent first use, so no locking is needed around the descriptor. Because the
    /// class declares an explicit static constructor, initialization happens on first use of a
    /// member rather than at an earlier point the runtime might choose. Any exception thrown here
    /// leaves the type permanently unusable for the rest of the process.
    /// </summary>
    static AisReflection() {
      // The Base64 text is kept as many short literals joined by string.Concat, and the joined
      // result is decoded into the raw bytes of a serialized descriptor. The chunk boundaries
      // carry no meaning; only the full concatenated string matters. Editing any single chunk by
      // hand changes the decoded bytes. That makes FromBase64String throw a FormatException for
      // malformed input, or leaves the descriptor out of step with the CLR types listed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CglBaXMucHJvdG8i6wEKCkFpc0R5bmFtaWMSDAoEbW1zaRgBIAEoDRILCgNs",
            "YXQYAiABKAESCwoDbG9uGAMgASgBEg8KB2hlYWRpbmcYBCABKAESEAoIYWx0",
            "aXR1ZGUYBSABKAESCwoDY29nGAYgASgBEgsKA3NvZxgHIAEoARIQCghhY2N1",
            "cmFjeRgIIAEoCBIWCg51dGNfdGltZV9zdGFtcBgJIAEoARIsChFuYXZpZ2F0",
            "aW9uX3N0YXR1cxgKIAEoDjIRLk5hdmlnYXRpb25TdGF0dXMSCwoDcm90GAsg",
            "ASgBEhMKC3N0YXRpY19oYXNoGAwgASgNIrsDCglBaXNTdGF0aWMSDAoEbW1z",
            "aRgBIAEoDRISCgppbW9fbnVtYmVyGAYgASgNEhEKCWNhbGxfc2lnbhgHIAEo",
            "CRITCgt2ZXNzZWxfbmFtZRgIIAEoCRIcCglzaGlwX3R5cGUYCSABKA4yCS5T",
            "aGlwVHlwZRIYChBkaW1lbnNpb25fdG9fYm93GAogASgNEhoKEmRpbWVuc2lv",
            "bl90b19zdGVybhgLIAEoDRIZChFkaW1lbnNpb25fdG9fcG9ydBgMIAEoDRIZ",
            "ChFkaW1lbnNpb25fdG9fc3RiZBgNIAEoDRIXCghmaXhfdHlwZRgOIAEoDjIF",
            "LkVwZmQSEQoJZXRhX21vbnRoGA8gASgNEg8KB2V0YV9kYXkYECABKA0SEAoI",
            "ZXRhX2hvdXIYESABKA0SEgoKZXRhX21pbnV0ZRgSIAEoDRIPCgdkcmF1Z2h0",
            "GBMgASgBEhMKC2Rlc3RpbmF0aW9uGBQgASgJEgsKA2R0ZRgVIAEoCBISCgpw",
            "b3NpeF90aW1lGBYgASgBEhEKCXZlbmRvcl9pZBgXIAEoCRINCgVtb2RlbBgY",
            "IAEoDRIOCgZzZXJpYWwYGSABKA0izwMKFFBvc2l0aW9uUmVwb3J0Q2xhc3NB",
            "EgoKAmlkGAEgASgNEhQKDG1lc3NhZ2VfdHlwZRgCIAEoDRIYChByZXBlYXRf",
            "aW5kaWNhdG9yGAMgASgNEgwKBG1tc2kYBCABKA0SLAoRbmF2aWdhdGlvbl9z",
            "dGF0dXMYBSABKA4yES5OYXZpZ2F0aW9uU3RhdHVzEgsKA3JvdBgGIAEoARIL",
            "CgNzb2cYByABKAESEAoIYWNjdXJhY3kYCCABKAgSEQoJbG9uZ2l0dWRlGAkg",
            "ASgBEhAKCGxhdGl0dWRlGAogASgBEgsKA2NvZxgLIAEoARILCgNoZGcYDCAB",
            "KAESEgoKdGltZV9zdGFtcBgNIAEoDRI6ChJtYW5ldXZlcl9pbmRpY2F0b3IY",
            "DiABKA4yHi5Qb3NpdGlvblJlcG9ydENsYXNzQS5NYW5ldXZlchIMCgRyYWlt",
            "GA8gASgIEhQKDHJhZGlvX3N0YXR1cxgQIAEoDRISCgpwb3NpeF90aW1lGBEg",
            "ASgBIkwKCE1hbmV1dmVyEhEKDW5vdF9hdmFpbGFibGUQABIXChNub19zcGVj",
            "aWFsX21hbmV1dmVyEAESFAoQc3BlY2lhbF9tYW5ldXZlchACIt0DCgxNZXNz",
            "YWdlVHlwZTUSCgoCaWQYASABKA0SFAoMbWVzc2FnZV90eXBlGAIgASgNEhgK",
            "EHJlcGVhdF9pbmRpY2F0b3IYAyABKA0SDAoEbW1zaRgEIAEoDRITCgthaXNf",
            "dmVyc2lvbhgFIAEoDRISCgppbW9fbnVtYmVyGAYgASgNEhEKCWNhbGxfc2ln",
            "bhgHIAEoCRITCgt2ZXNzZWxfbmFtZRgIIAEoCRIcCglzaGlwX3R5cGUYCSAB",
            "KA4yCS5TaGlwVHlwZRIYChBkaW1lbnNpb25fdG9fYm93GAogASgNEhoKEmRp",
            "bWVuc2lvbl90b19zdGVybhgLIAEoDRIZChFkaW1lbnNpb25fdG9fcG9ydBgM",
            "IAEoDRIZChFkaW1lbnNpb25fdG9fc3RiZBgNIAEoDRIXCghmaXhfdHlwZRgO",
            "IAEoDjIFLkVwZmQSEQoJZXRhX21vbnRoGA8gASgNEg8KB2V0YV9kYXkYECAB",
            "KA0SEAoIZXRhX2hvdXIYESABKA0SEgoKZXRhX21pbnV0ZRgSIAEoDRIPCgdk",
            "cmF1Z2h0GBMgASgBEhMKC2Rlc3RpbmF0aW9uGBQgASgJEgsKA2R0ZRgVIAEo",
            "CBISCgpwb3NpeF90aW1lGBYgASgBIuECCg1NZXNzYWdlVHlwZTE4EgoKAmlk",
            "GAEgASgNEhQKDG1lc3NhZ2VfdHlwZRgCIAEoDRIYChByZXBlYXRfaW5kaWNh",
            "dG9yGAMgASgNEgwKBG1tc2kYBCABKA0SCwoDc29nGAUgASgBEhAKCGFjY3Vy",
            "YWN5GAYgASgIEhEKCWxvbmdpdHVkZRgHIAEoARIQCghsYXRpdHVkZRgIIAEo",
            "ARILCgNjb2cYCSABKAESCwoDaGRnGAogASgBEhIKCnRpbWVfc3RhbXAYCyAB",
            "KA0SDwoHY3NfdW5pdBgMIAEoCBIPCgdkaXNwbGF5GA0gASgIEgsKA2RzYxgO",
            "IAEoCBIMCgRiYW5kGA8gASgIEg0KBW1zZzIyGBAgASgIEhAKCGFzc2lnbmVk",
            "GBEgASgIEgwKBHJhaW0YEiABKAgSFAoMcmFkaW9fc3RhdHVzGBMgASgNEhIK",
            "CnBvc2l4X3RpbWUYFCABKAEiwwMKDU1lc3NhZ2VUeXBlMTkSCgoCaWQYASAB",
            "KA0SFAoMbWVzc2FnZV90eXBlGAIgASgNEhgKEHJlcGVhdF9pbmRpY2F0b3IY",
            "AyABKA0SDAoEbW1zaRgEIAEoDRILCgNzb2cYBSABKAESEAoIYWNjdXJhY3kY",
            "BiABKAgSEQoJbG9uZ2l0dWRlGAcgASgBEhAKCGxhdGl0dWRlGAggASgBEgsK",
            "A2NvZxgJIAEoARILCgNoZGcYCiABKAESEgoKdGltZV9zdGFtcBgLIAEoDRIT",
            "Cgt2ZXNzZWxfbmFtZRgMIAEoCRIbCghzaGlwVHlwZRgNIAEoDjIJLlNoaXBU",
            "eXBlEhgKEGRpbWVuc2lvbl90b19ib3cYDiABKA0SGgoSZGltZW5zaW9uX3Rv",
            "X3N0ZXJuGA8gASgNEhkKEWRpbWVuc2lvbl90b19wb3J0GBAgASgNEhkKEWRp",
            "bWVuc2lvbl90b19zdGJkGBEgASgNEhcKCGZpeF90eXBlGBIgASgOMgUuRXBm",
            "ZBIMCgRyYWltGBMgASgIEgsKA2R0ZRgUIAEoCBIQCghhc3NpZ25lZBgVIAEo",
            "CBISCgpwb3NpeF90aW1lGBYgASgBIv8CCg1NZXNzYWdlVHlwZTI0EgoKAmlk",
            "GAEgASgNEhQKDG1lc3NhZ2VfdHlwZRgCIAEoDRIYChByZXBlYXRfaW5kaWNh",
            "dG9yGAMgASgNEgwKBG1tc2kYBCABKA0SEwoLcGFydF9udW1iZXIYBSABKA0S",
            "EwoLdmVzc2VsX25hbWUYBiABKAkSHAoJc2hpcF90eXBlGAcgASgOMgkuU2hp",
            "cFR5cGUSEQoJdmVuZG9yX2lkGAggASgJEg0KBW1vZGVsGAkgASgNEg4KBnNl",
            "cmlhbBgKIAEoDRIRCgljYWxsX3NpZ24YCyABKAkSGAoQZGltZW5zaW9uX3Rv",
            "X2JvdxgMIAEoDRIaChJkaW1lbnNpb25fdG9fc3Rlcm4YDSABKA0SGQoRZGlt",
            "ZW5zaW9uX3RvX3BvcnQYDiABKA0SGQoRZGltZW5zaW9uX3RvX3N0YmQYDyAB",
            "KA0SFwoPbW90aGVyc2hpcF9tbXNpGBAgASgNEhIKCnBvc2l4X3RpbWUYFyAB",
            "KAEiKQoLSXRlbUhhc2hSZWYSDAoEbW1zaRgBIAEoDRIMCgRoYXNoGAIgASgF",
            "KsACChBOYXZpZ2F0aW9uU3RhdHVzEhkKFVVOREVSV0FZX1VTSU5HX0VOR0lO",
            "RRAAEg0KCUFUX0FOQ0hPUhABEhUKEU5PVF9VTkRFUl9DT01NQU5EEAISDgoK",
            "UkVTVFJJQ1RFRBADEhoKFkNPTlNUUkFJTkVEX0JZX0RSQVVHSFQQBBIKCgZN",
            "T09SRUQQBRILCgdBR1JPVU5EEAYSFgoSRU5HQUdFRF9JTl9GSVNISU5HEAcS",
            "FAoQVU5ERVJXQVlfU0FJTElORxAIEhAKDFJFU0VSVkVEX0hTQxAJEhAKDFJF",
            "U0VSVkVEX1dJRxAKEg4KClJFU0VSVkVEMTEQCxIOCgpSRVNFUlZFRDEyEAwS",
            "DgoKUkVTRVJWRUQxMxANEhMKD2Fpc19zYXJ0X2FjdGl2ZRAOEg8KC25vdF9k",
            "ZWZpbmVkEA8qmwEKBEVwZmQSDQoJdW5kZWZpbmVkEAASBwoDZ3BzEAESCwoH",
            "Z2xvbmFzcxACEhgKFGNvbWJpbmVkX2dwc19nbG9uYXNzEAMSCwoHbG9yYW5f",
            "YxAEEgoKBmNoYXlrYRAFEiAKHGludGVncmF0ZWRfbmF2aWdhdGlvbl9zeXN0",
            "ZW0QBhIMCghzdXJ2ZXllZBAHEgsKB2dhbGlsZW8QCCqoEQoIU2hpcFR5cGUS",
            "EQoNbm90X2F2YWlsYWJsZRAAEg0KCXJlc2VydmVkMRABEg0KCXJlc2VydmVk",
            "MhACEg0KCXJlc2VydmVkMxADEg0KCXJlc2VydmVkNRAFEg0KCXJlc2VydmVk",
            "NhAGEg0KCXJlc2VydmVkNxAHEg0KCXJlc2VydmVkOBAIEg0KCXJlc2VydmVk",
            "ORAJEg4KCnJlc2VydmVkMTAQChIOCgpyZXNlcnZlZDExEAsSDgoKcmVzZXJ2",
            "ZWQxMhAMEg4KCnJlc2VydmVkMTMQDRIOCgpyZXNlcnZlZDE0EA4SDgoKcmVz",
            "ZXJ2ZWQxNRAPEg4KCnJlc2VydmVkMTYQEBIOCgpyZXNlcnZlZDE3EBESDgoK",
            "cmVzZXJ2ZWQxOBASEg4KCnJlc2VydmVkMTkQExISCg53aW5nX2luX2dyb3Vu",
            "ZBAUEh4KGndpbmdfaW5fZ3JvdW5kX2hhemFyZG91c19hEBUSHgoad2luZ19p",
            "bl9ncm91bmRfaGF6YXJkb3VzX2IQFhIeChp3aW5nX2luX2dyb3VuZF9oYXph",
            "cmRvdXNfYxAXEh4KGndpbmdfaW5fZ3JvdW5kX2hhemFyZG91c19kEBgSHAoY",
            "d2luZ19pbl9ncm91bmRfcmVzZXJ2ZWQxEBkSHAoYd2luZ19pbl9ncm91bmRf",
            "cmVzZXJ2ZWQyEBoSHAoYd2luZ19pbl9ncm91bmRfcmVzZXJ2ZWQzEBsSHAoY",
            "d2luZ19pbl9ncm91bmRfcmVzZXJ2ZWQ0EBwSHAoYd2luZ19pbl9ncm91bmRf",
            "cmVzZXJ2ZWQ1EB0SCwoHZmlzaGluZxAeEgoKBnRvd2luZxAfEhAKDHRvd2lu",
            "Z19sYXJnZRAgEhsKF2RyZWRnaW5nX3VuZGVyd2F0ZXJfb3BzECESDgoKZGl2",
            "aW5nX29wcxAiEhAKDG1pbGl0YXJ5X29wcxAjEgsKB3NhaWxpbmcQJBISCg5w",
            "bGVhc3VyZV9jcmFmdBAlEg4KCnJlc2VydmVkMzgQJhIOCgpyZXNlcnZlZDM5",
            "ECcSFAoQaGlnaF9zcGVlZF9jcmFmdBAoEiAKHGhpZ2hfc3BlZWRfY3JhZnRf",
            "aGF6YXJkb3VzX2EQKRIgChxoaWdoX3NwZWVkX2NyYWZ0X2hhemFyZG91c19i",
            "ECoSIAocaGlnaF9zcGVlZF9jcmFmdF9oYXphcmRvdXNfYxArEiAKHGhpZ2hf",
            "c3BlZWRfY3JhZnRfaGF6YXJkb3VzX2QQLBIeChpoaWdoX3NwZWVkX2NyYWZ0",
            "X3Jlc2VydmVkMRAtEh4KGmhpZ2hfc3BlZWRfY3JhZnRfcmVzZXJ2ZWQyEC4S",
            "HgoaaGlnaF9zcGVlZF9jcmFmdF9yZXNlcnZlZDMQLxIeChpoaWdoX3NwZWVk",
            "X2NyYWZ0X3Jlc2VydmVkNBAwEicKI2hpZ2hfc3BlZWRfY3JhZnRfbm9fYWRk",
            "aXRpb25hbF9pbmZvEDESCQoFcGlsb3QQMhIVChFzZWFyY2hfYW5kX3Jlc2N1",
            "ZRAzEgcKA3R1ZxA0Eg8KC3BvcnRfdGVuZGVyEDUSHAoYYW50aV9wb2xsdXRp",
            "b25fZXF1aXBtZW50EDYSEwoPbGF3X2VuZm9yY2VtZW50EDcSEQoNc3BhcmVf",
            "bG9jYWxfMRA4EhEKDXNwYXJlX2xvY2FsXzIQORIVChFtZWRpY2FsX3RyYW5z",
            "cG9ydBA6EhMKD25vbl9jb21iYXRfcnIxOBA7Eg0KCXBhc3NlbmdlchA8EhkK",
            "FXBhc3Nlbmdlcl9oYXphcmRvdXNfYRA9EhkKFXBhc3Nlbmdlcl9oYXphcmRv",
            "dXNfYhA+EhkKFXBhc3Nlbmdlcl9oYXphcmRvdXNfYxA/EhkKFXBhc3Nlbmdl",
            "cl9oYXphcmRvdXNfZBBAEhcKE3Bhc3Nlbmdlcl9yZXNlcnZlZDEQQRIXChNw",
            "YXNzZW5nZXJfcmVzZXJ2ZWQyEEISFwoTcGFzc2VuZ2VyX3Jlc2VydmVkMxBD",
            "EhcKE3Bhc3Nlbmdlcl9yZXNlcnZlZDQQRBIgChxwYXNzZW5nZXJfbm9fYWRk",
            "aXRpb25hbF9pbmZvEEUSCQoFY2FyZ28QRhIVChFjYXJnb19oYXphcmRvdXNf",
            "YRBHEhUKEWNhcmdvX2hhemFyZG91c19iEEgSFQoRY2FyZ29faGF6YXJkb3Vz",
            "X2MQSRIVChFjYXJnb19oYXphcmRvdXNfZBBKEhMKD2NhcmdvX3Jlc2VydmVk",
            "MRBLEhMKD2NhcmdvX3Jlc2VydmVkMhBMEhMKD2NhcmdvX3Jlc2VydmVkMxBN",
            "EhMKD2NhcmdvX3Jlc2VydmVkNBBOEhwKGGNhcmdvX25vX2FkZGl0aW9uYWxf",
            "aW5mbxBPEgoKBnRhbmtlchBQEhYKEnRhbmtlcl9oYXphcmRvdXNfYRBREhYK",
            "EnRhbmtlcl9oYXphcmRvdXNfYhBSEhYKEnRhbmtlcl9oYXphcmRvdXNfYxBT",
            "EhYKEnRhbmtlcl9oYXphcmRvdXNfZBBUEhQKEHRhbmtlcl9yZXNlcnZlZDEQ",
            "VRIUChB0YW5rZXJfcmVzZXJ2ZWQyEFYSFAoQdGFua2VyX3Jlc2VydmVkMxBX",
            "EhQKEHRhbmtlcl9yZXNlcnZlZDQQWBIdChl0YW5rZXJfbm9fYWRkaXRpb25h",
            "bF9pbmZvEFkSCQoFb3RoZXIQWhIVChFvdGhlcl9oYXphcmRvdXNfYRBbEhUK",
            "EW90aGVyX2hhemFyZG91c19iEFwSFQoRb3RoZXJfaGF6YXJkb3VzX2MQXRIV",
            "ChFvdGhlcl9oYXphcmRvdXNfZBBeEhMKD290aGVyX3Jlc2VydmVkMRBfEhMK",
            "D290aGVyX3Jlc2VydmVkMhBgEhMKD290aGVyX3Jlc2VydmVkMxBhEhMKD290",
            "aGVyX3Jlc2VydmVkNBBiEhwKGG90aGVyX25vX2FkZGl0aW9uYWxfaW5mbxBj",
            "QhiqAhVGb3VyRE5hdi5BaXMuUHJvdG9CdWZiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and links each declared enum and message to the CLR
      // type given for it. The library pairs them by position, so each list must follow the
      // declaration order inside the serialized data. The empty dependency array means the
      // descriptor resolves no types from other descriptor files. The first array holds the three
      // top-level enums: NavigationStatus, Epfd and ShipType. The array after it has one entry per
      // message: its CLR type, its static Parser, its property names in field order, its oneof
      // names, its nested enum types and its nested message types. The nulls mean that a message
      // has none of that kind. PositionReportClassA is the only entry with a nested type, its
      // Maneuver enum, passed in the nested-enum slot. Property names are looked up by name on the
      // CLR type. For example, AisDynamic lists 12 names and ItemHashRef lists 2, so renaming a
      // property such as StaticHash without updating this list breaks reflection over that
      // message.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ElleVo.Ais.ProtoBuf.NavigationStatus), typeof(global::ElleVo.Ais.ProtoBuf.Epfd), typeof(global::ElleVo.Ais.ProtoBuf.ShipType), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.AisDynamic), global::ElleVo.Ais.ProtoBuf.AisDynamic.Parser, new[]{ "Mmsi", "Lat", "Lon", "Heading", "Altitude", "Cog", "Sog", "Accuracy", "UtcTimeStamp", "NavigationStatus", "Rot", "StaticHash" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.AisStatic), global::ElleVo.Ais.ProtoBuf.AisStatic.Parser, new[]{ "Mmsi", "ImoNumber", "CallSign", "VesselName", "ShipType", "DimensionToBow", "DimensionToStern", "DimensionToPort", "DimensionToStbd", "FixType", "EtaMonth", "EtaDay", "EtaHour", "EtaMinute", "Draught", "Destination", "Dte", "PosixTime", "VendorId", "Model", "Serial" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.PositionReportClassA), global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Parser, new[]{ "Id", "MessageType", "RepeatIndicator", "Mmsi", "NavigationStatus", "Rot", "Sog", "Accuracy", "Longitude", "Latitude", "Cog", "Hdg", "TimeStamp", "ManeuverIndicator", "Raim", "RadioStatus", "PosixTime" }, null, new[]{ typeof(global::ElleVo.Ais.ProtoBuf.PositionReportClassA.Types.Maneuver) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.MessageType5), global::ElleVo.Ais.ProtoBuf.MessageType5.Parser, new[]{ "Id", "MessageType", "RepeatIndicator", "Mmsi", "AisVersion", "ImoNumber", "CallSign", "VesselName", "ShipType", "DimensionToBow", "DimensionToStern", "DimensionToPort", "DimensionToStbd", "FixType", "EtaMonth", "EtaDay", "EtaHour", "EtaMinute", "Draught", "Destination", "Dte", "PosixTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.MessageType18), global::ElleVo.Ais.ProtoBuf.MessageType18.Parser, new[]{ "Id", "MessageType", "RepeatIndicator", "Mmsi", "Sog", "Accuracy", "Longitude", "Latitude", "Cog", "Hdg", "TimeStamp", "CsUnit", "Display", "Dsc", "Band", "Msg22", "Assigned", "Raim", "RadioStatus", "PosixTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.MessageType19), global::ElleVo.Ais.ProtoBuf.MessageType19.Parser, new[]{ "Id", "MessageType", "RepeatIndicator", "Mmsi", "Sog", "Accuracy", "Longitude", "Latitude", "Cog", "Hdg", "TimeStamp", "VesselName", "ShipType", "DimensionToBow", "DimensionToStern", "DimensionToPort", "DimensionToStbd", "FixType", "Raim", "Dte", "Assigned", "PosixTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.MessageType24), global::ElleVo.Ais.ProtoBuf.MessageType24.Parser, new[]{ "Id", "MessageType", "RepeatIndicator", "Mmsi", "PartNumber", "VesselName", "ShipType", "VendorId", "Model", "Serial", "CallSign", "DimensionToBow", "DimensionToStern", "DimensionToPort", "DimensionToStbd", "MothershipMmsi", "PosixTime" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Ais.ProtoBuf.ItemHashRef), global::ElleVo.Ais.ProtoBuf.ItemHashRef.Parser, new[]{ "Mmsi", "Hash" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
