/*
 * Defines the contract for a GIS layer and a base class that exposes its config and converts
 * between the layer's own CRS and the application's working CRS. Identity and ordering properties
 * read and write straight through to the wrapped GisLayerConfig. CreateTransformation builds the
 * reprojectors lazily and rebuilds them when the layer's CrsId no longer matches or when the
 * working geodetics change; a working change also replaces GeometryFactory. Config change
 * notifications are raised on the dispatcher of the thread that constructed the layer, and Dispose
 * detaches the static WorkingGeodeticsChanged subscription.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Maps;
using NetTopologySuite.Geometries;
using IReprojector = ElleVo.Gis.Core.IReprojector;
using Envelope = NetTopologySuite.Geometries.Envelope;

namespace ElleVo.Gis.Layers
{
    internal partial interface IGisLayer : IUniqueName, IConfigChanged, IDisposable
    {
        Guid Id { get; }
        string LayerName { get; }
        string Category { get; }

        string RowVersion { get; set; }
        bool IsUpdated { get; set; }
        int CrsId { get; set; }

        int SequenceNumber { get; set; }

        XElement ToXElement(XName name);

        Task LoadAsync();

        void ApplyNetworkConfigConfig(XElement element, string rowVersion);
    }

    internal abstract class GisLayer : IGisLayer, IDisposable
    {
        /// <summary>
        /// This tolerance is in source CRS units. CreateTransformation resets it to 0.0000001 for
        /// geographic 2D CRSs and 0.01 otherwise, and leaves it untouched when no CRS matches.
        /// </summary>
        protected double MinReductionTolerance = 0.0000001;
        readonly Dispatcher dispatcher;

        protected GisLayer(GisLayerConfig config)
        {
            GisLayerConfig = config;
            // The dispatcher is captured here so NotifyConfigChanged can marshal handlers back to
            // the constructing thread.
            dispatcher = Dispatcher.CurrentDispatcher;

            // The factory's SRID is the working CRS code at construction time, which is the CRS
            // that ToTarget produces.
            GeometryFactory = new GeometryFactory(PrecisionModel.Floating.Value, Geodesy.Instance.Working.CrsCode);
            // This is a static event, so the subscription keeps the layer reachable until Dispose
            // removes it.
            Geodesy.WorkingGeodeticsChanged += OnWorkingGeodeticsChanged;
        }
        protected GisLayerConfig GisLayerConfig { get; set; }

        public Guid Id => GisLayerConfig.Id;

        public string LayerName => GisLayerConfig.Name;
        public string Name => LayerName;
        public string Description => LayerName;
        public string Category => GisLayerConfig.Category;

        public string RowVersion
        {
            get => GisLayerConfig.RowVersion;
            set => GisLayerConfig.RowVersion = value;
        }

        /// <summary>
        /// Follows the same rule as GisLayerConfig.IsUpdated through the delegated RowVersion, so
        /// both views agree.
        /// </summary>
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(RowVersion);
            set
            {
                if (value) RowVersion = string.Empty;
            }
        }

        public int CrsId
        {
            get => GisLayerConfig.CrsId;
            set => GisLayerConfig.CrsId = value;
        }

        public int SequenceNumber
        {
            get => GisLayerConfig.SequenceNumber;
            set => GisLayerConfig.SequenceNumber = value;
        }

        public virtual Task LoadAsync()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public abstract void ApplyNetworkConfigConfig(XElement element, string rowVersion);
        public abstract XElement ToXElement(XName name);
        public abstract MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null);

        public virtual void Dispose()
        {
            Geodesy.WorkingGeodeticsChanged -= OnWorkingGeodeticsChanged;
        }

        #region GeometryFactory and Reprojectors

        private IReprojector _toTargetReprojector;
        protected IReprojector ToTargetReprojector
        {
            get
            {
                // The reprojector is rebuilt when it is missing or when CrsId has changed since it
                // was built. While no CRS matches CrsId the field stays null, so each access
                // repeats the lookup.
                if (_toTargetReprojector == null || _toTargetReprojector.SourceCrsId != CrsId) CreateTransformation();
                return _toTargetReprojector;
            }
            private set => _toTargetReprojector = value;
        }
        private IReprojector _toSourceReprojector;
        protected IReprojector ToSourceReprojector
        {
            get
            {
                if (_toSourceReprojector == null || _toSourceReprojector.TargetCrsId != CrsId) CreateTransformation();
                return _toSourceReprojector;
            }
            private set => _toSourceReprojector = value;
        }
        public GeometryFactory GeometryFactory { get; private set; }

        private void CreateTransformation()
        {
            // Looks up the layer's CrsId among the available horizontal CRSs. Both directions are
            // rebuilt together, so they refer to the same pair of CRSs.
            var crs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == CrsId);
            if (crs != null)
            {
                ToSourceReprojector = RepojectorFactory.CreateFromWorking(Geodesy.Instance.Working, crs);
                ToTargetReprojector = RepojectorFactory.CreateToWorking(crs, Geodesy.Instance.Working);

                MinReductionTolerance = crs.IsGeographic2D ? 0.0000001 : 0.01;
            }
            else
            {	
                // With no matching CRS, both reprojectors are null, and the Reproject overloads
                // then return their input unchanged.
                ToSourceReprojector = null;
                ToTargetReprojector = null;
            }
        }
        #endregion Geometry Factory

        #region Events

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            var handler = ConfigChanged;
            if (handler != null)
            {
                // The handler is copied to a local first, so an unsubscribe between the check and
                // the call cannot leave a null delegate. The call goes through
                // InvokeWithoutBlocking on the captured dispatcher.
                dispatcher.InvokeWithoutBlocking(() => handler(this, EventArgs.Empty));
            }
        }
        #endregion Events

        #region Reproject Bounding Boxes

        internal Envelope Reproject(Envelope envelope, IReprojector reprojector)
        {
            return reprojector == null ? envelope : GeometryTransform.TransformBox(envelope, reprojector);
        }
        internal Envelope ToTarget(Envelope envelope)
        {
            return Reproject(envelope, ToTargetReprojector);
        }

        internal Envelope ToSource(Envelope envelope)
        {
            return Reproject(envelope, ToSourceReprojector);
        }
        #endregion

        #region Reproject Geometries

        internal Geometry Reproject(Geometry geometry , IReprojector reprojector, GeometryFactory geometryFactory)
        {
            // A null reprojector passes the geometry through untouched; otherwise
            // GeometryTransform.TransformGeometry converts it using the given factory.
            return reprojector == null ? geometry : GeometryTransform.TransformGeometry(geometry, reprojector, geometryFactory);
        }

        internal Geometry ToTarget(Geometry geometry)
        {
            return Reproject(geometry, ToTargetReprojector, GeometryFactory);
        }

        #endregion

        private void OnWorkingGeodeticsChanged(object sender, EventArgs<IProjectedCrs> e)
        {
            // The cached reprojectors check only the layer's CrsId, not the working CRS. A working
            // change must therefore rebuild them explicitly here, along with a factory carrying
            // the new SRID.
            GeometryFactory = new GeometryFactory(new PrecisionModel(PrecisionModels.Floating), e.Value.CrsCode);

            CreateTransformation();
        }
    }
}
