// Stand-in for Infragistics: a colour of a report item, kept as the text of the report definition ("White", "#FF000000").
namespace Infragistics.Reports;

public class Color
{
    public Color()
        : this("Transparent")
    {
    }

    public Color(string value)
    {
        Value = value;
    }

    /// <summary>The colour as text; <see cref="Utilities.ParseColor"/> reads it.</summary>
    public string Value { get; set; }

    public override string ToString() => Value;
}
