// Stand-in for Esri.FileGDB: Table, a table or feature class of a geodatabase (never opened here).
using System;

namespace Esri.FileGDB
{
    public sealed class Table : IDisposable
    {
        private Table()
        {
        }

        /// <summary>
        /// The XML definition of the table (fields, geometry definition, indexes).
        /// </summary>
        public string Definition => throw new NotSupportedException(Geodatabase.NotAvailable);

        public int RowCount => throw new NotSupportedException(Geodatabase.NotAvailable);

        public FieldInfo FieldInformation => throw new NotSupportedException(Geodatabase.NotAvailable);

        /// <summary>
        /// Rows matching the where clause, with the given sub fields ("*" for all).
        /// </summary>
        public RowCollection Search(string subfields, string whereClause, RowInstance rowInstance)
        {
            throw new NotSupportedException(Geodatabase.NotAvailable);
        }

        public void Dispose()
        {
        }
    }
}
