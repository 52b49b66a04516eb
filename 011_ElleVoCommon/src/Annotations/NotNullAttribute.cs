using System;

namespace ElleVo.Common.Annotations
{
  /// <summary>
  /// Marks a value that must never be null. Documentation for readers and code analysis only; it
  /// changes nothing at run time.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
  public sealed class NotNullAttribute : Attribute
  {
  }
}
