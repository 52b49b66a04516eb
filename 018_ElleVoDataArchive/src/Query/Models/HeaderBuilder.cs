using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// The column headers of a query's result rows, keyed by column index, in the order the query
    /// writes the columns: the time, the session name when shown, the fix attributes, then each
    /// formatter's output columns.
    /// </summary>
    internal class HeaderBuilder
    {
        public HeaderBuilder(IDataQueryResults results, bool sessionName)
        {
            var headers = new List<string>
            {
                results.TimestampKind == DateTimeKind.Local ? "Time (Local)" : "Time (UTC)"
            };
            if (sessionName)
                headers.Add("Session");
            if (results.AttributeHeaders != null)
                headers.AddRange(results.AttributeHeaders);
            foreach (var formatter in results.Formatters)
            {
                if (formatter is ICompoundFormatter compound)
                {
                    foreach (var item in compound.OutputItems.Where(s => s.Output))
                    {
                        var suffix = compound.GetHeaderSuffix(item.Type);
                        headers.Add(string.IsNullOrEmpty(suffix) ? item.HeaderName : $"{item.HeaderName} {suffix}");
                    }
                }
                else
                {
                    headers.Add(formatter.HeaderName);
                }
            }
            Headers = headers.Select((header, index) => new KeyValuePair<int, string>(index, header)).ToList();
        }

        public IReadOnlyList<KeyValuePair<int, string>> Headers { get; }
    }
}
