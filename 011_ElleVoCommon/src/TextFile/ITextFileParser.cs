/*
 * A disposable reader that gives a text file's header lines and its data rows split into fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Common.TextFile
{
    public interface ITextFileParser : IDisposable
    {
        IEnumerable<String> ReadHeaders();
        /// <summary>
        /// Yields one task for each header line, and each task must be awaited to get that line's
        /// text.
        /// </summary>
        IEnumerable<Task<String>> ReadHeadersAsync();

        IEnumerable<IList<String>> ReadDataRows();
        IEnumerable<Task<IList<String>>> ReadDataRowsAsync();
    }
}
