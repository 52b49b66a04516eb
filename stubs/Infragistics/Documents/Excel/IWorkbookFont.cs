// Stand-in for Infragistics: the font of a cell format.
namespace Infragistics.Documents.Excel;

public interface IWorkbookFont
{
    string Name { get; set; }

    /// <summary>The font height, in twips (1/20 point).</summary>
    int Height { get; set; }

    ExcelDefaultableBoolean Bold { get; set; }

    ExcelDefaultableBoolean Italic { get; set; }

    FontUnderlineStyle UnderlineStyle { get; set; }

    WorkbookColorInfo ColorInfo { get; set; }
}

internal sealed class WorkbookFont : IWorkbookFont
{
    public string Name { get; set; }

    public int Height { get; set; } = -1;

    public ExcelDefaultableBoolean Bold { get; set; }

    public ExcelDefaultableBoolean Italic { get; set; }

    public FontUnderlineStyle UnderlineStyle { get; set; }

    public WorkbookColorInfo ColorInfo { get; set; }
}
