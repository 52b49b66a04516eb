using System;

namespace ElleVo.Common.Annotations
{
  /// <summary>
  /// Default is declared before the members it combines; C# resolves these references regardless of
  /// order, so Default is 7 (1 | 2 | 4) and excludes InstantiatedNoFixedConstructorSignature.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Default value, combines <see cref="Access"/>, <see cref="Assign"/> and
    /// <see cref="InstantiatedWithFixedConstructorSignature"/>.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>
    /// Consider type/method/field as used when it is accessed, i.e. when its value is read from or written to.
    /// </summary>
    Access = 1,

    /// <summary>
    /// Force marking item as used on write operation to element.
    /// </summary>
    Assign = 2,

    /// <summary>
    /// Consider the class instantiated when used with operator new.
    /// Enumerates over the implicitly called constructor signatures.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,

    /// <summary>
    /// Consider the class instantiated when used with operator new, even if the used constructor signature is not matched within the enumeration
    /// or the default constructor is used.
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8
  }
}
