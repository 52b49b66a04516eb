using System;
using ElleVo.Common.Events;

namespace ElleVo.Common;

/// <summary>
/// A field whose typed value is decoded from bytes by DataToValue.
/// </summary>
public interface IDataField<T> : IField
{
    T Value { get; set; }

    bool IsBigEndian { get; set; }

    Func<byte[], T> DataToValue { get; set; }

    byte[] GetData();

    T GetValue();

    void SetValue(T value);

    event EventHandler<EventArgs<T>> ValueChanged;

    void NotifyValueChanged(T newValue);
}
