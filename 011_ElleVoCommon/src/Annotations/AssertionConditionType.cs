namespace ElleVo.Common.Annotations
{
  /// <summary>
  /// Specifies the condition type for a method used in an assertion, e.g. <c>AssertionMethodAttribute</c>.
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>
    /// Marked parameter should be evaluated to true.
    /// </summary>
    IS_TRUE = 0,

    /// <summary>
    /// Marked parameter should be evaluated to false.
    /// </summary>
    IS_FALSE = 1,

    /// <summary>
    /// Marked parameter should be evaluated to null value.
    /// </summary>
    IS_NULL = 2,

    /// <summary>
    /// Marked parameter should be evaluated to not null value.
    /// </summary>
    IS_NOT_NULL = 3,
  }
}
