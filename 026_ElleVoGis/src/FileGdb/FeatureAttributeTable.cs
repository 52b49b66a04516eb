/*
 * Presents one row of a shared DataTable as a read-only NetTopologySuite attribute table. Values
 * are looked up on each access from the row at a fixed index, while names, types and count come
 * from the table's columns. Adding, deleting or assigning attributes throws NotSupportedException.
 * Many instances can share one DataTable, each bound to a different row index.
 */
using System;
using System.Data;
using System.Linq;
using NetTopologySuite.Features;

namespace ElleVo.Gis.FileGdb;

internal class FeatureAttributeTable : IAttributesTable
{
    private readonly DataTable _dataTable;
    private readonly int _index;

    /// <summary>
    /// The row is not captured here; index is only used on each read, so it must point at an
    /// existing row by the time values are requested.
    /// </summary>
    public FeatureAttributeTable(DataTable dataTable, int index)
    {
        _dataTable = dataTable;
        _index = index;
    }

    public void Add(string attributeName, object value)
    {
        throw new NotSupportedException();
    }

    public void DeleteAttribute(string attributeName)
    {
        throw new NotSupportedException();
    }

    public Type GetType(string attributeName)
    {
        return _dataTable.Columns[attributeName].DataType;
    }

    /// <summary>
    /// Returns false both for an unknown column and for a column whose cell in this row is null or
    /// DBNull.
    /// </summary>
    public bool Exists(string attributeName)
    {
        int index = _dataTable.Columns.IndexOf(attributeName);
        if (index < 0)
        {
            return false;
        }

        return !_dataTable.Rows[_index].IsNull(index);
    }

    public string[] GetNames()
    {
        return _dataTable.Columns.Cast<DataColumn>().Select(i => i.ColumnName).ToArray();
    }

    public object[] GetValues()
    {
        // Values come in column order, matching the order of GetNames.
        return _dataTable.Rows[_index].ItemArray;
    }

    public object GetOptionalValue(string attributeName)
    {
        if (_dataTable.Columns.IndexOf(attributeName) < 0)
        {
            return null;
        }
        else
        {
            return _dataTable.Rows[_index][attributeName];
        }
    }

    /// <summary>
    /// Unknown names yield null instead of throwing, as in GetOptionalValue; a null cell returns
    /// DBNull.Value, not null.
    /// </summary>
    public object this[string attributeName]
    {
        get
        {
            int index = _dataTable.Columns.IndexOf(attributeName);
            return index < 0 ? null : _dataTable.Rows[_index][index];
        }
        set { throw new NotSupportedException(); }
    }

    public int Count => _dataTable.Columns.Count;
}
