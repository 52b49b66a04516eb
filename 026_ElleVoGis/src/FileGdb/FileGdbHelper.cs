/*
 * Opens a FileGdbProvider for a path, copies summary data into plain objects, and disposes the
 * provider before returning. FildGdbInfo holds the names of feature classes, feature datasets and
 * tables. FeatureClassInfo describes one table's geometry type, SRID, fields and row count, and is
 * also what FileGdbReader yields when listing feature classes.
 */
using System.Collections.Generic;
using System.Linq;
using Esri.FileGDB;

namespace ElleVo.Gis.FileGdb;

internal class FildGdbInfo
{
    public string[] FeatureClasses { get; set; }
    public string[] FeatureDataSets { get; set; }
    public string[] Tables { get; set; }
}

internal class FeatureClassInfo
{
    public string TableName { get; set; }
    public int RowCount { get; set; }

    public GeometryType GeometryType { get; set; }
    public int GeometrySRID { get; set; }

    public IList<EsriFieldEx> Fields { get; set; }
}

internal class FileGdbHelper
{
    public FildGdbInfo GetFileGdbInfo(string path)
    {
        using FileGdbProvider provider = new(path);
        return new FildGdbInfo
        {
            FeatureClasses = provider.GetFeatureClasses().ToArray(),
            FeatureDataSets = provider.GetFeatureDatasets(),
            Tables = provider.GetTables(),
        };
    }

    public FeatureClassInfo GetFeatureClassInfo(string path, string tableName)
    {
        using FileGdbProvider provider = new(path)
        {
            Table = tableName
        };
        // The table name is set on the provider at construction, before any of the properties
        // below are read from it.
        return new FeatureClassInfo
        {
            TableName = tableName,
            GeometrySRID = provider.GeometrySRID,
            GeometryType = provider.GeometryType,
            Fields = provider.Fields,
            RowCount = provider.RowCount,
        };
    }
}
