// Stand-in for Esri.FileGDB: RowCollection, the rows a table search returns (never produced here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Esri.FileGDB
{
    public sealed class RowCollection : IEnumerable<Row>, IDisposable
    {
        private RowCollection()
        {
        }

        public IEnumerator<Row> GetEnumerator()
        {
            throw new NotSupportedException(Geodatabase.NotAvailable);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}
