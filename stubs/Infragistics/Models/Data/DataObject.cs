// Stand-in for Infragistics: the base of model objects that carry extension (attached) property values.
using System.Collections.Generic;

namespace Infragistics.Models.Data;

public abstract class DataObject
{
    private Dictionary<DataProperty, object> _values;

    /// <summary>Returns the <see cref="DataType"/> that describes this object; null when it has none.</summary>
    public virtual DataType GetDataType()
    {
        return null;
    }

    internal bool TryGetValue(DataProperty property, out object value)
    {
        value = null;
        return _values != null && _values.TryGetValue(property, out value);
    }

    internal void SetValueCore(DataProperty property, object value)
    {
        if (_values == null)
        {
            _values = new Dictionary<DataProperty, object>();
        }

        _values[property] = value;
    }
}
