// Stand-in for Infragistics: a (possibly attached) property of a model data type, with its value kept on each data object.
using System;

namespace Infragistics.Models.Data;

public class DataProperty : DataMember
{
    private DataProperty(DataType declaringType, string name, Type propertyType, object defaultValue, DataPropertyFlags flags)
        : base(declaringType, name)
    {
        PropertyType = propertyType;
        DefaultValue = defaultValue;
        Flags = flags;
    }

    public Type PropertyType { get; }

    public object DefaultValue { get; }

    public DataPropertyFlags Flags { get; }

    public static DataProperty Create(DataType declaringType, string name, Type propertyType, object defaultValue, DataPropertyFlags flags)
    {
        return new DataProperty(declaringType, name, propertyType, defaultValue, flags);
    }

    /// <summary>Gets the value set on the object, or the default value when none was set.</summary>
    public object GetValue(DataObject obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        object value;
        return obj.TryGetValue(this, out value) ? value : DefaultValue;
    }

    public void SetValue(DataObject obj, object value)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        obj.SetValueCore(this, value);
    }
}
