using System;
using System.Collections.Generic;
using System.Linq;
using Esri.FileGDB;

namespace ElleVo.Gis.FileGdb;

/// <summary>
/// An open file geodatabase and, once Table is set, one of its tables with its geometry type,
/// spatial reference, fields and row count. Disposing closes both.
/// </summary>
internal sealed class FileGdbProvider : IDisposable
{
    private readonly Geodatabase _geodatabase;
    private Table _table;
    private string _tableName;

    public FileGdbProvider(string path)
    {
        _geodatabase = Geodatabase.Open(path);
    }

    public IEnumerable<string> GetFeatureClasses() => _geodatabase.GetFeatureClasses();

    public string[] GetFeatureDatasets() => _geodatabase.GetChildDatasets("\\", "Feature Dataset");

    public string[] GetTables() => _geodatabase.GetChildDatasets("\\", "Table");

    /// <summary>
    /// Opens the named table, closing the one open before.
    /// </summary>
    public string Table
    {
        get => _tableName;
        set
        {
            _table?.Dispose();
            _table = _geodatabase.OpenTable(value);
            _tableName = value;
            Fields = EsriFieldFactory.CreateFields(_table.Definition);
        }
    }

    public IList<EsriFieldEx> Fields { get; private set; } = new List<EsriFieldEx>();

    private EsriGeometryDef GeometryDef => Fields.FirstOrDefault(i => i.GeometryDef != null)?.GeometryDef;

    public GeometryType GeometryType => GeometryDef?.GeometryType ?? GeometryType.Null;

    public int GeometrySRID => GeometryDef?.SpatialReference?.WKID ?? 0;

    public int RowCount => _table?.RowCount ?? 0;

    public void Dispose()
    {
        _table?.Dispose();
        _geodatabase.Dispose();
    }
}
