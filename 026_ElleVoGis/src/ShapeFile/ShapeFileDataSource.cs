/*
 * Loads a whole shapefile into memory and answers box queries on it from an RBush spatial index.
 * The constructor reads every shape, either with its DBF attributes or with empty attribute
 * tables. It drops shapes without geometry, caches each feature's bounding box, grows the overall
 * envelope from those boxes, and then builds the tree. GetFeatures turns the query box into the
 * index's own envelope type and copies the hits into a collection, optionally stopping at a limit.
 * Open, Close and Dispose do nothing, so the data lives as long as the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Gis.Core;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Envelope = NetTopologySuite.Geometries.Envelope;

namespace ElleVo.Gis.ShapeFile;

internal class ShapeFileDataSource: IVectorDataSource, IDisposable
{
    private readonly RBush<SpatialFeature> _spatialDb;

    /// <summary>
    /// Reads every shape of the file (with its attributes when loadDbf is set) into the index;
    /// shapes without geometry are left out. The first feature gives the OGC geometry type.
    /// </summary>
    public ShapeFileDataSource(string fileName, bool loadDbf)
    {
        FileName = fileName;
        ShapeType = Shapefile.GetShapeType(fileName);
        IEnumerable<Feature> features = loadDbf
            ? Shapefile.ReadAllFeatures(fileName)
            : Shapefile.ReadAllGeometries(fileName).Select(geometry => new Feature(geometry, new AttributesTable()));
        var loaded = features.Where(i => i.Geometry != null).ToList();
        Envelope = new Envelope();
        foreach (var feature in loaded)
        {
            // The box is cached on the feature before the tree is built, and the same box extends
            // the layer envelope on the next line.
            feature.BoundingBox = feature.Geometry.EnvelopeInternal;
            Envelope.ExpandToInclude(feature.BoundingBox);
        }
        FirstFeature = loaded.FirstOrDefault();
        // If no shape has geometry, FirstFeature is null and the type falls back to the enum's
        // default value.
        OgcGeometryType = FirstFeature?.Geometry.OgcGeometryType ?? default;
        _spatialDb = SpatialFeature.BuildTree(loaded);
    }

    public string FileName { get; }

    public int CrsId { get; set; }

    public NetTopologySuite.IO.Esri.ShapeType ShapeType { get; }

    public OgcGeometryType OgcGeometryType { get; }
    
    public Envelope Envelope { get; }
    
    public Feature FirstFeature { get; }

    public void Open() { }

    public void Close() { }

    public int GetFeatureCount()
    {
        // Counts only indexed features, so shapes without geometry are not included.
        return _spatialDb.Count;
    }

    public Envelope GetExtents()
    {
        return Envelope;
    }
    
    public FeatureCollection GetFeatures(
        Envelope box,
        int? maxFeaturesToGet,
        CancellationToken cancellationToken)
    {
        var searchBox = new ElleVo.Common.Cad.SpatialIndex.Envelope(box.MinX, box.MinY, box.MaxX, box.MaxY);
        var features = _spatialDb.Search(ref searchBox);
        var retFeatures = new FeatureCollection();
        var count = 0;
        foreach (var feature in  features)
        {
            retFeatures.Add(feature.Feature);
            count++;
            // A null limit returns every hit. The check runs after the Add, so a limit of 0 still
            // yields one feature.
            if (maxFeaturesToGet.HasValue && count >= maxFeaturesToGet.Value)
            {
                break;
            }
        }
        return retFeatures;
    }
    
    public void Dispose()
    {
    }
}
