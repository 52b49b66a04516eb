/*
 * Holds query results as rows of string cells with formatters and attribute headers. It exports
 * given lines to CSV, blocking or async, and merges in another result's formatters. It also
 * reports the timestamp kind and format and the output type.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.Query.Models
{
  public interface IDataQueryResults
  {
    List<List<string>> QueryResult { get; }
    List<Formatter> Formatters { get; set; }
    List<string> AttributeHeaders { get; }
    void ExportCsv(List<string> data, string fileName);
    Task ExportCsvAsync(List<string> data, string fileName);
    void AddToFormatters(IDataQueryResults other);
    DateTimeKind TimestampKind { get; }
    string TimestampFormat { get; }
    OutputType OutputType { get; }
  }
}
