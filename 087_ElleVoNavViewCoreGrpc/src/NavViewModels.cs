#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.NavViewCore.Grpc {

  #region Messages
  /// <summary>
  /// Specifies the reference frame of returned data
  /// </summary>
  public enum ReferenceFrame {
    /// <summary>
    /// World is 0, so a message that never sets this field reads as World, since proto3 leaves zero
    /// values off the wire.
    /// </summary>
    [pbr::OriginalName("world")] World = 0,
    [pbr::OriginalName("body")] Body = 1,
    [pbr::OriginalName("instrument")] Instrument = 2,
  }

  /// <summary>
  /// Vessel is 0, so an unset field means vessel-relative readings; the numbers are what is sent on
  /// the wire.
  /// </summary>
  public enum UsblReferenceFrame {
    /// <summary>
    /// The usbl frame of reference is the current vessel
    /// </summary>
    [pbr::OriginalName("vessel")] Vessel = 0,
    /// <summary>
    /// The usbl frame of reference aligns with the grid
    /// </summary>
    [pbr::OriginalName("grid_north")] GridNorth = 1,
    /// <summary>
    /// The usbl frame of reference is aligned with true north and 0 at true north
    /// </summary>
    [pbr::OriginalName("true_north")] TrueNorth = 2,
  }

  #endregion

}

#endregion Designer generated code
