using System;
using ElleVo.Common.Events;

namespace ElleVo.Common;

/// <summary>
/// A field whose typed value is parsed from text by StringToValue; GetString returns the text as
/// it was given.
/// </summary>
public interface IStringField<T> : IField
{
    T Value { get; set; }

    Func<string, T> StringToValue { get; set; }

    string GetString();

    T GetValue();

    void SetValue(T value);

    event EventHandler<EventArgs<T>> ValueChanged;

    void NotifyValueChanged(T newValue);
}
