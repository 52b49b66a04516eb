// Stand-in for Infragistics: font weight, style and decoration of report text.
namespace Infragistics.Reports;

public enum FontWeight
{
    Normal,
    Bold,
}

public enum FontStyle
{
    Normal,
    Italic,
}

public enum TextDecoration
{
    None,
    Underline,
}
