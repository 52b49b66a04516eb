using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Gis.Core;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Gis.ShapeFile;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Envelope = NetTopologySuite.Geometries.Envelope;

namespace ElleVo.Gis.FileGdb
{
   /// <summary>
   /// A GIS FileGDB data source.
   /// </summary>
   /// <seealso cref="IVectorDataSource" />
   internal class FileGdbDataSource : IVectorDataSource, IDisposable
   {
      /// <summary>
      /// Starts empty with node size 1 and is replaced completely by InitAsync, so counts and
      /// searches return nothing until loading ends.
      /// </summary>
      private RBush<SpatialFeature> _spatialDb;

      /// <summary>
      /// Gets the type of the ogc geometry.
      /// </summary>
      /// <value>The type of the ogc geometry.</value>
      public OgcGeometryType OgcGeometryType { get; private set; } = OgcGeometryType.Point;

      /// <summary>
      /// Gets the an Envelope (bounding box) for the data source.
      /// </summary>
      public Envelope Envelope { get; private set; } = new Envelope();
      /// <summary>
      /// Default placeholder with an empty point and no attributes; it is never reassigned in this
      /// class.
      /// </summary>
      public Feature FirstFeature { get; private set; } = new Feature(Point.Empty, new AttributesTable(new Dictionary<string, object>()));

      /// <summary>
      /// Initializes a new instance of the <see cref="FileGdbDataSource"/> class.
      /// </summary>
      /// <param name="fileGdbPath">The FileGDB path.</param>
      /// <param name="featureClass">The feature class.</param>
      public FileGdbDataSource(string fileGdbPath, string featureClass)
      {
         FileGdbPath = fileGdbPath;

         FeatureClass = featureClass;

         _spatialDb = new RBush<SpatialFeature>(1);
      }

      /// <summary>
      /// Ensure that this geodatabase exists and is ready to be used.
      /// </summary>
      public void EnsureValid()
      {
         FileGdbReader.EnsureValid(FileGdbPath, FeatureClass);
      }

      public async Task InitAsync(bool readAttributes = true)
      {
         // The reading runs on a worker task so the caller's thread is not blocked while every
         // feature is loaded.
         var features = await Task.Factory.StartNew(() => FileGdbReader.ReadAllFeatures(FileGdbPath, FeatureClass, readAttributes));

         // Bulk-loading builds a fresh tree and swaps it in with one assignment; readers see
         // either the old index or the new one.
         var spatialFeatureList = features.Select(f => new SpatialFeature(f)).ToList();
         var envelope = new Envelope();
         foreach (var spatialFeature in spatialFeatureList)
         {
            envelope.ExpandToInclude(spatialFeature.Feature.Geometry.EnvelopeInternal);
         }

         _spatialDb = new RBush<SpatialFeature>(spatialFeatureList, 1);
         Envelope = envelope;
      }

      /// <summary>
      /// Gets the FileGDB path.
      /// </summary>
      public string FileGdbPath { get; }

      /// <summary>
      /// Gets the feature class.
      /// </summary>
      public string FeatureClass { get; }

      /// <summary>
      /// Gets or sets the crs identifier.
      /// </summary>
      /// <value>The crs identifier.</value>
      public int CrsId { get; set; }

      #region Implementation of IVectorDataSource

      /// <summary>
      /// Opens the data source.
      /// </summary>
      public void Open()
      {
      }

      /// <summary>
      /// Closes the data source.
      /// </summary>
      public void Close()
      {
      }

      /// <summary>
      /// Returns the number of features in the data source.
      /// </summary>
      /// <returns>Number of features.</returns>
      public int GetFeatureCount()
      {
         return _spatialDb.Count;
      }

      /// <summary>
      /// Get an Envelope (bounding box).
      /// </summary>
      /// <returns>Envelope (bounding box).</returns>
      public Envelope GetExtents()
      {
         // Returns the stored Envelope, which InitAsync computes from the loaded features.
         return Envelope;
      }

      /// <summary>
      /// Returns the features which intersect the given box.
      /// </summary>
      /// <param name="box">The box.</param>
      /// <param name="maxFeaturesToGet">The maximum number of features to get.</param>
      /// <param name="cancellationToken">A cancellationToken which can be used to cancel this operation.</param>
      /// <returns>Feature collection.</returns>
      public FeatureCollection GetFeatures(Envelope box, int? maxFeaturesToGet, CancellationToken cancellationToken)
      {
         // Converted to the index's own envelope type, which takes min X, min Y, max X, max Y.
         var spatialEnvelope = new Common.Cad.SpatialIndex.Envelope(box.MinX, box.MinY, box.MaxX, box.MaxY);
         var spatialFeatures = _spatialDb.Search(ref spatialEnvelope);
         var features = new FeatureCollection();
         var i = 0;
         foreach (var spatialFeature in spatialFeatures)
         {
            // The limit is checked before the feature is added, so a limit of n returns up to n
            // features.
            if (maxFeaturesToGet.HasValue && i >= maxFeaturesToGet.Value)
            {
               break;
            }

            features.Add(spatialFeature.Feature);

            i++;
         }

         return features;
      }
      #endregion

      public void Dispose()
      {
      }
   }
}
