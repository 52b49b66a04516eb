// Stand-in for Infragistics: the type names of the basic value types in report expressions.
namespace Infragistics.Reports.Expressions;

public sealed class BasicTypes
{
    public static readonly BasicTypes Instance = new BasicTypes();

    private BasicTypes()
    {
    }

    public string SingleTypeName => typeof(float).FullName;

    public string DecimalTypeName => typeof(decimal).FullName;
}
