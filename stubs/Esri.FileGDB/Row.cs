// Stand-in for Esri.FileGDB: Row, one row of a table search and its typed field values (never produced here).
using System;

namespace Esri.FileGDB
{
    /// <summary>
    /// Every member throws NotSupportedException and the constructor is private, so no Row exists
    /// here; the real Esri class returns the row's field values.
    /// </summary>
    public sealed class Row
    {
        private Row()
        {
        }

        public FieldInfo FieldInformation => throw new NotSupportedException(Geodatabase.NotAvailable);

        public bool IsNull(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public short GetShort(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public int GetInteger(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public float GetFloat(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public double GetDouble(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public string GetString(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public DateTime GetDate(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public int GetOID() => throw new NotSupportedException(Geodatabase.NotAvailable);

        public string GetXML(int fieldIndex) => throw new NotSupportedException(Geodatabase.NotAvailable);

        public ShapeBuffer GetGeometry() => throw new NotSupportedException(Geodatabase.NotAvailable);
    }
}
