/*
 * Keeps a map layer in step with a guidance service. Each guidance calculation the service holds
 * gets its own entity layer, named and identified after the calculation. The factory picks that
 * layer's view model from the calculation's concrete type. The layer view model subscribes to the
 * service's ItemAdded and ItemRemoved events in its constructor and detaches them in Dispose.
 * GuidanceEntityLayerViewModel is the abstract base every factory result shares.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Guidance.Models;
using ElleVo.Common.Events;

namespace ElleVo.Guidance.ViewModels
{
    public class GuidanceServiceMapLayerViewModel : MapLayerViewModel
    {
        #region FIELDS
        private readonly IGuidanceServiceEx guidanceService;
        #endregion

        #region SERIALIZATION

        public const string SerializationName = "Guidance";

        #endregion

        #region CTORS
        public GuidanceServiceMapLayerViewModel(MapLayer mapLayer,  IGuidanceServiceEx guidanceService) : base(mapLayer)
        {
            // A null service is rejected before any entity is added or handler subscribed.
            if (null == guidanceService) throw new ArgumentNullException();

            this.guidanceService = guidanceService;

            // Items already in the service are added here; later ones arrive through ItemAdded.
            foreach (var guidance in guidanceService.Items)
                AddGuidanceEntity(guidance);


            guidanceService.ItemAdded += this.OnGuidanceAdded;
            guidanceService.ItemRemoved += OnGuidanceRemoved;
        }

        private void OnGuidanceAdded(object sender, EventArgs<Calculations.GuidanceCalculation> e)
        {
            this.AddGuidanceEntity(e.Value);
        }

        private void OnGuidanceRemoved(object sender, EventArgs<Calculations.GuidanceCalculation> e)
        {
            this.RemoveGuidanceEntity(e.Value);
        }
        #endregion

        #region OVERRIDES
        public override XName XName
        {
            get { return SerializationName; }
        }

        public override void Dispose()
        {
            // Detaching both handlers stops the service from calling back into this layer after
            // disposal.
            this.guidanceService.ItemAdded -= this.OnGuidanceAdded;
            this.guidanceService.ItemRemoved -= this.OnGuidanceRemoved;

            base.Dispose();
        }
        #endregion

        #region METHODS
        private void AddGuidanceEntity(ElleVo.Guidance.Calculations.GuidanceCalculation guidance, XElement pipelinesXElement = null)
        {
            MapEntityLayer entityLayer = this.CreateEntityLayer(guidance.Name, guidance.Id);
            this.AddMapEntityLayerViewModel(GuidanceEntityLayerViewModelFactory.Create(guidance, entityLayer));
        }

        private void RemoveGuidanceEntity(ElleVo.Guidance.Calculations.GuidanceCalculation guidance)
        {
            // Matches on the calculation's Id, the same Id given to the entity layer in
            // AddGuidanceEntity; a calculation with no matching layer is ignored.
            var layer = this.mapEntityLayerViewModels.FirstOrDefault(i => i.Id == guidance.Id);
            if (null == layer) return;

            // The entity layer is removed from the map layer first, then its view model is dropped
            // from this layer's list.
            this.MapLayer.RemoveLayer(layer.EntityLayer, true);
            this.RemoveMapEntityLayerViewModel(layer);
        }
        #endregion
    }

    public static class GuidanceEntityLayerViewModelFactory
    {
        public static GuidanceEntityLayerViewModel Create(ElleVo.Guidance.Calculations.GuidanceCalculation guidance, MapEntityLayer layer)
        {
            // Checks run in this order and the first matching type wins; any other calculation
            // type throws NotSupportedException, which then leaves the caller, whether that is the
            // constructor loop or the ItemAdded handler.
            var pnpGuidance = guidance as Calculations.PointToPointGuidance;
            if (null != pnpGuidance) return new PointToPointGuidanceEntityLayerViewModel(pnpGuidance, layer);

            var p2rGuidance = guidance as Calculations.PointToRouteGuidance;
            if (null != p2rGuidance) return new PointToRouteGuidanceEntityLayerViewModel(p2rGuidance, layer);

            var p3d2l3dGuidance = guidance as Calculations.Point3DToLine3DGuidance;
            if (null != p3d2l3dGuidance) return new Point3DToLine3DGuidanceEntityLayerViewModel(p3d2l3dGuidance, layer);

            var l3d2l3dGuidance = guidance as Calculations.Line3DToLine3DGuidance;
            if (null != l3d2l3dGuidance) return new Line3DToLine3DGuidanceEntityLayerViewModel(l3d2l3dGuidance, layer);

            var dateGuidance = guidance as Calculations.DtmClearanceGuidance;
            if (null != dateGuidance) return new DtmClearanceGuidanceEntityLayerViewModel(dateGuidance, layer);

            throw new NotSupportedException();
        }
    }

    public abstract class GuidanceEntityLayerViewModel : MapEntityLayerViewModel
    {
        #region CTORS
        protected GuidanceEntityLayerViewModel(Guidance.Calculations.GuidanceCalculation guidance, MapEntityLayer layer, XElement configElement = null) : base(layer)
        {
            
        }
        #endregion
    }
}
