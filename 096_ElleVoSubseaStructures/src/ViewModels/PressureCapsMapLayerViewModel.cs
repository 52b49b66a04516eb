/*
 * Maintains one PressureCapMapEntityLayerViewModel, each on its own entity layer, for every
 * pressure cap a provider holds. The constructor adds an entity for each current cap and then
 * listens for collection changes. On each change, the Ids of the entity view models are compared
 * with the Ids of the provider's caps: entities with no cap are removed and caps with no entity
 * are added. Caps present on both sides are left alone, because each entity follows its own cap's
 * Changed event. Redraw fans out to every entity, and Dispose detaches the collection handler.
 */
using ElleVo.SubseaStructures.Models;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class PressureCapsMapLayerViewModel : MapLayerViewModel
    {

        internal const string SerializationName = "PressureCaps";

        public PressureCapsMapLayerViewModel(IPressureCapsProvider pressureCapsProvider, MapLayer mapLayer)
            : base(mapLayer)
        {
            PressureCapsProvider = pressureCapsProvider;

            foreach (PressureCap pressureCap in pressureCapsProvider.PressureCaps)
                AddPressureCapEntity(pressureCap);

            PressureCapsProvider.PressureCapsChanged += OnPressureCapCollectionChanged;
        }

        private IPressureCapsProvider PressureCapsProvider { get; }

        private void OnPressureCapCollectionChanged(object sender, EventArgs e)
        {
            // An exception partway through is swallowed, which leaves the sync partly applied
            // until the next change event.
            try
            {
                IList<PressureCap> pressureCaps = PressureCapsProvider.PressureCaps;

                // Example: entities {A, B} and caps {B, C} give deletedIds {A} and newIds {C}; B
                // is kept as it is.
                var entityIds = mapEntityLayerViewModels.Select(i => i.Id).ToList();
                var structureIds = pressureCaps.Select(i => i.Id).ToList();

                // Removals run before additions, so a layer is never added for a cap that is also
                // being dropped.
                var deletedIds = entityIds.Except(structureIds).ToArray();
                for (int index = 0; index < deletedIds.Length; index++)
                {
                    var id = deletedIds[index];
                    MapEntityLayerViewModel viewModel = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == id);
                    if (viewModel != null)
                        RemovePressureCapEntityLayerViewModel(viewModel);
                }

                var newIds = structureIds.Except(entityIds).ToArray();
                for (int index = 0; index < newIds.Length; index++)
                {
                    var id = newIds[index];
                    // The cap is taken from the same snapshot of PressureCaps that produced the
                    // Ids, so a match is expected; null is skipped.
                    PressureCap newItem = pressureCaps.FirstOrDefault(i => i.Id == id);
                    if (newItem != null)
                        AddPressureCapEntity(newItem);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The entity layer is named after the cap and keyed by its Id, and that Id is what the
        /// diff above compares.
        /// </summary>
        private void AddPressureCapEntity(PressureCap pressureCap, XElement itemsXElement = null)
        {
            MapEntityLayer entityLayer = CreateEntityLayer(pressureCap.Name, pressureCap.Id);

            XElement configElement = null;
            if (itemsXElement != null)
                configElement = itemsXElement.Elements("PressureCap").FirstOrDefault(l => l.Attribute("Id") != null && (Guid)l.Attribute("Id") == pressureCap.Id);
            
            AddMapEntityLayerViewModel(new PressureCapMapEntityLayerViewModel(pressureCap, entityLayer, configElement));
        }

        private void RemovePressureCapEntity(PressureCap pressureCap)
        {
            // Finds the cap's entity by Id; when there is none, nothing happens.
            MapEntityLayerViewModel viewModel = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == pressureCap.Id);
            if (viewModel != null)
                RemovePressureCapEntityLayerViewModel(viewModel);
        }

        private void RemovePressureCapEntityLayerViewModel(MapEntityLayerViewModel viewModel)
        {
            if (viewModel != null)
            {
                // The entity layer is taken off the map layer before the view model is dropped
                // from the list.
                MapLayer.RemoveLayer(viewModel.EntityLayer, true);
                RemoveMapEntityLayerViewModel(viewModel);
            }
        }

        public void Redraw()
        {
            // OfType skips any entry that is not a pressure cap entity, so Redraw touches only cap
            // symbols.
            foreach (PressureCapMapEntityLayerViewModel mapEntityLayerViewModel in mapEntityLayerViewModels.OfType<PressureCapMapEntityLayerViewModel>())
                mapEntityLayerViewModel.Redraw();
        }

        public override XName XName { get { return SerializationName; } }

        public override void Dispose()
        {
            // The handler is detached before base disposal, so later collection changes no longer
            // reach this layer.
            PressureCapsProvider.PressureCapsChanged -= OnPressureCapCollectionChanged;

            base.Dispose();
        }

    }
}
