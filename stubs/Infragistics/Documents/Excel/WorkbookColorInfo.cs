// Stand-in for Infragistics: a colour in a workbook.
namespace Infragistics.Documents.Excel;

public class WorkbookColorInfo
{
    public WorkbookColorInfo(System.Drawing.Color color)
    {
        Color = color;
    }

    /// <summary>The colour; null for an automatic or theme colour.</summary>
    public System.Drawing.Color? Color { get; }
}
