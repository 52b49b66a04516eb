// Stand-in for Infragistics: a member (property) of a model data type.
namespace Infragistics.Models.Data;

public abstract class DataMember
{
    protected DataMember(DataType declaringType, string name)
    {
        DeclaringType = declaringType;
        Name = name;
    }

    public DataType DeclaringType { get; }

    public string Name { get; }
}
