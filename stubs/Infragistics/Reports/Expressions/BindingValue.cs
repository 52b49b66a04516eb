// Stand-in for Infragistics: the value of a report item property bound to data, with the name of its type.
namespace Infragistics.Reports.Expressions;

public class BindingValue
{
    /// <summary>The name of the bound property, e.g. "Text".</summary>
    public string Name { get; set; }

    /// <summary>The bound value (serialized as the report keeps it).</summary>
    public object Value { get; set; }

    /// <summary>The assembly-qualified or full name of the value's type, e.g. "System.Double".</summary>
    public string Type { get; set; }
}
