#pragma warning disable 1591, 0612, 3021, 8981, CS0234, CS8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace ElleVo.Adcp.ProtoBuf {
  /// <summary>Holder for reflection information generated from product.proto</summary>
  static partial class ProductReflection {
    #region Descriptor
    /// <summary>
    /// Built once in the static constructor and then only read, so every caller shares the same
    /// descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor rawDescriptor;

    static ProductReflection() {
      // The base64 string is the serialized file descriptor; it must match the enum below exactly,
      // since reflection and JSON names are taken from it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg1wcm9kdWN0LnByb3RvEhZGb3VyRE5hdi5BZGNwLlByb3RvQnVmKtABChZW",
            "ZWxvY2l0eVF1YWxpdHlGbGFnEgsKB1VOS05PV04QABIRCglHT09EX1ZBTFVF",
            "EAESEgoOUFJPQkFCTFlfR09PRBACEhEKDVBST0JBQkxZX0JBRBADEg0KCUJB",
            "RF9WQUxVRRAEEhIKDk1PRElGSUVEX1ZBTFVFEAUSDAoITk9UX1VTRUQxEAYS",
            "DAoITk9UX1VTRUQyEAcSDAoITk9UX1VTRUQzEAgSEwoPTUlTU0lOR19WQUxV",
            "RRAJQiOqAiBGb3VyRE5hdi5BZGNwLlByb3RvQnVmLlByb3RvYnVmYgZwcm90",
            "bzM="));
      // The enum is the only generated type here, so there are no message types, extensions or
      // dependencies to register.
      rawDescriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ElleVo.Adcp.ProtoBuf.VelocityQualityFlag), }, null, null));
    }
    #endregion

  }
  #region Enums
  /// <summary>
  /// Enumeration for velocity quality flags.
  /// Reference: Teledyne RDI PD6 Manual.
  /// </summary>
  public enum VelocityQualityFlag {
    /// <summary>
    /// Zero is the proto3 default, so a flag that was never set on the wire reads back as Unknown.
    /// </summary>
    [pbr::OriginalName("unknown")] Unknown = 0,
    /// <summary>
    ///More than half of the beams good, correlation is good, vertical velocity within 1-sigma of default standard deviation.
    /// </summary>
    [pbr::OriginalName("good_value")] GoodValue = 1,
    /// <summary>
    ///More than half of the beams good, correlation is good, vertical velocity within 2-sigma of default standard deviation.
    /// </summary>
    [pbr::OriginalName("probably_good")] ProbablyGood = 2,
    /// <summary>
    ///Less than 3/4 of the beams good, correlation is fair, vertical velocity not within default 1-sigma but maximum value still within system range.
    /// </summary>
    [pbr::OriginalName("probably_bad")] ProbablyBad = 3,
    /// <summary>
    ///Number of good beams less than 3, correlation less than minimum threshold, vertical velocity beyond maximum system.
    /// </summary>
    [pbr::OriginalName("bad_value")] BadValue = 4,
    /// <summary>
    /// Numeric values are what travel on the wire; renumbering an entry would change how stored or
    /// received data is read.
    /// </summary>
    [pbr::OriginalName("modified_value")] ModifiedValue = 5,
    /// <summary>
    /// These placeholders keep values 6 to 8 occupied so that MissingValue stays at 9.
    /// </summary>
    [pbr::OriginalName("not_used1")] NotUsed1 = 6,
    [pbr::OriginalName("not_used2")] NotUsed2 = 7,
    [pbr::OriginalName("not_used3")] NotUsed3 = 8,
    /// <summary>
    ///Velocity data are not used.
    /// </summary>
    [pbr::OriginalName("missing_value")] MissingValue = 9,
  }
  #endregion
}

#endregion Designer generated code
