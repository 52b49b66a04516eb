// Stand-in for Esri.FileGDB: FieldInfo, the names and types of a table's fields (never produced here).
using System;

namespace Esri.FileGDB
{
    public sealed class FieldInfo
    {
        private FieldInfo()
        {
        }

        public int Count => throw new NotSupportedException(Geodatabase.NotAvailable);

        public FieldType GetFieldType(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public string GetFieldName(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);
    }
}
