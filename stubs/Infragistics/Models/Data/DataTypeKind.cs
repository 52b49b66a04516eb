// Stand-in for Infragistics: kinds of model data types.
namespace Infragistics.Models.Data;

public enum DataTypeKind
{
    Value,
    DataObjectValue,
}
