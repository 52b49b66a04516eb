using ElleVo.Common.Interfaces;

namespace ElleVo.Common;

/// <summary>
/// A named field of a known FieldType whose last parsed value is Value (null, or the typed
/// value boxed, e.g. a Length or an Angle).
/// </summary>
public interface IUniqueField : IUniqueName
{
    FieldType FieldType { get; }

    object Value { get; }
}
