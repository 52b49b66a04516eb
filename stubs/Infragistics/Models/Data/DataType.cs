// Stand-in for Infragistics: describes a model data type: its name, CLR type, factory and members.
using System;

namespace Infragistics.Models.Data;

public class DataType
{
    private readonly Action<DataType, DataCollection<DataMember>> _loadMembers;
    private DataCollection<DataMember> _members;

    public DataType(string namespaceName, string name, DataTypeKind kind, Type clrType, Type baseClrType, DataType itemType, Func<DataType, object> factory, Action<DataType, DataCollection<DataMember>> loadMembers, object metadata)
    {
        Namespace = namespaceName;
        Name = name;
        Kind = kind;
        ClrType = clrType;
        BaseClrType = baseClrType;
        ItemType = itemType;
        Factory = factory;
        _loadMembers = loadMembers;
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

    /// <summary>The type's members, loaded on first use.</summary>
    public DataCollection<DataMember> Members
    {
        get
        {
            if (_members == null)
            {
                var members = new DataCollection<DataMember>();
                _loadMembers?.Invoke(this, members);
                _members = members;
            }

            return _members;
        }
    }

    public object CreateInstance() => Factory?.Invoke(this);
}
