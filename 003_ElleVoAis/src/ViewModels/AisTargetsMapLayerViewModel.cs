/*
 * Keeps one map entity layer view model per AIS target, keyed by MMSI, in step with the AIS
 * service. On construction it loads the service's current targets in MMSI order. After that it
 * follows TargetAdded and TargetRemoved, whose handling is dispatched through the layer's
 * dispatcher. Adding a target whose MMSI is already present first removes the old entry, so a
 * re-add replaces it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Ais.Models;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Ais.ViewModels
{
    /// <summary>
    /// A map layer to represent AIS targets.
    /// </summary>
    internal class AisTargetsMapLayerViewModel : MapLayerViewModel
    {
        #region Private declarations

        private readonly IAisService aisService;
        /// <summary>
        /// Keyed by MMSI, with at most one entry per vessel.
        /// </summary>
        private readonly Dictionary<uint, AisTargetMapEntityLayerViewModel> vmList;

        #endregion Private declarations

        internal const string SerializationName = "AISVessels";

        #region Constructor

        /// <summary>
        /// Constructs a new <see cref="AisTargetsMapLayerViewModel"/>
        /// </summary>
        /// <param name="aisService">The <see cref="IAisService"/>.</param>
        /// <param name="mapLayer">The <see cref="MapLayer"/>.</param>
        public AisTargetsMapLayerViewModel(IAisService aisService, MapLayer mapLayer)
            : base(mapLayer)
        {
            this.aisService = aisService;

            vmList = new Dictionary<uint, AisTargetMapEntityLayerViewModel>();

            LoadAisTargets();

            this.aisService.TargetAdded += OnAisServiceTargetAdded;
            this.aisService.TargetRemoved += OnAisServiceTargetRemoved;
        }

        private void OnAisServiceTargetAdded(object sender, AisTargetEventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(() => AddItem(e.AisTarget));
        }

        private void OnAisServiceTargetRemoved(object sender, AisTargetEventArgs e)
        {
            currentDispatcher.InvokeWithoutBlocking(() => RemoveItem(e.AisTarget.Mmsi));
        }

        private void LoadAisTargets()
        {
            foreach (var item in aisService.Items.OrderBy(s => s.Mmsi))
            {
                AddItem(item);
            }
        }

        /// <summary>
        /// Null targets are ignored. Any failure while building the layer is swallowed, which
        /// leaves that target undrawn.
        /// </summary>
        private void AddItem(IAisTarget aisTarget)
        {
            if (aisTarget == null)
            {
                return;
            }

            try
            {
                AddMapEntityLayer(aisTarget);
            }
            catch (System.Exception)
            {
            }
        }

        private void AddMapEntityLayer(IAisTarget aisTarget)
        {
            RemoveItem(aisTarget.Mmsi);

            // A new entity layer is created for each target, named after the target and identified
            // by its Id.
            var entityLayer = CreateEntityLayer(aisTarget.Name, aisTarget.Id);

            var vm = new AisTargetMapEntityLayerViewModel(aisTarget, aisService, entityLayer);

            vmList.Add(aisTarget.Mmsi, vm);
        }

        /// <summary>
        /// Teardown order: detach the entity layer from the map, drop the view model from the base
        /// list, dispose it so its strategy removes its entities and unsubscribes, then forget the
        /// MMSI. An unknown MMSI does nothing.
        /// </summary>
        private void RemoveItem(uint mmsi)
        {
            if (vmList.TryGetValue(mmsi, out var mapEntityViewModel))
            {
                MapLayer.RemoveLayer(mapEntityViewModel.EntityLayer, true);
                RemoveMapEntityLayerViewModel(mapEntityViewModel);
                mapEntityViewModel.Dispose();
                vmList.Remove(mmsi);
            }
        }

        public void HandleProjectionChanged()
        {
            // Forwards to each target layer, whose override is empty.
            foreach (var vm in vmList.Values)
            {
                vm.HandleProjectionChanged();
            }
        }

        #endregion Constructor

        public override XName XName => SerializationName;

        /// <summary>
        /// Unsubscribes from the service, so no further add or remove is dispatched to this layer.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            aisService.TargetAdded -= OnAisServiceTargetAdded;
            aisService.TargetRemoved -= OnAisServiceTargetRemoved;
        }
    }
}
