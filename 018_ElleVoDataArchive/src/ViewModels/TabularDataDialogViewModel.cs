/*
 * Simple rows of one to three string values, with table models that write them as CSV. Each
 * ExportCsv writes a header line and then one line per row, joining the fields with commas. Values
 * are written as they are.
 */
using Caliburn.Micro;
using System.IO;
using ElleVo.Common;
using ElleVo.Common.Commands;
using System.Collections.Generic;

namespace ElleVo.DataArchive.ViewModels
{
    internal class OneValue
    {
        public string Value1 { get; set; }
    }

    internal class TwoValues
    {
        public string Value1 { get; set; }
        public string Value2 { get; set; }
    }

    internal class ThreeValues
    {
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
    }

    class OneValueTableViewModel : IExportCsv
    {
        public string Header1 { get; set; }
        public IList<OneValue> Values { get; set; }

        /// <summary>
        /// With a null Values list only the header is written. For example, header "Name" and rows
        /// "A" and "B" give the lines "Name", "A", "B".
        /// </summary>
        public void ExportCsv(StreamWriter writer)
        {
            writer.WriteLine($"{Header1}");
            if (Values != null)
            {
                foreach (var value in Values)
                {
                    writer.WriteLine($"{value.Value1}");
                }
            }
        }
    }

    class TwoValueTableViewModel : IExportCsv
    {
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public IList<TwoValues> Values { get; set; }
        public void ExportCsv(StreamWriter writer)
        {
            // Headers "Name" and "Type" with the row ("A", "B") give "Name,Type" then "A,B".
            writer.WriteLine($"{Header1},{Header2}");
            if (Values != null)
            {
                foreach (var value in Values)
                {
                    writer.WriteLine($"{value.Value1},{value.Value2}");
                }
            }
        }
    }

    class ThreeValueTableViewModel : IExportCsv
    {
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string Header3 { get; set; }
        public IList<ThreeValues> Values { get; set; }
        public void ExportCsv(StreamWriter writer)
        {
            writer.WriteLine($"{Header1},{Header2},{Header3}");
            if (Values != null)
            {
                foreach (var value in Values)
                {
                    writer.WriteLine($"{value.Value1},{value.Value2},{value.Value3}");
                }
            }
        }
    }


    /// <summary>
    /// Wraps a query result of any type in an untyped object.
    /// </summary>
    public class DefaultQueryResults
    {
        public object QueryResults { get; set; }
    }
}
