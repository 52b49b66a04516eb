/*
 * Holds two small text tables, one with four columns and one with five. Each table has its own
 * header names and rows, and each can be written out as CSV through IExportCsv. ExportCsv writes a
 * header line and then one line per row, joining the values with commas exactly as they are,
 * without quoting or escaping.
 */
using System.Collections.Generic;
using System.IO;

namespace ElleVo.DataArchive.ViewModels
{
    internal class FourValues
    {
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        public string Value4 { get; set; }
    }

    internal class FiveValues
    {
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        public string Value4 { get; set; }
        public string Value5 { get; set; }
    }

    class FourValueTableViewModel : IExportCsv
    {
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string Header3 { get; set; }
        public string Header4 { get; set; }
        public IList<FourValues> Values { get; set; }

        public void ExportCsv(StreamWriter writer)
        {
            writer.WriteLine($"{Header1},{Header2},{Header3},{Header4}");
            // When there are no rows, only the header line is written.
            if (Values != null)
            {
                foreach (var value in Values)
                {
                    // Values are written as they are, and a null value becomes an empty field: a
                    // row whose Value2 is null prints as 'a,,c,d'. A value that contains a comma
                    // adds an extra field to its line.
                    writer.WriteLine($"{value.Value1},{value.Value2},{value.Value3},{value.Value4}");
                }
            }
        }
    }

    class FiveValueTableViewModel : IExportCsv
    {
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string Header3 { get; set; }
        public string Header4 { get; set; }
        public string Header5 { get; set; }
        public IList<FiveValues> Values { get; set; }

        public void ExportCsv(StreamWriter writer)
        {
            // Same layout as the four-column table, plus a fifth field. A header left null gives
            // an empty column name.
            writer.WriteLine($"{Header1},{Header2},{Header3},{Header4},{Header5}");
            if (Values != null)
            {
                foreach (var value in Values)
                {
                    // As in the four-column table, null values become empty fields and embedded
                    // commas are not escaped.
                    writer.WriteLine($"{value.Value1},{value.Value2},{value.Value3},{value.Value4},{value.Value5}");
                }
            }
        }
    }
}
