using System;

namespace ElleVo.Common.Helpers;

/// <summary>
/// A GUID together with its short text (the 22 characters of <see cref="GuidEncoder"/>), for ids
/// on a line or in a key.
/// </summary>
public readonly struct ShortGuid
{
    public ShortGuid(Guid guid)
    {
        Guid = guid;
        Value = GuidEncoder.Encode(guid);
    }

    /// <summary>
    /// From a short text as Value gives it (a GUID in its usual text form is read as well).
    /// Throws a FormatException for anything else.
    /// </summary>
    public ShortGuid(string value)
    {
        Guid = GuidEncoder.Decode(value);
        Value = GuidEncoder.Encode(Guid);
    }

    public Guid Guid { get; }

    public string Value { get; }

    public override string ToString() => Value;
}
