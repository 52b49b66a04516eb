// Stand-in for Infragistics: a rectangle shape, with text.
namespace Infragistics.Documents.Excel.PredefinedShapes;

public class RectangleShape : WorksheetShape
{
    public FormattedText Text { get; set; }
}
