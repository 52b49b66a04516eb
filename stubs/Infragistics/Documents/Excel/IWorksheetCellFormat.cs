// Stand-in for Infragistics: the format of a worksheet cell.
namespace Infragistics.Documents.Excel;

/// <summary>
/// Infragistics's interface also has number format, indent, rotation, shrink-to-fit and protection
/// settings; this stub has none of them, so they can be neither set nor written.
/// </summary>
public interface IWorksheetCellFormat
{
    HorizontalCellAlignment Alignment { get; set; }

    VerticalCellAlignment VerticalAlignment { get; set; }

    ExcelDefaultableBoolean WrapText { get; set; }

    CellFill Fill { get; set; }

    IWorkbookFont Font { get; }

    CellBorderLineStyle LeftBorderStyle { get; set; }

    CellBorderLineStyle TopBorderStyle { get; set; }

    CellBorderLineStyle RightBorderStyle { get; set; }

    CellBorderLineStyle BottomBorderStyle { get; set; }

    WorkbookColorInfo LeftBorderColorInfo { get; set; }

    WorkbookColorInfo TopBorderColorInfo { get; set; }

    WorkbookColorInfo RightBorderColorInfo { get; set; }

    WorkbookColorInfo BottomBorderColorInfo { get; set; }
}

internal sealed class WorksheetCellFormat : IWorksheetCellFormat
{
    private readonly WorkbookFont _font = new WorkbookFont();

    public HorizontalCellAlignment Alignment { get; set; }

    public VerticalCellAlignment VerticalAlignment { get; set; }

    public ExcelDefaultableBoolean WrapText { get; set; }

    public CellFill Fill { get; set; }

    public IWorkbookFont Font => _font;

    public CellBorderLineStyle LeftBorderStyle { get; set; }

    public CellBorderLineStyle TopBorderStyle { get; set; }

    public CellBorderLineStyle RightBorderStyle { get; set; }

    public CellBorderLineStyle BottomBorderStyle { get; set; }

    public WorkbookColorInfo LeftBorderColorInfo { get; set; }

    public WorkbookColorInfo TopBorderColorInfo { get; set; }

    public WorkbookColorInfo RightBorderColorInfo { get; set; }

    public WorkbookColorInfo BottomBorderColorInfo { get; set; }
}
