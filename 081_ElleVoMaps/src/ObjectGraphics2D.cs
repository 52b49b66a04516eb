/*
 * Supplies the 2D graphics for a map object: raw CAD entities, the same entities transformed into
 * a projected CRS, a spatial index over them, and a raster image. The entity sets are lazy caches
 * chained raw to transformed to spatial. They are rebuilt when the configuration changes, when a
 * file arrives, or when the requested CRS differs from the one the current transform targets.
 * Vector files on disk load on a background task while a placeholder stands in. Missing files are
 * watched through the file sync service.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Cad.Transform;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.ResourceLibrary.fa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace ElleVo.Maps
{
    public class ObjectGraphics2D : IDisposable, IConfigChanged
    {
        /// <summary>
        /// Shared by the vector-file subscription and the raster-file subscription. Whichever was
        /// created last is the one held and disposed.
        /// </summary>
        private FileSubscriber fileSubscriber;
        private Lazy<IReadOnlyList<AutoCadEntity>> lazyCadEntities;
        private Lazy<IReadOnlyList<AutoCadEntity>> lazyTransformedCadEntities;
        private Lazy<SpatialEntities> lazySpatialEntities;
        private ICadCoordinateTransform transform;
        private readonly Dispatcher dispatcher;

        private static readonly Lazy<ImageSource> DefaultImagePlaceholder
            = new Lazy<ImageSource>(() => ImageAwesome.CreateImageSource(new[] { FontAwesomeIcon.Image, FontAwesomeIcon.None }, Brushes.Gray, 24));

        /// <summary>
        /// Used whenever no real entities are available. It is either a single circle or the list
        /// given to UpdateDefaultEntities.
        /// </summary>
        private Lazy<IReadOnlyList<AutoCadEntity>> defaultEntitiesPlaceholder = new Lazy<IReadOnlyList<AutoCadEntity>>(
                    () =>
                { return new[] { AutoCadEntityFactory.CreateCircle(0, 0, 3, 1) }; });


        public ObjectGraphics2D(IFileSyncService fileSyncService, ObjectGraphics2DConfig config = null)
        {
            FileSyncService = fileSyncService;
            Config = config ?? new ObjectGraphics2DConfig();
            // Requires Application.Current to exist. The dispatcher is used to raise ConfigChanged
            // and to apply the results of background loads.
            dispatcher = Application.Current.Dispatcher;
            InvalidateEntities();
        }

        public XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public void FromXElement(XElement element)
        {
            if (element is null) { return; }
            // Changes Config in place without rebuilding the caches or raising ConfigChanged.
            Config.FromXElement(element);
        }

        public ObjectGraphics2DConfig Config { get; private set; }
        public IFileSyncService FileSyncService { get; }
        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            dispatcher.InvokeWithoutBlocking(() =>
            {
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            });
        }


        public void UpdateDefaultEntities(IReadOnlyList<AutoCadEntity> defaultEntities)
        {
            defaultEntitiesPlaceholder = new Lazy<IReadOnlyList<AutoCadEntity>>(() => defaultEntities);
            // Only the Default option returns the placeholder as its final entities, so the caches
            // are rebuilt here only in that case.
            if (Config.GraphicsOption2D == GraphicsOption2D.Default)
            {
                InvalidateEntities();
            }
        }

        public void UpdateConfig(ObjectGraphics2DConfig config)
        {
            // A null or equal config is ignored, so no rebuild happens and no event is raised.
            if (config is null || Config.Equals(config)) { return; }
            // The stored value is a copy, so later changes to the caller's object do not reach
            // this instance.
            Config = new ObjectGraphics2DConfig(config);
            InvalidateEntities();
            NotifyConfigChanged();
        }

        private void InvalidateEntities()
        {
            // Clearing the transform makes the CRS check in GetTransformedEntities fail, which
            // forces the transformed cache to rebuild. The spatial cache is dropped as well, since
            // that rebuild restores the transform before the spatial check runs.
            transform = null;
            lazySpatialEntities = null;
            lazyCadEntities = new Lazy<IReadOnlyList<AutoCadEntity>>(CreateCadEntities);
        }

        /// <summary>
        /// Chooses the raw entities by GraphicsOption2D. Any option other than the three handled
        /// here is treated as a vector file.
        /// </summary>
        private IReadOnlyList<AutoCadEntity> CreateCadEntities()
        {
            switch (Config.GraphicsOption2D)
            {
                case GraphicsOption2D.Default:
                    return defaultEntitiesPlaceholder.Value;
                case GraphicsOption2D.Dimensions:
                    return Config.OutlineFromDimensions?.CreateAutoCadEntities();
                case GraphicsOption2D.SymbolOnly:
                    return Array.Empty<AutoCadEntity>();
            }

            if (File.Exists(Config.VisualObject.FileName))
            {
                // Remembers which cache requested the load, so a result that arrives after a later
                // invalidation is thrown away.
                var requested = lazyCadEntities;
                Task.Run(() => CadEntityRepository.LoadCadEntitiesAsync(Config.VisualObject.FileName))
                    .ContinueWith(t => dispatcher.InvokeWithoutBlocking(() =>
                    {
                        if (!ReferenceEquals(lazyCadEntities, requested)) { return; }
                        lazyCadEntities = new Lazy<IReadOnlyList<AutoCadEntity>>(() => t.Result);
                        // The new raw cache makes the transformed and spatial caches stale.
                        // Transform is kept, so the next call rebuilds from the null transformed
                        // cache.
                        lazyTransformedCadEntities = default;
                        lazySpatialEntities = default;
                        NotifyConfigChanged();
                    }));
                return defaultEntitiesPlaceholder.Value;
            }

            // When the file is not on disk yet, the subscriber calls back on a change. That
            // callback drops the subscriber and rebuilds everything.
            fileSubscriber = new FileSubscriber(Config.VisualObject.FileName, FileSyncService, OnFileSubscriptionChanged);
            return defaultEntitiesPlaceholder.Value;
        }

        private void OnFileSubscriptionChanged()
        {
            fileSubscriber?.Dispose();
            fileSubscriber = null;
            InvalidateEntities();
            NotifyConfigChanged();
        }

        private IReadOnlyList<AutoCadEntity> CreateTransformedCadEntities(IProjectedCrs crs)
        {
            // The transform is recorded when the cache is evaluated, and later CRS checks compare
            // against it.
            transform = Config.VisualObject.CreateTransform(crs);
            // Dimension outlines are returned untransformed, while vector entities are mapped one
            // by one into the target CRS.
            return Config.GraphicsOption2D == GraphicsOption2D.Dimensions
                ? lazyCadEntities.Value
                : lazyCadEntities.Value.Select(i => transform.Transform(i)).ToList();
        }

        public IReadOnlyList<AutoCadEntity> GetTransformedEntities(IProjectedCrs crs)
        {
            // Example: after a build for CRS A, a request for CRS B finds TargetCrs differs and
            // replaces the cache. Evaluating the new cache resets transform for B.
            if (lazyTransformedCadEntities is null || transform?.TargetCrs != crs.CrsCode)
            {
                lazyTransformedCadEntities = new Lazy<IReadOnlyList<AutoCadEntity>>(() => CreateTransformedCadEntities(crs));
            }

            return lazyTransformedCadEntities.Value;
        }

        public SpatialEntities GetSpatialEntities(IProjectedCrs crs)
        {
            // This check runs against transform before GetTransformedEntities does, so a CRS
            // change rebuilds both caches.
            if (lazySpatialEntities is null || transform?.TargetCrs != crs.CrsCode)
            {
                lazySpatialEntities = new Lazy<SpatialEntities>(() => SpatialEntities.Create(GetTransformedEntities(crs)));
            }

            return lazySpatialEntities.Value;
        }

        public SpatialEntities SpatialEntities => GetSpatialEntities(Geodesy.Instance.Working);

        public ImageSource GetImageSource()
        {
            if (File.Exists(Config.RasterObject.FileName))
            {
                return ImageSourceRepository.LoadImageSource(Config.RasterObject.FileName);
            }

            // Each call for a missing image replaces the subscription. The previous one is
            // disposed first.
            fileSubscriber?.Dispose();
            fileSubscriber = new FileSubscriber(Config.RasterObject.FileName, FileSyncService, NotifyConfigChanged);

            return DefaultImagePlaceholder.Value;
        }

        public void Dispose()
        {
            fileSubscriber?.Dispose();
        }
    }
}
