// Stand-in for Infragistics: the spreadsheet control that shows and edits a workbook; here it only holds the workbook.
using System.Windows;
using System.Windows.Controls;
using Infragistics.Documents.Excel;

namespace Infragistics.Controls.Grids;

public class XamSpreadsheet : Control
{
    public static readonly DependencyProperty WorkbookProperty = DependencyProperty.Register(
        nameof(Workbook), typeof(Workbook), typeof(XamSpreadsheet), new PropertyMetadata(null));

    /// <summary>The workbook shown in the control.</summary>
    public Workbook Workbook
    {
        get => (Workbook)GetValue(WorkbookProperty);
        set => SetValue(WorkbookProperty, value);
    }
}
