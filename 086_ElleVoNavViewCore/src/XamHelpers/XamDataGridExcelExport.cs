/*
 * Exports a XamDataGrid's contents to an Excel 2007 workbook with the Infragistics exporter. A
 * null or empty file name makes the method return without doing anything.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.ExcelExporter;
using System;
using Infragistics.Documents.Excel;

namespace ElleVo.NavViewCore.XamHelpers
{
    public static class XamDataGridExcelExport
    {
        public static void Export(string fileName, XamDataGrid grid, bool excludeGroupBySettings = true)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            var xdgExporter = new DataPresenterExcelExporter();

            // Group-by settings are left out of the workbook unless the caller passes false.
            xdgExporter.Export(grid, fileName, WorkbookFormat.Excel2007, new ExportOptions()
            {
                ExcludeGroupBySettings = excludeGroupBySettings,
            });
        }
    }
}
