using System;

namespace ElleVo.Common.Annotations
{
  // ReSharper disable once InconsistentNaming
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Default value, same as <see cref="Itself"/>.
    /// </summary>
    Default = Itself,

    /// <summary>
    /// Uses the marked element.
    /// </summary>
    Itself = 1,

    /// <summary>
    /// Uses the members of the marked element.
    /// </summary>
    Members = 2,

    /// <summary>
    /// Uses the marked element and its members.
    /// </summary>
    WithMembers = Members | Itself,
  }
}
