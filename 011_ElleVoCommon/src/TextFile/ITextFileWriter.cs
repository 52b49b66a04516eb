/*
 * A disposable writer that turns field strings into header lines and data rows, in blocking and
 * awaitable forms. Headers take any sequence, while data rows take a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Common.TextFile
{
    public interface ITextFileWriter : IDisposable
    {
        void WriteHeader(IEnumerable<String> items);
        Task WriteHeaderAsync(IEnumerable<String> items);
        void WriteDataRow(IList<String> items);
        Task WriteDataRowAsync(IList<String> items);
    }
}
