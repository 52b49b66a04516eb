/*
 * Reads file geodatabases through the Esri FileGDB API and turns their contents into
 * NetTopologySuite features. Each reading method opens the geodatabase inside a lock object kept
 * per path string, so calls for the same path are serialized within the process. Because the
 * listing and reading methods are iterators, the lock and the open database last as long as the
 * caller's enumeration. Feature classes are found at the root and one level down inside feature
 * datasets. ReadAllFeatures copies field values into a DataTable and yields features whose
 * attributes are FeatureAttributeTable views of its rows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Esri.FileGDB;
using ElleVo.Gis.FileGdb.Converter;
using NetTopologySuite.Features;

namespace ElleVo.Gis.FileGdb;

internal static class FileGdbReader
{
    // Cache to track locks per file
    private static readonly ConcurrentDictionary<string, object> _fileLocks = new();

    /// <summary>
    /// Keys are exact path strings, so "C:\a.gdb" and "c:\a.gdb" get different locks. GetOrAdd
    /// returns a single stored object per key even under concurrent callers, and entries are never
    /// removed.
    /// </summary>
    private static object GetFileLock(string fileName)
    {
        return _fileLocks.GetOrAdd(fileName, _ => new object());
    }

    /// <summary>
    /// Returns the name of the first OID field, or null when the table has none.
    /// </summary>
    private static string GetPrimaryKeyName(FieldInfo fieldInfo)
    {
        for (int i = 0; i < fieldInfo.Count; i++)
        {
            if (fieldInfo.GetFieldType(i) == FieldType.OID)
            {
                return fieldInfo.GetFieldName(i);
            }
        }

        return null;
    }

    /// <summary>
    /// Unknown field types throw ArgumentOutOfRangeException.
    /// </summary>
    internal static Type From(Esri.FileGDB.FieldType fieldType)
    {
        return fieldType switch
        {
            FieldType.SmallInteger => typeof(short),
            FieldType.Integer => typeof(int),
            FieldType.Single => typeof(float),
            FieldType.Double => typeof(double),
            FieldType.String => typeof(string),
            FieldType.Date => typeof(DateTime),
            FieldType.OID => typeof(int),
            FieldType.Geometry => typeof(NetTopologySuite.Geometries.Geometry), // this is wrong, shouldn't be used
            FieldType.Blob => typeof(byte[]), // this is wrong, shouldn't be used
            FieldType.Raster => typeof(byte[]), // this is wrong, shouldn't be used
            FieldType.GUID => typeof(Guid),
            FieldType.GlobalID => typeof(Guid),
            FieldType.XML => typeof(string),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Lazy: root feature classes come first, then those inside each feature dataset directly under
    /// path; datasets nested deeper are not visited.
    /// </summary>
    public static IEnumerable<string> GetFeatureClasses(this Geodatabase geoDatabase, string path = "\\")
    {
        foreach (string childDataset in geoDatabase.GetChildDatasets(path, "Feature Class"))
        {
            yield return childDataset;
        }

        // Feature classes can also be nested in feature datasets, lets iterate subordinated datasets
        foreach (string childDataset in geoDatabase.GetChildDatasets(path, "Feature Dataset"))
        {
            foreach (string dataset in geoDatabase.GetChildDatasets(childDataset, "Feature Class"))
            {
                yield return dataset;
            }
        }
    }

    /// <summary>
    /// Names are compared case-insensitively, so "\roads" matches "\Roads".
    /// </summary>
    public static bool FeatureClassExists(this Geodatabase gdb, string tableName, string path = "\\")
    {
        return gdb.GetFeatureClasses(path).Any(fc => string.Equals(fc, tableName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Nothing runs until enumeration starts; from then until it ends or the enumerator is
    /// disposed, the path's lock is held and the database stays open. Each table is opened and
    /// disposed once per yielded item.
    /// </summary>
    public static IEnumerable<FeatureClassInfo> GetFeatureClasses(string fileGdbPath)
    {
        object fileLock = GetFileLock(fileGdbPath);

        lock (fileLock)
        {
            using Geodatabase esriGdb = Geodatabase.Open(fileGdbPath);
            foreach (string tablePath in esriGdb.GetFeatureClasses())
            {
                using Table esriTable = esriGdb.OpenTable(tablePath); //it is wise to search in using
                IList<EsriFieldEx> fields = EsriFieldFactory.CreateFields(esriTable.Definition);
                // First throws InvalidOperationException if no field of the table has a geometry
                // definition.
                EsriFieldEx geometryField = fields.First(i => i.GeometryDef != null);

                GeometryType geometryType = geometryField.GeometryDef.GeometryType;
                // A geometry without a spatial reference reports SRID 0.
                int crsId = geometryField.GeometryDef.SpatialReference?.WKID ?? 0;

                yield return new FeatureClassInfo
                {
                    TableName = tablePath,
                    GeometrySRID = crsId,
                    GeometryType = geometryType,
                    Fields = fields,
                    RowCount = esriTable.RowCount
                };
            }
        }
    }

    /// <summary>
    /// Throws an ArgumentException if the feature class is invalid or not found
    /// </summary>
    public static void EnsureValid(string fileGdbPath, string tablePath)
    {
        // Not an iterator, so the check runs and the database closes before this returns.
        object fileLock = GetFileLock(fileGdbPath);

        lock (fileLock)
        {
            using Geodatabase esriGdb = Geodatabase.Open(fileGdbPath);
            if (!esriGdb.FeatureClassExists(tablePath))
            {
                throw new ArgumentException($"Feature class {tablePath} not found");
            }
        }
    }

    // Throws an ArgumentException if the feature class is invalid or not found
    public static void EnsureValid(this Geodatabase esriGdb, string tablePath)
    {
        // Extension form for an already open database, used inside ReadAllFeatures where the lock
        // is already held.
        if (!esriGdb.FeatureClassExists(tablePath))
        {
            throw new ArgumentException($"Feature class {tablePath} not found");
        }
    }

    /// <summary>
    /// Lazy: the lock and open table are held while the caller consumes features, so another reader
    /// of the same path waits until this enumeration finishes.
    /// </summary>
    public static IEnumerable<Feature> ReadAllFeatures(string fileGdbPath, string tablePath,
        bool readAttributes = true)
    {
        object fileLock = GetFileLock(fileGdbPath);

        lock (fileLock)
        {
            using Geodatabase esriGdb = Geodatabase.Open(fileGdbPath);
            esriGdb.EnsureValid(tablePath);

            using Table esriTable = esriGdb.OpenTable(tablePath); //it is wise to search in using
            _ = esriTable.RowCount;
            FieldInfo fieldInformation = esriTable.FieldInformation;

            string primaryKeyName = GetPrimaryKeyName(fieldInformation);
            DataTable dataTable = new();
            // BeginLoadData suspends notifications, index maintenance and constraints while rows
            // are added; EndLoadData below turns them back on.
            dataTable.BeginLoadData();
            // Columns follow field order, so column i matches field i in the row loop's
            // dataRow[i]. Geometry, blob, raster and id-type fields get bool columns that stay
            // DBNull and only keep the indexes aligned.
            for (int i = 0; i < fieldInformation.Count; i++)
            {
                Esri.FileGDB.FieldType fieldType = fieldInformation.GetFieldType(i);
                switch (fieldType)
                {
                    case FieldType.SmallInteger:
                    case FieldType.Integer:
                    case FieldType.Single:
                    case FieldType.Double:
                    case FieldType.String:
                    case FieldType.Date:
                    case FieldType.OID:
                    case FieldType.XML:
                        dataTable.Columns.Add(fieldInformation.GetFieldName(i), From(fieldType));
                        break;
                    case FieldType.Geometry:
                    case FieldType.Blob:
                    case FieldType.Raster:
                    case FieldType.GUID:
                    case FieldType.GlobalID:
                        dataTable.Columns.Add(fieldInformation.GetFieldName(i), typeof(bool));
                        continue;
                }
            }

            // Builds a filter such as "OBJECTID>0" when the OID field is named OBJECTID.
            string queryFilterString = string.Format(CultureInfo.InvariantCulture, "{0}>0", primaryKeyName);

            int dataRowIdx = 0;
            // With RowInstance.Recycle the API may reuse one Row object between iterations, so
            // each row's values are copied into the DataRow before moving on.
            foreach (Row feature in esriTable.Search("*", queryFilterString,
                         RowInstance.Recycle)) //it is wise to search in using
            {
                DataRow dataRow = dataTable.NewRow();
                bool hasGeometry = false;
                for (int i = 0; i < feature.FieldInformation.Count; i++)
                {
                    // Null fields leave the DataRow cell as DBNull.
                    if (feature.IsNull(i))
                    {
                        continue;
                    }

                    switch (feature.FieldInformation.GetFieldType(i))
                    {
                        case FieldType.Blob:
                        case FieldType.Raster:
                        case FieldType.GUID:
                            break;
                        case FieldType.SmallInteger:
                        {
                            dataRow[i] = feature.GetShort(i);
                            break;
                        }
                        case FieldType.Integer:
                        {
                            dataRow[i] = feature.GetInteger(i);
                            break;
                        }
                        case FieldType.Single:
                        {
                            dataRow[i] = feature.GetFloat(i);
                            break;
                        }
                        case FieldType.Double:
                        {
                            dataRow[i] = feature.GetDouble(i);
                            break;
                        }
                        case FieldType.String:
                        {
                            dataRow[i] = feature.GetString(i);
                            break;
                        }
                        case FieldType.Date:
                        {
                            dataRow[i] = feature.GetDate(i);
                            break;
                        }
                        case FieldType.OID:
                        {
                            // GetOID returns the row's object id, whatever index i is.
                            dataRow[i] = feature.GetOID();
                            break;
                        }
                        case FieldType.Geometry:
                        {
                            // Only flags the geometry; it is read after the field loop.
                            hasGeometry = true;
                            break;
                        }
                        case FieldType.GlobalID:
                        {
                            break;
                        }
                        case FieldType.XML:
                        {
                            dataRow[i] = feature.GetXML(i);
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Rows without geometry, or whose geometry converts to null, are dropped together
                // with their DataRow.
                if (hasGeometry)
                {
                    // dataRowIdx counts only rows added to the table, so it equals the index this
                    // DataRow gets when added below. For example, if the second search row has no
                    // geometry, the third becomes index 1.
                    FeatureAttributeTable attributeTable = new(dataTable, dataRowIdx);
                    NetTopologySuite.Geometries.Geometry geometry =
                        FileGdbGeometryConverter.ToGeometry(feature.GetGeometry());

                    if (geometry != null)
                    {
                        // BoundingBox is set from the geometry's cached envelope, which spatial
                        // filtering can reuse.
                        yield return new Feature(geometry, attributeTable)
                        {
                            BoundingBox = geometry.EnvelopeInternal
                        };
                        dataTable.Rows.Add(dataRow);
                        dataRowIdx++;
                    }
                }
            }

            // Reached only when the enumeration runs to its end.
            dataTable.EndLoadData();
        }
    }
}
