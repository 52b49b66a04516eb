// Stand-in for Infragistics: describes a model data type: its name, kind, CLR types, factory and metadata.
using System;

namespace Infragistics.Models.Data;

public class DataType
{
    public DataType(string namespaceName, string name, DataTypeKind kind, Type clrType, Type baseClrType, DataType itemType, Func<DataType, object> factory, Action<DataType, DataCollection<DataMember>> loadMembers, object metadata)
    {
        Namespace = namespaceName;
        Name = name;
        Kind = kind;
        ClrType = clrType;
        BaseClrType = baseClrType;
        ItemType = itemType;
        Factory = factory;
        Metadata = metadata;
    }

    public string Namespace { get; }

    public string Name { get; }

    public DataTypeKind Kind { get; }

    public Type ClrType { get; }

    public Type BaseClrType { get; }

    public DataType ItemType { get; }

    public Func<DataType, object> Factory { get; }

    public object Metadata { get; }
}
