// Stand-in for Infragistics WPF (DataPresenter Excel exporter): the options of an export.
namespace Infragistics.Windows.DataPresenter.ExcelExporter;

public class ExportOptions
{
    /// <summary>Whether the grid's group-by settings stay out of the export (the stand-in grid groups nothing).</summary>
    public bool ExcludeGroupBySettings { get; set; }
}
