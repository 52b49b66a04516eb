#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Protobuf.Observations {

  /// <summary>Holder for reflection information of the observation messages</summary>
  public static class ObservationsReflection {

    #region Descriptor
    /// <summary>File descriptor of the observation messages</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set by the static constructor. The first read triggers decoding and
      // building, and every later read returns that same instance because nothing reassigns the
      // field. If the constructor threw, each read raises TypeInitializationException rather than
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, as the last step of the static constructor. A failure earlier in that
    /// constructor leaves the whole type unusable, so callers never observe this field unset
    /// through the getter.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor at most once and makes other threads that touch the class
    /// wait until it finishes, so decoding and building never race. The order of its two steps is
    /// fixed: FromGeneratedCode needs the complete byte array. Reading the Timestamp and wrapper
    /// Descriptor properties in its argument list runs those types' own initializers first, so the
    /// dependencies exist before this descriptor is built.
    /// </summary>
    static ObservationsReflection() {
      // string.Concat joins the fragments in sequence into one base64 text, and
      // Convert.FromBase64String turns that text into the serialized descriptor bytes. A fragment
      // that is moved, truncated or given a stray character makes the decode throw
      // FormatException, or yields bytes the descriptor parser rejects. Either failure surfaces as
      // TypeInitializationException on first use of Descriptor, so treat this text as opaque and
      // never hand-edit it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch9PYnNlcnZhdGlvbnMvT2JzZXJ2YXRpb25zLnByb3RvGh9nb29nbGUvcHJv",
            "dG9idWYvdGltZXN0YW1wLnByb3RvGh5nb29nbGUvcHJvdG9idWYvd3JhcHBl",
            "cnMucHJvdG8ijgoKDk9ic2VydmF0aW9uRHRvEhUKDGRhdGFTb3VyY2VJZBjo",
            "ByABKAUSKAoPR2VvZ3JhcGhpYzJET2JzGAEgASgLMg0uR2VvZ3JhcGhpYzJE",
            "SAASIgoMRWxldmF0aW9uT2JzGAIgASgLMgouRWxldmF0aW9uSAASHgoKSGVh",
            "ZGluZ09icxgDIAEoCzIILkhlYWRpbmdIABIiCgxQaXRjaFJvbGxPYnMYBCAB",
            "KAsyCi5QaXRjaFJvbGxIABI0ChVWZWxvY2l0eUhvcml6b250YWxPYnMYBSAB",
            "KAsyEy5WZWxvY2l0eUhvcml6b250YWxIABIwChNWZWxvY2l0eVZlcnRpY2Fs",
            "T2JzGAYgASgLMhEuVmVsb2NpdHlWZXJ0aWNhbEgAEiIKDFN1cmdlU3dheU9i",
            "cxgIIAEoCzIKLlN1cmdlU3dheUgAEhoKCEhlYXZlT2JzGAkgASgLMgYuSGVh",
            "dmVIABIaCghGb3JjZU9icxgKIAEoCzIGLkZvcmNlSAASHAoJT25lUHBzT2Jz",
            "GAsgASgLMgcuT25lUHBzSAASIAoLRGlzdGFuY2VPYnMYDCABKAsyCS5EaXN0",
            "YW5jZUgAEhoKCEFuZ2xlT2JzGA0gASgLMgYuQW5nbGVIABIgCgtQcmVzc3Vy",
            "ZU9icxgOIAEoCzIJLlByZXNzdXJlSAASFgoGWWF3T2JzGA8gASgLMgQuWWF3",
            "SAASJgoOVGVtcGVyYXR1cmVPYnMYECABKAsyDC5UZW1wZXJhdHVyZUgAEiMK",
            "CkludGVnZXJPYnMYESABKAsyDS5JbnRlZ2VyVmFsdWVIABIhCglEb3VibGVP",
            "YnMYEiABKAsyDC5Eb3VibGVWYWx1ZUgAEhgKB1VzYmxPYnMYEyABKAsyBS5V",
            "c2JsSAASKAoPVG90YWxTdGF0aW9uT2JzGBQgASgLMg0uVG90YWxTdGF0aW9u",
            "SAASGgoIU3BlZWRPYnMYFSABKAsyBi5TcGVlZEgAEigKD0NvbmR1Y3Rpdml0",
            "eU9icxgWIAEoCzINLkNvbmR1Y3Rpdml0eUgAEjAKE1JlbGF0aXZlUG9zaXRp",
            "b25PYnMYFyABKAsyES5SZWxhdGl2ZVBvc2l0aW9uSAASHAoJVG9ycXVlT2Jz",
            "GBggASgLMgcuVG9ycXVlSAASIwoKQm9vbGVhbk9icxgZIAEoCzINLkJvb2xl",
            "YW5WYWx1ZUgAEiwKEUxpbmVhclZlbG9jaXR5T2JzGBogASgLMg8uTGluZWFy",
            "VmVsb2NpdHlIABI0ChVMaW5lYXJBY2NlbGVyYXRpb25PYnMYGyABKAsyEy5M",
            "aW5lYXJBY2NlbGVyYXRpb25IABIuChJBbmd1bGFyVmVsb2NpdHlPYnMYHCAB",
            "KAsyEC5Bbmd1bGFyVmVsb2NpdHlIABI2ChZBbmd1bGFyQWNjZWxlcmF0aW9u",
            "T2JzGB0gASgLMhQuQW5ndWxhckFjY2VsZXJhdGlvbkgAEiAKC0xldmVyQXJt",
            "T2JzGB4gASgLMgkuTGV2ZXJBcm1IABIeCgpEZW5zaXR5T2JzGB8gASgLMggu",
            "RGVuc2l0eUgAEiEKCVN0cmluZ09icxggIAEoCzIMLlN0cmluZ1ZhbHVlSAAS",
            "JQoLVGltZVNwYW5PYnMYISABKAsyDi5UaW1lU3BhblZhbHVlSAASKgoQRGlz",
            "dGFuY2VBbmdsZU9icxgiIAEoCzIOLkRpc3RhbmNlQW5nbGVIAEIGCgRkYXRh",
            "IiYKCkRhdGFTb3VyY2USCgoCaWQYASABKAkSDAoEbmFtZRgCIAEoCSK+AQoM",
            "R2VvZ3JhcGhpYzJEEi4KCnBvc2l4X3RpbWUYASABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wEhAKCGNyc19jb2RlGAIgASgFEhAKCGxhdGl0dWRl",
            "GAMgASgBEhEKCWxvbmdpdHVkZRgEIAEoARIYChBsYXRpdHVkZV9zdGRfZGV2",
            "GAUgASgBEhkKEWxvbmdpdHVkZV9zdGRfZGV2GAYgASgBEhIKCmNvdmFyaWFu",
            "Y2UYByABKAEi5QEKBFVzYmwSLgoKcG9zaXhfdGltZRgBIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXASJgoOcmVmZXJlbmNlRnJhbWUYAiABKA4y",
            "Di5Vc2JsUmVmZXJlbmNlEgkKAXgYAyABKAESCQoBeRgEIAEoARIJCgF6GAUg",
            "ASgBEhEKCXhfc3RkX2RldhgGIAEoARIRCgl5X3N0ZF9kZXYYByABKAESEQoJ",
            "el9zdGRfZGV2GAggASgBEhAKCGFjY3VyYWN5GAkgASgBEgwKBGNvZGUYCiAB",
            "KAkSCwoDdGFnGAsgASgJIlsKCUVsZXZhdGlvbhIuCgpwb3NpeF90aW1lGAEg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBINCgV2YWx1ZRgCIAEo",
            "ARIPCgdzdGRfZGV2GAMgASgBIlkKB0hlYWRpbmcSLgoKcG9zaXhfdGltZRgB",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFsdWUYAiAB",
            "KAESDwoHc3RkX2RldhgDIAEoASKFAQoJUGl0Y2hSb2xsEi4KCnBvc2l4X3Rp",
            "bWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEg0KBXBpdGNo",
            "GAIgASgBEgwKBHJvbGwYAyABKAESFQoNcGl0Y2hfc3RkX2RldhgEIAEoARIU",
            "Cgxyb2xsX3N0ZF9kZXYYBSABKAEiVwoFSGVhdmUSLgoKcG9zaXhfdGltZRgB",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFsdWUYAiAB",
            "KAESDwoHc3RkX2RldhgDIAEoASJYCglTdXJnZVN3YXkSLgoKcG9zaXhfdGlt",
            "ZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFc3VyZ2UY",
            "AiABKAESDAoEc3dheRgDIAEoASJVCgNZYXcSLgoKcG9zaXhfdGltZRgBIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFsdWUYAiABKAES",
            "DwoHc3RkX2RldhgDIAEoASKpAQoSVmVsb2NpdHlIb3Jpem9udGFsEi4KCnBv",
            "c2l4X3RpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEicK",
            "DnJlZmVyZW5jZUZyYW1lGAIgASgOMg8uUmVmZXJlbmNlRnJhbWUSCQoBeBgD",
            "IAEoARIJCgF5GAQgASgBEhEKCXhfc3RkX2RldhgFIAEoARIRCgl5X3N0ZF9k",
            "ZXYYBiABKAEiYgoQVmVsb2NpdHlWZXJ0aWNhbBIuCgpwb3NpeF90aW1lGAEg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBINCgV2YWx1ZRgCIAEo",
            "ARIPCgdzdGRfZGV2GAMgASgBIlcKBVNwZWVkEi4KCnBvc2l4X3RpbWUYASAB",
            "KAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEg0KBXZhbHVlGAIgASgB",
            "Eg8KB3N0ZF9kZXYYAyABKAEiWgoIRGlzdGFuY2USLgoKcG9zaXhfdGltZRgB",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFsdWUYAiAB",
            "KAESDwoHc3RkX2RldhgDIAEoASJXCgVBbmdsZRIuCgpwb3NpeF90aW1lGAEg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBINCgV2YWx1ZRgCIAEo",
            "ARIPCgdzdGRfZGV2GAMgASgBIlcKBUZvcmNlEi4KCnBvc2l4X3RpbWUYASAB",
            "KAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEg0KBXZhbHVlGAIgASgB",
            "Eg8KB3N0ZF9kZXYYAyABKAEiWAoGVG9ycXVlEi4KCnBvc2l4X3RpbWUYASAB",
            "KAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEg0KBXZhbHVlGAIgASgB",
            "Eg8KB3N0ZF9kZXYYAyABKAEiWgoIUHJlc3N1cmUSLgoKcG9zaXhfdGltZRgB",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFsdWUYAiAB",
            "KAESDwoHc3RkX2RldhgDIAEoASJNCgxDb25kdWN0aXZpdHkSLgoKcG9zaXhf",
            "dGltZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFs",
            "dWUYAiABKAEiXQoLVGVtcGVyYXR1cmUSLgoKcG9zaXhfdGltZRgBIAEoCzIa",
            "Lmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFsdWUYAiABKAESDwoH",
            "c3RkX2RldhgDIAEoASJZCgdEZW5zaXR5Ei4KCnBvc2l4X3RpbWUYASABKAsy",
            "Gi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEg0KBXZhbHVlGAIgASgBEg8K",
            "B3N0ZF9kZXYYAyABKAEikAIKDFRvdGFsU3RhdGlvbhIuCgpwb3NpeF90aW1l",
            "GAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIqCgRDb2RlGAIg",
            "ASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEhUKDXNsb3BlRGlz",
            "dGFuY2UYAyABKAESFQoNdmVydGljYWxBbmdsZRgEIAEoARIdChV2ZXJ0aWNh",
            "bEFuZ2xlQWNjdXJhY3kYBSABKAESFwoPaG9yaXpvbnRhbEFuZ2xlGAYgASgB",
            "Eh8KF2hvcml6b250YWxBbmdsZUFjY3VyYWN5GAcgASgBEh0KFXNsb3BlRGlz",
            "dGFuY2VBY2N1cmFjeRgIIAEoASKsAQoQUmVsYXRpdmVQb3NpdGlvbhIuCgpw",
            "b3NpeF90aW1lGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIJ",
            "CgF4GAIgASgBEgkKAXkYAyABKAESCQoBehgEIAEoARIRCglhY2N1cmFjeVgY",
            "BSABKAESEQoJYWNjdXJhY3lZGAYgASgBEhEKCWFjY3VyYWN5WhgHIAEoARIO",
            "CgZyYWRpdXMYCCABKAEilAEKCExldmVyQXJtEi4KCnBvc2l4X3RpbWUYASAB",
            "KAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEgkKAXgYAiABKAESCQoB",
            "eRgDIAEoARIJCgF6GAQgASgBEhEKCWFjY3VyYWN5WBgFIAEoARIRCglhY2N1",
            "cmFjeVkYBiABKAESEQoJYWNjdXJhY3laGAcgASgBImAKDURpc3RhbmNlQW5n",
            "bGUSLgoKcG9zaXhfdGltZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1l",
            "c3RhbXASEAoIZGlzdGFuY2UYAiABKAESDQoFYW5nbGUYBCABKAEiaAoGT25l",
            "UHBzEi4KCnBvc2l4X3RpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGlt",
            "ZXN0YW1wEi4KCnBwc1V0Y1RpbWUYAiABKAsyGi5nb29nbGUucHJvdG9idWYu",
            "VGltZXN0YW1wIk0KDEludGVnZXJWYWx1ZRIuCgpwb3NpeF90aW1lGAEgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBINCgV2YWx1ZRgCIAEoBSJM",
            "CgtEb3VibGVWYWx1ZRIuCgpwb3NpeF90aW1lGAEgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBINCgV2YWx1ZRgCIAEoASJNCgxCb29sZWFuVmFs",
            "dWUSLgoKcG9zaXhfdGltZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1l",
            "c3RhbXASDQoFdmFsdWUYAiABKAgiTAoLU3RyaW5nVmFsdWUSLgoKcG9zaXhf",
            "dGltZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFdmFs",
            "dWUYAiABKAkiTgoNVGltZVNwYW5WYWx1ZRIuCgpwb3NpeF90aW1lGAEgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBINCgV2YWx1ZRgCIAEoASLD",
            "AQoOTGluZWFyVmVsb2NpdHkSLgoKcG9zaXhfdGltZRgBIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXASJwoOcmVmZXJlbmNlRnJhbWUYAiABKA4y",
            "Dy5SZWZlcmVuY2VGcmFtZRIJCgF4GAMgASgBEgkKAXkYBCABKAESCQoBehgF",
            "IAEoARIRCgl4X3N0ZF9kZXYYBiABKAESEQoJeV9zdGRfZGV2GAcgASgBEhEK",
            "CXpfc3RkX2RldhgIIAEoASLHAQoSTGluZWFyQWNjZWxlcmF0aW9uEi4KCnBv",
            "c2l4X3RpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEicK",
            "DnJlZmVyZW5jZUZyYW1lGAIgASgOMg8uUmVmZXJlbmNlRnJhbWUSCQoBeBgD",
            "IAEoARIJCgF5GAQgASgBEgkKAXoYBSABKAESEQoJeF9zdGRfZGV2GAYgASgB",
            "EhEKCXlfc3RkX2RldhgHIAEoARIRCgl6X3N0ZF9kZXYYCCABKAEixAEKD0Fu",
            "Z3VsYXJWZWxvY2l0eRIuCgpwb3NpeF90aW1lGAEgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBInCg5yZWZlcmVuY2VGcmFtZRgCIAEoDjIPLlJl",
            "ZmVyZW5jZUZyYW1lEgkKAXgYAyABKAESCQoBeRgEIAEoARIJCgF6GAUgASgB",
            "EhEKCXhfc3RkX2RldhgGIAEoARIRCgl5X3N0ZF9kZXYYByABKAESEQoJel9z",
            "dGRfZGV2GAggASgBIsgBChNBbmd1bGFyQWNjZWxlcmF0aW9uEi4KCnBvc2l4",
            "X3RpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEicKDnJl",
            "ZmVyZW5jZUZyYW1lGAIgASgOMg8uUmVmZXJlbmNlRnJhbWUSCQoBeBgDIAEo",
            "ARIJCgF5GAQgASgBEgkKAXoYBSABKAESEQoJeF9zdGRfZGV2GAYgASgBEhEK",
            "CXlfc3RkX2RldhgHIAEoARIRCgl6X3N0ZF9kZXYYCCABKAEiLgoLVHJhbnNs",
            "YXRpb24SCQoBeBgBIAEoARIJCgF5GAIgASgBEgkKAXoYAyABKAEiOAoKUXVh",
            "dGVybmlvbhIJCgF3GAEgASgBEgkKAXgYAiABKAESCQoBeRgDIAEoARIJCgF6",
            "GAQgASgBIlYKElJpZ2lkQm9keVRyYW5zZm9ybRIhCgt0cmFuc2xhdGlvbhgB",
            "IAEoCzIMLlRyYW5zbGF0aW9uEh0KCHJvdGF0aW9uGAIgASgLMgsuUXVhdGVy",
            "bmlvbiKDAwoHSW1hZ2luZxI6ChZhY3F1aXNpdGlvbl9zdGFydF90aW1lGAEg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI4ChRhY3F1aXNpdGlv",
            "bl9lbmRfdGltZRgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAS",
            "MQoUcmlnaWRfYm9keV90cmFuc2Zvcm0YAyABKAsyEy5SaWdpZEJvZHlUcmFu",
            "c2Zvcm0SEwoLY2FydGVzaWFuX3gYBCADKAISEwoLY2FydGVzaWFuX3kYBSAD",
            "KAISEwoLY2FydGVzaWFuX3oYBiADKAISFwoPc3BoZXJpY2FsX3JhbmdlGAcg",
            "AygCEhkKEXNwaGVyaWNhbF9hemltdXRoGAggAygCEhsKE3NwaGVyaWNhbF9l",
            "bGV2YXRpb24YCSADKAISHwoXc3BoZXJpY2FsX2F6aW11dGhfc3RhcnQYCiAB",
            "KAESHgoWc3BoZXJpY2FsX2F6aW11dGhfc3RlcBgLIAEoASo1Cg5SZWZlcmVu",
            "Y2VGcmFtZRIJCgV3b3JsZBAAEggKBGJvZHkQARIOCgppbnN0cnVtZW50EAIq",
            "OQoNVXNibFJlZmVyZW5jZRIKCgZWZXNzZWwQABINCglHcmlkTm9ydGgQARIN",
            "CglUcnVlTm9ydGgQAkItqgIqRm91ckROYXYuTmF2Vmlld0NvcmUuUHJvdG9i",
            "dWYuT2JzZXJ2YXRpb25zYgZwcm90bzM="));
      // The dependency array supplies the already built Timestamp and wrapper descriptors, so
      // fields typed with those well-known messages can be resolved. The type-info tree is matched
      // to the bytes by position. It lists the two enums ReferenceFrame and UsblReference first,
      // then one entry per message giving its class, static Parser and property names in field
      // order. Reordering entries or names would bind the wrong properties or make building fail.
      // ObservationDto alone names a oneof, Data. The null slots mean no extensions, nested enums
      // or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] { typeof(ReferenceFrame), typeof(UsblReference), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(ObservationDto), ObservationDto.Parser, new[]{ "DataSourceId", "Geographic2DObs", "ElevationObs", "HeadingObs", "PitchRollObs", "VelocityHorizontalObs", "VelocityVerticalObs", "SurgeSwayObs", "HeaveObs", "ForceObs", "OnePpsObs", "DistanceObs", "AngleObs", "PressureObs", "YawObs", "TemperatureObs", "IntegerObs", "DoubleObs", "UsblObs", "TotalStationObs", "SpeedObs", "ConductivityObs", "RelativePositionObs", "TorqueObs", "BooleanObs", "LinearVelocityObs", "LinearAccelerationObs", "AngularVelocityObs", "AngularAccelerationObs", "LeverArmObs", "DensityObs", "StringObs", "TimeSpanObs", "DistanceAngleObs" }, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(DataSource), DataSource.Parser, new[]{ "Id", "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Geographic2D), Geographic2D.Parser, new[]{ "PosixTime", "CrsCode", "Latitude", "Longitude", "LatitudeStdDev", "LongitudeStdDev", "Covariance" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Usbl), Usbl.Parser, new[]{ "PosixTime", "ReferenceFrame", "X", "Y", "Z", "XStdDev", "YStdDev", "ZStdDev", "Accuracy", "Code", "Tag" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Elevation), Elevation.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Heading), Heading.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(PitchRoll), PitchRoll.Parser, new[]{ "PosixTime", "Pitch", "Roll", "PitchStdDev", "RollStdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Heave), Heave.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(SurgeSway), SurgeSway.Parser, new[]{ "PosixTime", "Surge", "Sway" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Yaw), Yaw.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(VelocityHorizontal), VelocityHorizontal.Parser, new[]{ "PosixTime", "ReferenceFrame", "X", "Y", "XStdDev", "YStdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(VelocityVertical), VelocityVertical.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Speed), Speed.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Distance), Distance.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Angle), Angle.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Force), Force.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Torque), Torque.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Pressure), Pressure.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Conductivity), Conductivity.Parser, new[]{ "PosixTime", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Temperature), Temperature.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Density), Density.Parser, new[]{ "PosixTime", "Value", "StdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(TotalStation), TotalStation.Parser, new[]{ "PosixTime", "Code", "SlopeDistance", "VerticalAngle", "VerticalAngleAccuracy", "HorizontalAngle", "HorizontalAngleAccuracy", "SlopeDistanceAccuracy" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RelativePosition), RelativePosition.Parser, new[]{ "PosixTime", "X", "Y", "Z", "AccuracyX", "AccuracyY", "AccuracyZ", "Radius" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(LeverArm), LeverArm.Parser, new[]{ "PosixTime", "X", "Y", "Z", "AccuracyX", "AccuracyY", "AccuracyZ" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(DistanceAngle), DistanceAngle.Parser, new[]{ "PosixTime", "Distance", "Angle" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(OnePps), OnePps.Parser, new[]{ "PosixTime", "PpsUtcTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(IntegerValue), IntegerValue.Parser, new[]{ "PosixTime", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(DoubleValue), DoubleValue.Parser, new[]{ "PosixTime", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(BooleanValue), BooleanValue.Parser, new[]{ "PosixTime", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(StringValue), StringValue.Parser, new[]{ "PosixTime", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(TimeSpanValue), TimeSpanValue.Parser, new[]{ "PosixTime", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(LinearVelocity), LinearVelocity.Parser, new[]{ "PosixTime", "ReferenceFrame", "X", "Y", "Z", "XStdDev", "YStdDev", "ZStdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(LinearAcceleration), LinearAcceleration.Parser, new[]{ "PosixTime", "ReferenceFrame", "X", "Y", "Z", "XStdDev", "YStdDev", "ZStdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(AngularVelocity), AngularVelocity.Parser, new[]{ "PosixTime", "ReferenceFrame", "X", "Y", "Z", "XStdDev", "YStdDev", "ZStdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(AngularAcceleration), AngularAcceleration.Parser, new[]{ "PosixTime", "ReferenceFrame", "X", "Y", "Z", "XStdDev", "YStdDev", "ZStdDev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Translation), Translation.Parser, new[]{ "X", "Y", "Z" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Quaternion), Quaternion.Parser, new[]{ "W", "X", "Y", "Z" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(RigidBodyTransform), RigidBodyTransform.Parser, new[]{ "Translation", "Rotation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(Imaging), Imaging.Parser, new[]{ "AcquisitionStartTime", "AcquisitionEndTime", "RigidBodyTransform", "CartesianX", "CartesianY", "CartesianZ", "SphericalRange", "SphericalAzimuth", "SphericalElevation", "SphericalAzimuthStart", "SphericalAzimuthStep" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
