// Stand-in for Infragistics WPF (DataPresenter Excel exporter): writes a data presenter's records to a workbook.
using System;
using System.ComponentModel;
using System.Linq;
using Infragistics.Documents.Excel;

namespace Infragistics.Windows.DataPresenter.ExcelExporter;

/// <summary>
/// Exports the records of a data presenter to a worksheet: a header row with the field names (the public
/// properties of the records), then one row per record.
/// </summary>
public class DataPresenterExcelExporter
{
    public Workbook Export(DataPresenterBase dataPresenter, string fileName, WorkbookFormat workbookFormat, ExportOptions options)
    {
        if (dataPresenter == null)
        {
            throw new ArgumentNullException(nameof(dataPresenter));
        }

        var workbook = new Workbook(workbookFormat);
        var worksheet = workbook.Worksheets.Add("Sheet1");

        var records = (dataPresenter.DataSource ?? Array.Empty<object>()).Cast<object>().Where(r => r != null).ToList();
        if (records.Count > 0)
        {
            var fields = TypeDescriptor.GetProperties(records[0]).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList();

            for (var column = 0; column < fields.Count; column++)
            {
                worksheet.Rows[0].Cells[column].Value = fields[column].DisplayName;
            }

            for (var row = 0; row < records.Count; row++)
            {
                for (var column = 0; column < fields.Count; column++)
                {
                    worksheet.Rows[row + 1].Cells[column].Value = fields[column].GetValue(records[row]);
                }
            }
        }

        workbook.Save(fileName);
        return workbook;
    }
}
