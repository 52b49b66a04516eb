// Stand-in for Infragistics: the enumerations of the Excel object model.
namespace Infragistics.Documents.Excel;

/// <summary>
/// Holds only these two formats, unlike Infragistics, whose WorkbookFormat also has template and
/// macro-enabled formats.
/// </summary>
public enum WorkbookFormat
{
    Excel97To2003,
    Excel2007,
}

public enum ExcelDefaultableBoolean
{
    Default,
    True,
    False,
}

public enum FontUnderlineStyle
{
    Default,
    None,
    Single,
    Double,
    SingleAccounting,
    DoubleAccounting,
}

public enum CellBorderLineStyle
{
    Default,
    None,
    Thin,
    Medium,
    Dashed,
    Dotted,
    Thick,
    Double,
    Hair,
    MediumDashed,
    DashDot,
    MediumDashDot,
    DashDotDot,
    MediumDashDotDot,
    SlantedDashDot,
}

public enum HorizontalCellAlignment
{
    Default,
    General,
    Left,
    Center,
    Right,
    Fill,
    Justify,
    CenterAcrossSelection,
    Distributed,
}

public enum VerticalCellAlignment
{
    Default,
    Top,
    Center,
    Bottom,
    Justify,
    Distributed,
}

/// <summary>Horizontal alignment of a paragraph of shape text.</summary>
public enum HorizontalTextAlignment
{
    Left,
    Center,
    Right,
}

/// <summary>Vertical alignment of shape text.</summary>
public enum VerticalTextAlignment
{
    Top,
    Center,
    Bottom,
}

public enum ShapePositioningMode
{
    MoveAndSizeWithCells,
    MoveWithCells,
    DontMoveOrSizeWithCells,
}
