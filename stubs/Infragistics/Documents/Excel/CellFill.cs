// Stand-in for Infragistics: the fill of a cell.
namespace Infragistics.Documents.Excel;

public abstract class CellFill
{
    public static CellFill CreateSolidFill(System.Drawing.Color color) => new CellFillPattern(new WorkbookColorInfo(color));

    public static CellFill CreateSolidFill(WorkbookColorInfo colorInfo) => new CellFillPattern(colorInfo);
}

/// <summary>A pattern fill; a solid fill shows its background colour.</summary>
public class CellFillPattern : CellFill
{
    public CellFillPattern(WorkbookColorInfo backgroundColorInfo)
    {
        BackgroundColorInfo = backgroundColorInfo;
    }

    public WorkbookColorInfo BackgroundColorInfo { get; }
}
