/*
 * A vector GIS layer backed by one feature class of a file geodatabase, holding a
 * FileGdbDataSource built from its FileGdbLayerConfig. Whether created from XML or from a config,
 * InitAsync must run to load the source, set GisGeometryType and apply the theme, and it is
 * started on the thread pool without being awaited. Config changes go through UpdateConfig, which
 * replaces the data source only when path or feature class differ. ReloadLayer re-runs
 * initialization and raises a change notification, and network updates run both on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Esri.FileGDB;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using GeometryType = ElleVo.Gis.Layers.GisGeometryType;

namespace ElleVo.Gis.FileGdb;

internal class FileGdbLayer : VectorGisLayer, IFeatureLayer, IUniqueName
{
    /// <summary>
    /// Written as the "Type" attribute in ToXElement.
    /// </summary>
    internal const string LayerType = "FileGdb";

    private FileGdbDataSource _fileGdbDataSource;
    private bool _isDisposed;

    /// <summary>
    /// The layer is returned before initialization completes, so callers may see it without loaded
    /// data.
    /// </summary>
    public static FileGdbLayer Create(XElement element)
    {
        FileGdbLayerConfig layerConfig = new();
        layerConfig.FromXElement(element);

        // NOTE: XML serialized data contains only config. Layer must be initialized
        FileGdbLayer layer = new(layerConfig);
        try
        {
            _ = Task.Run(() => layer.InitAsync());
        }
        catch (Exception ex)
        {
            Trace.WriteLine($"Error initializing GIS layer from XElement {ex.Message}");
        }

        return layer;
    }

    public FileGdbLayer(FileGdbLayerConfig config)
        : base(config)
    {
        // The CRS code is copied from the config, with 0 when no config is available.
        _fileGdbDataSource = new FileGdbDataSource(Config.FileGdbPath, Config.FeatureClass)
            { CrsId = Config?.CrsId ?? 0 };
    }

    public void EnsureValid()
    {
        _fileGdbDataSource.EnsureValid();
    }

    public async Task InitAsync(bool readAttributes = true)
    {
        await _fileGdbDataSource.InitAsync(readAttributes);
        // The geometry type is derived from the OGC type the source reports after loading, not
        // from the Esri type stored in the config.
        GisGeometryType = GetGeometryType(_fileGdbDataSource.OgcGeometryType);
        ApplyConfig();
    }

    public override XElement ToXElement(XName name)
    {
        XElement element = Config.ToXElement(name);
        element.Add(new XAttribute("Type", LayerType));
        return element;
    }

    public new FileGdbLayerConfig Config
    {
        get => GisLayerConfig as FileGdbLayerConfig;
        protected set => GisLayerConfig = value;
    }

    public string Name => LayerName;
    public string Description => LayerName;
    public override IVectorDataSource VectorDataSource => _fileGdbDataSource;

    /// <summary>
    /// isRemoteUpdate sets IsUpdated to false for changes received from the network and true for
    /// local ones.
    /// </summary>
    public void UpdateConfig(FileGdbLayerConfig config, bool isRemoteUpdate = false)
    {
        // Equality uses FileGdbLayerConfig.Equals, so an identical config causes no notification
        // and leaves IsUpdated untouched.
        if (Config.Equals(config))
        {
            return; // No change to current config
        }

        // A copy is stored so later changes to the caller's object do not affect this layer.
        Config = new FileGdbLayerConfig(config);
        ApplyConfig();

        IsUpdated = !isRemoteUpdate;
        NotifyConfigChanged();
    }

    private void ApplyConfig()
    {
        if (_fileGdbDataSource != null)
        {
            // A new data source is built only when path or feature class change; a change of CRS
            // code alone keeps the current source and its CrsId.
            if (_fileGdbDataSource.FileGdbPath != Config.FileGdbPath ||
                _fileGdbDataSource.FeatureClass != Config.FeatureClass)
            {
                _fileGdbDataSource = new FileGdbDataSource(Config.FileGdbPath, Config.FeatureClass)
                    { CrsId = Config?.CrsId ?? 0 };
            }
        }

        Config.Theme.WithGisLayerData(this);
    }

    /// <summary>
    /// Starts a fresh InitAsync without waiting, then notifies listeners at once, before the data
    /// has reloaded.
    /// </summary>
    internal void ReloadLayer(bool isRemoteUpdate = false)
    {
        try
        {
            _ = Task.Run(() => InitAsync());
        }
        catch (Exception ex)
        {
            Trace.WriteLine($"Error initializing GIS layer on reload {ex.Message}");
        }

        IsUpdated = !isRemoteUpdate;
        NotifyConfigChanged();
    }

    /// <summary>
    /// The line is reprojected into the layer's source CRS, its envelope prefilters candidates
    /// through the data source, and then an exact Intersects test runs. Features with null or empty
    /// geometry are skipped.
    /// </summary>
    public IEnumerable<IFeature> FindIntersectingFeatures(LineString lineString)
    {
        Geometry sourceLineString = Reproject(lineString, ToSourceReprojector, GeometryFactory);
        Envelope lineEnvelope = sourceLineString.EnvelopeInternal;

        foreach (IFeature feature in VectorDataSource.GetFeatures(lineEnvelope))
        {
            if ((feature.Geometry != null) && !feature.Geometry.IsEmpty)
            {
                if (sourceLineString.Intersects(feature.Geometry))
                {
                    // Temporary solution: Some FileGDB layers have WGS84 geometry but are tagged as 3006
                    // We lack ability to verify if feature is WGS84 or not at this moment
                    if (CrsId == Geodesy.Instance.Working.CrsCode)
                    {
                        // When the layer's CRS equals the working CRS, the geometry is returned as
                        // stored without reprojection.
                        yield return feature;
                    }
                    else
                    {
                        // The reprojected geometry is paired with the same attribute table object,
                        // not a copy.
                        yield return new Feature(Reproject(feature.Geometry, ToTargetReprojector, GeometryFactory),
                            feature.Attributes);
                    }
                }
            }
        }
    }

    /// <summary>
    /// True for Point and Multipoint.
    /// </summary>
    private static bool IsPuntalType(FileGdbProvider provider)
    {
        return provider.GeometryType is Esri.FileGDB.GeometryType.Point or Esri.FileGDB.GeometryType.Multipoint;
    }

    private static GeometryType GetGeometryType(FileGdbProvider provider)
    {
        switch (provider.GeometryType)
        {
            case Esri.FileGDB.GeometryType.Point:
            case Esri.FileGDB.GeometryType.Multipoint:
                return GeometryType.Point;
            case Esri.FileGDB.GeometryType.Polyline:
                return GeometryType.Line;
            case Esri.FileGDB.GeometryType.Polygon:
                return GeometryType.Polygon;
            default:
                return GeometryType.Null;
        }
    }

    /// <summary>
    /// Single and multi variants collapse into one layer type, e.g. MultiLineString gives Line; any
    /// other type, such as GeometryCollection, gives Null.
    /// </summary>
    private static GeometryType GetGeometryType(OgcGeometryType geometryType)
    {
        switch (geometryType)
        {
            case OgcGeometryType.Point:
            case OgcGeometryType.MultiPoint:
                return GeometryType.Point;
            case OgcGeometryType.LineString:
            case OgcGeometryType.MultiLineString:
                return GeometryType.Line;
            case OgcGeometryType.Polygon:
            case OgcGeometryType.MultiPolygon:
                return GeometryType.Polygon;
            default:
                return GeometryType.Null;
        }
    }

    public override MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
    {
        return new VectorLayer(map, this, parentLayer);
    }

    /// <summary>
    /// Runs synchronously on the UI thread's dispatcher. The network row version replaces the
    /// parsed one, and the layer is reloaded even when UpdateConfig found no change.
    /// </summary>
    public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            try
            {
                FileGdbLayerConfig newConfig = FileGdbLayerConfig.Create(element);
                newConfig.RowVersion = rowVersion; // Override rowversion from network message
                UpdateConfig(newConfig, true);
                ReloadLayer(true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error updating GIS layer {Name} from network: {ex.Message}");
            }
        });
    }

    public override void Dispose() => Dispose(true);

    /// <summary>
    /// Only the current data source is disposed. A call with disposing false does nothing and
    /// leaves the object marked as not disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_isDisposed)
        {
            return;
        }

        if (disposing)
        {
            VectorDataSource?.Dispose();
            _isDisposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
