/*
 * Represents a vector layer backed by a shape file on disk. The constructor checks that the file
 * exists and binds the theme. Opening the file is deferred to a Lazy data source created on first
 * VectorDataSource or Feature access, and that creation also fills GisGeometryType and
 * FeatureCount. UpdateConfig accepts settings from the editor or the network, copies the config,
 * reopens the file only when LoadDbf changes, and raises ConfigChanged. FindIntersectingFeatures
 * converts a query line into the file's CRS and returns hits in the working CRS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;

namespace ElleVo.Gis.ShapeFile
{
    internal class ShapeFileLayer : VectorGisLayer, IFeatureLayer, IUniqueName
    {
        internal const string LayerType = "ShapeFile";

        private Lazy<ShapeFileDataSource> _lazyShapeFileDataSource;

        public static bool IsShapeFileType(string fileName)
        {
            var fileExt = Path.GetExtension(fileName);
            // The extension match is case-sensitive, so ROADS.SHP returns false, unlike the
            // lowercased check used when adding files.
            if (fileExt == ".dbf" || fileExt == ".prj" || fileExt == ".sbn" || fileExt == ".sbx" || fileExt == ".shp" || fileExt == ".shx")
                return true;
            
            return false;
        }

        public static ShapeFileLayer Create(XElement element)
        {
            var config = new ShapeFileLayerConfig();
            config.FromXElement(element);

            return new ShapeFileLayer(config);
        }

        public ShapeFileLayer(ShapeFileLayerConfig config) : base(config)
        {
            // A relative FileName is resolved against the current directory, which is the same
            // base used when the path was stored.
            if (!File.Exists(config.FileName)) throw new ArgumentException(config.FileName + " does not exist.");
            _lazyShapeFileDataSource = new Lazy<ShapeFileDataSource>(CreateShapeFileDataSource);

            ApplyConfig();
        }

        private ShapeFileDataSource CreateShapeFileDataSource()
        {
            ShapeFileDataSource dataSource = null;

            // An exception is caught here, so the Lazy caches whatever was built: null if the
            // ShapeFileDataSource constructor threw, otherwise the source. GisGeometryType and
            // FeatureCount are set only if their lines were reached.
            try
            {
                dataSource = new ShapeFileDataSource(Config.FileName, Config.LoadDbf) { CrsId = Config?.CrsId ?? 0 };

                GisGeometryType = GetGeometryType(dataSource.ShapeType);
                FeatureCount = dataSource.GetFeatureCount();
            }
            catch (Exception) { }

            return dataSource;
        }

        #region Xml Serialization
        public override XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(new XAttribute("Type", LayerType));

            return element;
        }
        #endregion

        #region Converting Layer back and forth to work with layer system..

        public string Name => Config.Name;

        public string Description => Config.FileName;

        #endregion Converting Layer back and forth to work with layer system..

        public ShapeFileLayerConfig Config
        {
            get => GisLayerConfig as ShapeFileLayerConfig;
            protected set => GisLayerConfig = value;
        }

        #region VectorGisLayer
        public override IVectorDataSource VectorDataSource => _lazyShapeFileDataSource.Value;

        public override Feature Feature => _lazyShapeFileDataSource.Value?.FirstFeature;
        #endregion

        #region Static methods for Shape File
        /// <summary>
        /// Returns the raw text of the sibling .prj file without parsing it, or a fixed message
        /// when no .prj exists. A read failure is traced and then rethrown.
        /// </summary>
        public static string ParseProjection(string fileName)
        {
            var projFile = Path.ChangeExtension(fileName, ".prj");
            string result;

            if (File.Exists(projFile))
            {
                try
                {
                    result = File.ReadAllText(projFile);
                }
                catch (Exception x)
                {
                    System.Diagnostics.Trace.TraceWarning("Coordinate system file '" + projFile + "' found, but could not be parsed. WKT parser returned:" + x.Message);
                    throw;
                }
            }
            else
            {
                return "WKT Projection information is not available.";
            }

            return result;
        }

        #endregion

        public void UpdateConfig(ShapeFileLayerConfig config, bool isRemoteUpdate = false)
        {
            if (config == null) return;
            if (Config.Equals(config)) return;

            // LoadDbf is compared before the config is replaced because the data source is built
            // with it. Any other change reuses the existing source.
            var requireUpdateFromFile = Config.LoadDbf != config.LoadDbf;
            // Stores a copy so that later edits to the caller's object do not reach the layer.
            Config = new ShapeFileLayerConfig(config);

            if(requireUpdateFromFile)
                _lazyShapeFileDataSource = new Lazy<ShapeFileDataSource>(CreateShapeFileDataSource);

            ApplyConfig();

            // A local edit clears RowVersion to mark the layer as updated. A remote update passes
            // false, which leaves the rowVersion from the network in place.
            IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            Config.Theme.WithGisLayerData(this);
        }

        public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
        {
            // UpdateConfig and its notifications run on the application dispatcher. The rowVersion
            // is stamped onto the parsed config first, so the equality check against the current
            // config includes it.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var layerConfig = ShapeFileLayerConfig.Create(element);
                layerConfig.RowVersion = rowVersion;
                UpdateConfig(layerConfig, true);

            });
        }

        private static GisGeometryType GetGeometryType(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.PointZM:
                case ShapeType.PointM:
                case ShapeType.Point:
                case ShapeType.MultiPoint:
                case ShapeType.MultiPointM:
                case ShapeType.MultiPointZM:
                    return GisGeometryType.Point;
                case ShapeType.PolyLine:
                case ShapeType.PolyLineM:
                case ShapeType.PolyLineZM:
                    return GisGeometryType.Line;
                case ShapeType.Polygon:
                case ShapeType.PolygonM:
                case ShapeType.PolygonZM:
                    return GisGeometryType.Polygon;
                // Null shapes, multipatches and any unlisted type all fall through to
                // GisGeometryType.Null.
                case ShapeType.NullShape:
                case ShapeType.MultiPatch:
                    break;
                default:
                    break;
            }

            return GisGeometryType.Null;
        }

        public override MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
        {
            return new VectorLayer(map, this, parentLayer);
        }

        /// <summary>
        /// This is an iterator, so nothing runs until enumeration starts. The line is converted
        /// into the layer's CRS, its envelope selects coarse candidates from the data source, and
        /// an exact Intersects test filters them.
        /// </summary>
        public IEnumerable<IFeature> FindIntersectingFeatures(LineString lineString)
        {
            var sourceLineString = Reproject(lineString, ToSourceReprojector, GeometryFactory);

            var box = sourceLineString.EnvelopeInternal;

            foreach (var feature in VectorDataSource.GetFeatures(box))
            {
                if (feature.Geometry == null || feature.Geometry.IsEmpty) continue;

                if (sourceLineString.Intersects(feature.Geometry))
                {
                    // Features in a layer already using the working CRS are returned as stored.
                    // Otherwise a new Feature carries the converted geometry and shares the
                    // original attributes.
                    if (CrsId == Geodesy.Instance.Working.CrsCode)
                        yield return feature;
                    else
                        yield return new Feature(Reproject(feature.Geometry, ToTargetReprojector, GeometryFactory), feature.Attributes);
                }
            }
        }
    }
}
