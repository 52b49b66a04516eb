/*
 * Adds a "Structures" layer to every 2D map in MapCollection.Instance and keeps it filled from an
 * IStructuresProvider. StructuresMapCollectionViewModel creates one StructureLayerManager per map,
 * for maps present at construction and for those reported through OnMapAdded. Each manager files
 * structures under group layers keyed by Structure.Group and builds a
 * StructureMapEntityLayerViewModel for each one. It reacts to provider add and remove events and
 * reparents a structure's layer when its group changes. ProjectConfigurationChanged makes each
 * manager re-project its structures through Redraw.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using System;
    using System.Linq;

    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.SubseaStructures.Events;
    using ElleVo.SubseaStructures.Models;

    public class StructuresMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IStructuresProvider structuresProvider;

        public StructuresMapCollectionViewModel(IStructuresProvider structuresProvider)
        {
            this.structuresProvider = structuresProvider ?? throw new ArgumentNullException();

            // Walks a snapshot array of the current maps; later maps arrive through OnMapAdded.
            foreach (var i in MapCollection.Instance.ToArray())
            {
                AddMap(i);
            }
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        protected void ProjectConfigurationChanged()
        {
            foreach (var i in ViewModels.OfType<StructureLayerManager>())
            {
                i.Redraw();
            }
        }

        private void AddMap(Map map)
        {
            // Any exception is swallowed, and the map is left without a structures manager.
            try
            {
                var mapLayer = map.CreateMapLayer("Structures");
                // Structures get ZIndex 6, one below the jumpers layer's 7.
                mapLayer.ZIndex = 6;
                map.AddLayer(mapLayer);

                ViewModels.Add(new StructureLayerManager(structuresProvider, mapLayer));
            }
            catch { }
        }
    }

    internal class StructureLayerManager : MapLayerViewModel
    {
        private readonly IStructuresProvider _structuresProvider;
        private readonly MapLayer _mapLayer;
        /// <summary>
        /// Holds one view model per structure object; removal, regrouping, Redraw and Dispose all
        /// use this lookup.
        /// </summary>
        private System.Collections.Generic.Dictionary<Structure, StructureMapEntityLayerViewModel> _structureLayers = new System.Collections.Generic.Dictionary<Structure, StructureMapEntityLayerViewModel>();

        public StructureLayerManager(IStructuresProvider structuresProvider, MapLayer mapLayer)
            : base(mapLayer)
        {
            _structuresProvider = structuresProvider;
            _mapLayer = mapLayer;

            // Current structures are drawn before the provider events are subscribed.
            Initialize();

            _structuresProvider.StructureAdded += OnStructureAdded;
            _structuresProvider.StructureRemoved += OnStructureRemoved;
        }

        private void Initialize()
        {
            // Each distinct Group value is looked up once, so structures in groups X, Y and X give
            // two group layers and three entity layers.
            foreach (var j in _structuresProvider.Structures.GroupBy(i => i.Group))
            {
                var groupLayer = _mapLayer.GetOrCreateGroupLayer(j.Key);
                foreach (var i in j)
                {
                    AddStructureLayer(i, groupLayer);
                }
            }
        }

        internal void Redraw()
        {
            foreach (var i in _structureLayers)
            {
                // Redraw on each view model re-projects the origins of both the symbol and the
                // outline.
                i.Value.Redraw();
            }
        }

        private void AddStructureLayer(Structure structure, MapLayer parent)
        {
            var structureLayer = parent.CreateEntityLayer(structure.Name, structure.Id);
            parent.AddLayer(structureLayer);

            var viewModel = new StructureMapEntityLayerViewModel(structure, structureLayer);
            // Dictionary.Add throws if this structure object already has an entry, and by then its
            // entity layer has already been attached.
            _structureLayers.Add(structure, viewModel);

            structure.Changed += OnStructureChanged;
        }

        private void OnStructureAdded(object sender, StructureEventArgs e)
        {
            var groupLayer = _mapLayer.GetOrCreateGroupLayer(e.Structure.Group);
            AddStructureLayer(e.Structure, groupLayer);
        }

        private void OnStructureRemoved(object sender, StructureEventArgs e)
        {
            if (!_structureLayers.TryGetValue(e.Structure, out var layer))
            {
                return;
            }

            var parent = layer.EntityLayer.ParentLayer;
            // With no parent, the entry stays in the dictionary and its view model is not
            // disposed.
            if (parent == null)
            {
                return;
            }

            parent.RemoveLayer(layer.EntityLayer, true);

            _structureLayers.Remove(e.Structure);
            layer.Dispose();

            // Called after the removal, so a group layer emptied by it can be taken out.
            parent.RemoveMapLayerTreeIfEmpty();
        }

        private void OnStructureChanged(object sender, EventArgs e)
        {
            if (!(sender is Structure structure))
            {
                return;
            }

            if (!_structureLayers.TryGetValue(structure, out var layer))
            {
                return;
            }

            var parent = layer.EntityLayer.ParentLayer;
            if (parent == null)
            {
                return;
            }

            // Only a regroup is handled here; label and position updates happen in the entity view
            // model's own Changed handler.
            if (layer.EntityLayer.ParentLayer.LayerName == structure.Group)
            {
                return;
            }

            // Example: moving from group X to Y reparents the layer under Y, which is created if
            // absent, and then removes X if it is now empty.
            var newParent = _mapLayer.GetOrCreateGroupLayer(structure.Group);
            layer.EntityLayer.ChangeParent(newParent);
            parent.RemoveMapLayerTreeIfEmpty();
        }

        public override void Dispose()
        {
            _structuresProvider.StructureAdded -= OnStructureAdded;
            _structuresProvider.StructureRemoved -= OnStructureRemoved;

            // Changed is detached only from structures still held in the dictionary.
            foreach (var i in _structureLayers)
            {
                i.Key.Changed -= OnStructureChanged;
            }

            base.Dispose();
        }
    }
}
