/*
 * Keeps a "Jumpers" layer on every 2D map in MapCollection.Instance and fills it with one entity
 * layer per jumper from an IJumpersProvider. The collection view model adds a JumperLayerManager
 * for each map, both for maps present at construction and for maps reported later through
 * OnMapAdded. Each manager files its jumpers under group layers keyed by Jumper.Group. It follows
 * the provider's add and remove events and moves a jumper's layer when its group changes.
 * ProjectConfigurationChanged asks every manager to redraw its entries.
 */
namespace ElleVo.SubseaStructures.ViewModels
{
    using System;
    using System.Linq;

    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.SubseaStructures.Events;
    using ElleVo.SubseaStructures.Models;

    public class JumpersMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IJumpersProvider _jumpersProvider;

        public JumpersMapCollectionViewModel(IJumpersProvider jumpersProvider)
        {
            _jumpersProvider = jumpersProvider ?? throw new ArgumentNullException();

            // A snapshot array of the maps present now is walked; maps added afterwards reach
            // AddMap through OnMapAdded instead.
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
            foreach (var i in ViewModels.OfType<JumperLayerManager>())
            {
                i.Redraw();
            }
        }

        private void AddMap(Map map)
        {
            // Any exception while creating or registering the layer is swallowed, so that map
            // simply gets no jumper manager and nothing is reported.
            try
            {
                var mapLayer = map.CreateMapLayer("Jumpers");
                // Jumpers get ZIndex 7, one more than the 6 used for the structures layer.
                mapLayer.ZIndex = 7;
                map.AddLayer(mapLayer);

                ViewModels.Add(new JumperLayerManager(_jumpersProvider, mapLayer));
            }
            catch { }
        }
    }

    internal class JumperLayerManager : MapLayerViewModel
    {
        private readonly IJumpersProvider _jumpersProvider;
        private readonly MapLayer _mapLayer;
        /// <summary>
        /// Holds one view model per jumper object currently drawn; removal, regrouping, Redraw and
        /// Dispose all look jumpers up here.
        /// </summary>
        private System.Collections.Generic.Dictionary<Jumper, JumperMapEntityLayerViewModel> _jumperLayers = new System.Collections.Generic.Dictionary<Jumper, JumperMapEntityLayerViewModel>();

        public JumperLayerManager(IJumpersProvider jumpersProvider, MapLayer mapLayer)
            : base(mapLayer)
        {
            _jumpersProvider = jumpersProvider;
            _mapLayer = mapLayer;

            // Existing jumpers are drawn before the provider events are subscribed; later
            // additions arrive through OnJumperAdded.
            Initialize();

            _jumpersProvider.JumperAdded += OnJumperAdded;
            _jumpersProvider.JumperRemoved += OnJumperRemoved;
        }

        private void Initialize()
        {
            // Grouping fetches each group layer once: jumpers in groups A, A and B give two group
            // layers holding three entity layers.
            foreach (var j in _jumpersProvider.Jumpers.GroupBy(i => i.Group))
            {
                var groupLayer = _mapLayer.GetOrCreateGroupLayer(j.Key);
                foreach (var i in j)
                {
                    AddJumperLayer(i, groupLayer);
                }
            }
        }

        internal void Redraw()
        {
            foreach (var i in _jumperLayers)
            {
                i.Value.Redraw();
            }
        }

        private void AddJumperLayer(Jumper jumper, MapLayer parent)
        {
            var jumperLayer = parent.CreateEntityLayer(jumper.Name, jumper.Id);
            parent.AddLayer(jumperLayer);

            var viewModel = JumperMapEntityLayerViewModel.Create(jumper, jumperLayer);
            // Dictionary.Add throws on a jumper that is already present, and by then the new
            // entity layer has already been attached to the parent.
            _jumperLayers.Add(jumper, viewModel);

            // This subscription is what lets OnJumperChanged move the layer when the jumper's
            // group changes.
            jumper.Changed += OnJumperChanged;
        }

        private void OnJumperAdded(object sender, JumperEventArgs e)
        {
            var groupLayer = _mapLayer.GetOrCreateGroupLayer(e.Jumper.Group);
            AddJumperLayer(e.Jumper, groupLayer);
        }

        private void OnJumperRemoved(object sender, JumperEventArgs e)
        {
            // The Changed handler is detached first, so it is gone even when the jumper has no
            // entry below.
            e.Jumper.Changed -= OnJumperChanged;

            if (!_jumperLayers.TryGetValue(e.Jumper, out var layer))
            {
                return;
            }

            var parent = layer.EntityLayer.ParentLayer;
            // Without a parent layer the method returns early, leaving the entry in the dictionary
            // and its view model undisposed.
            if (parent == null)
            {
                return;
            }

            parent.RemoveLayer(layer.EntityLayer, true);

            _jumperLayers.Remove(e.Jumper);
            layer.Dispose();

            // Runs after the entity layer is removed, so a group left with no jumpers can be taken
            // out of the tree.
            parent.RemoveMapLayerTreeIfEmpty();
        }

        private void OnJumperChanged(object sender, EventArgs e)
        {
            if (!(sender is Jumper jumper))
            {
                return;
            }

            if (!_jumperLayers.TryGetValue(jumper, out var layer))
            {
                return;
            }

            var parent = layer.EntityLayer.ParentLayer;
            if (parent == null)
            {
                return;
            }

            // Only a change of Group is handled here: the parent's LayerName is compared with the
            // jumper's current group, and equal names mean there is nothing to move.
            if (layer.EntityLayer.ParentLayer.LayerName == jumper.Group)
            {
                return;
            }

            // Example: a jumper moved from group A to B is reparented under the B group layer,
            // which is created if needed, and then the A layer is removed if that left it empty.
            var newParent = _mapLayer.GetOrCreateGroupLayer(jumper.Group);
            layer.EntityLayer.ChangeParent(newParent);
            parent.RemoveMapLayerTreeIfEmpty();
        }

        public override void Dispose()
        {
            _jumpersProvider.JumperAdded -= OnJumperAdded;
            _jumpersProvider.JumperRemoved -= OnJumperRemoved;

            // Changed handlers are detached only from jumpers still in the dictionary.
            foreach (var i in _jumperLayers)
            {
                i.Key.Changed -= OnJumperChanged;
            }

            base.Dispose();
        }
    }
}
