/*
 * Marker 6 transponder built on Compatt6; it reports "Marker 6" as both its display and
 * serialization name.
 */
using System;
using ElleVo.Acoustics.Interfaces;

namespace ElleVo.Acoustics.Models
{
  /// <summary>
  /// Marker 6 transponder
  /// </summary>
  public class Marker6 : Compatt6
  {
    public const string Marker6TypeName = "Marker 6";

    /// <summary>
    /// Each parameterless construction gets a fresh Guid as its id.
    /// </summary>
    public Marker6() : this(Guid.NewGuid())
    {
    }

    public Marker6(Guid id) : base(id)
    {
    }

    public override string DisplayTypeName => Marker6TypeName;
    public override RangerTransponderType RangerTransponderType => RangerTransponderType.Marker6;

    protected override string GetSerializationTypeName()
    {
      return Marker6TypeName;
    }
  }
}
